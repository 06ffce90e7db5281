/*
 * Move outcomes: MOVED, NEW_ENTRY, or a NOT_MOVED_ reason; UNKNOWN, as value 0, is the default.
 */
namespace PogoLT.Enums
{
    public class MovedResultEnum
    {
        public enum Name
        {
            UNKNOWN,
            NEW_ENTRY,
            NOT_MOVED_MISSING_LOCATION,
            NOT_MOVED_INVALID,
            NOT_MOVED_MANUAL,
            NOT_MOVED_DISTANCE,
            NOT_MOVED_ACCURACY,
            MOVED
        }
    }
}
