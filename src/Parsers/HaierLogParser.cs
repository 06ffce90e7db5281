/*
 * Reads a Haier log's text into a ParsedReportData line by line, putting each reading into
 * Parsed.Haier.TemperatureRecords and three header values into report properties. Initialize must
 * run first, since ParseFile looks keys up in the map it builds. Other lines are skipped, and any
 * failure comes back as a ParsingException carrying only the original message.
 */
using PogoLITE.Models.Exceptions;
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Parsing.Haier;
using PogoLT.Models.Parsing.Haier;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PogoLITE.Parsers
{
    /// <summary>
    /// Parses a Haier (HETL) log: a line holding "HETL", "Name: value" header lines, then one reading
    /// a line, "MM.dd.yyyy,HH:mm:ss,temperature", 6 minutes apart.
    /// </summary>
    class HaierLogParser
    {
        private static Dictionary<string, string> metaDataColumnMap { get; set; }

        public static void Initialize()
        {
            // Case-insensitive and built anew on each call, so a second Initialize does not throw
            // on the Add calls; each value names the ParsedReportData property to set.
            metaDataColumnMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            metaDataColumnMap.Add("Serial Number", "Serial");
            metaDataColumnMap.Add("Lower Alarm Limit Minutes", "LowerAlarmLimitMinutes");
            metaDataColumnMap.Add("Upper Alarm Limit Minutes", "UpperAlarmLimitMinutes");
        }

        public static ParsedReportData ParseFile(ParsedReportData parsedReportData, string textContent)
        {
            using (StringReader reader = new StringReader(textContent))
            {
                try
                {
                    if (parsedReportData.Parsed.Haier == null)
                    {
                        parsedReportData.Parsed.Haier = new HaierParsedLogData();
                    }

                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] tokens = line.Split(',');
                        // Only the first colon counts, so a header value keeps its own colons; a
                        // line with no colon, or one at index 0, gives no key.
                        int colon = line.IndexOf(':');
                        string key = colon > 0 ? line.Substring(0, colon).Trim() : null;
                        if (line.Contains(CommonLogParser.HaierLogTypeIndicator))
                        {
                            parsedReportData.LoggerType = CommonLogParser.GetLogType(line.Trim());
                        }
                        else if (tokens.Length == 3)
                        {
                            // Exactly three comma tokens mark a reading, and this test comes
                            // before the header test because a reading's time also has colons: a
                            // date token, "08:06:00" and "4.2" give a record at that date and time
                            // with temperature "4.2".
                            HaierTemperatureRecord record = new HaierTemperatureRecord();
                            record.TemperatureDate = tokens[0].Trim();
                            record.TemperatureTime = tokens[1].Trim();
                            record.Temperature = tokens[2].Trim();
                            // ParseExact throws on any other layout, so a header line holding
                            // exactly two commas fails the whole file.
                            record.DateTime = DateTime.ParseExact(record.TemperatureDate + " " + record.TemperatureTime,
                                "MM.dd.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                            // The indexer overwrites, so a repeated timestamp keeps the last
                            // reading.
                            parsedReportData.Parsed.Haier.TemperatureRecords[record.DateTime] = record;
                        }
                        else if (key != null && metaDataColumnMap.ContainsKey(key))
                        {
                            // For example, "Serial Number: AB12" sets Serial to "AB12".
                            MetaFridgeLogParser.SetObjectPropertyValue(metaDataColumnMap[key], line.Substring(colon + 1).Trim(), parsedReportData);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new ParsingException(e.Message);
                }

                return parsedReportData;
            }
        }
    }
}
