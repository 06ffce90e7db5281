using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PogoLT.Enums;

namespace PogoLT.Models.Parsing.Common
{
    /// <summary>
    /// Represents the MetaData TAGs that are generated from parsing a RALRORA
    /// Log Data file.
    /// </summary>
    public class ParsedReportMetadataTags
    { 
        /// <summary>
        /// <inheritdoc cref="RalroraReportType"/>
        /// </summary>
        public ParsedReportMetadataTags()
        {
            RalroraReportType = RalroraReportTypeEnum.Name.UNKNOWN;
            RalroraReportMetadataSource = RalroraReportMetadataSourceEnum.Name.UNKNOWN;
        }

        /// <summary>
        /// Gets or sets the source of the report metadata.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public RalroraReportMetadataSourceEnum.Name RalroraReportMetadataSource { get; set; }

        /// <summary>
        /// Gets or sets the type of report - Current, etc.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public RalroraReportTypeEnum.Name RalroraReportType { get; set; }
    }
}
