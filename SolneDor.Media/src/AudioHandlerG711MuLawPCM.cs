/*
 * Feeds mu-law audio to the graph as PCM, expanding each frame with G711Decoder in Decode and
 * declaring fixed-size PCM sized from the doubled bitrate.
 */
using DirectShowLib;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Runtime.InteropServices;

namespace SolneDor.Media
{
  public class AudioHandlerG711MuLawPCM : AudioHandler
  {
    public AudioHandlerG711MuLawPCM(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
    : base(audioGraphSetupData)
    {
      MyAudioNumber = myGraphNumber;
      // Doubled as in the A-law handler: 64 at 8000 Hz yields 16 bits per sample in the base
      // GetWaveFormatEx.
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
      // Receives the whole FrameData array and the segment's offset, not its Count.
      _decoder.ΜuLawDecode(localMediaFrame.FrameData as byte[], localMediaFrame.MediaFrameDataArraySegment.Offset,
        out byte[] decodedData);
      return decodedData;
    }
  }
}
