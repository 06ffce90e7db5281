using PogoLT.Enums;
using PogoLT.Models.Processing.Common;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PogoLT.Models.Parsing.Common
{
    /// <summary>
    /// Represents the MetaData TAGs that are generated from parsing a RALRORA
    /// Log Data file. These TAGS are held in a separate object to make it
    /// clear that they are different from the TAGS generated outside of message
    /// parsing.
    /// </summary>
    public class ParsedReportTags
    {
        public ParsedReportTags()
        {
            MessageFull = new MessageFullTags();
            AlarmLimits = new ParsedReportAlarmLimits();
            Ralrora = new NormalizedReportRalroraData();
            Logger = new LoggerTags();
        }

        /// <summary>
        /// Gets or sets the factory-programmed serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the logical serial number saved from an activation message that can be changed by a customer.
        /// </summary>
        public string LogicalSerialNumber {get; set;}

        /// <summary>
        /// Gets or sets the time the report was "printed" / "generated" from the logger.
        /// </summary>
        public DateTime ReportedTime { get; set; }

        /// <summary>
        /// Gets or sets the 'bool' indicator of whether the report passed serial number check.
        /// Note, this is not used for RALRORA, but the intent is to re-use for any future feature
        /// where the PogoLT processing serial number check gets applied to other products/models.
        /// </summary>
        public bool IsValidated { get; set; }

        /// <summary>
        /// Gets or sets the 'bool' indicator for whether the report generation time is older than a time in the past window as defined by App.Config settings.
        /// </summary>
        public bool IsMoved { get; set; }

        [JsonIgnore]
        public Exception ParsingException { get; set; }

        /// <summary>
        /// Gets the collection in the parsed report that contains the TAG email message metadata fields for the report.
        /// </summary>
        public MessageFullTags MessageFull { get; set; }

        /// <summary>
        /// Gets the collection in the parsed report that contains the TAG alarm limit metadata fields for the report.
        /// </summary>
        public ParsedReportAlarmLimits AlarmLimits { get; set; }

        /// <summary>
        /// Gets or sets the normalized RALRORA data collection in the parsed report on which other more complicated data is stored.
        /// </summary>
        public NormalizedReportRalroraData Ralrora { get; set; }

        /// <summary>
        /// <inheritdoc cref="Ralrora"/>
        /// <param name="MovedResult">The result of 'IsMoved' reported as a enumeration string instead of 'bool'</param>
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public MovedResultEnum.Name MovedResult { get; set; }

        /// <summary>
        /// <inheritdoc cref="Ralrora"/>
        /// <param name="LoggerModel">The 'LoggerModel' reported as a enumeration string</param>
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SupportedLoggerTypeEnum.Name LoggerModel { get; set; }

        /// <summary>
        /// Gets or sets the Logger parsing data.
        /// </summary>
        public LoggerTags Logger { get; set; }
    }
}
