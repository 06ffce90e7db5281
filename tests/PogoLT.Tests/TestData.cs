using MimeKit;
using PogoLITE.Models;
using PogoLT.Models.Email;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

// The program's state is static (parser maps, mail clients, the overall stats): one test at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PogoLT.Tests
{
    /// <summary>
    /// The parsers' maps, initialised once per test run as the start does, the files under tests/data, and the start's commands.
    /// </summary>
    static class TestData
    {
        /// <summary>
        /// Not guarded against threads on its own; the assembly attribute above runs the tests one
        /// at a time.
        /// </summary>
        private static bool initialized;

        public static void Initialize()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            UI.Program.InitializeParsers();
        }

        /// <summary>
        /// Looks in the build output, so the files under data must be copied there.
        /// </summary>
        public static string Path(string name) => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        public static string Read(string name)
        {
            Initialize();
            return File.ReadAllText(Path(name));
        }

        /// <summary>
        /// Runs the start's command in this process and returns its exit code, what it printed, its error output
        /// and the reports it wrote (Summary JSON, Advanced zip, workbook, PDF).
        /// </summary>
        public static Tuple<int, string, string, List<string>> RunCommand(params string[] args)
        {
            // When the command fails before writing, the folder is never made and the list comes
            // back empty.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pogolt-" + Guid.NewGuid());
            Initialize();
            StringWriter output = new StringWriter(), error = new StringWriter();
            // The console is restored in finally even when Run throws; otherwise later tests would
            // write into this run's writers.
            TextWriter stdout = Console.Out, stderr = Console.Error;
            Console.SetOut(output);
            Console.SetError(error);
            int code;
            try
            {
                code = UI.Program.Run(args.Select(a => a == "{folder}" ? folder : a).ToArray());
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
            }
            // An extension missing from this list gets index -1 and sorts first.
            string[] order = { ".json", ".zip", ".xlsx", ".pdf" };
            List<string> reports = Directory.Exists(folder)
                ? Directory.GetFiles(folder).OrderBy(p => Array.IndexOf(order, System.IO.Path.GetExtension(p))).ToList()
                : new List<string>();
            return Tuple.Create(code, output.ToString(), error.ToString(), reports);
        }

        public static string Setting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            // Fails the test with a hint instead of handing a null to the command.
            Xunit.Assert.True(value != null, name + " is not set: run the tests through stubs/run.sh");
            return value;
        }

        /// <summary>
        /// The report emails that the search of the job (subject "Ralrora Report", November 2026) returns.
        /// </summary>
        public static readonly string[] ReportEmails = { "r1-ft2-kuje", "r2-ft2-kuje-moved", "r3-cfd50-gwagwa",
            "r4-haier-gwagwa", "r5-bodytext-bwari", "r6-manual-bwari", "r7-unparseable-karu" };

        /// <summary>
        /// A sample email as the downloaders hand it on: the wrapper with its attachments' text, and the body text.
        /// </summary>
        public static Tuple<MailMessageWrapper, string> LoadEmail(string name)
        {
            Initialize();
            MimeMessage message = MimeMessage.Load(Path(name + ".eml"));
            MailMessageWrapper mail = new MailMessageWrapper();
            // First() throws when the e-mail has no From mailbox.
            mail.SenderEmailAddress = message.From.Mailboxes.First().Address;
            mail.Subject = message.Subject;
            mail.ReceiveDate = message.Date.UtcDateTime;
            // Only MimePart attachments are read; attached messages are skipped.
            foreach (MimePart part in message.Attachments.OfType<MimePart>())
            {
                using (var stream = new MemoryStream())
                {
                    // DecodeTo undoes the transfer encoding, such as base64.
                    part.Content.DecodeTo(stream);
                    // Lower-cased names let callers match ".csv" whatever the sender's case; the
                    // bytes are read as UTF-8 whatever charset the part names.
                    mail.Attachs.Add(new MessageAttachmentWrapper { FileName = part.FileName.ToLower(),
                        ContentText = System.Text.Encoding.UTF8.GetString(stream.ToArray()) });
                }
            }
            return Tuple.Create(mail, message.TextBody);
        }
    }
}
