namespace Utils
{
    /// <summary>
    /// Error codes of the application.
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>
        /// Errors of the user interface's back end.
        /// </summary>
        public enum UIErrorCode
        {
            /// <summary>
            /// The values are implicit from 0 in declaration order, so new codes go at the end to
            /// keep existing numbers.
            /// </summary>
            EmptyDataProvider,
            InvalidDataProvider,
            ConsiderRunningAsAdmin,
            AhciNotSupported,
            AhciNotSupportedNoMw,
            MiddlewareProblem,
            InvalidControllerId,
            InvalidFastDiskId,
            InvalidSlowDiskId,
            kNullFolderPBPInMW,
            kNullMockClientFolder,
            kNullMockProvider,
            kInvalidXMLFile,
            kNullMWProvider,
            kNullDataProviderInMW,
            kNullOptaneControllerInMW,
            kSystemExceptionInMW,
        }

        /// <summary>
        /// HRESULTs of the storage middleware.
        /// </summary>
        public enum SsiStatusErrorCode
        {
            /// <summary>
            /// unchecked because the HRESULT exceeds int.MaxValue; the int keeps its bit pattern.
            /// </summary>
            NotRunAsAdministrator = unchecked((int)0xA0070005),
        }
    }
}
