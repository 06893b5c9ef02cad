/*
 * Groups the service and plugin worker interval settings under one JSON object, and Default fills
 * both with their own defaults. A JSON object that omits either key leaves that property null,
 * because neither property has an initializer.
 */
using Newtonsoft.Json;

namespace App.Models.Config
{
    
    public class WorkersConfig
    {
        [JsonProperty("update_service_workers")]
        public UpdateServiceWorkersConfig UpdateServiceWorkers { get; set; }

        [JsonProperty("update_plugin_workers")]
        public UpdatePluginWorkersConfig UpdatePluginWorkers { get; set; }


        public static WorkersConfig Default => new WorkersConfig()
        {
            UpdatePluginWorkers = UpdatePluginWorkersConfig.Default,
            UpdateServiceWorkers = UpdateServiceWorkersConfig.Default
        };
    }
}
