/*
 * Describes what a device or file format supports when its archive is accessed: lists of allowed
 * timespans and playback speeds, feature flags, and two access constraints. New instances allow
 * every frame and playback feature and start with empty lists. The static Equals compares all nine
 * fields, and Copy produces an instance with the same values and its own list objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
    /// <summary>
    /// contains the limitations a device or file format has when accessing the archive
    /// </summary>
    [Serializable()]
    public class ArchiveLimitations
    {
        /// <summary>
        /// these limitations shape the timeline ranges
        /// </summary>
        public List<long> SupportedRangeUpdateTimespans = new List<long>();

        /// <summary>
        /// Empty by default; Equals treats the order of its values as significant.
        /// </summary>
        public List<long> SupportedPlaybackspeeds = new List<long>();

        /// <summary>
        /// All five feature flags default to true, so a device counts as fully capable until a flag
        /// is cleared.
        /// </summary>
        public bool SupportsPreviewImage = true;
        public bool SupportsNextFrame = true;
        public bool SupportsPreviousFrame = true;
        public bool SupportsNearestFrame = true;
        public bool SupportsBackwardPlayback = true;

        /// <summary>
        /// Both constraints default to false, the opposite of the feature flags above.
        /// </summary>
        public bool NeedsSecondInstanceForArchiveAccess = false;
        public bool DeviceCanOnlySaveIntegersInPresets = false;

        /// <summary>
        /// Both arguments must be non-null, since every field is read without a check. Lists are
        /// compared with SequenceEqual, so [1, 2] and [2, 1] are unequal, and the first differing
        /// field ends the comparison.
        /// </summary>
        public static bool Equals(ArchiveLimitations archiveLimitations1, ArchiveLimitations archiveLimitations2)
        {
            if (archiveLimitations1.SupportsPreviewImage != archiveLimitations2.SupportsPreviewImage)
            {
                return false;
            }
            if (archiveLimitations1.SupportsNextFrame != archiveLimitations2.SupportsNextFrame)
            {
                return false;
            }
            if (archiveLimitations1.SupportsNearestFrame != archiveLimitations2.SupportsNearestFrame)
            {
                return false;
            }
            if (archiveLimitations1.SupportsPreviousFrame != archiveLimitations2.SupportsPreviousFrame)
            {
                return false;
            }
            if (archiveLimitations1.SupportsBackwardPlayback != archiveLimitations2.SupportsBackwardPlayback)
            {
                return false;
            }
            if (!archiveLimitations1.SupportedRangeUpdateTimespans.SequenceEqual(archiveLimitations2.SupportedRangeUpdateTimespans))
            {
                return false;
            }            
            if (!archiveLimitations1.SupportedPlaybackspeeds.SequenceEqual(archiveLimitations2.SupportedPlaybackspeeds))
            {
                return false;
            }
            if (archiveLimitations1.NeedsSecondInstanceForArchiveAccess != archiveLimitations2.NeedsSecondInstanceForArchiveAccess)
            {
                return false;
            }
            if (archiveLimitations1.DeviceCanOnlySaveIntegersInPresets != archiveLimitations2.DeviceCanOnlySaveIntegersInPresets)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The lists are copied into new List objects, so changes to the copy's lists do not reach
        /// the original; the remaining fields are plain values.
        /// </summary>
        public ArchiveLimitations Copy()
        {
            return new ArchiveLimitations
            {
                SupportedRangeUpdateTimespans = new List<long>(SupportedRangeUpdateTimespans),
                SupportedPlaybackspeeds = new List<long>(SupportedPlaybackspeeds),
                SupportsBackwardPlayback = SupportsBackwardPlayback,
                SupportsNearestFrame = SupportsNearestFrame,
                SupportsNextFrame = SupportsNextFrame,
                SupportsPreviewImage = SupportsPreviewImage,
                SupportsPreviousFrame = SupportsPreviousFrame,
                NeedsSecondInstanceForArchiveAccess = NeedsSecondInstanceForArchiveAccess,
                DeviceCanOnlySaveIntegersInPresets = DeviceCanOnlySaveIntegersInPresets,
            };
        }
    }
}
