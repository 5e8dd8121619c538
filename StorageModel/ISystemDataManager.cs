namespace StorageModel
{
    /// <summary>
    /// MiddlewareManager calls InitializeSystemData before the provider's factories are set and
    /// before it connects.
    /// </summary>
    public interface ISystemDataManager
    {
        /// <summary>
        /// The system data
        /// </summary>
        SystemData SystemData { get; }

        /// <summary>
        /// Rebuild the system data whenever the provider's data changes
        /// </summary>
        void InitializeSystemData(IStorageDataProvider dataProvider);
    }
}
