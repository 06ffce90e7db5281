/*
 * Gathers what is known about one report email: its mail headers, where its Ralrora metadata came
 * from, the logger fields read from the log, status flags, and the parsed and processed results.
 * The constructor creates Parsed and Processed, so a parser can fill its own part directly;
 * HaierLogParser, for example, creates Parsed.Haier when it is null. ReportMetaData and
 * ReportBodyText, by contrast, stay null until set.
 */
using PogoLITE.Models.Processing.Common;
using PogoLT.Enums;
using PogoLT.Models.Parsing.Common;
using System;

namespace PogoLITE.Models.Parsing
{
    /// <summary>
    /// Represents one report email: the parsed log data, its report metadata and the processed alarm results.
    /// </summary>
    public class ParsedReportData
    {
        public ParsedReportData()
        {
            Parsed = new Parsed();
            Processed = new Processed();
        }

        public string EmailUid { get; set; }
        public string SenderEmailAddress { get; set; }
        public string EmailSubject { get; set; }
        public DateTime? DateEmailReceived { get; set; }
        public DateTime? RalroraReportDateTime { get; set; }
        public RalroraReportMetadataSourceEnum.Name RalroraReportMetadataSource { get; set; }
        public ReportMetaData ReportMetaData { get; set; }
        /// <summary>
        /// ReportBodyText uses the same ReportMetaData type, so metadata read from the email body
        /// can sit beside the metadata from the attachment.
        /// </summary>
        public ReportMetaData ReportBodyText { get; set; }

        public string Serial { get; set; }
        public string LogicalSerialNumber { get; set; }
        public string LoggerType { get; set; }
        public string Device { get; set; }
        public string BattWarningLimit { get; set; }
        public string ConfiguredTemperatureUnit { get; set; }
        public string TsActivation { get; set; }
        /// <summary>
        /// Unlike the string logger fields, ReportedTime is a non-nullable DateTime and reads
        /// DateTime.MinValue until a parser sets it.
        /// </summary>
        public DateTime ReportedTime { get; set; }
        public string TsBattWarning { get; set; }
        public string TsBattAlarm { get; set; }
        public string LowerAlarmLimitTemperature { get; set; }
        public string LowerAlarmLimitMinutes { get; set; }
        public string UpperAlarmLimitTemperature { get; set; }
        public string UpperAlarmLimitMinutes { get; set; }
        public string TestRes { get; set; }
        public string TestTS { get; set; }
        public string Lot { get; set; }
        public string Cid { get; set; }

        public bool IsValidated { get; set; }
        public bool IsManualReport { get; set; }
        public bool IsMoved { get; set; }
        public MovedResultEnum.Name MovedResult { get; set; }
        public bool IsBatteryLow { get; set; }
        public string LowBatteryText { get; set; }

        public Parsed Parsed { get; set; }
        public Processed Processed { get; set; }
    }
}
