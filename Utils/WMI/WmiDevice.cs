using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Utils.WMI
{
    /// <summary>
    /// A Plug and Play device of the machine.
    /// </summary>
    public class WmiDevice
    {
        private WmiDevice(string hardwareId)
        {
            HardwareId = hardwareId;
        }

        /// <summary>
        /// The device's most specific hardware id, such as PCI\VEN_8086&amp;DEV_A282.
        /// </summary>
        public string HardwareId { get; }

        /// <summary>
        /// Lists the machine's devices.
        /// </summary>
        public static IEnumerable<WmiDevice> GetAllDevices()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT HardwareID FROM Win32_PnPEntity"))
            {
                // ToList enumerates the results while the searcher is still open. A device with no
                // hardware ids gets a null HardwareId.
                return searcher.Get().Cast<ManagementBaseObject>()
                    .Select(device => new WmiDevice((device["HardwareID"] as string[])?.FirstOrDefault()))
                    .ToList();
            }
        }
    }
}
