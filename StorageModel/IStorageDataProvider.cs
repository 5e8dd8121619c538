using System;
using System.Threading.Tasks;

namespace StorageModel
{
    /// <summary>
    /// Provider of the storage data: a plug-in that fills the system data through its factories.
    /// </summary>
    public interface IStorageDataProvider
    {
        /// <summary>
        /// Connect to the source of the data
        /// </summary>
        /// <param name="productId">The OPI product id</param>
        Task ConnectAsync(string productId);

        /// <summary>
        /// Disconnect from the source of the data
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Set the factories of the system data
        /// </summary>
        void SetFactories();

        /// <summary>
        /// When the data has changed
        /// </summary>
        event EventHandler DataChanged;
    }
}
