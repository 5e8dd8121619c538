/*
 * Loads a data provider and an Optane controller through MEF from one client assembly beside the
 * main program, then connects the provider for the given product id. Init picks the mock or
 * middleware assembly, registers an XML system data repository for the loaded parts to import, and
 * composes this singleton so its two import properties get filled. DataProvider and
 * OptaneController stay null until Init has composed them. Any failure raises
 * ProviderInitializingError and then rethrows to the caller.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Threading.Tasks;

using StorageModel;
using StorageModel.StorageRepository;

using Utils;
using Utils.Exceptions;
using static Utils.ErrorCodes;
using Utils.Interfaces;

namespace StorageManager
{
    public class MiddlewareManager : IMiddlewareManager
    {
        /// <summary>
        /// Mock filename.
        /// </summary>
        private const String MOCK_CLIENT_DLL_FILE_NAME = "MockClient.dll";

        /// <summary>
        /// Middleware filename.
        /// </summary>
        private const String MW_CLIENT_DLL_FILE_NAME = "MWClient.dll";

        /// <summary>
        /// MEF data provider.
        /// </summary>
        [Import(typeof(IStorageDataProvider))]
        public IStorageDataProvider DataProvider { get; private set; }

        /// <summary>
        /// MEF Optane controller.
        /// </summary>
        [Import(typeof(IOptaneController))]
        public IOptaneController OptaneController { get; private set; }

        /// <summary>
        /// Initialize.
        /// </summary>
        /// <param name="usingMock">True if using mock, false otherwise</param>
        /// <param name="mockReadStatusFileName">Filename for mock read status</param>
        /// <param name="mockWriteStatusFileName">Filename for mock write status</param>
        /// <param name="productId">The OPI product id</param>
        /// <returns>Task for awaiting</returns>
        public async Task Init(bool usingMock, string mockReadStatusFileName, string mockWriteStatusFileName, string productId)
        {
            try
            {
                // Get folder of main program assembly.
                string folderPath = Path.GetDirectoryName(AssemblyHelper.Instance.AssemblyLocation);
                // Path.GetDirectoryName yields null when the location is null or a root path, so
                // there would be no folder to scan.
                if (folderPath == null)
                    throw new UIException(UIErrorCode.kNullFolderPBPInMW, null);

                // Create MEF catalog.
                DirectoryCatalog catalog;
                ISystemDataRepository dataRepository;

                // Get folder holding the provider.
                string providerFolder = Path.GetDirectoryName(AssemblyHelper.Instance.AssemblyLocation);
                // This is computed exactly like folderPath, so the file checks below and the
                // catalogs look in the same directory; this check also rejects an empty string.
                if (String.IsNullOrEmpty(providerFolder))
                {
                    throw new UIException(UIErrorCode.kNullMockClientFolder,
                        String.Format("Directory of {0} does not exist to get path to provider",
                        AssemblyHelper.Instance.AssemblyLocation));
                }

                // Only the mock branch rejects a null status file name; the middleware branch
                // passes mockWriteStatusFileName to the repository unchecked.
                if (usingMock)
                {
                    // Use Mock Provider.
                    string mockClientFilePath = Path.Combine(providerFolder, MOCK_CLIENT_DLL_FILE_NAME);
                    if (!File.Exists(mockClientFilePath))
                        throw new UIException(UIErrorCode.kNullMockProvider, String.Format("File {0} does not exist.", mockClientFilePath));

                    // Verify the mock status files.
                    if (mockReadStatusFileName == null)
                        throw new UIException(UIErrorCode.kInvalidXMLFile, null);

                    // The search pattern is a single file name, so only that assembly's exports
                    // can satisfy the imports, even if both client DLLs sit in the folder.
                    catalog = new DirectoryCatalog(folderPath, MOCK_CLIENT_DLL_FILE_NAME);
                    dataRepository = new XmlSystemDataRepository(mockReadStatusFileName);
                }
                else
                {
                    // Use Middleware Provider
                    string middlewareClientFilePath = Path.Combine(providerFolder, MW_CLIENT_DLL_FILE_NAME);
                    if (!File.Exists(middlewareClientFilePath))
                        throw new UIException(UIErrorCode.kNullMWProvider, String.Format("File {0} does not exist.", middlewareClientFilePath));

                    catalog = new DirectoryCatalog(folderPath, MW_CLIENT_DLL_FILE_NAME);
                    dataRepository = new XmlSystemDataRepository(mockWriteStatusFileName);
                }

                // The repository is registered before ComposeParts, so any part that imports
                // ISystemDataRepository during composition receives this instance.
                CompositionContainer container = new CompositionContainer(catalog);
                container.ComposeExportedValue(dataRepository);

                // Regular composition of parts (including optane controller).
                container.ComposeParts(this);
                if (DataProvider == null)
                    throw new UIException(UIErrorCode.kNullDataProviderInMW, null);
                if (OptaneController == null)
                    throw new UIException(UIErrorCode.kNullOptaneControllerInMW, null);

                // The provider is handed to SystemDataManager and its factories are set before
                // ConnectAsync is awaited.
                SystemDataManager.Instance.InitializeSystemData(DataProvider);
                DataProvider.SetFactories();
                await DataProvider.ConnectAsync(productId).ConfigureAwait(false);

                // Initialized all.
                MiddlewareInitialized?.Invoke(this, EventArgs.Empty);
                // The event fires before this flag is set, so handlers of MiddlewareInitialized
                // still read IsMiddlewareInitialized as false.
                IsMiddlewareInitialized = true;
            }
            catch (OptaneException mwex)
            {
                ProviderInitializingError?.Invoke(this, mwex);
                // ProviderInitializingError accepts UIException instances, so UIException derives
                // from OptaneException. The UIExceptions thrown earlier in the try block therefore
                // land here and are rethrown unwrapped with their stack intact.
                throw;
            }
            catch (System.Exception ex)
            {
                // Any other exception, such as a file or composition error, is wrapped with
                // kSystemExceptionInMW and keeps the original as its inner exception.
                UIException outex = new UIException(UIErrorCode.kSystemExceptionInMW, ex, null);
                ProviderInitializingError?.Invoke(this, outex);
                throw outex;
            }
        }

        /// <summary>
        /// This becomes true only after a fully successful Init, and no code path sets it back to
        /// false.
        /// </summary>
        public bool IsMiddlewareInitialized { get; private set; }

        public event EventHandler MiddlewareInitialized;
        public event EventHandler<OptaneException> ProviderInitializingError;
        
        /// <summary>
        /// Contructor.
        /// </summary>
        private MiddlewareManager()
        {
            // The constructor is private, so the static Instance property is the only
            // MiddlewareManager.
            this.IsMiddlewareInitialized = false;
        }

        /// <summary>
        /// Instance of the class.
        /// </summary>
        public static MiddlewareManager Instance { get; } = new MiddlewareManager();
    }
}
