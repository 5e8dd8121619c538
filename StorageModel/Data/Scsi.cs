/*
 * An immutable four-part SCSI address, which the console prints as host:bus:target:lun, e.g.
 * 0:1:2:3.
 */
namespace StorageModel.Data
{
    /// <summary>
    /// SCSI address of a disk.
    /// </summary>
    public class Scsi
    {
        public Scsi(uint host, uint bus, uint target, uint lun)
        {
            Host = host;
            Bus = bus;
            Target = target;
            Lun = lun;
        }

        public uint Host { get; }

        public uint Bus { get; }

        public uint Target { get; }

        public uint Lun { get; }
    }
}
