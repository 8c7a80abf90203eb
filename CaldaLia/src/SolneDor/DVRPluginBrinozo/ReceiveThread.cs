/*
 * Pulls frames from an SDK server connection on one background thread and hands each one to the
 * channel registered for its camera ID. Registering a channel starts the thread when it isn't
 * running, and removing the last channel stops it. The loop calls GetAnyFrame with a 10 ms
 * timeout. That call copies each frame out of a 10 MB unmanaged buffer and maps the SDK's negative
 * return codes onto DVRError values, which decide whether the loop polls again, sleeps or ends.
 * Lost or closed connections and internal errors are raised through ErrorEvent and end the thread;
 * every message goes out through LogEvent.
 */
using CaldaLia;
using SolneDor.DVRBrinozo;
using SolneDor.DVRPluginAPI;
using SolneDor.DVRPluginBase;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace SolneDor.DVRPluginBrinozo
{
    public class ReceiveThread
    {
        public Action<DVRError> ErrorEvent;
        public Action<String> LogEvent;

        /// <summary>
        /// Set by start and stop, and cleared by the worker itself when it leaves the loop. It is
        /// read by the loop condition and by IsRunning.
        /// </summary>
        private bool _running = false;
        private Thread _workerThread = null;
        private object _startStopLock = new object();

        /// <summary>
        /// Handle passed to every SDK call; it stays -1 only until the constructor runs.
        /// </summary>
        private int _serverHandle = -1;

        /// <summary>
        /// Counts every frame returned with DVRERROR_NONE, including frames later skipped because
        /// no channel is registered for their camera.
        /// </summary>
        long _numberOfFramesReceived = 0;

        // Time of last received frame (UTC)
        long _lastFrameTimestamp = -1;

        /// <summary>
        /// Camera ID to channel. Registration runs on caller threads while the worker reads the
        /// map, so every access goes through _channelListLock.
        /// </summary>
        Dictionary<int, DVRChannel> _channelList = new Dictionary<int, DVRChannel>();
        object _channelListLock = new object();

        public ReceiveThread(int serverHandle)
        {
            _serverHandle = serverHandle;
        }

        public DVRError StartReceiveThread()
        {
            lock (_startStopLock)
            {
                // An existing thread object is joined and cleared before a new one is created,
                // even if it already ended on its own, so only one worker is owned at a time.
                if (_workerThread != null)
                {
                    if (_running)
                    {
                        Log("Start Receive Thread called but a Thread is running atm. Call Stop before Start.");
                    }
                    StopReceiveThreadInternal();
                }

                _running = true;
                _workerThread = new Thread(new ThreadStart(ReceiveThreadProc));
                // Background, so the thread doesn't keep the process alive.
                _workerThread.IsBackground = true;
                _workerThread.Name = "Brinozo DVR Receive Thread";
                _workerThread.Start();
            }
            return DVRError.DVRERROR_NONE;
        }

        public bool IsRunning()
        {
            return _running;
        }

        private void StopReceiveThreadInternal()
        {
            // Clearing the flag first lets the loop end at its while check. The join then waits up
            // to 5 s, far more than one 10 ms SDK wait plus a 40 ms sleep.
            _running = false;

            if (_workerThread == null)
            {
                Log("StopReceiveThread: No running Thread ");
                return;
            }

            bool waitTaskFinishedReturn = _workerThread.Join(5000);
            if (!waitTaskFinishedReturn)
            {
                Log("StopReceiveThread: Can't stop Thread!");
                // Reached only when the worker hasn't ended within the 5 s join.
                _workerThread.Abort();
            }

            _workerThread = null;
        }

        // Stops Receive Thread.
        public DVRError StopReceiveThread()
        {
            // Exceptions from join or abort become DVRERROR_INTERNAL_ERROR instead of propagating
            // to the caller.
            try
            {
                lock (_startStopLock)
                {
                    StopReceiveThreadInternal();
                }

            }
            catch (Exception ex)
            {
                Log("Exception in StopReceiveThread: " + ex);
                return DVRError.DVRERROR_INTERNAL_ERROR;
            }

            return DVRError.DVRERROR_NONE;
        }

        private void ReceiveThreadProc()
        {

            try
            {
                // In a do-while loop, a continue jumps to the _running check. So NO_DATA polls
                // again at once without sleeping, and the SDK's own 10 ms wait paces the loop.
                do
                {
                    Int32 w = 0;
                    Int32 h = 0;
                    Int64 ts = 0;
                    byte[] framebuffer;
                    int cameraID = -1;
                    DVRError error = GetAnyFrame(_serverHandle, out cameraID, 10, out framebuffer, out w, out h, out ts);

                    if (error == DVRError.DVRERROR_NO_DATA)
                    {
                        // No frame available
                        continue;
                    }
                    // Connection-level and internal errors are reported once and end the loop.
                    // Because _running is then cleared, a later RegisterForFrames starts a fresh
                    // thread.
                    if (error == DVRError.DVRERROR_CONNECTION_LOST || error == DVRError.DVRERROR_NO_CONNECTION || error == DVRError.DVRERROR_INTERNAL_ERROR)
                    {
                        Error(error);
                        break;
                    }
                    // Corrupt frames are only logged, then fall through to the else branch below
                    // and sleep 40 ms.
                    if (error == DVRError.DVRERROR_CORRUPT_DATA)
                    {
                        Log("Skip corrupt frame.");
                    }
                    if (error == DVRError.DVRERROR_NONE)
                    {
                        _numberOfFramesReceived = _numberOfFramesReceived + 1;

                        // Broadcast image message
                        DVRChannel channel = null;
                        lock (_channelListLock)
                        {
                            // The lookup is locked, but OnNewFrame runs outside the lock, so frame
                            // handling doesn't block registration.
                            _channelList.TryGetValue(cameraID, out channel);
                        }

                        if (channel == null)
                        {
                            Log("Skip frame for a not registered channel. Camera ID: " + cameraID);
                            continue;
                        }

                        DVRError sendErr = channel.OnNewFrame(w, h, framebuffer, ts);
                        if (sendErr != DVRError.DVRERROR_NONE)
                        {
                            Log("ReceiveThreadProc: Error while send Frame. Error: " + sendErr.ToString());
                        }
                    }
                    else
                    {
                        Thread.Sleep(40);
                    }
                } while (_running);
                // Also reached after the break for fatal errors, so IsRunning reports false after
                // an error exit.
                _running = false;
                Log("Receive Thread exit.");
            }
            catch (Exception ex)
            {
                _running = false;
                Log("Exception in Receive Thread: " + ex);
            }
        }

        public void RegisterForFrames(DVRChannel channel)
        {
            lock (_channelListLock)
            {
                // Keyed by the camera ID that the SDK gives with each frame. Dictionary.Add
                // throws if a channel with the same camera is already registered.
                _channelList.Add(channel.CameraID, channel);
            }
            // StartReceiveThread replaces any existing worker under its own lock, so a second
            // start only restarts it.
            if (IsRunning() == false)
            {
                StartReceiveThread();
            }
        }

        public void DeregisterforFrames(DVRChannel channel)
        {
            lock (_channelListLock)
            {
                _channelList.Remove(channel.CameraID);
            }

            // When the last channel is removed, the worker is stopped and joined on the calling
            // thread.
            if (_channelList.Count == 0)
            {
                StopReceiveThread();
            }
        }

        // Timeout in ms. Returns DVRError.NO_DATA after Timeout
        private DVRError GetAnyFrame(int serverHandle, out int cameraID, int timeout, out byte[] imageData, out Int32 imageWidth, out Int32 imageHeight, out Int64 timeStamp)
        {
            // Every out value is assigned up front, so each early return hands back nulls and -1s.
            imageData = null;
            imageWidth = -1;
            imageHeight = -1;
            timeStamp = -1;
            IntPtr framebufferPointer = IntPtr.Zero;
            cameraID = -1;

            try
            {
                int res = 0;
                int flags = 0;
                int frameWidth = 0;
                int frameHeight = 0;
                int tsSec = 0;
                int tsUsec = 0;
                int restSec = -1;

                // Max allocated Framebuffer: 10 MB
                int maxFrameBufferSize = 10485760;
                // The 10 MB buffer is allocated on every call, and every return path frees it.
                framebufferPointer = Marshal.AllocHGlobal(maxFrameBufferSize);

                // A negative result is an error code. On success, res receives the frame's byte
                // count and tsSec/tsUsec receive its timestamp.
                restSec = GamsSDK.tvcc_get_frame_copy_any(serverHandle, ref cameraID, framebufferPointer, maxFrameBufferSize, ref res, ref flags, ref frameWidth, ref frameHeight, ref tsSec, ref tsUsec, timeout);

                if (restSec < 0)
                {
                    DVRError error = DVRError.DVRERROR_NONE;
                    // -1, -5, -7 and -8 map to NO_DATA, so the loop polls again. -4 and -10 map to
                    // CORRUPT_DATA, and -2 and -3 are connection errors that end the thread. -6,
                    // -11 and unknown codes map to INTERNAL_ERROR.
                    switch (restSec)
                    {
                        case -1: Log("Server handle not correct. Can be ignored if start stop is called very fast."); error = DVRError.DVRERROR_NO_DATA; break;
                        case -2: Log("Connection error"); error = DVRError.DVRERROR_CONNECTION_LOST; break;
                        case -3: Log("Connection closed by server"); error = DVRError.DVRERROR_NO_CONNECTION; break;
                        case -4: Log("Error image width or height"); error = DVRError.DVRERROR_CORRUPT_DATA; break;
                        case -5: error = DVRError.DVRERROR_NO_DATA; break;
                        case -6: Log("Out of memory. Failed to allocate memory."); error = DVRError.DVRERROR_INTERNAL_ERROR; break;
                        case -7: Log("Timeout receiving data"); error = DVRError.DVRERROR_NO_DATA; break;
                        case -8: Log("Channel mode STILL. Frame not changed"); error = DVRError.DVRERROR_NO_DATA; break;
                        case -10: Log("Received frame invalid"); error = DVRError.DVRERROR_CORRUPT_DATA; break;
                        case -11: Log("Live stream not active."); error = DVRError.DVRERROR_INTERNAL_ERROR; break;
                        default: Log("Unknown error receiving frame"); error = DVRError.DVRERROR_INTERNAL_ERROR; break;
                    }
                    Marshal.FreeHGlobal(framebufferPointer);
                    return error;
                }

                // Check if Framesize is reasonable
                if (res <= 0 || res > maxFrameBufferSize)
                {
                    // Any size outside 1 to 10485760 bytes is treated as a corrupt frame.
                    Log("Received Frame size is invalid: Framesize: " + res);
                    Marshal.FreeHGlobal(framebufferPointer);
                    return DVRError.DVRERROR_CORRUPT_DATA;
                }

                // Copy into byte array an free resources
                byte[] managedData = new byte[res];

                // Copy unmanaged to managed buffer
                Marshal.Copy(framebufferPointer, managedData, 0, res);
                Marshal.FreeHGlobal(framebufferPointer);
                // Zeroed after the free, so if an exception follows, the catch's FreeHGlobal
                // receives IntPtr.Zero, which does nothing, rather than freeing the buffer a
                // second time.
                framebufferPointer = IntPtr.Zero;

                imageData = managedData;
                imageWidth = frameWidth;
                imageHeight = frameHeight;
                // Seconds and microseconds become milliseconds, with the sub-millisecond part
                // dropped by integer division. For example, tsSec 12 and tsUsec 345678 give 12000
                // + 345 = 12345.
                timeStamp = ((long)tsSec) * 1000 + tsUsec / 1000;

                // The stamp is read as local time and converted to UTC only for
                // _lastFrameTimestamp; the caller gets the unconverted timeStamp.
                DateTime dateTime = TimeConverter.LongToDateTimeFromLocalTime(timeStamp);
                DateTime dateTimeuniversalTime = dateTime.ToUniversalTime();
                _lastFrameTimestamp = TimeConverter.DateTimeToLong(dateTimeuniversalTime);
            }
            catch (Exception ex)
            {
                Log("Exception GetFrame: " + ex);
                // Covers failures before the manual free, where the buffer is still allocated.
                Marshal.FreeHGlobal(framebufferPointer);
                return DVRError.DVRERROR_INTERNAL_ERROR;
            }
            return DVRError.DVRERROR_NONE;
        }

        public void Error(DVRError err)
        {
            // With no handler attached, errors are dropped silently.
            if (ErrorEvent != null)
            {
                ErrorEvent(err);
            }
        }

        public void Log(String text)
        {
            // With no handler attached, log text is dropped. Every message gets a "ReceiveThread:
            // " prefix.
            if (LogEvent != null)
            {
                LogEvent("ReceiveThread: " + text);
            }
        }
    }
}
