/*
 * Reads a CSV export that opens with metadata rows, followed by a temperature table whose header
 * contains DayNum. Metadata rows fill ParsedReportData properties by reflection. The table is
 * copied to a memory stream and read with CsvHelper into MetaFridgeTemperatureRecord objects keyed
 * by date. Initialize must run before ParseFile to fill the static label map.
 * AddDailyReportToFinalReportList then merges a parsed report into the collection by serial
 * number, and IsThisLogFileUsingNewFormat decides the format from the date span in the file name.
 */
using CsvHelper;
using PogoLITE.Models.Exceptions;
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Parsing.MetaFridge;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace PogoLITE.Parsers
{
    class MetaFridgeLogParser
    {
        /// <summary>
        /// Case-insensitive map from a metadata row's first column to a property name. The two
        /// report-creation labels map to an empty name because ParseFile captures their values
        /// separately.
        /// </summary>
        private static Dictionary<string, string> metaDataColumnMap { get; set; }
        private static string metaDataReportedDateColumn { get; set; }
        private static string metaDataReportedTimeColumn { get; set; }

        public static void Initialize()
        {
            StringComparer baseComparer = StringComparer.OrdinalIgnoreCase;
            metaDataColumnMap = new Dictionary<string, string>(baseComparer);
            metaDataColumnMap.Add("CFD50 30 DTR REPORT", "LoggerType");
            metaDataColumnMap.Add("Fridge Serial Number:", "Serial");
            metaDataColumnMap.Add("Report Creation Date:", "");
            metaDataColumnMap.Add("Report Creation Time:", "");
            metaDataReportedDateColumn = "Report Creation Date:";
            metaDataReportedTimeColumn = "Report Creation Time:";
        }

        /// <summary>
        /// Any exception is rethrown as a ParsingException carrying its message. After the table is
        /// read, fixed alarm limits and unit are assigned whatever the file contains, and existing
        /// MetaFridge records on the report are replaced.
        /// </summary>
        public static ParsedReportData ParseFile(ParsedReportData parsedReportData, string textContent)
        {
            using (StringReader reader = new StringReader(textContent))
            {
                try
                {
                    String line;
                    string csvDate = null;
                    string csvTime = null;
                    MemoryStream memoryStream = new MemoryStream();
                    StreamWriter streamWriter = new StreamWriter(memoryStream);
                    bool foundCsvStarts = false;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // The flag is set before the check below, so the DayNum header row itself
                        // is written to the CSV stream, along with every line after it.
                        if (line.Contains("DayNum"))
                        {
                            foundCsvStarts = true;

                        }
                        if (foundCsvStarts == false)
                        {
                            // A metadata value is taken from the third comma-separated column, so
                            // a row with fewer than three columns sets nothing.
                            string[] tokens = Regex.Split(line, ",");
                            string token1 = tokens[0];
                            string token2 = null;
                            // A leading byte-order mark on the file's first line would otherwise
                            // stop the label from matching.
                            string token1Cleaned = token1.Trim('\uFEFF');
                            if (metaDataColumnMap.ContainsKey(token1Cleaned))
                            {
                                if (tokens.Length > 2)
                                {
                                    token1 = token1Cleaned;
                                    token2 = tokens[2];
                                    // Verify that we're dealing with the right columns
                                    if (!metaDataReportedDateColumn.Contains(token1) 
                                        && !metaDataReportedTimeColumn.Contains(token1))
                                    {
                                        // Any other mapped label sets its property from the third
                                        // column through Convert.ChangeType.
                                        parsedReportData = (ParsedReportData)SetObjectPropertyValue(metaDataColumnMap[token1],
                                        token2, parsedReportData);
                                    }
                                    else
                                    {
                                        // Date and time arrive on separate rows, so they are held
                                        // until the loop ends and then combined into one DateTime.
                                        if (metaDataReportedDateColumn.Contains(token1))
                                        {
                                            csvDate = token2;
                                        }
                                        else if (metaDataReportedTimeColumn.Contains(token1))
                                        {
                                            csvTime = token2;
                                        }
                                    }
                                }
                                // Verify that this is a MetaFridge logfile
                                // and only confirm log type from the vendor when it is the first token on the line
                                if (CommonLogParser.LogTypeMap.ContainsKey(token1Cleaned))
                                {
                                    // This overrides any LoggerType that was just set from the
                                    // third column of the same row.
                                    parsedReportData.LoggerType = CommonLogParser.LogTypeMap[token1Cleaned];
                                }
                            }
                            else
                            {
                                Debug.WriteLine("debug");
                            }
                        }
                        else
                        {
                            streamWriter.WriteLine(line);
                        }


                    }
                    // Flush moves the writer's buffered lines into the memory stream, and
                    // rewinding lets the CSV reader start at the header row.
                    streamWriter.Flush();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    StreamReader memoryStreamReader = new StreamReader(memoryStream);

                    if (csvDate != null && csvTime != null)
                    {
                        try
                        {
                            // Parsed with the current culture; if either part is missing or cannot
                            // be parsed, ReportedTime stays as it was.
                            DateTime dateTime = DateTime.Parse(csvDate + " " + csvTime);
                            parsedReportData.ReportedTime = dateTime;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // GetRecords maps the columns onto MetaFridgeTemperatureRecord, and ToList
                    // reads every row before the reader is disposed.
                    using (var csv = new CsvReader(memoryStreamReader))
                    {
                        var records = csv.GetRecords<MetaFridgeTemperatureRecord>();

                        var recordsList = records.ToList();
                        var recordDictionary = new Dictionary<DateTime, MetaFridgeTemperatureRecord>();
                        foreach (var eachTopLevelRecord in recordsList)
                        {
                            // When two rows share a Date, the first one is kept.
                            if (!recordDictionary.ContainsKey(eachTopLevelRecord.Date))
                            {
                                recordDictionary.Add(eachTopLevelRecord.Date, eachTopLevelRecord);
                            }


                        }

                        parsedReportData.LowerAlarmLimitTemperature = "2";
                        parsedReportData.UpperAlarmLimitTemperature = "8";
                        parsedReportData.ConfiguredTemperatureUnit = "C";
                        if (parsedReportData.Parsed.MetaFridge == null)
                        {
                            parsedReportData.Parsed.MetaFridge = new MetaFridgeParsedLogData();
                        }
                        parsedReportData.Parsed.MetaFridge.TemperatureRecords = recordDictionary;
                    }

 
                }
                catch (Exception e)
                {
                    throw new ParsingException(e.Message);
                }

                return parsedReportData;
            }
        }

        /// <summary>
        /// Looks up the property by name on the runtime type, converts the value to that property's
        /// type, and returns the same object.
        /// </summary>
        public static object SetObjectPropertyValue(string propertyName, object PropertyValue, object targetObject)
        {
            PropertyInfo prop = targetObject.GetType().GetProperty(propertyName);

            prop.SetValue(targetObject, Convert.ChangeType(PropertyValue, prop.PropertyType), null);

            return targetObject;
        }

        /// <summary>
        /// Reports are merged per serial. For a known serial, each dated record of the new report
        /// overwrites or adds to the stored report's records, and the rest of the new report is
        /// discarded. An unknown serial stores the whole report.
        /// </summary>
        public static ParsedReportsData AddDailyReportToFinalReportList(ParsedReportsData parsedReportsData, ParsedReportData parsedReportData)
        {
            if (parsedReportsData.ReportData.ContainsKey(parsedReportData.Serial))
            {
                foreach (KeyValuePair<DateTime, MetaFridgeTemperatureRecord> parsedPair in parsedReportData.Parsed.MetaFridge.TemperatureRecords)
                {
                    parsedReportsData.ReportData[parsedReportData.Serial].Parsed.MetaFridge.TemperatureRecords[parsedPair.Key] = parsedPair.Value;
                }
            }
            else
            {
                parsedReportsData.ReportData.Add(parsedReportData.Serial, parsedReportData);
            }

            return parsedReportsData;
        }

        public static bool IsThisLogFileUsingNewFormat(string fileName)
        {
            bool isNewFormat = false;
            try
            {
                // Every .csv occurrence is removed before splitting on underscores; parts 1 and 2
                // must be yyyyMMdd dates.
                fileName = fileName.Replace(".csv", "");
                string[] fileNameParts = fileName.Split('_');

                DateTime oldestReading = DateTime.ParseExact(fileNameParts[1], "yyyyMMdd", CultureInfo.InvariantCulture);
                DateTime latestReading = DateTime.ParseExact(fileNameParts[2], "yyyyMMdd", CultureInfo.InvariantCulture);

                // The span counts both end days. Example: dates 59 days apart give 59 + 1 = 60 and
                // count as the new format, while dates 58 apart give 59 and do not.
                if ((latestReading - (oldestReading.AddDays(-1))).TotalDays >= 60)
                {
                    // File is using the new vendor supplied format
                    Log.Debug(" - MetaFridge log file is using the new format");
                    isNewFormat = true;
                }
                else
                {
                    // File is using the old vendor supplied format
                    Log.Debug(" - MetaFridge log file is NOT using the new format");
                }

            }
            catch (Exception e)
            {
                // A name with fewer than three parts, or with dates that cannot be parsed, is
                // logged and treated as the old format.
                Log.Error(" - An exception was thrown while determining the log type for MetaFridge file {name}: {exception}", fileName, e.Message);
                return isNewFormat;
            }

            return isNewFormat;


        }
    }
}
