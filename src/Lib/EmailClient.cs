/*
 * Connects once to an IMAP server with stored credentials, searches the Inbox by subject and
 * sent-date range, and turns the results into lightweight message handles that are tagged "Imap".
 * The download methods then use those handles to fetch the plain-text body, or the text-like
 * attachments decoded as UTF-8, through the same shared client. InitializeClient must run before
 * any other call, because every method uses the static imapClient and the stored host and
 * credentials. When the server drops the connection during a download, the code waits 60 seconds,
 * reconnects with the stored values, reopens the Inbox and tries one more time before giving up.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;
using PogoLITE.Helpers;
using PogoLITE.Models;
using PogoLT.Models.Email;
using PogoLT.Models.Exceptions;
using PogoLT.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Serilog;
using System.Threading;

namespace PogoLITE.Lib
{
    static class EmailClient
    {
        /// <summary>
        /// One connection is shared by every method. The download retries reconnect this same
        /// instance rather than creating a new one.
        /// </summary>
        static ImapClient imapClient;
        /// <summary>
        /// The host and the two credential fields below are kept so the download retries can
        /// reconnect without the caller supplying them again.
        /// </summary>
        static string HostName = "imap.gmail.com";
        static string UserName = "";
        static string UserPass = "";
        /// <summary>
        /// Maps HResult codes to user-facing messages. It is filled by InitializeClient.
        /// </summary>
        static public Dictionary<int, string> NetworkConnectionErrors = new Dictionary<int, string>();

        /// <summary>
        /// Connects over implicit TLS on port 993 and authenticates. Any failure here propagates to
        /// the caller, and in that case the error map is not filled. Dictionary.Add throws on a key
        /// that already exists, so a second call in the same process would fail at the map entries
        /// after reconnecting.
        /// </summary>
        static public void InitializeClient(string imapServer, string userName, string userPass)
        {
            HostName = imapServer;
            UserName = userName;
            UserPass = userPass;

            imapClient = new ImapClient();
            imapClient.Connect(imapServer, 993, MailKit.Security.SecureSocketOptions.SslOnConnect);
            imapClient.Authenticate(userName, userPass);

            NetworkConnectionErrors.Add(-2146233088, "Your network connection has been idle for too long. Please restart Pogo LT to establish a new network connection.");
            NetworkConnectionErrors.Add(-2146232800, "Unable to access the account due to a failed connection attempt. Check your internet connection and restart Pogo LT.");
            NetworkConnectionErrors.Add(-2146233079, "Unable to access the account due to a closed network connection. Check your internet connection and restart Pogo LT.");
        }

        //startDate to endDate
        static public List<MinimalEmailMessage> GetMailList(DateTime? startDate, DateTime? endDate, string subject)
        {
            // A null bound becomes the current time. If both are null, the search covers messages
            // sent today.
            DateTime start = startDate ?? DateTime.Now;
            DateTime end = endDate ?? DateTime.Now;


            //Add an extra day to the endDate to cover the same day because it is always getting it up until before midnight - not inclusive of that entire day
            end = end.AddDays(1);

            IList<IMessageSummary> fetched = null;


            #region Current Query
            // IMAP SENTSINCE is inclusive and SENTBEFORE is exclusive, and both compare calendar
            // dates only. For example, start day 5 and end day 7 becomes SENTBEFORE day 8, which
            // matches messages sent on days 5 through 7. Subject matching is a substring test done
            // by the server.
            var query = SearchQuery.SubjectContains(subject)
                            .And(SearchQuery.SentSince(start))
                            .And(SearchQuery.SentBefore(end));
            #endregion


            try
            {
                // The Inbox is reopened read-only on every search, so the search never changes
                // message flags.
                imapClient.Inbox.Open(FolderAccess.ReadOnly);

                // Returns UIDs, which stay stable while the mailbox is open. The later GetBodyPart
                // calls rely on them.
                var uids = imapClient.Inbox.Search(query);

                // Only the metadata and the MIME structure are fetched here. BodyStructure is what
                // lets TextBody and Attachments be resolved later without downloading the full
                // message.
                fetched = imapClient.Inbox.Fetch(
                    uids, MessageSummaryItems.UniqueId
                    | MessageSummaryItems.InternalDate
                    | MessageSummaryItems.BodyStructure
                    | MessageSummaryItems.Envelope
                    );
            }
            catch (Exception ex)
            {
                // Each branch requires both the message text and the HResult to match. The last
                // two branches share an HResult and are told apart only by their message text. A
                // matched case is logged and replaced by an ImapConnectionException that carries a
                // user-facing message.
                if (ex.Message.Contains("The IMAP server has unexpectedly disconnected") && ex.HResult == -2146233088)
                {
                    string error = "Your network connection has been idle for too long. Please restart Pogo LT to establish a new network connection";
                    Helper.PrintExceptionToLog(ex, error);
                    throw new ImapConnectionException(error);
                }
                if (ex.Message.Contains("The ImapClient is not connected") && ex.HResult == -2146233079)
                {
                    string error = "Unable to access the account due to a closed network connection. Check your internet connection and restart Pogo LT.";
                    Helper.PrintExceptionToLog(ex, error);
                    throw new ImapConnectionException(error);
                }
                if (ex.Message.Contains("A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond") && ex.HResult == -2146232800)
                {
                    string error = "Unable to access the account due to a failed connection attempt. Check your internet connection and restart Pogo LT.";
                    Helper.PrintExceptionToLog(ex, error);
                    throw new ImapConnectionException(error);
                }
                if (ex.Message.Contains("An established connection was aborted by the software in your host machine") && ex.HResult == -2146232800)
                {
                    string error = "Your network connection has been lost (possibly due to Pogo LT being open for too long). Try restarting the app. Check your local firewall, anti-virus, and proxy configurations if the problem continues.";
                    Helper.PrintExceptionToLog(ex, error);
                    throw new ImapConnectionException(error);
                }

                // An exception that matches no branch is logged as "Unknown" and rethrown
                // unchanged.
                Helper.PrintExceptionToLog(ex, "Unknown");
                throw ex;
            }
           
            // This line is reached only when the fetch succeeded, so fetched is not null here. An
            // empty search yields an empty list.
            return GetUidList(fetched);
        }

        /// <summary>
        /// Wraps each summary in a handle whose Id is the UID string. The summary itself is kept on
        /// the handle so the download methods can resolve body parts without another fetch.
        /// </summary>
        static public List<MinimalEmailMessage> GetUidList(IList<IMessageSummary> mailSummaryList)
        {
            List<MinimalEmailMessage> messages = new List<MinimalEmailMessage>();

            foreach (var message in mailSummaryList)
            {
                MinimalEmailMessage minimalMessage = new MinimalEmailMessage("Imap", message.UniqueId.ToString());
                minimalMessage.ImapMessageSummary = message;
                messages.Add(minimalMessage);
            }

            return messages;
        }

        /// <summary>
        /// Returns null unless the handle came from GetMailList, which means the protocol is "Imap"
        /// and a summary is attached. Otherwise it returns the UID paired with a wrapper that holds
        /// the sender, the subject, the date and each downloaded attachment.
        /// </summary>
        static public Tuple<string, MailMessageWrapper> DownloadMailMessageBodyTextAndAttachments(MinimalEmailMessage email)
        {
            var messageInfo = email.ImapMessageSummary;
            if (email.Protocol == "Imap" && messageInfo != null)
            {
                MailMessageWrapper mailMessageWrapper = new MailMessageWrapper();

                BodyPartText text = messageInfo.TextBody;

                Encoding encoding = Encoding.GetEncoding("UTF-8");

                // Only attachment parts known from the fetched BodyStructure are visited. The
                // message body is not downloaded here.
                foreach (var attachment in messageInfo.Attachments)
                {
                    // A null file name becomes empty, so the attachment fails every extension test
                    // and is skipped. Matching is case-insensitive, and it checks for a substring
                    // rather than the ending, so a name like "x.csv.bak" also passes.
                    string fileName = (attachment.FileName ?? "").ToLower();
                    MessageAttachmentWrapper messageAttachmentWrapper = new MessageAttachmentWrapper();
                    if(fileName.Contains(".txt") ||
                        fileName.Contains(".json") ||
                        fileName.Contains(".csv"))
                    {
                        messageAttachmentWrapper.FileName = attachment.FileName.ToLower();

                        try
                        {
                            // Each attachment is fetched on its own by UID and part, so a failure
                            // affects only this attachment.
                            var mimeEntity = imapClient.Inbox.GetBodyPart(messageInfo.UniqueId, attachment);
                            messageAttachmentWrapper.MimeKitAttachment = mimeEntity;
                            // Attachments receives the raw MIME entity, while Attachs receives the
                            // wrapper that holds the decoded text. Both are added on success.
                            mailMessageWrapper.Attachments.Add(mimeEntity);


                            using (MemoryStream ms = new MemoryStream())
                            {
                                ((MimePart)mimeEntity).Content.DecodeTo(ms);
                                // The stream is rewound to the start so the reader sees all the
                                // decoded bytes.
                                ms.Position = 0;
                                List<String> lines = new List<string>();
                                using (StreamReader reader = new StreamReader(ms, encoding))
                                {
                                    messageAttachmentWrapper.ContentText = reader.ReadToEnd();
                                }
                            }

                            mailMessageWrapper.Attachs.Add(messageAttachmentWrapper);
                        }
                        catch (ImapProtocolException ex)
                        {
                            Log.Error(" - Failed downloading email attachment: mail server dropped the connection (possibly due to high load)");
                            Log.Error("   ----------------------------------------------------------------------------------------------------");
                            Log.Error("   - " + ex.GetType()?.ToString());
                            Log.Error("   - " + ex.Message);
                            if (ex.InnerException != null)
                            {
                                Log.Error("   - " + ex.InnerException.GetType()?.ToString());
                                Log.Error("   - " + ex.InnerException.Message);
                            }
                            try
                            {
                                Log.Debug(" - Attempting to download this email attachment again.... ");

                                Log.Debug("   - Waiting 60 seconds");
                                // The wait blocks the calling thread for the full minute before
                                // reconnecting.
                                Thread.Sleep(60000);
                                Log.Debug("   - Restoring the connection");
                                // The reconnect uses the host and credentials stored by
                                // InitializeClient. The Inbox has to be reopened because a new
                                // session has no selected folder.
                                imapClient.Connect(HostName, 993, MailKit.Security.SecureSocketOptions.SslOnConnect);
                                imapClient.Authenticate(UserName, UserPass);
                                imapClient.Inbox.Open(FolderAccess.ReadOnly);


                                Log.Debug("   - Downloading the email attachment");
                                var mimeEntity = imapClient.Inbox.GetBodyPart(messageInfo.UniqueId, attachment);
                                messageAttachmentWrapper.MimeKitAttachment = mimeEntity;
                                mailMessageWrapper.Attachments.Add(mimeEntity);
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    ((MimePart)mimeEntity).Content.DecodeTo(ms);
                                    ms.Position = 0;
                                    using (StreamReader reader = new StreamReader(ms, encoding))
                                    {
                                        messageAttachmentWrapper.ContentText = reader.ReadToEnd();
                                    }
                                }
                                mailMessageWrapper.Attachs.Add(messageAttachmentWrapper);

                                Log.Debug("   - Success ");
                                Log.Debug("   ----------------------------------------------------------------------------------------------------");
                            }
                            catch (Exception exx)
                            {
                                Log.Error(" - Second attempt to download the email attachment failed");
                                Log.Error("   - " + exx.GetType()?.ToString());
                                Log.Error("   - " + exx.Message);
                                if (exx.InnerException != null)
                                {
                                    Log.Error("   - " + exx.InnerException.GetType()?.ToString());
                                    Log.Error("   - " + exx.InnerException.Message);
                                }

                                Log.Error("   ----------------------------------------------------------------------------------------------------");
                                throw exx;
                            }
                           
                        }
                    }
                    else
                    {
                        // Debug.WriteLine is compiled only into DEBUG builds, so release builds
                        // skip these attachments silently.
                        Debug.WriteLine(" - skip attachment download - unnecessary attachment: " +
                           messageInfo.UniqueId.ToString() +
                           " filename: " + attachment.FileName);
                    }                                         
                }

                // DateTimeOffset.DateTime keeps the clock time and drops the offset.
                mailMessageWrapper.ReceiveDate = messageInfo.Date.DateTime;
                // Takes the first mailbox in From. If From has no mailboxes, Current is null and
                // reading Address below throws.
                var singleAddress = messageInfo.Envelope.From.Mailboxes;
                var senderAddress = singleAddress.GetEnumerator();
                senderAddress.MoveNext();
                var senderAddressKey = senderAddress.Current;

                mailMessageWrapper.SenderEmailAddress = senderAddressKey.Address;
                mailMessageWrapper.Subject = messageInfo.Envelope.Subject;

                mailMessageWrapper.MinimalEmailMessage = email;

                return new Tuple<string, MailMessageWrapper>(messageInfo.UniqueId.ToString(), mailMessageWrapper);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the handle is not an IMAP handle, when the server returns no entity,
        /// or when a non-protocol error is logged and swallowed by the final catch.
        /// </summary>
        static public string DownloadMailMessageBodyText(MinimalEmailMessage email)
        {
            string emailBody = null;
            if (email.Protocol == "Imap" &&
                email.ImapMessageSummary != null)
            {
                var messageInfo = email.ImapMessageSummary;
                BodyPartText text = messageInfo.TextBody;

                try
                {
                    Log.Debug(" - Downloading the report metadata from the email body.... ");
                    // The cast assumes the text body part decodes to a TextPart. Text gives the
                    // decoded string in the part's charset.
                    var entity = (TextPart)imapClient.Inbox.GetBodyPart(messageInfo.UniqueId, text);
                    if (entity != null)
                    {
                        emailBody = entity.Text;
                    }
                }
                catch(ImapProtocolException e)
                {
                    Log.Error(" - Failed downloading email text body: mail server dropped the connection (possibly due to high load)");
                    Log.Error("   ----------------------------------------------------------------------------------------------------");
                    Log.Error("   - " + e.GetType()?.ToString());
                    Log.Error("   - " + e.Message);
                    if (e.InnerException != null)
                    {
                        Log.Error("   - " + e.InnerException.GetType()?.ToString());
                        Log.Error("   - " + e.InnerException.Message);
                    }
                    try
                    {
                        Log.Debug(" - Attempting to download this email text body again.... ");

                        Log.Debug("   - Waiting 60 seconds");
                        Thread.Sleep(60000);
                        Log.Debug("   - Restoring the connection");
                        imapClient.Connect(HostName, 993, MailKit.Security.SecureSocketOptions.SslOnConnect);
                        imapClient.Authenticate(UserName, UserPass);
                        imapClient.Inbox.Open(FolderAccess.ReadOnly);

                        Log.Debug("   - Downloading the email attachment");
                        var entity = (TextPart)imapClient.Inbox.GetBodyPart(messageInfo.UniqueId, text);
                        emailBody = entity.Text;
                        Log.Debug("   - Success ");
                        Log.Debug("   ----------------------------------------------------------------------------------------------------");
                    }
                    catch(Exception ex)
                    {
                        Log.Error(" - Second attempt to download the email text body failed");
                        Log.Error("   - " + ex.GetType()?.ToString());
                        Log.Error("   - " + ex.Message);
                        if (ex.InnerException != null)
                        {
                            Log.Error("   - " + ex.InnerException.GetType()?.ToString());
                            Log.Error("   - " + ex.InnerException.Message);
                        }
                        
                        Log.Error("   ----------------------------------------------------------------------------------------------------");
                        // This rethrow leaves the method. The catch(Exception) clause below
                        // belongs to the same try, so it does not see exceptions thrown from this
                        // handler.
                        throw ex;
                    }
                    
                }
                catch(Exception ex)
                {
                    Log.Error(" - Failed downloading email text body");
                    Log.Error("   ----------------------------------------------------------------------------------------------------");
                    Log.Error("   - " + ex.GetType()?.ToString());
                    Log.Error("   - " + ex.Message);
                }
            }


            return emailBody;
        }

        /// <summary>
        /// Always returns a one-element sequence containing "Inbox", which matches the only folder
        /// the other methods open.
        /// </summary>
        static public IEnumerable<string> AddInboxToList()
        {
            var folders = new List<string>();
            folders.Add("Inbox");
            var enumerable = folders.AsEnumerable();
            return enumerable;

        }
    }
}
