/*
 * Day counts for a normalized report: the longest continuous alarm, days with alarms, report days
 * and data-error days.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PogoLT.Models.Processing.Common.Report.Normalized
{
    public class NormalizedReportStatsDays
    {
        public NormalizedReportStatsDays()
        {
            ContinuousAlarmDaysList = new List<double>();
        }

        /// <summary>
        /// Kept in memory only; Json.NET skips this list when serialising.
        /// </summary>
        [JsonIgnore]
        public List<double> ContinuousAlarmDaysList { get; set; }
        public double LongestContinuousAlarm { get; set; }
        public double WithAlarms { get; set; }
        public double Report { get; set; }
        public double DataError { get; set; }
    }
}
