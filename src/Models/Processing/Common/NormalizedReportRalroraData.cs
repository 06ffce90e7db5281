/*
 * Ralrora timing data for a normalized report: an optional report time, plus a report type and a
 * metadata source that Json.NET writes as enum names rather than numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PogoLT.Enums;
using System;

namespace PogoLT.Models.Processing.Common
{
    public class NormalizedReportRalroraData
    {
        public DateTime? ReportTime { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public RalroraReportTypeEnum.Name ReportType { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public RalroraReportMetadataSourceEnum.Name ReportMetadataSource { get; set; }
    }
}
