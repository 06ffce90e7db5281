/*
 * The summary report shape: app info, job query and job statistics, reusing the advanced report's
 * types. The constructor creates each part, so none starts null.
 */
using PogoLT.Models.Processing.Common.Report.Advanced;

namespace PogoLT.Models.Processing.Common.Report.Summary
{
    public class SummaryReport
    {
        public SummaryReport()
        {
            AppInfo = new PogoAppInfo();
            JobQuery = new JobQuery();
            JobResults = new JobStats();
        }

        public PogoAppInfo AppInfo { get; set; }
        public JobQuery JobQuery { get; set; }
        public JobStats JobResults { get; set; }
    }
}
