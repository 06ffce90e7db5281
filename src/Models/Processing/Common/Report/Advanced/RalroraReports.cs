using PogoLT.Models.Parsing.Common;
using System.Collections.Generic;

namespace PogoLT.Models.Processing.Common.Report.Advanced
{
    /// <summary>
    /// Represents our most verbose set of parsed and processed object graphs.
    /// It's intended for debugging.
    /// </summary>
    public class RalroraReports
    {
        /// <summary>
        /// Represents a 1:1 mapping of processed log file emails to this data structure.
        /// </summary>
        public RalroraReports()
        {
            Parsed = new List<ParsedReport>();
            Processed = new List<NormalizedReport>();
        }

        /// <summary>
        /// Gets or sets the list of Ralrora log file emails that were parsed from BASE64 strings into object graphs.
        /// </summary>
        public List<ParsedReport> Parsed { get; set; }

        /// <summary>
        /// Gets or sets the list of Ralrora log file emails that were processed into simple data structures and values that can be mapped into report fields.
        /// </summary>
        public List<NormalizedReport> Processed { get; set; }
    }
}
