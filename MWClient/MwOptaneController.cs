/*
 * Exposes enable, disable and reboot to callers through MEF. Enable and disable each build a new
 * action and await its Perform, so validation failures and middleware errors reach the caller as
 * exceptions from the awaited task.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using log4net;
using MWClient.Actions;
using Utils;
using Utils.Interfaces;
using Utils.Logging;

namespace MWClient
{
    [Export(typeof (IOptaneController))]
    public class MwOptaneController : IOptaneController
    {
        /// <summary>
        /// Enable optane on a given system
        /// </summary>
        public async Task EnableOptaneAsync(uint fastDiskId, uint slowDiskId)
        {
            // Both handles must be non-zero; EnableOptaneAction rejects zero with a
            // handle-specific error code.
            await new EnableOptaneAction
            {
                FastDiskId = fastDiskId,
                SlowDiskId = slowDiskId,
            }.Perform();
        }

        /// <summary>
        /// Disable optane on a given system
        /// </summary>
        public async Task DisableOptaneAsync(uint controllerId)
        {
            await new DisableOptaneAction
            {
                ControllerId = controllerId
            }.Perform();
        }

        public void Reboot()
        {
            ShutdownHelper.Reboot();
        }
    }
}
