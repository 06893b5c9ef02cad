/*
 * Finds the running plugin host process through the WMI Win32_Process class and can kill it. The
 * private PluginManagementObject query returns the first process whose name contains
 * RestoFrontApiHostProcessName and whose command line contains Consts.PluginFolderName. PluginRun,
 * PluginProcessId and PluginProcess each run that query again. PluginProcess then maps the id to a
 * Process. Errors on single items are logged and count as no match.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace App.Helpers.Plugin
{
    public static class PluginProcessHelper
    {
        // Известные имена процессов для поиска.
        public const string RestoFrontApiHostProcessName = "Resto.Front.Api.Host";

        /// <summary>
        /// True while a matching host exists. Each read runs a full WMI enumeration.
        /// </summary>
        public static bool PluginRun => PluginManagementObject != null;

        public static int PluginProcessId
        {
            get
            {
                var processObject = PluginManagementObject;
                // Returns -1 when there is no match. ProcessId comes back as a WMI value and is
                // parsed from its string form.
                return processObject != null ? int.Parse(processObject["ProcessId"].ToString()) : -1;
            }
        }

        public static Process PluginProcess
        {
            get
            {
                // If the id is -1, or the process ended between the two lookups, nothing matches
                // and null is returned.
                var processId = PluginProcessId;
                return Process
                    .GetProcesses()
                    .FirstOrDefault(item => item.Id == processId);
            }
        }

        /// <summary>
        /// Checks whether this process can enumerate Win32_Process at all, and treats an empty
        /// result as no access. A ManagementException returns false without being logged. Any other
        /// exception is logged first.
        /// </summary>
        public static bool CheckAccessWin32ProcessInstances()
        {
            try
            {
                var searcher = new ManagementClass("Win32_Process");
                var processCollection = searcher.GetInstances();

                if (processCollection == null) return false;
                if (processCollection.Count <= 0) return false;

                return true;
            }
            catch (ManagementException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return false;
            }
        }

        private static ManagementObject PluginManagementObject
        {
            get
            {
                try
                {
                    var searcher = new ManagementClass("Win32_Process");
                    var processCollection = searcher.GetInstances();

                    if (processCollection == null) return null;
                    if (processCollection.Count <= 0) return null;

                    return processCollection
                            .OfType<ManagementObject>()
                            .Where(item =>
                            {
                                try
                                {
                                    // The name is matched as a substring, so any process whose
                                    // name contains the constant qualifies. A null Name throws,
                                    // gets logged and counts as no match.
                                    return item["Name"].ToString().Contains(RestoFrontApiHostProcessName);
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(ex, ex.Message);
                                    return false;
                                }
                            })
                            .FirstOrDefault(item =>
                            {
                                try
                                {
                                    // CommandLine can be null for processes this account cannot
                                    // inspect. Such hosts are logged and skipped.
                                    return item["CommandLine"].ToString().Contains(Consts.PluginFolderName);
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(ex, ex.Message);
                                    return false;
                                }
                            });
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Kills the first matching host and waits up to 1000 ms for it to exit. When no host is
        /// found it does nothing. If the process has already exited, Kill throws and the exception
        /// reaches the caller.
        /// </summary>
        public static void KillPluginProcessAndWaitExit()
        {
            var process = PluginProcess;

            if (process != null)
            {
                process.Kill();
                process.WaitForExit((int)TimeSpan.FromSeconds(1).TotalMilliseconds);
            }
        }
    }
}
