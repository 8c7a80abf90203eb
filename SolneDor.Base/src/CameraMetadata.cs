using System.Xml.Serialization;

namespace SolneDor.Base
{
    /// <summary>
    ///  Camera metadata, stored with every sequence information file
    /// </summary>
    [XmlRoot("CameraMetadata")]
    [System.Serializable]
    public class CameraMetadata
    {
        /// <summary>
        /// The current pan/tilt position of a PTZ camera
        /// </summary>
        public string CurrentPresetPosition;
    }
}
