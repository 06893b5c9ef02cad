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
                    using (RegistryKey tlsClientRegKey = masterRegKey.CreateSubKey($@"{ServicesFolderRegPath}\{serviceName}"))
                    {
                        tlsClientRegKey.SetValue(GroupRegKey, EventLogRegValue, RegistryValueKind.String);

                        tlsClientRegKey.Flush();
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
