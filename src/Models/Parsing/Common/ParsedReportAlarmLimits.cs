namespace PogoLT.Models.Parsing.Common
{
    /// <summary>
    /// Represents the parsed alarm limit data.
    /// </summary>
    public class ParsedReportAlarmLimits
    {
        /// <summary>
        /// Gets or sets the lower temperature alarm setting.
        /// </summary>
        public double? LowerAlarmTemperature { get; set; }

        /// <summary>
        /// Gets or sets the upper temperature alarm setting.
        /// </summary>
        public double? UpperAlarmTemperature { get; set;}

        /// <summary>
        /// Gets or sets the lower alarm duration setting.
        /// </summary>
        public int? LowerAlarmDurationMinutes {get; set;}

        /// <summary>
        /// Gets or sets the upper alarm duration setting.
        /// </summary>
        public int? UpperAlarmDurationMinutes {get; set;}

        /// <summary>
        /// Gets or sets the user temperature selection made when the log was downloaded.
        /// </summary>
        public string ConfiguredTemperatureUnit { get; set; }
    }
}
