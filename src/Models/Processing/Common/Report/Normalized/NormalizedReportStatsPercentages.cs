/*
 * Per-category percentages of a normalized report: alarm, in-spec, out of spec but not alarming,
 * and data error.
 */
using Newtonsoft.Json;

namespace PogoLT.Models.Processing.Common.Report.Normalized
{
    public class NormalizedReportStatsPercentages
    {
        public double Alarm { get; set; }
        public double InSpec { get; set; }
        public double OutOfSpecButNotAlarming { get; set; }
        public double DataError { get; set; }
    }
}
