/*
 * Reports the FileVersion of the installed updater and plugin updater executables, or null when
 * the file does not exist. FileVersion can also be null for an executable that has no version
 * resource.
 */
using System.Diagnostics;
using System.IO;

namespace App.Helpers.Updater
{
    public static class UpdaterVersionHelper
    {

        public static string GetInstallVersionServiceUpdater()
        {
            if (File.Exists(UpdaterPathHelper.UpdaterExePath))
            {
                return FileVersionInfo.GetVersionInfo(UpdaterPathHelper.UpdaterExePath).FileVersion;
            }
            else
            {
                return null;
            }
        }

        public static string GetInstallVersionPluginUpdater()
        {
            if (File.Exists(UpdaterPathHelper.PluginUpdaterExePath))
            {
                return FileVersionInfo.GetVersionInfo(UpdaterPathHelper.PluginUpdaterExePath).FileVersion;
            }
            else
            {
                return null;
            }
        }
    }
}
