using System;

using Ocularis;
using VAPIXDriver;

namespace ACCAdapter
{
    /// <summary>
    /// access to I/O
    /// </summary>
    /// <remarks>
    /// the 1000 indicates pulse of 1000 milliseconds (ms)
    /// </remarks>
    public class ACCRelay : IRelay
    {
        public int _vapixPort;
        public VapixCamera _cam;
        /// <summary>
        /// unconditional activation 
        /// </summary>
        public void Open()
        {
            // "/" drives the output active, "\" inactive; a number between them is a hold time in
            // milliseconds.
            _cam.IO.SetIOPattern(_vapixPort, "/");
        }
        /// <summary>
        /// unconditional de-activation 
        /// </summary>
        public void Close()
        {
            _cam.IO.SetIOPattern(_vapixPort, "\\");
        }
        /// <summary>
        /// 1000 ms turn on, off pulse
        /// </summary>
        public void Pulse()
        {
            _cam.IO.SetIOPattern(_vapixPort, "/1000\\");
        }
        /// <summary>
        /// Pulse this amount of time
        /// </summary>
        /// <param name="ts">time to hold relay on</param>
        public void Pulse(TimeSpan ts)
        {
            // Fractions of a millisecond are truncated, e.g. 1.9 s gives "/1900\"; spans beyond
            // int range overflow the cast.
            _cam.IO.SetIOPattern(_vapixPort, "/" + ((int)ts.TotalMilliseconds).ToString() + "\\");
        }

        public string GetID()
        {
            // IDs use the zero-based port, while display names add one, so port 0 shows as "Output
            // 1".
            return "Output" + _vapixPort.ToString();
        }

        /// <summary>
        /// convert the vapix port number to a friendly name
        /// </summary>
        /// <returns>a friendly text + 1 name</returns>
        public string GetDisplayName()
        {
            return "Output" + " " + (_vapixPort + 1).ToString() ;
        }

    }
}
