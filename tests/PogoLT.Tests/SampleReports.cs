/*
 * Checks the four reports that one run of the sample job wrote against fixed expected figures,
 * read positionally from paths in the order .json, .zip, .xlsx, .pdf. The Summary JSON supplies
 * totals, minute sums, the rounded in-spec share and the senders. The zip's single entry gives
 * per-logger minutes and the tags of every parsed email. The workbook's sheet names and cells and
 * the PDF's page count are checked last.
 */
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using PdfSharpCore.Pdf.IO;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace PogoLT.Tests
{
    /// <summary>
    /// What the four reports of the sample job hold, by the rules: the same whichever mailbox the emails came from.
    /// </summary>
    static class SampleReports
    {
        public static void Check(List<string> paths)
        {
            // Later steps index paths by position, so this order check guards them; a missing or
            // extra report also fails here.
            Assert.Equal(new[] { ".json", ".zip", ".xlsx", ".pdf" }, paths.Select(Path.GetExtension));
            Assert.All(paths, p => Assert.Contains("_reports_20261104-20261110", p));

            // 7 emails found; r7's log does not parse; r6 is manual; 16024353 moved once: 5 reports over 4 loggers
            JObject results = (JObject)JObject.Parse(File.ReadAllText(paths[0]))["JobResults"];
            // Totals are compared by property order, so reordering the JSON keys fails even with
            // the same values.
            Assert.Equal(new[] { 7, 5, 4, 1, 3, 6, 1, 1 }, ((JObject)results["Totals"]).Properties().Select(t => (int)t.Value));
            JToken minutes = results["Minutes"];
            // Each figure is the sum over the five loggers below, e.g. Days
            // 2880+4320+4320+120+2880 = 14520 and Alarm 60+240+120+36+0 = 456.
            Assert.Equal(new[] { 14520.0, 456, 10350, 834, 2880 }, new[] { "Days", "Alarm", "InSpec", "OutOfSpecButNotAlarming", "DataError" }
                .Select(k => (double)minutes[k]));
            // 10350 in-spec minutes over 14520 days' minutes is 0.7128, rounded to 0.713.
            Assert.Equal(0.713, (double)results["Percentages"]["Rounded"]["InSpec"]);
            Assert.Equal(new[] { "bwari.hc@facility.example", "gwagwa.clinic@facility.example", "kuje.phc@facility.example" },
                ((JObject)results["Sender"]).Properties().Select(p => p.Name));

            JObject advanced;
            // The archive must hold exactly one entry, or Single throws.
            using (ZipArchive zip = ZipFile.OpenRead(paths[1]))
            using (StreamReader reader = new StreamReader(zip.Entries.Single().Open()))
            {
                advanced = JObject.Parse(reader.ReadToEnd());
            }
            // Entries with a null LogicalSerialNumber are dropped, and ToDictionary throws on a
            // repeated serial; the __0 and __1 suffixes keep the moved logger's two periods apart.
            var perLogger = advanced["RalroraReports"]["Processed"].Where(r => r["Tags"]["LogicalSerialNumber"].Type != JTokenType.Null)
                .ToDictionary(r => (string)r["Tags"]["LogicalSerialNumber"], r => r["TemperatureAlarmResults"]["Minutes"]);
            var expected = new Dictionary<string, double[]>
            {
                // alarm, in spec, out of spec but not alarming, data error, minutes
                { "16024353__0", new double[] { 60, 2790, 30, 0, 2880 } },
                { "16024353__1", new double[] { 240, 2160, 480, 1440, 4320 } },
                { "CFD-50-0007__0", new double[] { 120, 2580, 180, 1440, 4320 } },
                { "HR-0042__0", new double[] { 36, 60, 24, 0, 120 } },
                { "16029999__0", new double[] { 0, 2760, 120, 0, 2880 } },
            };
            // Both key sets are sorted, so dictionary order doesn't matter.
            Assert.Equal(expected.Keys.OrderBy(k => k), perLogger.Keys.OrderBy(k => k));
            foreach (var logger in expected)
            {
                JToken m = perLogger[logger.Key];
                // Days comes last here, unlike the Summary's key list above.
                Assert.Equal(logger.Value, new[] { "Alarm", "InSpec", "OutOfSpecButNotAlarming", "DataError", "Days" }.Select(k => (double)m[k]));
            }
            var parsed = advanced["RalroraReports"]["Parsed"];
            // Parsed keeps all seven emails, including the unparseable and manual ones that
            // Processed leaves out.
            Assert.Equal(7, parsed.Count());
            Assert.Equal("MOVED", (string)parsed.Single(r => (string)r["Tags"]["LogicalSerialNumber"] == "16024353__1")["Tags"]["MovedResult"]);
            Assert.False((bool)parsed.Single(r => ((string)r["Tags"]["MessageFull"]["EmailSubject"]).Contains("Karu"))["Tags"]["IsValidated"]);

            using (ExcelPackage package = new ExcelPackage(new FileInfo(paths[2])))
            {
                var sheets = package.Workbook.Worksheets;
                Assert.Equal(new[] { "Summary", "Manual Reports", "Report Senders" }, sheets.Select(s => s.Name));
                // Cells are compared as strings, so a numeric cell value would fail.
                Assert.Equal("6", sheets["Summary"].Cells["B8"].Value);
                // The same share as 0.713 above, written as a percentage.
                Assert.Equal("71.3", sheets["Summary"].Cells["B14"].Value);
                Assert.Equal("Logger lost", sheets["Manual Reports"].Cells["L2"].Value);
                Assert.Equal(4, sheets["Report Senders"].Dimension.End.Row);
            }

            Assert.Equal(3, PdfReader.Open(paths[3], PdfDocumentOpenMode.Import).PageCount);
        }
    }
}
