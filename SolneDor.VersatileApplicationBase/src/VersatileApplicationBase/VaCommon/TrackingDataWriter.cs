/*
 * Streams tracking data to a camera device manager over one TCP socket. When not connected,
 * SendTrackingData first calls InitConnection. InitConnection opens a fresh socket and sends two
 * headers, one for the video source and one for the analyzing entity, each led by a four-byte
 * magic value. Each frame then starts with the magic value left over from the second header,
 * followed by the timestamp, result type, payload length and payload. All integers have their
 * BitConverter bytes reversed, which is big-endian on a little-endian host. The shared _connected
 * flag is cleared by ResetConnection or by any send failure, so the next call reconnects.
 */
namespace SolneDor.VersatileApplicationBase.VaCommon
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using SolneDor.Base;

    public class TrackingDataWriter : ITrackingDataWriter
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TrackingDataWriter));

        private bool _connected;
        /// <summary>
        /// Time of the last logged send failure; the early start value guarantees the first failure
        /// is logged.
        /// </summary>
        private DateTime _trackingDataWritingFailed = new DateTime(1990, 1, 1);
        private Socket _socketToCm;
        /// <summary>
        /// Overwritten during InitConnection; the second value assigned there is the one every
        /// later frame starts with.
        /// </summary>
        private byte[] _magicHeader;
        private bool _trackingDataFailedOnce;
        /// <summary>
        /// Counts consecutive oversized payloads that were skipped.
        /// </summary>
        private int _trackingDataToBig;
        private string _logIdentifier;

        public TrackingDataWriter(DeviceLogger deviceLog)
        {
            _logIdentifier = deviceLog.DeviceName;
        }

        public void ResetConnection()
        {
            _connected = false;
        }

        /// <summary>
        /// Reverses byte order, e.g. BitConverter.GetBytes(1) = 01 00 00 00 becomes 00 00 00 01.
        /// Arrays of length 0 or 1 are returned unchanged.
        /// </summary>
        private static byte[] LittleToBig(byte[] value)
        {
            if (value.Length <= 1)
                return value;

            var invertedValue = new byte[value.Length];
            for (var i = 0; i < value.Length; i++)
            {
                invertedValue[value.Length - 1 - i] = value[i];
            }

            return invertedValue;
        }

        /// <summary>
        /// sessionID and clientID stay -1 unless the caller passes loop-calibration values.
        /// </summary>
        private void InitConnection(long videoSourceID, long analyzingEntityID, IPEndPoint cameraDeviceManagerHost, long sessionID = -1, long clientID = -1)
        {
            // magic header tcp connection
            _magicHeader = new byte[] { 218, 218, 186, 186 };
            // create videosource messageblock
            var messageblock1 = BitConverter.GetBytes(videoSourceID);
            
            // convert videosource messageblock
            messageblock1 = LittleToBig(messageblock1);
            // close existing socket connection
            if (_socketToCm != null)
            {
                // The previous socket is closed before a new one replaces it, so a reconnect does
                // not leave the old connection open.
                _socketToCm.Close();
                _socketToCm.Dispose();
            }
            // create socket
            _socketToCm = new Socket(cameraDeviceManagerHost.AddressFamily, SocketType.Stream, ProtocolType.Tcp)
                              {
                                  SendBufferSize = 64, 
                                  NoDelay = true
                              };
            // connect to cameradevicemanager and send videosource header
            try
            {
                _socketToCm.Connect(cameraDeviceManagerHost);
                _socketToCm.Send(_magicHeader);
                _socketToCm.Send(messageblock1);
                _socketToCm.Send(new byte[] { 0x03 });
                // Video source header: magic (4) + ID (8) + 0x03 (1) + 51 zero bytes = 64 bytes,
                // matching the 64-byte send buffer set above.
                _socketToCm.Send(new byte[51]);
            }
            catch (Exception e)
            {
                // A failed connect is only logged; the second header is still attempted on the
                // same socket, and _connected is set only if that succeeds.
                Log.Error("InitConnection", _logIdentifier, "Tracking Data header failed...");
                Log.Error("InitConnection", _logIdentifier, e.Message);
            }
            // create analyzing entity name message block
            var messageblock2 = Encoding.UTF8.GetBytes("OV Regel aus .net");
            // create length
            var messageblock3 = LittleToBig(BitConverter.GetBytes(messageblock2.Length));
            // Header order is magic, entity ID (8 bytes), name length (4 bytes), client ID and
            // session ID (8 bytes each), then the UTF-8 name. The length is sent before the IDs
            // even though it describes the name at the end.
            var messageblock4 = LittleToBig(BitConverter.GetBytes(analyzingEntityID));

            // magic header tcp connection
            _magicHeader = new byte[] { 218, 218, 186, 202 };
            // send analyzing entity header
            try
            {
                _socketToCm.Send(_magicHeader);
                _socketToCm.Send(messageblock4);
                _socketToCm.Send(messageblock3);
                _socketToCm.Send(LittleToBig(BitConverter.GetBytes(clientID)));
                _socketToCm.Send(LittleToBig(BitConverter.GetBytes(sessionID)));
                _socketToCm.Send(messageblock2);

                // Reached only after every header part was handed to the socket without an
                // exception.
                _connected = true;
            }
            catch (Exception tex)
            {
                Log.Error("InitConnection", _logIdentifier, "description  failed..");
                Log.Error("InitConnection", _logIdentifier, tex.Message);
            }
        }

        public void SendTrackingData(TrackingDataInformation trackingDataInformation)
        {
            // Connect is also attempted lazily here. A failed Connect is logged in InitConnection
            // and leaves the writer not connected, so the next call tries again.
            if (!_connected)
            {
                _logIdentifier = trackingDataInformation.MyName;
                Log.Info("SendTrackingData", _logIdentifier, $"Init connection for sending tracking data to {trackingDataInformation.CameraDeviceManagerHost}");
                // Only loop calibration sends real session and client IDs; otherwise
                // InitConnection's -1 defaults are used.
                if (trackingDataInformation.LoopCalibration)
                    InitConnection(trackingDataInformation.VideoSourceID, trackingDataInformation.AnalyzingEntityID, trackingDataInformation.CameraDeviceManagerHost, trackingDataInformation.SessionId, trackingDataInformation.ClientId);
                else
                    InitConnection(trackingDataInformation.VideoSourceID, trackingDataInformation.AnalyzingEntityID, trackingDataInformation.CameraDeviceManagerHost);
            }

            try
            {
                // The timestamp is sent incremented by one.
                var timestamp = LittleToBig(BitConverter.GetBytes(trackingDataInformation.Timestamp + 1));
                // Result type is 50 for loop calibration and 49 otherwise, sent as a 4-byte int.
                var analyzingResultType = LittleToBig(trackingDataInformation.LoopCalibration ? BitConverter.GetBytes(50) : BitConverter.GetBytes(49));

                // Payloads over 100000 bytes are dropped without touching the socket. The counter
                // logs the first drop and every 1000th drop, and resets to zero at Int32.MaxValue
                // so the increment cannot overflow.
                if (trackingDataInformation.TrackingData.Length > 100000)
                {
                    _trackingDataToBig++;
                    if (_trackingDataToBig == 1)
                        Log.Error("SendTrackingData", _logIdentifier, $"Can not send Tracking Data because size is: {trackingDataInformation.TrackingData.Length} bytes.");
                    if (_trackingDataToBig % 1000 == 0)
                        Log.Error("SendTrackingData", _logIdentifier, $"Could not send Tracking Data {_trackingDataToBig} times in a row.");
                    if (_trackingDataToBig == Int32.MaxValue)
                    {
                        Log.Error("SendTrackingData", _logIdentifier, $"Could not send Tracking Data {_trackingDataToBig} times in a row.");
                        _trackingDataToBig = 0;
                    }
                    return;
                }
                // The first accepted payload after a run of drops logs how many were skipped, then
                // resets the counter.
                if (_trackingDataToBig > 0)
                    Log.Error("SendTrackingData", _logIdentifier, $"Send Tracking Data after {_trackingDataToBig} fails.");
                _trackingDataToBig = 0;

                var analyzingResultsDataLength = LittleToBig(BitConverter.GetBytes(trackingDataInformation.TrackingData.Length));

                // Example with an 8-byte timestamp and a 10-byte payload: 4 magic + 8 timestamp +
                // 4 type + 4 length + 10 = 30 bytes. Building one buffer lets a single Send carry
                // the whole frame.
                var data = new byte[_magicHeader.Length + timestamp.Length + analyzingResultType.Length + 4 + trackingDataInformation.TrackingData.Length];

                Array.Copy(_magicHeader, 0, data, 0, _magicHeader.Length);
                Array.Copy(timestamp, 0, data, _magicHeader.Length, timestamp.Length);
                Array.Copy(analyzingResultType, 0, data, _magicHeader.Length + timestamp.Length, analyzingResultType.Length);
                Array.Copy(analyzingResultsDataLength, 0, data, _magicHeader.Length + timestamp.Length + analyzingResultType.Length, 4);
                Array.Copy(trackingDataInformation.TrackingData, 0, data, _magicHeader.Length + timestamp.Length + analyzingResultType.Length + 4, trackingDataInformation.TrackingData.Length);


                _socketToCm.Send(data);

                // Restoration is logged only after a failure was logged, and then only once.
                if (_trackingDataFailedOnce)
                {
                    _trackingDataFailedOnce = false;
                    Log.Info("SendTrackingData", _logIdentifier, "Tracking data writing restored...");
                }

            }
            catch (Exception e)
            {
                // Failures are logged at most once a minute, but every failure clears _connected
                // so the next call rebuilds the connection.
                if (_trackingDataWritingFailed < DateTime.Now - new TimeSpan(0, 1, 0))
                {
                    _trackingDataFailedOnce = true;
                    _trackingDataWritingFailed = DateTime.Now;
                    Log.Error("SendTrackingData", _logIdentifier, $"tracking data writing to {trackingDataInformation.CameraDeviceManagerHost} failed...");
                    Log.Error("SendTrackingData", _logIdentifier, e.Message);
                }
                _connected = false;
            }
        }
    }
}
