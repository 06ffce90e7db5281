/*
 * Report dates preformatted as strings for display: the creation date, and the start and end of
 * both the requested and the received range.
 */
namespace PogoLT.Models
{
    public class ReportDisplayFriendly
    {
        public string ReportCreationDate { get; set; }
        public string StartDateRangeRequested { get; set; }
        public string EndDateRangeRequested { get; set; }
        public string StartDateRangeReceived { get; set; }
        public string EndDateRangeReceived { get; set; }
    }
}
