/*
 * Message-only exception; its constructor hands the text to Exception.
 */
using System;

namespace PogoLITE.Models.Exceptions
{
    [Serializable]
    public class ParsingException : Exception
    {
        public ParsingException(string message)
            : base(message)
        {
        }
    }
}
