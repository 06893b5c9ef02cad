/*
 * Locates iiko Front folders on the local machine. Log and plugin-config folders are derived from
 * the configured cash server folder. The plugins folder is searched under 64-bit, then 32-bit,
 * Program Files. Cash server folders are looked for in each user profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Helpers.IikoFront
{
    public static class IikoFrontPathHelper
    {
        private const string IikoCashServerFolderPath = "AppData\\Roaming\\iiko\\CashServer";
        private const string IikoLogsFolderPath = "Logs";
        private const string IikoPluginConfigsFolderPath = "PluginConfigs";
        private const string UsersFolderName = "Users";
        private const string IikoFrontPath = "iiko\\iikoRMS\\Front.Net\\Plugins";
        /// <summary>
        /// Built once when the type initializes. List order sets search priority, with the 64-bit
        /// Program Files path checked first.
        /// </summary>
        private static readonly List<string> PluginFolderPathList = new List<string>()
            {
                Path.Combine(Environment.ExpandEnvironmentVariables("%ProgramW6432%"), IikoFrontPath),
                Path.Combine(Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%"), IikoFrontPath)
            };

        public static string SearchIikoPluginsLogsFolder()
        {
            var cashServerPath = AppContext.UpdaterConfig.CashServerFolderPath;
            // A null, empty or whitespace-only configured path counts as unset, and the caller
            // gets null instead of a relative path.
            if (string.IsNullOrWhiteSpace(cashServerPath))
            {
                return null;
            }
            return Path.Combine(cashServerPath, IikoLogsFolderPath);
        }

        public static string SearchIikoPluginConfigsFolder()
        {
            var cashServerPath = AppContext.UpdaterConfig.CashServerFolderPath;
            if (string.IsNullOrWhiteSpace(cashServerPath))
            {
                return null;
            }
            return Path.Combine(cashServerPath, IikoPluginConfigsFolderPath);
        }

        /// <summary>
        /// Ищет папку с плагинами Iiko.
        /// </summary>
        /// <returns>Путь до папки с плагинами.</returns>
        public static string SearchIikoPluginsFolder()
        {
            try
            {
                // Returns null when neither candidate exists.
                return PluginFolderPathList.FirstOrDefault(path => Directory.Exists(path));
            }
            catch (Exception ex)
            {
                // Any exception is logged and also yields null, so callers must handle null in
                // both cases.
                Serilog.Log.Error(ex, "An error occurred while searching for the plugins folder: {ErrorMessage}", ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Ищет папки Iiko CashServer.
        /// </summary>
        /// <returns>Массив с полными путями папок Iiko CashServer.</returns>
        public static string[] SearchIikoCashServerFolders()
        {
            // The Users folder is taken as a sibling of the Windows folder, e.g. C:\Windows gives
            // C:\Users.
            var usersPath = Path.Combine(Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.Windows)).FullName, UsersFolderName);
            // Unlike SearchIikoPluginsFolder, this has no try block, so a missing or unreadable
            // Users folder throws to the caller.
            var users = Directory.GetDirectories(usersPath);
            // Keeps only profiles that contain the cash server subfolder. The array may be empty
            // or hold several paths.
            return users
                .Select(item => Path.Combine(item, IikoCashServerFolderPath))
                .Where(item => Directory.Exists(item)).ToArray();
        }
    }
}
