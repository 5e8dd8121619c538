/*
 * Mimics enabling, disabling and rebooting by editing the repository's lists in place. After each
 * edit it raises the provider's DataChanged, so the system data is rebuilt from the edited lists.
 * Statuses are immutable, so each change swaps in a copy made by Change.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using StorageCommon;
using StorageModel;
using StorageModel.Data;
using StorageModel.StorageRepository;
using Utils;
using Utils.Exceptions;
using Utils.Interfaces;

namespace MockClient
{
    /// <summary>
    /// Enables and disables Optane memory in the mock data; no machine is touched.
    /// </summary>
    [Export(typeof (IOptaneController))]
    public class MockOptaneController : IOptaneController
    {
        private readonly MockDataProvider _dataProvider;
        private readonly ISystemDataRepository _systemDataRepository;

        [ImportingConstructor]
        public MockOptaneController([Import]IStorageDataProvider dataProvider,
            [Import]ISystemDataRepository systemDataRepository)
        {
            // The provider must be the MockDataProvider, because only that type exposes
            // OnDataChanged; any other type throws InvalidCastException here.
            _dataProvider = (MockDataProvider) dataProvider;
            _systemDataRepository = systemDataRepository;
        }

        public Task EnableOptaneAsync(uint fastDiskId, uint slowDiskId)
        {
            return Task.Run(() =>
            {
                // Both ids are checked before anything changes, so a bad id leaves the data
                // untouched.
                var fastDisk = FindDisk(fastDiskId, ErrorCodes.UIErrorCode.InvalidFastDiskId);
                var slowDisk = FindDisk(slowDiskId, ErrorCodes.UIErrorCode.InvalidSlowDiskId);
                var statuses = _systemDataRepository.OptanesStatus;
                // Only the first status is changed, so the list must hold at least one. That
                // status becomes enabled, requires a restart and records slowDiskId as the
                // accelerated disk.
                statuses[0] = Change(statuses[0], NgsaOperationStatusDomain.NgsaStatusEnabled, true, slowDiskId);
                var pairs = _systemDataRepository.DiskPairs;
                // The new pair id is the largest existing id plus 1, so ids {5} give 6.
                // DefaultIfEmpty makes an empty list give 1.
                pairs.Add(new DiskPair(pairs.Select(p => p.Id).DefaultIfEmpty().Max() + 1, fastDisk, slowDisk,
                    NgsaDiskPairStatusDomain.NgsaDiskPairStatusOk));
                _dataProvider.OnDataChanged();
            });
        }

        public Task DisableOptaneAsync(uint controllerId)
        {
            return Task.Run(() =>
            {
                var statuses = _systemDataRepository.OptanesStatus;
                var index = statuses.FindIndex(s => s.ControllerId == controllerId);
                if (index < 0)
                {
                    throw new UIException(ErrorCodes.UIErrorCode.InvalidControllerId,
                        string.Format("The mock data holds no controller {0}", controllerId));
                }
                var status = statuses[index];
                // Removes every pair whose slow disk is the accelerated disk; a null
                // AcceleratedDiskId matches no pair.
                _systemDataRepository.DiskPairs.RemoveAll(p => p.SlowDisk.Id == status.AcceleratedDiskId);
                // The restart flag stays as it was, and the accelerated disk is cleared.
                statuses[index] = Change(status, NgsaOperationStatusDomain.NgsaStatusNotEnabled,
                    status.IsRestartRequired, null);
                _dataProvider.OnDataChanged();
            });
        }

        /// <summary>
        /// No machine restarts in mock mode: the restart the statuses require is done.
        /// </summary>
        public void Reboot()
        {
            var statuses = _systemDataRepository.OptanesStatus;
            for (var i = 0; i < statuses.Count; i++)
            {
                // Each status keeps its operation state and its disk but no longer requires a
                // restart.
                statuses[i] = Change(statuses[i], statuses[i].OperationStatus, false, statuses[i].AcceleratedDiskId);
            }
            _dataProvider.OnDataChanged();
        }

        private Disk FindDisk(uint diskId, ErrorCodes.UIErrorCode errorCode)
        {
            var disk = _systemDataRepository.Disks.FirstOrDefault(d => d.Id == diskId);
            if (disk == null)
            {
                throw new UIException(errorCode, string.Format("The mock data holds no disk {0}", diskId));
            }
            return disk;
        }

        /// <summary>
        /// Copies every field of status except the three that are passed in.
        /// </summary>
        private static OptaneStatus Change(OptaneStatus status, NgsaOperationStatusDomain operationStatus,
            bool isRestartRequired, uint? acceleratedDiskId)
        {
            return new OptaneStatus(status.ConcatenatedVolumeId, operationStatus, status.CurrentProgress,
                status.VolumeConcatState, status.ControllerId, status.SupportedFlag, status.InitialMigrationHang,
                status.InitialDataLocation, isRestartRequired, acceleratedDiskId, status.IsOptaneEvent);
        }
    }
}
