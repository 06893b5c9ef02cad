/*
 * Downloads the package archive for the given plugin version and writes it to the temporary zip
 * path, overwriting any file already there.
 */
using System.IO;

namespace App.Helpers.Plugin
{
    public static class PluginLoadHelper
    {
        public static void LoadPackagesZip(string version)
        {
            var bytes = AppContext.PluginClient.GetVersionData(version, null, null);
            // Missing data is raised as FileNotFoundException, and nothing is written to disk.
            if (bytes == null)
            {
                throw new FileNotFoundException("Failed to download packages for update service.");
            }
            File.WriteAllBytes(PluginPathHelper.TempPluginPackagesZipPath, bytes);
        }
    }
}
