/*
 * Minute totals for a normalized report. Json.NET omits OutOfRange and AlarmTrigger, so serialised
 * output carries only days, alarm, in-spec, out-of-spec-but-not-alarming and data-error minutes.
 */
using Newtonsoft.Json;

namespace PogoLT.Models.Processing.Common.Report.Normalized
{
    public class NormalizedReportStatsMinutes
    {
        public double Days { get; set; }
        public double Alarm { get; set; }
        public double InSpec { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public double OutOfRange { get; set; }

        public double OutOfSpecButNotAlarming { get; set; }
        public double DataError { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public double AlarmTrigger { get; set; }
    }
}
