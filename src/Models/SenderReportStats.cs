/*
 * Per-sender report statistics, held as lists of strings or dates. They cover reports sent of each
 * kind, dates of reports sent, days with temperature data, and phone models, app versions and OS
 * versions, plus a count of unique days.
 */
using System;
using System.Collections.Generic;

namespace PogoLT.Models
{
    public class SenderReportStats
    {
        /// <summary>
        /// Every list starts empty rather than null, so callers can append at once.
        /// </summary>
        public SenderReportStats()
        {
            Total30DtrReportsSent = new List<String>();
            TotalManualReportsSent = new List<String>();
            TotalUniqDaysTemperatureData = new List<DateTime>();
            DateRangeOfReportsSent = new List<DateTime>();

            PhoneModel = new List<string>();
            AppVersion = new List<string>();
            OSVersion = new List<string>();
        }

        public List<DateTime> DateRangeOfReportsSent { get; set; }
        public List<String> Total30DtrReportsSent { get; set; }
        public List<String> TotalManualReportsSent { get; set; }
        public List<String> PhoneModel { get; set; }
        public List<String> AppVersion { get; set; }
        public List<String> OSVersion { get; set; }
        public List<DateTime> TotalUniqDaysTemperatureData { get; set; }
        public int TotalUniqDaysTemperatureRecords { get; set; }
    }
}
