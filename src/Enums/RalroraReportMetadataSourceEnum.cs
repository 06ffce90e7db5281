/*
 * Sources of report metadata; UNKNOWN, as value 0, is the default for unset fields.
 */
namespace PogoLT.Enums
{
    public class RalroraReportMetadataSourceEnum
    {
        public enum Name
        {
            UNKNOWN,
            EMAIL_BODY_TEXT,
            JSON_ATTACHMENT
        }
    }
}
