/*
 * Minute totals for a job, one double per category, such as alarm, in-spec, out-of-range and
 * data-error minutes.
 */
namespace PogoLT.Models.Processing.Common.Report.Advanced
{
    public class JobStatsMinutes
    {
        public double Days { get; set; }
        public double Alarm { get; set; }
        public double InSpec { get; set; }
        public double OutOfRange { get; set; }
        public double OutOfSpecButNotAlarming { get; set; }
        public double DataError { get; set; }
        public double AlarmTrigger { get; set; }
    }
}
