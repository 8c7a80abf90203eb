// Stand-in for GamsSDK, the SWIG module class of the GAMS SDK whose tvcc_* functions call the native SDK library
// of Brinozo DVRs (not available here). Only the functions the DVR plug-in calls. They act on the GamsDevice
// objects on GamsDevice.Network: login sessions, live and replay connections of their cameras, the recordings'
// timeline, days, hours and minutes. Times handed out are the client's local time (the plug-in asks for the
// client time format); the timeline takes and gives seconds since 1970.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace CaldaLia
{
    public class GamsSDK
    {
        internal static readonly object Sync = new object();
        private static readonly Dictionary<int, Session> Sessions = new Dictionary<int, Session>();
        private static int _lastHandle;
        private static IntPtr _lastList = IntPtr.Zero;

        private class Session
        {
            public GamsDevice Device;
            public Dictionary<int, Connection> Connections = new Dictionary<int, Connection>();
            public int Trend = 1;
            public int Turn;
        }

        private class Connection
        {
            public int CameraId;
            public bool Live;
            public Queue<GamsDevice.Frame> LiveFrames = new Queue<GamsDevice.Frame>();
            public DateTime Position;
        }

        internal static void ShowLive(GamsDevice device, GamsDevice.Frame frame)
        {
            foreach (var session in Sessions.Values.Where(s => s.Device == device))
                foreach (var connection in session.Connections.Values.Where(c => c.Live && c.CameraId == frame.CameraId))
                    connection.LiveFrames.Enqueue(frame);
            Monitor.PulseAll(Sync);
        }

        public static void tvcc_getversion(ref version_no version)
        {
            version.major = 1;
            version.minor = 0;
        }

        public static int tvcc_init()
        {
            return (int)login_errors.TVCC_NO_ERROR;
        }

        public static int tvcc_set_time_format(int format)
        {
            return format == (int)time_format.TVCC_TIME_FORMAT_CLIENT ? (int)login_errors.TVCC_NO_ERROR : (int)login_errors.TVCC_PARAM_ERROR;
        }

        /// <summary>
        /// Replays are sent as fast as they are read; there is nothing to synchronise.
        /// </summary>
        public static int tvcc_set_rec_synchronization(int synchronize)
        {
            return (int)login_errors.TVCC_NO_ERROR;
        }

        public static int tvcc_login_extended(string host, int port, string username, string password, int saveCredentials)
        {
            lock (Sync)
            {
                var device = GamsDevice.Network.Find(d => d.Host == host && d.Port == port);
                if (device == null)
                    return (int)login_errors.TVCC_PARAM_ERROR;
                if (device.Username != username || device.Password != password)
                    return (int)login_errors.TVCC_INVALID_CREDENTIALS;
                Sessions[++_lastHandle] = new Session { Device = device };
                return _lastHandle;
            }
        }

        public static int tvcc_logout(int serverHandle)
        {
            lock (Sync)
            {
                bool known = Sessions.Remove(serverHandle);
                Monitor.PulseAll(Sync);
                return known ? (int)login_errors.TVCC_NO_ERROR : (int)login_errors.TVCC_GEN_ERROR;
            }
        }

        public static int tvcc_poll(int serverHandle)
        {
            lock (Sync)
                return Find(serverHandle) != null ? (int)login_errors.TVCC_NO_ERROR : (int)login_errors.TVCC_CONNECT_ERROR;
        }

        public static int tvcc_set_frame_format(int serverHandle, int format)
        {
            return (int)frame_formats.TVCC_FRAME_COMPRESSED;
        }

        public static int tvcc_get_rec_capabilities(int serverHandle, ref uint capabilities)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return (int)login_errors.TVCC_PARAM_ERROR;
                capabilities = session.Device.RecCapabilities;
                return (int)login_errors.TVCC_NO_ERROR;
            }
        }

        /// <summary>
        /// cameras is an array of pointers to Camera blocks; count comes in as its length and goes out as the
        /// number of cameras written.
        /// </summary>
        public static int tvcc_get_cameras(int serverHandle, IntPtr cameras, ref int count)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return (int)login_errors.TVCC_PARAM_ERROR;
                count = Math.Min(count, session.Device.Cameras.Count);
                for (int i = 0; i < count; i++)
                    Marshal.StructureToPtr(session.Device.Cameras[i], Marshal.ReadIntPtr(cameras, i * IntPtr.Size), false);
                return (int)login_errors.TVCC_NO_ERROR;
            }
        }

        public static int tvcc_get_machine_info(int serverHandle, IntPtr buffer, int size, ref int written)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return (int)login_errors.TVCC_PARAM_ERROR;
                byte[] info = System.Text.Encoding.ASCII.GetBytes(session.Device.Host + ":" + session.Device.Port + " cameras " + session.Device.Cameras.Count);
                written = Math.Min(info.Length, size);
                Marshal.Copy(info, 0, buffer, written);
                return (int)login_errors.TVCC_NO_ERROR;
            }
        }

        /// <summary>
        /// Fills timeline.recs with one bitmask (64 bit) per minute from fromInSeconds: bit i is set when the
        /// device's i-th camera recorded in that minute.
        /// </summary>
        public static int tvcc_get_rec_timeline(int serverHandle, int fromInSeconds, ref rec_timeline_t_ timeline, ref int maxEntries)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return (int)login_errors.TVCC_PARAM_ERROR;
                var cameras = session.Device.Cameras;
                var masks = new long[maxEntries];
                bool recorded = false;
                foreach (var frame in session.Device.Recordings)
                {
                    long minute = ((long)(frame.Time - Epoch).TotalSeconds - fromInSeconds) / 60;
                    int camera = cameras.FindIndex(c => c.id == frame.CameraId);
                    if (frame.Time >= Epoch.AddSeconds(fromInSeconds) && minute < maxEntries && camera >= 0)
                    {
                        masks[minute] |= 1L << camera;
                        recorded = true;
                    }
                }
                timeline.start_time = fromInSeconds;
                timeline.time_interval = 60;
                timeline.n_intervals = maxEntries;
                timeline.n_cameras = cameras.Count;
                Marshal.Copy(masks, 0, timeline.recs, maxEntries);
                return recorded ? (int)login_errors.TVCC_NO_ERROR : (int)login_errors.TVCC_NO_DATA;
            }
        }

        public static int tvcc_get_rec_mdays(int serverHandle, ref Camera camera, int year, int month, ref IntPtr days, ref int length)
        {
            return RecordedList(serverHandle, camera.id, t => t.Year == year && t.Month == month, t => t.Day, ref days, ref length);
        }

        /// <summary>
        /// date is DDMMYYYY; the answer lists the hours with recordings, space separated.
        /// </summary>
        public static int tvcc_get_rec_hours(int serverHandle, ref Camera camera, string date, ref IntPtr hours, ref int length)
        {
            return RecordedList(serverHandle, camera.id, t => t.ToString("ddMMyyyy") == date, t => t.Hour, ref hours, ref length);
        }

        public static int tvcc_get_rec_minutes(int serverHandle, ref Camera camera, string date, int hour, ref IntPtr minutes, ref int length)
        {
            return RecordedList(serverHandle, camera.id, t => t.ToString("ddMMyyyy") == date && t.Hour == hour, t => t.Minute, ref minutes, ref length);
        }

        public static int tvcc_open_live_connection(int serverHandle, ref int connection, ref Camera camera, IntPtr window, int width, int height)
        {
            return Open(serverHandle, camera.id, true, DateTime.MinValue, ref connection);
        }

        public static int tvcc_close_live_connection(int serverHandle, ref int connection, ref IntPtr window)
        {
            return Close(serverHandle, ref connection);
        }

        /// <summary>
        /// Replays the camera's recordings from epoch (seconds since 1970), in the direction of the trend.
        /// </summary>
        public static int tvcc_open_rec_connection_epoch(int serverHandle, ref int connection, ref Camera camera, IntPtr window, int epoch)
        {
            return Open(serverHandle, camera.id, false, Epoch.AddSeconds(epoch), ref connection);
        }

        public static int tvcc_close_rec_connection(int serverHandle, ref int connection, ref IntPtr window)
        {
            return Close(serverHandle, ref connection);
        }

        /// <summary>
        /// Negative trends replay backwards.
        /// </summary>
        public static int tvcc_set_rec_trend(int serverHandle, int trend)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return -2;
                session.Trend = trend;
                return 0;
            }
        }

        public static int tvcc_close_all_connections(int serverHandle)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return (int)login_errors.TVCC_GEN_ERROR;
                session.Connections.Clear();
                return (int)login_errors.TVCC_NO_ERROR;
            }
        }

        /// <summary>
        /// Waits up to timeout ms for the next frame of any connection of the session and copies it to buffer.
        /// Returns 0, or -1 for an unknown handle, -3 when the device left the network, -5 when no frame came.
        /// </summary>
        public static int tvcc_get_frame_copy_any(int serverHandle, ref int cameraId, IntPtr buffer, int bufferSize, ref int size, ref int flags,
            ref int width, ref int height, ref int seconds, ref int microseconds, int timeout)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeout);
            lock (Sync)
            {
                while (true)
                {
                    Session session;
                    if (!Sessions.TryGetValue(serverHandle, out session))
                        return -1;
                    if (!GamsDevice.Network.Contains(session.Device))
                        return -3;
                    var connections = session.Connections.Values.ToList();
                    for (int i = 0; i < connections.Count; i++)
                    {
                        var connection = connections[(session.Turn + i) % connections.Count];
                        var frame = NextFrame(session, connection);
                        if (frame == null)
                            continue;
                        session.Turn = (session.Turn + i + 1) % connections.Count;
                        cameraId = frame.CameraId;
                        size = frame.Data.Length;
                        Marshal.Copy(frame.Data, 0, buffer, Math.Min(size, bufferSize));
                        width = frame.Width;
                        height = frame.Height;
                        long ticks = (frame.Time.ToLocalTime() - Epoch).Ticks;
                        seconds = (int)(ticks / TimeSpan.TicksPerSecond);
                        microseconds = (int)(ticks % TimeSpan.TicksPerSecond / 10);
                        return 0;
                    }
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return -5;
                    Monitor.Wait(Sync, left);
                }
            }
        }

        public static int tvcc_get_inputs(int serverHandle, IntPtr states, ref int count, int max)
        {
            return ReadStates(serverHandle, d => d.Inputs, states, ref count, max);
        }

        public static int tvcc_get_outputs(int serverHandle, IntPtr states, ref int count, int max)
        {
            return ReadStates(serverHandle, d => d.Outputs, states, ref count, max);
        }

        public static int tvcc_set_output(int serverHandle, int output, int state)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return (int)login_errors.TVCC_GEN_ERROR;
                if (output < 0 || output >= session.Device.Outputs.Length)
                    return (int)login_errors.TVCC_PARAM_ERROR;
                session.Device.Outputs[output] = (byte)state;
                return (int)login_errors.TVCC_NO_ERROR;
            }
        }

        public static int tvcc_open_control_connection(int serverHandle, ref Camera camera)
        {
            return Controllable(serverHandle, camera.id);
        }

        public static int tvcc_close_control_connection(int serverHandle, ref Camera camera)
        {
            return Controllable(serverHandle, camera.id);
        }

        public static int tvcc_control_camera(int serverHandle, ref Camera camera, int pan, int tilt, int zoom)
        {
            return Controllable(serverHandle, camera.id);
        }

        public static int tvcc_control_preset(int serverHandle, ref Camera camera, int preset, int set)
        {
            return Controllable(serverHandle, camera.id);
        }

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// A session whose device is still on the network.
        /// </summary>
        private static Session Find(int serverHandle)
        {
            Session session;
            return Sessions.TryGetValue(serverHandle, out session) && GamsDevice.Network.Contains(session.Device) ? session : null;
        }

        private static GamsDevice.Frame NextFrame(Session session, Connection connection)
        {
            if (connection.Live)
                return connection.LiveFrames.Count > 0 ? connection.LiveFrames.Dequeue() : null;
            var recordings = session.Device.Recordings.Where(f => f.CameraId == connection.CameraId);
            var frame = session.Trend < 0
                ? recordings.LastOrDefault(f => f.Time <= connection.Position)
                : recordings.FirstOrDefault(f => f.Time >= connection.Position);
            if (frame != null)
                connection.Position = frame.Time.AddTicks(session.Trend < 0 ? -1 : 1);
            return frame;
        }

        private static int Open(int serverHandle, int cameraId, bool live, DateTime position, ref int connection)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return -2;
                if (!session.Device.Cameras.Any(c => c.id == cameraId))
                    return -4;
                connection = session.Connections.Count == 0 ? 0 : session.Connections.Keys.Max() + 1;
                session.Connections[connection] = new Connection { CameraId = cameraId, Live = live, Position = position };
                return 0;
            }
        }

        private static int Close(int serverHandle, ref int connection)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null || !session.Connections.Remove(connection))
                    return -2;
                connection = -1;
                return 0;
            }
        }

        /// <summary>
        /// The distinct values, space separated, of the recordings of a camera whose local time matches.
        /// The string stays valid until the next such call.
        /// </summary>
        private static int RecordedList(int serverHandle, int cameraId, Func<DateTime, bool> match, Func<DateTime, int> value, ref IntPtr list, ref int length)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return (int)login_errors.TVCC_PARAM_ERROR;
                var values = session.Device.Recordings.Where(f => f.CameraId == cameraId).Select(f => f.Time.ToLocalTime()).Where(match).Select(value).Distinct().OrderBy(v => v);
                if (!values.Any())
                    return (int)login_errors.TVCC_NO_DATA;
                string text = string.Join(" ", values);
                Marshal.FreeHGlobal(_lastList);
                _lastList = list = Marshal.StringToHGlobalAnsi(text);
                length = text.Length;
                return (int)login_errors.TVCC_NO_ERROR;
            }
        }

        private static int ReadStates(int serverHandle, Func<GamsDevice, byte[]> states, IntPtr buffer, ref int count, int max)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return (int)login_errors.TVCC_GEN_ERROR;
                byte[] values = states(session.Device);
                count = values.Length;
                Marshal.Copy(values, 0, buffer, Math.Min(count, max));
                return (int)login_errors.TVCC_NO_ERROR;
            }
        }

        /// <summary>
        /// 0 for a controllable camera of the session's device, -3 otherwise.
        /// </summary>
        private static int Controllable(int serverHandle, int cameraId)
        {
            lock (Sync)
            {
                var session = Find(serverHandle);
                if (session == null)
                    return -2;
                return session.Device.Cameras.Any(c => c.id == cameraId && c.is_controllable == 1) ? 0 : -3;
            }
        }
    }
}
