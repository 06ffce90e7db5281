/*
 * Runs the console tool: Main starts the logger, fills the parsers' maps, prints the version and
 * any update, then Run picks a command from the arguments. Both download commands follow one path:
 * sign in, list the report emails for the subject and date range, register their uids with a
 * ReportJobProcessor, feed each downloaded email into it, then run it and write the reports. Exit
 * codes are 0 on success, 1 for bad or missing arguments, and 2 when signing in, downloading or
 * processing fails.
 */
using PogoLITE.Helpers;
using PogoLITE.Lib;
using PogoLITE.Models;
using PogoLITE.Parsers;
using PogoLT.Enums;
using PogoLT.Lib;
using PogoLT.Models;
using PogoLT.Models.App;
using PogoLT.Models.Email;
using PogoLT.Models.Login;
using PogoLT.Parsers;
using PogoLT.Processors;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace PogoLT.UI
{
    /// <summary>
    /// The start of Pogo LT: a console program.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Argument positions here match the indexes RunImap and RunGmailApi read; dates must be
        /// exactly yyyy-MM-dd.
        /// </summary>
        public const string Usage = "Usage:\n"
            + "  PogoLT.exe imap <server> <user> <password> <subject> <start yyyy-MM-dd> <end yyyy-MM-dd> [report folder]\n"
            + "  PogoLT.exe gmailapi <subject> <start yyyy-MM-dd> <end yyyy-MM-dd> [report folder]\n"
            + "  PogoLT.exe gmailapi-signout";

        public static int Main(string[] args)
        {
            // Created only for its constructor's effect; the instance is not kept.
            new Logger();
            InitializeParsers();

            ProductInfo productInfo = Helper.GetProductInfo(null, null);
            Console.WriteLine(productInfo.DisplayVersion);
            // The returned ProductInfo is ignored here; the check only prints.
            CheckForUpdate(productInfo);
            return Run(args);
        }

        /// <summary>
        /// Fills the parsers' maps: once per process.
        /// </summary>
        public static void InitializeParsers()
        {
            CommonLogParser.Initialize();
            FridgeTag2LogParser.Initialize();
            MetaFridgeLogParser.Initialize();
            HaierLogParser.Initialize();
            EmailBodyTextParser.Initialize();
        }

        /// <summary>
        /// Asks the update service for a newer version and prints it and its installer; goes on when it cannot be reached.
        /// </summary>
        public static ProductInfo CheckForUpdate(ProductInfo productInfo)
        {
            try
            {
                // .Result blocks until the service answers; a failed task throws an
                // AggregateException, which the catch logs like any other error before the current
                // version is returned.
                AppUpdateResponse response = Helper.CheckAvailableVersion(productInfo.Version).Result;
                if (response != null && response.responseCode == "311")
                {
                    ProductInfo update = Helper.GetProductInfo(response.version, response.uri);
                    Console.WriteLine(update.DisplayUpdateVersion);
                    Console.WriteLine(update.UpdateUri);
                    return update;
                }
            }
            catch (Exception e)
            {
                Helper.PrintExceptionToLog(e, "Unable to check the update service for a newer version");
            }
            return productInfo;
        }

        /// <summary>
        /// Runs the command that the arguments name; prints the usage when they name none.
        /// </summary>
        public static int Run(string[] args)
        {
            Protocol.Name protocol;
            // Checked before the enum parse, and only as the sole argument.
            if (args.Length == 1 && args[0] == "gmailapi-signout")
            {
                return RunGmailApiSignOut();
            }
            // Parsing ignores case, so "imap" matches IMAP; any other name the parse accepts goes
            // to RunGmailApi.
            if (args.Length > 0 && Enum.TryParse(args[0], true, out protocol))
            {
                return protocol == Protocol.Name.IMAP ? RunImap(args) : RunGmailApi(args);
            }
            Console.WriteLine(Usage);
            return 1;
        }

        private static int RunImap(string[] args)
        {
            DateTime start, end;
            // Seven arguments are required: command, server, user, password, subject, start and
            // end.
            if (args.Length < 7 || !TryParseDate(args[5], out start) || !TryParseDate(args[6], out end))
            {
                Console.WriteLine(Usage);
                return 1;
            }

            try
            {
                EmailClient.InitializeClient(args[1], args[2], args[3]);
                List<MinimalEmailMessage> emails = EmailClient.GetMailList(start, end, args[4]);
                Console.WriteLine("Signed in to " + args[1] + " as " + args[2] + ": " + emails.Count + " report e-mails found");

                // The IMAP user name serves as the job's address, and all uids are registered
                // before any email is downloaded.
                ReportJobProcessor job = new ReportJobProcessor(args[2], start, end);
                job.OverallReportStatsProcessor.AddUidsToDownload(emails);
                foreach (MinimalEmailMessage email in emails)
                {
                    // Each email is fetched twice: once with its attachments, giving the pair
                    // whose Item1 and wrapper go to AddReportEmail, and once for its body text
                    // alone.
                    Tuple<string, MailMessageWrapper> downloaded = EmailClient.DownloadMailMessageBodyTextAndAttachments(email);
                    job.AddReportEmail(downloaded.Item1, downloaded.Item2, EmailClient.DownloadMailMessageBodyText(email));
                }
                // An eighth argument names the report folder; without one, Helper.GetDownloadPath
                // supplies it.
                return WriteReports(job, args.Length > 7 ? args[7] : Helper.GetDownloadPath());
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
        }

        private static int RunGmailApi(string[] args)
        {
            DateTime start, end;
            // Gmail needs four arguments (command, subject, start, end) and signs in through
            // GmailApiClient rather than with a password.
            if (args.Length < 4 || !TryParseDate(args[2], out start) || !TryParseDate(args[3], out end))
            {
                Console.WriteLine(Usage);
                return 1;
            }

            try
            {
                UserLoginResult login = GmailApiClient.InitializeClient();
                Console.WriteLine("Signed in to Gmail as " + login.userProfile.emailAddress);
                List<MinimalEmailMessage> emails = GmailApiClient.GetMailList(start, end, args[1]);
                Console.WriteLine(emails.Count + " report e-mails found");

                ReportJobProcessor job = new ReportJobProcessor(login.userProfile.emailAddress, start, end);
                job.OverallReportStatsProcessor.AddUidsToDownload(emails);
                // Downloads all listed emails in one task, blocking on .Result; ConsoleProgress
                // prints a line for each step reported.
                DownloadTaskResult result = GmailApiClient.DownloadEmailAttachments(1, new ConsoleProgress(emails.Count),
                    emails, CancellationToken.None).Result;
                // Any result other than SUCCESS ends with exit code 2 before any email reaches the
                // job.
                if (result.Name != DownloadResult.Name.SUCCESS)
                {
                    Console.Error.WriteLine("The download stopped: " + result.Name);
                    return 2;
                }
                foreach (Tuple<string, MailMessageWrapper> downloaded in result.DownloadedEmails)
                {
                    job.AddReportEmail(downloaded.Item1, downloaded.Item2, GmailApiClient.DownloadEmailBodyText(downloaded.Item2.MinimalEmailMessage));
                }
                return WriteReports(job, args.Length > 4 ? args[4] : Helper.GetDownloadPath());
            }
            catch (Exception e)
            {
                // The innermost exception's message is printed, which unwraps the
                // AggregateException that .Result throws; the IMAP path prints only the outer
                // message.
                Console.Error.WriteLine(Helper.GetInnerMostException(e).Message);
                return 2;
            }
        }

        private static int RunGmailApiSignOut()
        {
            try
            {
                // Signing in first yields the address to print; RevokeAccessToken then signs out.
                UserLoginResult login = GmailApiClient.InitializeClient();
                GmailApiClient.RevokeAccessToken();
                Console.WriteLine("Signed out of Gmail (" + login.userProfile.emailAddress + ")");
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(Helper.GetInnerMostException(e).Message);
                return 2;
            }
        }

        /// <summary>
        /// Prints the download task's progress: one report per e-mail downloaded.
        /// </summary>
        private class ConsoleProgress : IProgress<int>
        {
            /// <summary>
            /// done sums the values reported, so with total 3 and three Report(1) calls the lines
            /// read 1 of 3, 2 of 3, 3 of 3.
            /// </summary>
            private readonly int total;
            private int done;

            public ConsoleProgress(int total)
            {
                this.total = total;
            }

            public void Report(int value)
            {
                done += value;
                Console.WriteLine("Downloaded " + done + " of " + total + " e-mails");
            }
        }

        private static int WriteReports(ReportJobProcessor job, string reportFolder)
        {
            // Run is called first, and its SummaryReportStats gives the printed totals; each path
            // that WriteReports yields is printed.
            SummaryReportStats srd = job.Run();
            foreach (string path in job.WriteReports(reportFolder))
            {
                Console.WriteLine("Report written: " + path);
            }
            Console.WriteLine("Reports received: " + srd.TotalNumberReportsReceived + ", with 30 DTR data: " + srd.TotalNumberReports30DTR
                + ", manual: " + job.ParsedReportsData.ManualReportData.Count + ", invalid: " + srd.TotalNumberReportsFailed);
            Console.WriteLine("Unique loggers: " + srd.TotalNumberUniqueLoggers + ", with alarms: " + srd.TotalNumberUniqueLoggersWithAlarms
                + ", moved: " + srd.TotalMovedReports);
            // Rounded fractions are multiplied by 100 and formatted "##0.0", so 0.1234 prints as
            // 12.3 and 0.05 as 5.0, with the current culture's decimal separator.
            Console.WriteLine("Safe time: " + (srd.InSpecTimePercentRounded * 100).ToString("##0.0") + "%, excursion (alarm state): "
                + (srd.AlarmPercentRounded * 100).ToString("##0.0") + "%, excursion (no alarms): "
                + (srd.OutOfSpecButNotAlarmingPercentRounded * 100).ToString("##0.0") + "%, data error: "
                + (srd.DataErrorPercentRounded * 100).ToString("##0.0") + "%");
            return 0;
        }

        private static bool TryParseDate(string s, out DateTime date)
        {
            // Invariant culture and an exact format: months and days need two digits and the order
            // is year, month, day, or parsing fails and the usage is printed.
            return DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
}
