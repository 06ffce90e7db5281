using PogoLITE.Parsers;
using PogoLT.Parsers;
using System;
using System.IO;

namespace PogoLT.Tests
{
    /// <summary>
    /// The parsers' maps, initialised once per test run as the start does, and the files under tests/data.
    /// </summary>
    static class TestData
    {
        static TestData()
        {
            CommonLogParser.Initialize();
            FridgeTag2LogParser.Initialize();
            MetaFridgeLogParser.Initialize();
            EmailBodyTextParser.Initialize();
        }

        public static string Path(string name) => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        public static string Read(string name) => File.ReadAllText(Path(name));
    }
}
