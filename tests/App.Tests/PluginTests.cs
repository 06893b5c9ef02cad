/*
 * Tests for the plug-in helpers: downloading one version's package through LocalUpdateServer,
 * unpacking a zip over files already there, deriving the plug-in and cash-server folders from the
 * settings file, reading the loaded and installed versions from a manifest and an assembly,
 * logging config files, and clearing read-only flags. Every test runs in TestEnvironment's
 * collection, so they share one temp root and AppContext's static state. Settings written by one
 * test stay in effect until the next WriteSettings call replaces them and drops the cached copy.
 */
using App.Helpers;
using App.Helpers.IikoFront;
using App.Helpers.Plugin;
using App.Helpers.Updater;
using System;
using System.IO;
using System.IO.Compression;
using Serilog;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// Joining the collection gives this class the fixture, whose constructor sets the environment
    /// variables and creates the updater folders before the first test runs.
    /// </summary>
    [Collection(TestEnvironment.Name)]
    public class PluginTests
    {
        [Fact]
        public void DownloadsAPluginVersionsPackage()
        {
            using (var server = new LocalUpdateServer())
            {
                // This key is the path the plug-in client is expected to build from the project
                // name, release type and plugin/{version}.zip; the server fails request 1 and
                // serves the file on request 2, the standby try.
                server.Files["iiko-school/official/plugin/1.2.3.zip"] = new byte[] { 5, 6 };

                PluginLoadHelper.LoadPackagesZip("1.2.3");

                Assert.Equal(new byte[] { 5, 6 }, File.ReadAllBytes(PluginPathHelper.TempPluginPackagesZipPath));
                // For 9.9.9, request 3 gets 500 and request 4 gets 404, so both tries fail and the
                // client returns null; the helper is expected to turn that into
                // FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => PluginLoadHelper.LoadPackagesZip("9.9.9"));
            }
        }

        [Fact]
        public void UnpacksAPackageOverOlderFiles()
        {
            var target = TestEnvironment.Folder("unzip");
            File.WriteAllText(Path.Combine(target, "a.txt"), "old");
            var zipPath = Path.Combine(TestEnvironment.Root, "package.zip");
            // ZipFile.Open in Create mode throws if the file already exists, so any copy left by
            // an earlier run is removed first.
            File.Delete(zipPath);
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("a.txt").Open()))
                {
                    writer.Write("new");
                }
                // An empty entry in a subfolder that does not exist yet checks that unpacking
                // creates the missing folders.
                archive.CreateEntry("sub/b.txt");
            }

            ZipHelper.UnzipPackages(zipPath, target);

            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.True(File.Exists(Path.Combine(target, "sub", "b.txt")));
        }

        [Fact]
        public void FindsThePluginAndIikoFolders()
        {
            // The plug-in folder is the plugins folder plus the plug-in's own folder name; config
            // and logs folders hang off the cash-server folder.
            TestEnvironment.WriteSettings("/plugins", "/cash");
            Assert.Equal(Path.Combine("/plugins", "Resto.Front.Api.School"), PluginPathHelper.PluginFolder);
            Assert.Equal(Path.Combine("/cash", "PluginConfigs", "Resto.Front.Api.School"), PluginPathHelper.PluginConfigsFolderPath);
            Assert.Equal(Path.Combine("/cash", "Logs"), IikoFrontPathHelper.SearchIikoPluginsLogsFolder());

            // With an empty cash-server folder, both folders derived from it come back null rather
            // than a path.
            TestEnvironment.WriteSettings("/plugins", "");
            Assert.Null(PluginPathHelper.PluginConfigsFolderPath);
            Assert.Null(IikoFrontPathHelper.SearchIikoPluginsLogsFolder());

            // The fixture pointed ProgramW6432 at a temp folder, so the search finds nothing until
            // the test creates the folder there.
            var pluginsFolder = Path.Combine(Environment.GetEnvironmentVariable("ProgramW6432"), @"iiko\iikoRMS\Front.Net\Plugins");
            Assert.Null(IikoFrontPathHelper.SearchIikoPluginsFolder());
            Directory.CreateDirectory(pluginsFolder);
            Assert.Equal(pluginsFolder, IikoFrontPathHelper.SearchIikoPluginsFolder());
        }

        [Fact]
        public void ReadsTheLoadedAndInstalledPluginVersions()
        {
            var loaded = PluginPathHelper.PluginLoadedFolder;
            Directory.CreateDirectory(loaded);
            // The test assembly is copied in as the dll that the manifest names, so the loaded
            // version must equal this assembly's file version.
            File.Copy(TestEnvironment.AssemblyPath, Path.Combine(loaded, "School.dll"), true);
            File.WriteAllText(Path.Combine(loaded, "Manifest.xml"), "<Manifest><FileName>School.dll</FileName></Manifest>");
            // The installed plugins folder is freshly created and has no plug-in in it, so no
            // installed version can be read.
            TestEnvironment.WriteSettings(TestEnvironment.Folder("installed"), "/cash");

            Assert.Equal(TestEnvironment.AssemblyVersion, PluginVersionHelper.GetLoadedVersion());
            Assert.Null(PluginVersionHelper.GetInstalledVersion());
        }

        [Fact]
        public void SendsThePluginConfigsToTheLog()
        {
            // A new marker and cash folder keep this run's lines apart from anything already in
            // the day's shared log file.
            var marker = Guid.NewGuid().ToString("N");
            var cash = TestEnvironment.Folder("cash-" + marker);
            TestEnvironment.WriteSettings("/plugins", cash);
            AppContext.InitializeLogger();
            // Called while the config folder does not exist yet; the test only needs this to
            // finish without throwing.
            PluginPathHelper.SendAllConfigsToSentry();

            Directory.CreateDirectory(PluginPathHelper.PluginConfigsFolderPath);
            File.WriteAllText(Path.Combine(PluginPathHelper.PluginConfigsFolderPath, "first.json"), $"{{\"first\":\"{marker}\"}}");
            File.WriteAllText(Path.Combine(PluginPathHelper.PluginConfigsFolderPath, "second.xml"), $"<second>{marker}</second>");
            PluginPathHelper.SendAllConfigsToSentry();
            // Flushing closes the file sink so both lines are on disk before the log is read.
            Log.CloseAndFlush();

            var log = TestEnvironment.ReadShared(UpdaterPathHelper.CurrentLogFilePath);
            Assert.Contains($"[WRN] Plugin config first.json: {{\"first\":\"{marker}\"}}", log);
            Assert.Contains($"[WRN] Plugin config second.xml: <second>{marker}</second>", log);
        }

        [Fact]
        public void ClearsReadOnlyFlagsAtEveryLevel()
        {
            var root = TestEnvironment.Folder("readonly");
            var deepFile = Path.Combine(root, "sub", "deeper", "c.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(deepFile));
            File.WriteAllText(deepFile, "c");
            File.SetAttributes(deepFile, FileAttributes.ReadOnly);

            // The read-only file sits two folders below the root, so the helper has to walk the
            // whole tree.
            ReadOnlyHelper.ClearReadOnlyDeep(new DirectoryInfo(root));

            Assert.False(File.GetAttributes(deepFile).HasFlag(FileAttributes.ReadOnly));
        }
    }
}
