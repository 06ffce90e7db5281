/*
 * Drives ReportJobProcessor end to end on the sample emails and through hand-built emails that
 * show which reports count as valid. It then tests single parsers and processors on small inputs:
 * a CFD50 log with a byte order mark, Haier readings over midnight, moved-logger decisions by
 * distance and GPS accuracy, and the aggregation of daily alarm minutes into series and
 * percentages.
 */
using PogoLITE.Models;
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Processing.Common;
using PogoLITE.Parsers;
using PogoLITE.Processors;
using PogoLT.Enums;
using PogoLT.Models.Email;
using PogoLT.Processors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace PogoLT.Tests
{
    public class ReportJobTests
    {
        /// <summary>
        /// Each test gets a fresh job over a November 2026 search range, with TestData.Initialize
        /// called first.
        /// </summary>
        private static ReportJobProcessor NewJob()
        {
            TestData.Initialize();
            return new ReportJobProcessor("reports@pogo.example", new DateTime(2026, 11, 1), new DateTime(2026, 11, 30));
        }

        [Fact]
        public void WritesTheFourReportsFromTheSampleEmails()
        {
            ReportJobProcessor job = NewJob();
            // Every sample email's name doubles as its uid, registered for download as an IMAP
            // message before the emails are added.
            job.OverallReportStatsProcessor.AddUidsToDownload(TestData.ReportEmails.Select(n => new MinimalEmailMessage("Imap", n)).ToList());
            foreach (string name in TestData.ReportEmails)
            {
                var email = TestData.LoadEmail(name);
                job.AddReportEmail(name, email.Item1, email.Item2);
            }
            job.Run();

            // A new Guid-named temp folder keeps runs from reading one another's output.
            SampleReports.Check(job.WriteReports(Path.Combine(Path.GetTempPath(), "pogolt-" + Guid.NewGuid())));
        }

        [Fact]
        public void ManualReportsNeedNoLogButThirtyDayReportsNeedASerialAndALog()
        {
            ReportJobProcessor job = NewJob();
            // One mail object is shared by all four calls, so the JSON attachment added near the
            // end is seen only by the last call, "r".
            var mail = new MailMessageWrapper { SenderEmailAddress = "a@facility.example", Subject = "Ralrora Report", ReceiveDate = new DateTime(2026, 11, 2) };
            string body = "This data was collected at 02-11-2026 08:00 UTC from a report.\nDevice ID:\nFT2: 111\n";

            // The "Manual Report Details" section makes the report manual, which is valid with no
            // serial and no log.
            ParsedReportData manual = job.AddReportEmail("m", mail, body + "Manual Report Details:\nNo logger\n");
            Assert.True(manual.IsManualReport && manual.IsValidated);
            Assert.Null(manual.Serial);
            Assert.Equal("Manual", manual.LoggerType);

            // metadata names a serial, but there is no log: the logger type is missing
            ParsedReportData noLog = job.AddReportEmail("n", mail, body);
            Assert.False(noLog.IsManualReport || noLog.IsValidated);
            Assert.Equal("111", noLog.Serial);

            // no metadata at all
            Assert.False(job.AddReportEmail("x", mail, "Report attached.").IsValidated);

            // a metadata file without a refrigerator, and no log
            mail.Attachs.Add(new MessageAttachmentWrapper { FileName = "r.json", ContentText = "{\"timestamp\": 1793952000000, \"refrigerator\": null}" });
            // A null body skips body parsing, so only the JSON attachment supplies metadata here.
            Assert.False(job.AddReportEmail("r", mail, null).IsValidated);

            OverallReportStats stats = job.OverallReportStatsProcessor.GetOverallReportStats();
            Assert.Equal(new[] { "m" }, stats.ManualReportUids);
            // Failures are listed in the order the emails were added; the valid manual report is
            // not among them.
            Assert.Equal(new[] { "n", "x", "r" }, stats.ReportFailuresByUid);
        }

        [Fact]
        public void ReadsACfd50LogThatBeginsWithAByteOrderMark()
        {
            string csv = TestData.LoadEmail("r3-cfd50-gwagwa").Item1.Attachs.Single(a => a.FileName.EndsWith(".csv")).ContentText;

            // The mark is prepended to text from the sample attachment, so the same three records
            // must still be read with the mark in front of the header.
            ParsedReportData report = MetaFridgeLogParser.ParseFile(new ParsedReportData(), "\uFEFF" + csv);

            Assert.Equal(new[] { "CFD-50-0007", "MetaFridge" }, new[] { report.Serial, report.LoggerType });
            Assert.Equal(3, report.Parsed.MetaFridge.TemperatureRecords.Count);
        }

        [Fact]
        public void EachHaierDayAveragesAllItsOwnReadings()
        {
            TestData.Initialize();
            // The date part is read month first, so 11.06.2026 lands on 6 November, and the
            // readings either side of midnight fall into two days.
            ParsedReportData report = HaierLogParser.ParseFile(new ParsedReportData(), "HETL\nSerial Number: HR-1\nLower Alarm Limit Minutes: 60\n" +
                "Upper Alarm Limit Minutes: 30\n11.06.2026,23:42:00,4.0\n11.06.2026,23:48:00,4.0\n11.06.2026,23:54:00,7.0\n" +
                "11.07.2026,00:00:00,6.0\n11.07.2026,00:06:00,2.0\n");

            HaierLogProcessor.RunAlarmCalculationsForThisReport(report);

            var days = report.Processed.DailyTemperatureStatsRecord;
            // 6 November averages (4 + 4 + 7) / 3 = 5 with minimum 4 and maximum 7; 7 November
            // averages (6 + 2) / 2 = 4.
            Assert.Equal(new float?[] { 5, 4, 7 }, new[] { days[new DateTime(2026, 11, 6)].AverageTemperature,
                days[new DateTime(2026, 11, 6)].MinimumTemperature, days[new DateTime(2026, 11, 6)].MaximumTemperature });
            Assert.Equal(new float?[] { 4, 2, 6 }, new[] { days[new DateTime(2026, 11, 7)].AverageTemperature,
                days[new DateTime(2026, 11, 7)].MinimumTemperature, days[new DateTime(2026, 11, 7)].MaximumTemperature });
        }

        [Theory]
        [InlineData("8.8800", "10", MovedResultEnum.Name.NOT_MOVED_DISTANCE, "S__0")]   // 111 m, under 150 m
        [InlineData("8.8810", "250", MovedResultEnum.Name.NOT_MOVED_ACCURACY, "S__0")]  // 222 m, within accuracy 10 + 250 m
        [InlineData("8.8810", "10", MovedResultEnum.Name.MOVED, "S__1")]                // 222 m, accuracy 10 + 10 m
        [InlineData(null, "10", MovedResultEnum.Name.NOT_MOVED_MISSING_LOCATION, "S__1")]
        public void TellsAMovedLoggerByDistanceAndAccuracy(string latitude, string accuracy, MovedResultEnum.Name result, string logicalSerial)
        {
            // Only latitude differs between the two reports; each 0.001 degree of latitude is
            // about 111 m, which gives the distances noted above.
            ParsedReportData newest = Report(new DateTime(2026, 11, 10), "8.8790", "10");
            ParsedReportData older = Report(new DateTime(2026, 11, 4), latitude, accuracy);

            MovedLoggerProcessor.DetermineMoveStatusForAllLoggerReport(new List<ParsedReportData> { older, newest });

            Assert.Equal(MovedResultEnum.Name.NEW_ENTRY, newest.MovedResult);
            Assert.Equal("S__0", newest.LogicalSerialNumber);
            Assert.Equal(result, older.MovedResult);
            Assert.Equal(logicalSerial, older.LogicalSerialNumber);
            // Only a MOVED result sets IsMoved; a missing location still gives the older report
            // its own logical serial S__1.
            Assert.Equal(result == MovedResultEnum.Name.MOVED, older.IsMoved);
        }

        private static ParsedReportData Report(DateTime reportTime, string latitude, string accuracy)
        {
            // ReportMetaData's constructor creates the Location, so its fields can be set
            // directly.
            ParsedReportData report = new ParsedReportData { Serial = "S", IsValidated = true, RalroraReportDateTime = reportTime };
            report.ReportMetaData = new ReportMetaData();
            report.ReportMetaData.Location.Latitude = latitude;
            report.ReportMetaData.Location.Longitude = "7.2270";
            report.ReportMetaData.Location.Accuracy = accuracy;
            return report;
        }

        [Fact]
        public void CountsContinuousAlarmDays()
        {
            ParsedReportData report = new ParsedReportData();
            double[] alarmMinutes = { 1440, 1440, 720, 0, 360, 720 };
            for (int day = 0; day < alarmMinutes.Length; day++)
            {
                // Each day's alarm share is AlarmTimeMinutes over DaysInMinutes: 1, 1, 0.5, 0,
                // 0.25, 0.5.
                report.Processed.DailyTemperatureStatsRecord.Add(new DateTime(2026, 11, 1).AddDays(day),
                    new DailyTemperatureStatsRecord { AlarmTimeMinutes = alarmMinutes[day], DaysInMinutes = 1440 });
            }

            CommonLogProcessor.AggregateAlarmCalculationResultsForThisReport(report);

            // two full alarm days run on into a half day; a quarter day after a break, then a half day, end two more series
            Assert.Equal(new[] { 2.5, 0.25, 0.5 }, report.Processed.AlarmStats.Days.ContinuousAlarmDaysList);
            Assert.Equal(2.5, report.Processed.AlarmStats.Days.LongestContinuousAlarm);
            // WithAlarms counts the five days with any alarm minutes, and the longest series is
            // the first, 2.5 days.
            Assert.Equal(5, report.Processed.AlarmStats.Days.WithAlarms);
        }

        [Fact]
        public void AReportWithoutMinutesHasNoPercentages()
        {
            ParsedReportData report = new ParsedReportData();

            // With no days there are no minutes to divide by, and every percentage must come out
            // as 0 rather than NaN.
            CommonLogProcessor.AggregateAlarmCalculationResultsForThisReport(report);

            Assert.Equal(new double[] { 0, 0, 0, 0 }, new[] { report.Processed.AlarmStats.Percentages.Alarm, report.Processed.AlarmStats.Percentages.InSpec,
                report.Processed.AlarmStats.Percentages.OutOfSpecButNotAlarming, report.Processed.AlarmStats.Percentages.DataError });
        }
    }
}
