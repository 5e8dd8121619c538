using System.Threading.Tasks;

namespace Utils.Interfaces
{
    public interface IOptaneController
    {
        /// <summary>
        /// Enable optane on a given system
        /// </summary>
        Task EnableOptaneAsync(uint fastDiskId, uint slowDiskId);

        /// <summary>
        /// Disable optane on a given system
        /// </summary>
        Task DisableOptaneAsync(uint controllerId);

        /// <summary>
        /// Restart the machine
        /// </summary>
        void Reboot();
    }
}
