/*
 * Reports whether a process named iikoFront.Net is running. It does an exact, case-sensitive match
 * against the names in a fresh process snapshot.
 */
using System.Diagnostics;
using System.Linq;

namespace App.Helpers.IikoFront
{
    public static class IikoFrontProcessHelper
    {
        public const string IikoFrontProcessName = "iikoFront.Net";

        public static bool IsFrontRun => Process.GetProcesses().Select(item => item.ProcessName).Contains(IikoFrontProcessName);
    }
}
