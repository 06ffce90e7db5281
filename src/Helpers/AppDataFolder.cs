/*
 * Gives the path of a "pogolt" folder under the user's local application data, creating it on
 * every read so callers can write into it straight away.
 */
using System;
using System.IO;

namespace PogoLITE.Helpers
{
    class AppDataFolder
    {

        public static string appDataFolderPath
        {
            get {
                Directory.CreateDirectory(APP_DATA_FOLDER_PATH);
                return APP_DATA_FOLDER_PATH; 
            }
        }


        private static readonly string APP_DATA_FOLDER_PATH =  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "pogolt");
    }
}
