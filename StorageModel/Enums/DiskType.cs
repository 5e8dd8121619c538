/*
 * Disk kinds; the XML repository's Enum.Parse needs an exact member name.
 */
namespace StorageModel.Enums
{
    public enum DiskType
    {
        PCIeSsd,
        Das,
        Ssd,
        Sshd,
        Hdd,
    }
}
