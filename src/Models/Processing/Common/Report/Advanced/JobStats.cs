/*
 * Aggregated job results: minute totals, percentages, totals, and per-sender statistics in a
 * dictionary keyed by string. The constructor creates each part, so a fresh instance has empty,
 * non-null sections.
 */
using PogoLT.Models.Processing.Common.Report.Summary;
using System.Collections.Generic;

namespace PogoLT.Models.Processing.Common.Report.Advanced
{
    public class JobStats
    {
        public JobStats()
        {
            Minutes = new JobStatsMinutes();
            Percentages = new JobStatsPercentage();
            Totals = new JobStatsTotals();
            Sender = new Dictionary<string, SenderReportStats>();
        }

        public JobStatsMinutes Minutes { get; set; }
        public JobStatsPercentage Percentages { get; set; }
        public JobStatsTotals Totals { get; set; }
        public Dictionary<string, SenderReportStats> Sender { get; set; }
    }
}
