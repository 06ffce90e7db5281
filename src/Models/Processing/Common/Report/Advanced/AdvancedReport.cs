/*
 * Defines the shape of the advanced report: app info, the job query, job statistics and Ralrora
 * reports. The constructor creates each of these, so none starts null. JobStatsPercentageRounded
 * holds the four percentage categories and serves as JobStatsPercentage.Rounded.
 */
namespace PogoLT.Models.Processing.Common.Report.Advanced
{
    public class JobStatsPercentageRounded
    {
        public double Alarm { get; set; }
        public double InSpec { get; set; }
        public double OutOfSpecButNotAlarming { get; set; }
        public double DataError { get; set; }
    }

    public class AdvancedReport
    {
        public AdvancedReport()
        {
            AppInfo = new PogoAppInfo();
            JobQuery = new JobQuery();
            JobResults = new JobStats();
            RalroraReports = new RalroraReports();
        }

        public PogoAppInfo AppInfo { get; set; }
        public JobQuery JobQuery { get; set; }
        public JobStats JobResults { get; set; }
        public RalroraReports RalroraReports { get; set; }
    }
}
