/*
 * Stops and removes an updater executable in three steps. It first uninstalls the executable's
 * service with InstallUtil. It then kills any process still running from that exact file. Finally
 * it deletes the file. The two public wrappers supply the updater path and the plugin updater
 * path.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace App.Helpers.Updater
{
    public static class UpdaterProcessHelper
    {
        public static void KillAndDeletePluginUpdaterProcess()
        {
            KillAndDeleteProcess(UpdaterPathHelper.PluginUpdaterExePath);
        }
        public static void KillAndDeleteUpdaterProcess()
        {
            KillAndDeleteProcess(UpdaterPathHelper.UpdaterExePath);
        }
        public static void KillAndDeleteProcess(string processModulePath)
        {
            CmdHelper.RunUninstallService(processModulePath);

            // The name filter is a cheap substring test against the full path. Reading MainModule
            // then confirms the exact file. That read fails for processes this account cannot
            // open, and those are logged and skipped.
            Process.GetProcesses()
                .Where(item => processModulePath.Contains(item.ProcessName))
                .Where(item =>
                {
                    try
                    {
                        // The comparison is ordinal and case-sensitive, so a process started
                        // through a path with different casing does not match.
                        return item.MainModule.FileName == processModulePath;
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Failed to get executable file name for process {Process}: {ErrorMessage}",
                                        item.ProcessName, ex.Message);
                        return false;
                    }
                })
                .ToList()
                .ForEach(item =>
                {
                    try
                    {
                        item.Kill();
                        // WaitForExit with no timeout blocks until the process ends.
                        item.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Failed to kill process for executable {Process}: {ErrorMessage}",
                                  item.MainModule.FileName, ex.Message);
                    }
                });

            // Runs after the kills, once a running executable has let go of the file. A file that
            // is still locked makes File.Delete throw to the caller.
            if (File.Exists(processModulePath))
            {
                File.Delete(processModulePath);
            }
        }
    }
}
