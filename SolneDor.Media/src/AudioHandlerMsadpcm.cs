using System;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace SolneDor.Media
{
    public class AudioHandlerMsadpcm : AudioHandler
    {
        public AudioHandlerMsadpcm(int myGraphNumber, AudioGraphSetupData audioGraphSetupData)
            : base(audioGraphSetupData)
        {
            MyAudioNumber = myGraphNumber;
        }

        /// <summary>
        /// Builds a mono 8000 Hz MS-ADPCM media type. The format block is allocated with
        /// AllocCoTaskMem, so whoever consumes the returned AMMediaType owns that memory and must
        /// free it.
        /// </summary>
        internal override AMMediaType GetAudioMediaType(short bitrate)
        {
            AMMediaType mediaType = new AMMediaType();

            mediaType.majorType = MediaType.Audio;
            mediaType.subType = new Guid("{00000002-0000-0010-8000-00AA00389B71}"); //FOURCC code for MS-ADPCM: 00000002
            mediaType.formatType = FormatType.WaveEx;
            mediaType.fixedSizeSamples = true;
            mediaType.temporalCompression = false;

            WaveFormatEx wavFormatPcm = new WaveFormatEx();
            wavFormatPcm.wFormatTag = 2; //FOURCC code for MS-ADPCM: 00000002
            wavFormatPcm.nChannels = 1; //value according to format information from the rf dongles
            wavFormatPcm.nSamplesPerSec = 8000; //value according to format information from the dongle
            wavFormatPcm.nAvgBytesPerSec = 16000; //value according to format information from the dongle
            // bitrate is divided by 8 here and nBlockAlign divides by 8 again; for example, a
            // bitrate of 32 gives 4 bits per sample and a block align of 0 for one channel.
            wavFormatPcm.wBitsPerSample = (short)(bitrate / 8); //value according to format information from the dongle
            wavFormatPcm.nBlockAlign = (short)(wavFormatPcm.wBitsPerSample * wavFormatPcm.nChannels / 8); //value according to format information from the dongle
            wavFormatPcm.cbSize = 32; //value according to format information from the dongle
            // formatSize covers the WaveFormatEx struct plus the 32 extra bytes announced in
            // cbSize; the extra bytes are zeroed.
            mediaType.formatSize = Marshal.SizeOf(typeof(WaveFormatEx)) + wavFormatPcm.cbSize;
            mediaType.formatPtr = Marshal.AllocCoTaskMem(mediaType.formatSize);
            Marshal.StructureToPtr(wavFormatPcm, mediaType.formatPtr, false);
            Marshal.Copy(new byte[wavFormatPcm.cbSize], 0, IntPtr.Add(mediaType.formatPtr, Marshal.SizeOf(typeof(WaveFormatEx))), wavFormatPcm.cbSize);

            return mediaType;
        }
    }
}
