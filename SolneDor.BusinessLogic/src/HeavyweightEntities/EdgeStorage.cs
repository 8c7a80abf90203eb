/*
 * VsEdgeStorage holds the serializable edge-storage settings of a video source, including the sync
 * mode, the sync times and the playback speed. EdgeStorageTypeElement wraps one EdgeStorageType so
 * it can be shown by its localized name.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class VsEdgeStorage
    {
        public bool EdgeStorageEnabled;
        public EdgeStorageType EdgeStorageType;
        public bool EdgeStorageCheckOnDeviceStart;
        public bool EdgeStorageActivateTrigger;
        public bool EdgeStorageUseOptionalTimeRange;
        public int EdgeStorageSyncTrack = 1;
        /// <summary>
        /// If EdgeStorageType = EdgeStorageType.SyncSelectedRange, it's possible to assign specific sync times relative to touplink-gateway.
        /// </summary>
        public List<TourTime> SyncTimes = new List<TourTime>();
        /// <summary>
        /// Starts at -1 rather than 0.
        /// </summary>
        public long EdgeStorageOptionalTimeRange = -1;
        public int EdgeStoragePlaybackSpeed { get; set; } = 1;
    }

    public struct EdgeStorageTypeElement
    {
        public EdgeStorageTypeElement(EdgeStorageType edgeStorageType)
        {
            EdgeStorageType = edgeStorageType;
        }
        public EdgeStorageType EdgeStorageType;
        public string Name
        {
            get
            {
                string res = "";
                // Only four types have a label; any other value, such as Both, leaves res as the
                // empty string.
                switch (EdgeStorageType)
                {
                    case EdgeStorageType.Disabled:
                        res = Resource1.Common_Disabled;
                        break;

                    case EdgeStorageType.FillGaps:
                        res = Resource1.VideoSource_EdgeStorageType_FillGaps;
                        break;

                    case EdgeStorageType.SyncSelectedRange:
                        res = Resource1.VideoSource_EdgeStorageType_SyncSelectedRanges;
                        break;

                    case EdgeStorageType.Undefined:
                        res = Resource1.Configuration_Undefined;
                        break;
                }

                return res;
            }
        }

        /// <summary>
        /// Returns the localized label, so the element prints as its text rather than its type
        /// name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
