/*
 * Carries the summary of one job: the requested, received and report-data date ranges, report and
 * logger counts, minute totals by category and the matching percentages. Each ...Rounded property
 * stores nothing and calls SummaryReportDataGenerator.GetRoundedPercentage on its raw percentage
 * at every read, so it tracks later changes to that value. Program multiplies the rounded values
 * by 100 before printing, so the percentages are fractions: a rounded alarm value of 0.125 prints
 * as 12.5%.
 */
using PogoLITE.Helpers;
using PogoLT.Models;
using System;

namespace PogoLITE.Models
{
    /// <summary>
    /// Represents the summary figures of a job: date ranges, totals, minutes and percentages.
    /// </summary>
    public class SummaryReportStats
    {
        public SummaryReportStats()
        {
            // Created here, so ReportDisplayFriendly is not null unless a caller replaces it.
            ReportDisplayFriendly = new ReportDisplayFriendly();
        }

        public ReportDisplayFriendly ReportDisplayFriendly { get; set; }

        /// <summary>
        /// Only the requested bounds are nullable; the received and report-data bounds read
        /// DateTime.MinValue until set.
        /// </summary>
        public DateTime? StartDateRangeRequested { get; set; }
        public DateTime? EndDateRangeRequested { get; set; }
        public DateTime StartDateRangeReceived { get; set; }
        public DateTime EndDateRangeReceived { get; set; }
        public DateTime StartDateReportData { get; set; }
        public DateTime EndDateReportData { get; set; }

        public int TotalNumberReportsReceived { get; set; }
        public int TotalNumberReports30DTR { get; set; }
        public int TotalNumberReportsFailed { get; set; }
        public int TotalNumberUniqueLoggers { get; set; }
        public int TotalNumberUniqueLoggersWithAlarms { get; set; }
        public int TotalMovedReports { get; set; }
        public int TotalReportDays { get; set; }

        public int DaysInMinutes { get; set; }
        public double AlarmMinutes { get; set; }
        public double AlarmTriggerMinutes { get; set; }
        public double InSpecMinutes { get; set; }
        public double OutOfRangeMinutes { get; set; }
        public double OutOfSpecButNotAlarmingMinutes { get; set; }
        public double DataErrorMinutes { get; set; }

        public double AlarmPercent { get; set; }
        public double InSpecTimePercent { get; set; }
        public double OutOfSpecButNotAlarmingPercent { get; set; }
        public double DataErrorPercent { get; set; }

        public double AlarmPercentRounded => SummaryReportDataGenerator.GetRoundedPercentage(AlarmPercent);
        public double InSpecTimePercentRounded => SummaryReportDataGenerator.GetRoundedPercentage(InSpecTimePercent);
        public double OutOfSpecButNotAlarmingPercentRounded => SummaryReportDataGenerator.GetRoundedPercentage(OutOfSpecButNotAlarmingPercent);
        public double DataErrorPercentRounded => SummaryReportDataGenerator.GetRoundedPercentage(DataErrorPercent);
    }
}
