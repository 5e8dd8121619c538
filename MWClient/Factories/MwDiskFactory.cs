/*
 * Builds the Disk list from the middleware data model, one Disk per middleware disk entry. For
 * each entry it derives a disk type and asks the middleware whether the disk can serve as the slow
 * and as the fast member. It then takes the model and SCSI address from the end device with the
 * same DeviceID, and classifies the disk's role against the first NGSA entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StorageCommon;
using StorageModel;
using StorageModel.Data;
using StorageModel.Enums;
using Utils.Logging;
using DirectActions = PSI.DirectActions;
using MwDiskData = PSI.DiskData;
using MwEndDeviceData = PSI.EndDeviceData;
using MwNGSAData = PSI.NGSAData;

namespace MWClient.Factories
{
    public class MwDiskFactory : MwFactory, IStorageFactory<Disk>
    {
        public MwDiskFactory(IStorageDataProvider storageDataProvider): base(storageDataProvider)
        {
        }

        public IEnumerable<Disk> Create()
        {
            var result = new List<Disk>();
            // Only the first NGSA entry is consulted; with none, every disk gets usage None.
            var optane = StorageDataProvider.MiddlewareSystemDataModel.NGSACollection.FirstOrDefault();
            var endDevices = StorageDataProvider.MiddlewareSystemDataModel.EndDeviceCollection;

            foreach (var disk in StorageDataProvider.MiddlewareSystemDataModel.DiskCollection)
            {
                var diskType = GetDiskType(disk);

                // The status starts as NgsaDiskIsValidNg so a failed check still yields a value;
                // the exception is logged and the loop goes on instead of aborting the whole list.
                var slowDiskValidStatus = NgsaDiskValidStatusDomain.NgsaDiskIsValidNg;
                try
                {
                    slowDiskValidStatus = DirectActions.CheckIfDiskNgsaValid(disk.DeviceID, NgsaDiskConcatenationMemberDomain.Slow);
                }
                catch (Exception e)
                {
                    Log4NetMediator.Logger.Error($"Slow disk {disk.DeviceID} is not valid", e);
                }

                var fastDiskValidStatus = NgsaDiskValidStatusDomain.NgsaDiskIsValidNg;
                try
                {
                    fastDiskValidStatus = DirectActions.CheckIfDiskNgsaValid(disk.DeviceID, NgsaDiskConcatenationMemberDomain.Fast);
                }
                catch (Exception e)
                {
                    Log4NetMediator.Logger.Error($"Fast disk {disk.DeviceID} is not valid", e);
                }

                var endDevice = endDevices.FirstOrDefault(e => e.DeviceID == disk.DeviceID);
                // Without a matching end device, both the model and the SCSI address stay null.
                var diskModel = endDevice?.Model.Trim();
                var scsi = endDevice != null
                    ? new Scsi((uint) endDevice.ScsiHost.Value, (uint) endDevice.ScsiBus.Value,
                        (uint) endDevice.ScsiTarget.Value, (uint) endDevice.ScsiLun.Value)
                    : null;
                var usage = GetOptaneUsage(optane, disk.DeviceID);

                var diskToAdd = new Disk(disk.DeviceID, disk.TotalSize, diskType,
                    disk.IsSystemDisk, slowDiskValidStatus, fastDiskValidStatus, diskModel, scsi,
                    usage);
                result.Add(diskToAdd);
            }

            return result;
        }

        /// <summary>
        /// Order matters: a PCIe SSD and a non-SSD DAS disk are picked out first, then any other
        /// SSD, then SSHD, with HDD as the fallback. For example, an SSD reporting DAS fails the
        /// second test, which requires non-SSD, and becomes Ssd.
        /// </summary>
        private static DiskType GetDiskType(MwDiskData disk)
        {
            if (disk.IsSsd && disk.DiskType.Equals(DiskTypeDomain.PCIe))
            {
                return DiskType.PCIeSsd;
            }
            if (!disk.IsSsd && disk.DiskType.Equals(DiskTypeDomain.DAS))
            {
                return DiskType.Das;
            }
            if (disk.IsSsd)
            {
                return DiskType.Ssd;
            }
            if (disk.IsSshd)
            {
                return DiskType.Sshd;
            }
            return DiskType.Hdd;
        }

        /// <summary>
        /// The accelerated disk maps to Memory and the fast disk to Boot, with Memory checked
        /// first. With accelerated handle 3 and fast handle 5, disk 3 gives Memory, disk 5 Boot and
        /// disk 7 None. A missing accelerated handle gives None even for the fast disk.
        /// </summary>
        private static DiskOptaneUsage GetOptaneUsage(MwNGSAData optane, uint diskId)
        {
            if (optane?.AcceleratedDiskHandle == null)
            {
                return DiskOptaneUsage.None;
            }
            if (optane.AcceleratedDiskHandle.Value == diskId)
            {
                return DiskOptaneUsage.Memory;
            }
            if (optane.FastDiskHandle == null)
            {
                return DiskOptaneUsage.None;
            }
            return optane.FastDiskHandle.Value == diskId ? DiskOptaneUsage.Boot : DiskOptaneUsage.None;
        }
    }
}
