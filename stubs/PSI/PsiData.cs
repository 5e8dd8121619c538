// Stand-in for the storage middleware's (PSI) data: what it reports of each disk, end device,
// Optane memory (NGSA) and NVC entry, disk pair and optimization, as read from the platform file.
using System;
using StorageCommon;

namespace PSI
{
    public enum DataModelReadiness
    {
        DataModelNotReady,
        DataModelReady,
        DataModelInitializationError,
    }

    public class DiskData
    {
        public uint DeviceID { get; set; }

        public ulong TotalSize { get; set; }

        public bool IsSystemDisk { get; set; }

        public bool IsSsd { get; set; }

        public bool IsSshd { get; set; }

        public DiskTypeDomain DiskType { get; set; }

        // What DirectActions.CheckIfDiskNgsaValid answers for the disk.
        public NgsaDiskValidStatusDomain NgsaFastDiskValidStatus { get; set; }

        public NgsaDiskValidStatusDomain NgsaSlowDiskValidStatus { get; set; }
    }

    public class EndDeviceData
    {
        public uint DeviceID { get; set; }

        public string Model { get; set; } = "";

        public int? ScsiHost { get; set; }

        public int? ScsiBus { get; set; }

        public int? ScsiTarget { get; set; }

        public int? ScsiLun { get; set; }
    }

    public class NGSAData
    {
        public string Controller { get; set; }

        public uint ControllerID { get; set; }

        public uint ConcatenatedVolumeID { get; set; }

        public NgsaOperationStatusDomain OperationStatus { get; set; }

        public NgsaVolumeConcatStateDomain VolumeConcatState { get; set; }

        public NgsaInitialDataLocationDomain InitialDataLocation { get; set; }

        public bool IsSupported { get; set; }

        public bool IsSupported_CPU { get; set; }

        public bool IsSupported_Feature { get; set; }

        public bool IsSupported_OS { get; set; }

        public bool IsSupported_PCH { get; set; }

        public bool NgsaInitialMigrationHang { get; set; }

        public bool IsRestartRequired { get; set; }

        public uint NgsaInitialBlockMigrationProgress { get; set; }

        public uint NgsaInitialBootOptimizationProgress { get; set; }

        public uint NgsaBlockCacheSynchProgress { get; set; }

        public uint? FastDiskHandle { get; set; }

        public uint? AcceleratedDiskHandle { get; set; }
    }

    public class NvcData
    {
        public string Controller { get; set; }

        public uint? AcceleratedDiskID { get; set; }
    }

    public class NgsaDiskPairData
    {
        public int PairID { get; set; }

        public uint FastDiskHandle { get; set; }

        public uint SlowDiskHandle { get; set; }

        public NgsaDiskPairStatusDomain NgsaDiskPairStatus { get; set; }
    }

    public class OptimizationInfoData
    {
        // Seconds since 1970-01-01 UTC.
        public long LastOptimizationStart { get; set; }

        public long LastOptimizationEnd { get; set; }

        public long OptimizationStart { get; set; }

        public bool IsMigrationInProgress { get; set; }
    }

    public class MwError
    {
        public MwError(int hresult)
        {
            HResult = hresult;
        }

        public int HResult { get; }
    }

    public class PsiSystemDataChangedEventArgs : EventArgs
    {
    }
}
