namespace Utils.Exceptions
{
    /// <summary>
    /// The machine must restart before the storage can be managed.
    /// </summary>
    public class RebootPendingException : OptaneException
    {
        /// <summary>
        /// A fixed message, with no inner exception or chosen HRESULT.
        /// </summary>
        public RebootPendingException() : base("A reboot is pending.")
        {
        }
    }
}
