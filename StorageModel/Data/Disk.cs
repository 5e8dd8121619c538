using StorageCommon;
using StorageModel.Enums;

namespace StorageModel.Data
{
    /// <summary>
    /// A disk as the storage data reports it; immutable.
    /// </summary>
    public class Disk
    {
        /// <summary>
        /// The slow status comes before the fast one, and both have the same type, so the compiler
        /// will not catch a swap.
        /// </summary>
        public Disk(uint id, ulong totalSize, DiskType diskType, bool isSystemDisk,
            NgsaDiskValidStatusDomain slowDiskValidStatus, NgsaDiskValidStatusDomain fastDiskValidStatus,
            string model, Scsi scsi, DiskOptaneUsage optaneUsage)
        {
            Id = id;
            TotalSize = totalSize;
            DiskType = diskType;
            IsSystemDisk = isSystemDisk;
            SlowDiskValidStatus = slowDiskValidStatus;
            FastDiskValidStatus = fastDiskValidStatus;
            Model = model;
            Scsi = scsi;
            OptaneUsage = optaneUsage;
        }

        public uint Id { get; }

        /// <summary>
        /// Size in bytes
        /// </summary>
        public ulong TotalSize { get; }

        public DiskType DiskType { get; }

        public bool IsSystemDisk { get; }

        /// <summary>
        /// Whether the disk can be accelerated by Optane memory
        /// </summary>
        public NgsaDiskValidStatusDomain SlowDiskValidStatus { get; }

        /// <summary>
        /// Whether the disk can be Optane memory
        /// </summary>
        public NgsaDiskValidStatusDomain FastDiskValidStatus { get; }

        /// <summary>
        /// May be null; Program then prints an unknown label.
        /// </summary>
        public string Model { get; }

        /// <summary>
        /// SCSI address, null when unknown
        /// </summary>
        public Scsi Scsi { get; }

        public DiskOptaneUsage OptaneUsage { get; }
    }
}
