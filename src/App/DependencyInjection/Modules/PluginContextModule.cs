/*
 * Registers Ninject bindings for the cache, the updater config and the update REST clients.
 */
using App.Interfaces;
using Ninject.Modules;
using System;
using UpdaterRestClients;
using UpdaterRestClients.Clients;
using UpdaterRestClients.Interfaces;
using LazyCache;
using App.Helpers.Updater;

namespace App.DependencyInjection.Modules
{
    public class PluginContextModule : NinjectModule
    {
        public override void Load()
        {
            // Singleton scope gives one CachingService per kernel.
            Bind<IAppCache>()
                .ToMethod(context => new CachingService())
                .InSingletonScope();
            // Config is cached under "UpdaterConfig" with an absolute expiry one minute ahead.
            // UpdaterConfigHelper.Load therefore runs again only after the entry expires, and
            // saved changes show up then.
            Bind<IUpdaterConfig>().ToMethod(context => AppContext.AppCache.GetOrAdd<IUpdaterConfig>("UpdaterConfig", UpdaterConfigHelper.Load, DateTimeOffset.Now.AddMinutes(1)));
            // With no scope set, each resolution builds a new client from the constants.
            Bind<IServiceClient>().ToMethod(context => new ServiceClient(Consts.StandbyUpdateServer, Consts.UpdateServer, Consts.PluginProjectName, Consts.ReleaseType));
            Bind<IPluginClient>().ToMethod(context => new PluginClient(Consts.StandbyUpdateServer, Consts.UpdateServer, Consts.PluginProjectName, Consts.ReleaseType));
        }
    }
}
