namespace PogoLITE.Models.Parsing.RalroraReport
{
    /// <summary>
    /// Represents the health facility of a Ralrora report.
    /// </summary>
    public class Facility
    {
        public string Name { get; set; }
        public string District { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string ManagerName { get; set; }
        public string ManagerPhone { get; set; }
    }

    /// <summary>
    /// Represents the refrigerator (and its logger) of a Ralrora report.
    /// </summary>
    public class Refrigerator
    {
        public string DeviceId { get; set; }
        public string Manufacturer { get; set; }
        public string DeviceManufacturer { get; set; }
        public string Model { get; set; }
        public string Working { get; set; }
        public string Temperature { get; set; }
    }

    /// <summary>
    /// Represents the phone and Ralrora app that sent the report.
    /// </summary>
    public class AppInfo
    {
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string PhoneModel { get; set; }
        public string Version { get; set; }
        public string IsAutomaticTime { get; set; }
        public string IsTrueTime { get; set; }
    }
}
