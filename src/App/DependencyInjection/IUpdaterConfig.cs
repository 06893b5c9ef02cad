/*
 * Declares the updater settings: logging level, machine token, plugin and cash server folder
 * paths, the hot update switch and worker settings.
 */
using App.Models.Config;

namespace App.Interfaces
{
    public interface IUpdaterConfig
    {
        bool ExtendedLogging { get; set; }
        string MachineToken { get; set; }
        string PluginsFolderPath { get; set; }
        string CashServerFolderPath { get; set; }
        bool HotUpdatePlugin { get; set; }
        WorkersConfig WorkersConfig { get; set; }
    }
}
