/*
 * Objects describing a report email body: facility, refrigerator and app details, all kept as
 * strings, including temperature and working state. ReportBodyText creates its three nested parts
 * in the constructor, so they can be filled without null checks.
 */
using System;

namespace PogoLT.Models
{
    public class ReportBodyText
    {
        public ReportBodyText()
        {
            facility = new Facility();
            refrigerator = new Refrigerator();
            appInfo = new AppInfo();
        }

        /// <summary>
        /// Property names here are lower camel case, unlike the other models, so serialised and
        /// reflected names keep that case.
        /// </summary>
        public AppInfo appInfo { get; set; }
        public Facility facility { get; set; }
        public Refrigerator refrigerator { get; set; }
    }

    public class Facility
    {
        public String country { get; set; }
        public String district { get; set; }
        public String managerName { get; set; }
        public String managerPhone { get; set; }
        public String name { get; set; }
        public String state { get; set; }
    }

    public class Refrigerator
    {
        public String deviceId { get; set; }
        public String manufacturer { get; set; }
        public String model { get; set; }
        public String temperature { get; set; }
        public String working { get; set; }
    }

    public class AppInfo
    {
        public String os { get; set; }
        public String osVersion { get; set; }
        public String phoneModel { get; set; }
        public String version { get; set; }
    }
}
