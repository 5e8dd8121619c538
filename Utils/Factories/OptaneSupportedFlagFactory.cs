/*
 * Combines five booleans into one OptaneSupportedFlag value, one bit for each true argument.
 */
using Utils.Enums;

namespace Utils.Factories
{
    public static class OptaneSupportedFlagFactory
    {
        /// <summary>
        /// Creates the flags of what supports Optane memory.
        /// </summary>
        public static OptaneSupportedFlag CreateSupportedFlag(bool isSupported, bool cpu, bool feature, bool os, bool pch)
        {
            // For example, isSupported and cpu true with the rest false give Supported | Cpu, the
            // value 3; all false gives None.
            return (isSupported ? OptaneSupportedFlag.Supported : OptaneSupportedFlag.None) |
                   (cpu ? OptaneSupportedFlag.Cpu : OptaneSupportedFlag.None) |
                   (feature ? OptaneSupportedFlag.Feature : OptaneSupportedFlag.None) |
                   (os ? OptaneSupportedFlag.Os : OptaneSupportedFlag.None) |
                   (pch ? OptaneSupportedFlag.Pch : OptaneSupportedFlag.None);
        }
    }
}
