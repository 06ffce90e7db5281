/*
 * Turns a job's parsed report data and summary statistics into one AdvancedReport, which it can
 * then serialize to JSON and zip. GenerateAdvancedJsonReport first fills the app info, job query
 * and job results sections through the three Populate methods. It then walks three collections:
 * the flat parsed list becomes ParsedReport entries, and the automated and manual report
 * dictionaries each become NormalizedReport entries. The tag mapping is written out separately in
 * each loop, so a new or changed tag must be added to every loop that should carry it.
 * CompressReport takes the finished report and returns null instead of throwing when serialization
 * or zipping fails.
 */
using PogoLITE.Helpers;
using PogoLITE.Models;
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Parsing.FridgeTag2;
using PogoLITE.Models.Parsing.Haier;
using PogoLITE.Models.Parsing.MetaFridge;
using PogoLITE.Models.Parsing.RalroraReport;
using PogoLITE.Parsers;
using PogoLT.Enums;
using PogoLT.Models;
using PogoLT.Models.App;
using PogoLT.Models.Parsing.Common;
using PogoLT.Models.Processing.Common;
using PogoLT.Models.Processing.Common.Report;
using PogoLT.Models.Processing.Common.Report.Advanced;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PogoLT.Processors
{
    public class AdvancedReportGenerator
    {
        /// <summary>
        /// lprd supplies the raw per-report entries for RalroraReports.Parsed, and prd supplies the
        /// automated and manual dictionaries for RalroraReports.Processed. All automated entries
        /// are added before any manual ones, and srd feeds only the job results section. The search
        /// criteria in prd must hold both dates, since PopulateJobQuery reads them with .Value.
        /// </summary>
        public static AdvancedReport GenerateAdvancedJsonReport(ProductInfo pi, SummaryReportStats srd, List<ParsedReportData> lprd, ParsedReportsData prd)
        {
            AdvancedReport ar = new AdvancedReport();
            ar.AppInfo = PopulatePogoAppInfo(pi);
            ar.JobQuery = PopulateJobQuery(prd);
            ar.JobResults = PopulateJobResults(srd, prd);

            foreach(ParsedReportData r in lprd)
            {
                ParsedReport pr = new ParsedReport();
                ParsedReportLoggers loggers = new ParsedReportLoggers();

                // Setup variables
                pr.Metadata = r.ReportMetaData;
                
                // Ralrora Report Metadata
                if (r.ReportMetaData == null || pr.Metadata == null)
                {
                    // Without metadata there is no metadata object to record the type on, so only
                    // the ParsedReport tag is set, to UNKNOWN.
                    pr.Tags.Ralrora.ReportType = RalroraReportTypeEnum.Name.UNKNOWN;
                }
                else
                {
                    // IsManualReport decides the type, which is written to both the report tags
                    // and the metadata's own tags so the two agree in the output.
                    if (r.IsManualReport)
                    {
                        pr.Tags.Ralrora.ReportType = RalroraReportTypeEnum.Name.MANUAL;
                        pr.Metadata.Tags.RalroraReportType = RalroraReportTypeEnum.Name.MANUAL;
                    }
                    else
                    {
                        pr.Tags.Ralrora.ReportType = RalroraReportTypeEnum.Name.AUTOMATED;
                        pr.Metadata.Tags.RalroraReportType = RalroraReportTypeEnum.Name.AUTOMATED;
                    }
                }

                // Setup loggers objects
                loggers.FridgeTag2 = r.Parsed.FridgeTag2;
                // All three logger sections are copied whatever the logger type; which of them
                // hold data depends on what the parser filled in.
                loggers.Haier = r.Parsed.Haier;
                loggers.MetaFridge = r.Parsed.MetaFridge;

                pr.Loggers = loggers;
                pr.Tags.SerialNumber = r.Serial;
                pr.Tags.LogicalSerialNumber = r.LogicalSerialNumber;
                pr.Tags.ReportedTime = r.ReportedTime;
                pr.Tags.IsValidated = r.IsValidated;
                pr.Tags.MovedResult = r.MovedResult;

                pr.Tags.Logger.IsBatteryLow = r.IsBatteryLow;
                pr.Tags.Logger.BatteryLowText = r.LowBatteryText;
                pr.Tags.Logger.ActivationTS = Helper.ConvertStringToDateTime(r.TsActivation);
                pr.Tags.Logger.BatteryAlarmTS = Helper.ConvertStringToDateTime(r.TsBattAlarm);
                pr.Tags.Logger.BatteryWarningTS = Helper.ConvertStringToDateTime(r.TsBattWarning);

                // Further process ralrora metadata
                if (r.ReportMetaData != null && pr.Metadata != null)
                {
                    // Prefers the numeric Unix timestamp, converted with FromUnixTime, and falls
                    // back to the time taken from the message body; with neither, ReportTime and
                    // TimestampDateTime are left as they were.
                    if (r.ReportMetaData.Timestamp.HasValue)
                    {
                        pr.Tags.Ralrora.ReportTime = Helper.FromUnixTime(r.ReportMetaData.Timestamp.Value);
                        pr.Metadata.TimestampDateTime = Helper.FromUnixTime(r.ReportMetaData.Timestamp.Value);
                    } else if (r.ReportMetaData.TimestampDateTimeBodyText.HasValue) {
                        pr.Tags.Ralrora.ReportTime = r.ReportMetaData.TimestampDateTimeBodyText;
                        pr.Metadata.TimestampDateTime = r.ReportMetaData.TimestampDateTimeBodyText;
                    }

                    // The raw metadata source is mapped to its enum form through CommonLogParser,
                    // the same way the normalized loops below do it.
                    pr.Tags.Ralrora.ReportMetadataSource = CommonLogParser.GetRalroraMetadataSource(r.ReportMetaData.Source);
                }


                // Ralrora - Model Determination
                pr.Tags.LoggerModel = CommonLogParser.GetLoggerTypeMap(r.LoggerType);

                // Ralrora - Message Data
                pr.Tags.MessageFull.DateEmailReceived = r.DateEmailReceived;
                pr.Tags.MessageFull.EmailSubject = r.EmailSubject;
                // MessageId holds the email UID; both normalized loops map it the same way.
                pr.Tags.MessageFull.MessageId = r.EmailUid;
                pr.Tags.MessageFull.SenderEmailAddress = r.SenderEmailAddress;

                // Ralrora - Alarm Limits
                pr.Tags.AlarmLimits.LowerAlarmDurationMinutes = Helper.ConvertStringToInt(r.LowerAlarmLimitMinutes);
                // Alarm limits arrive as text: minute limits are converted to whole numbers and
                // temperatures to doubles. The configured unit is copied as is, so the
                // temperatures are in whatever unit the logger was set to.
                pr.Tags.AlarmLimits.UpperAlarmDurationMinutes = Helper.ConvertStringToInt(r.UpperAlarmLimitMinutes);
                pr.Tags.AlarmLimits.LowerAlarmTemperature = Helper.ConvertStringToDouble(r.LowerAlarmLimitTemperature);
                pr.Tags.AlarmLimits.UpperAlarmTemperature = Helper.ConvertStringToDouble(r.UpperAlarmLimitTemperature);
                pr.Tags.AlarmLimits.ConfiguredTemperatureUnit = r.ConfiguredTemperatureUnit;

                // -- Parse
                ar.RalroraReports.Parsed.Add(pr);
            }

            // Automated reports: every entry must carry ReportMetaData, because its Source and
            // Timestamp are read below without the null check used in the first loop.
            foreach (KeyValuePair<string, ParsedReportData> r in prd.ReportData)
            {
                NormalizedReport nr = new NormalizedReport();

                // Set variables
                nr.DailyTemperatureRecords = r.Value.Processed.DailyTemperatureStatsRecord;
                nr.Metadata = r.Value.ReportMetaData;
                nr.TemperatureAlarmResults = r.Value.Processed.AlarmStats;

                // Set tags
                nr.Tags.SerialNumber = r.Value.Serial;
                nr.Tags.LogicalSerialNumber = r.Value.LogicalSerialNumber;
                nr.Tags.ReportedTime = r.Value.ReportedTime;
                nr.Tags.IsValidated = r.Value.IsValidated;
                // Normalized reports carry IsMoved here, whereas ParsedReport tags carry
                // MovedResult.
                nr.Tags.IsMoved = r.Value.IsMoved;

                // Set logger tags
                nr.Tags.Logger.IsBatteryLow = r.Value.IsBatteryLow;
                nr.Tags.Logger.BatteryLowText = r.Value.LowBatteryText;
                nr.Tags.Logger.ActivationTS = Helper.ConvertStringToDateTime(r.Value.TsActivation);
                nr.Tags.Logger.BatteryAlarmTS = Helper.ConvertStringToDateTime(r.Value.TsBattAlarm);
                nr.Tags.Logger.BatteryWarningTS = Helper.ConvertStringToDateTime(r.Value.TsBattWarning);

                //  - Model Determination
                nr.Tags.LoggerModel = CommonLogParser.GetLoggerTypeMap(r.Value.LoggerType);

                // Set ralrora Tags
                //  - Report Metadata
                nr.Tags.Ralrora.ReportMetadataSource = CommonLogParser.GetRalroraMetadataSource(r.Value.ReportMetaData.Source);
                // The type is fixed to AUTOMATED for every entry of this dictionary rather than
                // derived from IsManualReport.
                nr.Tags.Ralrora.ReportType = RalroraReportTypeEnum.Name.AUTOMATED;

                nr.Metadata.Tags.RalroraReportType = RalroraReportTypeEnum.Name.AUTOMATED;
                nr.Metadata.Tags.RalroraReportMetadataSource = CommonLogParser.GetRalroraMetadataSource(r.Value.ReportMetaData.Source);
                // Only the Unix timestamp is used here, with no fallback to the body-text time, so
                // ReportTime stays unset when Timestamp is missing.
                if (r.Value.ReportMetaData.Timestamp.HasValue)
                {
                    nr.Tags.Ralrora.ReportTime = Helper.FromUnixTime(r.Value.ReportMetaData.Timestamp.Value);
                }

                // Ralrora - Message Data
                nr.Tags.MessageFull.DateEmailReceived = r.Value.DateEmailReceived;
                nr.Tags.MessageFull.EmailSubject = r.Value.EmailSubject;
                nr.Tags.MessageFull.MessageId = r.Value.EmailUid;
                nr.Tags.MessageFull.SenderEmailAddress = r.Value.SenderEmailAddress;

                // Ralrora - Alarm Limits
                nr.Tags.AlarmLimits.LowerAlarmDurationMinutes = Helper.ConvertStringToInt(r.Value.LowerAlarmLimitMinutes);
                nr.Tags.AlarmLimits.UpperAlarmDurationMinutes = Helper.ConvertStringToInt(r.Value.UpperAlarmLimitMinutes);
                nr.Tags.AlarmLimits.LowerAlarmTemperature = Helper.ConvertStringToDouble(r.Value.LowerAlarmLimitTemperature);
                nr.Tags.AlarmLimits.UpperAlarmTemperature = Helper.ConvertStringToDouble(r.Value.UpperAlarmLimitTemperature);
                nr.Tags.AlarmLimits.ConfiguredTemperatureUnit = r.Value.ConfiguredTemperatureUnit;

                // -- Parse
                ar.RalroraReports.Processed.Add(nr);
            }

            // Manual reports carry fewer tags than automated ones: no serial numbers, reported
            // time, moved flag, battery or activation data. ReportMetaData must be present here as
            // in the automated loop.
            foreach(KeyValuePair<string, ParsedReportData> r in prd.ManualReportData)
            {
                // Process Manual Reports

                NormalizedReport nr = new NormalizedReport();

                nr.DailyTemperatureRecords = r.Value.Processed.DailyTemperatureStatsRecord;
                nr.Metadata = r.Value.ReportMetaData;
                nr.TemperatureAlarmResults = r.Value.Processed.AlarmStats;
                nr.Tags.IsValidated = r.Value.IsValidated;

                // Ralrora - Report
                nr.Tags.Ralrora.ReportType = RalroraReportTypeEnum.Name.MANUAL;

                nr.Metadata.Tags.RalroraReportType = RalroraReportTypeEnum.Name.MANUAL;
                nr.Metadata.Tags.RalroraReportMetadataSource = CommonLogParser.GetRalroraMetadataSource(r.Value.ReportMetaData.Source);
                if (r.Value.ReportMetaData.Timestamp.HasValue)
                {
                    nr.Tags.Ralrora.ReportTime = Helper.FromUnixTime(r.Value.ReportMetaData.Timestamp.Value);
                }


                // Manual reports get their metadata source and the manual logger model
                if (nr.Tags.Ralrora.ReportType == RalroraReportTypeEnum.Name.MANUAL)
                {
                    // The logger model is set to MANUAL directly instead of being mapped from
                    // LoggerType.
                    nr.Tags.Ralrora.ReportMetadataSource = CommonLogParser.GetRalroraMetadataSource(r.Value.ReportMetaData.Source);
                    nr.Tags.LoggerModel = SupportedLoggerTypeEnum.Name.MANUAL;
                }

                // Ralrora - Message Data
                nr.Tags.MessageFull.DateEmailReceived = r.Value.DateEmailReceived;
                nr.Tags.MessageFull.EmailSubject = r.Value.EmailSubject;
                nr.Tags.MessageFull.MessageId = r.Value.EmailUid;
                nr.Tags.MessageFull.SenderEmailAddress = r.Value.SenderEmailAddress;

                // Ralrora - Alarm Limits
                nr.Tags.AlarmLimits.LowerAlarmDurationMinutes = Helper.ConvertStringToInt(r.Value.LowerAlarmLimitMinutes);
                nr.Tags.AlarmLimits.UpperAlarmDurationMinutes = Helper.ConvertStringToInt(r.Value.UpperAlarmLimitMinutes);
                nr.Tags.AlarmLimits.LowerAlarmTemperature = Helper.ConvertStringToDouble(r.Value.LowerAlarmLimitTemperature);
                nr.Tags.AlarmLimits.UpperAlarmTemperature = Helper.ConvertStringToDouble(r.Value.UpperAlarmLimitTemperature);
                nr.Tags.AlarmLimits.ConfiguredTemperatureUnit = r.Value.ConfiguredTemperatureUnit;

                // -- Parse
                ar.RalroraReports.Processed.Add(nr);
            }


            return ar;
        }

        /// <summary>
        /// ReportDate is the time this report object is built, in UTC, not the time of any logger
        /// report.
        /// </summary>
        public static PogoAppInfo PopulatePogoAppInfo(ProductInfo pi)
        {
            PogoAppInfo cj = new PogoAppInfo();

            cj.AppName = pi.Name;
            cj.AppVersion = pi.Version;
            cj.ReportDate = DateTime.UtcNow;

            return cj;
        }

        /// <summary>
        /// Extract job query details from the job
        /// </summary>
        /// <param name="prsd">
        /// For more data and search feature address see ParsedReportsData object
        /// </param>
        /// <returns>JobQuery</returns>
        public static JobQuery PopulateJobQuery(ParsedReportsData prsd)
        {
            JobQuery cj = new JobQuery();

            // Both search dates are read with .Value, so a search without a start or end date
            // throws InvalidOperationException here.
            cj.StartDate = prsd.SearchCriteria.StartDate.Value;
            cj.EndDate = prsd.SearchCriteria.EndDate.Value;
            // ReportEmail is left null in the output; only the address that was searched on is
            // recorded.
            cj.ReportEmail = null;
            cj.QueryEmail = prsd.SearchCriteria.EmailAddress;

            return cj;
        }
        
        /// <summary>
        /// Given a SummaryReportStats object, extract the job results details from the job space
        /// </summary>
        /// <param name="srd">
        /// SummaryReportStats object properties / values are used to populate the JobStats object
        /// </param>
        /// <returns>JobStats</returns>
        public static JobStats PopulateJobResults(SummaryReportStats srd, ParsedReportsData prsd)
        {
            // Most figures are copied straight from srd, but the manual and total report counts
            // are taken from prsd.
            JobStats js = new JobStats();

            // Populate Minutes object
            js.Minutes.Alarm = srd.AlarmMinutes;
            js.Minutes.AlarmTrigger = srd.AlarmTriggerMinutes;
            js.Minutes.DataError = srd.DataErrorMinutes;
            js.Minutes.Days = srd.DaysInMinutes;
            js.Minutes.InSpec = srd.InSpecMinutes;
            js.Minutes.OutOfRange = srd.OutOfRangeMinutes;
            js.Minutes.OutOfSpecButNotAlarming = srd.OutOfSpecButNotAlarmingMinutes;

            // Populate Percentage Object
            js.Percentages.InSpec = srd.InSpecTimePercent;
            // Each percentage is stored twice, raw and passed through
            // SummaryReportDataGenerator.GetRoundedPercentage, so consumers can use either form.
            js.Percentages.Rounded.InSpec = SummaryReportDataGenerator.GetRoundedPercentage(srd.InSpecTimePercent);
            js.Percentages.OutOfSpecButNotAlarming = srd.OutOfSpecButNotAlarmingPercent;
            js.Percentages.Rounded.OutOfSpecButNotAlarming = SummaryReportDataGenerator.GetRoundedPercentage(srd.OutOfSpecButNotAlarmingPercent);
            js.Percentages.Alarm = srd.AlarmPercent;
            js.Percentages.Rounded.Alarm = SummaryReportDataGenerator.GetRoundedPercentage(srd.AlarmPercent);
            js.Percentages.DataError = srd.DataErrorPercent;
            js.Percentages.Rounded.DataError = SummaryReportDataGenerator.GetRoundedPercentage(srd.DataErrorPercent);

            // Populate Total Object
            js.Totals.NumberReports30DTR = srd.TotalNumberReports30DTR;
            js.Totals.NumberReportsReceived = srd.TotalNumberReportsReceived;
            js.Totals.NumberUniqueLoggers = srd.TotalNumberUniqueLoggers;
            js.Totals.NumberUniqueLoggersWithAlarms = srd.TotalNumberUniqueLoggersWithAlarms;
            js.Totals.NumberMovedLoggers = srd.TotalMovedReports;
            js.Totals.RalroraManualReports = prsd.ManualReportData.Count;
            // Counts the distinct report UIDs gathered in the overall stats, while
            // RalroraInvalidReports comes from srd's failed count.
            js.Totals.RalroraReports = prsd.OverallReportStats.TotalReportUids.Count;
            js.Totals.RalroraInvalidReports = srd.TotalNumberReportsFailed;

            // Orders the sender entries by key and copies them into a new dictionary that becomes
            // js.Sender.
            var sortedSenders = prsd.SenderReportsStats.OrderBy(r => r.Key).ToDictionary(r => r.Key, r => r.Value);
            foreach (var i in sortedSenders)
            {
                // The sorted lists are assigned back onto the value objects. Those objects are
                // shared with prsd.SenderReportsStats, so the sender stats in prsd end up sorted
                // as well.
                i.Value.DateRangeOfReportsSent = i.Value.DateRangeOfReportsSent.OrderBy(x => x).ToList();
                i.Value.PhoneModel = i.Value.PhoneModel.OrderBy(x => x).ToList();
                i.Value.AppVersion = i.Value.AppVersion.OrderBy(x => x).ToList();
                i.Value.OSVersion = i.Value.OSVersion.OrderBy(x => x).ToList();
            }
            js.Sender = sortedSenders;

            return js;
        }

        /// <summary>
        /// Serializes the whole report with Newtonsoft.Json into UTF-8 bytes and passes them with
        /// fileName to the zip helper; fileName also appears in the log message on failure.
        /// </summary>
        public static byte[] CompressReport(string fileName, AdvancedReport ar)
        {
            try
            {
                string s = Newtonsoft.Json.JsonConvert.SerializeObject(ar);
                byte[] bs = Encoding.UTF8.GetBytes(s);

                byte[] comp = Helper.CompressZipArchive(fileName, bs);

                return comp;
            } catch (Exception e)
            {
                // Any exception is logged and turned into a null result, so callers must check for
                // null before writing or sending the bytes.
                Helper.PrintExceptionToLog(e, "Error building report '" + fileName + "'");
                return null;
            }
        }
    }
}
