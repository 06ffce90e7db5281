namespace PogoLT.Models.Gmail
{
    /// <summary>
    /// Represents the JSON returned from the Gmail API users/me/profile endpoint
    /// </summary>
    public class UserProfile
    {
        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        public string emailAddress { get; set; }

        /// <summary>
        /// Gets or sets the messags totol.
        /// </summary>
        public string messagesTotal { get; set; }

        /// <summary>
        /// Gets or sets the thread total.
        /// </summary>
        public string threadsTotal { get; set; }

        /// <summary>
        /// Gets or sets the history id.
        /// </summary>
        public string historyId { get; set; }
    }
}
