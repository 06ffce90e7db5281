/*
 * Holds one logger's alarm statistics: the temperature range and its extremes, plus minute,
 * percentage and day summaries. The constructor creates every list and summary object, so a new
 * instance can be read without null checks.
 */
using Newtonsoft.Json;
using PogoLT.Models.Processing.Common.Report.Normalized;
using System.Collections.Generic;

namespace PogoLITE.Models.Processing.Common
{
    public class DeviceAlarmStats
    {

        public DeviceAlarmStats()
        {
            TemperatureRange = new List<double>();
            Minutes = new NormalizedReportStatsMinutes();
            Percentages = new NormalizedReportStatsPercentages();
            Days = new NormalizedReportStatsDays();
        }

        /// <summary>
        /// The raw temperature list is left out of Newtonsoft.Json output, while the other values
        /// are serialized.
        /// </summary>
        [JsonIgnoreAttribute]
        public List<double> TemperatureRange { get; set; }
        public double MaxTemperature { get; set; }
        public double MinTemperature { get; set; }
        public NormalizedReportStatsMinutes Minutes { get; set; }
        public NormalizedReportStatsPercentages Percentages { get; set; }
        public NormalizedReportStatsDays Days { get; set; }
    }
}
