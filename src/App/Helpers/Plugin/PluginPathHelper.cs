using App.Helpers.IikoFront;
using App.Helpers.Updater;
using Serilog;
using System;
using System.IO;

namespace App.Helpers.Plugin
{
    public static class PluginPathHelper
    {
        public static string PluginFolder => Path.Combine(AppContext.UpdaterConfig.PluginsFolderPath, $"{"Resto.Front.Api.School"}");
        public static string PluginLoadedFolder => Path.Combine(UpdaterPathHelper.TempFolderPath, $"{"Resto.Front.Api.School"}");
        public static string TempPluginPackagesZipPath => Path.Combine(UpdaterPathHelper.TempFolderPath, $"plugin.{"Resto.Front.Api.School"}.zip");
        public static string PluginConfigsFolderPath => GetPluginConfigsFolderPath();


        private static string GetPluginConfigsFolderPath()
        {
            var configsFolder = IikoFrontPathHelper.SearchIikoPluginConfigsFolder();
            if (string.IsNullOrWhiteSpace(configsFolder))
            {
                return null;
            }
            var projectName = $"{"Resto.Front.Api.School"}";
            return Path.Combine(configsFolder, projectName);
        }

        public static void SendAllConfigsToSentry()
        {
            var configsFolder = PluginConfigsFolderPath;
            if (!Directory.Exists(configsFolder))
            {
                return;
            }
            foreach (var configPath in Directory.GetFiles(configsFolder))
            {
                Log.Warning("Plugin config {ConfigName}: {ConfigContent}", Path.GetFileName(configPath), File.ReadAllText(configPath));
            }
        }
    }
}
