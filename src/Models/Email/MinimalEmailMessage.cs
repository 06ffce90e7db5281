using MailKit;

namespace PogoLT.Models.Email
{
    /// <summary>
    /// Represents an email message with malformed content-type header. Basically
    /// a placeholder object so that the entire messag module can commence
    /// rather than crashing when data content types are incorrect.
    /// </summary>
    public class MinimalEmailMessage
    {
        public MinimalEmailMessage(string protocol, string id)
        {
            Protocol = protocol;
            Id = id;
        }

        public string Protocol { get; set; }
        public string Id { get; set; }
        public IMessageSummary ImapMessageSummary { get; set; }
    }
}
