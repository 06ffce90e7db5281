/*
 * Percentages of a job's time per category. The constructor creates the Rounded companion, so it
 * is not null on a new instance.
 */
namespace PogoLT.Models.Processing.Common.Report.Advanced
{
    public class JobStatsPercentage
    {
        public JobStatsPercentage()
        {
            Rounded = new JobStatsPercentageRounded();
        }

        public double Alarm { get; set; }
        public double InSpec { get; set; }
        public double OutOfSpecButNotAlarming { get; set; }
        public double DataError { get; set; }
        public JobStatsPercentageRounded Rounded { get; set; }
    }
}
