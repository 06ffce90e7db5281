using PogoLITE.Lib;
using PogoLITE.Models;
using PogoLT.Models.Email;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace PogoLITE.Processors
{
    public class OverallReportStatsProcessor
    {
        private static OverallReportStats overallReportStats;
        public OverallReportStatsProcessor()
        {
            overallReportStats = new OverallReportStats();
        }
        
        /// <summary>
        /// Takes a List of MinimalEmailMessages and adds those not marked as manual reports to the overall stats processors UID to Download Collection.
        /// </summary>
        /// <param name="emails">List of Minimal Email Messages from Search</param>
        public void AddUidsToDownload(IList<MinimalEmailMessage> emails)
        {
            if(emails != null)
            {
                foreach(var email in emails)
                {
                    if(!overallReportStats.ManualReportUids.Contains(email.Id))
                    {
                        overallReportStats.UidsToDownload.Add(email.Id);
                    }
                }
            }
            else
            {
                Serilog.Log.Error("Download uids collection cannot be null");
            }

        }

        /// <summary>
        /// Takes an attachment name (from a report CSV file) and an email id (uid) and adds them to the overall stats processors ReportUidsByAttachmentName dictionary.
        /// </summary>
        /// <param name="attachmentName">File name from the attached CSV report</param>
        /// <param name="uid">Id of the Minimal Email Message that has been downloaded</param>
        public void AddReportUidByAttachmentName(string attachmentName, string uid)
        {
            if(attachmentName == null || attachmentName == "")
            {
                Serilog.Log.Error("Attachment name cannot be null or empty");
            }
            else
            {
                if (overallReportStats.ReportUidsByAttachmentName.ContainsKey(attachmentName))
                {
                    overallReportStats.ReportUidsByAttachmentName[attachmentName].Add(uid);
                }
                else
                {
                    overallReportStats.ReportUidsByAttachmentName.Add(attachmentName, new List<string>());
                    overallReportStats.ReportUidsByAttachmentName[attachmentName].Add(uid);
                }
            }
        }

        public void AddManualReportUid(string uid)
        {
            if (!overallReportStats.ManualReportUids.Contains(uid))
            {
                overallReportStats.ManualReportUids.Add(uid);
            }
        }

        public void AddTotalReportFailuresByUid(string uid)
        {               
            if(!overallReportStats.ReportFailuresByUid.Contains(uid))
            {
                overallReportStats.ReportFailuresByUid.Add(uid);
            }
        }

        public OverallReportStats GetOverallReportStats()
        {
            return overallReportStats;
        }
    }
}
