/*
 * Sets the TLS 1.2 client DisabledByDefault value to 0 in the machine-wide SCHANNEL registry
 * settings and grants the Everyone group read access to that key. Any error, such as missing
 * administrative rights, is caught and logged, and the caller never sees an exception.
 */
using Microsoft.Win32;
using Serilog;
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace App.Helpers
{
    public static class OldTlcHelper
    {
        private const string TlsClientRegFolder = @"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client";

        private const string DisabledByDefaultRegKey = "DisabledByDefault";
        private const int DisabledByDefaultRegValue = 0;

        public static void SetOldTlc()
        {
            try
            {
                using (RegistryKey masterRegKey = Registry.LocalMachine)
                {
                    // CreateSubKey opens the key if it exists and otherwise creates the whole
                    // path, returning the key writable.
                    using (RegistryKey tlsClientRegKey = masterRegKey.CreateSubKey(TlsClientRegFolder))
                    {
                        // Stored as DWORD 0, which SCHANNEL reads as TLS 1.2 not being disabled by
                        // default for clients.
                        tlsClientRegKey.SetValue(DisabledByDefaultRegKey, DisabledByDefaultRegValue, RegistryValueKind.DWord);

                        var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                        // Translating the well-known World SID gives the account name in the
                        // system's language, so the rule also works on localized Windows.
                        var account = sid.Translate(typeof(NTAccount)) as NTAccount;
                        var rs = tlsClientRegKey.GetAccessControl();
                        // The rule is added to the key's existing security settings rather than
                        // replacing them, and it is inherited by subkeys and values.
                        rs.AddAccessRule(new RegistryAccessRule(account.ToString(), RegistryRights.ReadKey,
                                                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                                PropagationFlags.None, AccessControlType.Allow));
                        tlsClientRegKey.SetAccessControl(rs);

                        tlsClientRegKey.Flush();
                    }
                    masterRegKey.Flush();
                }
                // Reached only when every registry step above succeeded.
                Log.Information("TLS 1.2 Add");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "TLS 1.2 Add");
            }
        }
    }
}
