/*
 * Stands in for the DVR plugin's timeline lookup in tests and seeds camera and range-cache state
 * without a live server. Call SetGetRecordingTimelineFunc to plug in a delegate, and call Init
 * first so that every camera has a cache entry.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using SolneDor.DVRPluginAPI;
using CaldaLia;

namespace SolneDor.DVRBrinozo
{
    public class TestableDVRBrinozoPlugin : DVRPluginBrinozo
    {
        public delegate DVRError GetRecordingFunc(int serverhandle, ref rec_timeline_t_ timerange, int fromInSeconds,
            ref int maxEntries);

        private GetRecordingFunc RecordingFunc;

        public void SetGetRecordingTimelineFunc(GetRecordingFunc func)
        {
            RecordingFunc = func;
        }

        protected override DVRError GetRecordingTimeline(int serverhandle, ref rec_timeline_t_ timerange,
            int fromInSeconds, ref int maxEntries)
        {
            // With no delegate set, this returns NoError and leaves timerange and maxEntries
            // unchanged.
            if (RecordingFunc != null)
            {
                return RecordingFunc(serverhandle, ref timerange, fromInSeconds, ref maxEntries);
            }
            return DVRError.NoError;
        }

        public DVRError Init()
        {
            AvailibleCameras = new List<Camera>();
            for (int i = 0; i < 16; i++)
                AvailibleCameras.Add(new Camera());
            CachedRanges = new Dictionary<int, RangeCacheEntry>();
            // Cache keys are camera indexes 0 to 15, each starting with zero timestamps and an
            // empty range list.
            for (int camera = 0; camera < AvailibleCameras.Count; camera++)
                CachedRanges[camera] = new RangeCacheEntry(new DateTime(0), new DateTime(0), new DateTime(0), new List<DVRRange>());

            return DVRError.NoError;
        }
    }

}
