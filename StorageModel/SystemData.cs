using StorageModel.Data;

namespace StorageModel
{
    /// <summary>
    /// The storage of the system as the user interface shows it.
    /// </summary>
    public class SystemData
    {
        /// <summary>
        /// The properties have no setter, so a factory set on a collection stays with it for the
        /// life of this object.
        /// </summary>
        public SystemDataCollection<Disk> Disks { get; } = new SystemDataCollection<Disk>();

        public SystemDataCollection<DiskPair> DiskPairs { get; } = new SystemDataCollection<DiskPair>();

        public SystemDataCollection<OptaneStatus> OptanesStatus { get; } = new SystemDataCollection<OptaneStatus>();

        public SystemDataCollection<OptaneStatistics> OptaneStatistics { get; } =
            new SystemDataCollection<OptaneStatistics>();
    }
}
