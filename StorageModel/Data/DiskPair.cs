using StorageCommon;

namespace StorageModel.Data
{
    /// <summary>
    /// A fast disk (Optane memory) paired with the slow disk it accelerates.
    /// </summary>
    public class DiskPair
    {
        /// <summary>
        /// Holds the Disk objects themselves. The XML repository resolves their ids when it loads.
        /// </summary>
        public DiskPair(uint id, Disk fastDisk, Disk slowDisk, NgsaDiskPairStatusDomain status)
        {
            Id = id;
            FastDisk = fastDisk;
            SlowDisk = slowDisk;
            Status = status;
        }

        public uint Id { get; }

        public Disk FastDisk { get; }

        public Disk SlowDisk { get; }

        public NgsaDiskPairStatusDomain Status { get; }
    }
}
