/*
 * Decodes AAC-LC mono frames to PCM with SharpJaad before the base class hands them to the graph.
 * The constructor configures the decoder for the setup sample rate. GetAudioMediaType then
 * declares 32-bit mono PCM, and each queued frame passes through Decode, which reuses one decoder
 * and one output buffer.
 */
using DirectShowLib;
using SolneDor.Base;
using SharpJaad.AAC;
using System;
using System.Runtime.InteropServices;
using Decoder = SharpJaad.AAC.Decoder;

namespace SolneDor.Media
{
  public class AudioHandlerAac : AudioHandler
  {
    public AudioHandlerAac(int myGraphNumber, AudioGraphSetupData audioGraphSetupData
) : base(audioGraphSetupData)
    {
      MyAudioNumber = myGraphNumber;
      Bitrate = audioGraphSetupData.Bitrate;
      // The decoder is built once here; a sample rate missing from GetSampleFrequency's table is
      // configured as SAMPLE_FREQUENCY_NONE.
      InitDecoder(audioGraphSetupData.SampleRate);
    }

    private Decoder _aacDecoder;
    /// <summary>
    /// One output buffer is shared by every Decode call; its Data is what the base GetSample copies
    /// into the sample.
    /// </summary>
    private SampleBuffer _outputBuffer = new SampleBuffer();

    private void InitDecoder(int sampleRate)
    {
      var decoderCfg = new DecoderConfig();
      decoderCfg.SetProfile(Profile.AAC_LC);
      decoderCfg.SetSampleFrequency(GetSampleFrequency(sampleRate));
      decoderCfg.SetChannelConfiguration(ChannelConfiguration.MONO);

      _aacDecoder = new Decoder(decoderCfg);
      // Little-endian output matches the PCM media type declared to the graph.
      _outputBuffer.SetBigEndian(false);
    }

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

      // This calls the override below, so the format is 32 bits whatever Bitrate is.
      WaveFormatEx = GetWaveFormatEx(PCM_FORMAT_TAG, 0);
      wavAudioFormat.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
      wavAudioFormat.formatPtr = Marshal.AllocCoTaskMem(wavAudioFormat.formatSize);
      Marshal.StructureToPtr(WaveFormatEx, wavAudioFormat.formatPtr, false);

      return wavAudioFormat;
    }

    protected override WaveFormatEx GetWaveFormatEx(short formatTag, short cbSize)
    {
      // At 32 bits mono and 16000 Hz, nAvgBytesPerSec is 64000 and nBlockAlign is 4. The base
      // GetSample then rounds playback lengths to 4-byte steps, and its duration math divides by
      // 32.
      var wavFormat = new WaveFormatEx
      {
        wFormatTag = formatTag,
        nChannels = 1,
        nSamplesPerSec = AudioGraphSetupData.SampleRate,
        wBitsPerSample = 32
      };
      wavFormat.nAvgBytesPerSec = (wavFormat.nSamplesPerSec * wavFormat.wBitsPerSample) / 8;
      wavFormat.nBlockAlign = (short)((wavFormat.wBitsPerSample * wavFormat.nChannels) / 8);
      wavFormat.cbSize = cbSize;

      return wavFormat;
    }

    protected override byte[] Decode(MediaFrame localMediaFrame)
    {
      var bytearray = new byte[localMediaFrame.MediaFrameDataArraySegment.Count];
      // With no backing array, the buffer stays zero-filled at the segment's Count and is still
      // decoded.
      if (localMediaFrame.MediaFrameDataArraySegment.Array != null)
      {
        Array.Copy(localMediaFrame.MediaFrameDataArraySegment.Array, localMediaFrame.MediaFrameDataArraySegment.Offset, bytearray, 0, localMediaFrame.MediaFrameDataArraySegment.Count);
      }

      // One segment is decoded per call; the base GetSample calls this under AudioBufferLock.
      _aacDecoder.DecodeFrame(bytearray, _outputBuffer);
      return _outputBuffer.Data;
    }

    private SampleFrequency GetSampleFrequency(int sampleRate)
    {
      // Only exact rates match: 44100 maps to SAMPLE_FREQUENCY_44100, while 44000 falls to NONE.
      switch (sampleRate)
      {
        case 8000:
          return SampleFrequency.SAMPLE_FREQUENCY_8000;
        case 11025:
          return SampleFrequency.SAMPLE_FREQUENCY_11025;
        case 12000:
          return SampleFrequency.SAMPLE_FREQUENCY_12000;
        case 16000:
          return SampleFrequency.SAMPLE_FREQUENCY_16000;
        case 22050:
          return SampleFrequency.SAMPLE_FREQUENCY_22050;
        case 24000:
          return SampleFrequency.SAMPLE_FREQUENCY_24000;
        case 32000:
          return SampleFrequency.SAMPLE_FREQUENCY_32000;
        case 44100:
          return SampleFrequency.SAMPLE_FREQUENCY_44100;
        case 48000:
          return SampleFrequency.SAMPLE_FREQUENCY_48000;
        case 64000:
          return SampleFrequency.SAMPLE_FREQUENCY_64000;
        case 88200:
          return SampleFrequency.SAMPLE_FREQUENCY_88200;
        case 96000:
          return SampleFrequency.SAMPLE_FREQUENCY_96000;
        default:
          return SampleFrequency.SAMPLE_FREQUENCY_NONE;
      }
    }
  }
}
