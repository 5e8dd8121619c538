/*
 * Base exception with two constructors: one wraps an optional inner exception, and the other sets
 * HResult to the given code instead.
 */
using System;

namespace Utils.Exceptions
{
    /// <summary>
    /// Base of the application's errors.
    /// </summary>
    public class OptaneException : Exception
    {
        public OptaneException(string message, Exception innerException = null) : base(message, innerException)
        {
        }

        public OptaneException(string message, int hresult) : base(message)
        {
            HResult = hresult;
        }
    }
}
