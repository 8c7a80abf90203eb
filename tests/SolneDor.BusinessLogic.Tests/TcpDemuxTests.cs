using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.MediaStream;

namespace SolneDor.BusinessLogic.Tests
{
    /// <summary>
    /// Frames that a device manager pushes over the shared TCP media connection reach the
    /// receiver of their session in the order they were sent; frames of other sessions and the
    /// keep-alive pings do not. The sending side here writes the demux's 26-byte frame header.
    /// </summary>
    public class TcpDemuxTests
    {
        private class Receiver : IStreamReceiver<TcpMediaStreamFrame>
        {
            public readonly List<TcpMediaStreamFrame> Frames = new List<TcpMediaStreamFrame>();
            public readonly ManualResetEventSlim Complete = new ManualResetEventSlim();
            public int Expected;

            public void EnqueueFrame(TcpMediaStreamFrame frame)
            {
                lock (Frames)
                {
                    Frames.Add(frame);
                    if (Frames.Count == Expected)
                    {
                        Complete.Set();
                    }
                }
            }

            public bool AnyAudioFrameReceived => false;
            public bool WaitForNextFullFrame { get; set; }
            public int MaximumSegmentsPerContentFrame => 1;
            public ulong SessionID => 7;
            public long EntityID => 10;
            public VsMulticast Multicast => null;
            public ushort TransactionID { get; set; }
        }

        private static void PutBigEndian(byte[] buffer, int offset, long value, int count)
        {
            for (var i = count - 1; i >= 0; i--, value >>= 8)
            {
                buffer[offset + i] = (byte)value;
            }
        }

        /// <summary>Sync word 5E E8 96, hierarchy byte 0x10, session, transaction, number, size, 4 spare bytes.</summary>
        private static byte[] Frame(ulong session, ushort transaction, int number, byte[] data)
        {
            var frame = new byte[26 + data.Length];
            PutBigEndian(frame, 0, 0x5ee896, 3);
            frame[3] = 0x10;
            PutBigEndian(frame, 4, (long)session, 8);
            PutBigEndian(frame, 12, transaction, 2);
            PutBigEndian(frame, 14, number, 4);
            PutBigEndian(frame, 18, data.Length, 4);
            Array.Copy(data, 0, frame, 26, data.Length);
            return frame;
        }

        /// <summary>
        /// A single content frame as the demux hands it on: content header (level 3), timestamp,
        /// frame type, then the data.
        /// </summary>
        private static byte[] Content(long timestamp, byte[] data)
        {
            var content = new byte[16 + data.Length];
            PutBigEndian(content, 0, 6219756, 3);
            content[3] = 0x34;
            PutBigEndian(content, 4, timestamp, 8);
            PutBigEndian(content, 12, (long)FrameType.JPEG, 4);
            Array.Copy(data, 0, content, 16, data.Length);
            return content;
        }

        [Test]
        public void FramesPushedOverTheDemuxReachTheirSessionInOrder()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var deviceManager = new TcpClient())
            {
                deviceManager.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                var clientSocket = listener.AcceptSocket();
                listener.Stop();

                var receiver = new Receiver { Expected = 5 };
                var reader = new TCPDemuxSocketReader(clientSocket) { GetStreamReceiver = session => session == receiver.SessionID ? receiver : null };
                var thread = new Thread(reader.ReadStreamingDataInternal) { IsBackground = true };
                thread.Start();

                var stream = deviceManager.GetStream();
                var ping = Frame(7, 0, -1, new byte[0]);
                stream.Write(ping, 0, ping.Length);
                for (var number = 1; number <= 5; number++)
                {
                    var own = Frame(7, 3, number, Content(1000 + number * 40, new[] { (byte)number, (byte)(number * 2) }));
                    var other = Frame(8, 3, 100 + number, Content(5000, new byte[] { 9 }));
                    stream.Write(own, 0, own.Length);
                    stream.Write(other, 0, other.Length);
                }
                stream.Flush();

                Assert.IsTrue(receiver.Complete.Wait(TimeSpan.FromSeconds(10)), "received " + receiver.Frames.Count + " frames");
                lock (receiver.Frames)
                {
                    CollectionAssert.AreEqual(new[] { 1, 2, 3, 4, 5 }, receiver.Frames.Select(frame => frame.FrameNr));
                    CollectionAssert.AreEqual(new long[] { 1040, 1080, 1120, 1160, 1200 }, receiver.Frames.Select(frame => frame.Timestamp));
                    CollectionAssert.AreEqual(new byte[] { 4, 8 }, receiver.Frames[3].FrameData.Skip(16));
                    Assert.IsTrue(receiver.Frames.All(frame => frame.TransactionID == 3));
                }
                reader.Close();
            }
        }
    }
}
