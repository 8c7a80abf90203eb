using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.Media.GSSFClasses;

namespace SolneDor.Media.Tests
{
    /// <summary>
    /// Audio playback of a G.711 mu-law camera: the frame is queued as the graph agent queues it, and when the source
    /// filter asks for the next sample the handler puts the decoded 16-bit PCM into it.
    /// </summary>
    [TestFixture]
    public class AudioHandlerTests
    {
        /// <summary>The source filter's output pin configuration, as the filter would take it.</summary>
        private class SourcePin : GenericSampleConfig
        {
            public AMMediaType MediaType;
            public WaveFormatEx Format;

            public int SetMediaTypeEx(AMMediaType mediaType, int bufferSize)
            {
                MediaType = mediaType;
                Format = (WaveFormatEx)Marshal.PtrToStructure(mediaType.formatPtr, typeof(WaveFormatEx));
                return 0;
            }

            public int SetBitmapCB(GenericSampleCB callback) => 0;
        }

        /// <summary>A media sample of the source filter: an unmanaged buffer and the length written into it.</summary>
        private class Sample : IMediaSample, IDisposable
        {
            public readonly IntPtr Buffer = Marshal.AllocHGlobal(4096);
            public int ActualDataLength = -1;

            public int GetPointer(out IntPtr buffer) { buffer = Buffer; return 0; }
            public int GetSize() => 4096;
            public int SetTime(DsLong timeStart, DsLong timeEnd) => 0;
            public int SetSyncPoint(bool isSyncPoint) => 0;
            public int SetPreroll(bool isPreroll) => 0;
            public int GetActualDataLength() => ActualDataLength;
            public int SetActualDataLength(int length) { ActualDataLength = length; return 0; }
            public int SetDiscontinuity(bool discontinuity) => 0;
            public int SetMediaTime(DsLong timeStart, DsLong timeEnd) => 0;
            public void Dispose() => Marshal.FreeHGlobal(Buffer);
        }

        [Test]
        public void MuLawFrameIsPlayedAsPcm()
        {
            var setup = new AudioGraphSetupData { AudioSource = MediaCodec.G711µLaw, SampleRate = 8000, Bitrate = 64 };
            var handler = new AudioHandlerG711MuLawPCM(1, setup);
            var pin = new SourcePin();
            Assert.AreEqual(0, handler.SetMediaType(pin));
            Assert.AreEqual(MediaSubType.PCM, pin.MediaType.subType);
            Assert.AreEqual(16, pin.Format.wBitsPerSample);

            byte[] muLaw = { 0xFF, 0x00, 0x80, 0x7F };
            var frame = new MediaFrame(muLaw, 1000, FrameType.G711, Error.OK) { MediaCodec = MediaCodec.G711µLaw, MediaFrameDataArraySegment = new ArraySegment<byte>(muLaw) };
            Assert.AreEqual(ErrorCode.OK, handler.PushNewSample(frame));

            using (var sample = new Sample())
            {
                try
                {
                    handler.SampleCallback(sample);
                }
                catch (ArgumentException)
                {
                    // The callback releases the sample as the COM object the filter hands in; this one is managed.
                }
                Assert.AreEqual(8, sample.ActualDataLength);
                var pcm = new short[4];
                Marshal.Copy(sample.Buffer, pcm, 0, 4);
                CollectionAssert.AreEqual(new short[] { 0, -32124, 32124, 0 }, pcm);
            }
        }

        [Test]
        public void G726FrameAt32KbitIsPassedOn()
        {
            // 32 kbit/s at 8 kHz gives 4 bits a sample, less than one byte.
            var setup = new AudioGraphSetupData { AudioSource = MediaCodec.G726, SampleRate = 8000, Bitrate = 32 };
            var handler = new AudioHandlerG726(1, setup);
            var pin = new SourcePin();
            Assert.AreEqual(0, handler.SetMediaType(pin));
            Assert.AreEqual(4, pin.Format.wBitsPerSample);

            byte[] g726 = { 0x12, 0x34, 0x56 };
            var frame = new MediaFrame(g726, 1000, FrameType.PCM, Error.OK) { MediaCodec = MediaCodec.G726, MediaFrameDataArraySegment = new ArraySegment<byte>(g726) };
            Assert.AreEqual(ErrorCode.OK, handler.PushNewSample(frame));

            using (var sample = new Sample())
            {
                try
                {
                    handler.SampleCallback(sample);
                }
                catch (ArgumentException)
                {
                    // The callback releases the sample as the COM object the filter hands in; this one is managed.
                }
                Assert.AreEqual(3, sample.ActualDataLength);
                var data = new byte[3];
                Marshal.Copy(sample.Buffer, data, 0, 3);
                CollectionAssert.AreEqual(g726, data);
            }
        }
    }
}
