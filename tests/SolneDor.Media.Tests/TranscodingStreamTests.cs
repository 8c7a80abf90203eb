using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.Tests
{
    /// <summary>
    /// The RTSP transcoding gateway as a player uses it: OPTIONS, DESCRIBE answered with a digest challenge and then,
    /// with the right digest, the session description, SETUP, PLAY, and the RTP/JPEG packets of a JPEG frame handed to
    /// the stream, interleaved on the RTSP connection.
    /// </summary>
    [TestFixture]
    public class TranscodingStreamTests
    {
        private const string User = "viewer";
        private const string Password = "secret";
        private const string Camera = "Entrance";

        /// <summary>The channel's user store: the static URL access password of one user (no core server here).</summary>
        private class GatewayUnderTest : TranscodingStream
        {
            public GatewayUnderTest(TransCodingGatewayChannelSolneDorEntity channel) : base(channel, null, null, null, null)
            {
            }

            protected override void SetEntity()
            {
            }

            protected override bool VerifyDigestPassword(string digestResponse, string userName, string realm, string method, string uri, string nonce, out IToken token)
            {
                string expected = Digest(userName == User ? Password : string.Empty, realm, method, uri, nonce);
                token = expected == digestResponse ? new JwtTokenHandler().Deserialize(Encoding.ASCII.GetBytes("token")) : null;
                return token != null;
            }
        }

        private static string Digest(string password, string realm, string method, string uri, string nonce)
        {
            string ha1 = CryptUtils.CreateMD5(User + ":" + realm + ":" + password);
            string ha2 = CryptUtils.CreateMD5(method + ":" + uri);
            return CryptUtils.CreateMD5(ha1 + ":" + nonce + ":" + ha2);
        }

        /// <summary>
        /// A gateway for one RTSP channel of the given codec, listening on a free port of this machine.
        /// </summary>
        private static GatewayUnderTest StartGateway(MediaCodec codec, out int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var channel = new TransCodingGatewayChannelSolneDorEntity
            {
                TranscodingStreamSourceIP = "127.0.0.1",
                TranscodingStreamSourcePort = port,
                StreamingCodec = codec,
                TranscodingStreamType = (int)TranscodingStreamType.RTSP,
                CameraName = Camera,
                ExternalRTSPIP = "127.0.0.1",
                ExternalRTSPPort = port
            };
            var gateway = new GatewayUnderTest(channel) { AudiCodec = MediaCodec.Undefined };
            gateway.StartListen();
            return gateway;
        }

        [Test]
        public void PlayerReceivesJpegFrameAsRtpAfterDigestLogin()
        {
            var gateway = StartGateway(MediaCodec.MJPEG, out int port);
            try
            {
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var stream = client.GetStream();
                    string url = "rtsp://127.0.0.1:" + port + "/7";

                    StringAssert.Contains("Public: DESCRIBE", Request(stream, "OPTIONS " + url + " RTSP/1.0\r\nCSeq: 1\r\n\r\n"));

                    string challenge = Request(stream, "DESCRIBE " + url + " RTSP/1.0\r\nCSeq: 2\r\n\r\n");
                    StringAssert.StartsWith("RTSP/1.0 401 Unauthorized", challenge);
                    string nonce = Regex.Match(challenge, "nonce=\"([^\"]+)\"").Groups[1].Value;
                    Assert.IsNotEmpty(nonce);

                    string retry = Request(stream, Describe(url, 3, nonce, Digest("guess", Camera, "DESCRIBE", url, nonce)));
                    StringAssert.StartsWith("RTSP/1.0 401", retry);
                    nonce = Regex.Match(retry, "nonce=\"([^\"]+)\"").Groups[1].Value;

                    string sdp = Request(stream, Describe(url, 4, nonce, null));
                    StringAssert.StartsWith("RTSP/1.0 200 OK", sdp);
                    StringAssert.Contains("CSeq: 4", sdp);
                    StringAssert.Contains("a=rtpmap:26 JPEG/90000", sdp);

                    StringAssert.Contains("interleaved=0-1", Request(stream, "SETUP " + url + "/trackID=1 RTSP/1.0\r\nCSeq: 6\r\nTransport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n\r\n"));
                    StringAssert.Contains("RTP-Info: url=rtsp://127.0.0.1:" + port + "/7/trackID=1", Request(stream, "PLAY " + url + " RTSP/1.0\r\nCSeq: 7\r\nSession: 1\r\n\r\n"));

                    byte[] jpeg = MakeJpeg(160, 120);
                    gateway.EnqueueMediaFrame(new MediaFrame(jpeg, TimeConversion.NowAsLong, FrameType.MJPEG_Keyframe, Error.OK)
                    {
                        Width = 160,
                        Height = 120,
                        MediaCodec = MediaCodec.MJPEG,
                        MediaFrameDataArraySegment = new ArraySegment<byte>(jpeg)
                    });

                    var payload = new MemoryStream();
                    bool marker = false;
                    client.ReceiveTimeout = 5000;
                    while (!marker)
                    {
                        byte[] interleave = ReadExactly(stream, 4);
                        Assert.AreEqual(0x24, interleave[0], "RTSP interleaved frame");
                        Assert.AreEqual(0, interleave[1], "video channel");
                        byte[] packet = ReadExactly(stream, interleave[2] << 8 | interleave[3]);
                        Assert.AreEqual(2, packet[0] >> 6, "RTP version");
                        Assert.AreEqual(26, packet[1] & 0x7F, "JPEG payload type");
                        marker = (packet[1] & 0x80) != 0;
                        Assert.AreEqual(160 / 8, packet[12 + 6], "JPEG header width");
                        Assert.AreEqual(120 / 8, packet[12 + 7], "JPEG header height");
                        int fragmentOffset = packet[13] << 16 | packet[14] << 8 | packet[15];
                        Assert.AreEqual(payload.Length, fragmentOffset, "fragment offset");
                        int data = 20;
                        if (fragmentOffset == 0 && packet[12 + 5] >= 128)
                        {
                            // Q 128-255: the first packet carries the quantization tables after a 4-byte header.
                            data += 4 + (packet[data + 2] << 8 | packet[data + 3]);
                        }
                        payload.Write(packet, data, packet.Length - data);
                    }

                    int start = IndexOf(jpeg, 0xFF, 0xC0) + 2;
                    int end = IndexOf(jpeg, 0xFF, 0xD9) + 1;
                    CollectionAssert.AreEqual(new ArraySegment<byte>(jpeg, start, end - start), payload.ToArray());
                }
            }
            finally
            {
                gateway.StopListener();
            }
        }

        /// <summary>
        /// A channel whose H.264 video comes through the DirectShow sample grabber: after PLAY, a sample holding an IDR
        /// slice goes out as RTP packets of payload type 96.
        /// </summary>
        [Test]
        public void PlayerReceivesH264SampleFromTheSampleGrabberAsRtp()
        {
            var gateway = StartGateway(MediaCodec.H264, out int port);
            IntPtr sample = IntPtr.Zero;
            try
            {
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var stream = client.GetStream();
                    string url = "rtsp://127.0.0.1:" + port + "/7";
                    string challenge = Request(stream, "DESCRIBE " + url + " RTSP/1.0\r\nCSeq: 1\r\n\r\n");
                    string nonce = Regex.Match(challenge, "nonce=\"([^\"]+)\"").Groups[1].Value;
                    StringAssert.Contains("a=rtpmap:96 H264/90000", Request(stream, Describe(url, 2, nonce, null)));
                    Request(stream, "SETUP " + url + "/trackID=1 RTSP/1.0\r\nCSeq: 3\r\nTransport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n\r\n");
                    StringAssert.StartsWith("RTSP/1.0 200 OK", Request(stream, "PLAY " + url + " RTSP/1.0\r\nCSeq: 4\r\nSession: 1\r\n\r\n"));

                    byte[] idr = { 0, 0, 0, 1, 0x65, 0x88, 0x84, 0x00, 0x33, 0xFF };
                    sample = System.Runtime.InteropServices.Marshal.AllocHGlobal(idr.Length);
                    System.Runtime.InteropServices.Marshal.Copy(idr, 0, sample, idr.Length);
                    // The PLAY reply goes out just before the stream counts as playing, so the sample is handed over until
                    // packets come.
                    for (int i = 0; i < 50 && client.Available == 0; i++)
                    {
                        ((DirectShowLib.ISampleGrabberCB)gateway).BufferCB(0, sample, idr.Length);
                        System.Threading.Thread.Sleep(100);
                    }

                    client.ReceiveTimeout = 5000;
                    byte[] interleave = ReadExactly(stream, 4);
                    Assert.AreEqual(0x24, interleave[0], "RTSP interleaved frame");
                    Assert.AreEqual(0, interleave[1], "video channel");
                    byte[] packet = ReadExactly(stream, interleave[2] << 8 | interleave[3]);
                    Assert.AreEqual(96, packet[1] & 0x7F, "H.264 payload type");
                }
            }
            finally
            {
                gateway.StopListener();
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sample);
            }
        }

        private static string Describe(string url, int cSeq, string nonce, string response)
        {
            response = response ?? Digest(Password, Camera, "DESCRIBE", url, nonce);
            return "DESCRIBE " + url + " RTSP/1.0\r\nCSeq: " + cSeq + "\r\nUser-Agent: TestPlayer\r\n" +
                   "Authorization: Digest username=\"" + User + "\", realm=\"" + Camera + "\", nonce=\"" + nonce + "\", uri=\"" + url +
                   "\", response=\"" + response + "\"\r\n\r\n";
        }

        private static string Request(NetworkStream stream, string request)
        {
            byte[] data = Encoding.ASCII.GetBytes(request);
            stream.Write(data, 0, data.Length);
            var buffer = new byte[8192];
            int read = stream.Read(buffer, 0, buffer.Length);
            return Encoding.UTF8.GetString(buffer, 0, read);
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var data = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(data, read, count - read);
                Assert.Greater(n, 0, "connection closed");
                read += n;
            }
            return data;
        }

        private static byte[] MakeJpeg(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.DarkBlue);
                graphics.FillEllipse(Brushes.Yellow, 20, 20, 80, 60);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        private static int IndexOf(byte[] data, byte first, byte second)
        {
            for (int i = 0; i + 1 < data.Length; i++)
            {
                if (data[i] == first && data[i + 1] == second)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
