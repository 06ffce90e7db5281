/*
 * Static helpers that take parsed logger reports from raw metadata to per-report and overall alarm
 * statistics. For each report, metadata is chosen (the attachment or the email body text), then
 * the report type, serial number, timestamp, GPS and battery fields are filled in on the shared
 * ParsedReportData. RunAlarmCalculationsAgainstAllReports hands each report to a logger-specific
 * processor that fills DailyTemperatureStatsRecord. It then folds those daily records into
 * AlarmStats totals, percentages and continuous alarm runs. Collection-level methods record UIDs,
 * attachment names and loggers with alarms on ParsedReportsData; their dictionary methods keep the
 * first entry for a repeated key.
 */
using Newtonsoft.Json;
using PogoLITE.Helpers;
using PogoLITE.Models;
using PogoLITE.Models.Parsing;
using PogoLITE.Processors;
using PogoLT.Processors;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PogoLITE.Processors
{
    class CommonLogProcessor
    {
        /// <summary>
        /// Pulls the serial out of Refrigerator.DeviceId. With a colon it takes the text between
        /// the first and second colons, strips double quotes and trims, so type:"A1 " gives A1.
        /// With no colon the whole id is returned untouched. Returns null when Refrigerator or
        /// DeviceId is missing.
        /// </summary>
        public static string GetSerialNumber(ReportMetaData reportMetaData)
        {
            string serialNumber = null;
            if (reportMetaData.Refrigerator != null)
            {
                if (reportMetaData.Refrigerator.DeviceId != null)
                {
                    var split = reportMetaData.Refrigerator.DeviceId.Split(':');
                    if (split.Length > 1)
                    {
                        serialNumber = split[1].Replace("\"", "").Trim();
                    }
                    else
                    {
                        serialNumber = split[0];
                    }
                }
                else
                {
                    Log.Debug(" - Property deviceid is missing from the attached json file - unable to extract the serial number");
                }
            }
            else
            {
                Log.Debug(" - Property refrigerator is missing from the attached json file - unable to extract the serial number");
            }

            return serialNumber;
        }

        /// <summary>
        /// A report counts as manual when either manual-report field is present at all. An empty
        /// string still counts, since only null is tested.
        /// </summary>
        public static bool IsReportManual(ReportMetaData reportMetaData)
        {
            bool manual = false;

            if (reportMetaData.ManualReportDetails != null || reportMetaData.ManualReportReason != null)
            {
                manual = true;
            }

            return manual;
        }

        /// <summary>
        /// Keeps the first UID seen for each report date/time; a later report with the same
        /// timestamp is logged and dropped. The dictionary is created on first use, so callers need
        /// not initialise it.
        /// </summary>
        public static ParsedReportsData TrackReportUidsByReportDateTime(ParsedReportsData parsedReportsData, DateTime ralroraReportDateTime, string uid)
        {
            if (parsedReportsData.ReportUidsByReportDateTime == null)
            {
                parsedReportsData.ReportUidsByReportDateTime = new Dictionary<DateTime, string>();
            }

            if (!parsedReportsData.ReportUidsByReportDateTime.ContainsKey(ralroraReportDateTime))
            {
                parsedReportsData.ReportUidsByReportDateTime.Add(ralroraReportDateTime, uid);
            }
            else
            {
                Log.Debug(" - Duplicate: a report with this report data/time has already been added");
            }

            return parsedReportsData;
        }

        /// <summary>
        /// stats becomes the OverallReportStats itself, so the list edits below act on the caller's
        /// object. TotalReportUids gains the manual and to-download UIDs, duplicates are removed,
        /// then failed UIDs are taken out. Example: manual [a], to-download [a,b,c], failures [c]
        /// and empty totals give TotalReportUids [a,b] and TotalNonManualReportUids [b].
        /// </summary>
        public static ParsedReportsData TrackOverallReportStatus(ParsedReportsData parsedReportsData, OverallReportStats stats)
        {
            parsedReportsData.OverallReportStats = stats;

            parsedReportsData.OverallReportStats.TotalReportUids.AddRange(stats.ManualReportUids);
            parsedReportsData.OverallReportStats.TotalReportUids.AddRange(stats.UidsToDownload);
            // Distinct runs before the removals, so each failed UID is present at most once when
            // List.Remove, which drops only the first match, takes it out.
            parsedReportsData.OverallReportStats.TotalReportUids = parsedReportsData.OverallReportStats.TotalReportUids.Distinct().ToList();

            foreach (string failure in stats.ReportFailuresByUid)
            {
                parsedReportsData.OverallReportStats.TotalReportUids.Remove(failure);
            }

            // TotalNonManualReportUids is appended to, not rebuilt, and nothing here removes
            // duplicates, so a UID repeated in UidsToDownload is added each time.
            foreach (string uid in parsedReportsData.OverallReportStats.UidsToDownload)
            {
                if (!parsedReportsData.OverallReportStats.ManualReportUids.Contains(uid))
                {
                    if (!parsedReportsData.OverallReportStats.ReportFailuresByUid.Contains(uid))
                    {
                        parsedReportsData.OverallReportStats.TotalNonManualReportUids.Add(uid);
                    }
                }
            }

            return parsedReportsData;
        }

        /// <summary>
        /// Stores the given list object for a UID. A second call for the same UID leaves the first
        /// list in place and only logs.
        /// </summary>
        public static ParsedReportsData TrackAttachmentNamesByUid(ParsedReportsData parsedReportsData, string uid, List<string> list)
        {
            if (parsedReportsData.AttachmentNamesByUid == null)
            {
                parsedReportsData.AttachmentNamesByUid = new Dictionary<string, List<string>>(); ;
            }

            if (!parsedReportsData.AttachmentNamesByUid.ContainsKey(uid))
            {
                parsedReportsData.AttachmentNamesByUid.Add(uid, list);
            }
            else
            {
                Log.Debug(" - Duplicate: a report with this report data/time has already been added");
            }

            return parsedReportsData;
        }

        /// <summary>
        /// A null metadata argument leaves any existing ReportMetaData unchanged rather than
        /// clearing it.
        /// </summary>
        public static ParsedReportData AddMetaDataToDeviceReport(ParsedReportData parsedReportData, ReportMetaData reportMetaData)
        {
            if (reportMetaData != null)
            {
                parsedReportData.ReportMetaData = reportMetaData;
            }

            return parsedReportData;
        }

        /// <summary>
        /// Only the manual case writes to the report (IsManualReport and LoggerType "Manual").
        /// Otherwise LoggerType keeps whatever value it had, and
        /// RunAlarmCalculationsAgainstAllReports later matches on that value.
        /// </summary>
        public static ParsedReportData SetReportType(ParsedReportData parsedReportData)
        {
            if (parsedReportData.ReportMetaData != null)
            {
                bool isManual = CommonLogProcessor.IsReportManual(parsedReportData.ReportMetaData);

                if (isManual)
                {
                    parsedReportData.IsManualReport = true;
                    parsedReportData.LoggerType = "Manual";
                    Log.Debug("   - Detected report type: Manual");
                }
                else
                {
                    Log.Debug("   - Detected report type: 30 DTR");
                }
            }
            else
            {
                Log.Error("   - Detected report type: Unknown (report metadata is missing)");
            }

            return parsedReportData;
        }

        /// <summary>
        /// The low-battery text and flag are both set or both reset on every call, so a later call
        /// with the battery fields cleared reverses an earlier low result.
        /// </summary>
        public static ParsedReportData DetermineBatteryStatus(ParsedReportData parsedReportData)
        {
            if (IsLowBattery(parsedReportData))
            {
                Log.Debug("   - Low battery detected");
                parsedReportData.LowBatteryText = "Low Battery";
                parsedReportData.IsBatteryLow = true;
            }
            else
            {
                Log.Debug("   - Battery status ok");
                parsedReportData.LowBatteryText = null;
                parsedReportData.IsBatteryLow = false;
            }

            return parsedReportData;
        }

        /// <summary>
        /// A battery alarm value or a battery warning value is enough on its own. Whitespace-only
        /// text counts as present, because only null and "" are treated as empty.
        /// </summary>
        private static bool IsLowBattery(ParsedReportData prd)
        {
            bool yes = false;
            if (!CommonLogProcessor.IsStringNullOrEmpty(prd.TsBattAlarm) || !CommonLogProcessor.IsStringNullOrEmpty(prd.TsBattWarning))
            {
                yes = true;
            }

            return yes;
        }

        /// <summary>
        /// Behaves like string.IsNullOrEmpty, so " " returns false.
        /// </summary>
        public static bool IsStringNullOrEmpty(string s)
        {
            bool yes = false;

            if (s == null || s == "")
            {
                yes = true;
            }

            return yes;
        }

        /// <summary>
        /// Dispatches each report by a substring of LoggerType, checked in the order FT2,
        /// MetaFridge, Haier, so the first match wins. A LoggerType matching none of them, such as
        /// "Manual", skips the logger-specific step but still goes through aggregation with
        /// whatever daily records the report already holds.
        /// </summary>
        public static ParsedReportsData RunAlarmCalculationsAgainstAllReports(ParsedReportsData parsedReportsData)
        {
            foreach (var rpt in parsedReportsData.ReportData)
            {
                // Contains is case-sensitive, so the logger type must carry these substrings
                // exactly.
                if (rpt.Value.LoggerType.Contains("FT2"))
                {
                    FridgeTag2LogProcessor.RunAlarmCalculationsForThisReport(rpt.Value);
                }
                else if (rpt.Value.LoggerType.Contains("MetaFridge"))
                {
                    MetaFridgeLogProcessor.RunAlarmCalculationsForThisReport(rpt.Value);
                }
                else if (rpt.Value.LoggerType.Contains("Haier"))
                {
                    HaierLogProcessor.RunAlarmCalculationsForThisReport(rpt.Value);
                }

                CommonLogProcessor.AggregateAlarmCalculationResultsForThisReport(rpt.Value);
            }

            return parsedReportsData;
        }

        /// <summary>
        /// Folds the per-day records into AlarmStats. Minute totals are added with +=, so running
        /// this twice on one report doubles them. It expects AlarmStats and its lists to exist
        /// already. Days are taken in the record dictionary's enumeration order, and the run
        /// tracking treats that order as consecutive days.
        /// </summary>
        public static ParsedReportData AggregateAlarmCalculationResultsForThisReport(ParsedReportData parsedReportData)
        {
            // current is the length, in days, of the alarm run being built. The type strings are
            // "continuous" for a day whose alarm minutes fill the whole day and "fractional" for a
            // partial alarm day.
            double current = 0;
            double currentAlarmDayFraction = 0;
            string currentType = null;
            string previousType = null;



            foreach (var da in parsedReportData.Processed.DailyTemperatureStatsRecord)
            {
                parsedReportData.Processed.AlarmStats.Minutes.InSpec += da.Value.InSpecTimeMinutes;
                parsedReportData.Processed.AlarmStats.Minutes.OutOfSpecButNotAlarming += da.Value.OutOfSpecButNotAlarmingMinutes;
                parsedReportData.Processed.AlarmStats.Minutes.Alarm += da.Value.AlarmTimeMinutes;
                parsedReportData.Processed.AlarmStats.Minutes.DataError += da.Value.DataErrorMinutes;
                parsedReportData.Processed.AlarmStats.Minutes.Days += da.Value.DaysInMinutes;

                // A day adds to the temperature range only when both its minimum and maximum are
                // known. Repeated values are stored once, since only Min and Max are read from the
                // list later.
                if (da.Value.MinimumTemperature != null && da.Value.MaximumTemperature != null)
                {
                    if (!parsedReportData.Processed.AlarmStats.TemperatureRange.Contains((double)da.Value.MinimumTemperature))
                    {
                        parsedReportData.Processed.AlarmStats.TemperatureRange.Add((double)da.Value.MinimumTemperature);
                    }
                    if (!parsedReportData.Processed.AlarmStats.TemperatureRange.Contains((double)da.Value.MaximumTemperature))
                    {
                        parsedReportData.Processed.AlarmStats.TemperatureRange.Add((double)da.Value.MaximumTemperature);
                    }
                }

                // Fraction of the day spent alarming: alarm minutes equal to MINUTES_IN_DAY give
                // 1, and half that gives 0.5.
                currentAlarmDayFraction = da.Value.AlarmTimeMinutes / Constants.MINUTES_IN_DAY;

                // A full alarm day always extends the run. A partial day extends a run that
                // follows a full day, or starts the first run. Two partial days in a row close the
                // previous run and start a new one. With fractions 0.5, 1, 1, 0.25, 0.25 the run
                // grows 0.5, 1.5, 2.5, 2.75; the fifth day then stores 2.75 and starts 0.25, which
                // is stored after the loop.
                if (currentAlarmDayFraction > 0)
                {
                    if (currentAlarmDayFraction == 1)
                    {
                        currentType = "continuous";
                    }
                    else
                    {
                        currentType = "fractional";
                    }

                    if (currentType == "continuous") // the current value is an alarm full day - track it
                    {
                        current += currentAlarmDayFraction;
                    }
                    else if (currentType == "fractional" && previousType == "continuous")
                    {
                        current += currentAlarmDayFraction; // add to the continuous alarm day
                    }
                    else if (currentType == "fractional" && previousType == null)
                    {
                        current += currentAlarmDayFraction; // add to the continuous alarm day
                    }
                    else if (currentType == "fractional" && previousType == "fractional")
                    {
                        // it is the end of a continuous alarm day series
                        if (current > 0)
                        {
                            // Run lengths are stored once per distinct value, so two separate runs
                            // of the same length appear as a single entry.
                            if (!parsedReportData.Processed.AlarmStats.Days.ContinuousAlarmDaysList.Contains(current))
                            {
                                parsedReportData.Processed.AlarmStats.Days.ContinuousAlarmDaysList.Add(current);
                            }
                        }
                        current = 0;

                        // first fractional alarm day event in a new series - start a new series
                        previousType = currentType;
                        current += currentAlarmDayFraction;

                    }
                    else if (currentType == "continuous" && previousType == "continuous")
                    {
                        current += currentAlarmDayFraction;
                    }
                    else
                    {
                        Log.Error("   - Encountered unknown scenario while calculating continuous alarming days");
                    }
                }
                else
                {
                    // A day with no alarm closes any open run and resets current.
                    if (current > 0)
                    {
                        if (!parsedReportData.Processed.AlarmStats.Days.ContinuousAlarmDaysList.Contains(current))
                        {
                            parsedReportData.Processed.AlarmStats.Days.ContinuousAlarmDaysList.Add(current);
                        }
                    }

                    current = 0;

                }
                // This runs on non-alarm days too, where currentType still holds the last alarm
                // day's type. A partial day after a gap therefore goes through the
                // follows-full-day branch or the two-partials branch, and both start a new run
                // because current is already 0.
                previousType = currentType;
            }

            // last value - store a continuous alarm summary if there was one active
            if (current > 0)
            {
                // The final run follows the same distinct-value rule; without this step a run
                // reaching the last day would be lost.
                if (!parsedReportData.Processed.AlarmStats.Days.ContinuousAlarmDaysList.Contains(current))
                {
                    parsedReportData.Processed.AlarmStats.Days.ContinuousAlarmDaysList.Add(current);
                }

                current = 0;
            }


            // just count the number of keys in the list - we have data for each day that exists in the report - so that simple count is the total number of days in the report
            parsedReportData.Processed.AlarmStats.Days.Report = parsedReportData.Processed.DailyTemperatureStatsRecord.Count();
            // Report counts every daily record, DataError counts days flagged as data errors, and
            // WithAlarms counts days with any alarm minutes at all.
            parsedReportData.Processed.AlarmStats.Days.DataError = parsedReportData.Processed.DailyTemperatureStatsRecord.Where(item => item.Value.IsDataError == true).Count();
            parsedReportData.Processed.AlarmStats.Days.WithAlarms = parsedReportData.Processed.DailyTemperatureStatsRecord.Where(item => item.Value.AlarmTimeMinutes > 0).Count();

            // Max and Min are set only when at least one day had both temperatures; otherwise they
            // keep their prior values.
            if (parsedReportData.Processed.AlarmStats.TemperatureRange.Count > 0)
            {
                parsedReportData.Processed.AlarmStats.MaxTemperature = parsedReportData.Processed.AlarmStats.TemperatureRange.Max();
                parsedReportData.Processed.AlarmStats.MinTemperature = parsedReportData.Processed.AlarmStats.TemperatureRange.Min();
            }

            // LongestContinuousAlarm is left unchanged when no run was recorded.
            if (parsedReportData.Processed.AlarmStats.Days.ContinuousAlarmDaysList.Count > 0)
            {
                parsedReportData.Processed.AlarmStats.Days.LongestContinuousAlarm = parsedReportData.Processed.AlarmStats.Days.ContinuousAlarmDaysList.Max();
            }

            // Each percentage is the category's minutes over the total day minutes. For two days
            // of records with one day's worth in spec and half a day in alarm, this gives InSpec
            // 50 and Alarm 25. All four are left unchanged when the total is zero.
            if (parsedReportData.Processed.AlarmStats.Minutes.Days > 0)
            {
                parsedReportData.Processed.AlarmStats.Percentages.DataError = (parsedReportData.Processed.AlarmStats.Minutes.DataError / parsedReportData.Processed.AlarmStats.Minutes.Days) * 100;
                parsedReportData.Processed.AlarmStats.Percentages.InSpec = (parsedReportData.Processed.AlarmStats.Minutes.InSpec / parsedReportData.Processed.AlarmStats.Minutes.Days) * 100;
                parsedReportData.Processed.AlarmStats.Percentages.OutOfSpecButNotAlarming = (parsedReportData.Processed.AlarmStats.Minutes.OutOfSpecButNotAlarming / parsedReportData.Processed.AlarmStats.Minutes.Days) * 100;
                parsedReportData.Processed.AlarmStats.Percentages.Alarm = (parsedReportData.Processed.AlarmStats.Minutes.Alarm / parsedReportData.Processed.AlarmStats.Minutes.Days) * 100;
            }

            return parsedReportData;
        }

        /// <summary>
        /// Reads the processed daily records, so it belongs after the alarm calculations. Only
        /// reports with a serial are counted. For each one, the number of alarm days is recorded
        /// under both LogicalSerialNumber and Serial, and the first report seen for a key wins.
        /// Every such serial joins UniqueLoggers whether or not it alarmed.
        /// </summary>
        public static ParsedReportsData TrackOverallReportLoggersWithAlarms(ParsedReportsData parsedReportsData)
        {

            foreach (var rpt in parsedReportsData.ReportData)
            {
                if (rpt.Value.Serial != null)
                {
                    var alarmRecords = rpt.Value.Processed.DailyTemperatureStatsRecord.Where(item => item.Value.AlarmTimeMinutes > 0).Count();

                    if (alarmRecords > 0)
                    {
                        if (!parsedReportsData.OverallReportStats.LoggersWithAlarms.ContainsKey(rpt.Value.LogicalSerialNumber))
                        {
                            parsedReportsData.OverallReportStats.LoggersWithAlarms.Add(rpt.Value.LogicalSerialNumber, alarmRecords);
                        }

                        if (!parsedReportsData.OverallReportStats.LoggersWithAlarmsBySN.ContainsKey(rpt.Value.Serial))
                        {
                            parsedReportsData.OverallReportStats.LoggersWithAlarmsBySN.Add(rpt.Value.Serial, alarmRecords);
                        }
                    }

                    if (!parsedReportsData.OverallReportStats.UniqueLoggers.Contains(rpt.Value.Serial))
                    {
                        parsedReportsData.OverallReportStats.UniqueLoggers.Add(rpt.Value.Serial);
                    }
                }
            }

            return parsedReportsData;
        }

        /// <summary>
        /// Falls back to the email body text as metadata only when no attachment metadata exists
        /// and the body text yielded at least one parsed property. Otherwise ReportMetaData stays
        /// null, and later steps log that it is missing.
        /// </summary>
        public static void SetReportMetadata(ParsedReportData prd)
        {
            Log.Debug("     - Does the report metadata file attachment exist?");
            if (prd.ReportMetaData == null)
            {
                Log.Debug("       - No. Report metadata file attachment is missing. Use report metadata from email body text instead");
                if (prd.ReportBodyText != null)
                {
                    Log.Debug("       - Does the report metadata exist in the body text?");
                    if (prd.ReportBodyText.PropertiesParsed > 0)
                    {
                        Log.Debug("         - Yes. Use report metadata from email body text instead");
                        prd.ReportMetaData = prd.ReportBodyText;
                    }
                    else
                    {
                        Log.Error("         - No. Report metadata does not exist for this email report");
                    }
                }
            }
            else
            {
                Log.Debug("       - Yes. Report metadata file attachment exists. Use report metadata from this attachment");
            }
        }

        /// <summary>
        /// When a GPS correction was used and the corrected reading has an accuracy, the corrected
        /// accuracy, latitude and longitude overwrite the top-level location values. Latitude and
        /// longitude are copied even if they are null. In every other case the location is left as
        /// it was.
        /// </summary>
        public static void SetGpsCoordinatesInReportMetadata(ParsedReportData prd)
        {
            if (prd.ReportMetaData != null)
            {
                if (prd.ReportMetaData.Location != null)
                {
                    if (prd.ReportMetaData.Location.GpsCorrectionUsed != null)
                    {
                        if (prd.ReportMetaData.Location.Used.Accuracy != null)
                        {
                            prd.ReportMetaData.Location.Accuracy = prd.ReportMetaData.Location.Used.Accuracy;
                            prd.ReportMetaData.Location.Latitude = prd.ReportMetaData.Location.Used.Latitude;
                            prd.ReportMetaData.Location.Longitude = prd.ReportMetaData.Location.Used.Longitude;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads IsManualReport, so SetReportType must run first or a manual report will go through
        /// the serial lookup. An existing serial is never replaced. From a json attachment the
        /// serial is parsed out of DeviceId by GetSerialNumber, from body text DeviceId is used as
        /// is, and any other Source leaves Serial unset.
        /// </summary>
        public static void PopulateSerialNumberFromReportMetadata(ParsedReportData prd)
        {
            if (prd.IsManualReport)
            {
                Log.Debug("   - Manual reports do not have serial numbers");
            }
            else
            {
                Log.Debug("   - Has the device report been populated with the serial number from the log file?");
                if (prd.Serial != null)
                {
                    Log.Debug("     - Yes. No need to get serial number from the report metadata");
                }
                else
                {
                    Log.Debug("     - No. Let's look in the report metadata for the serial number");
                    Log.Debug("     - Does the report metadata exist?");
                    if (prd.ReportMetaData == null)
                    {
                        Log.Error("       - No. Report metadata does not exist. Unable to get the serial number.");
                    }
                    else
                    {
                        Log.Debug("       - Yes. Report metadata found");
                        Log.Debug("       - Does the serial number exist in the report metadata?");
                        if (prd.ReportMetaData.Refrigerator?.DeviceId != null)
                        {
                            if (prd.ReportMetaData.Source == "jsonFile")
                            {
                                Log.Debug("         - Yes. Serial number found in report metadata (sourced from json attachment)");
                                string serial = CommonLogProcessor.GetSerialNumber(prd.ReportMetaData);
                                prd.Serial = serial;
                            }
                            else if (prd.ReportMetaData.Source == "bodyText")
                            {
                                Log.Debug("         - Yes. Serial number found in report metadata (sourced from email body text)");
                                prd.Serial = prd.ReportMetaData.Refrigerator.DeviceId;
                            }
                        }
                        else
                        {
                            Log.Error("         - No. Serial number NOT found in the report metadata ");
                        }
                    }
                }
                // Runs on every non-manual path, so an empty serial, including one already on the
                // report, ends up null for later null checks such as the one in
                // TrackOverallReportLoggersWithAlarms.
                if (prd.Serial == "")
                {
                    Log.Error("     - Blank serial number detected");
                    prd.Serial = null;
                }
            }
        }

        /// <summary>
        /// Picks the timestamp by metadata Source. A json attachment's Unix timestamp is converted
        /// with Helper.FromUnixTime, while body text supplies an already parsed date/time.
        /// </summary>
        public static void PopulateRalroraTimeFromReportMetadata(ParsedReportData prd)
        {
            Log.Debug("   - Does report metadata exist?");
            if (prd.ReportMetaData == null)
            {
                Log.Error("     - No. Report metadata is missing. Unable to get the Ralrora timestamp");
            }
            else
            {
                Log.Debug("     - Yes. Report metadata exists");
                Log.Debug("     - Does the ralrora timestamp exist in the report metadata?");

                if (prd.ReportMetaData.Timestamp != null && prd.ReportMetaData.Source == "jsonFile")
                {
                    Log.Debug("       - Yes. Ralrora timestamp found in report metadata (sourced from json attachment)");
                    prd.RalroraReportDateTime = Helper.FromUnixTime(prd.ReportMetaData.Timestamp.Value);
                }
                else if (prd.ReportMetaData.TimestampDateTimeBodyText != null && prd.ReportMetaData.Source == "bodyText")
                {
                    // The value is read from ReportBodyText rather than ReportMetaData. When it is
                    // null, nothing is set and nothing is logged.
                    if (prd.ReportBodyText.TimestampDateTimeBodyText != null)
                    {
                        Log.Debug("       - Yes. Ralrora timestamp found in report metadata (sourced from email body text)");
                        prd.RalroraReportDateTime = prd.ReportBodyText.TimestampDateTimeBodyText;
                    }
                }
                else
                {
                    Log.Error("       - No. Failed to find the ralrora timestamp in the report metadata");
                }
            }
        }

    }
}
