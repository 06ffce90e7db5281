/*
 * Configures the process-wide Serilog logger to write every level, verbose and up, to the console
 * and to daily rolling files in the app data folder.
 */
using System;
using PogoLITE;
using Serilog;

namespace PogoLITE.Helpers
{
    class Logger
    {
        /// <summary>
        /// Shared by both sinks; each line gets a millisecond timestamp with UTC offset, the level,
        /// the message and any exception.
        /// </summary>
        private readonly string LOG_TEMPLATE = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}";
        private string appDataPath = AppDataFolder.appDataFolderPath;
        /// <summary>
        /// Until an instance is built, the static Serilog Log writes nowhere; building a second one
        /// replaces the first configuration.
        /// </summary>
        public Logger() {
            
                Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                
                    .WriteTo.Console(outputTemplate: LOG_TEMPLATE)
                    .WriteTo.RollingFile(System.IO.Path.Combine(appDataPath, "log-{Date}.txt"),
                        outputTemplate: LOG_TEMPLATE,
                        fileSizeLimitBytes: 1073741824, retainedFileCountLimit:16)
                    .CreateLogger();
              
        }
    }
}
