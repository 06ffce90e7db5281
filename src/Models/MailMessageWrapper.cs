using MimeKit;
using PogoLT.Models.Email;
using System;
using System.Collections.Generic;

namespace PogoLITE.Models
{
    /// <summary>
    /// Represents one downloaded report email: its sender, subject, date and attachments (IMAP or Gmail API).
    /// </summary>
    public class MailMessageWrapper
    {
        public MailMessageWrapper()
        {
            Attachments = new List<MimeEntity>();
            Attachs = new List<MessageAttachmentWrapper>();
        }

        public string SenderEmailAddress { get; set; }
        public string Subject { get; set; }
        public DateTime ReceiveDate { get; set; }
        public MinimalEmailMessage MinimalEmailMessage { get; set; }
        public List<MimeEntity> Attachments { get; set; }
        public List<MessageAttachmentWrapper> Attachs { get; set; }
    }
}
