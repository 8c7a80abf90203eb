/*
 * Exception for analytics errors; its constructors only pass an optional message and inner
 * exception on to System.Exception.
 */
using System;

namespace Lanratra.Analytics.Contract.Exceptions
{
    public class AnalyticsException : Exception
    {
        public AnalyticsException()
        {
        }

        public AnalyticsException(string message)
            : base(message)
        {
        }

        public AnalyticsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
