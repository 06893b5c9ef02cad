/*
 * Installs an updater executable as a Windows service with InstallUtil and then starts it with sc,
 * naming the service after Consts.PluginFolderName. Both commands run through CmdHelper.Run, which
 * reports no result, so neither method learns whether the service actually started.
 */
namespace App.Helpers.Updater
{
    public static class UpdaterInstallHelper
    {
        public static string PluginServiceName => $"{Consts.PluginFolderName}.PluginService";
        public static string UpdaterServiceName => $"{Consts.PluginFolderName}.UpdaterService";


        public static void InstallAndRunPluginUpdater()
        {
            CmdHelper.RunInstallService(UpdaterPathHelper.PluginUpdaterExePath);
            CmdHelper.Run(@"Sc start " + PluginServiceName);
        }

        public static void InstallAndRunUpdater()
        {
            CmdHelper.RunInstallService(UpdaterPathHelper.UpdaterExePath);
            CmdHelper.Run(@"Sc start " + UpdaterServiceName);
        }
    }
}
