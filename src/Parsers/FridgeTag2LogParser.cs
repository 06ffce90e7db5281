/*
 * Parses an indented, colon-separated text log into a ParsedReportData. Report-level settings go
 * onto the report object, and each numbered daily history entry becomes a
 * FridgeTag2TemperatureRecord keyed by its date. Initialize must run first, because every lookup
 * table is a static field that it fills. ParseFile walks the text line by line; for each line,
 * AddMetaDataTagsToLogLine updates one shared FilePointer (indentation, dotted key path, category,
 * array index, parsed key/value pairs), which GetHeader and ProcessLogLine then read. The pointer
 * carries state from one line to the next, so lines must be fed in file order.
 */
using PogoLITE.Models;
using PogoLITE.Models.Exceptions;
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Parsing.FridgeTag2;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;

namespace PogoLITE.Parsers
{
    class FridgeTag2LogParser
    {
        /// <summary>
        /// Patterns are tested against the dot-joined key path of the current line. For example,
        /// Hist.3.Alarm.1.TS A matches this data pattern, while Hist.3.Alarm.1 has no trailing dot
        /// and matches only the end-anchored record pattern below.
        /// </summary>
        private const string PatternHistDailyAlarmRecordData = "^Hist\\.(\\d+)\\.Alarm\\.(\\d+)\\.";
        private const string PatternHistDailyAlarmRecord = "^Hist\\.(\\d+)\\.Alarm\\.(\\d+)$";
        private const string PatternHistDailyAlarmRoot = "^Hist\\.(\\d+)\\.Alarm$";
        /// <summary>
        /// This pattern is not anchored at the end, so it also matches every deeper path under a
        /// numbered day, such as Hist.3.Date; the alarm patterns therefore have to be tried before
        /// it.
        /// </summary>
        private const string PatternHistDailyRecord = "^Hist\\.(\\d+)";
        private const string PatternConfAlarmRecordData = "^Conf\\.Alarm\\.(\\d+)\\.";
        private const string PatternConfAlarmRecord = "^Conf\\.Alarm\\.(\\d+)";
        private const string PatternConfAlarmRoot = "^Conf\\.Alarm";
        private const string PatternHistRoot = "^Hist$";
        /// <summary>
        /// This matches any path starting with Conf, including Conf.Serial and Conf.Alarm.0, so it
        /// has to be tried after the Conf.Alarm patterns.
        /// </summary>
        private const string PatternConfRoot = "^Conf";
        private const string PatternDataRoot = "^Data";
        private const string PatternCertCatchAll = "^Cert\\.";
        private const string PatternConfCatchAll = "^Conf\\.";
        private const string PatternHistCatchAll = "^Hist\\.";
        private const string ReportedTimePropertyName = "TS Report Creation";
        /// <summary>
        /// Maps each regex to a category name; DeriveCategoryFromKeyPath stops at the first pattern
        /// that matches while enumerating this dictionary.
        /// </summary>
        private static Dictionary<string, string> categoryPatterns;
        /// <summary>
        /// For categories that sit inside a numbered array, holds the index of the dot-separated
        /// path element that carries the number, e.g. 1 for Hist.3 and 3 for Hist.3.Alarm.1.
        /// </summary>
        private static Dictionary<string, int> arrayCategories;
        /// <summary>
        /// Keys whose values contain colons of their own; GetKeyValues cuts these at the first
        /// colon instead of taking the second colon-separated piece.
        /// </summary>
        private static List<string> keyValuesWithColons;
        /// <summary>
        /// Maps keys found on daily-record lines to FridgeTag2TemperatureRecord property names;
        /// alarm-specific keys carry the alarm number as a prefix, in the form
        /// ProcessHistDailyRecordData builds before the lookup.
        /// </summary>
        private static Dictionary<string, string> alarmRecordColumnMap;
        /// <summary>
        /// Maps full dotted key paths to ParsedReportData property names that GetHeader fills
        /// through reflection.
        /// </summary>
        private static Dictionary<string, string> reportHeaderColumnMap;

        /// <summary>
        /// Child-to-parent category tree; categories that are not listed, such as Root, Data and
        /// Cert, have no parent.
        /// </summary>
        private static Dictionary<string, string> categoryMemberOf { get; set; }

        /// <summary>
        /// Fills every static table. ParseFile and the helpers use these tables without null
        /// checks, so this must be called before any parsing. Calling it again rebuilds the tables
        /// from scratch rather than adding duplicates.
        /// </summary>
        public static void Initialize()
        {
            alarmRecordColumnMap = new Dictionary<string, string>();
            alarmRecordColumnMap.Add("0.t Acc", "LOutOfRangeDuration");
            alarmRecordColumnMap.Add("0.TS A", "LAlarmTriggerTime");
            alarmRecordColumnMap.Add("Min T", "LMinimumTemperature");
            alarmRecordColumnMap.Add("Date", "Date");
            alarmRecordColumnMap.Add("1.t Acc", "UOutOfRangeDuration");
            alarmRecordColumnMap.Add("1.TS A", "UAlarmTriggerTime");
            alarmRecordColumnMap.Add("Max T", "UMaximumTemperature");
            alarmRecordColumnMap.Add("Avrg T", "AvrgT");

            reportHeaderColumnMap = new Dictionary<string, string>();
            reportHeaderColumnMap.Add("Conf.Serial", "Serial");
            reportHeaderColumnMap.Add("Conf.Batt warning limit", "BattWarningLimit");
            reportHeaderColumnMap.Add("Conf.Temp unit", "ConfiguredTemperatureUnit");
            reportHeaderColumnMap.Add("Hist.TS Actv", "TsActivation");
            reportHeaderColumnMap.Add("Hist.TS Report Creation", "ReportedTime");
            reportHeaderColumnMap.Add("Hist.TS Batt Warning", "TsBattWarning");
            reportHeaderColumnMap.Add("Hist.TS Batt Alarm", "TsBattAlarm");
            reportHeaderColumnMap.Add("Device", "Device");
            reportHeaderColumnMap.Add("Conf.Alarm.0.T AL", "LowerAlarmLimitTemperature");
            reportHeaderColumnMap.Add("Conf.Alarm.0.t AL", "LowerAlarmLimitMinutes");
            reportHeaderColumnMap.Add("Conf.Alarm.1.T AL", "UpperAlarmLimitTemperature");
            reportHeaderColumnMap.Add("Conf.Alarm.1.t AL", "UpperAlarmLimitMinutes");
            reportHeaderColumnMap.Add("Conf.Test Res", "TestRes");
            reportHeaderColumnMap.Add("Conf.Test TS", "TestTS");
            reportHeaderColumnMap.Add("Conf.Lot", "Lot");
            reportHeaderColumnMap.Add("Conf.CID", "Cid");


            categoryMemberOf = new Dictionary<string, string>();
            categoryMemberOf.Add("Hist", "Root");
            categoryMemberOf.Add("Conf", "Root");
            categoryMemberOf.Add("ConfAlarmRoot", "Conf");
            categoryMemberOf.Add("ConfAlarmRecord", "ConfAlarmRoot");
            categoryMemberOf.Add("ConfAlarmRecordData", "ConfAlarmRecord");
            categoryMemberOf.Add("HistDailyAlarmRoot", "HistDailyRecord");
            categoryMemberOf.Add("HistDailyAlarmRecord", "HistDailyAlarmRoot");
            categoryMemberOf.Add("HistDailyAlarmRecordData", "HistDailyAlarmRecord");
            categoryMemberOf.Add("HistDailyRecord", "Hist");

            // Dealing with names
            categoryPatterns = new Dictionary<string, string>();
            // Insertion order here is the matching priority: the specific alarm patterns come
            // first, then the numbered day pattern, then the roots and catch-alls.
            categoryPatterns.Add(PatternHistDailyAlarmRecordData, "HistDailyAlarmRecordData");
            categoryPatterns.Add(PatternHistDailyAlarmRecord, "HistDailyAlarmRecord");
            categoryPatterns.Add(PatternHistDailyAlarmRoot, "HistDailyAlarmRoot");
            categoryPatterns.Add(PatternHistDailyRecord, "HistDailyRecord");

            categoryPatterns.Add(PatternConfAlarmRecordData, "ConfAlarmRecordData");
            categoryPatterns.Add(PatternConfAlarmRecord, "ConfAlarmRecord");
            categoryPatterns.Add(PatternConfAlarmRoot, "ConfAlarmRoot");

            categoryPatterns.Add(PatternHistRoot, "Hist");
            categoryPatterns.Add(PatternConfRoot, "Conf");
            categoryPatterns.Add(PatternDataRoot, "Data");
            categoryPatterns.Add(PatternConfCatchAll, "Conf");
            categoryPatterns.Add(PatternCertCatchAll, "Cert");
            categoryPatterns.Add(PatternHistCatchAll, "Hist");


            arrayCategories = new Dictionary<string, int>();
            arrayCategories.Add("HistDailyAlarmRecord", 3);
            arrayCategories.Add("HistDailyAlarmRecordData", 3);
            arrayCategories.Add("HistDailyRecord", 1);

            keyValuesWithColons = new List<string>();
            keyValuesWithColons.Add("TS A");
            keyValuesWithColons.Add("TS Min T");
            keyValuesWithColons.Add("TS Max T");
        }

        /// <summary>
        /// A new record begins at the first line of each new Hist day. The record being filled is
        /// pushed to the list at that point, so each record is complete only when the next day
        /// begins. Afterwards, records are merged into the existing TemperatureRecords by Date, and
        /// LoggerType is derived from Device if a Device line was read.
        /// </summary>
        public static ParsedReportData ParseFile(ParsedReportData parsedReportData, string textContent)
        {
            using (StringReader reader = new StringReader(textContent))
            {
                // One pointer is reused for every line, because the next line's path derivation
                // depends on the previous line's path, indentation, category and array index.
                FilePointer fp = new FilePointer();
                // Receives values from every line processed so far, so the first daily record also
                // keeps any mapped values that were set before it began.
                FridgeTag2TemperatureRecord output = new FridgeTag2TemperatureRecord();
                List<FridgeTag2TemperatureRecord> outputList = new List<FridgeTag2TemperatureRecord>();
                String line = "";

                // Works as a flag: it goes from 0 to 1 at the first daily record and never changes
                // after that, marking that the first record needs no push.
                int dailyReadingCounter = 0;

                while ((line = reader.ReadLine()) != null)
                {
                    try
                    {
                        // Must run before GetHeader and ProcessLogLine, which read the path,
                        // category, key name and key values that it stores on the pointer.
                        fp = AddMetaDataTagsToLogLine(fp, line);
                        parsedReportData = GetHeader(fp, parsedReportData);

                        // NewElement is set when the previous line's path showed a day index other
                        // than the stored one. This therefore fires on a line that follows the
                        // first line of a new numbered day, provided that line is itself in
                        // HistDailyRecord.
                        if (fp.NewElement && fp.Category == "HistDailyRecord")
                        {
                            // The first day's values went into the initial object, so nothing is
                            // pushed for it; every later day pushes the finished record and starts
                            // a fresh one.
                            if (dailyReadingCounter != 0)
                            {
                                outputList.Add(output);
                                output = new FridgeTag2TemperatureRecord();
                            }
                            else
                            {
                                dailyReadingCounter++;
                            }
                            // The line that triggered the new record is still processed into that
                            // record.
                            output = ProcessLogLine(fp, output);
                        }
                        else
                        {
                            output = ProcessLogLine(fp, output);
                        }

                    } catch (Exception e)
                    {
                        // Any failure in the helpers, such as a missing key or a failed type
                        // conversion, ends the whole parse; the ParsingException carries the text
                        // of the offending line.
                        Log.Error(" - A parsing exception was thrown: {exception}", e.Message);
                        throw new ParsingException(fp.Line);
                    }
                }

                // Make sure we include the last reading as well - a daily record is only added when the next one starts, so the last one is skipped at the end of the file.
                if (dailyReadingCounter > 0)
                {
                    outputList.Add(output);
                }

                // Created only when missing, so a report that already holds FridgeTag2 data is
                // added to rather than replaced.
                if (parsedReportData.Parsed.FridgeTag2 == null)
                {
                    parsedReportData.Parsed.FridgeTag2 = new FridgeTag2ParsedLogData();
                }

                foreach (FridgeTag2TemperatureRecord eachTopLevelRecord in outputList)
                {
                    // A date already present, whether from earlier in this file or from earlier
                    // data in the report, keeps its first record; later records with the same date
                    // are dropped without notice.
                    if (!parsedReportData.Parsed.FridgeTag2.TemperatureRecords.ContainsKey(eachTopLevelRecord.Date))
                    {
                        parsedReportData.Parsed.FridgeTag2.TemperatureRecords.Add(eachTopLevelRecord.Date, eachTopLevelRecord);
                    }
                }

                // Device is set only when GetHeader met a root-level Device line; without one,
                // LoggerType is left as it was.
                if (parsedReportData.Device != null)
                {
                    parsedReportData.LoggerType = CommonLogParser.GetLogType(parsedReportData.Device);
                }


                return parsedReportData;
            }
        }

        /// <summary>
        /// Order matters here. The array-index check at the top still sees the previous line's
        /// category and path string, because both are overwritten further down. ArrayElementInPath
        /// at the end is computed from the current line's values.
        /// </summary>
        public static FilePointer AddMetaDataTagsToLogLine(FilePointer fp, string line)
        {
            // Get current array number
            // This way we can track each array specifically
            int currentArrayElementNumber = GetCurrentArrayElementNumber(fp);
            // Only a HistDailyRecord category updates ArrayElement, so alarm indices never
            // overwrite the stored day index. Example: a previous path of Hist.4.Date with
            // ArrayElement 3 gives index 4, so ArrayElement becomes 4 and NewElement is raised.
            if (currentArrayElementNumber != fp.ArrayElement && fp.Category == "HistDailyRecord")
            {
                fp.ArrayElement = currentArrayElementNumber;
                fp.NewElement = true;
            }
            else
            {
                fp.NewElement = false;
            }

            // Dots are stripped from the key, so a key such as A.B becomes one path segment and
            // cannot add extra levels when the path is joined or split on dots.
            fp.KeyName = CleanKeyName(GetKeyName(line));

            // Indentation is the number of leading whitespace characters, counting one per space
            // or tab, and it decides the path depth in DeriveKeyPath.
            int currentIndentation = line.TakeWhile(Char.IsWhiteSpace).Count();
            fp.LastIndentation = fp.CurrentIndentation;
            fp.CurrentIndentation = currentIndentation;

            fp.Line = line;
            // The path is rebuilt from the previous line's path list, which DeriveKeyPath edits in
            // place.
            fp.Path = DeriveKeyPath(fp, fp.KeyName);
            fp.PathString = GetKeyPathString(fp.Path);
            var category = DeriveCategoryFromKeyPath(GetKeyPathString(fp.Path));
            if (category != null)
            {
                fp.Category = category;
                // MemberOfCategory becomes null for categories without a parent entry, such as
                // Root.
                fp.MemberOfCategory = GetMemberOfCategoryName(category);
                fp.LineType = "Category";
            }
            else
            {
                fp.LineType = "Value";
            }

            // Key values are parsed only after KeyName and the path are set, because GetKeyValues
            // uses KeyName as the key for single-value lines.
            fp.KeyValues = GetKeyValues(fp);
            fp.ArrayElementInPath = GetCurrentArrayElementNumber(fp);


            return fp;
        }

        /// <summary>
        /// gets key values from the current line in the log file
        /// </summary>
        /// <param name="fp">current file pointer class</param>
        /// <returns>the key values</returns>
        public static Dictionary<string, string> GetKeyValues(FilePointer fp)
        {
            // Commas separate several key/value pairs on one line; without a comma, the line holds
            // at most one value.
            int commaCount = fp.Line.Count(f => f == ',');

            Dictionary<string, string>  output = new Dictionary<string, string>();

            // Matches a YYYY-MM-DD hh:mm timestamp anywhere in the text. Such values contain
            // colons, so they are cut at the first colon only.
            string prefix = @"[0-9][0-9][0-9][0-9]-[0-9][0-9]-[0-9][0-9] [0-9][0-9]:[0-9][0-9]";
            string value = "";
            string line = fp.Line;
            // Splitting the whole line on colons lets the no-comma branch recognise a plain Key:
            // value line, which yields exactly two pieces.
            var dateMatchTwoColons = line.Split(new[] {':'});

            if (commaCount > 0)
            {
                // Each comma piece is handled on its own. Its key is trimmed but not dot-stripped,
                // unlike the single-value case, which uses KeyName.
                string[] keyValues = fp.Line.Split(new[] { ',' });
                // This record probably is attributes for multiple values, like alarm records
                // example: Conf.Alarm.0.T AL: 2.0 C, Conf.Alarm.0.t AL: 120 min, Conf.Alarm.0.Cdown 2: 0 ms, Conf.Alarm.0.In: 0, Conf.Alarm.0.Out: 0, Conf.Alarm.0.Start: 0

                foreach (var value2 in keyValues)
                {
                    // Trying to determine if this is a row with values or just a with date
                    if (Regex.IsMatch(value2, prefix))
                    {
                         
                        int firstColon;
                        // Example: the piece TS A: YYYY-MM-DD hh:mm has its first colon right
                        // after TS A, so the key is TS A and the value keeps the full timestamp.
                        firstColon = value2.IndexOf(':');

                        string[] split = value2.Split(new[] { ':' });

                        value = value2.Substring(firstColon + 1, value2.Length - (firstColon + 1)); ;
                        // Dictionary.Add throws if the same key appears twice on one line, and
                        // ParseFile reports that as a ParsingException.
                        output.Add(split[0].Trim(), value.Trim());


                    } else
                    {
                        // A piece without a timestamp whose key is listed in keyValuesWithColons
                        // is also cut at its first colon; any other piece takes the text between
                        // its first and second colon as the value.
                        string[] keyValuePair = value2.Split(new[] { ':' });
                        // Exceptions to value within key
                        if (keyValuesWithColons.Contains(keyValuePair[0].Trim()))
                        {

                            int firstColon;
                            firstColon = value2.IndexOf(':');

                            string[] split = value2.Split(new[] {':'});

                            value = value2.Substring(firstColon + 1, value2.Length - (firstColon + 1));
                            output.Add(split[0].Trim(), value.Trim());



                        } 
                        else
                        {
                            // Text after a second colon is dropped here; for example, k: a: b
                            // yields key k and value a.
                            string key = keyValuePair[0].Trim();
                            value = keyValuePair[1].Trim();
                            output.Add(key, value);

                        }
                    }
                }
            }
            else
            {

                // Single-value line holding a timestamp: the key is KeyName and the value is
                // everything after the first colon.
                if (Regex.IsMatch(line, prefix))
                {

                    int firstColon;
                    firstColon = line.IndexOf(':');

                    value = line.Substring(firstColon + 1, line.Length - (firstColon + 1));
                    
                    output.Add(fp.KeyName, value.Trim());
                }

                else if (dateMatchTwoColons.Length == 2) 
                {
                    // Exactly one colon means the value is the text after it. A line with no
                    // colon, or with several colons but no timestamp, produces an empty
                    // dictionary.
                    value = dateMatchTwoColons[1].Trim();
                    output.Add(fp.KeyName, value.Trim());
                } 


            }


            return output;
        }

        /// <summary>
        /// gets the name of the key on the current line
        /// </summary>
        /// <param name="line">current log line</param>
        /// <returns>the name of the key</returns>
        public static string GetKeyName(string line)
        {
            string key = "";

            // The key is everything before the first colon, trimmed; a line with no colon,
            // including a blank line, yields an empty key.
            string[] splitLine = line.Split(new[] { ':' });
            if (splitLine.Length > 1)
            {
                key = splitLine[0].Trim();
            }

            return key;
        }

        /// <summary>
        /// Derive the key path from the indentation level of the current line and the lineage of the last line
        /// </summary>
        public static List<string> DeriveKeyPath(FilePointer fp, string keyName)
        {
            // The pointer's own list is edited and returned, so fp.Path and the result are the
            // same object. Indentation n keeps the first n elements and appends the key. Example:
            // path [Hist, 3, Alarm] followed by a line indented 1 with key 4 becomes [Hist, 4].
            List<string> path = fp.Path;
            int currentIndentation = fp.CurrentIndentation;

            // Root is depth 0, direct descendants of root are depth 1, etc...
            if (currentIndentation == 0 && !(path.Count < 0))
            {
                // Zero indentation starts a new top-level path holding only this key.
                path.Clear();
                path.Add(keyName);
            }
            else if (currentIndentation == 1)
            {
                if (path.Count > 1)
                {
                    path.RemoveRange(1, path.Count - 1);
                    path.Add(keyName);
                }
                else
                {
                    // When the path is shorter than the indentation, the key is simply appended.
                    // Example: path [A] with a line indented 2 gives [A, key], a depth of 2 rather
                    // than 3.
                    path.Add(keyName);
                }
            }
            else if (currentIndentation == 2)
            {
                if (path.Count > 2)
                {
                    path.RemoveRange(2, path.Count - 2);
                    path.Add(keyName);
                }
                else
                {
                    path.Add(keyName);
                }
            }
            else if (currentIndentation == 3)
            {
                if (path.Count > 3)
                {
                    path.RemoveRange(3, path.Count - 3);
                    path.Add(keyName);
                }
                else
                {
                    path.Add(keyName);
                }
            }
            else if (currentIndentation == 4)
            {
                if (path.Count > 4)
                {
                    path.RemoveRange(4, path.Count - 4);
                    path.Add(keyName);
                }
                else
                {
                    path.Add(keyName);
                }
            }
            // Indentation above 4 leaves the path unchanged, so such a line shares its
            // predecessor's path and path string.
            return path;
        }

        /// <summary>
        /// Gets a the path as a string
        /// </summary>
        public static string GetKeyPathString(List<string> path)
        {
            string pathString = null;
            if (path.Count == 0)
            {
                pathString = "";
            }
            else
            {
                // Joins the elements with dots, e.g. [Hist, 3, Date] gives Hist.3.Date. An empty
                // path is handled separately above, because Aggregate without a seed throws on an
                // empty list.
                pathString = path.Aggregate((i, j) => i + "." + j.Trim());
            }

            return pathString;
        }

        /// <summary>
        /// Gets the current belongs-to category of the passed in child category
        /// </summary>
        public static string GetMemberOfCategoryName(string childSectionName)
        {
            string parentSectionName;
            // TryGetValue leaves null for a category without an entry, and that null is returned
            // as is.
            categoryMemberOf.TryGetValue(childSectionName, out parentSectionName);
            return parentSectionName;
        }

        public static string CleanKeyName(string keyName)
        {
            // Example: a key written A.B becomes AB.
            keyName = keyName.Replace(".", string.Empty);
            return keyName;
        }

        /// <summary>
        /// Derive category based on category patterns in the config
        /// </summary>
        public static string DeriveCategoryFromKeyPath(string path)
        {
            // A path that matches no pattern, such as Device, falls into Root.
            string category = "Root";

            foreach (var regexPattern in FridgeTag2LogParser.categoryPatterns)
            {
                // The first matching pattern wins, so the order in which Initialize added the
                // patterns decides between overlapping ones.
                if (Regex.IsMatch(path, regexPattern.Key))
                {
                    category = regexPattern.Value;
                    break;
                }
            }

            return category;
        }

        /// <summary>
        /// Parses out the array element index in the path. 
        /// </summary>
        /// <param name="position">the position in the path where the number can be found</param>
        public static int GetArrayElementFromPath(string path, int position)
        {
            string[] splitPath = path.Split(new char[] {'.'});
            int result = -1;

            // Example: Hist.3.Alarm.1 at position 3 gives 1. A non-integer element returns -1
            // after writing a console message, while a path with too few elements throws instead.
            if (int.TryParse(splitPath[position], out int n)) result = n;
            else Console.WriteLine("String could not be parsed.");

            return result;
        }

        public static int GetCurrentArrayElementNumber(FilePointer fp)
        {
            // A category outside arrayCategories keeps the stored ArrayElement, so the result
            // changes only inside numbered entries.
            int currentIndex = fp.ArrayElement;
            if (arrayCategories.ContainsKey(fp.Category))
            {
                int position = arrayCategories[fp.Category];
                currentIndex = GetArrayElementFromPath(fp.PathString, position);
            }

            return currentIndex;
        }

        public static FridgeTag2TemperatureRecord ProcessLogLine(FilePointer fp,
            FridgeTag2TemperatureRecord output)
        {

            // Every line of the file goes through this, not only daily-record lines; only keys
            // present in alarmRecordColumnMap change the record.
            FridgeTag2TemperatureRecord curOutput = ProcessHistDailyRecordData(fp, output);
            return curOutput;
        }

        private static FridgeTag2TemperatureRecord ProcessHistDailyRecordData(FilePointer fp,
            FridgeTag2TemperatureRecord output)
        {
            // More than one colon means either several comma-separated pairs or a single timestamp
            // value. Both take the comma split, which leaves a single piece when the line has no
            // comma.
            var colonCount = fp.Line.Count(f => f == ':');
            if (colonCount > 1)
            {
                string[] splitLine = fp.Line.Split(new char[] {','});

                foreach (string each in splitLine)
                {
                    string[] keyValuePair = each.Split(new char[] { ':'});
                    string key = keyValuePair[0].Trim();
                    string originalKey = key;
                    string value = keyValuePair[1].Trim();

                    // Inside an alarm record, the key gets the alarm number from the path as a
                    // prefix. For example, TS A under Hist.3.Alarm.1 becomes 1.TS A and maps to
                    // UAlarmTriggerTime.
                    if (fp.Category.Contains("HistDailyAlarmRecordData"))
                    {
                        originalKey = fp.ArrayElementInPath + "." + key;
                    }
                    else
                    {
                        originalKey = key;
                    }

                    // Exceptions to keys with colons in them
                    colonCount = each.Count(f => f == ':');
                    // A piece with colons of its own, such as a timestamp, takes everything after
                    // its first colon instead of the second split piece.
                    if (colonCount > 1)
                    {
                        // date value has a : in it, at least HistDailyAlarmRecordData log data.
                        // Grabs the value after the first :
                        int firstColon;
                        firstColon = each.IndexOf(':');                        
                        value = each.Substring(firstColon + 1, each.Length - (firstColon + 1)).Trim();

                    }
                    

                    if (alarmRecordColumnMap.ContainsKey(originalKey))
                    {
                        string propertyName = alarmRecordColumnMap[originalKey];

                        PropertyInfo prop = output.GetType().GetProperty(propertyName);

                        if (prop != null)
                        {
                            // Convert.ChangeType turns the trimmed string into the property's
                            // declared type; a failed conversion propagates to ParseFile.
                            prop.SetValue(output, Convert.ChangeType(value, prop.PropertyType), null);
                        }
                        else
                        {
                            Debug.WriteLine("property name not found");
                        }
                    }
                }
            }
            else
            {
                // At most one colon: the key is before it and the value after it, or the value is
                // empty when the line has no colon.
                string[] keyValuePair = fp.Line.Split(new[] { ':' });
                string key = keyValuePair[0].Trim();
                string originalKey = key;
                string value = "";

                if (fp.Category.Contains("HistDailyAlarmRecordData"))
                {
                    originalKey = fp.ArrayElementInPath.ToString() + "." + key;
                }

                if (keyValuePair.Length > 1)
                {
                    value = keyValuePair[1].Trim();
                }

                if (alarmRecordColumnMap.ContainsKey(originalKey))
                {
                    string propertyName = alarmRecordColumnMap[originalKey];

                    PropertyInfo prop = output.GetType().GetProperty(propertyName);

                    // Conversion failures are tolerated only for Date, where the error is logged
                    // and the record keeps its previous Date; any other property rethrows the
                    // exception.
                    try
                    {
                        prop.SetValue(output, Convert.ChangeType(value, prop.PropertyType), null);
                    } catch (Exception e)
                    {
                        Log.Error(" - A parsing exception was thrown while parsing property '" + propertyName + "': " + e.Message);
                        if (propertyName == "Date")
                        {
                            Log.Error("   - Invalid date formats are allowed in the daily temperature records");
                            Log.Error("     - Pogo LT will fix these invalid dates further down the processing stream");
                        } else
                        {
                            throw e;
                        }
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Uses only lines whose full dotted path is a key of reportHeaderColumnMap and copies the
        /// value onto the report object by reflection. How the value is read depends on the line's
        /// shape: a timestamp, a single Key: value pair, or several comma-separated pairs.
        /// </summary>
        public static ParsedReportData GetHeader(FilePointer fp, ParsedReportData header)
        {
            string value = null;
            if (reportHeaderColumnMap.ContainsKey(fp.PathString))
            {
                var colonCount = fp.Line.Count(f => f == ':');

                //      2021-03-22 00:51:43

                string prefix = @"[0-9][0-9][0-9][0-9]-[0-9][0-9]-[0-9][0-9] [0-9][0-9]:[0-9][0-9]";

                // KeyValues must contain the dot-stripped key name; if the line's parsed pairs
                // lack it, this lookup throws and ParseFile aborts.
                value = fp.KeyValues[fp.KeyName];
                // A timestamp value has colons of its own, so it is taken from KeyValues rather
                // than by splitting the line.
                if (Regex.IsMatch(value, prefix))
                {
                    string propertyName = reportHeaderColumnMap[fp.PathString];
                    PropertyInfo prop = header.GetType().GetProperty(propertyName);

                    prop.SetValue(header, Convert.ChangeType(value, prop.PropertyType), null);
                }
            
                else if (colonCount == 1)
                {
                    // With exactly one colon, the value is the trimmed text after it, or empty if
                    // nothing follows.
                    string[] keyValuePair = fp.Line.Split(new[] { ':' });

                    if (keyValuePair.Length > 1)
                    {
                        value = keyValuePair[1].Trim();
                    } else
                    {
                        value = "";
                    }

                    string propertyName = reportHeaderColumnMap[fp.PathString];
                    PropertyInfo prop = header.GetType().GetProperty(propertyName);

                    prop.SetValue(header, Convert.ChangeType(value, prop.PropertyType), null);




                }
                else if (fp.KeyValues.Count > 0)
                {

                    // Determine Parent Path
                    for (int i = 0; i < fp.Path.Count - 1; i++)
                    {
                        // ParentPath joins all path elements except the last; for example, [Conf,
                        // Alarm, 0, T AL] gives Conf.Alarm.0. It is reassigned at index 0, so an
                        // earlier line's value is replaced whenever the path has at least two
                        // elements.
                        if (i > 0)
                        {
                            fp.ParentPath = fp.ParentPath + "." + fp.Path[i];
                        } else
                        {
                            fp.ParentPath = fp.Path[i];
                        }

                    }

                    foreach(KeyValuePair<string,string> eachKeyValue in fp.KeyValues)
                    {
                        // Each pair on the line is looked up under the parent path, so t AL on the
                        // example line resolves to Conf.Alarm.0.t AL and fills
                        // LowerAlarmLimitMinutes.
                        string concatenatedKeyLookup = fp.ParentPath + "." + eachKeyValue.Key;
                        if (reportHeaderColumnMap.ContainsKey(concatenatedKeyLookup))
                        {
                            string propertyName = reportHeaderColumnMap[concatenatedKeyLookup];
                            PropertyInfo prop = header.GetType().GetProperty(propertyName);

                            prop.SetValue(header, Convert.ChangeType(eachKeyValue.Value, prop.PropertyType), null);
                        }
                    }
                }

 


            }

            return header;
        }

    }
}
