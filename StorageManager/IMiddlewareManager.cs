using Utils.Exceptions;
using Utils.Interfaces;
using StorageModel;
using System;
using System.Threading.Tasks;

namespace StorageManager
{
    /// <summary>
    /// Init is asynchronous and reports its outcome through events, with failures raised as
    /// ProviderInitializingError carrying an OptaneException. A subscriber added after
    /// initialization has finished will not receive MiddlewareInitialized, so check
    /// IsMiddlewareInitialized as well as subscribing before relying on DataProvider or
    /// OptaneController.
    /// </summary>
    public interface IMiddlewareManager
    {
        /// <summary>
        /// Get storage data provider
        /// </summary>
        IStorageDataProvider DataProvider { get; }

        /// <summary>
        /// Get Optane device controller.
        /// </summary>
        IOptaneController OptaneController { get; }

        /// <summary>
        /// Initialize middleware resources
        /// </summary>
        /// <param name="usingMock">True when using mock mode. false when using middleware mode</param>
        /// <param name="mockReadStatusFileName">Filename for mock read status</param>
        /// <param name="mockWriteStatusFileName">Filename for mock write status</param>
        /// <param name="productId">The OPI product id</param>
        /// <returns></returns>
        Task Init(bool usingMock, string mockReadStatusFileName, string mockWriteStatusFileName, string productId);

        /// <summary>
        /// Flag indicating if middleware intialized
        /// </summary>
        /// <returns>True if done, false otherwise</returns>
        bool IsMiddlewareInitialized { get;  }

        /// <summary>
        /// When middleware is initialized
        /// </summary>
        event EventHandler MiddlewareInitialized;

        /// <summary>
        /// When there is an error initializing the data provider
        /// </summary>
        event EventHandler<OptaneException> ProviderInitializingError;
    }
}
