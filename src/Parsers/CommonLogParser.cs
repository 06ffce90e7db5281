/*
 * Maps report header text to a log type name and then to a logger enum, combines parsed
 * temperature-logger reports into one ParsedReportsData keyed by serial number, and collects
 * statistics for each sender. Initialize must run before any lookup, because GetLogType,
 * GetLoggerTypeMap and GetRalroraMetadataSource only read the static dictionaries it fills. A
 * single report is folded in with AddDailyReportToFinalReportList, and a batch with Merge;
 * FixIncorrectTimeForSerialNumberReportData rewrites a report's record dates from its
 * RalroraReportDateTime. CompileSenderReportStats reads the ReportData those merges fill, so it
 * gives per-serial day counts only after them.
 */
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Parsing.FridgeTag2;
using PogoLITE.Models.Parsing.MetaFridge;
using PogoLITE.Models.Parsing.Haier;
using PogoLT.Models;
using PogoLT.Enums;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace PogoLITE.Parsers
{
    /// <summary>
    /// All state is static and shared by every caller, so the maps filled by Initialize are the
    /// same for the whole process.
    /// </summary>
    class CommonLogParser
    {
        /// <summary>
        /// First-stage lookup: report header text, or the Haier indicator, to an internal log type
        /// name such as "FT2" or "Haier".
        /// </summary>
        public static Dictionary<string, string> LogTypeMap = new Dictionary<string, string>();
        /// <summary>
        /// Second-stage lookup: the internal log type name from LogTypeMap, plus "Manual", to the
        /// SupportedLoggerTypeEnum value.
        /// </summary>
        public static Dictionary<string, SupportedLoggerTypeEnum.Name> LoggerTypeMap = new Dictionary<string, SupportedLoggerTypeEnum.Name>();
        public static Dictionary<string, RalroraReportMetadataSourceEnum.Name> RalroraMetadataSource = new Dictionary<string, RalroraReportMetadataSourceEnum.Name>();
        /// <summary>
        /// Substring that GetLogType treats as a Haier header when the key has no exact match in
        /// LogTypeMap.
        /// </summary>
        public static string HaierLogTypeIndicator = "HETL";

        public static void Initialize()
        {
            // LogTypeMap and LoggerTypeMap are replaced with new dictionaries here, so their
            // entries are rebuilt from scratch on each call.
            LogTypeMap = new Dictionary<string, string>();
            LogTypeMap.Add("Q-tag Fridge-tag 2", "FT2");
            LogTypeMap.Add("CFD50 30 DTR REPORT", "MetaFridge");
            LogTypeMap.Add("Q-tag Fridge-tag 2 L", "FT2L");
            LogTypeMap.Add("Q-tag Fridge-tag 2 E", "FT2E");
            LogTypeMap.Add("Q-tag Fridge-tag Ultra Low", "FT2UL");
            LogTypeMap.Add("HETL", "Haier");

            // Every value added to LogTypeMap above has a key here, so the result of GetLogType
            // can be passed straight to GetLoggerTypeMap; "Manual" is the only extra key.
            LoggerTypeMap = new Dictionary<string, SupportedLoggerTypeEnum.Name>();
            LoggerTypeMap.Add("FT2", SupportedLoggerTypeEnum.Name.FT2);
            LoggerTypeMap.Add("MetaFridge", SupportedLoggerTypeEnum.Name.CFD50);
            LoggerTypeMap.Add("FT2L", SupportedLoggerTypeEnum.Name.FT2L);
            LoggerTypeMap.Add("FT2E", SupportedLoggerTypeEnum.Name.FT2E);
            LoggerTypeMap.Add("FT2UL", SupportedLoggerTypeEnum.Name.FT2UL);
            LoggerTypeMap.Add("Haier", SupportedLoggerTypeEnum.Name.HAIER);
            LoggerTypeMap.Add("Manual", SupportedLoggerTypeEnum.Name.MANUAL);

            // RalroraMetadataSource is added to in place rather than replaced like the two maps
            // above, and Dictionary.Add throws ArgumentException when a key is already present.
            RalroraMetadataSource.Add("bodyText", RalroraReportMetadataSourceEnum.Name.EMAIL_BODY_TEXT);
            RalroraMetadataSource.Add("jsonFile", RalroraReportMetadataSourceEnum.Name.JSON_ATTACHMENT);
        }

        /// <summary>
        /// Returns null when the key neither matches exactly nor contains the Haier indicator. The
        /// key must not be null, since ContainsKey throws ArgumentNullException here and nothing
        /// catches it.
        /// </summary>
        public static string GetLogType (string key)
        {
            string logType = null;
            // An exact match is tried first, so "Q-tag Fridge-tag 2 L" gives "FT2L" and not "FT2".
            if (LogTypeMap.ContainsKey(key))
            {
                logType = LogTypeMap[key];
            } else if (key.Contains(HaierLogTypeIndicator))
            {
                // Any key that contains "HETL", for example "HETL 7", resolves to "Haier" even
                // without an exact entry.
                logType = "Haier";
            }
            return logType;
        }

        ///<summary>
        ///Adds daily report to the final report 
        ///</summary>
        public static ParsedReportsData AddDailyReportToFinalReportList(ParsedReportsData parsedReportsData, ParsedReportData parsedReportData)
        {
            // ReportData is keyed by Serial here, while Merge keys it by LogicalSerialNumber.
            if (parsedReportData.Serial != null)
            {
                if (parsedReportsData.ReportData.ContainsKey(parsedReportData.Serial))
                {
                    if (parsedReportsData.ReportData[parsedReportData.Serial].ReportMetaData != null)
                    {
                        if (parsedReportData.ReportMetaData != null)
                        {
                            // Metadata is replaced only by a strictly newer timestamp; an equal or
                            // older one keeps the stored metadata.
                            if (parsedReportData.ReportMetaData.Timestamp > parsedReportsData.ReportData[parsedReportData.Serial].ReportMetaData.Timestamp)
                            {
                                parsedReportsData.ReportData[parsedReportData.Serial].ReportMetaData = parsedReportData.ReportMetaData;
                            }
                            else
                            {
                                Debug.WriteLine("debug");
                            }
                        }
                    }
                    else
                    {
                        // A stored entry with no metadata takes the incoming metadata, even when
                        // that metadata is null.
                        parsedReportsData.ReportData[parsedReportData.Serial].ReportMetaData = parsedReportData.ReportMetaData;
                    }

                    // Contains("FT2") also matches FT2L, FT2E and FT2UL, so all Fridge-tag
                    // variants share the FridgeTag2 record set.
                    if (parsedReportData.LoggerType.Contains("FT2"))
                    {   
                        foreach (KeyValuePair<DateTime, FridgeTag2TemperatureRecord> temperatureRecord in parsedReportData
                            .Parsed.FridgeTag2.TemperatureRecords)
                        {
                            // Records are keyed by date and written by indexer, so an incoming
                            // record replaces any stored record with the same date; the report
                            // added last wins. Merge does the opposite.
                            parsedReportsData.ReportData[parsedReportData.Serial].Parsed.FridgeTag2.TemperatureRecords[temperatureRecord.Key] =
                                temperatureRecord.Value;
                        }
                    }
                    else if (parsedReportData.LoggerType.Contains("MetaFridge"))
                    {
                        foreach (KeyValuePair<DateTime, MetaFridgeTemperatureRecord> temperatureRecord in parsedReportData
                            .Parsed.MetaFridge.TemperatureRecords)
                        {
                            parsedReportsData.ReportData[parsedReportData.Serial].Parsed.MetaFridge.TemperatureRecords[temperatureRecord.Key] =
                                temperatureRecord.Value;
                        }
                    }
                    else if (parsedReportData.LoggerType.Contains("Haier"))
                    {
                        foreach (KeyValuePair<DateTime, HaierTemperatureRecord> temperatureRecord in parsedReportData
                            .Parsed.Haier.TemperatureRecords)
                        {
                            parsedReportsData.ReportData[parsedReportData.Serial].Parsed.Haier.TemperatureRecords[temperatureRecord.Key] =
                                temperatureRecord.Value;
                        }
                    }
                } 
                else
                {
                    // The first report seen for a serial is stored as given, so its record
                    // dictionaries become the ones that later reports for that serial write into.
                    parsedReportsData.ReportData.Add(parsedReportData.Serial, parsedReportData);
                }
            }
            else
            {
                if (parsedReportData.IsManualReport)
                {
                    // Manual reports are keyed by EmailUid, the only identifier they are
                    // guaranteed to carry here.
                    parsedReportsData.ManualReportData.Add(parsedReportData.EmailUid, parsedReportData);
                }
                else
                {
                    // Such a report is not stored anywhere; the error log line is the only trace
                    // of it.
                    Log.Error(" - Report with no serial number that is not marked as a manual report type");
                }
            }

            return parsedReportsData;
        }

        /// <summary>
        /// Merge current FridgeTag2Report with a new new report
        /// </summary>
        public static ParsedReportsData Merge(ParsedReportsData mergedParsedReport,
            List<ParsedReportData> parsedReports)
        {
            //sorting the report by the report archive timestamp on email reception time
            List<ParsedReportData> parsedReportsOrderByEmailReceivedDate = parsedReports
                .Where(x => x.IsValidated)
                .OrderByDescending(x => x.DateEmailReceived)
                .OrderByDescending(x => x.RalroraReportDateTime)
                .ToList();

            // The last OrderByDescending replaces the first as primary key, and LINQ ordering is
            // stable. Reports are therefore newest RalroraReportDateTime first, with
            // DateEmailReceived descending breaking ties. Unvalidated reports are dropped before
            // the loop.
            foreach (ParsedReportData thisParsedReport in parsedReportsOrderByEmailReceivedDate)
            {
                if (thisParsedReport.LogicalSerialNumber != null)
                {
                    // When the serial is not yet present, the whole report is added at the bottom
                    // of this branch and its records become the base set for that serial.
                    if (mergedParsedReport.ReportData.ContainsKey(thisParsedReport.LogicalSerialNumber))
                    {
                        if (thisParsedReport.LoggerType.Contains("FT2"))
                        {
                            foreach (KeyValuePair<DateTime, FridgeTag2TemperatureRecord> temperatureRecord in thisParsedReport
                                .Parsed.FridgeTag2.TemperatureRecords)
                            {
                                // A date already in the merged set is never overwritten. Because
                                // the newest reports come first, the newest report's reading for
                                // each date is the one kept.
                                if (mergedParsedReport
                                    .ReportData[thisParsedReport.LogicalSerialNumber]
                                    .Parsed.FridgeTag2.TemperatureRecords.ContainsKey(temperatureRecord.Key) == false)
                                {
                                    mergedParsedReport.ReportData[thisParsedReport.LogicalSerialNumber]
                                        .Parsed.FridgeTag2.TemperatureRecords[temperatureRecord.Key] 
                                        = temperatureRecord.Value;
                                }
                            }
                        }
                        else if (thisParsedReport.LoggerType.Contains("MetaFridge"))
                        {
                            foreach (KeyValuePair<DateTime, MetaFridgeTemperatureRecord> temperatureRecord in thisParsedReport
                                .Parsed.MetaFridge.TemperatureRecords)
                            {
                                if (mergedParsedReport
                                    .ReportData[thisParsedReport.LogicalSerialNumber]
                                    .Parsed.MetaFridge.TemperatureRecords.ContainsKey(temperatureRecord.Key) == false)
                                {
                                    mergedParsedReport.ReportData[thisParsedReport.LogicalSerialNumber]
                                        .Parsed.MetaFridge.TemperatureRecords[temperatureRecord.Key]
                                        = temperatureRecord.Value;
                                }
                            }
                        }
                        else if (thisParsedReport.LoggerType.Contains("Haier"))
                        {
                            foreach (KeyValuePair<DateTime, HaierTemperatureRecord> temperatureRecord in thisParsedReport
                                .Parsed.Haier.TemperatureRecords)
                            {
                                if (mergedParsedReport
                                    .ReportData[thisParsedReport.LogicalSerialNumber]
                                    .Parsed.Haier.TemperatureRecords.ContainsKey(temperatureRecord.Key) == false)
                                {
                                    mergedParsedReport.ReportData[thisParsedReport.LogicalSerialNumber]
                                        .Parsed.Haier.TemperatureRecords[temperatureRecord.Key]
                                        = temperatureRecord.Value;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The stored entry keeps this report's metadata and sender. Records from
                        // later, older reports for the same serial are added into its
                        // dictionaries.
                        mergedParsedReport.ReportData.Add(thisParsedReport.LogicalSerialNumber, thisParsedReport);
                    }     
                }
                else
                {
                    if (thisParsedReport.IsManualReport)
                    {
                        // Same handling as in AddDailyReportToFinalReportList: manual reports go
                        // to ManualReportData by EmailUid, others without a serial are only
                        // logged.
                        mergedParsedReport.ManualReportData.Add(thisParsedReport.EmailUid, thisParsedReport);
                    }
                    else
                    {
                        Log.Error(" - Report with no serial number that is not marked as a manual report type");
                    }
                }
            }

            return mergedParsedReport;
        }

        ///
        /// <summary>
        ///Calculations the total count for each sender report sent to PogoLog for each day and the total reports they have sent to us
        ///</summary>
        ///
        public static ParsedReportsData RecordSenderReportData(ParsedReportsData parsedReportsData,
            ParsedReportData parsedReportData)
        {
            // The sender's address is the key for every stats entry, and an entry is created the
            // first time a sender is seen.
            string senderEmailAddress = parsedReportData.SenderEmailAddress;

            if (parsedReportsData.SenderReportsStats.ContainsKey(senderEmailAddress) == false)
            {
                parsedReportsData.SenderReportsStats.Add(senderEmailAddress, new SenderReportStats());
            }

            // Each distinct RalroraReportDateTime is kept only once, so DateRangeOfReportsSent
            // holds the unique report times for that sender.
            if (parsedReportData.RalroraReportDateTime != null)
            {
                if (parsedReportsData.SenderReportsStats[senderEmailAddress].DateRangeOfReportsSent
                    .Contains(parsedReportData.RalroraReportDateTime.Value) == false)
                {
                    parsedReportsData.SenderReportsStats[senderEmailAddress].DateRangeOfReportsSent
                        .Add(parsedReportData.RalroraReportDateTime.Value);
                }
            }

            // These stay null unless both ReportMetaData and its AppInfo exist, and then nothing
            // is recorded for phone, app or OS.
            string OS = null;
            string OSVersion = null;
            string phoneModel = null;
            string appVersion = null;

            if (parsedReportData.ReportMetaData != null)
            {
                if (parsedReportData.ReportMetaData.AppInfo != null)
                {
                    OS = parsedReportData.ReportMetaData.AppInfo.OS;
                    OSVersion = parsedReportData.ReportMetaData.AppInfo.OSVersion;
                    phoneModel = parsedReportData.ReportMetaData.AppInfo.PhoneModel;
                    appVersion = parsedReportData.ReportMetaData.AppInfo.Version;
                }
            }
            
            // Phone models and app versions are kept as distinct values, so a sender who reports
            // ten times from one phone adds that model once.
            if (phoneModel != null)
            {
                if (parsedReportsData.SenderReportsStats[senderEmailAddress].PhoneModel
                    .Contains(phoneModel) == false)
                {
                    parsedReportsData.SenderReportsStats[senderEmailAddress].PhoneModel
                        .Add(phoneModel);
                }
            }

            if (appVersion != null)
            {
                if (parsedReportsData.SenderReportsStats[senderEmailAddress].AppVersion
                    .Contains(appVersion) == false)
                {
                    parsedReportsData.SenderReportsStats[senderEmailAddress].AppVersion
                        .Add(appVersion);
                }
            }

            // OS and version are joined with a space; for example OS "Android" and OSVersion "12"
            // are stored as "Android 12".
            if (OS != null && OSVersion != null)
            {
                string os = OS + " " + OSVersion;
                if (parsedReportsData.SenderReportsStats[senderEmailAddress].OSVersion
                    .Contains(os) == false)
                {
                    parsedReportsData.SenderReportsStats[senderEmailAddress].OSVersion
                        .Add(os);
                }
            } else if (OS == null && OSVersion != null)
            {
                if (parsedReportsData.SenderReportsStats[senderEmailAddress].OSVersion
                    .Contains("Unknown " + OSVersion) == false)
                {
                    parsedReportsData.SenderReportsStats[senderEmailAddress].OSVersion
                        .Add("Unknown " +OSVersion);
                }
            }

            return parsedReportsData;
        }
        
        /// <summary>
        /// Counts each validated report's EmailUid under its sender, then adds up the days of
        /// processed temperature statistics for each merged serial under the sender of its stored
        /// report.
        /// </summary>
        public static ParsedReportsData CompileSenderReportStats(ParsedReportsData parsedReportsData, List<ParsedReportData>
            lprd)
        {
            //Loop throug all reports sent and creates an email report count for statistics 

            foreach (ParsedReportData prd in lprd)
            {
                if (prd.IsValidated)
                {
                    string senderEmailAddress = prd.SenderEmailAddress;
                    if (parsedReportsData.SenderReportsStats.ContainsKey(senderEmailAddress) == false)
                    {
                        parsedReportsData.SenderReportsStats.Add(senderEmailAddress, new SenderReportStats());
                    }

                    // Any non-null logger type other than "Manual" counts as a 30 DTR report,
                    // whatever IsManualReport says; the manual flag is used only when the type is
                    // null or "Manual".
                    if (prd.LoggerType != null && prd.LoggerType != "Manual")
                    {
                        parsedReportsData.SenderReportsStats[senderEmailAddress].Total30DtrReportsSent.Add(prd.EmailUid);
                    }
                    else if (prd.IsManualReport)
                    {
                        parsedReportsData.SenderReportsStats[senderEmailAddress].TotalManualReportsSent.Add(prd.EmailUid);
                    }
                    else
                    {
                        // A validated report that is neither typed nor flagged manual still gets a
                        // stats entry for its sender, but it is counted in neither list.
                        Log.Error(" - Unable to determine logger type for sender email report");
                    }
                }
            }

            //Calculates the total number of unique temperature records
            foreach (KeyValuePair<string, ParsedReportData> reportData in parsedReportsData.ReportData)
            {
                // The sender credited is the one on the stored report for each serial. After Merge
                // that is the newest report for that serial.
                string senderEmailAddress = reportData.Value.SenderEmailAddress;
                if (parsedReportsData.SenderReportsStats.ContainsKey(senderEmailAddress) == false)
                {
                    parsedReportsData.SenderReportsStats.Add(senderEmailAddress, new SenderReportStats());
                }
                // The count is added to the value already stored. For example, a sender whose two
                // serials have 10 and 5 daily statistics records ends with 15 if it started at 0.
                int current = parsedReportsData.SenderReportsStats[senderEmailAddress].TotalUniqDaysTemperatureRecords;
                int val = reportData.Value.Processed.DailyTemperatureStatsRecord.Count();
                parsedReportsData.SenderReportsStats[senderEmailAddress].TotalUniqDaysTemperatureRecords =
                    current + val;
            }

            return parsedReportsData;
        }


        ///<summary>
        ///FT2 records have a bug that we need to fix with the time when the serial number is present
        ///This method will get the correct date and time and map the correct times to each serial number
        /// </summary>
        public static ParsedReportData FixIncorrectTimeForSerialNumberReportData(ParsedReportData parsedReportData)
        {
            // Without a RalroraReportDateTime the report is returned unchanged, and so is any
            // logger type that matches none of the three branches.
            if (parsedReportData.RalroraReportDateTime != null)
            {
                DateTime vdt = parsedReportData.RalroraReportDateTime.Value;

                // Records are re-dated in the order the dictionary enumerates them: the first gets
                // the date part of the report time, and each later one is one day earlier.
                if (parsedReportData.LoggerType.Contains("FT2"))
                {
                    Dictionary<DateTime, FridgeTag2TemperatureRecord> ftdata
                        = new Dictionary<DateTime, FridgeTag2TemperatureRecord>();
                    bool isFirstTimeStamp = true;
                    // The UtcNow value is only a placeholder, since the first pass always
                    // overwrites it with the report date.
                    DateTime newTimeStamp = DateTime.UtcNow;
                    foreach (KeyValuePair<DateTime, FridgeTag2TemperatureRecord> TemperatureRecord in parsedReportData
                        .Parsed.FridgeTag2.TemperatureRecords)
                    {
                        FridgeTag2TemperatureRecord ft = new FridgeTag2TemperatureRecord();
                        
                        if (isFirstTimeStamp)
                        {
                            // Only the date is kept, so a report time of 14:30 on day D gives day
                            // D at midnight, then D-1 and D-2 for the next two records.
                            newTimeStamp = vdt.Date;
                            isFirstTimeStamp = false;
                        }
                        else
                        {
                            newTimeStamp = newTimeStamp.AddDays(-1);
                        }
                        
                        ft = TemperatureRecord.Value;
                        ft.Date = newTimeStamp;

                        // Each step moves one day back, so the new keys are distinct and Add
                        // cannot meet a duplicate.
                        ftdata.Add(newTimeStamp, ft);
                    }
                    // The rebuilt dictionary replaces the old one, so the original keys are lost
                    // and only the computed dates remain.
                    parsedReportData.Parsed.FridgeTag2.TemperatureRecords = ftdata;
                }
                else if (parsedReportData.LoggerType.Contains("MetaFridge"))
                {
                    // MetaFridge records are re-dated exactly like Fridge-tag records: the report
                    // date first, then one day earlier for each record that follows.
                    Dictionary<DateTime, MetaFridgeTemperatureRecord> ftdata 
                        = new Dictionary<DateTime, MetaFridgeTemperatureRecord>();
                    bool isFirstTimeStamp = true;
                    DateTime newTimeStamp = DateTime.UtcNow;
                    foreach (KeyValuePair<DateTime, MetaFridgeTemperatureRecord> TemperatureRecord in parsedReportData
                        .Parsed.MetaFridge.TemperatureRecords)
                    {
                        MetaFridgeTemperatureRecord ft = new MetaFridgeTemperatureRecord();
                       
                        if (isFirstTimeStamp)
                        {
                            newTimeStamp = vdt.Date;
                            isFirstTimeStamp = false;
                        }
                        else
                        {
                            newTimeStamp = newTimeStamp.AddDays(-1);
                        }

                        ft = TemperatureRecord.Value;

                        ft.Date = newTimeStamp;

                        ftdata.Add(newTimeStamp, ft);
                    }

                    parsedReportData.Parsed.MetaFridge.TemperatureRecords = ftdata;
                }
                else if (parsedReportData.LoggerType.Contains("Haier"))
                {
                    Dictionary<DateTime, HaierTemperatureRecord> ftdata
                        = new Dictionary<DateTime, HaierTemperatureRecord>();
                    bool isFirstTimeStamp = true;
                    DateTime ralroraDate = DateTime.UtcNow;
                    DateTime newTimeStamp = DateTime.UtcNow;
                    // Haier records are first sorted newest key first, so the newest record gets
                    // the report time and older records are counted back from it.
                    Dictionary<DateTime, HaierTemperatureRecord> orderedList = parsedReportData
                        .Parsed.Haier.TemperatureRecords
                        .OrderByDescending(r => r.Key)
                        .ToDictionary(r => r.Key, r => r.Value);
               
                    foreach (KeyValuePair<DateTime, HaierTemperatureRecord> TemperatureRecord in orderedList)
                    {
                        HaierTemperatureRecord ft = new HaierTemperatureRecord();

                        //sets the correct time for the first record 
                        if (isFirstTimeStamp)
                        {
                            // Unlike the daily loggers, the full report time is kept here,
                            // including the time of day.
                            ralroraDate = vdt;
                            newTimeStamp = ralroraDate;
                            isFirstTimeStamp = false;
                        }
                        else
                        { 
                            // Each older record is placed 6 minutes before the one after it; with
                            // report time T, three records become T, T-6 min and T-12 min.
                            newTimeStamp = newTimeStamp.AddMinutes(-6);
                        }

                        ft = TemperatureRecord.Value;
                        // The quoted dots are literals, so the date reads month.day.year with dots
                        // whatever the culture; HH gives a 24-hour time.
                        ft.TemperatureDate = newTimeStamp.ToString("MM'.'dd'.'yyyy");
                        ft.TemperatureTime = newTimeStamp.ToString("HH:mm:ss");
                        ft.DateTime = newTimeStamp;

                        ftdata.Add(newTimeStamp, ft);
                    }
                    //orders the haier record back to ascending
                    parsedReportData.Parsed.Haier.TemperatureRecords = ftdata
                        .OrderBy(r => r.Key)
                        .ToDictionary(r => r.Key, r => r.Value);
                }
            }
            return parsedReportData;
        }

        /// <summary>
        /// Returns UNKNOWN for a key that is not in the map. A null key makes ContainsKey throw
        /// ArgumentNullException, and the catch turns that into UNKNOWN as well.
        /// </summary>
        public static SupportedLoggerTypeEnum.Name GetLoggerTypeMap(string key)
        {
            SupportedLoggerTypeEnum.Name value = SupportedLoggerTypeEnum.Name.UNKNOWN;

            try
            {
                if (LoggerTypeMap.ContainsKey(key))
                {
                    value = LoggerTypeMap[key];
                }

                return value;

            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>
        /// Same lookup pattern as GetLoggerTypeMap: "bodyText" and "jsonFile" map to their sources,
        /// and any other or null key gives UNKNOWN.
        /// </summary>
        public static RalroraReportMetadataSourceEnum.Name GetRalroraMetadataSource(string key)
        {
            RalroraReportMetadataSourceEnum.Name value = RalroraReportMetadataSourceEnum.Name.UNKNOWN;

            try
            {
                if (RalroraMetadataSource.ContainsKey(key))
                {
                    value = RalroraMetadataSource[key];
                }

                return value;

            }
            catch (Exception)
            {
                return value;
            }
        }
    }
}
