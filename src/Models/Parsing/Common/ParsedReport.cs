using PogoLITE.Models;
using PogoLITE.Models.Parsing.FridgeTag2;
using PogoLITE.Models.Parsing.MetaFridge;
using PogoLT.Enums;
using PogoLT.Models.Parsing.Haier;
using PogoLT.Models.Processing.Common;

namespace PogoLT.Models.Parsing.Common
{
    /// <summary>
    /// A data container for an object graph representing the IMPL logger model log data parsed into C# objects.
    /// </summary>
    public class ParsedReport
    {
        public ParsedReport()
        {
            Loggers = new ParsedReportLoggers();
            Metadata = new ReportMetaData();
            Tags = new ParsedReportTags();
        }

        /// <summary>
        /// Gets the collection in the parsed report that contains the logger-centric parsing data.
        /// </summary>
        public ParsedReportLoggers Loggers { get; set; }

        /// <summary>
        /// Gets or sets the report-centric Metadata collection found in the log file.
        /// </summary>
        public ReportMetaData Metadata { get; set; }

        /// <summary>
        /// Gets the collection in the parsed report that contains the TAG summary fields for the report.
        /// </summary>
        public ParsedReportTags Tags { get; set; }
    }
}
