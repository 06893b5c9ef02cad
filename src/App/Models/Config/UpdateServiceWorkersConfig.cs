/*
 * Holds the JSON settings for the service update worker intervals. Default sets the plugin service
 * interval to 30 minutes (00:30:00 in the JSON) and the service interval to one second (00:00:01).
 * Each read of Default builds a new instance.
 */
using Newtonsoft.Json;
using System;

namespace App.Models.Config
{
    public class UpdateServiceWorkersConfig
    {
        [JsonProperty("plugin_service_update_interval")]
        public TimeSpan PluginServiceUpdateInterval { get; set; }

        [JsonProperty("service_update_interval")]
        public TimeSpan ServiceUpdateInterval { get; set; }


        public static UpdateServiceWorkersConfig Default => new UpdateServiceWorkersConfig()
        {
            PluginServiceUpdateInterval = TimeSpan.FromMinutes(30),
            ServiceUpdateInterval = TimeSpan.FromSeconds(1)
        };
    }
}
