/*
 * Loads and saves the updater's JSON config in the root folder under common application data, and
 * keeps the last loaded copy in a static field. Load reads the file when it exists, fills in a
 * blank CashServerFolderPath from the defaults and writes the file back. When the file is missing,
 * Load writes either the cached copy or a new default. Neither method throws to its caller.
 */
using App.Interfaces;
using App.Models.Config;
using Polly;
using Serilog;
using System;
using System.IO;

namespace App.Helpers.Updater
{
    public static class UpdaterConfigHelper
    {

        private const string ConfigFileName = @"updater_config.json";


        private static string ConfigFilePath => Path.Combine(UpdaterPathHelper.RootFolderPath, ConfigFileName);

        /// <summary>
        /// Holds the last config Load produced. If the file disappears, this copy is written again,
        /// so the machine token stays the same for the rest of the process.
        /// </summary>
        private static UpdaterConfig _backupUpdaterConfig = null;

        public static IUpdaterConfig Load()
        {
            try
            {
                if (File.Exists(ConfigFilePath))
                {
                    _backupUpdaterConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<UpdaterConfig>(File.ReadAllText(ConfigFilePath));
                    // Only the cash server path is repaired here. Other fields missing from the
                    // JSON stay null or false, except WorkersConfig, which keeps its initializer
                    // default.
                    if (string.IsNullOrWhiteSpace(_backupUpdaterConfig.CashServerFolderPath))
                    {
                        // UpdaterConfig.Default also searches for the plugins folder and creates a
                        // new Guid, but only its cash server path is used here.
                        _backupUpdaterConfig.CashServerFolderPath = UpdaterConfig.Default.CashServerFolderPath;
                        Save(_backupUpdaterConfig);
                    }
                }
                else
                {
                    if (_backupUpdaterConfig == null)
                    {
                        _backupUpdaterConfig = UpdaterConfig.Default;
                    }
                    Save(_backupUpdaterConfig);
                }
                return _backupUpdaterConfig;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while loading the update system config: {ErrorMessage}", ex.Message);
                // The fallback is a fresh object with null paths and a null token, and it is
                // neither cached nor saved.
                return new UpdaterConfig();
            }
        }

        public static void Save(IUpdaterConfig config)
        {
            try
            {
                // Retries the write up to 25 more times with no delay between attempts and logs
                // each failure at Information. If all 26 attempts fail, the last exception is
                // caught below.
                Policy
                   .Handle<Exception>(item => item != null)
                   .WaitAndRetry(25, item => TimeSpan.FromSeconds(0),
                                 (ex, timeSpan) => Log.Information("An error occurred while saving the config: {ErrorMessage}", ex.Message))
                   .Execute(() => File.WriteAllText(ConfigFilePath, Newtonsoft.Json.JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented)));
            }
            catch (Exception ex)
            {
                Log.Information(ex, "An error occurred while saving the config: {ErrorMessage}", ex.Message);
            }
        }
    }
}
