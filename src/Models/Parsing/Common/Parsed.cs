using PogoLITE.Models.Parsing.FridgeTag2;
using PogoLITE.Models.Parsing.MetaFridge;
using PogoLT.Models.Parsing.Haier;

namespace PogoLT.Models.Parsing.Common
{
    /// <summary>
    /// Represents all the Parsed* objects that are generated from a log data file by object graph parsing.
    /// </summary>
    public class Parsed
    {
        public Parsed()
        {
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
