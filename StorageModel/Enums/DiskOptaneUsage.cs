namespace StorageModel.Enums
{
    /// <summary>
    /// What a disk is to Optane memory.
    /// </summary>
    public enum DiskOptaneUsage
    {
        /// <summary>
        /// Member names are parsed from the XML status files, so renaming a member breaks existing
        /// files.
        /// </summary>
        None,
        Memory,
        Boot,
    }
}
