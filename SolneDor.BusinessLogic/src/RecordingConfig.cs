/*
 * Holds recording settings and formats them as a one-line text description.
 */
using SolneDor.TextResources;
using System;

namespace SolneDor.BusinessLogic
{
  public class RecordingConfig
  {
    // ReSharper disable InconsistentNaming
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
    // ReSharper restore InconsistentNaming

    public override string ToString()
    {
      string enabled = Enabled ? "enabled" : "not enabled";
      // MaxRecordingTime is read as milliseconds: 90000000 gives 1 day, 1 hour and 0 minutes in
      // the ring-buffer text.
      TimeSpan ts = TimeSpan.FromMilliseconds(MaxRecordingTime);
      String time = String.Format(Resource1.DescriptionRingbuffer, ts.Days, ts.Hours, ts.Minutes);
      // Framerate is divided by 1000f, so 25000 prints as 25.0; Quality and BandWidth use integer
      // division, so a quality of 1500 prints as 1.0.
      return String.Format("RecordingCofig, {0}, {1}, {2}, {3:0.0}, {4:0.0}, {5:0.0}, {6}", enabled, Resolution, Codec,
          Framerate / 1000f, Quality/1000, BandWidth/1024, time);
    }
  }
}
