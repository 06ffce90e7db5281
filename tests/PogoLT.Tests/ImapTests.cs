using Xunit;

namespace PogoLT.Tests
{
    /// <summary>
    /// The imap command against the IMAP server that stubs/run.sh starts (dovecot, holding every sample e-mail).
    /// </summary>
    public class ImapTests
    {
        /// <summary>
        /// The password is the only argument that varies, so the wrong-password case differs from
        /// the good one in nothing else.
        /// </summary>
        private static string[] Command(string password) => new[] { "imap", TestData.Setting("POGOLT_IMAP_SERVER"),
            TestData.Setting("POGOLT_IMAP_USER"), password, "Ralrora Report", "2026-11-01", "2026-11-30", "{folder}" };

        [Fact]
        public void SignsInSearchesDownloadsAndWritesTheReports()
        {
            var run = TestData.RunCommand(Command(TestData.Setting("POGOLT_IMAP_PASSWORD")));

            Assert.Equal(0, run.Item1);
            // 9 e-mails in the mailbox: the one from October and the one with another subject are left out
            Assert.Contains("7 report e-mails found", run.Item2);
            SampleReports.Check(run.Item4);
        }

        [Fact]
        public void AWrongPasswordFailsTheSignIn()
        {
            var run = TestData.RunCommand(Command("wrong-password"));

            // A failed sign-in exits with 2, writes to the error output and leaves no reports.
            Assert.Equal(2, run.Item1);
            Assert.Contains("Authentication failed", run.Item3);
            Assert.Empty(run.Item4);
        }
    }
}
