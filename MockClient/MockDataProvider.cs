/*
 * Serves system data from the repository. ConnectAsync loads the data on the thread pool and
 * raises DataChanged, and the factories from SetFactories read the repository's lists again at
 * each rebuild.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using StorageModel;
using StorageModel.Data;
using StorageModel.StorageRepository;

namespace MockClient
{
    /// <summary>
    /// Provides the system data of the mock status file.
    /// </summary>
    [Export(typeof (IStorageDataProvider))]
    public class MockDataProvider : IStorageDataProvider
    {
        private readonly ISystemDataRepository _systemDataRepository;

        [ImportingConstructor]
        public MockDataProvider([Import]ISystemDataRepository systemDataRepository)
        {
            _systemDataRepository = systemDataRepository;
        }

        /// <summary>
        /// The product id is ignored. SetFactories and the DataChanged subscription must come
        /// first; otherwise the rebuild finds no factory or no handler, and the collections stay
        /// empty.
        /// </summary>
        public Task ConnectAsync(string productId)
        {
            return Task.Run(() =>
            {
                _systemDataRepository.Load();
                OnDataChanged();
            });
        }

        public void Disconnect()
        {
        }

        public void SetFactories()
        {
            var systemData = SystemDataManager.Instance.SystemData;
            // Each lambda reads the repository property when Create runs, so it still sees the new
            // lists that Load puts in place.
            systemData.Disks.SetFactory(new MockFactory<Disk>(() => _systemDataRepository.Disks));
            systemData.DiskPairs.SetFactory(new MockFactory<DiskPair>(() => _systemDataRepository.DiskPairs));
            systemData.OptanesStatus.SetFactory(new MockFactory<OptaneStatus>(() => _systemDataRepository.OptanesStatus));
            systemData.OptaneStatistics.SetFactory(
                new MockFactory<OptaneStatistics>(() => _systemDataRepository.OptaneStatistics));
        }

        public event EventHandler DataChanged;

        /// <summary>
        /// Internal so that the mock controller can trigger a rebuild after it edits the lists.
        /// </summary>
        internal void OnDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
