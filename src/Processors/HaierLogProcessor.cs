/*
 * Derives per-day temperature and alarm statistics from a Haier logger report and stores them in
 * report.Processed.DailyTemperatureStatsRecord, keyed by date. RunAlarmCalculationsForThisReport
 * walks the parsed temperature records and counts each reading as 6 minutes. It sorts each reading
 * against fixed bounds into in spec, out of spec but not alarming, or alarm once an unbroken hot
 * or cold run reaches the report's configured minute limit. Running totals are flushed into a day
 * record whenever the date changes and once more after the loop. ConvertStringToDecimal is a
 * separate parsing helper that logs format errors and returns 0.
 */
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Parsing.Haier;
using PogoLITE.Models.Processing.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PogoLT.Processors
{
    class HaierLogProcessor
    {
        /// <summary>
        /// Fixed temperature bounds used for every report; the report's own configured alarm
        /// temperatures are not read here.
        /// </summary>
        private static double AlarmTemperatureHigh = 8;
        private static double AlarmTemperatureLow = -0.50;

        /// <summary>
        /// Does nothing unless both minute limits parse to numbers; those limits decide how long a
        /// hot or cold run must last before its minutes count as alarm time.
        /// </summary>
        public static void RunAlarmCalculationsForThisReport(ParsedReportData report)
        {
            var alarmLo = PogoLITE.Helpers.Helper.ConvertStringToInt(report.LowerAlarmLimitMinutes);
            var alarmHi = PogoLITE.Helpers.Helper.ConvertStringToInt(report.UpperAlarmLimitMinutes);
            if (alarmLo.HasValue && alarmHi.HasValue)
            {
                int AlarmMinutesLo = PogoLITE.Helpers.Helper.ConvertStringToInt(report.LowerAlarmLimitMinutes).Value;
                int AlarmMinutesHi = PogoLITE.Helpers.Helper.ConvertStringToInt(report.UpperAlarmLimitMinutes).Value;
                DateTime previousTimestamp = new DateTime();
                DateTime timestamp = new DateTime();
                // Lets the first reading set previousTimestamp so that it isn't taken as a change
                // of day.
                bool isFirstPass = true;
                int elapsedTimeHot = 0;
                int elapsedTimeCold = 0;
                int elapsedTimeOutOfRange = 0;
                int elapsedTimeOutOfSpecButNotAlarming = 0;
                int elapsedTimeAlarm = 0;
                int elapsedTimeInSpec = 0;
                int elapsedTimeByDay = 0;
                bool IsDataError = false;
                double DataErrorMinutes = 0;
                List<float> temperaturesByDay = new List<float>();
                DailyTemperatureStatsRecord dailyTemperatureStatsRecord = new DailyTemperatureStatsRecord();

                // Records are taken in collection order, and the day logic assumes that order is
                // chronological.
                foreach (var t in report.Parsed.Haier.TemperatureRecords)
                {
                    HaierTemperatureRecord htr = report.Parsed.Haier.TemperatureRecords[t.Key];
                    timestamp = htr.DateTime;

                    //
                    // HANDLE THE TEMPERATURE VARIABLES
                    float temperature = float.Parse(htr.Temperature);

                    if (isFirstPass)
                    {
                        previousTimestamp = timestamp;
                    }

                    // On a new date the running totals go into a record stored under the previous
                    // date. An existing entry for that date is kept and the new one dropped, so a
                    // date that shows up again after another date keeps only its first stretch.
                    if (previousTimestamp.Date != timestamp.Date)
                    {
                        // Dump the stats into the dailyTemperatureStatsForReport
                        dailyTemperatureStatsRecord.InSpecTimeMinutes = elapsedTimeInSpec;
                        dailyTemperatureStatsRecord.DaysInMinutes = elapsedTimeByDay;
                        dailyTemperatureStatsRecord.AlarmTimeMinutes = elapsedTimeAlarm;
                        dailyTemperatureStatsRecord.DurationOutOfRangesMinutes = elapsedTimeOutOfRange;
                        dailyTemperatureStatsRecord.OutOfSpecButNotAlarmingMinutes = elapsedTimeOutOfSpecButNotAlarming;
                        dailyTemperatureStatsRecord.DataErrorMinutes = DataErrorMinutes;
                        dailyTemperatureStatsRecord.IsDataError = IsDataError;
                        if (temperaturesByDay.Count > 0)
                        {
                            dailyTemperatureStatsRecord.MaximumTemperature = temperaturesByDay.Max();
                            dailyTemperatureStatsRecord.MinimumTemperature = temperaturesByDay.Min();
                            dailyTemperatureStatsRecord.AverageTemperature = temperaturesByDay.Average();
                        } else { Serilog.Log.Error(" - Unable to determine daily max and min temperature for " + timestamp.Date); }
                        if (!report.Processed.DailyTemperatureStatsRecord.ContainsKey(previousTimestamp.Date))
                        {
                            report.Processed.DailyTemperatureStatsRecord.Add(previousTimestamp.Date, dailyTemperatureStatsRecord);
                        }

                        // Reset all temporary variables
                        elapsedTimeHot = 0;
                        // Hot and cold runs are reset with the day totals, so an excursion that
                        // crosses midnight starts counting toward its alarm limit again from zero.
                        elapsedTimeCold = 0;
                        elapsedTimeOutOfRange = 0;
                        elapsedTimeOutOfSpecButNotAlarming = 0;
                        elapsedTimeAlarm = 0;
                        elapsedTimeInSpec = 0;
                        elapsedTimeByDay = 0;
                        IsDataError = false;
                        DataErrorMinutes = 0;
                        temperaturesByDay = new List<float>();
                        dailyTemperatureStatsRecord = new DailyTemperatureStatsRecord();

                    }
                    temperaturesByDay.Add(temperature);

                    //
                    // HANDLE THE ELAPSED TIME VARIABLES
                    elapsedTimeByDay = elapsedTimeByDay + 6;

                    // Example with AlarmMinutesHi 60: the first nine consecutive readings above 8
                    // give runs of 6 to 54 minutes and count as out of spec but not alarming. The
                    // tenth reaches 60 and counts as alarm, and all ten add to out-of-range time.
                    if (temperature > AlarmTemperatureHigh)
                    {
                        elapsedTimeCold = 0;
                        elapsedTimeHot = elapsedTimeHot + 6;
                        if (elapsedTimeHot < AlarmMinutesHi)
                        {
                            elapsedTimeOutOfRange = elapsedTimeOutOfRange + 6;
                            elapsedTimeOutOfSpecButNotAlarming = elapsedTimeOutOfSpecButNotAlarming + 6;
                        }
                        else if (elapsedTimeHot >= AlarmMinutesHi)
                        {
                            elapsedTimeOutOfRange = elapsedTimeOutOfRange + 6;
                            elapsedTimeAlarm = elapsedTimeAlarm + 6;
                        }
                    }
                    else if (temperature < AlarmTemperatureLow)
                    {
                        // Cold readings mirror the hot branch against AlarmMinutesLo. A cold
                        // reading ends any hot run, so alternating hot and cold readings keep
                        // restarting both runs.
                        elapsedTimeHot = 0;
                        elapsedTimeCold = elapsedTimeCold + 6;
                        if (elapsedTimeCold < AlarmMinutesLo)
                        {
                            elapsedTimeOutOfRange = elapsedTimeOutOfRange + 6;
                            elapsedTimeOutOfSpecButNotAlarming = elapsedTimeOutOfSpecButNotAlarming + 6;
                        }
                        else if (elapsedTimeCold >= AlarmMinutesLo)
                        {
                            elapsedTimeOutOfRange = elapsedTimeOutOfRange + 6;
                            elapsedTimeAlarm = elapsedTimeAlarm + 6;
                        }
                    }
                    else
                    {
                        // In spec
                        elapsedTimeInSpec = elapsedTimeInSpec + 6;
                        // Reset to 0
                        elapsedTimeCold = 0;
                        // A reading within the bounds, including exactly 8 or -0.5, clears both
                        // runs.
                        elapsedTimeHot = 0;
                    }
                    isFirstPass = false;
                    previousTimestamp = timestamp;
                }

                // Flushes the last day, which never hits a date change inside the loop. With no
                // records at all, timestamp stays the default DateTime, the empty list is logged
                // as an error, and a record with zero minutes is stored under that default date.
                if (!report.Processed.DailyTemperatureStatsRecord.ContainsKey(timestamp.Date))
                {
                    if (temperaturesByDay.Count > 0)
                    {
                        dailyTemperatureStatsRecord.MaximumTemperature = temperaturesByDay.Max();
                        dailyTemperatureStatsRecord.MinimumTemperature = temperaturesByDay.Min();
                        dailyTemperatureStatsRecord.AverageTemperature = temperaturesByDay.Average();
                    } else { Serilog.Log.Error(" - Unable to determine daily max and min temperature for " + timestamp.Date); }
                    // Dump the stats into the dailyTemperatureStatsForReport
                    dailyTemperatureStatsRecord.InSpecTimeMinutes = elapsedTimeInSpec;
                    dailyTemperatureStatsRecord.DaysInMinutes = elapsedTimeByDay;
                    dailyTemperatureStatsRecord.AlarmTimeMinutes = elapsedTimeAlarm;
                    dailyTemperatureStatsRecord.DurationOutOfRangesMinutes = elapsedTimeOutOfRange;
                    dailyTemperatureStatsRecord.OutOfSpecButNotAlarmingMinutes = elapsedTimeOutOfSpecButNotAlarming;
                    dailyTemperatureStatsRecord.DataErrorMinutes = DataErrorMinutes;
                    dailyTemperatureStatsRecord.IsDataError = IsDataError;
                    report.Processed.DailyTemperatureStatsRecord.Add(timestamp.Date, dailyTemperatureStatsRecord);
                }
            }
        }

        /// <summary>
        /// Returns 0.0 when the text isn't a number, which can't be told apart from a real zero.
        /// Only FormatException is caught, so a null string still throws ArgumentNullException.
        /// </summary>
        public static double ConvertStringToDecimal(string s)
        {
            double intr = 0.0;

            try
            {
                intr = double.Parse(s);
            } catch(FormatException e)
            {
                Serilog.Log.Error(new StringBuilder().Append(" - Unable to parse string ")
                                                     .Append(s)
                                                     .Append(" to integer: ")
                                                     .Append(e.Message)
                                                     .ToString());
            }

            return intr;
        }
    }
}
