/*
 * Identifying and status tags of a normalized report. They cover serial and logical serial
 * numbers, reported time, validation and move flags, and the logger model. They also hold nested
 * message, alarm-limit, logger and Ralrora tags, which the constructor creates so none is null on
 * a new instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PogoLT.Enums;
using PogoLT.Models.Parsing.Common;
using System;

namespace PogoLT.Models.Processing.Common.Report.Normalized
{
    public class NormalizedReportTags
    {
        public NormalizedReportTags()
        {
            MessageFull = new MessageFullTags();
            AlarmLimits = new ParsedReportAlarmLimits();
            Ralrora = new NormalizedReportRalroraMetadata();
            Logger = new LoggerTags();
        }

        public string SerialNumber { get; set; }
        public string LogicalSerialNumber { get; set; }
        public DateTime ReportedTime { get; set; }
        public bool IsValidated { get; set; }
        public bool IsMoved { get; set; }

        /// <summary>
        /// Kept in memory only; Json.NET does not serialise it.
        /// </summary>
        [JsonIgnore]
        public Exception ParsingException { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public SupportedLoggerTypeEnum.Name LoggerModel { get; set; }

        public MessageFullTags MessageFull { get; set; }
        public ParsedReportAlarmLimits AlarmLimits { get; set; }
        public LoggerTags Logger { get; set; }
        public NormalizedReportRalroraMetadata Ralrora { get; set; }
    }
}
