using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SolneDor.TextResources;

namespace SolneDor.Base
{
    /// <summary>
    /// Describes all properties of a capture mode.
    /// </summary>
    [System.Serializable]
    public class CaptureModeDefinition : System.IEquatable<CaptureModeDefinition>, System.ICloneable
    {
        /// <summary>
        /// Its stream list is null, so Copy and DefaultStreamDefinition throw on this instance.
        /// </summary>
        public static readonly CaptureModeDefinition UndefinedCaptureMode =
            new CaptureModeDefinition(new CameraResolution("undefined", "undefined", 1, 1, 1), "", false, null, 0, 0);

        /// <summary>
        /// The default resolution of the capture mode. Default: CameraResolution()
        /// </summary>
        public CameraResolution Resolution = new CameraResolution();

        /// <summary>
        /// The suffix which defines the capture mode, will be added to the camera type
        /// regarding the capture mode in portaltool. Default: ""
        /// </summary>
        public string ModeSuffix = "";

        /// <summary>
        /// If the capture mode needs a reboot of the camera.
        /// </summary>
        public bool RebootRequired = false;

        /// <summary>
        /// The maximum total number of streams for this capture mode.
        /// </summary>
        public int MaxTotalNumberOfStreams = 1;

        /// <summary>
        /// The StreamDefinitions containing the stream info of this capture mode.
        /// </summary>
        public List<StreamDefinition> MultiStreamingDefinitions;

        /// <summary>
        /// The default stream of multistreaming definitions.
        /// </summary>
        public int DefaultStreamDefinitionIndex = 0;

        /// <summary>
        /// Default constructor should only be used for serialization
        /// </summary>
        public CaptureModeDefinition()
        {
            this.MultiStreamingDefinitions = new List<StreamDefinition>();
        }

        public CaptureModeDefinition(CameraResolution resolution, string modeSuffix, bool rebootRequired, List<StreamDefinition> multiStreamingDefinitions,
                                     int defaultStreamDefinitionIndex, int maxTotalNumberOfStreams)
        {
            this.ModeSuffix = modeSuffix;
            this.Resolution = resolution;
            this.RebootRequired = rebootRequired;

            // The list is stored by reference, not copied.
            this.MultiStreamingDefinitions = multiStreamingDefinitions;
            this.MaxTotalNumberOfStreams = maxTotalNumberOfStreams;
            this.DefaultStreamDefinitionIndex = defaultStreamDefinitionIndex;
        }

        #region IEquatable<CaptureModeDefinition> Members

        public override bool Equals(object obj)
        {
            return Equals(obj as CaptureModeDefinition);
        }

        public bool Equals(CaptureModeDefinition other)
        {
            if (other == null)
                return false;

            // Throws when Resolution is null.
            if (!Resolution.Equals(other.Resolution))
                return false;
            if (!ModeSuffix.Equals(other.ModeSuffix))
                return false;
            if (RebootRequired != other.RebootRequired)
                return false;
            if (DefaultStreamDefinitionIndex != other.DefaultStreamDefinitionIndex)
                return false;
            if (MaxTotalNumberOfStreams != other.MaxTotalNumberOfStreams)
                return false;

            // At least check whether the list are set the same way
            if (MultiStreamingDefinitions == null)
            {
                if (other.MultiStreamingDefinitions == null)
                    return true;

                return false;
            }

            if (!MultiStreamingDefinitions.SequenceEqual(other.MultiStreamingDefinitions))
                return false;

            return true;
        }

        public int GetHashCode(CaptureModeDefinition captureModeDefinition)
        {
            // The hash is based on ToString, meaning display text plus suffix, which is a subset
            // of the fields Equals compares.
            return this.ToString().GetHashCode();
        }

        public override int GetHashCode()
        {
            return GetHashCode(this);
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return Copy();
        }

        public CaptureModeDefinition Copy()
        {
            CaptureModeDefinition copy = new CaptureModeDefinition();
            copy.DefaultStreamDefinitionIndex = this.DefaultStreamDefinitionIndex;
            copy.MaxTotalNumberOfStreams = this.MaxTotalNumberOfStreams;
            copy.ModeSuffix = this.ModeSuffix;
            copy.RebootRequired = this.RebootRequired;
            copy.Resolution = this.Resolution.Copy();
            // Each stream definition is cloned, so the copy shares no definitions; this throws
            // when the list is null.
            copy.MultiStreamingDefinitions = this.MultiStreamingDefinitions.Select(item => (StreamDefinition) item.Clone()).ToList();

            return copy;
        }

        #endregion

        [XmlIgnore]
        public StreamDefinition DefaultStreamDefinition
        {
            get
            {
                // With IsOnSSIVersion set, the first H264 stream is preferred over a default that
                // is not H264; if none exists the default at the index is still used.
                if (OemResources.IsOnSSIVersion && MultiStreamingDefinitions[DefaultStreamDefinitionIndex].StreamingMode != MediaCodec.H264)
                {
                    foreach (var streamDef in MultiStreamingDefinitions)
                    {
                        if (streamDef.StreamingMode == MediaCodec.H264)
                            return streamDef;
                    }
                }

                // Throws when the index is outside the list.
                return MultiStreamingDefinitions[DefaultStreamDefinitionIndex];
            }
        }

        public override string ToString()
        {
            return this.Resolution.DisplayResolution + this.ModeSuffix;
        }
    }
}
