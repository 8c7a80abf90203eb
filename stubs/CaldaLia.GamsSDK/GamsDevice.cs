// Stand-in for a Brinozo DVR that the GAMS SDK reaches over the network (no such device here). A test or a
// host puts it on the network with its address, account and cameras; the frames it captures are recorded and
// shown live to open connections; its recordings answer the SDK's range queries and replays.
using System;
using System.Collections.Generic;

namespace CaldaLia
{
    public class GamsDevice
    {
        /// <summary>
        /// The devices the SDK can log in to. Removing one drops its open sessions.
        /// </summary>
        public static readonly List<GamsDevice> Network = new List<GamsDevice>();

        public string Host;
        public int Port;
        public string Username;
        public string Password;
        public List<Camera> Cameras = new List<Camera>();
        /// <summary>
        /// Recording capabilities bitmask: bit 3 fast forward/rewind, bit 4 the timeline API.
        /// </summary>
        public uint RecCapabilities = 1 << 4;
        public byte[] Inputs = new byte[0];
        public byte[] Outputs = new byte[0];

        internal readonly List<Frame> Recordings = new List<Frame>();

        internal class Frame
        {
            public int CameraId;
            public DateTime Time;
            public byte[] Data;
            public int Width;
            public int Height;
        }

        /// <summary>
        /// A camera of the device captures a frame: it is recorded and goes to the camera's open live connections.
        /// </summary>
        public void Capture(int cameraId, DateTime time, byte[] data, int width, int height)
        {
            var frame = new Frame { CameraId = cameraId, Time = time.ToUniversalTime(), Data = data, Width = width, Height = height };
            lock (GamsSDK.Sync)
            {
                int i = Recordings.Count;
                while (i > 0 && Recordings[i - 1].Time > frame.Time)
                    i--;
                Recordings.Insert(i, frame);
                GamsSDK.ShowLive(this, frame);
            }
        }
    }
}
