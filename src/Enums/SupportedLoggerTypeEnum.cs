/*
 * Logger types, including MANUAL; UNKNOWN, as value 0, is the default for an unset field.
 */
namespace PogoLT.Enums
{
    public class SupportedLoggerTypeEnum
    {
        public enum Name
        {
            UNKNOWN,
            FT2,
            FT2E,
            FT2L,
            FT2UL,
            HAIER,
            CFD50,
            MANUAL
        }
    }
}
