using PogoLITE.Helpers;
using PogoLITE.Parsers;
using PogoLT.Models.App;
using PogoLT.Parsers;
using System;

namespace PogoLT.UI
{
    /// <summary>
    /// The start of Pogo LT: a console program.
    /// </summary>
    public class Program
    {
        public const string Usage = "Usage:\n"
            + "  PogoLT.exe imap <server> <user> <password> <subject> <start yyyy-MM-dd> <end yyyy-MM-dd> [report folder]\n"
            + "  PogoLT.exe gmailapi <subject> <start yyyy-MM-dd> <end yyyy-MM-dd> [report folder]\n"
            + "  PogoLT.exe gmailapi-signout";

        public static int Main(string[] args)
        {
            new Logger();
            CommonLogParser.Initialize();
            FridgeTag2LogParser.Initialize();
            MetaFridgeLogParser.Initialize();
            HaierLogParser.Initialize();
            EmailBodyTextParser.Initialize();

            ProductInfo productInfo = Helper.GetProductInfo(null, null);
            Console.WriteLine(productInfo.DisplayVersion);
            Console.WriteLine(Usage);
            return 1;
        }
    }
}
