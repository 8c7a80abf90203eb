/*
 * Streams tracking data to a remote host over a single TCP socket using big-endian binary framing.
 * SendTrackingData calls InitConnection whenever the writer is not marked connected.
 * InitConnection opens a fresh socket, sends a 64-byte session header and then a description
 * block, and only after both marks the writer connected. Each call then sends one packet made of a
 * 20-byte header and the payload, and any send failure clears Connected so that the next call
 * reconnects. ResetConnection and Dispose also clear Connected.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase
{
    public class TrackingDataWriter : ITrackingDataWriter
    {
        private bool Connected;
        private TcpClient TcpClientTrackingData;
        private string LogIdentifier = string.Empty;
        private byte[] MagicHeader;
        private Socket SocketToCm;
        /// <summary>
        /// Set when a failure is logged, so that the next successful send logs that writing was
        /// restored.
        /// </summary>
        private bool TrackingDataFailedOnce;
        /// <summary>
        /// Counts consecutive payloads dropped for exceeding 100000 bytes.
        /// </summary>
        private int TrackingDataToBig;
        /// <summary>
        /// Time of the last logged send failure; it starts far in the past, so the first failure is
        /// always logged.
        /// </summary>
        private DateTime TrackingDataWritingFailed = new DateTime(1990, 1, 1);
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TrackingDataWriter(DeviceLogger deviceLog)
        {
            LogIdentifier = deviceLog.DeviceName;
        }

        #region ITrackingDataWriter Member

        public void ResetConnection()
        {
            Connected = false;
        }

        #endregion

        /// <summary>
        /// Reverses the byte order, which on a little-endian host (where BitConverter puts the
        /// least significant byte first) gives big-endian bytes. Example: the int 17 comes from
        /// BitConverter as {17,0,0,0} and leaves here as {0,0,0,17}. Arrays of zero or one byte are
        /// returned unchanged.
        /// </summary>
        private static byte[] LittleToBig(byte[] value)
        {
            if (value.Length <= 1)
                return value;

            var invert = new byte[value.Length];
            for (var i = 0; i < value.Length; i++)
            {
                invert[value.Length - 1 - i] = value[i];
            }

            return invert;
        }

        private void InitConnection(long videoSourceID, long analyzingEntityID, IPEndPoint cameraDeviceManagerHost, long sessionID = -1, long clientID = -1)
        {
            MagicHeader = new byte[4] { 218, 218, 186, 186 };
            var vsID = BitConverter.GetBytes(videoSourceID);
            vsID = LittleToBig(vsID);

            // Closes and disposes the socket from any earlier attempt before replacing it.
            if (null != SocketToCm)
            {
                SocketToCm.Close();
                SocketToCm.Dispose();
            }

            // The socket is created outside the try block and connected inside it, so a failed
            // Connect is logged and leaves the writer marked as not connected.
            SocketToCm = new Socket(cameraDeviceManagerHost.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            // The send buffer equals the size of the header sent below: 4 + 8 + 1 + 51 = 64 bytes.
            SocketToCm.SendBufferSize = 64;
            SocketToCm.NoDelay = true;

            try
            {
                SocketToCm.Connect(cameraDeviceManagerHost);
                SocketToCm.Send(MagicHeader);

                SocketToCm.Send(vsID);

                SocketToCm.Send(new byte[] { 0x03 });

                // Pads the header: 4 magic bytes, 8 ID bytes and 1 byte, plus these 51 zeros, make
                // 64 bytes.
                SocketToCm.Send(new byte[51]);
            }
            catch (Exception e)
            {
                Log.Error("InitConnection", LogIdentifier, $"Tracking Data header failed...");
                Log.Error("InitConnection", LogIdentifier, e.Message);
            }

            // MagicHeader for tracking data send.
            MagicHeader = new byte[] { 218, 218, 186, 202 };
            var aeID = LittleToBig(BitConverter.GetBytes(analyzingEntityID));
            var data = Encoding.UTF8.GetBytes("OV Regel aus .net");
            // Length of the UTF-8 description, 17 bytes for this text, sent as a 4-byte big-endian
            // int.
            var dataSize = LittleToBig(BitConverter.GetBytes(data.Length));

            // This block runs even when the connect above failed; its sends then throw too, and
            // Connected stays false.
            try
            {
                SocketToCm.Send(MagicHeader);
                SocketToCm.Send(aeID);
                SocketToCm.Send(dataSize);
				SocketToCm.Send(LittleToBig(BitConverter.GetBytes(clientID)));
				// Without loop calibration both IDs default to -1, which goes out as eight 0xFF
				// bytes each.
				SocketToCm.Send(LittleToBig(BitConverter.GetBytes(sessionID)));
				SocketToCm.Send(data);
                Connected = true;
            }
            catch (Exception e)
            {
                Log.Error("InitConnection", LogIdentifier, $"description  failed..");
                Log.Error("InitConnection", LogIdentifier, e.Message);
            }
        }

        /// <summary>
        /// The check runs at the top of every call, so a failed initialization is retried on the
        /// next frame.
        /// </summary>
        public void SendTrackingData(TrackingDataInformation trackingDataInformation)
        {
            if (!Connected)
            {
                // On each reconnect the log identifier is taken from the data, replacing the
                // device name set in the constructor.
                LogIdentifier = trackingDataInformation.MyName;
                Log.Info("SendTrackingData", LogIdentifier, $"Init connection for sending tracking data to {trackingDataInformation.CameraDeviceManagerHost}");
				if (trackingDataInformation.LoopCalibration)
				{
					InitConnection(trackingDataInformation.VideoSourceID, trackingDataInformation.AnalyzingEntityID,
						trackingDataInformation.CameraDeviceManagerHost, trackingDataInformation.SessionId, trackingDataInformation.ClientId);
				}
				else
				{
					InitConnection(trackingDataInformation.VideoSourceID, trackingDataInformation.AnalyzingEntityID,
						trackingDataInformation.CameraDeviceManagerHost);
				}
            }

            try
            {
                // The timestamp sent is one greater than the one supplied, as an 8-byte big-endian
                // value.
                var timestamp = LittleToBig(BitConverter.GetBytes(trackingDataInformation.Timestamp + 1));
                // A 4-byte option field: 50 with loop calibration, 49 without.
                var retransformOption = trackingDataInformation.LoopCalibration
                    ? LittleToBig(BitConverter.GetBytes(50))
                    : LittleToBig(BitConverter.GetBytes(49));

                // Oversized payloads are dropped. The first in a run is logged, then every 1000th,
                // and the counter restarts once it reaches int.MaxValue, so the increment never
                // overflows.
                if (trackingDataInformation.TrackingData.Length > 100000)
                {
                    ++TrackingDataToBig;
                    if (TrackingDataToBig == 1)
                    {
                        Log.Error("SendTrackingData", LogIdentifier,
                            $"Can not send Tracking Data because size is: {trackingDataInformation.TrackingData.Length} bytes.");
                    }
                    if (TrackingDataToBig % 1000 == 0)
                    {
                        Log.Error("SendTrackingData", LogIdentifier,
                            $"Could not send Tracking Data {TrackingDataToBig} times in a row.");
                    }
                    if (int.MaxValue == TrackingDataToBig)
                    {
                        Log.Error("SendTrackingData", LogIdentifier,
                            $"Could not send Tracking Data {TrackingDataToBig} times in a row.");
                        TrackingDataToBig = 0;
                    }
                    return;
                }
                // The next payload within the limit logs how many were dropped and ends the run.
                if (TrackingDataToBig > 0)
                {
                    Log.Error("SendTrackingData", LogIdentifier,
                        $"Send Tracking Data after {TrackingDataToBig} fails.");
                }
                TrackingDataToBig = 0;

                var sizeOfTrackingData = LittleToBig(BitConverter.GetBytes(trackingDataInformation.TrackingData.Length));
                // Packet layout: 4 magic bytes, 8 timestamp bytes, 4 option bytes and 4 length
                // bytes, then the payload; a 1000-byte payload gives a 1020-byte packet.
                var data = new byte[MagicHeader.Length + timestamp.Length + retransformOption.Length + 4 +
                                    trackingDataInformation.TrackingData.Length];
                Array.Copy(MagicHeader, 0, data, 0, MagicHeader.Length);
                Array.Copy(timestamp, 0, data, MagicHeader.Length, timestamp.Length);
                Array.Copy(retransformOption, 0, data, MagicHeader.Length + timestamp.Length, retransformOption.Length);
                Array.Copy(sizeOfTrackingData, 0, data, MagicHeader.Length + timestamp.Length + retransformOption.Length, 4);

                Array.Copy(trackingDataInformation.TrackingData, 0, data,
                    MagicHeader.Length + timestamp.Length + retransformOption.Length + 4, 
                    trackingDataInformation.TrackingData.Length);

                SocketToCm.Send(data);
                if (TrackingDataFailedOnce)
                {
                    TrackingDataFailedOnce = false;
                    Log.Info("SendTrackingData", LogIdentifier, "Tracking data writing restored...");
                }
            }
            catch (Exception e)
            {
                // Failures are logged at most once per minute, but every failure clears Connected.
                if (TrackingDataWritingFailed < DateTime.Now - new TimeSpan(0, 1, 0))
                {
                    TrackingDataFailedOnce = true;
                    TrackingDataWritingFailed = DateTime.Now;
                    Log.Error("SendTrackingData", LogIdentifier, $"tracking data writing failed...");
                    Log.Error("SendTrackingData", LogIdentifier, e.Message);
                }
                Connected = false;
            }
        }

        /// <summary>
        /// Connected is cleared here, so a later SendTrackingData call opens a new connection.
        /// </summary>
        public void Dispose()
        {
            Connected = false;
            if (TcpClientTrackingData != null)
                TcpClientTrackingData.Close();
            if (SocketToCm != null)
                SocketToCm.Close();
        }
    }
}
