using App.Helpers;
using App.Helpers.Plugin;
using App.Helpers.Updater;
using Serilog;
using System;

namespace Example
{
    /// <summary>
    /// Downloads the updater service and one plug-in version from the update server
    /// (UPDATE_SERVER), unpacks the plug-in and prints the versions it reads.
    /// Usage: mono Example.exe &lt;plug-in version&gt;
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Only args[0] is read, and it is the plug-in version; with no argument this throws
        /// IndexOutOfRangeException before anything is downloaded.
        /// </summary>
        public static void Main(string[] args)
        {
            App.AppContext.InitializeLogger();
            UpdaterLoadHelper.CreateAllNeedFolders();

            UpdaterLoadHelper.LoadUpdaterExe();
            PluginLoadHelper.LoadPackagesZip(args[0]);
            // Unpacks the zip that LoadPackagesZip just wrote to TempPluginPackagesZipPath.
            ZipHelper.UnzipPackages(PluginPathHelper.TempPluginPackagesZipPath, PluginPathHelper.PluginLoadedFolder);

            Console.WriteLine($"Updater service: {UpdaterVersionHelper.GetInstallVersionServiceUpdater()}");
            Console.WriteLine($"Loaded plug-in: {PluginVersionHelper.GetLoadedVersion()}");
            // Flushes buffered events to every sink before the process ends.
            Log.CloseAndFlush();
        }
    }
}
