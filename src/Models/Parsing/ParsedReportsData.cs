/*
 * Collects all reports of one job: ReportData and ManualReportData map a string key to each
 * report, beside per-sender stats, overall stats and the mailbox search. The constructor creates
 * five members. The two DateTime-keyed maps and AttachmentNamesByUid start null, so code must
 * create them before adding to them.
 */
using PogoLT.Models;
using System;
using System.Collections.Generic;

namespace PogoLITE.Models.Parsing
{
    /// <summary>
    /// Represents all the report emails of one job, merged per logger, with the job's search criteria and overall stats.
    /// </summary>
    public class ParsedReportsData
    {
        public ParsedReportsData()
        {
            ReportData = new Dictionary<string, ParsedReportData>();
            ManualReportData = new Dictionary<string, ParsedReportData>();
            SenderReportsStats = new Dictionary<string, SenderReportStats>();
            OverallReportStats = new OverallReportStats();
            SearchCriteria = new SearchCriteria();
        }

        public string AppName { get; set; }
        public DateTime ReportGenerationDateTime { get; set; }
        public SearchCriteria SearchCriteria { get; set; }
        public Dictionary<string, ParsedReportData> ReportData { get; set; }
        public Dictionary<string, ParsedReportData> ManualReportData { get; set; }
        public Dictionary<string, SenderReportStats> SenderReportsStats { get; set; }
        public OverallReportStats OverallReportStats { get; set; }
        /// <summary>
        /// Keyed by DateTime, these maps can hold only one uid for each distinct time.
        /// </summary>
        public Dictionary<DateTime, string> ReportUidsByReceivedDateTime { get; set; }
        public Dictionary<DateTime, string> ReportUidsByReportDateTime { get; set; }
        public Dictionary<string, List<string>> AttachmentNamesByUid { get; set; }
    }

    /// <summary>
    /// Represents the mailbox search of a job.
    /// </summary>
    public class SearchCriteria
    {
        public string EmailAddress { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
