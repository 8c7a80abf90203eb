using System;
using System.Linq;
using NUnit.Framework;
using SolneDor.Base;

namespace SolneDor.Media.Tests
{
    /// <summary>
    /// Packetizing frames for RTP: the first fragment of a JPEG frame carries the quantization tables of the image, and
    /// each H.264 fragment names the type of the NAL unit it belongs to.
    /// </summary>
    [TestFixture]
    public class MediaPipelineJobTests
    {
        [Test]
        public void BothTablesOfOneQuantizationSegmentAreSent()
        {
            // One DQT segment (length 2 + 2 * 65 = 132) holding table 0 (all 1) and table 1 (all 2).
            byte[] jpeg = new byte[] { 0xFF, 0xD8, 0xFF, 0xDB, 0x00, 0x84, 0x00 }
                .Concat(Enumerable.Repeat((byte)1, 64))
                .Concat(new byte[] { 0x01 })
                .Concat(Enumerable.Repeat((byte)2, 64))
                .Concat(new byte[] { 0xFF, 0xD9 })
                .ToArray();
            var frame = new MediaFrame(jpeg, 1000, FrameType.MJPEG_Keyframe, Error.OK) { Width = 160, Height = 120 };

            byte[] header = new JpegRtpPacketizationHeader().CreateJpegRtpHeader(frame, 0, 1);

            Assert.AreEqual(8 + 4 + 128, header.Length);
            Assert.AreEqual(128, header[10] << 8 | header[11], "table length");
            CollectionAssert.AreEqual(Enumerable.Repeat((byte)1, 64), header.Skip(12).Take(64));
            CollectionAssert.AreEqual(Enumerable.Repeat((byte)2, 64), header.Skip(76).Take(64));
        }

        [Test]
        public void SeiFragmentKeepsItsNalType()
        {
            byte[] octets = NalUnitCreator.CreateNALunitTypeOctetsForFU_A_NALUnit(FrameType.SEI, true, false);

            Assert.AreEqual(28, octets[0] & 0x1F, "FU-A indicator");
            Assert.AreEqual(0x80 | 6, octets[1], "FU header: start bit and SEI type 6");
        }
    }
}
