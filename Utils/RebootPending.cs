using Utils.Registries;

namespace Utils
{
    public static class RebootPending
    {
        /// <summary>
        /// True when the registry value HKEY_LOCAL_MACHINE\SOFTWARE\Intel\{productId}\RebootPending is non-zero.
        /// </summary>
        public static bool IsPending(string productId)
        {
            // A missing key or a missing value reads as false; neither throws.
            return OptaneEventRegistryHelper.IsFlagSet(productId, "RebootPending");
        }
    }
}
