/*
 * Holds the job-wide tallies of report email uids and loggers that processing adds to as it goes.
 * The constructor creates all nine lists and dictionaries empty, so a caller can add to any of
 * them at once without a null check. Only replacing one through its setter can make it null.
 */
using System.Collections.Generic;

namespace PogoLITE.Models
{
    /// <summary>
    /// Represents the report email uids and loggers counted over the whole job.
    /// </summary>
    public class OverallReportStats
    {
        public OverallReportStats()
        {
            UidsToDownload = new List<string>();
            ManualReportUids = new List<string>();
            ReportFailuresByUid = new List<string>();
            TotalReportUids = new List<string>();
            TotalNonManualReportUids = new List<string>();
            UniqueLoggers = new List<string>();
            ReportUidsByAttachmentName = new Dictionary<string, List<string>>();
            LoggersWithAlarms = new Dictionary<string, int>();
            LoggersWithAlarmsBySN = new Dictionary<string, int>();
        }

        public List<string> UidsToDownload { get; set; }
        public List<string> ManualReportUids { get; set; }
        public List<string> ReportFailuresByUid { get; set; }
        public List<string> TotalReportUids { get; set; }
        public List<string> TotalNonManualReportUids { get; set; }
        public List<string> UniqueLoggers { get; set; }
        /// <summary>
        /// Each attachment name maps to a list of uids, so one name can belong to several report
        /// emails.
        /// </summary>
        public Dictionary<string, List<string>> ReportUidsByAttachmentName { get; set; }
        public Dictionary<string, int> LoggersWithAlarms { get; set; }
        public Dictionary<string, int> LoggersWithAlarmsBySN { get; set; }
    }
}
