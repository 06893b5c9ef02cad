/*
 * Reads the file version of the plugin in the loaded or installed plugin folder. The folder's
 * Manifest.xml names the plugin file. That file's FileVersion is returned, or null if the folder,
 * manifest, file name or file is missing.
 */
using System.Diagnostics;
using System.IO;
using App.Extensions;
using App.Models;

namespace App.Helpers.Plugin
{
    public static class PluginVersionHelper
    {
        public static string GetLoadedVersion()
        {
            return GetVersion(PluginPathHelper.PluginLoadedFolder);
        }

        public static string GetInstalledVersion()
        {
            return GetVersion(PluginPathHelper.PluginFolder);
        }

        private static string GetVersion(string pluginFolderPath)
        {
            var manifest = GetPluginManifest(pluginFolderPath);
            // GetPluginManifest returns an empty manifest when the folder or Manifest.xml is
            // absent, so this check covers those cases too.
            if (string.IsNullOrWhiteSpace(manifest.FileName))
            {
                return null;
            }
            var pluginPath = Path.Combine(pluginFolderPath, manifest.FileName);
            // FileVersion can itself be null when the file carries no version resource.
            return File.Exists(pluginPath) ? FileVersionInfo.GetVersionInfo(pluginPath).FileVersion : null;
        }

        private static PluginManifest GetPluginManifest(string pluginFolderPath)
        {
            if (Directory.Exists(pluginFolderPath))
            {
                var manifestPath = Path.Combine(pluginFolderPath, "Manifest.xml");
                if (File.Exists(manifestPath))
                {
                    // A malformed manifest makes the XML deserializer throw, and it is not caught
                    // here.
                    return File.ReadAllText(manifestPath).FromXml<PluginManifest>();
                }
            }
            return new PluginManifest();
        }
    }
}
