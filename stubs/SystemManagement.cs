// Stand-in for System.Management (WMI, Windows' own service) off Windows, with only the members the
// library calls. Win32_Process lists this machine's processes from /proc: Name is the file name of
// the first word of the command line, CommandLine the command line, ProcessId the pid.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementClass
    {
        private const string ProcessClassName = "Win32_Process";
        private readonly string ClassName;

        public ManagementClass(string path)
        {
            ClassName = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            if (ClassName != ProcessClassName)
            {
                throw new ManagementException($"Invalid class: {ClassName}");
            }
            var processes = new List<ManagementObject>();
            foreach (var folder in Directory.GetDirectories("/proc"))
            {
                if (!int.TryParse(Path.GetFileName(folder), out var processId))
                {
                    continue;
                }
                try
                {
                    var arguments = File.ReadAllText(Path.Combine(folder, "cmdline")).TrimEnd('\0').Split('\0');
                    processes.Add(new ManagementObject(new Dictionary<string, object>
                    {
                        ["Name"] = Path.GetFileName(arguments[0]),
                        ["CommandLine"] = string.Join(" ", arguments),
                        ["ProcessId"] = (uint)processId
                    }));
                }
                catch (IOException)
                {
                    // The process ended while it was read.
                }
            }
            return new ManagementObjectCollection(processes);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> Objects;

        public ManagementObjectCollection(List<ManagementObject> objects)
        {
            Objects = objects;
        }

        public int Count => Objects.Count;

        public IEnumerator GetEnumerator() => Objects.GetEnumerator();
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> Properties;

        public ManagementObject(Dictionary<string, object> properties)
        {
            Properties = properties;
        }

        /// <summary>
        /// An unknown property name throws KeyNotFoundException here, where System.Management
        /// throws ManagementException.
        /// </summary>
        public object this[string propertyName] => Properties[propertyName];
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
