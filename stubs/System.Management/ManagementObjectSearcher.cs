// Stand-in for Windows' WMI (System.Management), which Mono does not implement: it lists the
// Plug and Play devices (Win32_PnPEntity) named one hardware id a line in the file that the
// environment variable WMI_DEVICES names, and none while that variable is unset.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            var fileName = Environment.GetEnvironmentVariable("WMI_DEVICES");
            var hardwareIds = string.IsNullOrEmpty(fileName) ? new string[0] : File.ReadAllLines(fileName);
            return new ManagementObjectCollection(hardwareIds.Select(id => id.Trim()).Where(id => id.Length > 0)
                .Select(id => new ManagementBaseObject(new Dictionary<string, object> {{"HardwareID", new[] {id}}}))
                .ToList());
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> _objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object this[string propertyName]
        {
            get { return _properties[propertyName]; }
        }
    }
}
