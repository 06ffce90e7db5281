/*
 * Condenses parsed logger report data into one SummaryReportStats object for a summary report.
 * Date ranges come from the received-time and report-time maps and from the search criteria.
 * Counts come from the overall report statistics. Minute totals are summed from each report's
 * processed alarm statistics. Each total is then divided by the summed day-minutes to give
 * fractions, which GetRoundedPercentage can turn into three-decimal values, with NaN mapped to
 * zero.
 */
using PogoLITE.Models;
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Processing.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PogoLITE.Helpers
{
    internal class SummaryReportDataGenerator
    {
        #region Actual Data Generation Methods
        /// <summary>
        /// Each summary section runs only when its source collection is non-null, so any skipped
        /// field keeps its default value in the returned stats.
        /// </summary>
        public static SummaryReportStats GenerateSummaryReportDataSet(ParsedReportsData prd)
        {
            var stats = new SummaryReportStats();

            // Summary Data
            if (prd.ReportUidsByReceivedDateTime != null)
            {
                // Report Received based data
                stats.EndDateRangeReceived = prd.ReportUidsByReceivedDateTime
                                                .OrderByDescending(i => i.Key)
                                                .First()
                                                .Key;

                stats.StartDateRangeReceived = prd.ReportUidsByReceivedDateTime
                                                .OrderByDescending(i => i.Key)
                                                .Last()
                                                .Key;
            }

            if (prd.SearchCriteria != null)
            {
                // Requested Data
                stats.StartDateRangeRequested = prd.SearchCriteria.StartDate;
                stats.EndDateRangeRequested = prd.SearchCriteria.EndDate;
            }

            if (prd.ReportUidsByReportDateTime != null)
            {
                // Actually retrieved Data
                stats.EndDateReportData = prd.ReportUidsByReportDateTime
                                                .OrderByDescending(i => i.Key)
                                                .First()
                                                .Key;

                stats.StartDateReportData = prd.ReportUidsByReportDateTime
                                                .OrderByDescending(i => i.Key)
                                                .Last()
                                                .Key;
            }

            if (prd.OverallReportStats.LoggersWithAlarmsBySN != null)
            {
                // Only serials whose alarm count is above zero are counted, so values of 3, 0 and
                // 1 give two loggers.
                var loggersWithAlarmsBySN = prd.OverallReportStats.LoggersWithAlarmsBySN.Where(item => item.Value > 0);
                stats.TotalNumberUniqueLoggersWithAlarms = loggersWithAlarmsBySN.Count();
            }

            // Per serial summary gen
            if (prd.ReportData != null)
            {
                stats.TotalNumberUniqueLoggers = prd.OverallReportStats.UniqueLoggers.Count();
                // Counts the reports whose IsMoved flag is set, under the same null check as the
                // unique-logger count.
                stats.TotalMovedReports = prd.ReportData.Where(item => item.Value.IsMoved).Count();
            }
            if (prd.OverallReportStats.UidsToDownload != null)
            {
                stats.TotalNumberReportsReceived = prd.OverallReportStats.UidsToDownload.Count();
            }

            if (prd.OverallReportStats.TotalNonManualReportUids != null)
            {
                stats.TotalNumberReports30DTR = prd.OverallReportStats.TotalNonManualReportUids.Count();
            }
            if (prd.OverallReportStats.ReportFailuresByUid != null)
            {
                stats.TotalNumberReportsFailed = prd.OverallReportStats.ReportFailuresByUid.Count();
            }

            List<DeviceAlarmStats> statsDataList = new List<DeviceAlarmStats>();

            // Gathers each report's alarm statistics into one list so that every sum below runs
            // over the same set, one entry per ReportData item.
            foreach (var reportRow in prd.ReportData)
            {
                statsDataList.Add(reportRow.Value.Processed.AlarmStats);
            }

            double alarmTriggerMinutes = statsDataList.Sum(item => item.Minutes.AlarmTrigger);
            double alarmMinutes = statsDataList.Sum(item => item.Minutes.Alarm);
            double outOfRangeMinutes = statsDataList.Sum(item => item.Minutes.OutOfRange);
            double dataErrorMinutes = statsDataList.Sum(item => item.Minutes.DataError);
            // Day-minutes and report days are summed as doubles and truncated to int only once, so
            // 1440.6 plus 1440.6 gives 2881, where truncating each item first would give 2880.
            int daysInMinutes = (int)statsDataList.Sum(item => item.Minutes.Days);
            double inSpecMinutes = statsDataList.Sum(item => item.Minutes.InSpec);
            double oosButNotAlarmingMinutes = statsDataList.Sum(item => item.Minutes.OutOfSpecButNotAlarming);
            int totalReportDays = (int)statsDataList.Sum(item => item.Days.Report);

            // Main Summary Data Percentages
            var divisor = daysInMinutes;
            // The int divisor is promoted to double, so each result is a fraction rather than a
            // value times 100: 720 alarm minutes over 2880 day-minutes gives 0.25. A zero divisor
            // with a zero numerator gives NaN.
            double alarmPercent = alarmMinutes / divisor;
            double inSpecPercent = inSpecMinutes / divisor;
            double oosButNotAlarmingPercent = oosButNotAlarmingMinutes / divisor;
            double dataErrorPercent = dataErrorMinutes / divisor;

            stats.AlarmMinutes = alarmMinutes;
            stats.OutOfRangeMinutes = outOfRangeMinutes;
            stats.DataErrorMinutes = dataErrorMinutes;
            stats.DaysInMinutes = daysInMinutes;
            stats.InSpecMinutes = inSpecMinutes;
            stats.OutOfSpecButNotAlarmingMinutes = oosButNotAlarmingMinutes;
            stats.TotalReportDays = totalReportDays;
            stats.AlarmPercent = alarmPercent;
            stats.InSpecTimePercent = inSpecPercent;
            stats.OutOfSpecButNotAlarmingPercent = oosButNotAlarmingPercent;
            stats.DataErrorPercent = dataErrorPercent;
            // Out-of-range and alarm-trigger minutes are stored as totals only, with no percentage
            // derived for them.
            stats.AlarmTriggerMinutes = alarmTriggerMinutes;

            return stats;
        }
        #endregion Actual Data Generation Methods

        /// <summary>
        /// NaN, as from 0/0 above, becomes 0. Other values are rounded to three decimals with
        /// midpoints away from zero, so 0.4567 gives 0.457 and 0.25 stays 0.25.
        /// </summary>
        public static double GetRoundedPercentage(double originalPercentage)
        {
            return Double.IsNaN(originalPercentage) ? 0 : Math.Round(originalPercentage, 3, MidpointRounding.AwayFromZero);
        }
    }
}
