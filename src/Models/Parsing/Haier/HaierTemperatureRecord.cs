using System;

namespace PogoLITE.Models.Parsing.Haier
{
    /// <summary>
    /// Represents one reading of a Haier (HETL) log.
    /// </summary>
    public class HaierTemperatureRecord
    {
        public DateTime DateTime { get; set; }
        public string Temperature { get; set; }
        public string TemperatureDate { get; set; }
        public string TemperatureTime { get; set; }
    }
}
