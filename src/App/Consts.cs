/*
 * Holds compile-time constants that the updater reads. They cover the primary and standby update
 * server addresses, the error-reporting and log endpoints, and the release, project and plugin
 * folder names that are passed to the REST clients.
 */
namespace App
{
    public static class Consts
    {
        public const string StandbyUpdateServer = "https://plugin.updates.example/";
        public const string UpdateServer = "https://plugin.updates.example/";
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.updates.example/20";
        public const string ElkUrl = "https://elk.updates.example";
        public const string ReleaseVersion = "0.7.21";
        public const string ReleaseType = "official";
        public const string PluginProjectName = "iiko-school";
        public const string PluginFolderName = "Resto.Front.Api.School";
        public const string ProjectName = "version_control";
    }
}
