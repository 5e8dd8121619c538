// Stand-in for the storage middleware's StorageCommon: the enumerations of its data and actions.
namespace StorageCommon
{
    public enum UpdateReasonDomain
    {
        UpdateReasonEnableNgsaFromVolumes,
        UpdateReasonDisableNgsaFromController,
    }

    public enum NgsaOperationStatusDomain
    {
        NgsaStatusNotEnabled,
        NgsaStatusEnabled,
        NgsaStatusEnablingOptaneInProgress,
        NgsaStatusEnablingOptaneSuspended,
        NgsaStatusDisablingOptaneInProgress,
        NgsaStatusDisablingOptaneSuspended,
        NgsaStatusDisablingOptaneSyncInProgress,
        NgsaStatusDisablingOptaneSyncSusspended,
    }

    public enum NgsaDiskValidStatusDomain
    {
        NgsaDiskIsValidNg,
        NgsaDiskIsValidOk,
    }

    public enum NgsaDiskConcatenationMemberDomain
    {
        Fast,
        Slow,
    }

    public enum DiskTypeDomain
    {
        SATA,
        PCIe,
        DAS,
    }

    public enum NgsaVolumeConcatStateDomain
    {
        NgsaVolumeNotConcatenated,
        NgsaVolumeConcatenated,
    }

    public enum NgsaInitialDataLocationDomain
    {
        NgsaInitialDataOnSlowDisk,
        NgsaInitialDataOnFastDisk,
    }

    public enum NgsaDiskPairStatusDomain
    {
        NgsaDiskPairStatusOk,
        NgsaDiskPairStatusDegraded,
    }
}
