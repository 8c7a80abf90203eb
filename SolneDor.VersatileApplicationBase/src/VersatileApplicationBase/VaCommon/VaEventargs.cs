/*
 * Event payload for a video analytics rule event: frame bytes and size, rule name, timestamp, and
 * target arrays, all as public mutable fields.
 */
using System;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public class VaEventArgs : EventArgs
    {
        public TrackingDataTarget[] AlertTargets;
        public int Height;
        public byte[] RuleBreakFrame;
        public string RuleName;
        public TrackingDataTarget[] Targets;
        public int Width;
        public long TimeStamp;

    }
}
