// Stand-in for UpdaterRestClients, the update server's client (not served by NuGet here).
// Each call GETs a file under {server}{projectName}/{releaseType}/ from the main server, then
// from the standby one, and returns its bytes, or null when neither serves it. The environment
// variable UPDATE_SERVER, when set, replaces both addresses (e.g. http://127.0.0.1:8000/).
using System;
using System.Net;

namespace UpdaterRestClients
{
    public abstract class UpdateServerClient
    {
        private const string UpdateServerVariable = "UPDATE_SERVER";

        private readonly string StandbyServer;
        private readonly string Server;
        protected readonly string ProjectName;
        protected readonly string ReleaseType;

        protected UpdateServerClient(string standbyServer, string server, string projectName, string releaseType)
        {
            var localServer = Environment.GetEnvironmentVariable(UpdateServerVariable);
            StandbyServer = string.IsNullOrEmpty(localServer) ? standbyServer : localServer;
            Server = string.IsNullOrEmpty(localServer) ? server : localServer;
            ProjectName = projectName;
            ReleaseType = releaseType;
        }

        protected byte[] GetData(string projectName, string releaseType, string filePath)
        {
            foreach (var server in new[] { Server, StandbyServer })
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        return client.DownloadData($"{server}{projectName}/{releaseType}/{filePath}");
                    }
                }
                catch (WebException)
                {
                }
            }
            return null;
        }
    }
}

namespace UpdaterRestClients.Interfaces
{
    public interface IServiceClient
    {
        byte[] GetServiceUpdaterData();
        byte[] GetServiceUpdaterPackagesData();
        byte[] GetPluginUpdaterData();
        byte[] GetPluginUpdaterPackagesData();
    }

    public interface IPluginClient
    {
        byte[] GetVersionData(string version, string projectName, string releaseType);
    }
}

namespace UpdaterRestClients.Clients
{
    using UpdaterRestClients.Interfaces;

    public class ServiceClient : UpdateServerClient, IServiceClient
    {
        public ServiceClient(string standbyServer, string server, string projectName, string releaseType)
            : base(standbyServer, server, projectName, releaseType)
        {
        }

        public byte[] GetServiceUpdaterData() => GetData(ProjectName, ReleaseType, "UpdaterService.exe");
        public byte[] GetServiceUpdaterPackagesData() => GetData(ProjectName, ReleaseType, "UpdaterServicePackages.zip");
        public byte[] GetPluginUpdaterData() => GetData(ProjectName, ReleaseType, "PluginUpdaterService.exe");
        public byte[] GetPluginUpdaterPackagesData() => GetData(ProjectName, ReleaseType, "PluginUpdaterServicePackages.zip");
    }

    public class PluginClient : UpdateServerClient, IPluginClient
    {
        public PluginClient(string standbyServer, string server, string projectName, string releaseType)
            : base(standbyServer, server, projectName, releaseType)
        {
        }

        public byte[] GetVersionData(string version, string projectName, string releaseType)
        {
            return GetData(projectName ?? ProjectName, releaseType ?? ReleaseType, $"plugin/{version}.zip");
        }
    }
}
