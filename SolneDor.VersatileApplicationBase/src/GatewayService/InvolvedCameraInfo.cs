using System.Runtime.Serialization;
using SolneDor.Media;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Information about an involved camera in a triggered alarm.
    /// </summary>
    [DataContract]
    public struct InvolvedCameraInfo
    {
        /// <summary>
        /// Gets or sets the entity ID of the involved camera.
        /// </summary>
        [DataMember]
        public long EntityID { get; set; }
        /// <summary>
        /// Gets or sets the name of the camera.
        /// </summary>
        [DataMember]
        public string EntityName { get; set; }
        /// <summary>
        /// Gets or sets the recording start time.
        /// </summary>
        [DataMember]
        public long StartRecording { get; set; }
        /// <summary>
        /// Gets or sets the recording stop time.
        /// </summary>
        [DataMember]
        public long StopRecording { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="InvolvedCameraInfo"/> class.
        /// </summary>
        /// <param name="cameraEntityID">The entity ID of the camera.</param>
        /// <param name="entityName">The name of the camera.</param>
        /// <param name="startRecording">The recording start time.</param>
        /// <param name="stopRecording">The recording stop time.</param>
        public InvolvedCameraInfo(long cameraEntityID, string entityName, long startRecording, long stopRecording)
            : this()
        {
            // The parameterless this() call is required in a struct constructor so the
            // auto-property backing fields are assigned before the setters run.
            EntityID = cameraEntityID;
            // The name is stored as given; null is not replaced by an empty string.
            EntityName = entityName;
            // StartRecording and StopRecording are copied unchecked, so a stop time before the
            // start time is passed through unchanged.
            StartRecording = startRecording;
            StopRecording = stopRecording;
        }
    }
}
