/*
 * Runs shell commands through a hidden cmd process and builds InstallUtil command lines that
 * install or uninstall Windows services. Run writes the command to cmd's standard input and then
 * writes exit, so each call is its own short-lived shell.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace App.Helpers
{
    public static class CmdHelper
    {
        private const string CmdUtilName = @"cmd";
        private const string ExitCommand = @"exit";
        private const string InstallUtilPath = @"Microsoft.NET/Framework/v4.0.30319/InstallUtil.exe";
        /// <summary>
        /// Points to the .NET Framework 4 InstallUtil under the Windows folder, and is resolved
        /// again on each use.
        /// </summary>
        private static string InstallUtil => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), InstallUtilPath);

        public static void Run(string command)
        {
            using (var process = Process.Start(new ProcessStartInfo
            {
                FileName = CmdUtilName,
                WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows),

                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,

                CreateNoWindow = true,
                ErrorDialog = false,
                WindowStyle = ProcessWindowStyle.Hidden,
            }))
            {
                // Output and error are read asynchronously with no handlers attached. A chatty
                // command therefore cannot fill the pipe buffers and stall cmd.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                process.StandardInput.WriteLine(command);
                // Without exit the shell would keep waiting for input, and only the timeout would
                // end the wait.
                process.StandardInput.WriteLine(ExitCommand);
                // Waits at most 120000 ms (two minutes). The return value is ignored, so Run
                // returns normally even if the command is still running.
                process.WaitForExit(120000);
                process.Close();
            }
        }

        public static void RunInstallService(string path)
        {
            // Both the InstallUtil path and the target path are quoted, so paths with spaces stay
            // single arguments.
            Run("\"" + InstallUtil + "\" \"" + path + "\"");
        }

        public static void RunUninstallService(string path)
        {
            Run("\"" + InstallUtil + "\" \"" + path + "\" /uninstall");
        }
    }
}
