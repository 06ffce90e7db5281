using System;

namespace PogoLT.Models.Parsing.Common
{
    /// <summary>
    /// Contains the TAG properties that represent metadata, that is specific for the email that contains a report.
    /// </summary>
    public class MessageFullTags
    {
        /// <summary>
        /// Gets or sets the message id.
        /// </summary>
        public string MessageId { get; set; }

        /// <summary>
        /// Gets or sets the email address of the sender.
        /// </summary>
        public string SenderEmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the 'Date' value in the message header from the email message that contained the file.
        /// </summary>
        public DateTime? DateEmailReceived { get; set; }

        /// <summary>
        /// Gets or sets the 'Subject' value in the message header from the email message that contained the file.
        /// </summary>
        public string EmailSubject { get; set; }
    }
}
