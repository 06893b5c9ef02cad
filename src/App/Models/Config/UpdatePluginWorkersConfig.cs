/*
 * Holds the JSON settings for the plugin worker intervals, stored under snake_case names. Default
 * sets a 10-minute load interval and a 200-millisecond install interval. Newtonsoft writes
 * TimeSpan values as strings such as 00:10:00.
 */
using Newtonsoft.Json;
using System;

namespace App.Models.Config
{
    public class UpdatePluginWorkersConfig
    {
        [JsonProperty("plugin_load_interval")]
        public TimeSpan PluginLoadInterval { get; set; }

        [JsonProperty("plugin_install_interval")]
        public TimeSpan PluginInstallInterval { get; set; }


        public static UpdatePluginWorkersConfig Default => new UpdatePluginWorkersConfig()
        {
            PluginLoadInterval = TimeSpan.FromMinutes(10),
            PluginInstallInterval = TimeSpan.FromMilliseconds(200)
        };
    }
}
