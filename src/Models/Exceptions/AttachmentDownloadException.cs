/*
 * Exception that carries only a message, passed straight to the base Exception.
 */
using System;

namespace PogoLITE.Models.Exceptions
{
    [Serializable]
    public class AttachmentDownloadException : Exception
    {
        public AttachmentDownloadException(string message)
            : base(message)
        {
        }
    }
}
