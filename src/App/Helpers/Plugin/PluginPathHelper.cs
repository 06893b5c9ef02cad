/*
 * Builds plugin folder paths from the updater config and the updater temp folder, and can copy
 * every plugin config file's text into the logs. Each property is recomputed on every read, so
 * PluginFolder resolves the config through AppContext each time.
 */
using App.Helpers.IikoFront;
using App.Helpers.Updater;
using Serilog;
using System.IO;

namespace App.Helpers.Plugin
{
    public static class PluginPathHelper
    {
        public static string PluginFolder => Path.Combine(AppContext.UpdaterConfig.PluginsFolderPath, Consts.PluginFolderName);
        public static string PluginLoadedFolder => Path.Combine(UpdaterPathHelper.TempFolderPath, Consts.PluginFolderName);
        public static string TempPluginPackagesZipPath => Path.Combine(UpdaterPathHelper.TempFolderPath, $"plugin.{Consts.PluginFolderName}.zip");
        /// <summary>
        /// Null when no configs folder can be found.
        /// </summary>
        public static string PluginConfigsFolderPath => GetPluginConfigsFolderPath();


        private static string GetPluginConfigsFolderPath()
        {
            var configsFolder = IikoFrontPathHelper.SearchIikoPluginConfigsFolder();
            if (string.IsNullOrWhiteSpace(configsFolder))
            {
                return null;
            }
            return Path.Combine(configsFolder, Consts.PluginFolderName);
        }

        public static void SendAllConfigsToSentry()
        {
            // Directory.Exists returns false for null, so a missing configs folder simply ends the
            // method.
            var configsFolder = PluginConfigsFolderPath;
            if (!Directory.Exists(configsFolder))
            {
                return;
            }
            foreach (var configPath in Directory.GetFiles(configsFolder))
            {
                // Logged at Warning so that the Sentry sink set up in AppContext sends each file
                // as an event. The full text of every file is included, whatever its size.
                Log.Warning("Plugin config {ConfigName}: {ConfigContent}", Path.GetFileName(configPath), File.ReadAllText(configPath));
            }
        }
    }
}
