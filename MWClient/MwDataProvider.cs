/*
 * Connects to the PSI middleware, keeps its system data model and hands the middleware-backed
 * factories to the shared system data. ConnectAsync checks admin rights and a pending reboot,
 * records the controller type, connects and creates the model with retries, then subscribes to
 * middleware change events. Every model change, including the initial creation, is republished as
 * DataChanged. The factories read MiddlewareSystemDataModel when they create data, so they need a
 * completed ConnectAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using StorageModel;
using Utils;
using Utils.Enums;
using Utils.Errors;
using Utils.Exceptions;
using PSI;
using StorageModel.Data;
using StorageModel.StorageRepository;
using MWClient.Factories;

namespace MWClient
{
    [Export(typeof (IStorageDataProvider))]
    public class MwDataProvider : IStorageDataProvider
    {
        readonly ISystemDataManager _systemDataManager;
        private readonly ISystemDataRepository _systemDataRepository;
        /// <summary>
        /// The connect retry reads this to choose the AHCI-specific error, so ConnectAsync sets it
        /// before connecting.
        /// </summary>
        private ControllerType _controllerType;
        private const int WAIT_TIME_MILLISECONDS = 500;
        private const int MAX_RETRY_ATTEMPTS = 5;

        [ImportingConstructor]
        public MwDataProvider([Import]ISystemDataRepository systemDataRepository)
        {
            _systemDataManager = SystemDataManager.Instance;
            _systemDataRepository = systemDataRepository;
        }

        /// <summary>
        /// This constructor leaves the repository field unset.
        /// </summary>
        public MwDataProvider(ISystemDataManager systemDataManager)
        {
            _systemDataManager = systemDataManager;
        }

        public virtual PsiSystemDataModel MiddlewareSystemDataModel { get; private set; }

        public async Task ConnectAsync(string productId)
        {
            if (!AssemblyHelper.Instance.IsRunningAsAdmin)
            {
                throw new UIException(ErrorCodes.UIErrorCode.ConsiderRunningAsAdmin);
            }

            if (RebootPending.IsPending(productId))
            {
                throw new RebootPendingException();
            }

            _controllerType = PlatformChecker.Instance.ControllerType;

            await ConnectToMiddlewareAsync();
            await CreateDataModelAsync();

            PsiSystemDataModel.PsiSystemDataChanged += PsiSystemDataModel_PsiSystemDataChanged;

            // This check comes after connection, model creation and the event subscription, so a
            // caller receiving AhciNotSupported still has a connected provider that raises
            // DataChanged.
            if (_controllerType == ControllerType.AHCI)
            {
                throw new UIException(ErrorCodes.UIErrorCode.AhciNotSupported);
            }
        }

        public void Disconnect()
        {
            PsiSystemDataModel.Terminate();
        }

        /// <summary>
        /// Each factory receives this instance and casts it back to MwDataProvider, which succeeds
        /// here.
        /// </summary>
        public void SetFactories()
        {
            _systemDataManager.SystemData.Disks.SetFactory(new MwDiskFactory(this));
            _systemDataManager.SystemData.DiskPairs.SetFactory(new MwDiskPairFactory(this));
            _systemDataManager.SystemData.OptanesStatus.SetFactory(new MwOptaneStatusFactory(this));
            _systemDataManager.SystemData.OptaneStatistics.SetFactory(new MwOptaneStatisticsFactory(this));
        }

        public event EventHandler DataChanged;

        private async Task ConnectToMiddlewareAsync()
        {
            await RetryActionAsync(MAX_RETRY_ATTEMPTS,
                () =>
                {
                    var connected = PsiSystemDataModel.Connect();

                    // Any exception thrown here ends the retries at once; only a false return from
                    // Connect is retried. An init error mapped to NotRunAsAdministrator becomes
                    // AhciNotSupportedNoMw on an AHCI controller. Every other init error, and that
                    // one on other controllers, is rethrown as MiddlewareException.
                    if (PsiSystemDataModel.Readiness == DataModelReadiness.DataModelInitializationError &&
                        PsiSystemDataModel.InitError != null)
                    {
                        var errorCodeAsEnum =
                            ErrorFactory.GetErrorEnumValue(PsiSystemDataModel.InitError.HResult) as
                                ErrorCodes.SsiStatusErrorCode?;

                        if (!(errorCodeAsEnum.HasValue &&
                              errorCodeAsEnum.Value.Equals(ErrorCodes.SsiStatusErrorCode.NotRunAsAdministrator)))
                        {
                            throw new MiddlewareException(new[] {PsiSystemDataModel.InitError});
                        }

                        if (_controllerType == ControllerType.AHCI)
                        {
                            throw new UIException(ErrorCodes.UIErrorCode.AhciNotSupportedNoMw);
                        }

                        throw new MiddlewareException(new[] {PsiSystemDataModel.InitError});
                    }

                    return connected;
                }, "Could not connect to PSI after {0} attempts.");
        }

        private async Task CreateDataModelAsync()
        {
            await RetryActionAsync(MAX_RETRY_ATTEMPTS,
                () =>
                {
                    MiddlewareSystemDataModel = PsiSystemDataModel.Create();
                    return MiddlewareSystemDataModel != null;
                }, "Could not create system data model after {0} attempts");

            // This is raised once, after a non-null model is stored, so listeners are told when
            // the first data is available.
            OnDataChanged();
        }

        /// <summary>
        /// Calls the predicate on the thread pool up to the given number of times, waiting 500 ms
        /// after each false result, including the last. With 5 attempts that is 5 calls and about
        /// 2.5 s of waiting before UIException reports "after 5 attempts".
        /// </summary>
        private async Task RetryActionAsync(int attempts, Func<bool> predicate, string failureString)
        {
            var retryAttempts = 0;
            while (retryAttempts < attempts)
            {
                if (await Task.Run(predicate).ConfigureAwait(false))
                {
                    return;
                }
                await Task.Delay(WAIT_TIME_MILLISECONDS).ConfigureAwait(false);
                retryAttempts++;
            }

            var message = string.Format(failureString, retryAttempts);

            throw new UIException(ErrorCodes.UIErrorCode.MiddlewareProblem, message);
        }

        private void PsiSystemDataModel_PsiSystemDataChanged(object sender, PsiSystemDataChangedEventArgs e)
        {
            // The stored model is passed to UpdateForCompaction before DataChanged is raised, so
            // listeners are told only after that call returns.
            PsiSystemDataModel.UpdateForCompaction(MiddlewareSystemDataModel);
            OnDataChanged();
        }

        protected virtual void OnDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
