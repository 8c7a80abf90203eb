/*
 * Analytics device for the 3D server, holding a shared-memory URI, server configuration and
 * parameters, camera resolution and a list of video analysis rules, plus a generic pair type that
 * maps a status to a blob ID.
 */
using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AnalyticsServer3DDevice : AnalyticsDevice
    {
        protected const string Class = "AnalyticsServer3DDevice";

        private ILogger _log = LoggerFactory.GetLogger(typeof(AnalyticsServer3DDevice));

        public string SharedMemoryUri;
        public string ServerConfiguration;
        public string ServerParameters;
        public CameraResolution CameraResolution;
        /// <summary>
        /// Stays -1 until a configuration change timestamp is assigned.
        /// </summary>
        public long ServerConfigurationChangeTimestamp = -1;

        List<VideoAnalysisRule> _rulesProperty = new List<VideoAnalysisRule>();
        /// <summary>
        /// The setter replaces the list reference itself, so assigning null leaves Rules null.
        /// </summary>
        public List<VideoAnalysisRule> Rules
        {
            get { return _rulesProperty; }
            set { _rulesProperty = value; }
        }

        public AnalyticsServer3DDevice()
        {
            CameraFPS = 8000;
        }

        protected override string GetName()
        {
            return "AnalyticsServer3DDevice<" + Name + "/" + ID + ">";
        }
    }

    /// <summary>
    /// The fixed XmlType name gives every T the same XML type name.
    /// </summary>
    [System.Xml.Serialization.XmlType(TypeName = "GenericStatusBlobIdMapping")]
    public class GenericStatusBlobIdMapping<T>
    {
        public T Status;
        /// <summary>
        /// Stays -1 unless the two-argument constructor sets it.
        /// </summary>
        public long BlobID = -1;

        public GenericStatusBlobIdMapping()
        {
        }

        public GenericStatusBlobIdMapping(T status, long blobID)
        {
            Status = status;
            BlobID = blobID;
        }
    }
}
