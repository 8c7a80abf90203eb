/*
 * Feeds A-law audio to the graph as PCM: Decode expands each frame with G711Decoder, and the
 * declared format is fixed-size PCM whose bits per sample come from the doubled bitrate.
 */
using DirectShowLib;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Runtime.InteropServices;

namespace SolneDor.Media
{
  public class AudioHandlerG711ALawPCM : AudioHandler
  {
    public AudioHandlerG711ALawPCM(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
    : base(audioGraphSetupData)
    {
      MyAudioNumber = myGraphNumber;
      // Doubling makes the base formula yield twice the bits per sample: 64 at 8000 Hz gives 16
      // instead of 8.
      Bitrate = (short)(audioGraphSetupData.Bitrate * 2);
    }

    private readonly G711Decoder _decoder = new G711Decoder();

    internal override AMMediaType GetAudioMediaType()
    {
      var wavAudioFormat = new AMMediaType()
      {
        majorType = MediaType.Audio,
        subType = MediaSubType.PCM,
        formatType = FormatType.WaveEx,
        fixedSizeSamples = true,
        temporalCompression = false
      };

      WaveFormatEx = GetWaveFormatEx(PCM_FORMAT_TAG, 0);
      wavAudioFormat.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
      wavAudioFormat.formatPtr = Marshal.AllocCoTaskMem(wavAudioFormat.formatSize);
      Marshal.StructureToPtr(WaveFormatEx, wavAudioFormat.formatPtr, false);

      return wavAudioFormat;
    }

    protected override byte[] Decode(MediaFrame localMediaFrame)
    {
      // Passes the whole FrameData array plus the segment's offset, without its Count.
      _decoder.ALawDecode(localMediaFrame.FrameData as byte[], localMediaFrame.MediaFrameDataArraySegment.Offset,
        out byte[] decodedData);
      return decodedData;
    }
  }
}
