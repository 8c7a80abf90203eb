/*
 * The single exception type the serializer throws for checksum problems. It also wraps every other
 * read or write failure, keeping the original as InnerException, and the protected constructor
 * supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace SolneDor.SEIPluginConfiguration
{
    [Serializable]
    public class SeiPluginConfigurationException : Exception
    {
        public SeiPluginConfigurationException()
        {
        }

        public SeiPluginConfigurationException(string message) : base(message)
        {
        }
        public SeiPluginConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }
        protected SeiPluginConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
