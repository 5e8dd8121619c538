namespace Utils.Errors
{
    /// <summary>
    /// Where an error comes from.
    /// </summary>
    public enum ErrorCategory
    {
        /// <summary>
        /// Its name starts the message that ErrorFactory.Create builds, as in "Optane error".
        /// </summary>
        Optane,
    }
}
