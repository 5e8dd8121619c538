using System;

namespace Utils.Enums
{
    /// <summary>
    /// What of the platform supports Optane memory.
    /// </summary>
    [Flags]
    public enum OptaneSupportedFlag
    {
        /// <summary>
        /// Each member is a single bit, so any set combines; None means none.
        /// </summary>
        None = 0,
        Supported = 1,
        Cpu = 2,
        Feature = 4,
        Os = 8,
        Pch = 16,
    }
}
