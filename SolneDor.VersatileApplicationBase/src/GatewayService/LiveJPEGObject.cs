using System;
using System.Text;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// JpegObject type for live images; a dewarping camera's stream also takes the client's dewarping movements.
    /// </summary>
    public class LiveJPEGObject : JpegObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LiveJPEGObject));

        /// <summary>Sends the movement to the transcoding stream as an RTSP SET_PARAMETER, as the RTSP handler does.</summary>
        public void SendDewarpingCommands(float panSpeed, float tiltSpeed, float zoomSpeed)
        {
            if (Socket == null || Shutdown)
            {
                return;
            }

            try
            {
                var request = "SET_PARAMETER RTSP/1.0\r\nContent-type: text/parameters\r\ndewarping\r\n" +
                              $"pan: {panSpeed}\r\ntilt: {tiltSpeed}\r\nzoom: {zoomSpeed}\r\n\r\n";
                Socket.Send(Encoding.ASCII.GetBytes(request));
            }
            catch (Exception ex)
            {
                Log.Error(nameof(SendDewarpingCommands), " Exception occured: " + ex.Message);
            }
        }
    }
}
