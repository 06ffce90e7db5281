/*
 * A container for one normalized logger report. It holds daily temperature statistics keyed by
 * date, alarm statistics, tags and report metadata. The constructor creates every member, so a new
 * instance has no null sections and callers can fill them directly.
 */
using PogoLT.Models.Processing.Common.Report.Normalized;
using PogoLITE.Models;
using PogoLITE.Models.Processing.Common;
using System;
using System.Collections.Generic;

namespace PogoLT.Models.Processing.Common
{
    public class NormalizedReport
    {
        public NormalizedReport()
        {
            Tags = new NormalizedReportTags();
            DailyTemperatureRecords = new Dictionary<DateTime, DailyTemperatureStatsRecord>();
            TemperatureAlarmResults = new DeviceAlarmStats();
            Metadata = new ReportMetaData();
        }

        public Dictionary<DateTime, DailyTemperatureStatsRecord> DailyTemperatureRecords { get; set; }
        public DeviceAlarmStats TemperatureAlarmResults { get; set; }
        public NormalizedReportTags Tags { get; set; }
        public ReportMetaData Metadata { get; set; }
    }
}
