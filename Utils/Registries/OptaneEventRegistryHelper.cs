/*
 * Reads numeric on/off flags under HKLM\SOFTWARE\Intel subkeys.
 */
using System;
using Microsoft.Win32;

namespace Utils.Registries
{
    public static class OptaneEventRegistryHelper
    {
        /// <summary>
        /// True when the registry value HKEY_LOCAL_MACHINE\SOFTWARE\Intel\Optane\OptaneEvent is non-zero.
        /// </summary>
        public static bool CheckForOptaneEvent()
        {
            return IsFlagSet("Optane", "OptaneEvent");
        }

        internal static bool IsFlagSet(string intelSubKeyName, string valueName)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\" + intelSubKeyName))
            {
                // A missing key or value reads as 0, so it gives false; a string value that is not
                // a number makes Convert.ToInt64 throw a FormatException.
                return key != null && Convert.ToInt64(key.GetValue(valueName, 0)) != 0;
            }
        }
    }
}
