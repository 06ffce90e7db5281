/*
 * Collects report emails one at a time through AddReportEmail, which parses each attachment and
 * the body into a ParsedReportData, checks it and records its uid in the shared
 * OverallReportStatsProcessor and ParsedReportsData. Run then works on the whole Reports list and
 * ParsedReportsData together to build SummaryReportStats, and WriteReports turns that state into
 * four files. The calls must come in that order: every AddReportEmail first, then Run once, then
 * WriteReports, which reads the SummaryReportStats that only Run sets.
 */
using Newtonsoft.Json;
using PogoLITE.Helpers;
using PogoLITE.Models;
using PogoLITE.Models.Parsing;
using PogoLITE.Parsers;
using PogoLITE.Processors;
using PogoLT.Models.App;
using PogoLT.Models.Email;
using PogoLT.Parsers;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;

namespace PogoLT.Processors
{
    /// <summary>
    /// The report job: parses the downloaded report emails, merges and computes them, and writes the
    /// Summary JSON, the zipped Advanced JSON, the Excel workbook and the PDF report.
    /// </summary>
    public class ReportJobProcessor
    {
        public ReportJobProcessor(string emailAddress, DateTime startDate, DateTime endDate)
        {
            OverallReportStatsProcessor = new OverallReportStatsProcessor();
            ProductInfo = Helper.GetProductInfo(null, null);
            ParsedReportsData = new ParsedReportsData();
            ParsedReportsData.AppName = ProductInfo.Name;
            ParsedReportsData.SearchCriteria.EmailAddress = emailAddress;
            ParsedReportsData.SearchCriteria.StartDate = startDate;
            ParsedReportsData.SearchCriteria.EndDate = endDate;
            // Starts empty; AddReportEmail appends to it and Run replaces it with the list the
            // moved-logger step returns.
            Reports = new List<ParsedReportData>();
        }

        public OverallReportStatsProcessor OverallReportStatsProcessor { get; }
        public ProductInfo ProductInfo { get; }
        public ParsedReportsData ParsedReportsData { get; }
        public List<ParsedReportData> Reports { get; private set; }
        public SummaryReportStats SummaryReportStats { get; private set; }

        /// <summary>
        /// Returns the report in every case, including when parsing throws or the report is
        /// invalid; such uids are also counted through AddTotalReportFailuresByUid.
        /// </summary>
        public ParsedReportData AddReportEmail(string uid, MailMessageWrapper mail, string bodyText)
        {
            Log.Debug(" - Processing report email {uid}: {subject}", uid, mail.Subject);
            ParsedReportData prd = new ParsedReportData();
            prd.EmailUid = uid;
            prd.SenderEmailAddress = mail.SenderEmailAddress;
            prd.EmailSubject = mail.Subject;
            prd.DateEmailReceived = mail.ReceiveDate;
            // The report joins Reports before any parsing, so failed and invalid reports are still
            // in the list Run later hands to the moved-logger and merge steps.
            Reports.Add(prd);

            try
            {
                List<string> attachmentNames = new List<string>();
                foreach (MessageAttachmentWrapper attachment in mail.Attachs)
                {
                    // The lower-cased copy is only for the extension checks; the original name is
                    // what gets recorded and tracked.
                    string fileName = attachment.FileName.ToLower();
                    OverallReportStatsProcessor.AddReportUidByAttachmentName(attachment.FileName, uid);
                    attachmentNames.Add(attachment.FileName);

                    // At most one parser runs per attachment, tried in this order: a .json file is
                    // always metadata, text containing the Haier indicator goes to the Haier
                    // parser whatever its extension, and only then do .csv and .txt decide; any
                    // other attachment is recorded by name but not parsed.
                    if (fileName.EndsWith(".json"))
                    {
                        // Source is set after deserializing, so the metadata source tag is derived
                        // from "jsonFile" whatever the JSON contained.
                        ReportMetaData reportMetaData = JsonConvert.DeserializeObject<ReportMetaData>(attachment.ContentText);
                        reportMetaData.Source = "jsonFile";
                        reportMetaData.Tags.RalroraReportMetadataSource = CommonLogParser.GetRalroraMetadataSource(reportMetaData.Source);
                        CommonLogProcessor.AddMetaDataToDeviceReport(prd, reportMetaData);
                    }
                    else if (attachment.ContentText.Contains(CommonLogParser.HaierLogTypeIndicator))
                    {
                        HaierLogParser.ParseFile(prd, attachment.ContentText);
                    }
                    else if (fileName.EndsWith(".csv"))
                    {
                        MetaFridgeLogParser.ParseFile(prd, attachment.ContentText);
                    }
                    else if (fileName.EndsWith(".txt"))
                    {
                        FridgeTag2LogParser.ParseFile(prd, attachment.ContentText);
                    }
                }
                CommonLogProcessor.TrackAttachmentNamesByUid(ParsedReportsData, uid, attachmentNames);

                if (bodyText != null)
                {
                    EmailBodyTextParser.Parse(prd, bodyText);
                }
            }
            catch (Exception e)
            {
                // An exception from any parser ends processing here: the uid is counted as a
                // failure and the report is returned without the metadata, type, serial and time
                // steps below.
                Log.Error(" - Report email {uid} failed to parse: {message}", uid, e.Message);
                OverallReportStatsProcessor.AddTotalReportFailuresByUid(uid);
                return prd;
            }

            // These steps run only for emails that parsed without an exception, in this order,
            // before the validity check below.
            CommonLogProcessor.SetReportMetadata(prd);
            CommonLogProcessor.SetGpsCoordinatesInReportMetadata(prd);
            CommonLogProcessor.SetReportType(prd);
            CommonLogProcessor.PopulateSerialNumberFromReportMetadata(prd);
            CommonLogProcessor.PopulateRalroraTimeFromReportMetadata(prd);
            CommonLogProcessor.DetermineBatteryStatus(prd);

            // A report is valid only with metadata and, unless it is manual, both a serial and a
            // logger type; for example, body metadata naming serial 111 with no log attached
            // leaves LoggerType null and the report invalid.
            prd.IsValidated = prd.ReportMetaData != null && (prd.IsManualReport || (prd.Serial != null && prd.LoggerType != null));
            if (!prd.IsValidated)
            {
                Log.Error(" - Report email {uid} is not a valid report", uid);
                OverallReportStatsProcessor.AddTotalReportFailuresByUid(uid);
                // Invalid reports are counted as failures and skip the time fix and all tracking
                // below.
                return prd;
            }

            CommonLogParser.FixIncorrectTimeForSerialNumberReportData(prd);
            CommonLogParser.RecordSenderReportData(ParsedReportsData, prd);
            // Every valid report is tracked by the email's received time, and also by its Ralrora
            // report time when one was found.
            FridgeTag2LogProcessor.TrackReportUidsByReceivedDateTime(ParsedReportsData, mail.ReceiveDate, uid);
            if (prd.RalroraReportDateTime.HasValue)
            {
                CommonLogProcessor.TrackReportUidsByReportDateTime(ParsedReportsData, prd.RalroraReportDateTime.Value, uid);
            }
            if (prd.IsManualReport)
            {
                OverallReportStatsProcessor.AddManualReportUid(uid);
            }
            return prd;
        }

        /// <summary>
        /// After all the report emails: moved loggers, merge per logger, alarm calculations and the summary figures
        /// </summary>
        public SummaryReportStats Run()
        {
            // The moved-logger step comes before the merge because Run keeps the list it returns,
            // and that list is what gets merged and counted.
            Reports = MovedLoggerProcessor.DetermineMoveStatusForAllLoggerReport(Reports);
            CommonLogParser.Merge(ParsedReportsData, Reports);
            CommonLogProcessor.TrackOverallReportStatus(ParsedReportsData, OverallReportStatsProcessor.GetOverallReportStats());
            CommonLogProcessor.RunAlarmCalculationsAgainstAllReports(ParsedReportsData);
            CommonLogProcessor.TrackOverallReportLoggersWithAlarms(ParsedReportsData);
            CommonLogParser.CompileSenderReportStats(ParsedReportsData, Reports);
            ParsedReportsData.ReportGenerationDateTime = DateTime.UtcNow;
            SummaryReportStats = SummaryReportDataGenerator.GenerateSummaryReportDataSet(ParsedReportsData);
            Helper.SetDisplayFriendlyDateStrings(SummaryReportStats, ParsedReportsData);
            return SummaryReportStats;
        }

        /// <summary>
        /// Writes the four reports into the report folder and returns their paths
        /// </summary>
        public List<string> WriteReports(string reportFolder)
        {
            Directory.CreateDirectory(reportFolder);
            SummaryReportStats srd = SummaryReportStats;
            ParsedReportsData prd = ParsedReportsData;

            string summaryName = Helper.generateBaseOutputFileName("SummaryReport", srd, prd) + ".json";
            string summary = JsonConvert.SerializeObject(SummaryReportGenerator.GenerateSummaryJsonReport(ProductInfo, srd, prd), Formatting.Indented);
            Helper.WriteReportToLocalFile(summary, reportFolder, summaryName);

            string advancedName = Helper.generateBaseOutputFileName("AdvancedReport", srd, prd);
            var advancedReport = AdvancedReportGenerator.GenerateAdvancedJsonReport(ProductInfo, srd, Reports, prd);
            // The Advanced report is compressed with an inner entry name ending in .json, and the
            // zip is written under the same base name ending in .zip.
            Helper.WriteReportToLocalFile(AdvancedReportGenerator.CompressReport(advancedName + ".json", advancedReport), reportFolder, advancedName + ".zip");

            string excelName = Helper.generateBaseOutputFileName("ExcelReport", srd, prd) + ".xlsx";
            Helper.WriteReportToLocalFile(ExcelHelper.CreateExcelReport(srd, prd, ProductInfo), reportFolder, excelName);

            string pdfName = Helper.generateBaseOutputFileName("PdfReport", srd, prd);
            // The PDF helper gets the full path without an extension and its task is waited on
            // synchronously; the path returned below adds .pdf to that base name.
            PdfHelper.CreatePdfReport(Path.Combine(reportFolder, pdfName), srd, prd, ProductInfo).Wait();

            List<string> paths = new List<string>();
            // Paths come back in a fixed order: summary, zip, Excel, PDF.
            foreach (string name in new[] { summaryName, advancedName + ".zip", excelName, pdfName + ".pdf" })
            {
                paths.Add(Path.Combine(reportFolder, name));
            }
            return paths;
        }
    }
}
