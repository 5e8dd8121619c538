// Stand-in for the storage middleware (PSI), which runs only on Windows with Intel's storage driver.
// It holds the platform it stands for, read from the XML file that the environment variable
// PSI_PLATFORM names (a serialized PsiSystemDataModel), and changes it as the actions ask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using StorageCommon;

namespace PSI
{
    public class PsiSystemDataModel
    {
        // The HRESULT for a disk or controller the platform does not hold (E_HANDLE).
        private const int InvalidHandle = unchecked((int)0x80070006);

        public List<NvcData> NvcCollection { get; set; } = new List<NvcData>();

        public List<NGSAData> NGSACollection { get; set; } = new List<NGSAData>();

        public List<DiskData> DiskCollection { get; set; } = new List<DiskData>();

        public List<EndDeviceData> EndDeviceCollection { get; set; } = new List<EndDeviceData>();

        public List<NgsaDiskPairData> NgsaDiskPairCollection { get; set; } = new List<NgsaDiskPairData>();

        // What GetOptimizationInfoData answers; none when the platform file has none.
        public OptimizationInfoData OptimizationInfo { get; set; }

        internal static PsiSystemDataModel Platform { get; private set; }

        public static DataModelReadiness Readiness { get; private set; }

        public static Exception InitError { get; private set; }

        public static event EventHandler<PsiSystemDataChangedEventArgs> PsiSystemDataChanged;

        public static bool Connect()
        {
            var fileName = Environment.GetEnvironmentVariable("PSI_PLATFORM");
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                Readiness = DataModelReadiness.DataModelNotReady;
                return false;
            }

            try
            {
                using (var stream = File.OpenRead(fileName))
                {
                    Platform = (PsiSystemDataModel) new XmlSerializer(typeof(PsiSystemDataModel)).Deserialize(stream);
                }
                InitError = null;
                Readiness = DataModelReadiness.DataModelReady;
                return true;
            }
            catch (Exception e)
            {
                InitError = e;
                Readiness = DataModelReadiness.DataModelInitializationError;
                return false;
            }
        }

        public static PsiSystemDataModel Create()
        {
            if (Platform == null)
            {
                return null;
            }
            var model = new PsiSystemDataModel();
            UpdateForCompaction(model);
            return model;
        }

        public static void UpdateForCompaction(PsiSystemDataModel model)
        {
            model.NvcCollection = Platform.NvcCollection.ToList();
            model.NGSACollection = Platform.NGSACollection.ToList();
            model.DiskCollection = Platform.DiskCollection.ToList();
            model.EndDeviceCollection = Platform.EndDeviceCollection.ToList();
            model.NgsaDiskPairCollection = Platform.NgsaDiskPairCollection.ToList();
        }

        public static void Terminate()
        {
            Platform = null;
            Readiness = DataModelReadiness.DataModelNotReady;
            PsiSystemDataChanged = null;
        }

        public static OptimizationInfoData GetOptimizationInfoData()
        {
            return Platform?.OptimizationInfo;
        }

        public static void InvokeAction(UpdateReasonDomain action, Dictionary<string, object> parameters,
            out List<MwError> errors)
        {
            var changed = action == UpdateReasonDomain.UpdateReasonEnableNgsaFromVolumes
                ? Enable((uint) parameters["fastdiskID"], (uint) parameters["slowdiskID"])
                : Disable((uint) parameters["NgsaControllerHandle"]);

            errors = changed ? new List<MwError>() : new List<MwError> {new MwError(InvalidHandle)};
            if (changed)
            {
                PsiSystemDataChanged?.Invoke(null, new PsiSystemDataChangedEventArgs());
            }
        }

        private static bool Enable(uint fastDiskId, uint slowDiskId)
        {
            var optane = Platform.NGSACollection.FirstOrDefault();
            if (optane == null || Platform.DiskCollection.All(d => d.DeviceID != fastDiskId) ||
                Platform.DiskCollection.All(d => d.DeviceID != slowDiskId))
            {
                return false;
            }

            optane.OperationStatus = NgsaOperationStatusDomain.NgsaStatusEnabled;
            optane.FastDiskHandle = fastDiskId;
            optane.AcceleratedDiskHandle = slowDiskId;
            optane.IsRestartRequired = true;
            Platform.NgsaDiskPairCollection.Add(new NgsaDiskPairData
            {
                PairID = Platform.NgsaDiskPairCollection.Select(p => p.PairID).DefaultIfEmpty().Max() + 1,
                FastDiskHandle = fastDiskId,
                SlowDiskHandle = slowDiskId,
            });
            return true;
        }

        private static bool Disable(uint controllerId)
        {
            var optane = Platform.NGSACollection.FirstOrDefault(n => n.ControllerID == controllerId);
            if (optane == null)
            {
                return false;
            }

            optane.OperationStatus = NgsaOperationStatusDomain.NgsaStatusNotEnabled;
            Platform.NgsaDiskPairCollection.RemoveAll(p =>
                p.FastDiskHandle == optane.FastDiskHandle && p.SlowDiskHandle == optane.AcceleratedDiskHandle);
            optane.FastDiskHandle = null;
            optane.AcceleratedDiskHandle = null;
            return true;
        }
    }

    public static class DirectActions
    {
        public static NgsaDiskValidStatusDomain CheckIfDiskNgsaValid(uint deviceId,
            NgsaDiskConcatenationMemberDomain member)
        {
            var disk = PsiSystemDataModel.Platform.DiskCollection.FirstOrDefault(d => d.DeviceID == deviceId);
            if (disk == null)
            {
                throw new ArgumentException(string.Format("The platform holds no disk {0}.", deviceId));
            }
            return member == NgsaDiskConcatenationMemberDomain.Fast
                ? disk.NgsaFastDiskValidStatus
                : disk.NgsaSlowDiskValidStatus;
        }
    }
}
