/*
 * Runs the start's update check against a local Python server, started for each case on port 8478
 * and offering the given version. It then checks what the check printed and whether it recorded
 * that version. A newer offer must print the version and installer address, and an equal one must
 * print nothing.
 */
using PogoLITE.Helpers;
using PogoLT.Models.App;
using PogoLT.UI;
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace PogoLT.Tests
{
    /// <summary>
    /// The start's update check against the update service's stand-in (stubs/update-standin), started here
    /// on the address that this test project's App.config names.
    /// </summary>
    public class UpdateCheckTests
    {
        [Theory]
        [InlineData("2.1.0.0", "Version 2.1.0.0 is available.\nhttps://updates.pogo.example/setup\n")]
        [InlineData("2.0.0.0", "")]
        public void TheStartPrintsANewerVersionAndItsInstaller(string offered, string printed)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent directories from the test output folder until one holds the server
            // script.
            while (!File.Exists(Path.Combine(root, "stubs", "update-standin", "server.py")))
            {
                // BaseDirectory ends with a separator, and GetDirectoryName on a trailing slash
                // returns the same folder, so trimming is needed to move up.
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            var start = new ProcessStartInfo("python3", Path.Combine(root, "stubs", "update-standin", "server.py")
                + " --port 8478 --version " + offered + " --uri https://updates.pogo.example/setup")
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process standIn = Process.Start(start))
            {
                // Blocks until the server prints its first line, so the request is not sent too
                // early.
                standIn.StandardOutput.ReadLine();
                TextWriter stdout = Console.Out;
                StringWriter output = new StringWriter();
                Console.SetOut(output);
                try
                {
                    ProductInfo productInfo = Program.CheckForUpdate(Helper.GetProductInfo(null, null));
                    // Carriage returns are removed so Windows line endings still match.
                    Assert.Equal(printed, output.ToString().Replace("\r", ""));
                    Assert.Equal(printed != "", productInfo.UpdateVersion == offered);
                }
                finally
                {
                    // Restoring the console and killing the server in finally keeps a failed
                    // assertion from leaving output redirected or the port taken.
                    Console.SetOut(stdout);
                    standIn.Kill();
                }
            }
        }
    }
}
