using PogoLITE.Models.Parsing.FridgeTag2;
using PogoLITE.Models.Parsing.MetaFridge;
using PogoLT.Models.Parsing.Haier;

namespace PogoLT.Models.Parsing.Common
{
    /// <summary>
    /// Represents the parsing objects that are generated from a log data file by object graph parsing.
    /// These objects are unique per logger and remain pure as possible, reflecting only what
    /// is parsed from the source log file of the model type defined by the property name.
    /// This data set assumes only one report per logger in a given email message.
    /// </summary>
    public class ParsedReportLoggers
    {
        public ParsedReportLoggers()
        {
            FridgeTag2 = new FridgeTag2ParsedLogData();
            MetaFridge = new MetaFridgeParsedLogData();
            Haier = new HaierParsedLogData();
        }

        /// <summary>
        /// Gets or sets an instance of the Haier parsing object graph.
        /// </summary>
        public HaierParsedLogData Haier { get; set; }

        /// <summary>
        /// Gets or sets an instance of the MetaFridge parsing object graph.
        /// </summary>
        public MetaFridgeParsedLogData MetaFridge { get; set; }

        /// <summary>
        /// Gets or sets an instance of the FridgeTag2 parsing object graph.
        /// </summary>
        public FridgeTag2ParsedLogData FridgeTag2 { get; set; }
    }
}
