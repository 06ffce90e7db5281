/*
 * Builds the summary report from product info, summary statistics and parsed report data. It fills
 * app info, the job query and job results through AdvancedReportGenerator's helpers.
 */
using PogoLT.Models.App;
using PogoLT.Models.Processing.Common.Report.Summary;
using PogoLITE.Models;
using PogoLITE.Models.Parsing;

namespace PogoLT.Processors
{
    public class SummaryReportGenerator
    {
        public static SummaryReport GenerateSummaryJsonReport(ProductInfo pi, SummaryReportStats srd, ParsedReportsData prd)
        {
            // Each default part the constructor creates is replaced below by the helper results.
            SummaryReport summaryReport = new SummaryReport();

            //App Info
            summaryReport.AppInfo = AdvancedReportGenerator.PopulatePogoAppInfo(pi);

            //Query Info
            summaryReport.JobQuery = AdvancedReportGenerator.PopulateJobQuery(prd);

            //Job Results
            summaryReport.JobResults = AdvancedReportGenerator.PopulateJobResults(srd, prd);

            return summaryReport;
        }
    }
}
