/*
 * Tests for the process and service helpers, run on Linux. Copies of /bin/sleep are started under
 * the file names the helpers search for, so the process list built from /proc shows them with
 * those names and pids. Commands the helpers hand to cmd are checked by reading back the file
 * named by the CMD_LOG variable, one line per command.
 */
using App.Helpers.IikoFront;
using App.Helpers.Plugin;
using App.Helpers.Updater;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// Needs the stand-in cmd of stubs/ on PATH.
    /// </summary>
    [Collection(TestEnvironment.Name)]
    public class ProcessTests
    {
        /// <summary>
        /// Copying sleep to the path makes both the process name and the first word of its command
        /// line match what the helpers look for.
        /// </summary>
        private static Process StartSleep(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy("/bin/sleep", path, true);
            var process = Process.Start(new ProcessStartInfo(path, "60") { UseShellExecute = false });
            // 200 ms gives the new process time to appear in /proc before a helper lists
            // processes.
            Thread.Sleep(200);
            return process;
        }

        private static string UseCmdLog()
        {
            // A new log file for each test keeps commands from earlier tests out of the lines
            // compared.
            var log = Path.Combine(TestEnvironment.Folder("cmd"), Guid.NewGuid() + ".log");
            Environment.SetEnvironmentVariable("CMD_LOG", log);
            return log;
        }

        [Fact]
        public void FindsAndStopsThePluginHostProcess()
        {
            // Before any host process is started, the helper reports no running plug-in and the id
            // -1.
            Assert.False(PluginProcessHelper.PluginRun);
            Assert.Equal(-1, PluginProcessHelper.PluginProcessId);

            using (var host = StartSleep(Path.Combine(TestEnvironment.Root, "Resto.Front.Api.School", "Resto.Front.Api.Host")))
            {
                // The search is expected to find the copy by name and record its pid, which
                // PluginProcessHelper.PluginProcessId then returns.
                Assert.True(PluginProcessHelper.CheckAccessWin32ProcessInstances());
                Assert.True(PluginProcessHelper.PluginRun);
                Assert.Equal(host.Id, PluginProcessHelper.PluginProcessId);

                PluginProcessHelper.KillPluginProcessAndWaitExit();
                // The helper's kill has to end the process within five seconds.
                Assert.True(host.WaitForExit(5000));
            }
        }

        [Fact]
        public void TellsWhetherIikoFrontRuns()
        {
            Assert.False(IikoFrontProcessHelper.IsFrontRun);
            using (var front = StartSleep(Path.Combine(TestEnvironment.Root, "iikoFront.Net")))
            {
                Assert.True(IikoFrontProcessHelper.IsFrontRun);
                // The copy is killed so it does not keep sleeping for 60 seconds after the test
                // ends.
                front.Kill();
            }
        }

        [Fact]
        public void InstallsAndStartsTheUpdaterServices()
        {
            var log = UseCmdLog();

            UpdaterInstallHelper.InstallAndRunUpdater();
            UpdaterInstallHelper.InstallAndRunPluginUpdater();

            // The expected order is install then start for the updater service, then the same two
            // steps for the plug-in updater.
            Assert.Equal(new[]
            {
                $"\"Microsoft.NET/Framework/v4.0.30319/InstallUtil.exe\" \"{UpdaterPathHelper.UpdaterExePath}\"",
                "Sc start Resto.Front.Api.School.UpdaterService",
                $"\"Microsoft.NET/Framework/v4.0.30319/InstallUtil.exe\" \"{UpdaterPathHelper.PluginUpdaterExePath}\"",
                "Sc start Resto.Front.Api.School.PluginService"
            }, File.ReadAllLines(log));
        }

        [Fact]
        public void StopsUninstallsAndDeletesTheUpdaterService()
        {
            var log = UseCmdLog();
            using (var service = StartSleep(UpdaterPathHelper.UpdaterExePath))
            {
                // The helper is expected to stop the running exe, run its uninstall (the last
                // logged command) and delete the file.
                UpdaterProcessHelper.KillAndDeleteUpdaterProcess();

                Assert.True(service.HasExited);
                Assert.False(File.Exists(UpdaterPathHelper.UpdaterExePath));
                Assert.EndsWith($"\"{UpdaterPathHelper.UpdaterExePath}\" /uninstall", File.ReadAllText(log).Trim());
            }
        }
    }
}
