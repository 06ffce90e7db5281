/*
 * Holds processed results as per-day temperature records keyed by date, plus the alarm statistics
 * from which the PDF table reads its percentages. Both are created in the constructor, so they
 * start empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace PogoLITE.Models.Processing.Common
{
    public class Processed
    {
        public Processed()
        {
            this.DailyTemperatureStatsRecord = new Dictionary<DateTime, DailyTemperatureStatsRecord>();
            AlarmStats = new DeviceAlarmStats();
        }
        public Dictionary<DateTime, DailyTemperatureStatsRecord> DailyTemperatureStatsRecord { get; set; }
        public DeviceAlarmStats AlarmStats { get; set; }

    }

    public class DailyTemperatureStatsRecord
    {
        public double InSpecTimeMinutes { get; set; }
        public double AlarmTimeMinutes { get; set; }
        public double OutOfSpecButNotAlarmingMinutes { get; set; }
        public double DataErrorMinutes { get; set; }
        public double DaysInMinutes { get; set; }
        public bool IsDataError { get; set; }
        public double DurationOutOfRangesMinutes { get; set; }

        /// <summary>
        /// The temperatures are nullable, so a day's record can exist without any of these figures.
        /// </summary>
        public float? MaximumTemperature { get; set; }
        public float? MinimumTemperature { get; set; }
        public float? AverageTemperature { get; set; }

    }

    
}
