/*
 * Builds the DirectShow media type for a mono audio stream at 8000 samples per second, with a
 * WaveFormatEx format block placed in COM task memory. Two handler classes derive from
 * AudioHandler and share the same code shape. They differ only in the subtype GUID, the
 * fixed-size-sample flag and the sample size. Each constructor passes the setup data to the base
 * and stores the graph number in MyAudioNumber.
 */
#region

using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using SolneDor.Media;

#endregion

namespace SolneDor.Media
{
    /// <summary>
    /// Audiohandler for G.711 aLaw
    /// </summary>
    public class AudioHandlerG711ALaw : AudioHandler
    {
        public AudioHandlerG711ALaw(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
            : base(audioGraphSetupData)
        {
            this.MyAudioNumber = myGraphNumber;
        }

        /// <summary>
        /// The rates come from bitrate by integer division. For example, bitrate 64 gives 64 / 8 =
        /// 8, so nAvgBytesPerSec = 8 * 1024 = 8192, wBitsPerSample = 8 and nBlockAlign = (8 * 1) /
        /// 8 = 1. Any bitrate from 0 to 7 makes all three values zero.
        /// </summary>
        internal override AMMediaType GetAudioMediaType(short bitrate)
        {
            var audioMediaType = new AMMediaType();

            audioMediaType.majorType = MediaType.Audio;
            audioMediaType.subType = new Guid("9E17EE50-CDFC-11CF-9A9D-00AA00B7DAD1");
            audioMediaType.formatType = FormatType.WaveEx;
            audioMediaType.fixedSizeSamples = true;
            audioMediaType.temporalCompression = false;
            audioMediaType.sampleSize = 240;

            var g711 = new WaveFormatEx();
            g711.wFormatTag = 495;
            g711.nChannels = 1;
            g711.nSamplesPerSec = 8000;
            g711.nAvgBytesPerSec = ((bitrate / 8) * 1024);
            g711.wBitsPerSample = (short)(bitrate / 8);
            g711.nBlockAlign = (short)((g711.wBitsPerSample * g711.nChannels) / 8);
            g711.cbSize = 0;

            audioMediaType.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
            // The format block lives in unmanaged COM memory that nothing here frees. It stays
            // allocated while the returned media type's formatPtr refers to it, and whoever ends
            // up owning that media type has to release it.
            audioMediaType.formatPtr = Marshal.AllocCoTaskMem(audioMediaType.formatSize);
            Marshal.StructureToPtr(g711, audioMediaType.formatPtr, true);

            return audioMediaType;
        }
    }

    /// <summary>
    /// Audiohandler for G.711 muLaw
    /// </summary>
    public class AudioHandlerG711MuLaw : AudioHandler
    {
        public AudioHandlerG711MuLaw(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
            : base(audioGraphSetupData)
        {
            this.MyAudioNumber = myGraphNumber;
        }

        /// <summary>
        /// Built the same way as the other handler except for the subtype GUID, fixedSizeSamples
        /// false and sampleSize 200, so the same bitrate arithmetic and example apply.
        /// </summary>
        internal override AMMediaType GetAudioMediaType(short bitrate)
        {
            var audioMediaType = new AMMediaType();

            audioMediaType.majorType = MediaType.Audio;
            audioMediaType.subType = new Guid("827FA280-CDFC-11CF-9A9D-00AA00B7DAD1");
            audioMediaType.formatType = FormatType.WaveEx;
            audioMediaType.fixedSizeSamples = false;
            audioMediaType.temporalCompression = false;
            audioMediaType.sampleSize = 200;

            var g711 = new WaveFormatEx();
            g711.wFormatTag = 495;
            g711.nChannels = 1;
            g711.nSamplesPerSec = 8000;
            g711.nAvgBytesPerSec = ((bitrate / 8) * 1024);
            g711.wBitsPerSample = (short)(bitrate / 8);
            g711.nBlockAlign = (short)((g711.wBitsPerSample * g711.nChannels) / 8);
            g711.cbSize = 0;

            audioMediaType.formatSize = Marshal.SizeOf(typeof(WaveFormatEx));
            audioMediaType.formatPtr = Marshal.AllocCoTaskMem(audioMediaType.formatSize);
            Marshal.StructureToPtr(g711, audioMediaType.formatPtr, true);

            return audioMediaType;
        }
    }
}
