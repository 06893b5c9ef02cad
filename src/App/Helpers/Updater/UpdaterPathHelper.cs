/*
 * Derives every updater path from a single root, VersionControl, in the common application data
 * folder. Under that root, a folder named Consts.PluginFolderName holds UpdaterService.exe and the
 * logs, temp and PluginUpdater subfolders. Every property rebuilds its path on each read, so
 * nothing is cached.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace App.Helpers.Updater
{
    public static class UpdaterPathHelper
    {
        private const string PluginUpdaterExeName = @"PluginUpdaterService.exe";
        private const string PluginUpdaterFolder = @"PluginUpdater";
        private const string UpdaterExeName = @"UpdaterService.exe";
        private const string UpdaterPackagesZipName = @"UpdaterServicePackages.zip";
        private const string PluginUpdaterServicePackagesZipName = @"PluginUpdaterServicePackages.zip";

        private const string RootFolderName = @"VersionControl";
        /// <summary>
        /// Used to initialize a const, so Consts.PluginFolderName must itself be a compile-time
        /// constant.
        /// </summary>
        private const string ServiceFolderName = Consts.PluginFolderName;
        private const string LogsFolderName = @"logs";
        private const string TempFolderName = @"temp";

        public static string UpdaterExePath => Path.Combine(ServiceFolderPath, UpdaterExeName);
        public static string TempUpdaterPackagesZipPath => Path.Combine(TempFolderPath, UpdaterPackagesZipName);
        public static string TempPluginUpdaterPackagesZipPath => Path.Combine(TempFolderPath, PluginUpdaterServicePackagesZipName);

        public static string PluginUpdaterExePath => Path.Combine(PluginUpdaterPath, PluginUpdaterExeName);

        public static string ServiceLogsFolderPath => Path.Combine(ServiceFolderPath, LogsFolderName);
        public static string PluginUpdaterPath => Path.Combine(ServiceFolderPath, PluginUpdaterFolder);
        /// <summary>
        /// On a typical Windows install this is C:\ProgramData\VersionControl, which makes
        /// UpdaterExePath C:\ProgramData\VersionControl\&lt;plugin folder&gt;\UpdaterService.exe.
        /// </summary>
        public static string RootFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), RootFolderName);
        public static string ServiceFolderPath => Path.Combine(RootFolderPath, ServiceFolderName);
        public static string CurrentLogFilePath
        {
            get
            {
                var processName = Process.GetCurrentProcess().ProcessName;

                // Produces a date-first name such as dd.MM.yyyy_UpdaterService.log for a process
                // named UpdaterService, using the local date at the moment of the read.
                return Path.Combine(ServiceLogsFolderPath, $"{DateTime.Now:dd.MM.yyyy}_{processName}.log");
            }
        }
        public static string TempFolderPath => Path.Combine(ServiceFolderPath, TempFolderName);
    }
}
