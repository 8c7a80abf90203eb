using System;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// Carries the time value passed to its constructor to event handlers.
    /// </summary>
    public class AudioEventArgs : EventArgs
    {
        public long Time;
        public AudioEventArgs(long time)
        {
            Time = time;
        }
    }
}
