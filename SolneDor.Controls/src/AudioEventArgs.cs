/*
 * Event arguments carrying a single long time value from construction.
 */
using System;


namespace SolneDor.Controls
{
    public class AudioEventArgs : EventArgs
    {
        public long Time;

        public AudioEventArgs( long time)
        {
            this.Time = time;
        }
    }
}
