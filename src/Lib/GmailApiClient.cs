/*
 * Wraps the Gmail API for a desktop app. It authorizes the user through the installed-app OAuth
 * flow and keeps one shared credential and one shared GmailService in static fields. It lists
 * inbox message ids for a date range and subject, then downloads those messages to extract txt,
 * json and csv attachments or the plain body text. InitializeClient (or some other caller that
 * assigns the service through GetGmailService) must run before the list and download methods,
 * because they use the shared service field directly. Most token helpers begin by calling
 * AuthorizeUser to get the current credential. Failed network calls are usually retried once,
 * either after a 60-second pause or after a token refresh that may send the user back through the
 * browser consent flow, and failures are turned into the app's own exception types for the calling
 * task code to sort out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using PogoLT.Enums;
using PogoLT.Models.Email;
using PogoLT.Models.Exceptions;
using PogoLT.Models.Gmail;
using Serilog;
using PogoLT.Models.Login;
using PogoLITE;
using System.Collections;
using PogoLITE.Models;
using PogoLITE.Helpers;
using PogoLITE.Models.Exceptions;
using PogoLT.Models;
using System.Net.Http;
using Newtonsoft.Json;
using Google.Apis.Http;
using Google.Apis;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;

namespace PogoLT.Lib
{
    static class GmailApiClient
    {
        /// <summary>
        /// The only scope requested, so every request made through the shared service is limited to
        /// reading mail.
        /// </summary>
        static string[] Scopes = { GmailService.Scope.GmailReadonly };

        /// <summary>
        /// Shared service used by GetMailList, GetMessage and GetEmailMessageAttachment. It stays
        /// null until InitializeClient or a token-recovery path assigns it from GetGmailService,
        /// and it is replaced after each refresh so later requests carry the new token.
        /// </summary>
        static GmailService service = null;

        /// <summary>
        /// Last credential produced by the authorization thread in AuthorizeUser. It is set to null
        /// when authorization fails and when a call reports an expired or revoked token.
        /// AuthorizeUser reads it after a join timeout to decide whether to throw.
        /// </summary>
        static UserCredential userCred = null;

        /// <summary>
        /// Milliseconds (120 seconds) the user gets to finish the browser consent flow before
        /// AuthorizeUser throws GmailOauthFlowTimeout.
        /// </summary>
        static int defaultTimeout = 120000;

        /// <summary>
        /// Page the local code receiver sends to the browser once the authorization code has
        /// arrived; its script tries to close the tab after one second.
        /// </summary>
        static string responseHtml = @"<html>
			<head>
			<style>
			h1 {
			  color: #833430;
			  font-family: verdana;
			  font-size: 200%;
			}
			  h5 {
				color: #833430;
			  font-family: verdana;
			  font-size: 100%;
			  }
			p  {
			  color: red;
			  font-family: courier;
			  font-size: 160%;
			}
			</style>
			<title>OAuth 2.0 Authentication Token Received</title></head>
						  <body>
			<h1>ACCOUNT VERIFICATION COMPLETED</h1>
                <h5>
                  Please close this window and return to Pogo LT
                </h5>
				<script type='text/javascript'>
				  // This doesn't work on every browser.
				  window.setTimeout(function() {
					  this.focus();
					  window.opener = this;
					  window.open('', '_self', ''); 
					  window.close(); 
					}, 1000);
				  //if (window.opener) { window.opener.checkToken(); }
				</script>
			  </body>
			</html>";

        /// <summary>
        /// Signs the user in. First it makes sure a usable token exists: it refreshes the token, or
        /// runs the full consent flow when the refresh fails with GmailAccessTokenException. Then
        /// it builds the shared service and fetches the profile. On success, result is true and
        /// userProfile is filled. Service and profile failures are logged and rethrown as new
        /// exceptions of the same type, so the false assignments in those handlers never reach a
        /// caller.
        /// </summary>
        public static UserLoginResult InitializeClient()
        {
            // Returned only on the success path; every failure below leaves the method by an
            // exception.
            UserLoginResult loginResult = new UserLoginResult();

            try
            {
                // checks to see if the user token has expired....if it has it will initiate a refresh 
                // if a manual revoke was performed by the user this refresh operation will fail and throw an access token exception
                // if the refresh completely fails the user will not be able to login - this should not happen unless the user revokes from settings
                Log.Debug(" - Check the state of the oauth token");
                // The 120000 ms timeout bounds how long the consent window may stay open if
                // RefreshAccessToken has to start it.
                RefreshAccessToken(defaultTimeout);
                Log.Debug(" - Finished checking the state of the oauth token");
            }
            catch (GmailApiConnectionException ex)
            {
                // Connection failures are passed up unchanged, since without a network none of the
                // later steps can succeed.
                throw ex;
            }
            catch (GmailAccessTokenException ex)
            {
                // GmailAccessTokenException is what RefreshAccessToken throws for any unclassified
                // refresh failure, including a refresh that returns false.
                Log.Debug(" - Looks like the tokens may have been revoked - redirect user through oauth flow to get new tokens");

                // The most likely way to get here is that the user revoked the app permissions manually through account settings page
                // In the event that the network connection drops or there is a network connection issue the app may end up here
                // If taskkill is used to end the app this may end up here 
                string message = "Looks like the tokens may have been revoked - redirect user through oauth flow to get new tokens";
                // The full flow runs next through AuthorizeUser. Any exception it throws is raised
                // inside this catch block, so the sibling handlers of this try do not see it and
                // it leaves the method directly.
                Helper.PrintExceptionToLog(ex, message);


                // this should throw all of the exceptions that authorize user will throw - let it flow back here
                AuthorizeUser(defaultTimeout);

                Log.Debug(" - New oauth tokens successfully acquired");


            }
            catch (GmailOauthFlowException ex)
            {
                throw ex;
            }
            catch(GmailOauthFlowTimeout ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure is only logged. Execution continues to the service setup
                // below, which calls AuthorizeUser again and fails there if no credential can be
                // obtained.
                string message = "An unknown exception occurred while initializing the gmail client";
                Log.Debug(" - " + message);
                Helper.PrintExceptionToLog(ex, message);
            }

            try
            {
                Log.Debug(" - Gmail user is logged in");
                Log.Debug(" - Initializing the gmail service");
                // GetGmailService calls AuthorizeUser again; when a token is already cached in the
                // token folder, the broker returns it without opening the browser.
                service = GetGmailService();

                Log.Debug(" - Retrieve gmail user profile from network");
                // GetUserProfile authorizes once more and reads the profile with a plain HTTP
                // request that carries the current access token.
                loginResult.userProfile = GetUserProfile();

                loginResult.result = true;
            }
            catch (GmailServiceException ex)
            {
                Log.Error(" - Gmail user sign-in has failed");
                Log.Error(" - An exception was thrown while initializing the gmail service");
                loginResult.userProfile = null;
                loginResult.result = false;

                string message = "An exception occurred while initializing the gmail service";
                Helper.PrintExceptionToLog(ex, message);

                // A fresh exception that keeps only the summary message is thrown; the inner
                // details stay in the log written just above.
                throw new GmailServiceException(message);

            }
            catch (GmailUserProfileException ex)
            {
                Log.Error(" - Gmail user sign-in has failed");
                Log.Error(" - An exception was thrown while retrieving the gmail user profile from the network");
                loginResult.userProfile = null;
                loginResult.result = false;

                string message = "An exception occurred while retrieving the user profile information";
                Helper.PrintExceptionToLog(ex, message);

                // Same pattern as the service failure: the caller sees the summary text, and the
                // original exception is only logged.
                throw new GmailUserProfileException(message);
            }
            catch (Exception ex)
            {
                Log.Error(" - Gmail user sign-in has failed");
                Log.Error(" - An unknown exception was thrown while signing in the gmail user");
                loginResult.userProfile = null;
                loginResult.result = false;

                string message = "An unknown exception was thrown while signing in the gmail user";
                Helper.PrintExceptionToLog(ex, message);

                // Unknown errors keep their original type, so callers can still tell them apart.
                throw ex;
            }

            // Reached only when both the service and the profile were obtained.
            return loginResult;
        }

        /// <summary>
        /// Runs the installed-app authorization using the client secrets from the config file, a
        /// token cache folder under the app data path, and a local listener that receives the
        /// browser redirect. The work runs on a background thread, and the caller waits up to
        /// timeout ms for it. If a token is cached, the broker returns it without showing the
        /// browser. Exceptions raised on that thread are stored in locals and rethrown here after
        /// the wait, because an exception on a plain Thread cannot reach the thread that started
        /// it. The method returns the shared userCred.
        /// </summary>
        public static UserCredential AuthorizeUser(int timeout = 120000)
        {

            // get the file path of the credentials.json file
            // credentials.json is used by the client to identify application requesting authorization 
            string credentialsFile = GetCredentialsFullFilePath();

            // holder for oauth flow exceptions that couldn't be rethrown from within the thread
            GmailOauthFlowException oauthFlowEx = null;
            // Holds any failure other than a declined consent; it is rethrown unchanged after the
            // join.
            Exception unknownOauthFlowEx = null;

            // Checked before the secrets file is opened, so an offline start fails at once with
            // GmailApiConnectionException instead of waiting out the timeout.
            if (!Helper.IsConnectedToNetwork())
            {
                string message = "Network connection is down";
                Log.Error("    - " + message);
                throw new GmailApiConnectionException(message);
            }

            // create credentials file stream
            using (FileStream credentialsFileStream = new FileStream(credentialsFile, FileMode.Open, FileAccess.Read))
            {
                // get the folder path for the credentials folder
                string credentialsFolder = GetTokenJsonFolderPath();

                // Local result of the broker; it is copied to the shared field only after
                // AuthorizeAsync has returned.
                UserCredential tempUserCred = null;

                // The file token.json stores the user's access and refresh token and is created automatically when the authorization 
                // flow completes for the first time.
                Thread AuthorizeUserBrokerThread = new Thread(() =>
                {
                    // Everything in this lambda runs on the worker thread; the calling thread is
                    // meanwhile blocked in Join below.
                    Log.Debug("   - Authorizing gmail user (oauth flow initiated if required)...");
                    try
                    {
                        // .Result blocks only this worker thread, until the user completes consent
                        // or the broker fails. "user" is the key the token is stored under in the
                        // FileDataStore, and true tells FileDataStore to treat the folder path as
                        // absolute rather than relative to the app data folder.
                        tempUserCred =
                                GoogleWebAuthorizationBroker.AuthorizeAsync(
                                    GoogleClientSecrets.Load(credentialsFileStream).Secrets,
                                    Scopes,
                                    "user",
                                    CancellationToken.None,
                                    new FileDataStore(credentialsFolder, true), new LocalServerCodeReceiver(responseHtml)).Result;

                        // Written to the static field so the waiting thread and later calls can
                        // read it.
                        userCred = tempUserCred;

                        Log.Debug("   - Successfully authorized gmail user...");


                    }
                    catch (Exception ex)
                    {
                        // make sure the user credentials aren't returned since AuthorizeUser should always throw an exception if authorization fails
                        userCred = null;

                        // The broker's failure arrives wrapped (for example in an
                        // AggregateException from .Result), so the innermost exception is also
                        // checked for the access_denied text.
                        Exception messageToCheck = Helper.GetInnerMostException(ex);

                        // if the user closes out of the consent screen flow LocalServerCodeReceiver will throw an unknown exception 
                        if (ex.Message.Contains("access_denied") || messageToCheck.Message.Contains("access_denied"))
                        {
                            // access_denied comes back when the user declines consent or closes
                            // the consent page.
                            Log.Debug("   - Failed to authorize gmail user (it is possible user cancelled the web based oauth flow)...");

                            string message = "";
                            Helper.PrintExceptionToLog(ex, message);
                          
                            // A declined consent becomes GmailOauthFlowException, which the
                            // download code maps to an OAUTH_FLOW_CANCELLED result.
                            oauthFlowEx = new GmailOauthFlowException(ex.Message);

                        }
                        else
                        {
                            Log.Debug("   - Failed to authorize gmail user (unknown error)...");

                            string message = "";
                            Helper.PrintExceptionToLog(ex, message);

                            // Anything else is kept unchanged and rethrown after the join.
                            unknownOauthFlowEx = ex;
                        }
                    }
                })
                {
                    // Marked as background so that a thread still waiting on the browser does not
                    // keep the process alive at exit.
                    IsBackground = true
                };

                // The wait below uses the timeout parameter, which defaults to 120000 ms and is
                // 90000 ms when GetMailList triggers the refresh.
                Log.Debug("   - Give gmail user 120 seconds to complete the oauth flow (if the oauth flow is required)");

                try
                {
                    // Failures to start the thread are only logged.
                    AuthorizeUserBrokerThread.Start();
                }
                catch (Exception ex)
                {
                   
                    Log.Error("   - An exception was thrown from the authorize user task...");

                }


                // Join returns false when the thread is still running after timeout ms. The thread
                // is not stopped, so it may finish later and still set userCred.
                if (!AuthorizeUserBrokerThread.Join(timeout))
                {
                    // userCred is shared, so a value left by an earlier or concurrent
                    // authorization counts as success even though this thread has not finished.
                    if (userCred == null)
                    {
                        Log.Error("   - Gmail user took longer than 120 seconds to complete the oauth flow");
                        throw new GmailOauthFlowTimeout("Gmail user took longer than 120 seconds to complete the oauth flow");
                    }
                    else // if the oauth flow didn’t time out but the credentials have already been refreshed by a running task, they will be returned
                    {
                        // In this case no exception is raised and the existing shared credential
                        // is returned.
                        Log.Debug("   - OAuth web consent flow timed out, but credentials are still valid (refreshed by another running task)");
                    }
                }
            }

            // if the user cancelled out of the web based Oauth flow the thread stored a GmailOauthFlowException
            if (oauthFlowEx != null)
            {
                // Thrown only after the join, because these locals are written by the worker
                // thread. The check sits outside the using block, so the secrets stream is closed
                // before anything is thrown.
                throw oauthFlowEx;
            }
            // if oauth flow rethrows an exception that we are unfamiliar with it will be stored here 
            else if (unknownOauthFlowEx != null)
            {
                // Unknown broker errors keep their original type for the caller.
                throw unknownOauthFlowEx;
            }

            // On success this returns the shared field, which another call may also have set.
            return userCred;
        }

        /// <summary>
        /// Returns the full path for the credentials.json file
        /// </summary>
        /// <returns></returns>
        public static string GetCredentialsFullFilePath()
        {
            // The client secrets file is expected in a Config subfolder beside the executable; if
            // it is missing, the FileStream in AuthorizeUser throws.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "credentials.json");
        }


        public static string GetTokenJsonFolderPath()
        {
            // Although the name ends in .json, this path is passed to FileDataStore as the folder
            // that holds the cached tokens.
            return Path.Combine(AppDataFolder.appDataFolderPath, "token.json");

        }

        /// <summary>
        ///     Retrieves email messages for the inbox 
        /// </summary>
        /// 
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="subject"></param>
        /// <returns></returns>
        public static List<MinimalEmailMessage> GetMailList(DateTime? startDate, DateTime? endDate, string subject)
        {

            // Null dates fall back to the current local time, so with both dates null the query
            // runs from now to the same time tomorrow.
            DateTime start = startDate ?? DateTime.Now;
            DateTime end = endDate ?? DateTime.Now;

            // gmail api always excludes the end date so add one day to the end date 
            end = end.AddDays(1);

            // convert the dates to unix timestamp

            int convertedStarDate = (int)(start.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
            // Both bounds are whole seconds since the Unix epoch, taken in UTC. The before bound
            // is exclusive, so adding one day to the end date keeps messages from that date inside
            // the range; the bound moves 86400 seconds later.
            int convertedEndDate = (int)(end.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

            // subject query 
            string query = $"after: {convertedStarDate}, before: {convertedEndDate}, subject: { subject}";

            /// max results is the n messages to retrieve when list is called.
            /// gmail maximum value is 500 
            /// this code will loop to retrieve all of the messages on a particular page for a particular query (i.e. date range)
            /// we are using the max value to minimize the number of http calls 
            /// 
            int maxResults = 500;

            /// base types 
            List<Message> mailSummaryList = new List<Message>();

            // Runs in two stages: a normal paged listing, and, after an invalid_grant failure, a
            // token refresh followed by one complete repeat of the listing.
            try
            {
                // "me" means the account the shared service is authorized for. The call
                // dereferences service, so InitializeClient must have run first.
                UsersResource.MessagesResource.ListRequest request = service.Users.Messages.List("me");

                // The query uses Gmail search syntax; each page returns at most 500 ids.
                request.Q = query;
                request.MaxResults = maxResults;
                // Only messages carrying the INBOX label are listed.
                request.LabelIds = "INBOX";

                // Each pass fetches one page and then moves the page token forward.
                do
                {
                    try
                    {
                        // A page holds only message and thread ids; the message content is fetched
                        // later by GetMessage.
                        ListMessagesResponse response = request.Execute();


                        // null will be returned if there are no emails for a particular query 
                        if (response.Messages != null)
                        {
                            // Messages is null on an empty result, so nothing is added and the
                            // list can stay empty.
                            mailSummaryList.AddRange(response.Messages);
                        }

                        // A null or empty NextPageToken ends the loop. For example, 1,200 matches
                        // take three calls, returning 500, 500 and 200 ids.
                        request.PageToken = response.NextPageToken;
                    }
                    catch (Exception ex)
                    {
                        // an exception will only happen here if the app gets disconnected from the network while downloading attachments
                        if (ex is System.Net.Http.HttpRequestException || ex is WebException || ex is SocketException)
                        {
                            // Network-type failures are reported as AttachmentDownloadException,
                            // the type the download task watches for.
                            Helper.PrintExceptionToLog(ex, "There is a problem with the network connection");
                            // we will throw a different exception here to propogate back to the task 
                            throw new AttachmentDownloadException(ex.Message);
                        }
                        else if (ex.Message.Contains("invalid_grant"))
                        {
                            // The shared credential is cleared before the outer handler starts the
                            // refresh.
                            userCred = null;
                            throw ex;
                        }
                        else
                        {
                            Log.Error("   - An error occurred while iterating the pages of email messages");
                            string message = "An error occurred while iterating the pages of email messages";
                            Helper.PrintExceptionToLog(ex, message);

                            // Every other failure while paging becomes GmailPaginationException,
                            // carrying only the summary message.
                            throw new GmailPaginationException(message);
                        }
                    }
                }
                while (!String.IsNullOrEmpty(request.PageToken));
            }
            catch (Exception ex)
            {

                // The outer handler receives the translated exceptions from the inner catch and
                // rethrows fresh ones of the same type; only invalid_grant falls through to the
                // refresh path.
                if (ex is AttachmentDownloadException)
                {
                    // A fresh exception with the same message; the original stack is not carried
                    // along.
                    throw new AttachmentDownloadException(ex.Message);
                }
                else if (ex is System.Net.Http.HttpRequestException || ex is WebException || ex is SocketException)
                {
                    throw new AttachmentDownloadException(ex.Message);
                }
                else if (ex is GmailPaginationException)
                {
                    // Pagination failures from the first stage are not retried.
                    throw new GmailPaginationException(ex.Message);
                }

                // if unable to refresh the access token (manual revolve of tokens in account settings or other reasons)
                // redirect the user to the oauth flow to allow the user to sign in
                // obtain a new refresh token and run the desired task 
                try
                {
                    // An invalid_grant message (an expired or revoked refresh token) triggers a
                    // refresh with a 90-second consent window, a service rebuild, and one full
                    // repeat of the listing.
                    if (ex.Message.Contains("invalid_grant")) 
                    {
                        Log.Debug("   - Tokens have been revoked... put the user through the oauth flow to get new tokens");

                        // This may open the browser consent flow; consent and connection
                        // exceptions from it go to the handler at the end.
                        RefreshAccessToken(90000);


                        // we need to refresh the service to update the access token within the gmail service client 
                        service = GetGmailService();

                        // The service has been rebuilt with the new credential by this point, so
                        // the repeated listing uses the fresh token.
                        Log.Debug("   - Tokens succesfully acquired");
                        Log.Debug("   - Attempting to retrieve the email list one more time");

                        // A new request is built because the old one belongs to the previous
                        // service and may still hold a page token.
                        UsersResource.MessagesResource.ListRequest request = service.Users.Messages.List("me");

                        request.Q = query;
                        request.MaxResults = maxResults;
                        request.LabelIds = "INBOX";
                        // Pages collected before the failure are dropped, so ids are not
                        // duplicated in the result.
                        mailSummaryList.Clear();

                        do
                        {
                            try
                            {
                                // Same paging loop as the first stage: pages of up to 500 ids
                                // until the page token runs out.
                                ListMessagesResponse response = request.Execute();


                                // null will be returned if there are no emails for a particular query 
                                if (response.Messages != null)
                                {
                                    mailSummaryList.AddRange(response.Messages);
                                }

                                request.PageToken = response.NextPageToken;
                            }
                            catch (Exception e)
                            {
                                Log.Error("   - An error occurred while iterating the pages of email messages");
                                string message = "An error occurred while iterating the pages of email messages";
                                Helper.PrintExceptionToLog(e, message);

                                // During the repeat, every failure, network or not, becomes
                                // GmailPaginationException, and no further refresh is attempted.
                                throw new GmailPaginationException(message);
                            }
                        }
                        while (!String.IsNullOrEmpty(request.PageToken));
                  

                    }
                    else
                    {
                        // This branch covers any remaining error that is not invalid_grant.
                        Log.Error("   - An error occurred while retrieving the list of emails");

                        string message = "An error occurred while retrieving the list of emails";
                        Helper.PrintExceptionToLog(ex, message);

                        // The innermost exception's message is used for the connection exception
                        // thrown next.
                        ex = Helper.GetInnerMostException(ex);

                        throw new GmailApiConnectionException(ex.Message);

                    }
                }

                catch (Exception e)
                {
                    // Exceptions from the refresh and the repeat land here. A refused consent
                    // (access_denied) becomes GmailOauthFlowException; everything else, including
                    // GmailOauthFlowTimeout and the pagination and connection exceptions above, is
                    // rethrown unchanged.
                    if (e.Message.Contains("access_denied"))
                    {
                        Log.Debug("   - Encountered an access denied error retrieving the list of emails");

                        string message = "Encountered an access denied error retrieving the list of emails";
                        Helper.PrintExceptionToLog(e, message); ;
                        throw new GmailOauthFlowException(message);


                    }
                    else
                    {
                        throw e;
                    }
                    
                }
            }
            // Only the ids are kept; an empty search gives an empty list.
            return GetUidList(mailSummaryList);
        }

        /// <summary>
        /// Wraps each id in a MinimalEmailMessage tagged "GmailApi", which is the tag
        /// DownloadEmailBodyText checks before downloading anything.
        /// </summary>
        public static List<MinimalEmailMessage> GetUidList(List<Message> mailSummaryList)
        {
            List<MinimalEmailMessage> uidList = new List<MinimalEmailMessage>();

            foreach (Message email in mailSummaryList)
            {
                // The result keeps the order in which the pages returned the ids.
                uidList.Add(new MinimalEmailMessage("GmailApi", email.Id));
            }


            return uidList;
        }

        /// <summary>
        /// Downloads each listed message and its txt, json and csv attachments for one worker task,
        /// and reports progress once per email. Network loss and consent problems do not throw
        /// here: they set taskResult.Name and stop the loop, so the caller reads the outcome from
        /// the result. Access-denied and unclassified errors during token recovery are thrown
        /// instead. Emails finished before a stop remain in DownloadedEmails.
        /// </summary>
        public static async Task<DownloadTaskResult> DownloadEmailAttachments(
                                                                        int taskNumber,
                                                                        IProgress<int> progress, 
                                                                        List<MinimalEmailMessage> emailsList, 
                                                                        CancellationToken ct)
        {
            // Name works as the loop's state: IN_PROGRESS while working, then one of NETWORK_DOWN,
            // OAUTH_FLOW_TIMEOUT, OAUTH_FLOW_CANCELLED or SUCCESS at the end.
            DownloadTaskResult taskResult = new DownloadTaskResult();

            taskResult.Name = DownloadResult.Name.IN_PROGRESS;

            // A cancellation that is already requested before any work throws
            // OperationCanceledException; a later cancellation only breaks the loop.
            ct.ThrowIfCancellationRequested();

           

            MailMessageWrapper mailMsgWrapper = null;
            Message message = null;

            // Each task pauses half a second before its first request.
            await Task.Delay(500);

            /// for each email in the provided list 
            /// 1) download the email message
            /// 2) based on the list of desired attachments identified for this data source 
            ///     download each of the desired attachments
            /// 3) update the download progress bar 
            /// 

            foreach (MinimalEmailMessage email in emailsList)
            {

                // Used only as a log prefix. For example, message id abc on task 3 logs as abc_3;
                // requests still use the plain id.
                string emailId = email.Id + "_"  + taskNumber.ToString();

                /// CHECK FOR TASK CANCELLATION DUE TO USER ACTION - CLICKED STOP BUTTON 
                if (ct.IsCancellationRequested)
                {
                    // Cancellation breaks without changing Name, so the final check below still
                    // marks the task SUCCESS, with only the emails handled so far.
                    Log.Debug("   - " + emailId + " Task cancelled by user");
                    break;

                }



                /// CHECK FOR BAD NETWORK CONNECTION ISSUES
                if (taskResult.Name == DownloadResult.Name.NETWORK_DOWN)
                {
                    // These status checks run at the top of each iteration. The handlers below
                    // usually break on their own, so these checks act as a guard for any status
                    // left set.
                    Log.Debug("   - " + emailId + " Cancel task (download email message) - network is down");
                    break;
                }

                /// CHECK FOR BAD OAUTH FLOW ISSUES
                else if (taskResult.Name == DownloadResult.Name.OAUTH_FLOW_TIMEOUT)
                {
                    Log.Debug("   - " + emailId + " Cancel task (download email message) - user did not complete oauth flow in time");
                    break;
                }
                else if (taskResult.Name == DownloadResult.Name.OAUTH_FLOW_CANCELLED)
                {
                    // Covers a consent refusal recorded while the previous email's attachments
                    // were being downloaded.
                    Log.Debug("   - " + emailId + " Cancel task (download email message) - user cancelled oauth flow");
                    break;
                }


                
                try
                {
                    // A new wrapper is created for each email, so attachments from different
                    // messages never mix.
                    mailMsgWrapper = new MailMessageWrapper();

                    /// DOWNLOAD THE EMAIL 
                    message = GetMessage("me", email.Id);

                    // GetMessage has already retried once internally; a null result gets one more
                    // attempt after another 60 seconds.
                    if (message==null)
                    {
                        try
                        {
                            Log.Debug("   - " + emailId + " Downloading email message.... FAIL (network connection lost)");

                            // Task.Delay frees the thread during the wait, unlike the Thread.Sleep
                            // calls in GetMessage and in the synchronous version below.
                            await Task.Delay(60000);

                            // try downloading the email message again
                            message = GetMessage("me", email.Id);

                            // This line is logged even if the second attempt returns null; the
                            // null is handled after the try.
                            Log.Debug("   - " + emailId + " Attempting download again.... waiting 60 seconds.... SUCCESS");
                        }
                        catch(Exception e)
                        {
                            Log.Debug("   - " + emailId + " Attempting download again.... waiting 60 seconds.... FAIL (network connection lost)");

                            string message1 = "The connection to the Gmail server has been lost while downloading email " + email.Id;
                            Helper.PrintExceptionToLog(e, message1);
                            // A second failure marks the task NETWORK_DOWN and stops it.
                            taskResult.Name = DownloadResult.Name.NETWORK_DOWN;
                            break;
                        }
                      

                    }
                }
                catch (GmailApiConnectionException ex)
                {
                    // GetMessage raises this when its own retry still hit an HttpRequestException.
                    Log.Error("   - " + emailId + " Unable to download this email message as the network connection is down");

                    taskResult.Name = DownloadResult.Name.NETWORK_DOWN;
                    break;
                }
                catch (Exception ex)
                {
                    try
                    {
                        // GetMessage already refreshes on this text. Reaching this branch means
                        // the error surfaced anyway, so the refresh, the service rebuild and the
                        // download are tried once more.
                        if (ex.Message.Contains("Token has been expired or revoked")) 
                        {

                            Log.Debug("   - " + emailId + " Tokens have been revoked... put the user through the oauth flow to get new tokens");

                            // This may open the browser consent flow and block for up to 120
                            // seconds.
                            RefreshAccessToken(defaultTimeout);

                            // we need to refresh the service to update the access token within the gmail service client 
                            service = GetGmailService();
                            // If this fetch fails, the handler below classifies the failure.
                            message = GetMessage("me", email.Id);

                            Log.Debug("   - " + emailId + " Tokens succesfully acquired");
                        }
                        else
                        {
                            // For errors that are not token errors, access_denied and unclassified
                            // errors are rethrown into the handler below, while the two
                            // consent-flow outcomes set the status and stop the loop.
                            if (ex.Message.Contains("access_denied"))
                            {
                                Log.Error("   - " + emailId + " Encountered an access denied error while downloading the email message (and before refreshing the token)");
                               
                                // take network lost or consent flow lost/internal code error
                                throw ex;

                            }
                            else if (ex is GmailOauthFlowTimeout)
                            {
                                // GmailOauthFlowTimeout reaches here from the refresh that
                                // GetMessage ran internally.
                                Log.Error("   - " + emailId + " Exception while downloading emails - user did not complete oauth flow in time");
                                taskResult.Name = DownloadResult.Name.OAUTH_FLOW_TIMEOUT;
                                break;
                            }
                            else if (ex is GmailOauthFlowException)
                            {
                                // A consent the user closed or declined during GetMessage's
                                // refresh ends the task as cancelled.
                                Log.Error("   - " + emailId + " Exception while downloading emails - user cancelled out of oauth flow");
                                taskResult.Name = DownloadResult.Name.OAUTH_FLOW_CANCELLED;
                                break;
                            }
                            else
                            {
                                Log.Error("   - " + emailId + " Encountered an access denied error while downloading the email message (and before refreshing the token)");

                                // take network lost or consent flow lost/internal code error
                                throw ex;
                            }



                        }

                    }
                    catch (Exception e)
                    {
                        // our custom exceptions will be catched in the thread task
                        if (e is GmailOauthFlowException)
                        {
                            // This handler also catches whatever the recovery in the try above
                            // throws, not only the rethrown errors.
                            Log.Debug("   - " + emailId + " Looks like user cancelled out of the oauth flow");

                            string message1 = "Looks like user cancelled out of the oauth flow";
                            Helper.PrintExceptionToLog(e, message1);
                            taskResult.Name = DownloadResult.Name.OAUTH_FLOW_CANCELLED;
                            break;
                        }
                        else if (e is GmailOauthFlowTimeout)
                        {
                            Log.Debug("   - " + emailId + " User did not complete oauth flow in time");

                            string message1 = "User did not complete oauth flow in time";
                            Helper.PrintExceptionToLog(e, message1);
                            taskResult.Name = DownloadResult.Name.OAUTH_FLOW_TIMEOUT;
                            break;
                        }
                        else if (e.Message.Contains("access_denied"))
                        {
                            // A refused consent is raised as an exception here instead of being
                            // recorded as a status.
                            Log.Debug("   - " + emailId + " Encountered an access denied error while refreshing the token");

                            string message1 = "Encountered an access denied exception while downloading email ";
                            Helper.PrintExceptionToLog(e, message1);
                            throw new GmailOauthFlowException(message1);
                        }
                        else
                        {
                            // Any remaining error leaves the method as
                            // GmailApiConnectionException.
                            Log.Debug("   - " + emailId +  " Encountered an access denied error while refreshing the token");

                            // the catch in the thread will catch this exception
                            string message1 = "The connection to the Gmail server has been lost while downloading email ";
                            Helper.PrintExceptionToLog(e, message1);
                            // this should allow me to issue a task cancellation if the connection is lost
                            throw new GmailApiConnectionException(message1);
                        }
                    }

                }

               

                // message is set here by the first attempt, the delayed second attempt, or the
                // recovery path; a null falls to the else branch at the end.
                if (message != null)
                {

                    Log.Debug("   - " + emailId + " Downloading email message.... SUCCESS");

                    string receivedDate = null;

                    if (message.Payload != null)
                    {

                        if (message.Payload.Headers != null)
                        {
                            try
                            {
                                // GetSenderEmailAddress throws when the From header is missing, so
                                // it gets its own try. The subject and date lookups return null
                                // when their header is missing.
                                mailMsgWrapper.SenderEmailAddress = GetSenderEmailAddress(message.Payload.Headers);
                            }
                            catch (Exception ex)
                            {
                                Log.Error("   - " + emailId + " Error extracting email address from header.... FAIL");
                            }

                            // May be null when the message has no Subject header.
                            mailMsgWrapper.Subject = GetEmailSubjectLine(message.Payload.Headers);

                            // Kept as raw text; it is parsed just below.
                            receivedDate = GetEmailDate(message.Payload.Headers);
                        }
                    }

                    try
                    {
                        // A null or unparsable date is only logged and leaves ReceiveDate unset; a
                        // parsed value is converted to UTC.
                        mailMsgWrapper.ReceiveDate = DateTime.Parse(receivedDate).ToUniversalTime();
                    }
                    catch
                    {
                        Log.Error("   - " + emailId + " Extracting received date from email.... FAIL");
                    }

                    // Only the top-level parts are searched. A multipart message lists its
                    // attachments here, while a single-part message has Parts null.
                    IList<MessagePart> parts = null;

                    if (message.Payload != null)
                    { 
                        parts = message.Payload.Parts;
                    }
                    else
                    {
                        Log.Error("   - " + emailId + " Extracting payload from mmail message.... FAIL");
                    }

                    // Used only for logging; emails with no matching attachments are still saved.
                    int attachmentsDownloaded = 0;

                    Log.Debug("   - " + emailId + " Downloading email message attachment.... START");

                    if (parts != null)
                    {
                        // now we go thru each message and download desired attachments 
                        foreach (MessagePart part in parts)
                        {

                            /// CHECK FOR BAD NETWORK CONNECTION ISSUES
                            if (taskResult.Name == DownloadResult.Name.NETWORK_DOWN)
                            {
                                Log.Debug("   - " + emailId + " Cancel task (download email message attachment) - network is down");
                                break;
                            }


                            /// CHECK FOR BAD OAUTH FLOW ISSUES
                            else if (taskResult.Name == DownloadResult.Name.OAUTH_FLOW_TIMEOUT)
                            {
                                Log.Debug("   - " + emailId + " Cancel task (download email message attachment) - user did not complete oauth flow in time");
                                break;
                            }
                            else if (taskResult.Name == DownloadResult.Name.OAUTH_FLOW_CANCELLED)
                            {
                                Log.Debug("   - " + emailId + " Cancel task (download email message attachment) - user cancelled out of oauth flow");
                                break;
                            }

                            // Parts without a file name hold body text or nested parts and are
                            // skipped.
                            if (!String.IsNullOrEmpty(part.Filename))
                            {
                                // The match is a substring test on the lower-cased name, so
                                // "REPORT.CSV" qualifies, and so does any name that contains one
                                // of the three extensions anywhere.
                                string fileName = part.Filename.ToLower();

                                // only txt, json & csv attachments are downloaded
                                if (fileName.Contains(".txt") || fileName.Contains(".json") || fileName.Contains(".csv"))
                                {

                                    // Declared per part, so a failed download never leaves a
                                    // previous attachment in the variable.
                                    MessageAttachmentWrapper msgAttachWrapper = null;

                                    try
                                    {
                                        // This may wait 60 seconds or run a token refresh before
                                        // it returns or throws.
                                        msgAttachWrapper = GetEmailMessageAttachment(email, part);
                                    
                                        Log.Debug("   - " + emailId + " Downloading email message attachment {name}.... SUCCESS", part.Filename);

                                        attachmentsDownloaded++;
                                        // The wrapper holds the decoded text, so the caller does
                                        // not need another request.
                                        mailMsgWrapper.Attachs.Add(msgAttachWrapper);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A consent problem stops the attachment loop, and the
                                        // status it sets stops the email loop at the next
                                        // iteration's check.
                                        if (ex is GmailOauthFlowException)
                                        {
                                            taskResult.Name = DownloadResult.Name.OAUTH_FLOW_CANCELLED;
                                            break;
                                        }
                                        else if (ex is GmailOauthFlowTimeout)
                                        {
                                            taskResult.Name = DownloadResult.Name.OAUTH_FLOW_TIMEOUT;
                                            break;
                                        }
                                        else
                                        {
                                            // Any other failure is treated as a lost connection,
                                            // and the remaining parts of this email are skipped.
                                            if (taskResult.Name != DownloadResult.Name.OAUTH_FLOW_TIMEOUT && taskResult.Name != DownloadResult.Name.OAUTH_FLOW_CANCELLED)
                                            {
                                                Log.Debug("   - " + emailId + " Downloading email message attachment {name}.... FAIL", part.Filename);

                                                string message1 = "The connection to the Gmail server has been lost while downloading the attachments for email " + email.Id;
                                                Helper.PrintExceptionToLog(ex, message1);
                                                taskResult.Name = DownloadResult.Name.NETWORK_DOWN;
                                                break;
                                            }
                                        }
                                    }

                                    msgAttachWrapper = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.Debug("   - No payload parts (attachments) found on this email message....");
                    }

                    // An email with no matching attachments is only logged here; it is still
                    // stored below.
                    if (attachmentsDownloaded == 0)
                    {
                        Log.Debug("   - " + emailId + " No relevant attachments found for this email - skipping this email");
                    }

                    // save the email data
                    mailMsgWrapper.MinimalEmailMessage = email;

                    // Entries are keyed by message id. One entry is added for each email that was
                    // fetched, even when it had no attachments or the attachment loop stopped
                    // part-way on a failure.
                    taskResult.DownloadedEmails.Add(Tuple.Create(email.Id.ToString(), mailMsgWrapper));

                    receivedDate = null;
                    parts = null;

                }
                else
                {
                    /// CHECK FOR BAD OAUTH FLOW ISSUES
                    if (taskResult.Name != DownloadResult.Name.OAUTH_FLOW_TIMEOUT && taskResult.Name != DownloadResult.Name.OAUTH_FLOW_CANCELLED)
                    {
                        // A message still null after every attempt never arrived. Unless a consent
                        // status is already set, the task stops as NETWORK_DOWN.
                        taskResult.Name = DownloadResult.Name.NETWORK_DOWN;
                        Log.Debug("   - " + emailId + " Failed to retrieve the email message from the gmail account ");
                        break;
                    }
                }

                if (progress != null)
                {
                    // The progress unit is one email, so a bar sized to emailsList.Count fills
                    // once every email has been handled.
                    progress.Report(1);
                }
            };

            /// CHECK FOR BAD NETWORK CONNECTION ISSUES & OATH TIME OUT ISSUES
            if (taskResult.Name != DownloadResult.Name.NETWORK_DOWN && taskResult.Name != DownloadResult.Name.OAUTH_FLOW_TIMEOUT && taskResult.Name != DownloadResult.Name.OAUTH_FLOW_CANCELLED)
            {
                // Cancellation and normal completion both end as SUCCESS, while any failure status
                // set above is kept.
                taskResult.Name = DownloadResult.Name.SUCCESS;
            }
           
            return taskResult;
        }

        /// <summary>
        /// Synchronous single-email version of the download above, with the same retry and
        /// token-recovery steps. Every failure is thrown instead of being recorded as a status, and
        /// the 60-second pause uses Thread.Sleep, which blocks the calling thread. It returns the
        /// message id paired with the filled wrapper.
        /// </summary>
        public static Tuple<string, MailMessageWrapper> DownloadEmailAttachments(MinimalEmailMessage email)
        {

            MailMessageWrapper msgWrapper = new MailMessageWrapper();

            /// DOWNLOAD THE EMAIL 
            Message message = null;

            try
            {
                // GetMessage retries once internally before returning or throwing.
                message = GetMessage("me", email.Id);

                if (message == null)
                {
                    try
                    {
                        Log.Debug("   - Downloading email message.... FAIL (network connection lost)");

                        // Blocks the calling thread for the full minute.
                        Thread.Sleep(60000);
                        // try downloading the email message again
                        message = GetMessage("me", email.Id);

                        Log.Debug("   - Attempting download again.... waiting 60 seconds.... SUCCESS");
                    }
                    catch(Exception ex)
                    {
                        Log.Debug("   - Attempting download again.... waiting 60 seconds.... FAIL (network connection lost)");

                        string message2 = "The connection to the Gmail server has been lost while downloading email " + email.Id;
                        Helper.PrintExceptionToLog(ex, message2);
                        
                        // Thrown inside the try, then caught by the GmailApiConnectionException
                        // handler below and passed through unchanged.
                        throw new GmailApiConnectionException(message2);
                    }


                }
            }
            catch (GmailApiConnectionException ex)
            {
                // Keeps connection failures out of the classifying handler below, so they are not
                // rewrapped.
                throw ex;
            }
            catch (Exception ex)
            {
                try
                {
                    // Same recovery as the async version: refresh the token (possibly through the
                    // browser), rebuild the service, and fetch again.
                    if (ex.Message.Contains("Token has been expired or revoked"))
                    {

                        Log.Debug("   - Tokens have been revoked... put the user through the oauth flow to get new tokens");


                        RefreshAccessToken(defaultTimeout);

                        // we need to refresh the service to update the access token within the gmail service client 
                        service = GetGmailService();
                        message = GetMessage("me", email.Id);

                        Log.Debug("   - Tokens succesfully acquired");
                    }
                    else
                    {
                        // Both branches rethrow the original error into the handler below, which
                        // classifies it.
                        if (ex.Message.Contains("access_denied"))
                        {
                            Log.Error("   - Encountered an access denied error while downloading the email message (and before refreshing the token)");

                            // take network lost or consent flow lost/internal code error
                            throw ex;

                        }
                        else
                        {

                            Log.Error("   - Encountered an access denied error while downloading the email message (and before refreshing the token)");

                            // take network lost or consent flow lost/internal code error
                            throw ex;
                        }




                    }

                }
                catch (Exception e)
                {
                    // our custom exceptions will be catched in the thread task
                    if (e is GmailOauthFlowException)
                    {
                        Log.Debug("   - Looks like user cancelled out of the oauth flow");

                        string message1 = "Looks like user cancelled out of the oauth flow";
                        Helper.PrintExceptionToLog(e, message1);

                        // Consent-flow outcomes are rethrown as new exceptions with fixed
                        // messages.
                        throw new GmailOauthFlowException(message1);
                    }
                    else if (e is GmailOauthFlowTimeout)
                    {
                        Log.Debug("   - User did not complete oauth flow in time");

                        string message1 = "User did not complete oauth flow in time";
                        Helper.PrintExceptionToLog(e, message1);

                        throw new GmailOauthFlowTimeout(message1);
                    }
                    else if (e.Message.Contains("access_denied"))
                    {
                        // A refused consent becomes GmailOauthFlowException.
                        Log.Debug("   - Encountered an access denied error while refreshing the token");

                        string message1 = "Encountered an access denied exception while downloading email ";
                        Helper.PrintExceptionToLog(e, message1);

                        throw new GmailOauthFlowException(message1);
                    }
                    else
                    {
                        // Everything else is reported as a lost connection.
                        Log.Debug("   - Encountered an access denied error while refreshing the token");

                        // the catch in the thread will catch this exception
                        string message1 = "The connection to the Gmail server has been lost while downloading email ";
                        Helper.PrintExceptionToLog(e, message1);

                        // this should allow me to issue a task cancellation if the connection is lost
                        throw new GmailApiConnectionException(message1);
                    }
                }

            }



            // If the recovery fetch returned a message, processing continues here as well.
            if (message != null)
            {

                Log.Debug("   - Downloading email message.... SUCCESS");

                string receivedDate = null;

                if (message.Payload != null)
                {
                    // Here the whole header block shares one try, so a missing From header also
                    // skips the subject and date.
                    try
                    {
                        if (message.Payload.Headers != null)
                        {
                            msgWrapper.SenderEmailAddress = GetSenderEmailAddress(message.Payload.Headers);
                        }

                        // Runs even when Headers is null; the lookup then throws, and the catch
                        // below logs it.
                        msgWrapper.Subject = GetEmailSubjectLine(message.Payload.Headers);

                        receivedDate = GetEmailDate(message.Payload.Headers);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("   - Error extracting email address from header.... FAIL");
                    }

                }

                try
                {
                    // Unlike the async version, a missing date skips the parse entirely.
                    if (receivedDate != null)
                    {
                        msgWrapper.ReceiveDate = DateTime.Parse(receivedDate).ToUniversalTime();
                    }
                }
                catch
                {
                    Log.Error("   - Extracting received date from email.... FAIL");
                }

                // As in the async version, only the top-level parts are searched.
                IList<MessagePart> parts = null;

                if (message.Payload != null)
                {
                    parts = message.Payload.Parts;
                }
                else
                {
                    Log.Error("   - Extracting payload from mmail message.... FAIL");
                }


                // Used only for the log message below.
                int attachmentsDownloaded = 0;

                if (parts != null)
                {
                    // now we go thru each message and download desired attachments 
                    foreach (MessagePart part in parts)
                    {

                        if (!String.IsNullOrEmpty(part.Filename))
                        {
                            string fileName = part.Filename.ToLower();

                            // Same substring filter as the async version.
                            if (fileName.Contains(".txt") || fileName.Contains(".json") || fileName.Contains(".csv"))
                            {

                                MessageAttachmentWrapper msgAttachWrapper = null;

                                try
                                {

                                    // May retry once after a sleep or a token refresh.
                                    msgAttachWrapper = GetEmailMessageAttachment(email, part);

                                    Log.Debug("   - Downloading email message attachment {name}.... SUCCESS", part.Filename);

                                    attachmentsDownloaded++;

                                    msgWrapper.Attachs.Add(msgAttachWrapper);
                                }
                                catch (Exception ex)
                                {
                                    // Any attachment failure ends the whole call, and nothing
                                    // collected so far is returned.
                                    if (ex is GmailOauthFlowException)
                                    {
                                        throw new GmailOauthFlowException(ex.Message);
                                    }
                                    else if (ex is GmailOauthFlowTimeout)
                                    {
                                        throw new GmailOauthFlowTimeout(ex.Message);
                                    }
                                    else
                                    {
                                        Log.Debug("   - Downloading email message attachment {name}.... FAIL", part.Filename);

                                        string message1 = "The connection to the Gmail server has been lost while downloading the attachments for email " + email.Id;
                                        Helper.PrintExceptionToLog(ex, message1);
                                        // Network and unclassified attachment failures are
                                        // reported as a lost connection.
                                        throw new GmailApiConnectionException(message1);
                                    }


                                }

                                msgAttachWrapper = null;
                            }

                        }
                    };
                }
                else
                {
                    Log.Debug("   - No payload parts (attachments) found on this email message....");
                }

                if (attachmentsDownloaded == 0)
                {
                    Log.Debug("   - No relevant attachments found for this email - skipping this email");
                }

                // save the email data
                msgWrapper.MinimalEmailMessage = email;

                // The id is paired with the wrapper, in the same shape as the entries the async
                // version adds to DownloadedEmails.
                return Tuple.Create(email.Id.ToString(),msgWrapper);

            }
            else
            {
                // Reached when the attempts produced no message; this is treated as a lost
                // connection.
                string message1 = "Failed to retrieve the email message from the gmail account ";
                Log.Debug("   - Failed to retrieve the email message from the gmail account ");
                throw new GmailApiConnectionException(message1);
            }


        }

        /// <summary>
        /// Fetches a message and returns its plain body text, decoded from base64url. It returns
        /// null when the email is not a Gmail API message, has no id, or has no decodable body. The
        /// download and recovery steps match DownloadEmailAttachments. Errors while extracting the
        /// text are logged and swallowed, so the method returns whatever body holds at that point.
        /// </summary>
        public static string DownloadEmailBodyText(MinimalEmailMessage email)
        {
            string body = null;
            Message message = null;

            // Emails fetched by another protocol, or with no id, skip everything and return null.
            if (email.Protocol == "GmailApi" && email.Id != null) 
            {
                // The sender address is read into this wrapper, but only the body string is
                // returned.
                MailMessageWrapper msgWrapper = new MailMessageWrapper();

                try
                {
                    Log.Debug("   - Downloading email message (body text).... START");

                    // GetMessage makes its own retry before this method's extra attempt.
                    message = GetMessage("me", email.Id);


                    if (message == null)
                    {
                        try
                        {
                            Log.Debug("   - Downloading email message (body text).... FAIL (network connection lost)");

                            // Blocks the calling thread for a minute before the last attempt.
                            Thread.Sleep(60000);

                            // try downloading the email message again
                            message = GetMessage("me", email.Id);

                            Log.Debug("   - Attempting download message (body text) again.... waiting 60 seconds.... SUCCESS");
                        }
                        catch (Exception ex)
                        {
                            Log.Debug("   - Attempting download message (body text) again.... waiting 60 seconds.... FAIL (network connection lost)");
                            string message2 = "The connection to the Gmail server has been lost while downloading email message body text " + email.Id;
                            Helper.PrintExceptionToLog(ex, message2);


                            throw new GmailApiConnectionException(message2);
                        }
                    }

                }
                catch (GmailApiConnectionException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    try
                    {
                        // On an expired or revoked token, the refresh, the service rebuild and the
                        // fetch are repeated once.
                        if(ex.Message.Contains("Token has been expired or revoked") )
                        {

                            Log.Debug("   - Tokens have been revoked (message body text)... put the user through the oauth flow to get new tokens");


                            RefreshAccessToken(defaultTimeout);

                            // we need to refresh the service to update the access token within the gmail service client 
                            service = GetGmailService();
                            message = GetMessage("me", email.Id);

                            Log.Debug("   - Tokens succesfully acquired");
                        }
                        else
                        {
                           
                            // Every other error is rethrown into the classifying handler below.
                            Log.Error("   - Encountered an access denied error while downloading the email message body text (and before refreshing the token)");

                            // take network lost or consent flow lost/internal code error
                            throw ex;
                                                      
                        }

                    }
                    catch (Exception e)
                    {
                        // our custom exceptions will be catched in the thread task
                        if (e is GmailOauthFlowException)
                        {
                            Log.Debug("   - Looks like user cancelled out of the oauth flow (message body text)");

                            string message1 = "Looks like user cancelled out of the oauth flow (message body text)";
                            Helper.PrintExceptionToLog(e, message1);

                            // Consent-flow outcomes leave the method as fresh exceptions with
                            // fixed messages.
                            throw new GmailOauthFlowException(message1);
                        }
                        else if (e is GmailOauthFlowTimeout)
                        {
                            Log.Debug("   - User did not complete oauth flow in time (message body text)");

                            string message1 = "User did not complete oauth flow in time";
                            Helper.PrintExceptionToLog(e, message1);

                            throw new GmailOauthFlowTimeout(message1);
                        }
                        else
                        {
                            // Every remaining error is reported as a lost connection.
                            Log.Debug("   - Encountered an access denied error while refreshing the token (message body text)");

                            // the catch in the thread will catch this exception
                            string message1 = "The connection to the Gmail server has been lost while downloading email ";
                            Helper.PrintExceptionToLog(e, message1);

                            // this should allow me to issue a task cancellation if the connection is lost
                            throw new GmailApiConnectionException(message1);
                        }
                    }

                }

                // Any exception from here to the end is logged by the last handler, and the method
                // then returns whatever body holds.
                try
                {
                    // The sender address is read for logging only and is not returned.
                    if (message.Payload != null)
                    {

                        if (message.Payload.Headers != null)
                        {
                            try
                            {
                             
                                msgWrapper.SenderEmailAddress = GetSenderEmailAddress(message.Payload.Headers);
                            }
                            catch (Exception ex)
                            {
                                Log.Error("   - Error extracting email address from header.... FAIL");
                            }
                        }

                    }

                    Log.Debug("   - Downloading email message parts (body text).... START");

                    IList<MessagePart> parts = null;

                    if (message.Payload != null)
                    {
                        parts = message.Payload.Parts;
                    }

                    if (parts != null)
                    {
                        // now we go thru each message part and decode the body text
                        foreach (MessagePart part in parts)
                        {
                            // Only parts without a file name count as body, and only until a body
                            // has been found, so the first part that yields text is kept.
                            if (String.IsNullOrEmpty(part.Filename) && body == null)
                            {
                                // A part with no inline data may still supply text through its
                                // sub-parts just below.
                                if (part.Body.Data != null)
                                {
                                    // Body data is base64url (the URL- and filename-safe
                                    // alphabet). Mapping - to + and _ to / gives standard base64
                                    // for Convert.FromBase64String; for example "a-_b" becomes
                                    // "a+/b".
                                    String encodedDataString = part.Body.Data.Replace("-", "+").Replace("_", "/");
                                    byte[] encodedData = Convert.FromBase64String(encodedDataString);
                                    body = System.Text.Encoding.UTF8.GetString(encodedData);

                                }

                                // For a part that has its own sub-parts, the first sub-part's data
                                // is decoded and replaces any value taken from the part's own
                                // data.
                                if (part.Parts != null)
                                {
                                    // Only index 0 is read, so other sub-parts are ignored.
                                    String encodedDataString = part.Parts[0].Body.Data.Replace("-", "+").Replace("_", "/");
                                    byte[] encodedData = Convert.FromBase64String(encodedDataString);
                                    body = System.Text.Encoding.UTF8.GetString(encodedData);

                                }
                            }
                        }

                        // Logged even if no part produced any text and body is still null.
                        Log.Debug("   - Downloading email message parts (body text).... SUCCESS");
                    }
                    else
                    {
                        Log.Debug("   - Did not find any attachments on this email message");

                        Log.Debug("   - Look for email body text");

                        // With no parts, a single-part message keeps its body directly on the
                        // payload.
                        if (message.Payload != null)
                        {
                            if (message.Payload.Body != null)
                            {
                                if (message.Payload.Body.Data != null)
                                {

                                    try
                                    {
                                        // Same base64url to base64 mapping as above.
                                        String encodedDataString = message.Payload.Body.Data.Replace("-", "+").Replace("_", "/");
                                        byte[] encodedData = Convert.FromBase64String(encodedDataString);
                                        body = System.Text.Encoding.UTF8.GetString(encodedData);
                                    }
                                    catch(Exception e)
                                    {
                                        // A decode failure logs the raw data and leaves body null.
                                        Log.Error("   - Exception while encoding email body text (may be html encoded email)");

                                        Log.Error("-------------------------------------------------");
                                        Log.Error(message.Payload.Body.Data);
                                        Log.Error("-------------------------------------------------");
                                        Helper.PrintExceptionToLog(e, "Exception thrown while encoding email body text");
                                    }
                                }
                            }

                        }

                        Log.Debug("   - DEBUG");
                    }

                }
                catch (Exception ex)
                {
                    // Errors during extraction are not passed to the caller.
                    Log.Error("   - Encountered an exception while extracting the email body text");
                    Helper.PrintExceptionToLog(ex, "Encountered an exception while extracting the email body text");
                }
            }


            // This is null for non-Gmail emails, for messages without body data, and for any
            // extraction failure that happened before text was found.
            return body;

        }

        /// <summary>
        /// Fetches one message in full format through the shared service. On failure it makes
        /// exactly one more attempt: after a 60-second sleep for network errors; after clearing
        /// userCred, refreshing the token and rebuilding the service for an expired or revoked
        /// token; or right away for anything else. If the second attempt fails,
        /// HttpRequestException becomes GmailApiConnectionException and other types are rethrown.
        /// </summary>
        public static Message GetMessage(String userId, String messageId)
        {
            Message message = null;

            try
            {
                // Requires the shared service to have been created by an earlier GetGmailService
                // call.
                UsersResource.MessagesResource.GetRequest request = service.Users.Messages.Get(userId, messageId);
                // Full format is needed so that Payload.Headers and Parts are filled for the
                // header and attachment readers.
                request.Format = UsersResource.MessagesResource.GetRequest.FormatEnum.Full;

                // The first attempt returns directly; every failure goes to the recovery below.
                return request.Execute();
             }
            catch (Exception ex)
            {

                try
                {
                    // These are the exception types the HTTP stack raises when the connection
                    // drops.
                    if (ex is System.Net.Http.HttpRequestException || ex is WebException || ex is SocketException)
                    {
                        Helper.PrintExceptionToLog(ex, "There was a network connection issue while downloading this email");

                        Log.Debug("   - A network connection issue was detected.... ");

                        Log.Debug("   - Waiting 60 seconds before making another attempt to download this email message again.... ");

                        // if socket error then sleep for 60 seconds
                        Thread.Sleep(60000);
                    }
                    else if (ex.Message.Contains("Token has been expired or revoked"))
                    {
                        // The stale credential is dropped before the refresh so it is not reused.
                        userCred = null;
                        Log.Debug("   - The oauth token is either expired or revoked.... ");

                        // log the exception that was thrown 
                        Helper.PrintExceptionToLog(ex, "invalid_grant: token has been expired or revoked - attempting a refresh");

                        Log.Debug("   - Make an attempt to refesh the oauth token (email message download).... ");

                        // if the app was offline for more the 10 minutes the refresh might never have been done
                        // so the app has to try to re-refresh the access token
                        RefreshAccessToken(defaultTimeout);

                        // we need to refresh the service to update the access token within the gmail service client 
                        service = GetGmailService();
                        // From here on, service holds the instance built with the refreshed
                        // credential.
                        Log.Debug("   - Oauth token successfully refreshed");
                    }
                    else
                    {
                        // Unknown errors are logged and the download is still retried once, with
                        // no wait.
                        Log.Error("   - There was an unknown exception while retrieving the email message ");

                        Helper.PrintExceptionToLog(ex, "Encountered an unknown exception while downloading this email");

                    }
                  
                    Log.Debug("   - Attempting to download this email message again.... ");
                                      
                    // Built from the current service, which is a new instance if a refresh
                    // happened above.
                    UsersResource.MessagesResource.GetRequest request1 = service.Users.Messages.Get(userId, messageId);
                    request1.Format = UsersResource.MessagesResource.GetRequest.FormatEnum.Full;

                    // If this fails, the handlers below decide what the caller sees.
                    message = request1.Execute();

                    Log.Debug("   - Successfully downloaded this email message during second attempt.... ");

                    return message;
                    
                }
                catch (GmailServiceException e)
                {
                    // GmailServiceException can only come from the GetGmailService call in the
                    // refresh branch above.
                    Log.Error("   - An exception was while initializing the gmail service client (during retry download attempt)");
                    Helper.PrintExceptionToLog(e, "An exception was while initializing the gmail service client");
                    throw e;
                }
                // Will get thrown from RefreshAccessToken because of exceptions within the initial call 
                catch (GmailOauthFlowException e)
                {
                    // Consent-flow exceptions from RefreshAccessToken are logged and passed up
                    // unchanged.
                    Log.Error("   - An exception was thrown during the oauth flow (during retry download attempt)");
                    Helper.PrintExceptionToLog(e, "Exception thrown while authorizing (access token refresh) gmail user");

                    throw e;
                }
                catch (GmailOauthFlowTimeout e)
                {
                    Log.Error("   - An exception was thrown during the oauth flow (during retry download attempt)");
                    Helper.PrintExceptionToLog(e, "Exception thrown while authorizing (access token refresh) gmail user");
                    throw e;
                }
                // should be because of network connection still being down 
                catch (HttpRequestException e)
                {
                    // If the retry still fails at the HTTP level, the job ends as a connection
                    // loss.
                    Log.Error("   - Retry attempt failed as the network connection is still down");

                    string message1 = "The retry attempt failed - the network connection is still down - ending the email download job";
                    Helper.PrintExceptionToLog(e, message1);
                    throw new GmailApiConnectionException(message1);
                }
                catch (Exception e)
                {

                    // Any other error on the second attempt keeps its type.
                    Log.Error("   - An unknown exception was thrown during the retry download attempt");
                    throw e;

                }
            }   
        }

        /// <summary>
        /// Downloads one attachment by its AttachmentId and returns it as UTF-8 text together with
        /// the raw body object. Failure handling mirrors GetMessage: one retry after a 60-second
        /// sleep for network errors or a cancelled-task message, after a token refresh and service
        /// rebuild for an expired or revoked token, or immediately otherwise.
        /// </summary>
        public static MessageAttachmentWrapper GetEmailMessageAttachment(MinimalEmailMessage email, MessagePart part)
        {

            string attachId = null;
            MessageAttachmentWrapper messageAttachment = new MessageAttachmentWrapper();
            
            // The file name comes from the message part, since the attachment body returned by the
            // request carries none.
            messageAttachment.FileName = part.Filename;
         
            MessagePartBody attachPart = null;
            
            try
            {
                // The message part holds only an id for the attachment, so a second request
                // fetches the data.
                attachId = part.Body.AttachmentId;
                // Uses the shared service and the same "me" account as GetMessage.
                attachPart = service.Users.Messages.Attachments.Get("me", email.Id, attachId).Execute();
                
            }
            catch (Exception ex)
            {
                // A cancelled-task message is handled the same way as a network error.
                if (ex is System.Net.Http.HttpRequestException || ex is WebException || ex is SocketException || ex.Message.Contains("A task was cancelled"))
                {
                    Helper.PrintExceptionToLog(ex, "There was a network connection issue while downloading this email attachment");
                    Log.Debug("   - A network connection issue was detected.... ");

                    Log.Debug("   - Waiting 60 seconds before making another attempt to download this email attachment again.... ");

                    // if socket error then sleep for 60 seconds
                    Thread.Sleep(60000);

                }
                else
                {

                    // An expired or revoked token clears userCred, refreshes it (possibly through
                    // the browser) and rebuilds the service before the retry.
                    if (ex.Message.Contains("Token has been expired or revoked"))
                    {
                        userCred = null;
                        Log.Debug("   - The oauth token is either expired or revoked.... ");

                        // log the exception that was thrown 
                        Helper.PrintExceptionToLog(ex, "invalid_grant: token has been expired or revoked - attempting a refresh");

                        Log.Debug("   - Make an attempt to refesh the oauth token (email message attachment download).... ");

                        // if the app was offline for more the 10 minutes the refresh might never have been done
                        // so the app has to try to re-refresh the access token
                        RefreshAccessToken(defaultTimeout);

                        // we need to refresh the service to update the access token within the gmail service client 
                        service = GetGmailService();
                        Log.Debug("   - Oauth token successfully refreshed");
                    }
                    else
                    {
                        // Unknown errors are logged and the download is retried once with no wait.
                        Log.Error("   - There was an unknown exception while retrieving the email attachment (retry attempt) ");

                        Helper.PrintExceptionToLog(ex, "Encountered an unknown exception while downloading this email attachment");

                    }

                }
                   
                
                // attachId is reused, so the retry asks for the same attachment through the
                // possibly new service.
                try
                {
                    // Trying to download this attachment following an oath token refresh
                    // If the above code failed because of a network connection issue then a HttpRequest or API exception will be thrown back here

                    Log.Debug("   - Attempting to download this email attachment again.... ");
                    // If this fails, the handlers below decide what the caller sees.
                    attachPart = service.Users.Messages.Attachments.Get("me", email.Id, attachId).Execute();
                    Log.Debug("   - Successfully downloaded this email attachment during second attempt.... ");
                   
                   
                }
                catch (GmailServiceException e)
                {
                    Log.Error("   - An exception was while initializing the gmail service client (during retry download attempt)");
                    Helper.PrintExceptionToLog(e, "An exception was while initializing the gmail service client");
                    throw e;
                }
                // Will get thrown from RefreshAccessToken because of exceptions within the initial call 
                catch (GmailOauthFlowException e)
                {
                    Log.Error("   - An exception was thrown during the oauth flow (during retry download attempt)");
                    Helper.PrintExceptionToLog(e, "Exception thrown while authorizing (access token refresh) gmail user");
                    throw e;
                }
                catch (GmailOauthFlowTimeout e)
                {
                    Log.Error("   - An exception was thrown during the oauth flow (during retry download attempt)");
                    Helper.PrintExceptionToLog(e, "Exception thrown while authorizing (access token refresh) gmail user");
                    throw e;
                }
                // should be because of network connection still being down 
                catch (HttpRequestException e)
                {
                    // An HTTP failure on the second attempt is reported as a lost connection.
                    Log.Error("   - The email attachment download failed again (network connection is still down)");

                    string message = "The retry attempt failed - the network connection is still down - ending the email attachment download job";
                    Helper.PrintExceptionToLog(e, message);
                    throw new GmailApiConnectionException(message);
                   
                }
                catch (Exception e)
                {

                    Log.Error("   - An unknown exception was thrown during the retry attachment download attempt");
                    throw e;

                }

            }
            
            // The raw API object is kept alongside the decoded text.
            messageAttachment.GmailApiAttachment = attachPart;
            
            // Base64url to standard base64, as in DownloadEmailBodyText.
            String attachData = attachPart.Data.Replace('-', '+');
            attachData = attachData.Replace('_', '/');

            // The decoded bytes are the attachment's file content.
            byte[] data = Convert.FromBase64String(attachData);
            // The content is decoded as UTF-8 text, which suits the txt, json and csv files the
            // callers filter for.
            string fileData = System.Text.Encoding.UTF8.GetString(data);

            messageAttachment.ContentText = fileData;

            return messageAttachment;
        }

        /// <summary>
        /// Returns the address from the From header: the part between angle brackets when present,
        /// otherwise the whole value.
        /// </summary>
        public static string GetSenderEmailAddress(IList<MessagePartHeader> headers)
        {
            
            // Header names are matched case-sensitively. SingleOrDefault throws when more than one
            // From header exists; with none it gives null, and reading Value on the next line then
            // throws. Callers wrap this call in try blocks.
            MessagePartHeader headerSender = headers.SingleOrDefault(item => item.Name == "From");

            string senderEmail = headerSender.Value;

            if (senderEmail.Contains("<"))
            {
                // Splitting on both brackets turns "Name <addr>" into ["Name ", "addr", ""], and
                // index 1 is the address.
                senderEmail = senderEmail.Split('<', '>')[1];
            }
           
            return senderEmail;

        }

        public static string GetEmailSubjectLine(IList<MessagePartHeader> headers)
        {
            // Returns null when there is no Subject header; the header name is matched
            // case-sensitively.
            MessagePartHeader subject = headers.SingleOrDefault(item => item.Name == "Subject");

            return subject?.Value;

        }


        public static string GetEmailDate(IList<MessagePartHeader> headers)
        {

            // Returns the raw header text, or null when there is no Date header; callers parse it
            // with DateTime.Parse.
            MessagePartHeader date = headers.SingleOrDefault(item => item.Name == "Date");

            // An example of what this string looks like 
            // Wed, 20 Apr 2016 03:43:31 -0700

            // the issue is that not all email messages will have the same format 

            return date?.Value;

        }

        /// <summary>
        /// Reads the signed-in account's profile from the Gmail profile endpoint, passing the
        /// current access token as a query parameter, and deserializes the JSON into UserProfile.
        /// Any failure inside the try, including a non-success status, is logged and leaves as
        /// GmailUserProfileException.
        /// </summary>
        public static UserProfile GetUserProfile()
        {
            // AuthorizeUser runs with its default 120-second timeout. It is outside the try, so
            // its exceptions propagate with their own types.
            UserCredential cred = AuthorizeUser();

            UserProfile profile = null;

            try
            {
                // .Result blocks the calling thread until the response arrives.
                using (var client = new HttpClient())
                {
                    // Request a user profile
                    // https://www.googleapis.com/gmail/v1/users/userID/profile
                    var response = client.GetAsync("https://www.googleapis.com/gmail/v1/users/me/profile?access_token="  + cred.Token.AccessToken).Result;


                    if (response.IsSuccessStatusCode)
                    {

                        var responseContent = response.Content;
                        string responseString = responseContent.ReadAsStringAsync().Result;
                        // Fields missing from the JSON stay at their defaults in UserProfile.
                        profile = JsonConvert.DeserializeObject<UserProfile>(responseString);
                        
                    }
                    else
                    {
                        string message = "An error occurred while retrieving the user profile";

                        // Thrown inside the try, so the catch below logs it and rethrows a new
                        // GmailUserProfileException with the same message.
                        throw new GmailUserProfileException(message);

                    }

                }
            }
            catch (Exception ex)
            {
                string message = "An exception occurred while retrieving the user profile";

                Helper.PrintExceptionToLog(ex, message);

                // Only the message is carried over; the inner exception itself is left in the log.
                throw new GmailUserProfileException(ex.Message);

            }

            return profile;
        }

        /// <summary>
        /// Revokes the shared credential's tokens at the server and clears userCred on success. If
        /// the revocation fails or throws, it falls back to RefreshTokenAsync on the same
        /// credential, and a false or failing fallback ends in GmailAccessTokenException. userCred
        /// must have been set by an earlier AuthorizeUser call.
        /// </summary>
        public static void RevokeAccessToken()
        {
            Log.Debug(" - Attempting to revoke the user tokens");

            try
            {
                /// NOTE:   most times you are able to revoke the user tokens here without issue 
                ///         the exception below will occur if the tokens are more than 10 minutes old
                if (userCred.RevokeTokenAsync(CancellationToken.None).Result)
                {
                    Log.Debug(" - The tokens are now revoked");

                    userCred = null;
                }
                else
                {

                    string message = "An unknown error occurred while revoking the tokens";
                    // Thrown inside the try, so it also goes to the fallback below.
                    throw new GmailAccessTokenException(message);
                }

            }
            catch (Exception ex)
            {
                // Every failure of the revoke call takes this path.
                Log.Debug(" - There was a problem revoking tokens - let's try clearing the locally cached tokens");

                try
                {
                    // A true result here is logged as the cached tokens having been cleared.
                    if (userCred.RefreshTokenAsync(CancellationToken.None).Result)
                    {
                        Log.Debug(" - The locally cached tokens have been cleared");
                    }
                    else
                    {
                        string message = "An unknown error occurred while trying to clear the locally cached tokens";
                        throw new GmailAccessTokenException(message);
                    }
                }
                catch (Exception e1)
                {
                    string message1 = " - An unknown exception was thrown while trying to clear the locally cached tokens";
                    Helper.PrintExceptionToLog(e1, message1);
                    // The inner exception is logged, and the caller gets only the fixed message.
                    throw new GmailAccessTokenException(message1);
                }

            }

        }

        /// <summary>
        /// Builds a fresh GmailService whose HTTP client is set up by the user credential, so each
        /// request carries the bearer token and the library refreshes the token when it expires.
        /// Callers assign the result to the shared service field. Authorization errors propagate
        /// unchanged; only construction errors become GmailServiceException.
        /// </summary>
        public static GmailService GetGmailService()
        {

            // initialize a gmail service - used to download email messages 
            GmailService service = null;

            // May open the consent flow and wait up to 120 seconds if no cached token exists.
            UserCredential cred = AuthorizeUser();

            try
            {
                // The local service shadows the static field, so this method does not change
                // shared state itself.
                service = new GmailService(new BaseClientService.Initializer()
                {
                    HttpClientInitializer = cred
                });
            }
            catch (Exception ex)
            {
                

                string message = "An exception occurred while initializing the gmail service";
                Helper.PrintExceptionToLog(ex, message);

                ex = Helper.GetInnerMostException(ex);

                // Only the fixed message reaches the caller.
                throw new GmailServiceException(message);
            }

            return service;
        }

        /// <summary>
        /// Ensures a current credential through AuthorizeUser, which may run the consent flow
        /// within timeout ms, and then forces a token refresh. Consent and connection exceptions
        /// pass through. A JSON reader error is rethrown as the innermost exception. Every other
        /// failure, including a false refresh result, becomes GmailAccessTokenException with the
        /// innermost message, which InitializeClient treats as the cue to run the full consent
        /// flow.
        /// </summary>
        public static UserCredential RefreshAccessToken(int timeout = 120000)
        {

            // The credential returned here is the same shared object that AuthorizeUser returned.
            UserCredential cred = null;

            Log.Debug("   - Checking if access token needs refreshing...");

            // AuthorizeUser runs first inside this try, so its timeout and cancellation exceptions
            // reach the pass-through handlers below.
            try
            {
                
                // this is what initiates the oauth new authorization flow (user consent from oauth flow)
                cred = AuthorizeUser(timeout);

                // refresh the user token
                if (cred.RefreshTokenAsync(CancellationToken.None).Result)
                {
                    // The refresh replaces the access token on the shared credential.
                    Log.Debug(" - The access token is now refreshed");
                }
                else
                {
                    string message = "The access token has expired but we can’t refresh it";
                    Log.Error(" - " + message);

                    // Caught by the generic handler below and rewrapped as a new
                    // GmailAccessTokenException.
                    throw new GmailAccessTokenException(message);
                }

            }
            catch (GmailOauthFlowException ex)
            {
                // Consent, timeout and connection exceptions keep their types for the callers'
                // status mapping.
                throw ex;
            }
            catch (GmailOauthFlowTimeout ex)
            {
                throw ex;
            }
            catch (GmailApiConnectionException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {

                // Wrapped exceptions are unwrapped so the check and the message use the root
                // cause.
                Exception ex2 = Helper.GetInnerMostException(ex);

                // A JSON reader error at the root is rethrown as it is instead of being wrapped.
                if (ex2 is JsonReaderException)
                {
                    string message = "An exception occurred while refreshing the token (json exception)";
                    Log.Error(" - " + message);
                    Helper.PrintExceptionToLog(ex2, message);
                    throw ex2;
                }
                else
                {
                    string message = "An exception occurred while refreshing the token";
                    Log.Error(" - " + message);
                    Helper.PrintExceptionToLog(ex2, message);
                    ex2 = Helper.GetInnerMostException(ex);
                    // The caller gets the root cause's message inside GmailAccessTokenException.
                    throw new GmailAccessTokenException(ex2.Message);
                }
              
            }


            return cred;
        }

        /// <summary>
        /// Asks the OAuth revoke endpoint to revoke the current access token. It returns true on a
        /// success status and false otherwise. The cached token files and userCred are left as they
        /// are.
        /// </summary>
        public static bool RevokeUserTokenOauthApi()
        {
            bool isTokenRevoked = false;


            /// get the current user credentials
            UserCredential cred = AuthorizeUser();

            // https://developers.google.com/identity/protocols/OAuth2WebServer#callinganapi
            using (var client = new HttpClient())
            {
                // The token goes in the query string and the body is empty; .Result blocks until
                // the response arrives.
                HttpResponseMessage response = client.PostAsync("https://oauth2.googleapis.com/revoke?token=" + cred.Token.AccessToken, null).Result;

                if (response.IsSuccessStatusCode)
                {
                    isTokenRevoked = true;
                }
            }
            return isTokenRevoked;

        }

        /// <summary>
        /// Reports whether the current access token is past its expiry by the flow's clock. It only
        /// checks and does not refresh.
        /// </summary>
        public static bool IsAccessTokenExpired()
        {
            bool isExpired = false;

            // Getting the credential may itself start the consent flow if no token is cached.
            UserCredential cred = AuthorizeUser();
            

            // if the access token has expired 
            if (cred.Token.IsExpired(cred.Flow.Clock))
            {
                Log.Debug(" - The access token has expired, refreshing it");
                isExpired = true;
            }

            return isExpired;

        }

        /// <summary>
        /// Probes the profile endpoint with the current access token and reports any non-success
        /// status, such as a rejection after a revoke, as invalid. Transport errors are not caught
        /// and propagate to the caller.
        /// </summary>
        public static bool IsAccessTokenInvalid()
        {
            bool isInvalid = false;
            UserCredential cred = AuthorizeUser();                


            // check to see if accessToken was revoked 
            using (var client = new HttpClient())
            {
                var response = client.GetAsync("https://www.googleapis.com/gmail/v1/users/me/profile?access_token=" + cred.Token.AccessToken).Result;

                if (!response.IsSuccessStatusCode)
                {
                    isInvalid = true;
                }

            }

            return isInvalid;
        }

        // new version of above method used in new initialize method
        public static void GetUserProfileInfo()
        {
            // Sends the same profile request as IsAccessTokenInvalid, but a non-success status
            // throws GmailAccessTokenException, and the profile body is not read.
            UserCredential cred = AuthorizeUser();

            HttpResponseMessage response = null;

            // now use the new credentials object to determine if the access token is still valid - and retrieve the user profile info
            using (var client = new HttpClient())
            {
                response = client.GetAsync("https://www.googleapis.com/gmail/v1/users/me/profile?access_token="
                                           + cred.Token.AccessToken).Result;


                // A success status returns silently, with no result value.
                if (!response.IsSuccessStatusCode)
                {
                    string message = "The access token has expired but we can’t refresh it";

                    throw new GmailAccessTokenException(message);
                }

            }

        }

        /// <summary>
        /// Returns a one-item list holding "Inbox".
        /// </summary>
        public static IEnumerable<string> AddInboxToList()
        {
            List<string> list = new List<string>();
            list.Add("Inbox");


            return list;

        }



    }
}
