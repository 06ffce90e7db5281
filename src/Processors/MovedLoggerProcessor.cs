/*
 * Decides, for a batch of parsed reports, whether each logger has moved. Each validated automatic
 * report gets a logical serial number of the form serial__n, with a new n each time a report
 * matches none of its serial's known locations. Reports are processed newest first, using a
 * per-run index that maps each serial to its logical serials and their locations. A report near a
 * known location, by distance or by combined accuracy, reuses that logical serial. Invalid and
 * manual reports get a null logical serial and are not indexed.
 */
using PogoLT.Enums;
using PogoLITE.Models;
using PogoLITE.Models.Parsing;
using Serilog;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;

namespace PogoLT.Processors
{
    public class MovedLoggerProcessor
    {
        /// <summary>
        /// Returns a new list sorted by RalroraReportDateTime, newest first. The caller's list
        /// keeps its order, but both lists hold the same report objects, which are modified in
        /// place. Because of the sort, the newest validated automatic report of a serial becomes
        /// serial__0, and older reports are compared with locations first seen in newer ones.
        /// </summary>
        public static List<ParsedReportData> DetermineMoveStatusForAllLoggerReport(List<ParsedReportData> listPR)
        {
            //Build index of processed loggers with their known locations
            Dictionary<string, Dictionary<string, LocationStats>> processedLoggersLocations = new Dictionary<string, Dictionary<string, LocationStats>>();

            //Sort the list by string converted Ralrora Report time
            listPR = listPR.OrderByDescending(x => x.RalroraReportDateTime).ToList();

            foreach (ParsedReportData currentParsedReport in listPR)
            {
                if (currentParsedReport.IsValidated && !currentParsedReport.IsManualReport)
                {
                    // Example: the first validated automatic report of serial X becomes X__0 with
                    // NEW_ENTRY, or with NOT_MOVED_MISSING_LOCATION when it has no usable
                    // location. Later reports of X go through
                    // DetermineMoveStatusForThisLoggerReport.
                    if (processedLoggersLocations.ContainsKey(currentParsedReport.Serial))
                    {
                        DetermineMoveStatusForThisLoggerReport(processedLoggersLocations, currentParsedReport);
                    }
                    else
                    {
                        LocationStats currentLocation = GetGpsLocationInfo(currentParsedReport);
                        string newLogicalSerialNumber = currentParsedReport.Serial + "__0";
                        Dictionary<string, LocationStats> knownLocationsAtTheTime = new Dictionary<string, LocationStats>();

                        if (currentLocation != null)
                        {
                            //First time logger of this serial is reported, can't be compared to other location, return FALSE
                            TagReportWithMovedResults(currentParsedReport, newLogicalSerialNumber, false, MovedResultEnum.Name.NEW_ENTRY);
                        }
                        else
                        {
                            TagReportWithMovedResults(currentParsedReport, newLogicalSerialNumber, false, MovedResultEnum.Name.NOT_MOVED_MISSING_LOCATION);
                        }

                        // The location is stored even when null. A null entry never matches later
                        // reports, so it only reserves index __0.
                        knownLocationsAtTheTime.Add(newLogicalSerialNumber, currentLocation);
                        processedLoggersLocations.Add(currentParsedReport.Serial, knownLocationsAtTheTime);
                    }

                    //Report Validation sanity check
                    if (currentParsedReport.LogicalSerialNumber == null)
                    {
                        currentParsedReport.IsValidated = false;
                        Log.Error(" - Validation failed: Report is missing an logical serial number for serial number " + currentParsedReport.Serial);
                    }
                }
                else
                {
                    // Invalid is checked first, so a report that is both invalid and manual gets
                    // NOT_MOVED_INVALID.
                    if (!currentParsedReport.IsValidated)
                    {
                        TagReportWithMovedResults(currentParsedReport, null, false, MovedResultEnum.Name.NOT_MOVED_INVALID);
                    }
                    else if (currentParsedReport.IsManualReport)
                    {
                        TagReportWithMovedResults(currentParsedReport, null, false, MovedResultEnum.Name.NOT_MOVED_MANUAL);
                    }
                }
            }

            return listPR;
        }

        /// <summary>
        /// Chooses which coordinates represent the report. When GpsCorrectionUsed parses as true
        /// and the Used location has an accuracy, Used is taken. In every other case, including
        /// flag text that bool.TryParse rejects such as 'yes', the top-level Location is used. The
        /// result is null unless accuracy, latitude and longitude are all present.
        /// </summary>
        private static LocationStats GetGpsLocationInfo(ParsedReportData pr)
        {
            bool? gpsCorrectionUsed = GetGpsCorrectionUsed(pr);

            if (gpsCorrectionUsed.HasValue)
            {
                if (gpsCorrectionUsed.Value == true)
                {
                    if (pr.ReportMetaData.Location.Used.Accuracy != null)
                    {
                        return ValidateGpsLocationCoordinates(pr.ReportMetaData.Location.Used);
                    }
                    else
                    {
                        //Older reports have gps but no accuracy, use it
                        return ValidateGpsLocationCoordinates(pr.ReportMetaData.Location);
                    }
                }
                else
                {
                    return ValidateGpsLocationCoordinates(pr.ReportMetaData.Location);
                }
            }
            else
            {
                //No GpsCorrectionUsed, then it was GPS coordinates with no accuracy
                return ValidateGpsLocationCoordinates(pr.ReportMetaData.Location);
            }
        }

        /// <summary>
        /// Returns the same LocationStats instance rather than a copy, so the index holds a
        /// reference to the report's own object. Only null checks are made here; numeric parsing
        /// waits until IsCurrentLoggerInThisExistingLocation.
        /// </summary>
        private static LocationStats ValidateGpsLocationCoordinates(LocationStats ls)
        {
            LocationStats loc = null;
            if (ls != null)
            {
                if (ls.Accuracy != null && ls.Latitude != null && ls.Longitude != null)
                {
                    loc = ls;
                }
            }
            return loc;
        }
        /// <summary>
        /// Copies the three strings from a Location into a new LocationStats, under the same
        /// all-present rule.
        /// </summary>
        private static LocationStats ValidateGpsLocationCoordinates(Location l)
        {
            LocationStats loc = null;
            if (l != null)
            {
                if (l.Accuracy != null && l.Latitude != null && l.Longitude != null)
                {
                    loc = new LocationStats();
                    loc.Accuracy = l.Accuracy;
                    loc.Latitude = l.Latitude;
                    loc.Longitude = l.Longitude;
                }
            }
            return loc;
        }
        /// <summary>
        /// Returns null when the metadata, the location or the flag is missing, or when the flag is
        /// not a boolean word. bool.TryParse ignores case and surrounding whitespace.
        /// </summary>
        private static bool? GetGpsCorrectionUsed(ParsedReportData pr)
        {
            bool? b = null;
            if (pr.ReportMetaData != null)
            {
                if (pr.ReportMetaData.Location != null)
                {
                    if (pr.ReportMetaData.Location.GpsCorrectionUsed != null)
                    {
                        bool tmp;
                        if (bool.TryParse(pr.ReportMetaData.Location.GpsCorrectionUsed, out tmp))
                        {
                            b = tmp;
                        }
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Answers whether newLocation counts as the existing logical serial's location, and when
        /// it does, tags the report with that logical serial as a side effect. A null location or
        /// any value Double.TryParse rejects returns false without tagging.
        /// GeoCoordinate.GetDistanceTo measures in metres: under 150 m gives NOT_MOVED_DISTANCE. At
        /// 150 m or more, the report still matches when the two accuracies add up to at least the
        /// distance, giving NOT_MOVED_ACCURACY. Example: 400 m apart with accuracies 250 and 200
        /// (sum 450) matches; with 100 and 50 (sum 150) it does not.
        /// </summary>
        private static bool IsCurrentLoggerInThisExistingLocation(ParsedReportData currentParsedReport, string existingLogicalSerialNumber, LocationStats existingLocation, LocationStats newLocation)
        {
            double minDistance = 150;

            if (existingLocation == null)
            {
                return false;
            }
            if (newLocation == null)
            {
                return false;
            }

            double existingAccuracy;
            double existingLatitude;
            double existingLongitude;
            double newAccuracy;
            double newLatitude;
            double newLongitude;

            if (!Double.TryParse(existingLocation.Accuracy, out existingAccuracy))
            {
                return false;
            }
            if (!Double.TryParse(existingLocation.Latitude, out existingLatitude))
            {
                return false;
            }
            if (!Double.TryParse(existingLocation.Longitude, out existingLongitude))
            {
                return false;
            }

            if (!Double.TryParse(newLocation.Accuracy, out newAccuracy))
            {
                return false;
            }
            if (!Double.TryParse(newLocation.Latitude, out newLatitude))
            {
                return false;
            }
            if (!Double.TryParse(newLocation.Longitude, out newLongitude))
            {
                return false;
            }

            // GeoCoordinate rejects a latitude outside -90 to 90 or a longitude outside -180 to
            // 180 with ArgumentOutOfRangeException, which is not caught here.
            GeoCoordinate existingGeoCoordinate = new GeoCoordinate()
            {
                Latitude = existingLatitude,
                Longitude = existingLongitude
            };

            GeoCoordinate newGeoCoordinate = new GeoCoordinate()
            {
                Latitude = newLatitude,
                Longitude = newLongitude
            };

            double gpsDistanceDifference = existingGeoCoordinate.GetDistanceTo(newGeoCoordinate);
            double combinedAccuracy = existingAccuracy + newAccuracy;

            if (gpsDistanceDifference < minDistance)
            {
                TagReportWithMovedResults(currentParsedReport, existingLogicalSerialNumber, false, MovedResultEnum.Name.NOT_MOVED_DISTANCE);
                return true;
            }
            else if (gpsDistanceDifference >= minDistance && combinedAccuracy >= gpsDistanceDifference)
            {
                TagReportWithMovedResults(currentParsedReport, existingLogicalSerialNumber, false, MovedResultEnum.Name.NOT_MOVED_ACCURACY);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the report against each known location of its serial and stops at the first one
        /// that IsCurrentLoggerInThisExistingLocation accepts and tags. If none match, a new
        /// logical serial is built from the count of known entries: with X__0 and X__1 known, the
        /// next is X__2. The new location is then recorded.
        /// </summary>
        private static ParsedReportData DetermineMoveStatusForThisLoggerReport(Dictionary<string, Dictionary<string, LocationStats>> processedLoggersLocations, ParsedReportData currentParsedReport)
        {
            if (currentParsedReport.IsValidated && !currentParsedReport.IsManualReport)
            {
                LocationStats currentLocation = GetGpsLocationInfo(currentParsedReport);
                string currentSerialNumber = currentParsedReport.Serial;
                var knownLocationsForThisLogger = processedLoggersLocations[currentSerialNumber];
                bool isStillSameLocation = false;

                //Check to see if the logger is at any of the previous known locations
                foreach (var l in knownLocationsForThisLogger.ToArray())
                {
                    if (IsCurrentLoggerInThisExistingLocation(currentParsedReport, l.Key, knownLocationsForThisLogger[l.Key], currentLocation))
                    {
                        isStillSameLocation = true;
                        break;
                    }
                }

                if (!isStillSameLocation)
                {
                    string newLogicalSerialNumber = String.Format("{0}__{1}", currentSerialNumber, knownLocationsForThisLogger.Count);

                    // A missing location still gets the new logical serial but does not count as a
                    // move. Only a usable location that matches nothing is MOVED.
                    if (currentLocation == null)
                    {
                        TagReportWithMovedResults(currentParsedReport, newLogicalSerialNumber, false, MovedResultEnum.Name.NOT_MOVED_MISSING_LOCATION);
                    }
                    else
                    {
                        TagReportWithMovedResults(currentParsedReport, newLogicalSerialNumber, true, MovedResultEnum.Name.MOVED);
                    }
                    knownLocationsForThisLogger.Add(newLogicalSerialNumber, currentLocation);
                }
            }
            else
            {
                if (currentParsedReport.IsManualReport)
                {
                    TagReportWithMovedResults(currentParsedReport, null, false, MovedResultEnum.Name.NOT_MOVED_MANUAL);
                }
                else
                {
                    TagReportWithMovedResults(currentParsedReport, null, false, MovedResultEnum.Name.NOT_MOVED_INVALID);
                }
            }

            return currentParsedReport;
        }

        /// <summary>
        /// Writes the logical serial, moved flag and result onto the report in one place. A null
        /// report is ignored and returned as null.
        /// </summary>
        private static ParsedReportData TagReportWithMovedResults(ParsedReportData currentParsedReport, string logicalSerialNumber, bool moved, MovedResultEnum.Name movedResult)
        {
            if (currentParsedReport != null)
            {
                currentParsedReport.LogicalSerialNumber = logicalSerialNumber;
                currentParsedReport.IsMoved = moved;
                currentParsedReport.MovedResult = movedResult;
            }

            return currentParsedReport;
        }
    }
}
