using SolneDor.Base;
using System;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Settings for one transcoding channel. The "-1" values in number and string fields mean the
    /// value is not set.
    /// </summary>
    public class TransCodingGatewayChannelSolneDorEntity : AnalyticsDevice
    {
        /// <summary>
        /// This field feeds GetName and is an instance field, so changing it changes the display
        /// name.
        /// </summary>
        protected string ClassName = "TransCodingGatewayChannelSolneDorEntity";

        /// <summary>Values of TranscodingState: 5 while the channel transcodes frames sent to it with a temporary token.</summary>
        public enum State
        {
            TemporaryToken = 5
        }
        /// <summary>
        /// Streaming mode 1 is the default; the values are not defined in this class.
        /// </summary>
        public long StreamingMode = 1;
        public long ArchiveTimestamp = -1;
        public long ArchiveEndTimestamp = -1;
        public long AlarmID = -1;
        public long AllocatorID = -1;
        /// <summary>The user the channel streams for (the gateway's session user), -1 none.</summary>
        public long UserID = -1;
        /// <summary>
        /// By default the channel asks for the mobile stream type.
        /// </summary>
        public int TranscodingStreamType = (int)eStreamType.eMobile;
        /// <summary>
        /// Holds the wanted, hypothetical codec setting. The Server or a decoding device might strive for a better, i.e. footer/hardware accellerated codec.
        /// </summary>
        public MediaCodec StreamingCodec = MediaCodec.Unknown;
        /// <summary>
        /// True by default, which means the stream is only passed on and not transcoded.
        /// </summary>
        public bool StreamingOnlyNoTranscoding = true;
        /// <summary>
        /// -1 means there is no size limit set.
        /// </summary>
        public int MaxWidth = -1;
        public int MaxHeight = -1;
        /// <summary>
        /// Port of the external Sink
        /// </summary>
        public long TranscodingStreamSourcePort = -1;
        /// <summary>
        /// IP of the external Sink
        /// </summary>
        public string TranscodingStreamSourceIP = "-1";
        /// <summary>
        /// The IP of the proxy-server to route the RTSP request through.
        /// </summary>
        public string ProxyIPAdress = "-1";
        /// <summary>
        /// When using a proxy server, clients will make RTSP requests to the address of the proxy,
        /// which needs to map that back to our actual RTSP server (going by our LAN IP)
        /// </summary>
        public string ExternalRTSPIP = "-1";
        /// <summary>
        /// -1 means there is no external RTSP port.
        /// </summary>
        public long ExternalRTSPPort = -1;
        /// <summary>
        /// Used by the server. This is the pipe the server uses as the distribute thread.
        /// </summary>
        [XmlIgnore]
        public TcpListener Tcplistener;
        /// <summary>
        /// Relevant for SeeView 3.x's SafeZone Plugin since that uses Streaming over HTTP, not RTSP. A server-side instance will have its delegate attribute filled in around the same time our connection thread is spawned; it will effectively call a method that sets the instance attributes and start the stream goig.
        /// </summary>
        [XmlIgnore]
        public Action<bool, bool, long> TranscodingStreamSetArchive;
        /// <summary>
        /// Relevant for SeeView 3.x's SafeZone Plugin since that uses Streaming over HTTP, not RTSP. A server-side instance will have its delegate attribute filled in around the same time our connection thread is spawned; it will effectively call a method that sets the instance attributes.
        /// </summary>
        [XmlIgnore]
        public Action<float, float, float> TranscodingStreamSetDewarping;

        /// <summary>
        /// Only the entity type is set here; every other field keeps its initializer.
        /// </summary>
        public TransCodingGatewayChannelSolneDorEntity()
        {
            this.Type = (EntityType)EntityTypes.TransCodingGatewayChannelSolneDor;
        }
        #region override Name property
        /// <summary>
        /// Der Name der Entität
        /// </summary>
        protected override string GetName()
        {
            // Display and log name, for example "TransCodingGatewayChannelSolneDorEntity<Cam1/4>".
            return this.ClassName + "<" + this.Name + "/" + ID.ToString() + ">";
        }

        public long TranscodingState;
        public bool ChannelEnabled;

        /// <summary>
        /// Vom C#-Client-Plugin werden Anfragen mit diesem Parameter auf true gesetzt. Codec und Dewarping sind in diesem Modus egal.
        /// </summary>
        public bool FastAsPossible;
        #endregion
    }
}
