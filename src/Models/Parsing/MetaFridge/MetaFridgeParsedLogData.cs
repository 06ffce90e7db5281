using System;
using System.Collections.Generic;

namespace PogoLITE.Models.Parsing.MetaFridge
{
    /// <summary>
    /// Contains the daily records of a CFD50 (MetaFridge) log, keyed by date.
    /// </summary>
    public class MetaFridgeParsedLogData
    {
        public MetaFridgeParsedLogData()
        {
            TemperatureRecords = new Dictionary<DateTime, MetaFridgeTemperatureRecord>();
        }

        public Dictionary<DateTime, MetaFridgeTemperatureRecord> TemperatureRecords { get; set; }
    }

    /// <summary>
    /// Represents one daily row of a CFD50 log; CsvHelper maps the CSV header names to these property names.
    /// </summary>
    public class MetaFridgeTemperatureRecord
    {
        public DateTime Date { get; set; }
        public string Status { get; set; }
        public string MinimumTemperatureC { get; set; }
        public string MaximumTemperatureC { get; set; }
        public string AvgTemperature { get; set; }
        public string TotalTimeBelowLimit { get; set; }
        public string TotalTimeAboveLimit { get; set; }
        public string TotalLowAlarmTime { get; set; }
        public string TotalHighAlarmTime { get; set; }
    }
}
