using System;

namespace PogoLT.Models.Exceptions
{
    /// <summary>
    /// They're all different, so I'm just going to use the Microsoft standards and throw this for all,
    /// because there's not enough time to do an exception mannual by Google.
    /// </summary>
    [Serializable]
    public class GmailOauthFlowException : Exception
    {
        /// <summary>
        /// Carries just the message; any underlying cause must be written into it.
        /// </summary>
        public GmailOauthFlowException(string message)
            : base(message)
        {
        }
    }
}
