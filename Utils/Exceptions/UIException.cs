using System;

namespace Utils.Exceptions
{
    /// <summary>
    /// An error of the user interface's back end, with its code.
    /// </summary>
    public class UIException : OptaneException
    {
        public UIException(ErrorCodes.UIErrorCode errorCode) : this(errorCode, null, null)
        {
        }

        public UIException(ErrorCodes.UIErrorCode errorCode, string message) : this(errorCode, null, message)
        {
        }

        public UIException(ErrorCodes.UIErrorCode errorCode, Exception innerException, string message)
            : base(message ?? innerException?.Message ?? errorCode.ToString(), innerException)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Code of the error.
        /// </summary>
        public ErrorCodes.UIErrorCode ErrorCode { get; }
    }
}
