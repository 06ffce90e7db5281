/*
 * Day-based alarm statistics for a job: the lengths of continuous alarm runs, the longest run,
 * days with alarms, total report days and data-error days.
 */
using System.Collections.Generic;

namespace PogoLT.Models.Processing.Common.Report.Advanced
{
    public class JobStatsDays
    {
        public JobStatsDays()
        {
            ContinuousAlarmDaysList = new List<double>();
        }

        public List<double> ContinuousAlarmDaysList { get; set; }
        public double LongestContinuousAlarmDays { get; set; }
        public double TotalDaysWithAlarms { get; set; }
        public double TotalReportDays { get; set; }
        public double DataErrorDays { get; set; }
    }
}
