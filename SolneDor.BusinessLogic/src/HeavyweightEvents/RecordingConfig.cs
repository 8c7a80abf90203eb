/*
 * Plain field container for one recording configuration, whose ToString builds a one-line summary.
 */
using System;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public class RecordingConfig
    {
        public bool Enabled;
        public string Resolution;
        public string Codec;
        public int Framerate;
        public int Quality;
        public int Compression;
        public int BandWidth;
        public bool TimeBasedRecording;
        public long MaxRecordingSize;
        public long MaxRecordingTime;

        public override string ToString()
        {
            string enabledText = Enabled ? "enabled" : "not enabled";
            TimeSpan ringbufferTime = TimeSpan.FromMilliseconds(MaxRecordingTime);
            // MaxRecordingTime is read as milliseconds and split into days, hours and minutes; for
            // example, 90,000,000 ms gives 1 day, 1 hour and 0 minutes.
            string ringbufferText = string.Format(Resource1.DescriptionRingbuffer, ringbufferTime.Days, ringbufferTime.Hours, ringbufferTime.Minutes);
            // Framerate is divided as a float, so 25000 prints as 25.0. Quality and BandWidth use
            // integer division, which truncates before formatting, so a quality of 1500 prints as
            // 1.0.
            return string.Format("RecordingCofig, {0}, {1}, {2}, {3:0.0}, {4:0.0}, {5:0.0}, {6}",
                enabledText, Resolution, Codec, Framerate / 1000f, Quality / 1000, BandWidth / 1024, ringbufferText);
        }
    }
}
