using Google.Apis.Gmail.v1.Data;
using Newtonsoft.Json.Linq;
using PogoLT.Lib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace PogoLT.Tests
{
    /// <summary>
    /// The gmailapi commands against the Google stand-in that stubs/run.sh starts (the same sample e-mails,
    /// 3 a page, and the token an earlier consent left in the app's token folder).
    /// </summary>
    public class GmailTests
    {
        [Fact]
        public async Task SignsInSearchesDownloadsWritesTheReportsAndSignsOut()
        {
            // RunCommand swaps "{folder}" for a new temporary folder.
            var run = TestData.RunCommand("gmailapi", "Ralrora Report", "2026-11-01", "2026-11-30", "{folder}");

            Assert.Equal(0, run.Item1);
            Assert.Contains("Signed in to Gmail as " + TestData.Setting("POGOLT_GMAIL_USER"), run.Item2);
            // 9 e-mails in the mailbox, 7 in the date range with the subject, found over 3 pages
            Assert.Contains("7 report e-mails found", run.Item2);
            Assert.Contains("Downloaded 7 of 7 e-mails", run.Item2);
            SampleReports.Check(run.Item4);

            // The folder is named token.json; the file inside is named as Google's FileDataStore
            // names it, the stored type's full name, a dash and the user key.
            string tokenFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "pogolt", "token.json", "Google.Apis.Auth.OAuth2.Responses.TokenResponse-user");
            // Read before signing out, because the sign-out deletes this file.
            string accessToken = (string)JObject.Parse(File.ReadAllText(tokenFile))["access_token"];

            var signOut = TestData.RunCommand("gmailapi-signout");

            Assert.Equal(0, signOut.Item1);
            Assert.False(File.Exists(tokenFile));
            using (HttpClient client = new HttpClient())
            {
                // A 401 for the old access token shows the sign-out revoked it with Google, not
                // only deleted the file.
                HttpResponseMessage profile = await client.GetAsync("https://www.googleapis.com/gmail/v1/users/me/profile?access_token=" + accessToken);
                Assert.Equal(HttpStatusCode.Unauthorized, profile.StatusCode);
            }
        }

        [Fact]
        public void AnEmailWithoutSubjectAndDateHeadersHasNeither()
        {
            var headers = new List<MessagePartHeader> { new MessagePartHeader { Name = "From", Value = "a@facility.example" } };

            Assert.Null(GmailApiClient.GetEmailSubjectLine(headers));
            Assert.Null(GmailApiClient.GetEmailDate(headers));
        }
    }
}
