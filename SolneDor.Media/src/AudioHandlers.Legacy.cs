/*
 * Five AudioHandler subclasses each build the DirectShow AMMediaType for a mono 8000 Hz audio
 * stream in one codec. Each constructor passes the setup data to the base class and then stores
 * the graph number in MyAudioNumber. GetAudioMediaType sets the major type, subtype and WaveEx
 * format type, fills a WaveFormatEx, and marshals it into a block from Marshal.AllocCoTaskMem that
 * formatPtr points to. Nothing here frees that block, so whoever receives the returned media type
 * owns it. Where the bitrate argument is used, bitrate / 8 becomes wBitsPerSample, so a bitrate of
 * 128 gives 16 bits per sample.
 */
using System;

using DirectShowLib;
using SolneDor.Base;
using System.Runtime.InteropServices;

namespace SolneDor.Media
{
    public class AudioHandlerAAC : AudioHandler
    {
        public AudioHandlerAAC(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
            : base(audioGraphSetupData)
        {
            // This assignment runs after the base constructor has finished, so the base
            // constructor cannot read MyAudioNumber.
            MyAudioNumber = myGraphNumber;
        }


		/// <summary>
		/// The bitrate argument is not read here. Every AAC format value is fixed: one channel,
		/// 8000 Hz, 16 bits and 32000 bytes per second.
		/// </summary>
		internal override AMMediaType GetAudioMediaType(short bitrate)
		{
			AMMediaType mediaType = new AMMediaType();
			var subTypeAdtsaac = new Guid("000000FF-0000-0010-8000-00AA00389B71");
			var mediaTypeAudio = new Guid("73647561-0000-0010-8000-00aa00389b71");
			var formatWaveex = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");

			mediaType.majorType = mediaTypeAudio;
			mediaType.subType = subTypeAdtsaac;
			mediaType.formatType = formatWaveex;
			mediaType.fixedSizeSamples = true;
			mediaType.temporalCompression = true;
			mediaType.sampleSize = 926;
			mediaType.unkPtr = System.IntPtr.Zero;

			WaveFormatEx waveFormat = new WaveFormatEx();
			waveFormat.wFormatTag = 0xff;
			waveFormat.nChannels = 1;
			waveFormat.nSamplesPerSec = 8000;
			waveFormat.nAvgBytesPerSec = 32000;
			waveFormat.wBitsPerSample = 16;
			// With 16 bits and one channel, nBlockAlign is 16 * 1 / 8 = 2 bytes.
			waveFormat.nBlockAlign = (short)(waveFormat.wBitsPerSample * waveFormat.nChannels / 8);
            

			waveFormat.cbSize = 0;

			// With cbSize 0 no extra data follows, so the marshalled struct size is the whole
			// format block.
			mediaType.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
			mediaType.formatPtr = Marshal.AllocCoTaskMem(mediaType.formatSize);
			Marshal.StructureToPtr(waveFormat, mediaType.formatPtr, true);

			return mediaType;
		}
    }

    /// <summary>
    /// Differs from the other handlers in that its format block carries 32 extra bytes after the
    /// WaveFormatEx struct, and formatSize counts them.
    /// </summary>
    public class AudioHandlerMSADPCM : AudioHandler
    {
        public AudioHandlerMSADPCM(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
            : base(audioGraphSetupData)
        {
            MyAudioNumber = myGraphNumber;
        }


		internal override AMMediaType GetAudioMediaType(short bitrate)
		{
			AMMediaType mediaType = new AMMediaType();

			mediaType.majorType = MediaType.Audio;
			mediaType.subType = new Guid("00000002-0000-0010-8000-00AA00389B71"); //WAVE_FORMAT_ADPCM
			mediaType.formatType = FormatType.WaveEx;

			mediaType.fixedSizeSamples = true;
			mediaType.temporalCompression = false;

			WaveFormatEx waveFormat = new WaveFormatEx();
			waveFormat.wFormatTag = 2; //WAVE_FORMAT_ADPCM
			waveFormat.nChannels = 1;
			waveFormat.nSamplesPerSec = 8000;
			waveFormat.nAvgBytesPerSec = 16000;
			// The bitrate is read as bits times 8, so a bitrate of 128 gives 16 bits per sample
			// and an nBlockAlign of 2.
			waveFormat.wBitsPerSample = (short)(bitrate/8);
			waveFormat.nBlockAlign = (short)(waveFormat.wBitsPerSample * waveFormat.nChannels / 8);
			waveFormat.cbSize = 32;

			// The block holds the struct and the 32 extra bytes that cbSize announces, zeroed.
			mediaType.formatSize = Marshal.SizeOf(typeof(WaveFormatEx)) + waveFormat.cbSize;
			mediaType.formatPtr = Marshal.AllocCoTaskMem(mediaType.formatSize);
			Marshal.StructureToPtr(waveFormat, mediaType.formatPtr, false);
			// Zeros are written to the address just past the marshalled struct, covering the
			// cbSize bytes already counted in formatSize. AllocCoTaskMem does not clear memory by
			// itself.
			Marshal.Copy(new byte[waveFormat.cbSize], 0, IntPtr.Add(mediaType.formatPtr, Marshal.SizeOf(typeof(WaveFormatEx))), waveFormat.cbSize);

			return mediaType;
		}
    }

    /// <summary>
    /// Uses format tag 0x01EF with fixed-size samples of 240 bytes. Its byte rate and sample width
    /// are both taken from the bitrate.
    /// </summary>
    public class AudioHandlerG711aLaw : AudioHandler
    {
        public AudioHandlerG711aLaw(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
            : base(audioGraphSetupData)
        {
            MyAudioNumber = myGraphNumber;
        }


		internal override AMMediaType GetAudioMediaType(short bitrate)
		{
			AMMediaType mediaType = new AMMediaType();
			var subTypeLPCM = new Guid("9E17EE50-CDFC-11CF-9A9D-00AA00B7DAD1");
			var mediaTypeAudio = new Guid("73647561-0000-0010-8000-00aa00389b71");
			var formatWaveex = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");

			mediaType.majorType = mediaTypeAudio;
			mediaType.subType = subTypeLPCM;
			mediaType.formatType = formatWaveex;
			mediaType.fixedSizeSamples = true;
			mediaType.temporalCompression = false;
			mediaType.sampleSize = 240;

			WaveFormatEx waveFormat = new WaveFormatEx();
			waveFormat.wFormatTag = 0x01EF;
			waveFormat.nChannels = 1;
			waveFormat.nSamplesPerSec = 8000;

			// Integer arithmetic divides first: a bitrate of 64 gives 64 / 8 * 1024 = 8192 bytes
			// per second, and any bitrate below 8 gives 0.
			waveFormat.nAvgBytesPerSec = bitrate / 8 * 1024;
			waveFormat.wBitsPerSample = (short)(bitrate / 8);
			// A bitrate of 64 gives 8 bits per sample, so the block is 8 * 1 / 8 = 1 byte.
			waveFormat.nBlockAlign = (short)(waveFormat.wBitsPerSample * waveFormat.nChannels / 8);

			waveFormat.cbSize = 0;

			mediaType.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
			mediaType.formatPtr = Marshal.AllocCoTaskMem(mediaType.formatSize);
			Marshal.StructureToPtr(waveFormat, mediaType.formatPtr, true);

			return mediaType;
		}
    }

    /// <summary>
    /// Builds the same format block as the a-law handler. The differences are the subtype GUID, a
    /// sampleSize of 200 and samples that are not fixed-size.
    /// </summary>
    public class AudioHandlerG711µLaw : AudioHandler
    {
        public AudioHandlerG711µLaw(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
            : base(audioGraphSetupData)
        {
            MyAudioNumber = myGraphNumber;
        }


		internal override AMMediaType GetAudioMediaType(short bitrate)
		{
			AMMediaType mediaType = new AMMediaType();
			var subTypeLPCM = new Guid("827FA280-CDFC-11CF-9A9D-00AA00B7DAD1");
			var mediaTypeAudio = new Guid("73647561-0000-0010-8000-00aa00389b71");
			var formatWaveex = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");

			mediaType.majorType = mediaTypeAudio;
			mediaType.subType = subTypeLPCM;
			mediaType.formatType = formatWaveex;
			mediaType.fixedSizeSamples = false;
			mediaType.temporalCompression = false;
			mediaType.sampleSize = 200;

			WaveFormatEx waveFormat = new WaveFormatEx();
			waveFormat.wFormatTag = 0x01EF;
			waveFormat.nChannels = 1;
			waveFormat.nSamplesPerSec = 8000;

			waveFormat.nAvgBytesPerSec = bitrate / 8 * 1024;
			waveFormat.wBitsPerSample = (short)(bitrate / 8);
			waveFormat.nBlockAlign = (short)(waveFormat.wBitsPerSample * waveFormat.nChannels / 8);

			waveFormat.cbSize = 0;

			mediaType.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
			mediaType.formatPtr = Marshal.AllocCoTaskMem(mediaType.formatSize);
			Marshal.StructureToPtr(waveFormat, mediaType.formatPtr, true);

			return mediaType;
		}
    }

    /// <summary>
    /// Uses the library's MediaType.Audio, MediaSubType.PCM and FormatType.WaveEx constants rather
    /// than literal GUIDs.
    /// </summary>
    public class AudioHandlerPCM : AudioHandler
    {
        public AudioHandlerPCM(int MyGraphNumber, AudioGraphSetupData audioGraphSetupData)
            : base(audioGraphSetupData)
        {
            MyAudioNumber = MyGraphNumber;
        }

		internal override AMMediaType GetAudioMediaType(short bitrate)
		{

			AMMediaType mediaType = new AMMediaType();

			mediaType.majorType = MediaType.Audio;
			mediaType.subType = MediaSubType.PCM;
			mediaType.formatType = FormatType.WaveEx;

			mediaType.fixedSizeSamples = false;   //Not fixed rate
			mediaType.temporalCompression = false;
			mediaType.sampleSize = 200;


			WaveFormatEx waveFormat = new WaveFormatEx();
			waveFormat.wFormatTag = 1;
			waveFormat.nChannels = 1;
			waveFormat.nSamplesPerSec = 8000;

			// The byte rate is fixed whatever bitrate is passed in.
			waveFormat.nAvgBytesPerSec = 16000;
			// A bitrate of 128 gives 16 bits and a 2-byte block, and 8000 samples of 2 bytes match
			// the 16000 bytes per second above.
			waveFormat.wBitsPerSample = (short)(bitrate / 8);
			waveFormat.nBlockAlign = (short)(waveFormat.wBitsPerSample * waveFormat.nChannels / 8);

			waveFormat.cbSize = 0;

			mediaType.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
			mediaType.formatPtr = Marshal.AllocCoTaskMem(mediaType.formatSize);
			Marshal.StructureToPtr(waveFormat, mediaType.formatPtr, false);

			return mediaType;
		}
    }

   
}
