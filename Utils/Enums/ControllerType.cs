namespace Utils.Enums
{
    /// <summary>
    /// Mode of the platform's storage controller.
    /// </summary>
    public enum ControllerType
    {
        /// <summary>
        /// The values run 0, 1, 2 in order, so reordering changes them.
        /// </summary>
        AHCI,
        RAID,
        Other,
    }
}
