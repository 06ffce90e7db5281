using PogoLITE.Models.Parsing.RalroraReport;
using PogoLT.Models.Parsing.Common;
using System;

namespace PogoLITE.Models
{
    /// <summary>
    /// Represents the Ralrora report metadata, read from the JSON attachment or from the email body text.
    /// </summary>
    public class ReportMetaData
    {
        public ReportMetaData()
        {
            Tags = new ParsedReportMetadataTags();
            Facility = new Facility();
            Refrigerator = new Refrigerator();
            AppInfo = new AppInfo();
            Location = new Location();
        }

        public string Source { get; set; }
        public ParsedReportMetadataTags Tags { get; set; }
        public int PropertiesParsed { get; set; }

        /// <summary>
        /// Gets or sets the Ralrora report time in Unix milliseconds (JSON attachment).
        /// </summary>
        public long? Timestamp { get; set; }
        public DateTime? TimestampDateTime { get; set; }
        public DateTime? TimestampDateTimeBodyText { get; set; }

        public string Version { get; set; }
        public string ManualReportReason { get; set; }
        public string ManualReportDetails { get; set; }
        public string Notes { get; set; }
        public Facility Facility { get; set; }
        public Refrigerator Refrigerator { get; set; }
        public AppInfo AppInfo { get; set; }
        public Location Location { get; set; }

        public string getGpsCoordinates()
        {
            if (Location == null || Location.Latitude == null || Location.Longitude == null)
            {
                return "";
            }
            return Location.Latitude + ", " + Location.Longitude;
        }
    }

    /// <summary>
    /// Represents the GPS coordinates of a report, with the initial and the used (corrected) readings.
    /// </summary>
    public class Location
    {
        public Location()
        {
            Initial = new LocationStats();
            Used = new LocationStats();
        }

        public string Accuracy { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string GpsCorrectionUsed { get; set; }
        public LocationStats Initial { get; set; }
        public LocationStats Used { get; set; }
    }

    /// <summary>
    /// Represents one GPS reading: latitude, longitude and accuracy in metres.
    /// </summary>
    public class LocationStats
    {
        public string Accuracy { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
