/*
 * Parameters of a report job: the requested date range, plus the query and report email addresses.
 */
using System;

namespace PogoLT.Models.Processing.Common.Report.Advanced
{
    public class JobQuery
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public String QueryEmail { get; set; }
        public String ReportEmail { get; set; }
    }
}
