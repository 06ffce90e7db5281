/*
 * Download outcome states; IN_PROGRESS, as value 0, is the default for an unset field.
 */
namespace PogoLT.Enums
{
    public class DownloadResult
    {
        public enum Name
        {
            IN_PROGRESS,
            SUCCESS,
            NETWORK_DOWN,
            OAUTH_FLOW_TIMEOUT,
            OAUTH_FLOW_CANCELLED
    }
}
}
