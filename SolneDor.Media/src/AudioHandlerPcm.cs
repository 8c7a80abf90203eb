/*
 * Passes frames that are already PCM to the graph unchanged, through the base Decode, which copies
 * each frame's segment.
 */
using DirectShowLib;
using SolneDor.Base;
using System.Runtime.InteropServices;

namespace SolneDor.Media
{
  public class AudioHandlerPcm : AudioHandler
  {
    public AudioHandlerPcm(int myGraphNumber, AudioGraphSetupData audioGraphSetupData
      ) : base(audioGraphSetupData)
    {
      MyAudioNumber = myGraphNumber;
      Bitrate = audioGraphSetupData.Bitrate;
    }

    internal override AMMediaType GetAudioMediaType()
    {
      // Unlike the other handlers, samples are declared variable-size, with a sampleSize of 200.
      var wavAudioFormat = new AMMediaType()
      {
        majorType = MediaType.Audio,
        subType = MediaSubType.PCM,
        formatType = FormatType.WaveEx,
        fixedSizeSamples = false,
        temporalCompression = false,
        sampleSize = 200
      };

      // Bits per sample come from Bitrate and SampleRate: 128 at 8000 Hz gives 16.
      WaveFormatEx = GetWaveFormatEx(PCM_FORMAT_TAG, 0);
      wavAudioFormat.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
      wavAudioFormat.formatPtr = Marshal.AllocCoTaskMem(wavAudioFormat.formatSize);
      Marshal.StructureToPtr(WaveFormatEx, wavAudioFormat.formatPtr, false);

      return wavAudioFormat;
    }
  }
}
