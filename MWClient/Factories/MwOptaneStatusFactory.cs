/*
 * Builds one OptaneStatus for each NGSA entry in the middleware data model. Each status combines
 * the entry's state with a support flag built from its five support fields and a progress value
 * chosen by operation status. It also carries the accelerated disk ID of the NVC entry on the same
 * controller and the result of OptaneEventRegistryHelper.CheckForOptaneEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StorageCommon;
using StorageModel;
using StorageModel.Data;
using Utils.Enums;
using Utils.Factories;
using Utils.Registries;
using MwNgsaData = PSI.NGSAData;
using PsiClient = PSI.PsiSystemDataModel;

namespace MWClient.Factories
{
    public class MwOptaneStatusFactory : MwFactory, IStorageFactory<OptaneStatus>
    {        
        public MwOptaneStatusFactory(IStorageDataProvider storageDataProvider) : base(storageDataProvider)
        {            
        }

        public IEnumerable<OptaneStatus> Create()
        {
            var result = new List<OptaneStatus>();
            var nvcCollection = StorageDataProvider.MiddlewareSystemDataModel.NvcCollection;
                        
            foreach (var optaneStatus in StorageDataProvider.MiddlewareSystemDataModel.NGSACollection)
            {
                var optaneSupportFlag = OptaneSupportedFlagFactory.CreateSupportedFlag(optaneStatus.IsSupported,
                        optaneStatus.IsSupported_CPU,
                        optaneStatus.IsSupported_Feature, optaneStatus.IsSupported_OS, optaneStatus.IsSupported_PCH);

                var currentProgres = CalculateCurrentProgres(optaneStatus);                
                // The NVC entry is matched on Controller, while the status is built with
                // ControllerID; with no match, the accelerated disk ID is passed as null.
                var matchingNvc = nvcCollection.FirstOrDefault(n => n.Controller == optaneStatus.Controller);                

                // The event check runs once for each NGSA entry rather than once per Create call.
                var optaneStatusToAdd = new OptaneStatus(optaneStatus.ConcatenatedVolumeID,
                    optaneStatus.OperationStatus, currentProgres, optaneStatus.VolumeConcatState,
                    optaneStatus.ControllerID, optaneSupportFlag, optaneStatus.NgsaInitialMigrationHang,
                    optaneStatus.InitialDataLocation, optaneStatus.IsRestartRequired, matchingNvc?.AcceleratedDiskID,
                    OptaneEventRegistryHelper.CheckForOptaneEvent());

                result.Add(optaneStatusToAdd);
            }
            return result;
        }

        /// <summary>
        /// Picks the progress counter that fits the current operation. While enabling it takes the
        /// lower of block migration and boot optimisation, so 80 and 40 give 40; while disabling,
        /// block migration; while disabling sync, cache sync. Not enabled, enabled and any unlisted
        /// status give 0.
        /// </summary>
        private uint CalculateCurrentProgres(MwNgsaData optaneStatus)
        {
            uint currentProgres;
            switch (optaneStatus.OperationStatus)
            {
                case NgsaOperationStatusDomain.NgsaStatusEnablingOptaneInProgress:
                case NgsaOperationStatusDomain.NgsaStatusEnablingOptaneSuspended:
                    currentProgres = Math.Min(optaneStatus.NgsaInitialBlockMigrationProgress,
                        optaneStatus.NgsaInitialBootOptimizationProgress);
                    break;
                case NgsaOperationStatusDomain.NgsaStatusDisablingOptaneInProgress:
                case NgsaOperationStatusDomain.NgsaStatusDisablingOptaneSuspended:
                    currentProgres = optaneStatus.NgsaInitialBlockMigrationProgress; 
                    break;
                case NgsaOperationStatusDomain.NgsaStatusDisablingOptaneSyncInProgress:
                case NgsaOperationStatusDomain.NgsaStatusDisablingOptaneSyncSusspended:
                    currentProgres = optaneStatus.NgsaBlockCacheSynchProgress;  
                    break;
                case NgsaOperationStatusDomain.NgsaStatusNotEnabled:
                case NgsaOperationStatusDomain.NgsaStatusEnabled:
                    currentProgres = 0;
                    break;
                default:
                    currentProgres = 0;
                    break;
            }
            return currentProgres;
        }
    }
}
