/*
 * Carries one logger's row of the 30 DTR table: its serial, alarm count, four time percentages as
 * doubles, and the facility, equipment, location and contact details as plain text, with nothing
 * computed here.
 */
namespace PogoLITE.Models.Processing.Common.Report.Normalized
{
    /// <summary>
    /// Represents one logger row of the 30 DTR reports table in the PDF report.
    /// </summary>
    public class FinalReportData30Dtr
    {
        public string Serial { get; set; }
        /// <summary>
        /// Numbers left unset read 0 and text left unset reads null.
        /// </summary>
        public int AlarmCount { get; set; }
        public double AlarmTimePercent { get; set; }
        public double ExcursionTimePercent { get; set; }
        public double SafeTimePercent { get; set; }
        public double DataErrorPercent { get; set; }
        public string Facility { get; set; }
        public string LgaSubcountry { get; set; }
        public string State { get; set; }
        public string CceMfg { get; set; }
        public string CceModel { get; set; }
        public string GpsLocation { get; set; }
        public string Contact { get; set; }
        public string PhoneEmail { get; set; }
        public string Notes { get; set; }
    }
}
