/*
 * Holds an immutable snapshot of one controller's state, set only by the constructor. Code that
 * changes a status, such as the mock controller, builds a new instance with the changed values.
 */
using StorageCommon;
using Utils.Enums;

namespace StorageModel.Data
{
    /// <summary>
    /// State of Optane memory on a controller.
    /// </summary>
    public class OptaneStatus
    {
        /// <summary>
        /// Values are stored as given and nothing is checked, so a progress above 100 is kept.
        /// </summary>
        public OptaneStatus(uint concatenatedVolumeId, NgsaOperationStatusDomain operationStatus, uint currentProgress,
            NgsaVolumeConcatStateDomain volumeConcatState, uint controllerId, OptaneSupportedFlag supportedFlag,
            bool initialMigrationHang, NgsaInitialDataLocationDomain initialDataLocation, bool isRestartRequired,
            uint? acceleratedDiskId, bool isOptaneEvent)
        {
            ConcatenatedVolumeId = concatenatedVolumeId;
            OperationStatus = operationStatus;
            CurrentProgress = currentProgress;
            VolumeConcatState = volumeConcatState;
            ControllerId = controllerId;
            SupportedFlag = supportedFlag;
            InitialMigrationHang = initialMigrationHang;
            InitialDataLocation = initialDataLocation;
            IsRestartRequired = isRestartRequired;
            AcceleratedDiskId = acceleratedDiskId;
            IsOptaneEvent = isOptaneEvent;
        }

        /// <summary>
        /// The mock controller copies this value unchanged in every change.
        /// </summary>
        public uint ConcatenatedVolumeId { get; }

        public NgsaOperationStatusDomain OperationStatus { get; }

        /// <summary>
        /// Progress of the current operation
        /// </summary>
        public uint CurrentProgress { get; }

        public NgsaVolumeConcatStateDomain VolumeConcatState { get; }

        /// <summary>
        /// The key DisableOptaneAsync uses to find the status to change.
        /// </summary>
        public uint ControllerId { get; }

        /// <summary>
        /// A flags value: several support bits can be combined with |.
        /// </summary>
        public OptaneSupportedFlag SupportedFlag { get; }

        public bool InitialMigrationHang { get; }

        public NgsaInitialDataLocationDomain InitialDataLocation { get; }

        /// <summary>
        /// The mock Reboot clears this flag, and the console adds a reboot header while it is true.
        /// </summary>
        public bool IsRestartRequired { get; }

        /// <summary>
        /// The disk Optane memory accelerates, null when none
        /// </summary>
        public uint? AcceleratedDiskId { get; }

        /// <summary>
        /// True when an Optane event was recorded
        /// </summary>
        public bool IsOptaneEvent { get; }
    }
}
