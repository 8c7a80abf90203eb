/*
 * A serializable container bundling zones, contents, a server timestamp and a granularity value.
 */
using System;

namespace SolneDor.DataAccess
{
    [Serializable]
    public class CameraRecordingStatistic
    {
        public string Version;
        public ZonesArray Zones;
        public ContentsArray Contents;
        public long ServerTimestamp;
        public long Granularity;
    }
}
