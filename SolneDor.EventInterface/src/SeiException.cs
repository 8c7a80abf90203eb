/*
 * Defines a serializable exception whose constructors pass an optional message and inner exception
 * straight to the base Exception.
 */
using System;

namespace SolneDor.EventInterface
{
    [Serializable]
    public class SeiException : Exception
    {
        public SeiException()
        {
        }

        public SeiException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// The base class exposes the wrapped cause as InnerException.
        /// </summary>
        public SeiException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
