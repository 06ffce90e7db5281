/*
 * Turns the plain-text body of a report email into a ReportMetaData attached to a
 * ParsedReportData. Initialize must run first to fill the two static label maps. Parse then reads
 * the body line by line: a label line arms a pending field, and the next line supplies its value,
 * written by reflection through SetPropValue. GPS value lines are split into accuracy, latitude
 * and longitude, and the collection timestamp line is parsed as UTC.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Serilog;
using System.IO;
using PogoLITE.Models;
using PogoLITE.Models.Exceptions;
using PogoLITE.Models.Parsing;
using PogoLITE.Parsers;

namespace PogoLT.Parsers
{
    public class EmailBodyTextParser
    {
        //Map the email body text keys to the class properties
        private static Dictionary<string, string> emailBodyTextFieldMap { get; set; }

        //Map of location fields that need special treatment to extract, distance, accuracy, and most of all nine digits of precision lat/lng
        private static Dictionary<string, string> emailBodyTextLocationFieldMap { get; set; }

        /// <summary>
        /// Found anywhere in a line using Contains, whereas a label must equal the whole line. The
        /// pattern in ExtractDateTimeFromString repeats these same words.
        /// </summary>
        private static String ralroraTimeStampLineMarker = "This data was collected at";

        /// <summary>
        /// Rebuilds both maps from scratch, so a repeat call does no harm. Without this call the
        /// maps are null, and the first line lacking the timestamp text makes Parse throw
        /// ParsingException. Keys must equal a whole body line, including case and the colon.
        /// Values are dotted property paths below ReportMetaData, and they are only checked when
        /// SetPropValue uses them.
        /// </summary>
        public static void Initialize()
        {
            emailBodyTextFieldMap = new Dictionary<string, string>();
            emailBodyTextFieldMap.Add("Facility name:", "Facility.Name");
            emailBodyTextFieldMap.Add("Subcounty/ District/ LGA:", "Facility.District");
            emailBodyTextFieldMap.Add("State/ County:", "Facility.State");
            emailBodyTextFieldMap.Add("Country:", "Facility.Country");
            emailBodyTextFieldMap.Add("Facility Manager:", "Facility.ManagerName");
            emailBodyTextFieldMap.Add("Facility Manager Phone:", "Facility.ManagerPhone");
            emailBodyTextFieldMap.Add("Manufacturer:", "Refrigerator.Manufacturer");
            emailBodyTextFieldMap.Add("Device Manufacturer:", "Refrigerator.DeviceManufacturer");
            emailBodyTextFieldMap.Add("Model:", "Refrigerator.Model");
            emailBodyTextFieldMap.Add("Device ID:", "Refrigerator.DeviceId");
            emailBodyTextFieldMap.Add("App Version:", "AppInfo.Version");
            emailBodyTextFieldMap.Add("Phone Model:", "AppInfo.PhoneModel");
            emailBodyTextFieldMap.Add("OS Version:", "AppInfo.OSVersion");
            emailBodyTextFieldMap.Add("Automatic Time Enabled:", "AppInfo.IsAutomaticTime");
            emailBodyTextFieldMap.Add("Using True Time:", "AppInfo.IsTrueTime");
            emailBodyTextFieldMap.Add("Manual Report Reason:", "ManualReportReason");
            emailBodyTextFieldMap.Add("Manual Report Details:", "ManualReportDetails");
            emailBodyTextFieldMap.Add("notes:", "Notes");
            emailBodyTextFieldMap.Add("Working:", "Refrigerator.Working");
            emailBodyTextFieldMap.Add("Temperature:", "Refrigerator.Temperature");
            emailBodyTextFieldMap.Add("Email Data Version:", "Version");
            emailBodyTextFieldMap.Add("GPS Correction Used:", "Location.GpsCorrectionUsed");

            // These values are path prefixes: the parsed line adds .Accuracy, .Latitude and
            // .Longitude to them, as in Location.Used.Latitude.
            emailBodyTextLocationFieldMap = new Dictionary<string, string>();
            emailBodyTextLocationFieldMap.Add("GPS coordinates:", "Location");
            emailBodyTextLocationFieldMap.Add("Initial GPS coordinates:", "Location.Initial");
            emailBodyTextLocationFieldMap.Add("Used GPS coordinates:", "Location.Used");
        }

        /// <summary>
        /// Mutates and returns the given parsedReportData. Its metadata source is set before
        /// reading starts, so it stays set even when parsing fails and ReportBodyText is never
        /// assigned.
        /// </summary>
        public static ParsedReportData Parse(ParsedReportData parsedReportData, string bodyText)
        {
            ReportMetaData reportMetaData = new ReportMetaData();
            reportMetaData.Source = "bodyText";
            reportMetaData.Tags.RalroraReportMetadataSource = CommonLogParser.GetRalroraMetadataSource(reportMetaData.Source);
            parsedReportData.RalroraReportMetadataSource = CommonLogParser.GetRalroraMetadataSource(reportMetaData.Source);
            reportMetaData.PropertiesParsed = 0;

            // matchedField holds the path whose value is expected on the next line, and
            // matchedLocationField does the same for a GPS label. At most one of them is set at a
            // time.
            string matchedField = null;
            string matchedLocationField = null;
            string currentLine = null;

            try
            {
                using (StringReader reader = new StringReader(bodyText))
                {
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    {
                        currentLine = line;
                        // A pending label takes the very next line, whatever it is. A timestamp or
                        // GPS line straight after a label is therefore stored as plain text; only
                        // another label line is handled differently.
                        if (matchedField != null)
                        {
                            // Example: 'Model:' followed by 'Device ID:' leaves Model unset and
                            // makes Device ID the pending field.
                            if (emailBodyTextFieldMap.ContainsKey(line))
                            {
                                // We have an empty field value, continue to next matched field (not a return, there could be valid values later)
                                matchedField = emailBodyTextFieldMap[line];
                                continue;
                            }
                            else
                            {
                                // A blank line is not a label, so it is stored as an empty string.
                                SetPropValue(matchedField, reportMetaData, line);
                                matchedField = null;
                                reportMetaData.PropertiesParsed++;
                            }
                        }
                        else if (matchedLocationField != null)
                        {
                            // &#43; is the HTML entity for '+'. Restoring it lets the literal
                            // '+/-' in the coordinate pattern match.
                            line = line.Replace("&#43;", "+");
                            LocationStats stats = ExtractGpsCoordinatesFromString(line);
                            // Every value in the location map contains 'Location', so all three
                            // parts are written for every location label.
                            if (matchedLocationField.Contains("Location"))
                            {
                                SetPropValue(matchedLocationField + ".Accuracy", reportMetaData, stats.Accuracy);
                                SetPropValue(matchedLocationField + ".Latitude", reportMetaData, stats.Latitude);
                                SetPropValue(matchedLocationField + ".Longitude", reportMetaData, stats.Longitude);
                            }

                            matchedLocationField = null;
                        }
                        else if (line.Contains(ralroraTimeStampLineMarker))
                        {
                            //Replace all white space with single space, Exchange sometimes adds many spaces https://regex101.com/r/nT1oO8/1
                            line = currentLine = Regex.Replace(line, @"\s+", " ");
                            // A date that cannot be parsed stores null here rather than throwing.
                            reportMetaData.TimestampDateTimeBodyText = ExtractDateTimeFromString(line);
                        }
                        else if (emailBodyTextFieldMap.ContainsKey(line))
                        {
                            matchedField = emailBodyTextFieldMap[line];
                        }
                        else if (emailBodyTextLocationFieldMap.ContainsKey(line))
                        {
                            matchedLocationField = emailBodyTextLocationFieldMap[line];
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(" - Exception thrown while parsing report email body text");
                Log.Error(" - " + e.Message);
                Log.Error(" - Matched Field : " + matchedField);
                Log.Error(" - Current Line  : " + currentLine);
                throw new ParsingException(e.Message);
            }

            //Extract serial number from device id field
            if (reportMetaData.Refrigerator.DeviceId != null)
            {
                reportMetaData.Refrigerator.DeviceId = ExtractSerialNumberFromString(reportMetaData.Refrigerator.DeviceId);
            }

            parsedReportData.ReportBodyText = reportMetaData;
            return parsedReportData;
        }

        /**
         * http://stackoverflow.com/questions/1043377/using-reflection-to-set-a-property-of-a-property-of-an-object
         * */
        public static void SetPropValue(string name, object obj, string value)
        {
            // Walks the dotted path by reflection: each part but the last replaces obj with that
            // property's current value, and the last part is set to value. Example:
            // 'Facility.Name' moves obj to reportMetaData.Facility, then sets its Name. A misspelt
            // part (lookup is case-sensitive) or a null intermediate object throws
            // NullReferenceException. A target that is not a string property throws from SetValue.
            int index = 1;
            var nameParts = name.Split('.');
            foreach (string part in name.Split('.'))
            {
                if (nameParts.Length == 1) //assign the property
                {
                    var objType = obj.GetType();
                    var prop = objType.GetProperty(part);
                    prop.SetValue(obj, value);
                }
                else if (index < nameParts.Length) //get the childe object
                {
                    var objType = obj.GetType();
                    var prop = objType.GetProperty(part);
                    obj = prop.GetValue(obj, null);
                }
                else // this is the last child, set the value
                {
                    var objType = obj.GetType();
                    var prop = objType.GetProperty(part);
                    prop.SetValue(obj, value);
                }
                index++;
            }
        }

        /// <summary>
        /// Keeps the text after the first colon and before any second one, with double quotes
        /// removed and whitespace trimmed: 'Serial: "AB12"' gives AB12. Text without a colon comes
        /// back unchanged.
        /// </summary>
        private static String ExtractSerialNumberFromString(String s)
        {
            String serialNumber = null;

            String[] split = s.Split(':');
            if (split.Length > 1)
            {
                serialNumber = split[1].Replace("\"", "").Trim();
            }
            else
            {
                serialNumber = split[0];
            }

            return serialNumber;
        }

        /// <summary>
        /// Returns null when the wording is absent, which is also logged, or when the text is not
        /// exactly dd-MM-yyyy HH:mm. AssumeUniversal reads the text as UTC but returns local time,
        /// so ToUniversalTime gives back the UTC value with Kind Utc.
        /// </summary>
        private static DateTime? ExtractDateTimeFromString(String s)
        {
            Match m = Regex.Match(s, @"This data was collected at (.*) UTC from");
            String match = m.Groups[1].Value;

            if (match == "")
            {
                Log.Error(" - Failed to extract ralrora date/time from report metadata line");
            }

            // http://stackoverflow.com/a/1760447
            RegexOptions options = RegexOptions.None;
            Regex regex = new Regex("[ ]{2,}", options);
            match = regex.Replace(match, " ");

            DateTime parseResult;
            if (DateTime.TryParseExact(match, "dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out parseResult))
            {
                return parseResult.ToUniversalTime();
            }

            return null;
        }

        /// <summary>
        /// Example: '(12.5,-7.25) +/- 10 m' gives latitude 12.5, longitude -7.25 and accuracy 10,
        /// all kept as strings without range checks. A line that does not match leaves an empty
        /// first group with no second part, so split[1] throws IndexOutOfRangeException and Parse
        /// fails.
        /// </summary>
        private static LocationStats ExtractGpsCoordinatesFromString(String s)
        {
            LocationStats ls = new LocationStats();

            string coordPattern = @"\((.*)\) \+\/\- (.*) m";
            Match m = Regex.Match(s, coordPattern);

            String coord = m.Groups[1].Value;
            String[] split = coord.Split(',');
            ls.Accuracy = m.Groups[2].Value;
            ls.Latitude = split[0];
            ls.Longitude = split[1];

            return ls;
        }
    }
}
