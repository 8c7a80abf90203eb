using System;
using System.IO;

namespace SolneDor.Base
{
    /// <summary>
    /// WaveFormat
    /// </summary>
    public class WaveFormat
    {
        public int AverageBytesPerSecond { get; }
        public short BitsPerSample { get; }
        public short Channels { get; }
        public WaveFormatTag FormatTag { get; }
        public int SamplesPerSecond { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public WaveFormat()
        {
            // Defaults describe 8 kHz mono 8-bit uLaw, which gives 8000 samples/s × 1 byte = 8000
            // bytes per second.
            AverageBytesPerSecond = 8000;
            BitsPerSample = 8;
            Channels = 1;
            FormatTag = WaveFormatTag.uLaw;
            SamplesPerSecond = 8000;
        }
    }

    /// <summary>
    /// WaveWriter class
    /// </summary>
    public class WaveWriter
    {
        private FileStream _waveFile;
        private BinaryWriter _writer;
        /// <summary>
        /// Counts data bytes written; Close patches the size fields in the header with this value.
        /// </summary>
        private int _dataCounter;		// samples bye bytes in wave file data chunk

        /// <summary>
        /// Constructor
        /// </summary>
        public WaveWriter()
        {
            _dataCounter	= 0;
        }

            
        /// <summary>
        /// Open Wave File
        /// </summary>
        /// <param name="fileName">wave filename</param>
        /// <param name="format">audio format</param>
        /// <returns>error</returns>
        public Error Open(string fileName, WaveFormat format)
        {
            _dataCounter = 0;
            try
            {
                // FileMode.Create truncates any existing file. Seeking back in Close requires a
                // seekable stream.
                _waveFile = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                _writer = new BinaryWriter(_waveFile);
            }
            catch (Exception)
            {
                return Error.Unknown;
            }

            char[] riffHeader = {'R','I','F','F'};
            char[] waveHeader = {'W','A','V','E'};
            char[] fmtHeader = {'f','m','t',' '};
            char[] factHeader = {'f','a','c','t'};
            char[] dataHeader = {'d','a','t','a'};

            // calc blockalign
            short blockAlign = 0;
            // Any other combination leaves blockAlign at 0 in the header.
            if(format.BitsPerSample == 8 && format.Channels == 1)
            {
                // 8bit, 1ch
                blockAlign = 1;
            }
            else if(format.BitsPerSample == 8 && format.Channels == 2 ||format.BitsPerSample ==16 && format.Channels == 1)
            {
                // 8bit 2ch or 16bit 1ch
                blockAlign = 2;
            }
            else if(format.BitsPerSample == 16 && format.Channels == 2)
            {
                // 16bit 2ch
                blockAlign = 4;
            }

            try
            {
                // write header to wave file
                _writer.Write(riffHeader); // chunkID (4 byte)
                // BinaryWriter writes char[] in UTF-8, so these ASCII tags take 4 bytes each.
                _writer.Write(0);			// chunkSize (4 byte)
                _writer.Write(waveHeader);	// format (4 byte)
                _writer.Write(fmtHeader);	// subchunk1ID (4byte)
                _writer.Write(16);			// subchunk1size (4byte)
                _writer.Write((short)format.FormatTag);	// audioFormat (2byte)
                _writer.Write(format.Channels);		// numChannels (2byte)
                _writer.Write(format.SamplesPerSecond);		// sampleRate (4byte)
                _writer.Write(format.AverageBytesPerSecond); // byteRate (4byte)
                _writer.Write(blockAlign);		// blockAlign (2byte)
                _writer.Write(format.BitsPerSample);		// bitsPerSample (2byte)
                _writer.Write(factHeader);	// subchunk2ID (4byte)
                _writer.Write(4);			// subchunk2size (4byte)
                _writer.Write(0);			// number of sample-frames in the data. (4byte)
                _writer.Write(dataHeader);	// subchunk3ID (4byte)
                _writer.Write(0);			// subchunk3size (4byte)
            }
            catch (Exception)
            {
                return Error.Unknown;
            }
            return Error.OK;
        }

        /// <summary>
        /// Write data
        /// </summary>
        /// <param name="data">pcm data</param>
        /// <returns>error</returns>
        public Error Write(byte[] data)
        {
            try
            {
                // write data
                _writer.Write(data);
                // Only counted after a successful write, so a partly failed write is not reflected
                // in the header.
                _dataCounter += data.Length;
            }
            catch(Exception)
            {
                return Error.Unknown;
            }
            return Error.OK;
        }

        /// <summary>
        /// Close wave file
        /// </summary>
        /// <returns>error</returns>
        public Error Close()
        {
            Error retValue = Error.OK;
            try
            {
                // Offsets follow the 56-byte header from Open. The RIFF size excludes the first 8
                // bytes, so it is 48 + data; for example, 1000 data bytes give a RIFF size of
                // 1048.
                _writer.Seek(4, SeekOrigin.Begin); 
                _writer.Write(_dataCounter + 48);	// chunkSize (offset 4 byte)
                _writer.Seek(44, SeekOrigin.Begin); 
                // The fact value is the byte count, which equals the sample count only for 1-byte
                // mono samples such as the default format.
                _writer.Write(_dataCounter);		// number of sample-frames (offset 44 byte)
                _writer.Seek(52, SeekOrigin.Begin);
                _writer.Write(_dataCounter);		// subchunk3size (offset 52 byte)
                _writer.Close();
            }
            catch(Exception)
            {
                retValue = Error.Unknown;
            }
            // clean up
            _writer = null;
            _waveFile = null;
            return retValue;
        }
    }
}
