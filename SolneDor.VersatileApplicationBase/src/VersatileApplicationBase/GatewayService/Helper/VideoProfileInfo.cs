using System.Collections.Generic;
using System.Runtime.Serialization;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.GatewayService.Helper
{
    /// <summary>
    /// The VideoProfileInfo object.
    /// </summary>
    [DataContract]
    public class VideoProfileInfo
    {
        /// <summary>
        /// The name of the video profile.
        /// </summary>
        [DataMember]
        public string Name { get;set; }

        /// <summary>
        /// The codec that is used for the video profile; h264 or mjpeg
        /// </summary>
        [DataMember]
        public string Codec { get;set; }

        /// <summary>
        /// The classification ids for which the video profile is used for
        /// </summary>
        [DataMember]
        public List<int> Classifications { get; set;}

        /// <summary>
        /// The image size that the video profile uses
        /// </summary>
        [DataMember]
        public CameraResolution ImageSize { get; set;}

        /// <summary>
        /// The framerate that the video profile uses
        /// </summary>
        [DataMember]
        public int Framerate { get;set;}

        /// <summary>
        /// The bandwidth that the video profile uses
        /// </summary>
        [DataMember]
        public int BandWidth { get; set; }

        /// <summary>
        /// The quality that the video profile uses
        /// </summary>
        [DataMember]
        public int Quality { get; set; }

        /// <summary>
        /// The constructor for the VideoProfileInfo.
        /// </summary>
        /// <param name="videoProfile">The video profile entity from which the information is used for the VideoProfileInfo.</param>
        public VideoProfileInfo(VideoProfile videoProfile)
        {
            // Every value is copied from the entity as it stands, so a null or empty name on the
            // profile reaches the client unchanged.
            Name = videoProfile.Name;
            // The streaming mode enum name becomes the codec string, so renaming an enum member
            // changes what clients receive.
            Codec = videoProfile.StreamingMode.ToString();
            // The list reference is shared with the entity, not copied, so changes to either list
            // show in both.
            Classifications = videoProfile.Classifications;
            ImageSize = videoProfile.ImageSize;
            Framerate = videoProfile.Framerate;
            BandWidth = videoProfile.BandWidth;
            Quality = videoProfile.Quality;
        }
    }
}
