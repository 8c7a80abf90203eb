/*
 * Holds a video server's simple capability flags, its RS232 count and a PTZ speed multiplier as
 * public mutable fields. The static Equals compares all eight fields. Copy, which Clone delegates
 * to, builds a new instance with all eight copied, so a copy compares equal to its source unless
 * the multiplier is NaN.
 */
using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Groups simple capabilities
    /// </summary>
    public class MiscVideoServerCapabilities : ICloneable
    {
        public bool CanTimeDate;
        public bool CanTitle;
        public bool CanDetectTampering;
        public bool CanDetectVideoloss;
        public int NoOfRS232s;
        public bool CanTimeshift;
        public bool CanPTZ;
        /// <summary>
        /// Stays 100 after the parameterless constructor; the other constructor overwrites it with
        /// its argument.
        /// </summary>
        public float PTZSpeedMultiplier = 100;

        public MiscVideoServerCapabilities()
        {
        }

        /// <summary>
        /// Sets every field; the argument order differs from the field order, with canPTZ coming
        /// before ptzSpeedMultiplier.
        /// </summary>
        public MiscVideoServerCapabilities(bool canTimeDate, bool canTitle, bool canDetectTampering, bool canDetectVideoloss,
            int noOfRS232s, bool canTimeshift, bool canPTZ, float ptzSpeedMultiplier)
        {
            CanTimeDate = canTimeDate;
            CanTitle = canTitle;
            CanDetectTampering = canDetectTampering;
            CanDetectVideoloss = canDetectVideoloss;
            NoOfRS232s = noOfRS232s;
            CanTimeshift = canTimeshift;
            PTZSpeedMultiplier = ptzSpeedMultiplier;
            CanPTZ = canPTZ;
        }

        /// <summary>
        /// Compares all Values of <c>Miscellaneous</c>.
        /// </summary>
        public static bool Equals(MiscVideoServerCapabilities miscVideoServerCapabilities1, MiscVideoServerCapabilities miscVideoServerCapabilities2)
        {
            // Reads both arguments without a null check, so a null argument throws
            // NullReferenceException. The method returns false at the first field that differs and
            // true only when all eight match.
            if (miscVideoServerCapabilities1.CanDetectTampering != miscVideoServerCapabilities2.CanDetectTampering)
                return false;
            if (miscVideoServerCapabilities1.CanDetectVideoloss != miscVideoServerCapabilities2.CanDetectVideoloss)
                return false;
            if (miscVideoServerCapabilities1.CanTimeDate != miscVideoServerCapabilities2.CanTimeDate)
                return false;
            if (miscVideoServerCapabilities1.CanTimeshift != miscVideoServerCapabilities2.CanTimeshift)
                return false;
            if (miscVideoServerCapabilities1.CanTitle != miscVideoServerCapabilities2.CanTitle)
                return false;
            if (miscVideoServerCapabilities1.NoOfRS232s != miscVideoServerCapabilities2.NoOfRS232s)
                return false;
            // Exact float comparison: 100 and 99.9999 differ, and a NaN multiplier never equals
            // itself, so such an instance is unequal to its own copy.
            if (miscVideoServerCapabilities1.PTZSpeedMultiplier != miscVideoServerCapabilities2.PTZSpeedMultiplier)
                return false;
            if (miscVideoServerCapabilities1.CanPTZ != miscVideoServerCapabilities2.CanPTZ)
                return false;
            return true;
        }

        public MiscVideoServerCapabilities Copy()
        {
            // Copying each field gives a fully independent instance because every field is a value
            // type.
            return new MiscVideoServerCapabilities()
            {
                CanDetectTampering = CanDetectTampering,
                CanDetectVideoloss = CanDetectVideoloss,
                CanTimeDate = CanTimeDate,
                CanTimeshift = CanTimeshift,
                CanTitle = CanTitle,
                NoOfRS232s = NoOfRS232s,
                PTZSpeedMultiplier = PTZSpeedMultiplier,
                CanPTZ = CanPTZ
            };
        }

        /// <summary>
        /// ICloneable entry point; gives the same result as Copy, typed as object.
        /// </summary>
        public object Clone()
        {
            return Copy();
        }
    }
}
