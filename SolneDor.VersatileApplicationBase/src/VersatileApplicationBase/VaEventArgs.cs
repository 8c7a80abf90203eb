/*
 * Plain event data: a frame buffer with its width and height, a timestamp, a rule name and two
 * target arrays.
 */
using System;

using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class VaEventArgs : EventArgs
    {
        public TrackingDataTarget[] AlertTargets;
        public int Height;
        public byte[] RuleBreakFrame;
        public String RuleName;
        public TrackingDataTarget[] Targets;
        public int Width;
        public long TimeStamp;
    }
}
