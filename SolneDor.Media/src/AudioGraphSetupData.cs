/*
 * Carries one graph's audio settings, and a callback for the time of the last decoded frame, from
 * the caller into an AudioHandler.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media
{
  public class AudioGraphSetupData
  {
    public string CamName { private get; set; }

    public MediaCodec AudioSource { get; set; }

    public int GraphInstance { get; set; }

    public short Bitrate { get; set; }

    public int SampleRate { get; set; }

    public Action<long> UpdateDecodedFrameTime { get; set; }
    public short AudioSourceFilterBufferSize { get; set; }

    /// <summary>
    /// CamName can only be read here, through this log prefix: the name, then GraphInstance in
    /// parentheses, padded by spaces.
    /// </summary>
    public string LogString => $" {CamName}({GraphInstance}) ";
  }
}
