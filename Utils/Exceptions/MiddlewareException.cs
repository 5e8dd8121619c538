using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils.Exceptions
{
    /// <summary>
    /// Errors the storage middleware reported; its HRESULT is the first error's.
    /// </summary>
    public class MiddlewareException : OptaneException
    {
        /// <summary>
        /// ToList enumerates the errors once, for both the message and the HResult.
        /// </summary>
        public MiddlewareException(IEnumerable<Exception> errors) : this(errors.ToList())
        {
        }

        /// <summary>
        /// With no errors the message is empty, there is no inner exception and HResult keeps the
        /// base default.
        /// </summary>
        private MiddlewareException(List<Exception> errors)
            : base(string.Join(Environment.NewLine, errors.Select(e => e.Message)), errors.FirstOrDefault())
        {
            if (errors.Count > 0)
            {
                HResult = errors[0].HResult;
            }
        }
    }
}
