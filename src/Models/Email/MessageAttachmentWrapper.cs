using Google.Apis.Gmail.v1.Data;
using MimeKit;

namespace PogoLT.Models.Email
{
    /// <summary>
    /// Container for IMAP/POP3 and GMAIL API attachments.
    /// IMAP/POP3 message objects use MimeKit objects.
    /// GMAIL API message objects use a dictionary of strings
    /// that need to be parsed separately.
    /// </summary>
    public class MessageAttachmentWrapper
    {
        public string FileName { get; set; }
        public MimeEntity MimeKitAttachment { get; set; }
        public MessagePartBody GmailApiAttachment { get; set; }
        public string AttachmentUtf8 { get; set; }
        public string ContentText { get; set; }
    }
}
