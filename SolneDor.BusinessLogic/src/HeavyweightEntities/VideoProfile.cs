using System.Collections.Generic;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [System.Serializable()]
    public class VideoProfile
    {
        public bool IsStandardProfile;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsBaseProfile
        {
            get { return IsBaseProfileAlarmRecording || IsBaseProfileStandardRecording; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsBaseProfileStandardRecording;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsBaseProfileAlarmRecording;

        [System.Xml.Serialization.XmlElement("MediaCodec")]
        public SolneDor.Base.MediaCodec StreamingMode
        {
            get
            {
                if (OldStreamingMode.Equals("image/jpeg"))
                {
                    _streamingModeProperty = SolneDor.Base.MediaCodec.MJPEG;
                }
                else if (OldStreamingMode.Equals("video/mxpeg"))
                {
                    _streamingModeProperty = SolneDor.Base.MediaCodec.MxPEG;
                }
                else if (OldStreamingMode.Equals("video/mpeg-4"))
                {
                    _streamingModeProperty = SolneDor.Base.MediaCodec.MPEG4;

                }
                else if (OldStreamingMode.Equals("video/H.264"))
                {
                    _streamingModeProperty = SolneDor.Base.MediaCodec.H264;
                }
                else if (OldStreamingMode.Equals("video/RTSP"))
                {
                    _streamingModeProperty = SolneDor.Base.MediaCodec.RTSP;
                }
                return _streamingModeProperty;
            }
            set
            {
                _streamingModeProperty = value;
                OldStreamingMode = "";
            }
        }

        public string Name = string.Empty;
        public string StreamAlias = string.Empty;
        public List<int> Classifications = new List<int>();
        public Transmission Transmission = new Transmission(SolneDor.Base.TransmissionType.Unicast);
        public SolneDor.Base.CameraResolution ImageSize = new SolneDor.Base.CameraResolution("", "640x480", 640, 480,
            12000);

        [System.Xml.Serialization.XmlElement("StreamingMode")]
        public string OldStreamingMode = "";

        private SolneDor.Base.MediaCodec _streamingModeProperty = SolneDor.Base.MediaCodec.Unknown;
        public int Framerate = 12000;
        public int Quality = 50000;
        public int IFrameDistance = 1000;
        public int BandWidth = 4194304;
        public int BandwidthControl = SolneDor.Base.BandwidthControlMode.Variable.Value;
        public string GenericRTSPUrl = string.Empty;
        public string StreamName = string.Empty;

        public int RTSPPort = 554;
        //MPEG
        public int MPEGProfile = 6;

        //JPEG
        public int EncodingInterval = 1000;

        public bool AudioEnabled = false;
        public bool FetchPermanently = false;

        public VsMulticast Multicast = new VsMulticast();
        public VsMulticast DeviceMulticast = new VsMulticast();

        public override string ToString()
        {
            if (IsStandardProfile)
                return string.Format("{0} {1} {2} {3:F1} Standard Profile", GetType().Name, this.StreamingMode,
                    this.ImageSize.DisplayResolution, this.Framerate / 1000.0f);
            return string.Format("{0} {1} {2} {3:F1}", GetType().Name, this.StreamingMode,
                this.ImageSize.DisplayResolution, this.Framerate / 1000.0f);
        }

    };
}
