using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Structure that represents the rights of a mediaagent.
    /// </summary>
    public struct MediaAgentRights
    {
        /// <summary>
        /// Constructor for the structure, that can also be used to initialize all member
        /// variables.
        /// </summary>
        /// <param name="live">specifies whether live is enabled.</param>
        /// <param name="archive">specifies whether archive is licensed..</param>
        /// <param name="ptz">specifies whether PTZ is possible.</param>
        /// <param name="preset">specifies whether Preset is possible.</param>
        /// <param name="audio">specifies whether audio is possibe.</param>
        /// <param name="privacyZones">specifies whether privacy zones are possible</param>
        public MediaAgentRights(bool live, bool archive, bool ptz, bool preset, bool audio, bool privacyZones)
        {
            // A struct constructor must assign every field before it returns. Any new flag
            // therefore has to be set here as well, or the code will not compile. The default
            // struct value has every right set to false.
            this.Live = live;
            this.Archive = archive;
            this.PTZ = ptz;
            this.Preset = preset;
            this.Audio = audio;
            this.PrivacyZones = privacyZones;
        }

        /// <summary>
        /// specifies whether Live is possible.
        /// </summary>
        public bool Live;
        /// <summary>
        /// specifies whether Archive is possible.
        /// </summary>
        public bool Archive;
        /// <summary>
        /// specifies whether PTZ is possible.
        /// </summary>
        public bool PTZ;
        /// <summary>
        /// specifies whether Preset is possible.
        /// </summary>
        public bool Preset;
        /// <summary>
        /// specifies whether PrivacyZones are possible.
        /// </summary>
        public bool PrivacyZones;
        /// <summary>
        /// specifies whether audio is possibe.
        /// </summary>
        public bool Audio;
    }
}
