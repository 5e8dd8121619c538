namespace StorageModel
{
    public class SystemDataManager : ISystemDataManager
    {
        /// <summary>
        /// The private constructor leaves Instance as the only object.
        /// </summary>
        private SystemDataManager()
        {
        }

        /// <summary>
        /// Instance of the class.
        /// </summary>
        public static SystemDataManager Instance { get; } = new SystemDataManager();

        public SystemData SystemData { get; } = new SystemData();

        public void InitializeSystemData(IStorageDataProvider dataProvider)
        {
            // Each call adds another handler, so calling this twice makes every change rebuild all
            // four collections twice.
            dataProvider.DataChanged += (sender, e) =>
            {
                // Disks first: the disk pairs are made of them.
                SystemData.Disks.Rebuild();
                SystemData.DiskPairs.Rebuild();
                SystemData.OptanesStatus.Rebuild();
                SystemData.OptaneStatistics.Rebuild();
            };
        }
    }
}
