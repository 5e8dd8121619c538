/*
 * Turns the middleware's NGSA disk pairs into DiskPair objects. Each pair's fast and slow handles
 * are resolved against the Disk list already held by SystemDataManager.Instance, not against the
 * middleware disk collection.
 */
using System.Collections.Generic;
using System.Linq;
using StorageModel;
using StorageModel.Data;
using Utils;
using Utils.Exceptions;
using MwNgsaDiskPairData = PSI.NgsaDiskPairData;

namespace MWClient.Factories
{
    public class MwDiskPairFactory : IStorageFactory<DiskPair>
    {
        private readonly MwDataProvider _storageDataProvider;

        public MwDiskPairFactory(IStorageDataProvider storageDataProvider)
        {
            // This is the same provider-type requirement as MwFactory, done here directly because
            // this class does not derive from it.
            _storageDataProvider = storageDataProvider as MwDataProvider;

            if (_storageDataProvider == null)
            {
                throw new UIException(ErrorCodes.UIErrorCode.InvalidDataProvider,
                    $"Given DataProvider has type {storageDataProvider.GetType()} but should be {typeof(MwDataProvider)}");
            }
        }

        public IEnumerable<DiskPair> Create()
        {
            var diskPairs = new List<DiskPair>();
            var systemDisks = SystemDataManager.Instance.SystemData.Disks.Items.ToList();

            foreach (var diskPair in _storageDataProvider.MiddlewareSystemDataModel.NgsaDiskPairCollection)
            {
                var fastDisk = systemDisks.FirstOrDefault(disk => disk.Id.Equals(diskPair.FastDiskHandle));
                var slowDisk = systemDisks.FirstOrDefault(disk => disk.Id.Equals(diskPair.SlowDiskHandle));

                // A pair is dropped silently when either handle has no matching disk in that list,
                // so pairs appear only for disks already loaded there.
                if (fastDisk != null && slowDisk != null)
                {
                    var optaneDiskPair = new DiskPair((uint) diskPair.PairID, fastDisk, slowDisk,
                        diskPair.NgsaDiskPairStatus);
                    diskPairs.Add(optaneDiskPair);
                }
            }

            return diskPairs;
        }
    }
}
