/*
 * Prepares the updater folder tree and downloads the updater executables and their package
 * archives through AppContext.ServiceClient, writing each payload to a fixed path.
 * CreateAllNeedFolders must run first, because File.WriteAllBytes fails when the target directory
 * is missing. A null download throws FileNotFoundException instead of writing an empty file.
 */
using System.IO;

namespace App.Helpers.Updater
{
    public static class UpdaterLoadHelper
    {
        /// <summary>
        /// Directory.CreateDirectory also creates any missing parents, so each check stands alone
        /// and the order of the blocks does not matter.
        /// </summary>
        public static void CreateAllNeedFolders()
        {
            if (!Directory.Exists(UpdaterPathHelper.RootFolderPath))
            {
                Directory.CreateDirectory(UpdaterPathHelper.RootFolderPath);
            }

            if (!Directory.Exists(UpdaterPathHelper.ServiceFolderPath))
            {
                Directory.CreateDirectory(UpdaterPathHelper.ServiceFolderPath);
            }

            if (!Directory.Exists(UpdaterPathHelper.PluginUpdaterPath))
            {
                Directory.CreateDirectory(UpdaterPathHelper.PluginUpdaterPath);
            }

            if (!Directory.Exists(UpdaterPathHelper.TempFolderPath))
            {
                Directory.CreateDirectory(UpdaterPathHelper.TempFolderPath);
            }

            if (!Directory.Exists(UpdaterPathHelper.ServiceLogsFolderPath))
            {
                Directory.CreateDirectory(UpdaterPathHelper.ServiceLogsFolderPath);
            }
        }

        public static void LoadUpdaterExe()
        {
            // A null payload is turned into an exception so the caller sees the failure directly.
            var fileData = AppContext.ServiceClient.GetServiceUpdaterData();

            if (fileData == null)
            {
                throw new FileNotFoundException("Update service not loaded.");
            }

            // Overwrites any existing file at UpdaterExePath. If a running copy holds the file
            // locked, the write throws.
            File.WriteAllBytes(UpdaterPathHelper.UpdaterExePath, fileData);
        }

        public static void LoadUpdaterPackagesZip()
        {
            var fileData = AppContext.ServiceClient.GetServiceUpdaterPackagesData();

            if (fileData == null)
            {
                throw new FileNotFoundException("Failed to download packages for update service.");
            }

            // Saved to the temp folder; the archive is not extracted here.
            File.WriteAllBytes(UpdaterPathHelper.TempUpdaterPackagesZipPath, fileData);
        }

        public static void LoadPluginUpdaterExe()
        {
            var fileData = AppContext.ServiceClient.GetPluginUpdaterData();

            if (fileData == null)
            {
                throw new FileNotFoundException("Failed to load update service.");
            }

            // Written into the PluginUpdater subfolder, which CreateAllNeedFolders creates.
            File.WriteAllBytes(UpdaterPathHelper.PluginUpdaterExePath, fileData);
        }

        public static void LoadPluginUpdaterPackagesZip()
        {
            var fileData = AppContext.ServiceClient.GetPluginUpdaterPackagesData();

            if (fileData == null)
            {
                throw new FileNotFoundException("Failed to download packages for update service.");
            }

            File.WriteAllBytes(UpdaterPathHelper.TempPluginUpdaterPackagesZipPath, fileData);
        }
    }
}
