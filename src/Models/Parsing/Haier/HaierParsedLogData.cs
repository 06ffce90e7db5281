using PogoLITE.Models.Parsing.Haier;
using System;
using System.Collections.Generic;

namespace PogoLT.Models.Parsing.Haier
{
    /// <summary>
    /// Contains the data for the temperature and timestamp, for the Haier logger model.
    /// </summary>
    public class HaierParsedLogData
    {
        public HaierParsedLogData()
        {
            TemperatureRecords = new Dictionary<DateTime, HaierTemperatureRecord>();
        }

        /// <summary>
        /// Gets or sets the dictionary of temperature records keyed by timestamp.
        /// </summary>
        public Dictionary<DateTime, HaierTemperatureRecord> TemperatureRecords { get; set; }
    }
}
