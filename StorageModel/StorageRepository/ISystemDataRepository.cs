using System.Collections.Generic;
using StorageModel.Data;

namespace StorageModel.StorageRepository
{
    /// <summary>
    /// Store of the system data.
    /// </summary>
    public interface ISystemDataRepository
    {
        /// <summary>
        /// Read the system data from the store
        /// </summary>
        void Load();

        /// <summary>
        /// Mutable lists. The mock controller edits them in place and Load may replace them, so
        /// read the property each time rather than keeping a list.
        /// </summary>
        List<Disk> Disks { get; }

        List<DiskPair> DiskPairs { get; }

        List<OptaneStatus> OptanesStatus { get; }

        List<OptaneStatistics> OptaneStatistics { get; }
    }
}
