/*
 * Report kinds, automated or manual; UNKNOWN, as value 0, is the default for unset fields.
 */
namespace PogoLT.Enums
{
    public class RalroraReportTypeEnum
    {
        public enum Name
        {
            UNKNOWN,
            AUTOMATED,
            MANUAL
        }
    }
}
