/*
 * Reads all the system data from one XML file in Load and replaces each list property in turn.
 * Disks are read first, because pairs are built by looking up their disks by id. Each value comes
 * from an attribute that is cast or parsed by name. Any failure is rethrown as a UIException with
 * the invalid-XML code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using StorageCommon;
using StorageModel.Data;
using StorageModel.Enums;
using Utils;
using Utils.Enums;
using Utils.Exceptions;

namespace StorageModel.StorageRepository
{
    /// <summary>
    /// System data in an XML file: a root element holding Disk (with an optional Scsi child), DiskPair,
    /// OptaneStatus and OptaneStatistics elements, whose attributes are the arguments of their constructors.
    /// </summary>
    public class XmlSystemDataRepository : ISystemDataRepository
    {
        private readonly string _fileName;

        /// <summary>
        /// Constructor; the file is read by Load.
        /// </summary>
        public XmlSystemDataRepository(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// The lists start empty, so reading them before Load gives no items rather than null.
        /// </summary>
        public List<Disk> Disks { get; private set; } = new List<Disk>();

        public List<DiskPair> DiskPairs { get; private set; } = new List<DiskPair>();

        public List<OptaneStatus> OptanesStatus { get; private set; } = new List<OptaneStatus>();

        public List<OptaneStatistics> OptaneStatistics { get; private set; } = new List<OptaneStatistics>();

        public void Load()
        {
            try
            {
                var root = XDocument.Load(_fileName).Root;
                Disks = root.Elements("Disk").Select(ReadDisk).ToList();
                // Single needs exactly one disk for each id, so a pair that names a missing or
                // duplicated disk id fails the whole load.
                DiskPairs = root.Elements("DiskPair").Select(e => new DiskPair((uint) e.Attribute("Id"),
                    Disks.Single(d => d.Id == (uint) e.Attribute("FastDiskId")),
                    Disks.Single(d => d.Id == (uint) e.Attribute("SlowDiskId")),
                    Parse<NgsaDiskPairStatusDomain>(e, "Status"))).ToList();
                // Casting a missing attribute to uint or bool throws, so those attributes are
                // required. AcceleratedDiskId is cast to uint?, so it is null when absent.
                OptanesStatus = root.Elements("OptaneStatus").Select(e => new OptaneStatus(
                    (uint) e.Attribute("ConcatenatedVolumeId"), Parse<NgsaOperationStatusDomain>(e, "OperationStatus"),
                    (uint) e.Attribute("CurrentProgress"), Parse<NgsaVolumeConcatStateDomain>(e, "VolumeConcatState"),
                    (uint) e.Attribute("ControllerId"), Parse<OptaneSupportedFlag>(e, "SupportedFlag"),
                    (bool) e.Attribute("InitialMigrationHang"),
                    Parse<NgsaInitialDataLocationDomain>(e, "InitialDataLocation"),
                    (bool) e.Attribute("IsRestartRequired"), (uint?) e.Attribute("AcceleratedDiskId"),
                    (bool) e.Attribute("IsOptaneEvent"))).ToList();
                // The DateTime casts read the XML date-time format.
                OptaneStatistics = root.Elements("OptaneStatistics").Select(e => new OptaneStatistics(
                    (uint) e.Attribute("Id"), (DateTime) e.Attribute("OptimizationStart"),
                    (DateTime) e.Attribute("LastOptimizationStart"), (DateTime) e.Attribute("LastOptimizationEnd"),
                    (bool) e.Attribute("IsMigrationInProgress"))).ToList();
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, and its message is added
                // to the text.
                throw new UIException(ErrorCodes.UIErrorCode.kInvalidXMLFile, e,
                    string.Format("Cannot read the status file {0}: {1}", _fileName, e.Message));
            }
        }

        private static Disk ReadDisk(XElement disk)
        {
            // The Scsi child is optional: without it the disk gets a null address. A missing Model
            // attribute likewise gives a null model.
            var scsi = disk.Element("Scsi");
            return new Disk((uint) disk.Attribute("Id"), (ulong) disk.Attribute("TotalSize"),
                Parse<DiskType>(disk, "DiskType"), (bool) disk.Attribute("IsSystemDisk"),
                Parse<NgsaDiskValidStatusDomain>(disk, "SlowDiskValidStatus"),
                Parse<NgsaDiskValidStatusDomain>(disk, "FastDiskValidStatus"), (string) disk.Attribute("Model"),
                scsi == null
                    ? null
                    : new Scsi((uint) scsi.Attribute("Host"), (uint) scsi.Attribute("Bus"),
                        (uint) scsi.Attribute("Target"), (uint) scsi.Attribute("Lun")),
                Parse<DiskOptaneUsage>(disk, "OptaneUsage"));
        }

        private static T Parse<T>(XElement element, string attributeName)
        {
            // Enum.Parse matches member names case-sensitively and also accepts numbers and
            // comma-separated flag names. A missing attribute gives null, which makes Enum.Parse
            // throw.
            return (T) Enum.Parse(typeof(T), (string) element.Attribute(attributeName));
        }
    }
}
