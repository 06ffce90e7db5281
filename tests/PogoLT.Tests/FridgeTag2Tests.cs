/*
 * Parses the sample Fridge-tag 2 log and checks the header values, the alarm limits and the three
 * daily records, then runs the alarm calculation and checks how each day's 1440 minutes are split
 * into alarm, out-of-spec, in-spec and data-error time. A second test joins the lower alarm lines
 * into one comma-separated line to show the parser still reads them.
 */
using PogoLITE.Helpers;
using PogoLITE.Models.Parsing;
using PogoLITE.Parsers;
using System;
using Xunit;

namespace PogoLT.Tests
{
    public class FridgeTag2Tests
    {
        [Fact]
        public void ParsesTheLogAndComputesEachDaysMinutes()
        {
            ParsedReportData report = FridgeTag2LogParser.ParseFile(new ParsedReportData(), TestData.Read("ft2-16024353.txt"));

            Assert.Equal("16024353", report.Serial);
            Assert.Equal("FT2", report.LoggerType);
            Assert.Equal(new DateTime(2026, 11, 4, 11, 4, 0), report.ReportedTime);
            // Limits are kept as the text of the log: lower -0.5 C for 60 minutes, upper 8.0 C for
            // 600 minutes.
            Assert.Equal(new[] { "-0.5", "60", "8.0", "600" }, new[] { report.LowerAlarmLimitTemperature,
                report.LowerAlarmLimitMinutes, report.UpperAlarmLimitTemperature, report.UpperAlarmLimitMinutes });
            Assert.Equal(3, report.Parsed.FridgeTag2.TemperatureRecords.Count);

            FridgeTag2LogProcessor.RunAlarmCalculationsForThisReport(report);

            // 720 minutes above 8.0 C, alarm triggered at 08:00 (480 min), under the 600 min limit: 720 - 480 in alarm
            var alarmDay = report.Processed.DailyTemperatureStatsRecord[new DateTime(2026, 11, 4)];
            // The four buckets add up to the whole day: 240 + 480 + 720 + 0 = 1440.
            Assert.Equal(new double[] { 240, 480, 720, 0 }, new[] { alarmDay.AlarmTimeMinutes,
                alarmDay.OutOfSpecButNotAlarmingMinutes, alarmDay.InSpecTimeMinutes, alarmDay.DataErrorMinutes });
            Assert.Equal(9.3f, alarmDay.MaximumTemperature);

            var safeDay = report.Processed.DailyTemperatureStatsRecord[new DateTime(2026, 11, 3)];
            Assert.Equal(1440, safeDay.InSpecTimeMinutes);
            Assert.Equal(0, safeDay.AlarmTimeMinutes);

            // "--.-" readings make a data error day
            var errorDay = report.Processed.DailyTemperatureStatsRecord[new DateTime(2026, 11, 2)];
            Assert.True(errorDay.IsDataError);
            Assert.Equal(new double[] { 1440, 0 }, new[] { errorDay.DataErrorMinutes, errorDay.InSpecTimeMinutes });
        }

        [Fact]
        public void ReadsAnAlarmLineWhoseOtherKeysAreNotMapped()
        {
            // The replacement only takes effect when the sample file uses these exact three-space
            // indents and \n line endings; the combined line adds two keys the parser does not
            // map.
            string log = TestData.Read("ft2-16024353.txt").Replace("   T AL: -0.5\n   t AL: 60\n", "   T AL: -0.5, t AL: 60, Cdown 2: 0, In: 0\n");

            ParsedReportData report = FridgeTag2LogParser.ParseFile(new ParsedReportData(), log);

            Assert.Equal(new[] { "-0.5", "60" }, new[] { report.LowerAlarmLimitTemperature, report.LowerAlarmLimitMinutes });
            Assert.Equal(3, report.Parsed.FridgeTag2.TemperatureRecords.Count);
        }
    }
}
