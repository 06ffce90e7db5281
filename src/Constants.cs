/*
 * Holds a shared constant: the number of minutes in one day, 24 × 60.
 */
namespace PogoLITE
{
    public class Constants
    {
        public const int MINUTES_IN_DAY = 1440;
    }
}
