using PogoLITE.Models;
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Processing.Common;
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
        private static ReportJobProcessor NewJob()
        {
            TestData.Initialize();
            return new ReportJobProcessor("reports@pogo.example", new DateTime(2026, 11, 1), new DateTime(2026, 11, 30));
        }

        [Fact]
        public void WritesTheFourReportsFromTheSampleEmails()
        {
            ReportJobProcessor job = NewJob();
            job.OverallReportStatsProcessor.AddUidsToDownload(TestData.ReportEmails.Select(n => new MinimalEmailMessage("Imap", n)).ToList());
            foreach (string name in TestData.ReportEmails)
            {
                var email = TestData.LoadEmail(name);
                job.AddReportEmail(name, email.Item1, email.Item2);
            }
            job.Run();

            SampleReports.Check(job.WriteReports(Path.Combine(Path.GetTempPath(), "pogolt-" + Guid.NewGuid())));
        }

        [Fact]
        public void ManualReportsNeedNoLogButThirtyDayReportsNeedASerialAndALog()
        {
            ReportJobProcessor job = NewJob();
            var mail = new MailMessageWrapper { SenderEmailAddress = "a@facility.example", Subject = "Ralrora Report", ReceiveDate = new DateTime(2026, 11, 2) };
            string body = "This data was collected at 02-11-2026 08:00 UTC from a report.\nDevice ID:\nFT2: 111\n";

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

            OverallReportStats stats = job.OverallReportStatsProcessor.GetOverallReportStats();
            Assert.Equal(new[] { "m" }, stats.ManualReportUids);
            Assert.Equal(new[] { "n", "x" }, stats.ReportFailuresByUid);
        }

        [Theory]
        [InlineData("8.8800", "10", MovedResultEnum.Name.NOT_MOVED_DISTANCE, "S__0")]   // 111 m, under 150 m
        [InlineData("8.8810", "250", MovedResultEnum.Name.NOT_MOVED_ACCURACY, "S__0")]  // 222 m, within accuracy 10 + 250 m
        [InlineData("8.8810", "10", MovedResultEnum.Name.MOVED, "S__1")]                // 222 m, accuracy 10 + 10 m
        [InlineData(null, "10", MovedResultEnum.Name.NOT_MOVED_MISSING_LOCATION, "S__1")]
        public void TellsAMovedLoggerByDistanceAndAccuracy(string latitude, string accuracy, MovedResultEnum.Name result, string logicalSerial)
        {
            ParsedReportData newest = Report(new DateTime(2026, 11, 10), "8.8790", "10");
            ParsedReportData older = Report(new DateTime(2026, 11, 4), latitude, accuracy);

            MovedLoggerProcessor.DetermineMoveStatusForAllLoggerReport(new List<ParsedReportData> { older, newest });

            Assert.Equal(MovedResultEnum.Name.NEW_ENTRY, newest.MovedResult);
            Assert.Equal("S__0", newest.LogicalSerialNumber);
            Assert.Equal(result, older.MovedResult);
            Assert.Equal(logicalSerial, older.LogicalSerialNumber);
            Assert.Equal(result == MovedResultEnum.Name.MOVED, older.IsMoved);
        }

        private static ParsedReportData Report(DateTime reportTime, string latitude, string accuracy)
        {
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
                report.Processed.DailyTemperatureStatsRecord.Add(new DateTime(2026, 11, 1).AddDays(day),
                    new DailyTemperatureStatsRecord { AlarmTimeMinutes = alarmMinutes[day], DaysInMinutes = 1440 });
            }

            CommonLogProcessor.AggregateAlarmCalculationResultsForThisReport(report);

            // two full alarm days run on into a half day; a quarter day after a break, then a half day, end two more series
            Assert.Equal(new[] { 2.5, 0.25, 0.5 }, report.Processed.AlarmStats.Days.ContinuousAlarmDaysList);
            Assert.Equal(2.5, report.Processed.AlarmStats.Days.LongestContinuousAlarm);
            Assert.Equal(5, report.Processed.AlarmStats.Days.WithAlarms);
        }
    }
}
