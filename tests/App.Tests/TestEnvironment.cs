/*
 * Fixture shared by every test class: one temp root per run, with ProgramW6432 and
 * MONO_REGISTRY_PATH pointed into it and the updater folders created once, in the constructor,
 * before the first test. Test parallelization is turned off for the whole assembly because
 * environment variables, the updater folders and AppContext's cache are process-wide. The static
 * helpers create named subfolders, write the settings file and read files another writer still
 * holds open.
 */
using App.Helpers.Updater;
using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// All tests share the updater's folder and AppContext's static state: they run in this one collection.
    /// </summary>
    [CollectionDefinition(Name)]
    public class TestEnvironment : ICollectionFixture<TestEnvironment>
    {
        public const string Name = "Updater";

        /// <summary>
        /// The GUID in the name gives each run its own root, so files left by an earlier run cannot
        /// affect this one.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "updater-tests-" + Guid.NewGuid().ToString("N"));
        public static string ConfigPath => Path.Combine(UpdaterPathHelper.RootFolderPath, "updater_config.json");
        public static string AssemblyPath => typeof(TestEnvironment).Assembly.Location;
        /// <summary>
        /// The version helpers are compared against this file version after the assembly is copied
        /// to where they look.
        /// </summary>
        public static string AssemblyVersion => typeof(TestEnvironment).Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;

        public TestEnvironment()
        {
            Environment.SetEnvironmentVariable("ProgramW6432", Folder("ProgramFiles"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder("registry"));
            UpdaterLoadHelper.CreateAllNeedFolders();
        }

        public static string Folder(string name)
        {
            // CreateDirectory does nothing for a folder that already exists, so repeated calls
            // return the same path and keep its files.
            var path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Writes the settings file and drops the cached settings.</summary>
        public static void WriteSettings(string pluginsFolder, string cashServerFolder)
        {
            // The keys are the snake_case names the settings loader reads.
            File.WriteAllText(ConfigPath, $"{{\"plugins_folder_path\":\"{pluginsFolder}\",\"cash_server_folder_path\":\"{cashServerFolder}\"}}");
            // AppContext caches the parsed settings under this key, and removing it makes the next
            // read load the file just written.
            AppContext.AppCache.Remove("UpdaterConfig");
        }

        public static string ReadShared(string path)
        {
            // Sharing ReadWrite lets the read succeed while a log sink still holds the file open
            // for writing.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
