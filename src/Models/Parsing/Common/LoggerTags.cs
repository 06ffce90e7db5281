using PogoLT.Enums;
using System;

namespace PogoLT.Models.Parsing.Common
{
    /// <summary>
    /// Represents the tags that are logger-centric.
    /// </summary>
    public class LoggerTags
    {
        /// <summary>
        /// Gets or sets the timestamp from the Logger Activation message.
        /// </summary>
        public DateTime? ActivationTS { get; set; }

        /// <summary>
        /// Gets or sets the timestamp from the Battery Warning Indicator message.
        /// </summary>
        public DateTime? BatteryWarningTS { get; set; }

        /// <summary>
        /// Gets or sets the timestamp from the Battery Alarm Indicator message.
        /// </summary>
        public DateTime? BatteryAlarmTS { get; set; }

        /// <summary>
        /// Gets or sets the low battery 'bool' indicator found in the first Logger Activation message.
        /// </summary>
        public bool IsBatteryLow { get; set; }

        /// <summary>
        /// Gets or sets the 'string' representation of the 'IsBatteryLow' property.
        /// </summary>
        public string BatteryLowText { get; set; }
    }
}
