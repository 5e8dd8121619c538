using System.Diagnostics;

namespace Utils
{
    public static class ShutdownHelper
    {
        /// <summary>
        /// Restarts the machine at once with Windows' shutdown.exe.
        /// </summary>
        public static void Reboot()
        {
            // /t 0 restarts with no delay; Dispose frees only the process handle and does not wait
            // for it to exit.
            Process.Start(new ProcessStartInfo("shutdown.exe", "/r /t 0") { UseShellExecute = false }).Dispose();
        }
    }
}
