using System;
using Utils.Exceptions;

namespace Utils.Errors
{
    /// <summary>
    /// Turns the middleware's HRESULTs into errors.
    /// </summary>
    public static class ErrorFactory
    {
        /// <summary>
        /// Creates the exception for an HRESULT.
        /// </summary>
        /// <param name="hresult">The HRESULT, which the exception carries</param>
        /// <param name="category">Where the error comes from</param>
        /// <returns>The exception</returns>
        public static Exception Create(int hresult, ErrorCategory category)
        {
            // Optane with unchecked((int)0xA0070005) gives "Optane error 0xA0070005
            // NotRunAsAdministrator". For an unknown HRESULT the last part is empty and TrimEnd
            // drops the trailing space.
            var message = string.Format("{0} error 0x{1:X8} {2}", category, hresult, GetErrorEnumValue(hresult));
            return new OptaneException(message.TrimEnd(), hresult);
        }

        /// <summary>
        /// Gets the error code that has the HRESULT.
        /// </summary>
        /// <param name="hresult">The HRESULT</param>
        /// <returns>The boxed error code, null when none has the HRESULT</returns>
        public static object GetErrorEnumValue(int hresult)
        {
            var type = typeof(ErrorCodes.SsiStatusErrorCode);
            // IsDefined takes the int as is because int is the enum's underlying type.
            return Enum.IsDefined(type, hresult) ? Enum.ToObject(type, hresult) : null;
        }
    }
}
