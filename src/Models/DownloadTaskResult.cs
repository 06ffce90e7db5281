/*
 * Holds the outcome of one download task: a result name, and a list of downloaded emails that
 * starts empty, each paired with a string key.
 */
using System.Collections.Generic;
using PogoLT.Enums;
using PogoLITE.Models;

namespace PogoLT.Models
{
    public class DownloadTaskResult
    {
        public DownloadTaskResult()
        {
            DownloadedEmails = new List<System.Tuple<string, MailMessageWrapper>>();
        }

        public DownloadResult.Name Name { get; set; }
        public List<System.Tuple<string, MailMessageWrapper>> DownloadedEmails { get; set; }
    }
}
