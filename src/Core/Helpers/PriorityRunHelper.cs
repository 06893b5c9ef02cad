/*
 * Places a Windows service in the Event Log load-order group by writing the Group value under the
 * service's key in the Services registry tree. The service then starts at that group's position in
 * the system's service group order. CreateSubKey creates the key if the service is not registered,
 * and any failure is only logged.
 */
using Microsoft.Win32;
using Serilog;
using System;

namespace Core.Helpers
{
    public static class PriorityRunHelper
    {
        private const string ServicesFolderRegPath = @"SYSTEM\CurrentControlSet\Services";
        private const string GroupRegKey = "Group";
        private const string EventLogRegValue = "Event Log";

        public static void SetPriority(string serviceName)
        {
            try
            {
                using (RegistryKey masterRegKey = Registry.LocalMachine)
                {
                    using (RegistryKey serviceRegKey = masterRegKey.CreateSubKey($@"{ServicesFolderRegPath}\{serviceName}"))
                    {
                        serviceRegKey.SetValue(GroupRegKey, EventLogRegValue, RegistryValueKind.String);

                        serviceRegKey.Flush();
                    }
                    masterRegKey.Flush();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
    }
}
