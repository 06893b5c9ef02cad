/*
 * Tests for the logger, AppContext's cache and client bindings, loading and saving the settings
 * file, downloading the updater files and reading the installed updater versions.
 * LocalUpdateServer listens on a free loopback port and puts its address in UPDATE_SERVER, which
 * the client stub reads when it is constructed, so the main and standby addresses both point at
 * it. The server fails every odd-numbered request and serves the even ones, so each download takes
 * exactly two requests. Disposing the server stops the listener and clears the variable.
 */
using App.Helpers.Updater;
using App.Models.Config;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UpdaterRestClients.Clients;
using Xunit;

namespace App.Tests
{
    [Collection(TestEnvironment.Name)]
    public class UpdaterTests
    {
        [Fact]
        public void LoggerWritesTheDaysLogFile()
        {
            // A new logger is set up here because an earlier test may already have closed and
            // flushed the global one.
            AppContext.InitializeLogger();
            var marker = Guid.NewGuid().ToString();
            Log.Information("Logger test {Marker}", marker);
            // The line reaches the file only after CloseAndFlush.
            Log.CloseAndFlush();

            Assert.Contains(marker, TestEnvironment.ReadShared(UpdaterPathHelper.CurrentLogFilePath));
        }

        [Fact]
        public void KernelKeepsTheCacheAndCachesTheSettings()
        {
            TestEnvironment.WriteSettings("/plugins", "/cash");
            var config = AppContext.UpdaterConfig;
            // The file is rewritten without dropping the cache, so unchanged values below prove
            // the settings are read once and then cached.
            File.WriteAllText(TestEnvironment.ConfigPath, "{\"cash_server_folder_path\":\"/other\"}");

            Assert.Same(AppContext.AppCache, AppContext.AppCache);
            Assert.Same(config, AppContext.UpdaterConfig);
            Assert.Equal("/cash", AppContext.UpdaterConfig.CashServerFolderPath);
            // The kernel's bindings are expected to hand out the concrete client classes.
            Assert.IsType<ServiceClient>(AppContext.ServiceClient);
            Assert.IsType<PluginClient>(AppContext.PluginClient);
        }

        [Fact]
        public void SettingsFileLoadsSavesAndFallsBack()
        {
            File.WriteAllText(TestEnvironment.ConfigPath, "{\"cash_server_folder_path\":\"/cash\",\"machine_token\":\"token\"}");
            var config = UpdaterConfigHelper.Load();
            Assert.Equal("/cash", config.CashServerFolderPath);
            Assert.Equal("token", config.MachineToken);
            // Keys missing from the file keep their defaults, such as a plug-in load interval of
            // ten minutes.
            Assert.Equal(TimeSpan.FromMinutes(10), config.WorkersConfig.UpdatePluginWorkers.PluginLoadInterval);

            config.PluginsFolderPath = "/plugins";
            config.WorkersConfig.UpdateServiceWorkers.ServiceUpdateInterval = TimeSpan.FromSeconds(5);
            UpdaterConfigHelper.Save(config);
            var saved = UpdaterConfigHelper.Load();
            Assert.Equal("/plugins", saved.PluginsFolderPath);
            Assert.Equal(TimeSpan.FromSeconds(5), saved.WorkersConfig.UpdateServiceWorkers.ServiceUpdateInterval);

            // Malformed JSON makes Load fall back to a default config instead of throwing.
            File.WriteAllText(TestEnvironment.ConfigPath, "{ broken");
            var fallback = UpdaterConfigHelper.Load();
            Assert.IsType<UpdaterConfig>(fallback);
            Assert.Null(fallback.CashServerFolderPath);
        }

        [Fact]
        public void DownloadsTheServicesFromTheStandbyServerWhenTheMainOneFails()
        {
            using (var server = new LocalUpdateServer())
            {
                server.Files["iiko-school/official/UpdaterService.exe"] = new byte[] { 1 };
                server.Files["iiko-school/official/UpdaterServicePackages.zip"] = new byte[] { 2 };
                server.Files["iiko-school/official/PluginUpdaterService.exe"] = new byte[] { 3 };
                server.Files["iiko-school/official/PluginUpdaterServicePackages.zip"] = new byte[] { 4 };

                UpdaterLoadHelper.LoadUpdaterExe();
                UpdaterLoadHelper.LoadUpdaterPackagesZip();
                UpdaterLoadHelper.LoadPluginUpdaterExe();
                UpdaterLoadHelper.LoadPluginUpdaterPackagesZip();

                Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(UpdaterPathHelper.UpdaterExePath));
                Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(UpdaterPathHelper.TempUpdaterPackagesZipPath));
                Assert.Equal(new byte[] { 3 }, File.ReadAllBytes(UpdaterPathHelper.PluginUpdaterExePath));
                Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(UpdaterPathHelper.TempPluginUpdaterPackagesZipPath));
                // Four downloads take two requests each: requests 1, 3, 5 and 7 get 500, while 2,
                // 4, 6 and 8 serve the files.
                Assert.Equal(8, server.Requests);

                server.Files.Clear();
                // With no files left, request 9 gets 500 and request 10 gets 404, so the client
                // returns null and the helper is expected to throw.
                Assert.Throws<FileNotFoundException>(() => UpdaterLoadHelper.LoadUpdaterExe());
            }
        }

        [Fact]
        public void ReadsTheInstalledUpdaterVersions()
        {
            File.Copy(TestEnvironment.AssemblyPath, UpdaterPathHelper.UpdaterExePath, true);
            // The test assembly is copied to the updater exe path to give it a readable version,
            // and the plug-in updater exe is removed so its version reads as null.
            File.Delete(UpdaterPathHelper.PluginUpdaterExePath);

            Assert.Equal(TestEnvironment.AssemblyVersion, UpdaterVersionHelper.GetInstallVersionServiceUpdater());
            Assert.Null(UpdaterVersionHelper.GetInstallVersionPluginUpdater());
        }
    }

    /// <summary>
    /// An update server on 127.0.0.1, named by UPDATE_SERVER, that fails every first try of a download
    /// (the main server) and serves its files to the second (the standby server).
    /// </summary>
    public sealed class LocalUpdateServer : IDisposable
    {
        private readonly HttpListener Listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public int Requests;

        public LocalUpdateServer()
        {
            // Port 0 makes the system pick a free port; the probe is stopped so HttpListener can
            // bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            Listener.Prefixes.Add(address);
            Listener.Start();
            Environment.SetEnvironmentVariable("UPDATE_SERVER", address);
            // The request loop runs on a pool thread so the constructor returns at once.
            Task.Run(() => Serve());
        }

        private void Serve()
        {
            while (Listener.IsListening)
            {
                try
                {
                    // GetContext blocks until a request arrives; Listener.Close in Dispose makes
                    // it throw, and the catch ends the loop.
                    var context = Listener.GetContext();
                    var path = context.Request.Url.AbsolutePath.TrimStart('/');
                    // Interlocked.Increment returns the new count, so request 1 gives 1 and fails,
                    // request 2 gives 0 and is served.
                    if (Interlocked.Increment(ref Requests) % 2 == 1)
                    {
                        // A 500 status makes WebClient throw WebException, which the client
                        // catches before trying the standby address.
                        context.Response.StatusCode = 500;
                    }
                    else if (Files.TryGetValue(path, out var data))
                    {
                        // The status stays at its default of 200 when a file is written.
                        context.Response.OutputStream.Write(data, 0, data.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    // Close sends the response and frees the connection for the client's next
                    // request.
                    context.Response.Close();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        public void Dispose()
        {
            Listener.Close();
            // Clearing the variable makes clients created later use the addresses they are given
            // instead of this closed listener.
            Environment.SetEnvironmentVariable("UPDATE_SERVER", null);
        }
    }
}
