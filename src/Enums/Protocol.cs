/*
 * Two protocol choices read as Protocol.Name; IMAP, as value 0, is the default.
 */
namespace PogoLT.Enums
{
    public class Protocol
    {
        public enum Name
        {
            IMAP,
            GMAILAPI
        }
    }
}
