// Stand-in for the Syroot.Windows.IO.KnownFolders package (not served here): only the members
// Pogo LT calls. KnownFolders.Downloads.Path is this user's Downloads folder on this machine.
using System;

namespace Syroot.Windows.IO
{
    public class KnownFolder
    {
        public KnownFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public static class KnownFolders
    {
        public static KnownFolder Downloads => new KnownFolder(System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"));
    }
}
