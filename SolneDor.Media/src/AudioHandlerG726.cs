/*
 * Passes G.726 frames to the graph undecoded. It declares the media type with literal GUIDs and
 * G726_FORMAT_TAG, and because Decode is not overridden, the base class copies raw frame bytes.
 */
using DirectShowLib;
using SolneDor.Base;
using System;
using System.Runtime.InteropServices;

namespace SolneDor.Media
{
  public class AudioHandlerG726 : AudioHandler
  {
    public AudioHandlerG726(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
    : base(audioGraphSetupData)
    {
      MyAudioNumber = myGraphNumber;
      // Bitrate is used as given, so 32 at 8000 Hz gives 4 bits per sample in the base formula.
      Bitrate = audioGraphSetupData.Bitrate;
    }

    internal override AMMediaType GetAudioMediaType()
    {
      var wavG726AudioFormat = new AMMediaType();

      // The types are written as literal GUIDs rather than DirectShowLib constants.
      Guid mediaSubtype = new Guid("00000045-0000-0010-8000-00AA00389B71");
      Guid mediaMajorType = new Guid("73647561-0000-0010-8000-00aa00389b71");
      Guid mediaFormattype = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");

      wavG726AudioFormat.majorType = mediaMajorType;
      wavG726AudioFormat.subType = mediaSubtype;
      wavG726AudioFormat.formatType = mediaFormattype;
      wavG726AudioFormat.fixedSizeSamples = true;
      wavG726AudioFormat.temporalCompression = false;

      WaveFormatEx = GetWaveFormatEx(G726_FORMAT_TAG, 0);
      wavG726AudioFormat.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
      wavG726AudioFormat.formatPtr = Marshal.AllocCoTaskMem(wavG726AudioFormat.formatSize);
      Marshal.StructureToPtr(WaveFormatEx, wavG726AudioFormat.formatPtr, true);

      return wavG726AudioFormat;
    }
  }
}
