/*
 * Determines whether the machine has an AHCI or a RAID controller by scanning WMI device hardware
 * IDs for listed device IDs. The scan runs once, when the static constructor builds the singleton,
 * and the result stays fixed for the process.
 */
using System.Collections.Generic;
using System.Linq;
using Utils;
using Utils.Enums;
using Utils.WMI;

namespace MWClient
{
    public sealed class PlatformChecker
    {
        public static PlatformChecker Instance { get; }

        private const string DEV_PREFIX = "DEV_";

        private static readonly string[] AhciControllers =
        {
            "9D03",
            "A102",
            "A103",
            "A282",
        };

        private static readonly string[] RaidControllers =
        {
            "2822",
            "282A",
            "9D07",
            "A107",
            "A106",
            "A28E",
            "A286",
        };

        static PlatformChecker()
        {
            Instance = new PlatformChecker();
        }

        private PlatformChecker()
        {
            ControllerType = GetControllerType();
        }

        public ControllerType ControllerType { get; }

        /// <summary>
        /// The first device, in WMI enumeration order, that matches either list decides, and for
        /// each device the AHCI list is checked before the RAID list; no match gives Other.
        /// </summary>
        private static ControllerType GetControllerType()
        {
            var allDevices = WmiDevice.GetAllDevices();

            foreach (var device in allDevices)
            {
                if (HardwareIdContainsControllerDeviceId(device.HardwareId, AhciControllers))
                {
                    return ControllerType.AHCI;
                }

                if (HardwareIdContainsControllerDeviceId(device.HardwareId, RaidControllers))
                {
                    return ControllerType.RAID;
                }
            }

            return ControllerType.Other;
        }

        private static bool HardwareIdContainsControllerDeviceId(string hardwareId,
            IEnumerable<string> controllersIds)
        {
            // This is a case-sensitive substring match on "DEV_" plus the ID, so a hardware ID
            // containing DEV_A102 matches the AHCI list; null or empty IDs never match.
            return !string.IsNullOrEmpty(hardwareId) &&
                   controllersIds.Any(controller => hardwareId.Contains($"{DEV_PREFIX}{controller}"));
        }
    }
}
