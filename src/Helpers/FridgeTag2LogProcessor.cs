/*
 * Turns parsed FridgeTag 2 daily temperature records into per-day time budgets for a report, and
 * keeps a few per-report bookkeeping helpers. RunAlarmCalculationsForThisReport walks every dated
 * record in report.Parsed, parses its min, max and average temperatures and its out-of-range and
 * alarm-trigger times, and fills or updates a matching DailyTemperatureStatsRecord in
 * report.Processed under the same date key. The day's minutes are split into in-spec, alarm,
 * out-of-spec-but-not-alarming and data-error parts. TrackReportUidsByReceivedDateTime keeps the
 * first report uid seen for each received time, and GetCountOfTemperatureRecordsThatAlarmed counts
 * alarm triggers across records.
 */
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Parsing.FridgeTag2;
using PogoLITE.Models.Processing.Common;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace PogoLITE.Helpers
{
    public class FridgeTag2LogProcessor
    {

        /// <summary>
        /// Anchored only at the start, so "12:30:00" also matches; such values are then dropped by
        /// the later check that the split gives exactly two parts.
        /// </summary>
        private const string PatternTime = @"^(\d+):(\d+)";
        /// <summary>
        /// And alarm calculations for the report. Don't include the 0-Sample section.
        /// </summary>
        /// <param name="report"></param>
        public static void RunAlarmCalculationsForThisReport(ParsedReportData report)
        {
            // Both limits must parse as whole numbers (Int32.TryParse through Helper) before any
            // day is processed; if either is missing or non-numeric the method writes nothing at
            // all.
            bool lAlarmEnabled = Helper.ConvertStringToInt(report.LowerAlarmLimitMinutes) != null;
            bool uAlarmEnabled = Helper.ConvertStringToInt(report.UpperAlarmLimitMinutes) != null;
            if (lAlarmEnabled && uAlarmEnabled)
            {
                int lAlarmEnabledLimitMins = Helper.ConvertStringToInt(report.LowerAlarmLimitMinutes).Value;
                int uAlarmEnabledLimitMins = Helper.ConvertStringToInt(report.UpperAlarmLimitMinutes).Value;
                foreach (KeyValuePair<DateTime, FridgeTag2TemperatureRecord> temperatureRecord in report.Parsed.FridgeTag2.TemperatureRecords)
                {
                    // Same record as temperatureRecord.Value, looked up again by its date key.
                    FridgeTag2TemperatureRecord r = report.Parsed.FridgeTag2.TemperatureRecords[temperatureRecord.Key];

                    // Reuses an existing stats record for this date, so values set elsewhere on it
                    // survive and only the fields assigned below are replaced.
                    if (!report.Processed.DailyTemperatureStatsRecord.ContainsKey(temperatureRecord.Key))
                    {
                        report.Processed.DailyTemperatureStatsRecord.Add(temperatureRecord.Key, new DailyTemperatureStatsRecord());
                    }
                    DailyTemperatureStatsRecord finalRec = report.Processed.DailyTemperatureStatsRecord[temperatureRecord.Key];

                    float? avg = null;
                    // "--.-" is the placeholder for a day without a valid average; any other
                    // non-numeric text makes float.Parse throw out of the method.
                    if (r.AvrgT != null && r.AvrgT != "--.-")
                    {
                        avg = float.Parse(r.AvrgT, CultureInfo.InvariantCulture.NumberFormat);
                    }

                    // IsDataError is only assigned when an average string exists; with a null
                    // AvrgT the record keeps its earlier flag (false for a new record).
                    if (r.AvrgT != null)
                    {
                        finalRec.IsDataError = r.AvrgT.Contains("--.-");
                    }

                    // A data-error day books the whole day as data-error time.
                    double dataErrorMin = finalRec.IsDataError ? Constants.MINUTES_IN_DAY : 0;

                    int minutesInADay = Constants.MINUTES_IN_DAY;

                    int uTimeOutOfRangeFraction = 0;
                    int lTimeOutOfRangeFraction = 0;
                    double uMissingFraction = 0;
                    double lMissingFraction = 0;
                    int uAlarmTriggerTimeMins = 0;
                    int lAlarmTriggerTimeMins = 0;
                    float? maxTemp = null;
                    float? minTemp = null;
                    // Unparseable minimum or maximum text is swallowed and leaves the value null
                    // rather than failing the day.
                    if (r.LMinimumTemperature != null) {
                            try
                            {
                                minTemp = float.Parse(r.LMinimumTemperature, CultureInfo.InvariantCulture.NumberFormat);
                            }
                            catch
                            {

                            }
                    }
                    if (r.UMaximumTemperature != null)
                    {
                        try
                        {
                            maxTemp = float.Parse(r.UMaximumTemperature, CultureInfo.InvariantCulture.NumberFormat);
                        }
                        catch
                        {

                        }
                    }

                    // Out-of-range durations are whole minutes; Int32.Parse throws on non-numeric
                    // text, and values over a day are clamped to one day.
                    if (r.UOutOfRangeDuration != null)
                    {
                        uTimeOutOfRangeFraction = Int32.Parse(r.UOutOfRangeDuration);
                        uTimeOutOfRangeFraction = uTimeOutOfRangeFraction > Constants.MINUTES_IN_DAY ? Constants.MINUTES_IN_DAY : uTimeOutOfRangeFraction;
                    }
                    if (r.LOutOfRangeDuration != null)
                    {
                        lTimeOutOfRangeFraction = Int32.Parse(r.LOutOfRangeDuration);
                        lTimeOutOfRangeFraction = lTimeOutOfRangeFraction > Constants.MINUTES_IN_DAY ? Constants.MINUTES_IN_DAY : lTimeOutOfRangeFraction;
                    }


                    // Trigger time is read as hours:minutes, so "01:30" becomes 90 minutes.
                    if (r.UAlarmTriggerTime != null)
                    {
                        if (Regex.IsMatch(r.UAlarmTriggerTime, PatternTime))
                        {
                            
                            String[] UAlarmTimeSplit = r.UAlarmTriggerTime.Split(':');
                            if (UAlarmTimeSplit.Length == 2)
                            {
                                uAlarmTriggerTimeMins = (Int32.Parse(UAlarmTimeSplit[0]) * 60) + Int32.Parse(UAlarmTimeSplit[1]);

                                // Alarm minutes are the out-of-range minutes minus the smaller of
                                // trigger time and limit. Example: limit 60, out of range 120;
                                // trigger "00:30" gives 120 - 30 = 90, trigger "01:30" gives 120 -
                                // 60 = 60, and a trigger exactly equal to the limit leaves it at
                                // 0.
                                if (uAlarmTriggerTimeMins < uAlarmEnabledLimitMins)
                                {
                                    uMissingFraction = (uTimeOutOfRangeFraction) - uAlarmTriggerTimeMins;
                                }
                                else if (uAlarmTriggerTimeMins > uAlarmEnabledLimitMins)
                                {
                                    uMissingFraction = (uTimeOutOfRangeFraction) - (uAlarmEnabledLimitMins);
                                }
                            }
                        }
                    }

                    // Same hours:minutes rule and the same alarm-minute rule as the upper limit
                    // above, applied to the lower limit.
                    if (r.LAlarmTriggerTime != null)
                    {
                        if (Regex.IsMatch(r.LAlarmTriggerTime, PatternTime))
                        {
                            String[] LAlarmTimeSplit = r.LAlarmTriggerTime.Split(new[] { ':' });
                            if (LAlarmTimeSplit.Length == 2)
                            {
                                lAlarmTriggerTimeMins = (Int32.Parse(LAlarmTimeSplit[0]) * 60) + Int32.Parse(LAlarmTimeSplit[1]);

                                if (lAlarmTriggerTimeMins < lAlarmEnabledLimitMins)
                                {
                                    lMissingFraction = (lTimeOutOfRangeFraction) - lAlarmTriggerTimeMins;
                                }
                                else if (lAlarmTriggerTimeMins > lAlarmEnabledLimitMins)
                                {
                                    lMissingFraction = (lTimeOutOfRangeFraction) - (lAlarmEnabledLimitMins);
                                }
                            }

                        }


                    }

                    double outOfRangeMinutes = uTimeOutOfRangeFraction + lTimeOutOfRangeFraction;
                    // In-spec time is zero on a data-error day, otherwise whatever part of the day
                    // is not out of range on either side.
                    double inSpecTimeMinutes = finalRec.IsDataError ? 0 : minutesInADay - (outOfRangeMinutes);
                    double alarmTimeMinutes = uMissingFraction + lMissingFraction;
                    // The remainder after in-spec, data-error and alarm minutes. Example with no
                    // data error: 120 minutes out of range and 60 alarm minutes give in-spec = day
                    // - 120, so this is day - (day - 120 + 0 + 60) = 60.
                    double outOfSpecButNotAlarmingMinutes = Constants.MINUTES_IN_DAY - (inSpecTimeMinutes + dataErrorMin + alarmTimeMinutes);
                    finalRec.DataErrorMinutes = dataErrorMin;
                    finalRec.AlarmTimeMinutes = alarmTimeMinutes;
                    finalRec.OutOfSpecButNotAlarmingMinutes = outOfSpecButNotAlarmingMinutes;
                    finalRec.InSpecTimeMinutes = inSpecTimeMinutes;
                    finalRec.DaysInMinutes = minutesInADay;
                    finalRec.MaximumTemperature = maxTemp;
                    finalRec.MinimumTemperature = minTemp;
                    finalRec.AverageTemperature = avg;
                }
            }
        }


        /// <summary>
        /// Keeps track the report data/time of each file that gets parsed to make sure that duplicate reports don't get added
        /// </summary>
        /// <param name="parsedReportsData"></param>
        /// <param name="receivedDateTime"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        public static ParsedReportsData TrackReportUidsByReceivedDateTime(ParsedReportsData parsedReportsData, DateTime receivedDateTime, string uid)
        {
            if (parsedReportsData.ReportUidsByReceivedDateTime == null)
            {
                parsedReportsData.ReportUidsByReceivedDateTime = new Dictionary<DateTime, string>();
            }
            if (!parsedReportsData.ReportUidsByReceivedDateTime.ContainsKey(receivedDateTime))
            {
                parsedReportsData.ReportUidsByReceivedDateTime.Add(receivedDateTime, uid);
            }
            else
            {
                Log.Debug(" - Duplicate: a report with this report data/time has already been added");
            }
            return parsedReportsData;
        }

        /// <summary>
        /// Counts trigger strings, not days: a record with both a lower and an upper trigger time
        /// adds 2, so three records with one, two and zero triggers give 3.
        /// </summary>
        public static int GetCountOfTemperatureRecordsThatAlarmed(Dictionary<DateTime, FridgeTag2TemperatureRecord> list)
        {
            int lCount = list.Where(item => item.Value.LAlarmTriggerTime != null).Count();
            int uCount = list.Where(item => item.Value.UAlarmTriggerTime != null).Count();
            return (lCount + uCount);
        }


    }
}
