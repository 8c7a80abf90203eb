using NUnit.Framework;
using SolneDor.Base;

namespace SolneDor.Media.Tests
{
    /// <summary>The request rules of the transcoding gateway.</summary>
    [TestFixture]
    public class TranscodingStreamParserTests
    {
        [Test]
        public void RequestLineGivesCommandAndStream()
        {
            bool rdv = true;
            Assert.IsTrue(TranscodingStreamParser.IsRtsPorRdvRequest("SETUP rtsp://10.1.1.1:554/17/trackID=2 RTSP/1.0\r\nCSeq: 9\r\n", ref rdv));
            Assert.IsFalse(rdv);
            Assert.IsTrue(TranscodingStreamParser.IsRtsPorRdvRequest("PLAY rtsp://10.1.1.1:554/17 RDV/1.0\r\n", ref rdv));
            Assert.IsTrue(rdv);
            Assert.IsFalse(TranscodingStreamParser.IsRtsPorRdvRequest("GET / HTTP/1.1\r\n", ref rdv));

            Assert.AreEqual(ErrorCode.OK, TranscodingStreamParser.ParseCommand("SETUP rtsp://10.1.1.1:554/17/trackID=2 RTSP/1.0\r\n", out string command, out string stream));
            Assert.AreEqual("SETUPAUDIO", command);
            Assert.AreEqual("/17", stream);
            TranscodingStreamParser.ParseCommand("setup rtsp://10.1.1.1:554/17/trackID=1 RTSP/1.0\r\n", out command, out stream);
            Assert.AreEqual("SETUP", command);
            Assert.AreNotEqual(ErrorCode.OK, TranscodingStreamParser.ParseCommand("garbage", out command, out stream));

            Assert.IsTrue(TranscodingStreamParser.ParseCSeq("OPTIONS rtsp://h/1 RTSP/1.0\r\ncseq: 42\r\n", out int cSeq));
            Assert.AreEqual(42, cSeq);
            Assert.IsFalse(TranscodingStreamParser.ParseCSeq("OPTIONS rtsp://h/1 RTSP/1.0\r\n", out cSeq));

            int blockSize = 1300;
            TranscodingStreamParser.ParseBlockSize("SETUP rtsp://h/1 RTSP/1.0\r\nBlocksize: 1400\r\n", ref blockSize);
            Assert.AreEqual(1400, blockSize);
        }

        [Test]
        public void RangesInNptAndClock()
        {
            Assert.AreEqual(12.5f, TranscodingStreamParser.ParseNptTime("PLAY rtsp://h/1 RTSP/1.0\r\nRange: npt=12.5-20\r\n", out float end));
            Assert.AreEqual(20f, end);
            Assert.AreEqual(0f, TranscodingStreamParser.ParseNptTime("PLAY rtsp://h/1 RTSP/1.0\r\nRange: npt=now-\r\n", out end));
            Assert.AreEqual(-1f, end);

            long start = TranscodingStreamParser.ParseUtcTime("PLAY rtsp://h/1 RTSP/1.0\r\nRange: clock=19700101T000010.500Z-19700101T000100Z\r\n", out long clockEnd);
            Assert.AreEqual(10500, start);
            Assert.AreEqual(60000, clockEnd);
        }

        [Test]
        public void SetParameterBodies()
        {
            const string dewarp = "SET_PARAMETER rtsp://h/1 RTSP/1.0\r\nCSeq: 3\r\n\r\npan: 10.5\r\ntilt: -4\r\nzoom: 2";
            Assert.IsTrue(TranscodingStreamParser.IsSupportedSetParameterCommand(dewarp));
            Assert.IsFalse(TranscodingStreamParser.IsMetadataSetParameterCommand(dewarp));
            TranscodingStreamParser.ParseDewarpingParameters(dewarp, out float pan, out float tilt, out float zoom);
            Assert.AreEqual(new[] { 10.5f, -4f, 2f }, new[] { pan, tilt, zoom });

            const string metadata = "SET_PARAMETER rtsp://h/1 RTSP/1.0\r\nCSeq: 4\r\n\r\nshowTrackingData: 1\r\nshowRules: true\r\nshowPath: 0";
            Assert.IsTrue(TranscodingStreamParser.IsMetadataSetParameterCommand(metadata));
            TranscodingStreamParser.ParseMetadataParameters(metadata, out bool tracking, out bool classification, out bool rules, out bool path);
            Assert.AreEqual(new[] { true, false, true, false }, new[] { tracking, classification, rules, path });

            Assert.IsFalse(TranscodingStreamParser.IsSupportedSetParameterCommand("SET_PARAMETER rtsp://h/1 RTSP/1.0\r\n\r\npan: 1"));
        }

        [Test]
        public void UserAgentSelectsTheSessionProfile()
        {
            bool rfc = false, provided = false, oldMjpeg = false;
            TranscodingStreamParser.ParseUserAgent("DESCRIBE rtsp://h/1 RTSP/1.0\r\nUser-Agent: LibVLC/3.0\r\n", ref rfc, ref provided, ref oldMjpeg);
            Assert.IsTrue(provided);
            Assert.IsTrue(rfc);
            TranscodingStreamParser.ParseUserAgent("DESCRIBE rtsp://h/1 RTSP/1.0\r\nUser-Agent: Lanratra Mobile\r\n", ref rfc, ref provided, ref oldMjpeg);
            Assert.IsFalse(rfc);
        }

        [Test]
        public void ParameterSetsLoseTheirStartCode()
        {
            var parser = new FrameTypeParser();
            byte[] sample = { 0, 0, 0, 1, 0x40, 0x01, 0xAA, 0, 0, 0, 1, 0x42, 0x01, 0xBB, 0, 0, 1, 0x44, 0x01, 0xCC, 0, 0, 0, 1, 0x26, 0x01, 0xDD };
            var frame = parser.ParseMPEGContent(new System.ArraySegment<byte>(sample), 5, MediaCodec.H265, false);
            Assert.AreEqual(FrameType.H265_IKeyframe, frame.FrameType);
            Assert.AreEqual(new byte[] { 0x40, 0x01, 0xAA }, TranscodingStreamParser.ParseXps(parser.VideoParameterSet));
            Assert.AreEqual(new byte[] { 0x42, 0x01, 0xBB }, TranscodingStreamParser.ParseXps(parser.SequenceParameterSet));
            Assert.AreEqual(new byte[] { 0x44, 0x01, 0xCC }, TranscodingStreamParser.ParseXps(parser.PictureParameterSet));
            Assert.AreEqual(32, parser.ParseH265NalUnitType(new System.ArraySegment<byte>(sample)));
        }
    }
}
