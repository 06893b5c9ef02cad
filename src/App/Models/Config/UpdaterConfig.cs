/*
 * Holds the serializable updater settings that UpdaterConfigHelper stores as updater_config.json.
 * WorkersConfig starts at its defaults, so a file without workers_config still yields intervals.
 * Default searches the disk for the plugins folder and the first cash server folder, either of
 * which may be null. Default also creates a new random MachineToken on every read, so the token
 * stays stable only once a config has been saved.
 */
using App.Helpers.IikoFront;
using App.Interfaces;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace App.Models.Config
{
    public class UpdaterConfig : IUpdaterConfig
    {
        [JsonProperty("plugins_folder_path")]
        public string PluginsFolderPath { get; set; }

        [JsonProperty("cash_server_folder_path")]
        public string CashServerFolderPath { get; set; }

        [JsonProperty("extended_logging")]
        public bool ExtendedLogging { get; set; }

        [JsonProperty("machine_token")]
        public string MachineToken { get; set; }

        [JsonProperty("hot_update_plugin")]
        public bool HotUpdatePlugin { get; set; }

        [JsonProperty("workers_config")]
        public WorkersConfig WorkersConfig { get; set; } = WorkersConfig.Default;

        public static UpdaterConfig Default => new UpdaterConfig()
        {
            PluginsFolderPath = IikoFrontPathHelper.SearchIikoPluginsFolder(),
            CashServerFolderPath = IikoFrontPathHelper.SearchIikoCashServerFolders().FirstOrDefault(),
            ExtendedLogging = true,
            MachineToken = Guid.NewGuid().ToString(),
            HotUpdatePlugin = true,
            WorkersConfig = WorkersConfig.Default
        };
    }
}
