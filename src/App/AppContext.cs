/*
 * Provides a process-wide service locator and sets up the global Serilog logger. The static
 * Controller builds a Ninject kernel from PluginContextModule once, the first time the class is
 * touched. Each property then resolves its service from that kernel on every read, so whether
 * callers share an instance depends on the module's bindings. InitializeLogger should run before
 * any logging is wanted. It tags every event with the build constants, the process name and the
 * machine token, and sends events to a file, an HTTP sink and Sentry.
 */
using App.DependencyInjection.Controllers;
using App.DependencyInjection.Modules;
using App.Helpers.Updater;
using App.Interfaces;
using LazyCache;
using Ninject;
using Sentry.Serilog;
using Serilog;
using Serilog.Events;
using System;
using System.Diagnostics;
using UpdaterRestClients.Interfaces;

namespace App
{
    public static class AppContext
    {
        /// <summary>
        /// Each property below calls Kernel.Get on every access and does not keep the result.
        /// </summary>
        public static IKernel Kernel => Controller.Kernel;

        public static IAppCache AppCache => Kernel.Get<IAppCache>();
        public static IUpdaterConfig UpdaterConfig => Kernel.Get<IUpdaterConfig>();

        public static IServiceClient ServiceClient => Kernel.Get<IServiceClient>();
        public static IPluginClient PluginClient => Kernel.Get<IPluginClient>();

        public static void InitializeLogger()
        {
            // Read once so that the enricher and the Sentry tag carry the same process name.
            var processName = Process.GetCurrentProcess().ProcessName;

            // Replaces the global Log.Logger, so events logged before this call never reach these
            // sinks. The file path is evaluated once here. A process that runs past midnight
            // therefore keeps writing to the file named for the day it started. The file sink is
            // limited to 1073741824 bytes (1 GiB) per file and 31 retained files.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("PluginProjectName", Consts.PluginProjectName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .Enrich.WithProperty("ProcessName", processName)
                .Enrich.WithProperty("MachineToken", TryGetMachineToken())
                .WriteTo.File(UpdaterPathHelper.CurrentLogFilePath,
                              restrictedToMinimumLevel: LogEventLevel.Verbose,
                              outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                              fileSizeLimitBytes: 1073741824,
                              retainedFileCountLimit: 31)
                .WriteTo.Http("https://logs.example", queueLimitBytes: null)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = "https://SENTRY_PUBLIC_KEY@sentry.example/1";
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 200;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    // Information and above are kept as breadcrumbs attached to later events. Only
                    // Warning and above are sent as Sentry events, so
                    // PluginPathHelper.SendAllConfigsToSentry logs at Warning to get its files
                    // through.
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("PluginProjectName", Consts.PluginProjectName);
                    item.DefaultTags.Add("PluginFolderName", Consts.PluginFolderName);
                    item.DefaultTags.Add("StandbyUpdateServer", "https://plugin.example/");
                    item.DefaultTags.Add("UpdateServer", "https://plugin.example/");
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    item.DefaultTags.Add("ProcessName", processName);
                    // TryGetMachineToken runs a second time here and reads the config again.
                    item.DefaultTags.Add("MachineToken", TryGetMachineToken());
                })
                .CreateLogger();
        }

        /// <summary>
        /// Returns the token from UpdaterConfigHelper.Load. When no config file exists, Load tries
        /// to save a default config with a fresh Guid, so the first call can create
        /// updater_config.json and the second call reads that token back. Load catches its own
        /// errors and then returns a new UpdaterConfig with a null token. The empty-string fallback
        /// only covers exceptions that escape it.
        /// </summary>
        private static string TryGetMachineToken()
        {
            try
            {
                return UpdaterConfigHelper.Load().MachineToken;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Initialized once, on first use of the class. If the module throws while the kernel is
        /// being built, the type initializer fails and every later AppContext access throws
        /// TypeInitializationException.
        /// </summary>
        private static readonly NinjectController Controller = new NinjectController(new PluginContextModule());
    }
}
