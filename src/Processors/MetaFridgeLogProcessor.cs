/*
 * Turns each day's MetaFridge summary row into a DailyTemperatureStatsRecord for the shared
 * aggregation step. Rows are keyed by date. For each row the min, max and average temperatures are
 * parsed, and the hours:minutes durations above and below limits and in high and low alarm are
 * converted to minutes. The day's in-spec, alarm, out-of-spec and data-error minutes are derived
 * from these. The row's Status decides how out-of-range time is split.
 */
using CsvHelper;
using PogoLITE.Helpers;
using PogoLITE.Models;
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Parsing.MetaFridge;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PogoLITE.Processors
{
    class MetaFridgeLogProcessor
    {
        // run the meta fridge log processor against a ParsedReportData record
        public static void RunAlarmCalculationsForThisReport(ParsedReportData report)
        {
            // loop through each temperature record in the "parsed" section and calculate the key alarm metrics

            foreach (KeyValuePair<DateTime, MetaFridgeTemperatureRecord> pair in report.Parsed.MetaFridge.TemperatureRecords)
            {
                MetaFridgeTemperatureRecord tempRecord = report.Parsed.MetaFridge.TemperatureRecords[pair.Key];

                // add a record for this day to the processed section if it doesn't exist
                if (!report.Processed.DailyTemperatureStatsRecord.ContainsKey(pair.Key))
                {
                    // An existing record for the date is reused, and its minute fields are
                    // overwritten below.
                    report.Processed.DailyTemperatureStatsRecord.Add(pair.Key, new Models.Processing.Common.DailyTemperatureStatsRecord());
                }

                Models.Processing.Common.DailyTemperatureStatsRecord stats = report.Processed.DailyTemperatureStatsRecord[pair.Key];

                double totalMinute = Constants.MINUTES_IN_DAY;
                double dataErrorMinutes = 0;
                double temporaryOutOfSpecMinutes = 0;
                double alarmTimeMinutes = 0;
                double alarmHighTimeMinutes = 0;
                double alarmLowTimeMinutes = 0;
                double durationOutOfRangesMinutes = 0;
                double durationOverLimitMinutes = 0;
                double durationBelowLimitMinutes = 0;
                double outOfSpecButNotAlarmingMinutes = 0;

                bool isDataError = false;
                float? maxTemperature = null;
                float? minTemperature = null;
                float? avgTemperature = null;

                if (tempRecord.MinimumTemperatureC != null)
                {
                    // Invariant culture makes "4.5" parse the same on any machine. Text that fails
                    // to parse is swallowed and leaves the value null.
                    try { minTemperature =  float.Parse(tempRecord.MinimumTemperatureC, CultureInfo.InvariantCulture.NumberFormat); } catch { };
                }

                if (tempRecord.MaximumTemperatureC != null)
                {
                    try { maxTemperature = float.Parse(tempRecord.MaximumTemperatureC, CultureInfo.InvariantCulture.NumberFormat); } catch { };
                }

                if (tempRecord.AvgTemperature != null)
                {
                    try { avgTemperature = float.Parse(tempRecord.AvgTemperature, CultureInfo.InvariantCulture.NumberFormat); } catch { };
                }
                
                alarmHighTimeMinutes = MetaFridgeLogProcessor.getMinutesFromTimeDuration(tempRecord.TotalHighAlarmTime);
                alarmLowTimeMinutes = MetaFridgeLogProcessor.getMinutesFromTimeDuration(tempRecord.TotalLowAlarmTime);
                durationBelowLimitMinutes = MetaFridgeLogProcessor.getMinutesFromTimeDuration(tempRecord.TotalTimeBelowLimit);
                durationOverLimitMinutes = MetaFridgeLogProcessor.getMinutesFromTimeDuration(tempRecord.TotalTimeAboveLimit);
                durationOutOfRangesMinutes = durationBelowLimitMinutes + durationOverLimitMinutes;
                // The variable holds in-spec time: the full day less all time above or below
                // limits. For example, 120 minutes above and 30 below remove 150 minutes from the
                // day.
                temporaryOutOfSpecMinutes = totalMinute - durationOutOfRangesMinutes;
                alarmTimeMinutes =  alarmHighTimeMinutes + alarmLowTimeMinutes;

                // With ALARM, out-of-range time not spent in alarm counts as out of spec but not
                // alarming: 150 minutes out of range with 90 in high alarm gives 60. With OK, all
                // out-of-range time counts that way.
                if (tempRecord.Status == "ALARM")
                {
                    outOfSpecButNotAlarmingMinutes = durationOutOfRangesMinutes - alarmTimeMinutes;
                }   
                else if (tempRecord.Status == "OK")
                {
                    outOfSpecButNotAlarmingMinutes = durationOutOfRangesMinutes;
                }
                else
                {
                    // Any other status, including null, makes the whole day a data error and
                    // zeroes in-spec time. The alarm minutes worked out above are still stored.
                    dataErrorMinutes = totalMinute;
                    isDataError = true;
                    temporaryOutOfSpecMinutes = 0;
                }

                stats.InSpecTimeMinutes = temporaryOutOfSpecMinutes;
                stats.DaysInMinutes = totalMinute;
                stats.AlarmTimeMinutes = alarmTimeMinutes;
                stats.DurationOutOfRangesMinutes = durationOutOfRangesMinutes;
                stats.OutOfSpecButNotAlarmingMinutes = outOfSpecButNotAlarmingMinutes;
                stats.DataErrorMinutes = dataErrorMinutes;
                stats.IsDataError = isDataError;

                // Temperatures are written only when all three parsed. A new day with one bad
                // value has no temperatures and is left out of the aggregated range, while a
                // reused record keeps its earlier ones.
                if (maxTemperature != null && minTemperature != null && avgTemperature != null)
                {
                    stats.MaximumTemperature = maxTemperature;
                    stats.MinimumTemperature = minTemperature;
                    stats.AverageTemperature = avgTemperature;
                }
            }
        }

        /// <summary>
        /// Converts hours:minutes text to minutes: "02:30" gives 150, and "01:02:03" gives 62
        /// because parts after the second are ignored. Text with no colon gives 0, and non-numeric
        /// parts make int.Parse throw.
        /// </summary>
        public static int getMinutesFromTimeDuration(string value)
        {
            int totalminutes = 0;

            // split the values: 00:00
            string[] temp = value.Split(':');

            if (temp.Length > 1)
            {
                totalminutes = ( int.Parse(temp[0]) * 60 ) + int.Parse(temp[1]);
            }

            return totalminutes;
        }

    }
}
