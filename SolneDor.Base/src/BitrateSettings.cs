/*
 * Describes which bitrate modes a device accepts, the bandwidth range and an optional fixed list
 * of bitrates. The modes are variable or constant rate, each with quality or bandwidth options.
 * The constructors chain so that the flag constructor runs first and then either overrides the
 * bandwidth limits or stores a bitrate list. Equals compares every field, and Copy gives an
 * instance with its own list.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
    /// <summary>
    /// contains the Bitratesettings that a device can or shall accept
    /// </summary>
    public class BitrateSettings
    {
        /// <summary>
        /// Every capability flag starts false, so the parameterless constructor describes a device
        /// with no bitrate mode.
        /// </summary>
        public bool CanVBR = false;
        public bool CanVBRQuality = false;
        public bool CanVBRBandwidth = false;
        public bool CanCBR = false;
        public bool CanCBRQuality = false;
        /// <summary>
        /// The default works out to 24 × 1024 × 1024 = 25,165,824; MinBandwidth defaults to 1024.
        /// </summary>
        public int MaxBandwidth = 1024 * 1024 * 24; // 24mbps; 8mbit per Mpx is max @ 30fps
        public int MinBandwidth = 1024;
        public List<int> SupportedBitrates = new List<int>(); // only use those bitrates

        public BitrateSettings()
        {
            
        }

        public BitrateSettings(bool canVbr, bool canVbrQuality, bool canVbrBandwidth, bool canCbr, bool canCbrQuality)
        {
            CanCBRQuality = canCbrQuality;
            CanCBR = canCbr;
            CanVBR = canVbr;
            CanVBRQuality = canVbrQuality;
            CanVBRBandwidth = canVbrBandwidth;
        }

        /// <summary>
        /// Sets the flags through the five-argument constructor, then replaces both default
        /// bandwidth limits.
        /// </summary>
        public BitrateSettings(bool canVbr, bool canVbrQuality, bool canVbrBandwidth, bool canCbr, bool canCbrQuality, int maxBandwidth, int minBandwidth)
            : this(canVbr, canVbrQuality, canVbrBandwidth, canCbr, canCbrQuality)
        {
            this.MaxBandwidth = maxBandwidth;
            this.MinBandwidth = minBandwidth;
        }

        /// <summary>
        /// Keeps the default bandwidth limits and stores the caller's list itself, so later changes
        /// to that list show up here.
        /// </summary>
        public BitrateSettings(bool canVbr, bool canVbrQuality, bool canVbrBandwidth, bool canCbr, bool canCbrQuality, List<int> supportedBitrates)
            : this(canVbr, canVbrQuality, canVbrBandwidth, canCbr, canCbrQuality)
        {
            this.SupportedBitrates = supportedBitrates;
        }

        /// <summary>
        /// Both arguments must be non-null. Bitrate lists are compared in order, so [500, 1000] and
        /// [1000, 500] are unequal.
        /// </summary>
        public static bool Equals(BitrateSettings bitrateSettings1, BitrateSettings bitrateSettings2)
        {
            if (bitrateSettings1.CanCBR != bitrateSettings2.CanCBR)
            {
                return false;
            }
            if (bitrateSettings1.CanCBRQuality != bitrateSettings2.CanCBRQuality)
            {
                return false;
            }
            if (bitrateSettings1.CanVBR != bitrateSettings2.CanVBR)
            {
                return false;
            }
            if (bitrateSettings1.CanVBRQuality != bitrateSettings2.CanVBRQuality)
            {
                return false;
            }
            if (bitrateSettings1.CanVBRBandwidth != bitrateSettings2.CanVBRBandwidth)
            {
                return false;
            }
            if (bitrateSettings1.MaxBandwidth != bitrateSettings2.MaxBandwidth)
            {
                return false;
            }
            if (bitrateSettings1.MinBandwidth != bitrateSettings2.MinBandwidth)
            {
                return false;
            }
            if (!bitrateSettings1.SupportedBitrates.SequenceEqual(bitrateSettings2.SupportedBitrates))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The bitrate list is copied into a new List, so the copy can be changed without touching
        /// the original.
        /// </summary>
        public BitrateSettings Copy()
        {
            return new BitrateSettings
            {
                CanCBR = CanCBR, 
                CanCBRQuality = CanCBRQuality,
                CanVBR = CanVBR,
                CanVBRQuality = CanVBRQuality,
                CanVBRBandwidth = CanVBRBandwidth,
                MaxBandwidth = MaxBandwidth,
                MinBandwidth = MinBandwidth,
                SupportedBitrates = new List<int>(SupportedBitrates)
            };
        }
    }
}
