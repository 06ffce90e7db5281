using System;
using System.Collections.Generic;

namespace PogoLITE.Models.Parsing.FridgeTag2
{
    /// <summary>
    /// Contains the daily records of a Fridge-tag 2 log, keyed by date.
    /// </summary>
    public class FridgeTag2ParsedLogData
    {
        public FridgeTag2ParsedLogData()
        {
            TemperatureRecords = new Dictionary<DateTime, FridgeTag2TemperatureRecord>();
        }

        public Dictionary<DateTime, FridgeTag2TemperatureRecord> TemperatureRecords { get; set; }
    }

    /// <summary>
    /// Represents one daily record of a Fridge-tag 2 log: temperatures and the lower (L) and upper (U) alarm data.
    /// </summary>
    public class FridgeTag2TemperatureRecord
    {
        public DateTime Date { get; set; }
        public string LMinimumTemperature { get; set; }
        public string UMaximumTemperature { get; set; }
        public string AvrgT { get; set; }
        public string LOutOfRangeDuration { get; set; }
        public string LAlarmTriggerTime { get; set; }
        public string UOutOfRangeDuration { get; set; }
        public string UAlarmTriggerTime { get; set; }
    }

    /// <summary>
    /// Tracks where the Fridge-tag 2 parser is in the indented log: the key path, its category and the values of the current line.
    /// </summary>
    public class FilePointer
    {
        public FilePointer()
        {
            Path = new List<string>();
            KeyValues = new Dictionary<string, string>();
            Category = "Root";
        }

        public string Line { get; set; }
        public string LineType { get; set; }
        public string KeyName { get; set; }
        public Dictionary<string, string> KeyValues { get; set; }
        public List<string> Path { get; set; }
        public string PathString { get; set; }
        public string ParentPath { get; set; }
        public string Category { get; set; }
        public string MemberOfCategory { get; set; }
        public int CurrentIndentation { get; set; }
        public int LastIndentation { get; set; }
        public int ArrayElement { get; set; }
        public int ArrayElementInPath { get; set; }
        public bool NewElement { get; set; }
    }
}
