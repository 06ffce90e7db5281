/*
 * Shared static utilities for the desktop app: writing report files into a folder, building output
 * file names and display dates, logging exception chains through Serilog, lenient string-to-number
 * and string-to-date conversion, a ping-based connectivity probe, reading the product version and
 * asking an update service for a newer one, and gzip or zip compression in memory. Most helpers
 * are independent; the update check reads its endpoint from the AppUpdateUri app setting and
 * records in a static flag that a check was made.
 */
using Newtonsoft.Json.Schema;
using PogoLITE.Models;
using PogoLITE.Models.Parsing;
using PogoLITE.Models.Parsing.FridgeTag2;
using PogoLITE.Models.Processing.Common;
using PogoLT.Models.App;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;


using System.Windows.Forms;
using Syroot.Windows.IO;
using System.Configuration;
using System.Collections.Specialized;
using System.Reflection;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace PogoLITE.Helpers
{
    public class Helper
    {
        /// <summary>
        /// Unix epoch in UTC; FromUnixTime adds milliseconds to it, so an input of 1000 gives one
        /// second past the epoch.
        /// </summary>
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Set to true by CheckAvailableVersion as soon as it starts a request, before the response
        /// arrives.
        /// </summary>
        private static bool versionChecked = false;
        private static string updatedVersion = null;
        private static string updatedVersionUri = null;

        private static string http;

        /// <summary>
        /// Silently does nothing when any argument is null, and replaces an existing file of the
        /// same name. Write errors are logged, and only when a file name is present; they are never
        /// rethrown.
        /// </summary>
        public static void WriteReportToLocalFile(string text, string reportPath, string reportFileName)
        {
            try
            { 
            
                if (text != null && reportPath != null && reportFileName != null)
                {
                    var fullPath = Path.Combine(reportPath, reportFileName);
                    File.WriteAllText(fullPath, text);
                }
            }
            catch (Exception e)
            {
                if (reportFileName != null)
                {
                    PrintExceptionToLog(e, "Error building report '"+ reportFileName + "'");
                }
            }
        }

        /// <summary>
        /// Like the text overload, but an empty byte array also writes nothing, so no zero-length
        /// file is created.
        /// </summary>
        public static void WriteReportToLocalFile(byte[] bytes, string reportPath, string reportFileName)
        {
            String fullPath = null;
            try
            {
            
                if (bytes != null && reportPath != null && reportFileName != null)
                {
                    if (bytes.Length > 0)
                    {
                        fullPath = Path.Combine(reportPath, reportFileName);
                        File.WriteAllBytes(fullPath, bytes);
                    }
                }
            }
            catch (Exception e)
            {
                if (reportFileName != null)
                {
                    PrintExceptionToLog(e, "Error building report '" + reportFileName + "'");
                }
            }
        }

        /// <summary>
        /// Exceptions from Process.Start are not caught here and reach the caller.
        /// </summary>
        public static void openLocalFilePath(string reportPath)
        {
            Process.Start(reportPath);// Pass the folder path and open in Explorer
        }

        public static DateTime FromUnixTime(long unixTime)
        {
            return epoch.AddMilliseconds(unixTime);
        }

        /// <summary>
        /// Produces "yyyyMMdd-HHmm_baseName_sender_start-end", where the leading stamp is the
        /// current UTC time and start and end are the received date range. sender is the part of
        /// the search email before the "@"; with no email the sender segment and its underscore are
        /// left out. MailAddress throws on a malformed address and that is not caught.
        /// </summary>
        public static string generateBaseOutputFileName(string baseName, SummaryReportStats srd, ParsedReportsData prd)
        {
            string sender = "";
            if (prd.SearchCriteria.EmailAddress != null)
            {
                MailAddress m = new System.Net.Mail.MailAddress(prd.SearchCriteria.EmailAddress);
                sender = m.User;
            }
            string stDate = srd.StartDateRangeReceived.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            string endDate = srd.EndDateRangeReceived.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            string now = DateTime.UtcNow.ToString("yyyyMMdd-HHmm",System.Globalization.CultureInfo.InvariantCulture);
            string shortnow = DateTime.UtcNow.ToString("HHmm", System.Globalization.CultureInfo.InvariantCulture);
            if (sender == "")
            {
                return now + "_" + baseName + "_" + stDate + "-" + endDate;
            } 
            else
            {
                return now + "_" + baseName + "_" + sender + "_" + stDate + "-" + endDate;
            }
        }

        public static string GetDownloadPath()
        {
            // Resolved through Syroot's KnownFolders, so a Downloads folder the user has moved is
            // followed.
            return KnownFolders.Downloads.Path;
        }

        /// <summary>
        /// Both requested range dates must have values; .Value throws InvalidOperationException
        /// when either is null.
        /// </summary>
        public static void SetDisplayFriendlyDateStrings(SummaryReportStats srd, ParsedReportsData prd)
        {
            srd.ReportDisplayFriendly.ReportCreationDate = getDisplayDateUtcFormat(prd.ReportGenerationDateTime);
            srd.ReportDisplayFriendly.StartDateRangeRequested = getDisplayDateFormat(srd.StartDateRangeRequested.Value);
            srd.ReportDisplayFriendly.EndDateRangeRequested = getDisplayDateFormat(srd.EndDateRangeRequested.Value);
            srd.ReportDisplayFriendly.StartDateRangeReceived = getDisplayDateFormat(srd.StartDateRangeReceived);
            srd.ReportDisplayFriendly.EndDateRangeReceived = getDisplayDateFormat(srd.EndDateRangeReceived);
        }

        /// <summary>
        /// Invariant culture gives an English month abbreviation and a day without a leading zero,
        /// whatever the machine locale.
        /// </summary>
        public static string getDisplayDateFormat(DateTime dt)
        {
            return dt.ToString("d MMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats dt as given and appends the literal text GMT; nothing here converts it to UTC.
        /// </summary>
        private static string getDisplayDateUtcFormat(DateTime dt)
        {
            return dt.ToString("d MMM yyyy HH:mm:ss 'GMT'", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes one block for the outer exception with the custom message, then one block for
        /// each inner exception, outermost first, so the root cause is logged last.
        /// </summary>
        public static void PrintExceptionToLog(Exception e1, string customError)
        {
            if (e1 != null) {
                Log.Error("Outer Exception");
                Log.Error("--------------------------------------------------------------------------------");
                Log.Error("Class      : {class}", e1.GetType().ToString());
                Log.Error("HResult    : {hresult}", e1.HResult.ToString());
                Log.Error("Source     : {source}", e1.Source);
                Log.Error("Message    : {message}", e1.Message);
                if (e1.HelpLink != null)
                {
                    Log.Error("HelpLink   : {message}", e1.HelpLink);
                }
                Log.Error("Custom Msg : {message}", customError);
                Log.Error("--------------------------------------------------------------------------------");
            }
                if (e1.InnerException != null)
                {
                    while (e1.InnerException != null)
                    {
                        e1 = e1.InnerException;
                        Type type = e1.GetType();
                        Log.Error("Inner Exception");
                        Log.Error("--------------------------------------------------------------------------------");
                        Log.Error("Class    : {class}", e1.GetType().ToString());
                        Log.Error("HResult  : {hresult}", e1.HResult.ToString());
                        Log.Error("Source   : {source}", e1.Source);
                        Log.Error("Message  : {message}", e1.Message);
                        if (e1.HelpLink != null)
                        {
                            Log.Error("HelpLink : {message}", e1.HelpLink);
                        }
                        Log.Error("--------------------------------------------------------------------------------");

                    }
                }

            System.Diagnostics.Debug.WriteLine("DEBUG");
        }

        /// <summary>
        /// Returns e1 itself when it has no inner exception.
        /// </summary>
        public static Exception GetInnerMostException(Exception e1)
        {
            if (e1.InnerException != null)
            {
                while (e1.InnerException != null)
                {
                    e1 = e1.InnerException;
                }
            }
            return e1;
        }

        /// <summary>
        /// Counts as connected only when an ICMP echo to a fixed public host succeeds within 3000
        /// ms; any exception such as a name-lookup failure yields false.
        /// </summary>
        public static bool IsConnectedToNetwork()
        {
            string hostname = "accounts.google.com";
            bool returnValue = false;
            using Ping ping = new Ping();
            try
            {
                PingReply pingStatus = ping.Send(hostname, 3000);
                if (pingStatus.Status == IPStatus.Success)
                    return true;
            }
            catch
            {
                // Do nothing and let it return false
            }
            return returnValue;
        }

        /// <summary>
        /// Uses TryParse, so null, empty, decimal text such as "4.2" and values outside the Int32
        /// range all give null instead of throwing.
        /// </summary>
        public static int? ConvertStringToInt(string s)
        {
            int x;
            bool result = Int32.TryParse(s, out x);
            if (result) {
                return x;
            } else {
                return null;
            }
        }

        public static string ConvertIntToString(int? i)
        {
            if (i != null)
            {
                return i.ToString();
            }else{
                return null;
            }
        }

        /// <summary>
        /// double.TryParse uses the current culture, so "1.5" reads differently on machines that
        /// use a comma as decimal separator; failure gives null.
        /// </summary>
        public static double? ConvertStringToDouble(string s)
        {
            double x;
            bool result = double.TryParse(s, out x);
            if (result)
            {
                return x;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Convert.ToDateTime parses with the current culture; any parse failure, like null input,
        /// yields null.
        /// </summary>
        public static DateTime? ConvertStringToDateTime(string s)
        {
            if (s != null)
            {
                try
                {
                    return Convert.ToDateTime(s);

                }
                catch (Exception)
                {
                    return null;
                }
            }
            else{
                return null;
            }
        }

        public static ProductInfo GetProductInfo(string updatedVersion, string updatedVersionUri)
        {
            try
            {
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
                string fullVersionString = fileVersionInfo.ProductVersion;
                string[] fullVersionArray = fullVersionString.Split(new char[] { '.' });
                if(fullVersionArray.Length > 3)
                {
                    string versionString = fullVersionArray[0] + "." + fullVersionArray[1] + "." + fullVersionArray[2];
                    string productName = fileVersionInfo.ProductName;
                    return new ProductInfo(versionString, productName, updatedVersion, updatedVersionUri);
                }else{
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends GET endpoint?ver=installedVersion and deserializes the JSON body only for a
        /// success status; a missing setting or an error status returns null. Network and
        /// deserialization exceptions are not caught here.
        /// </summary>
        public static async Task<AppUpdateResponse> CheckAvailableVersion(string installedVersion)
        {
            String appUpdateUri = GetAppUpdateUriAppSetting();
            AppUpdateResponse appUpdateResponse = null;
            if (appUpdateUri != null)
            {
                Log.Debug(" - Update uri {updatedVersion}", appUpdateUri);
                // Adds TLS 1.2 to the process-wide protocol flags, so the change also affects
                // every later connection made in this process.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                Debug.WriteLine("CheckAvailableVersion: " + installedVersion);
                using (var client = new HttpClient())
                {
                    versionChecked = true;
                    string requestUri = appUpdateUri + "?ver=" + installedVersion;
                    var responseTask = client.GetAsync(requestUri);
                    responseTask.Wait();
                    var result = responseTask.Result;
                    string responseBody = await result.Content.ReadAsStringAsync();
                    if (result.IsSuccessStatusCode)
                    {
                        if (responseBody != null)
                        {
                            appUpdateResponse = JsonConvert.DeserializeObject<AppUpdateResponse>(responseBody);
                        }
                    }
                }
            }
            else
            {
                Log.Debug(" - Update uri not found in app settings");
            }
            return appUpdateResponse;
        }

        /// <summary>
        /// Returns null when no app settings exist at all or the configuration cannot be read; a
        /// missing AppUpdateUri key also gives null through the collection indexer.
        /// </summary>
        private static String GetAppUpdateUriAppSetting()
        {
            try
            {
                // Get the AppSettings section.
                NameValueCollection appSettings = ConfigurationManager.AppSettings;

                if (appSettings.Count == 0)
                {
                    Console.WriteLine("AppSettings is empty.");
                    return null;
                }
                else
                {
                    // Get the key-value pair.
                    string result = appSettings["AppUpdateUri"];
                    return result;
                }
            }
            catch (ConfigurationErrorsException)
            {
                Console.WriteLine("Error reading app settings");
                return null;
            }
        }

        public static byte[] CompressGzip(byte[] bytesToCompress)
        {
            using (var ms = new MemoryStream())
            {
                // leaveOpen is true so ms stays usable after the gzip stream is disposed; disposal
                // must come before ToArray because it writes the final compressed block and
                // trailer.
                using (var zip = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    zip.Write(bytesToCompress, 0, bytesToCompress.Length);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Builds a zip holding one entry named fileName. The archive is disposed, writing its
        /// central directory, before outStream is read, and leaveOpen keeps outStream alive for
        /// that read.
        /// </summary>
        public static byte[] CompressZipArchive(string fileName, byte[] bytesToCompress)
        {       
            byte[] compressBytes;

            using (var outStream = new MemoryStream())
            {
                using (var archive = new ZipArchive(outStream, ZipArchiveMode.Create, true))
                {
                    var fileInArchive = archive.CreateEntry(fileName, CompressionLevel.Optimal);
                    using (var entryStream = fileInArchive.Open())
                    using (var memStreamCopy = new MemoryStream(bytesToCompress))
                        memStreamCopy.CopyTo(entryStream);
                }

                compressBytes = outStream.ToArray();
               
            }
            return compressBytes;
        }
       
    }
    
}
