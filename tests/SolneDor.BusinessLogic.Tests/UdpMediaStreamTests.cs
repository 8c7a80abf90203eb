using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.MediaStream;

namespace SolneDor.BusinessLogic.Tests
{
    /// <summary>
    /// A live UDP stream as the demux feeds it: one datagram a JPEG frame, rebuilt and handed to
    /// the viewer in frame-number order.
    /// </summary>
    public class UdpMediaStreamTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            WpfUnderMono.Resolve();
        }

        private static void PutBigEndian(byte[] buffer, int offset, long value, int count)
        {
            for (var i = count - 1; i >= 0; i--, value >>= 8)
            {
                buffer[offset + i] = (byte)value;
            }
        }

        /// <summary>
        /// The 26-byte segment header (frame number, frame size, offset 0), then the frame: the
        /// 20-byte content header (level 3, timestamp, frame type, data size) and one data byte.
        /// </summary>
        private static byte[] Segment(uint frameNr, long timestamp)
        {
            var segment = new byte[26 + 21];
            PutBigEndian(segment, 0, 0x5ee7ec, 3);
            segment[3] = 0x11;
            PutBigEndian(segment, 14, frameNr, 4);
            PutBigEndian(segment, 18, 21, 4);
            PutBigEndian(segment, 26, 0x5ee7ec, 3);
            segment[29] = 0x31;
            PutBigEndian(segment, 30, timestamp, 8);
            PutBigEndian(segment, 38, (long)FrameType.CONTENTV7_JPEG, 4);
            PutBigEndian(segment, 42, 1, 4);
            segment[46] = (byte)frameNr;
            return segment;
        }

        /// <summary>
        /// A piece of a segment's frame, as the sender cuts a frame larger than one datagram: the
        /// same header with the piece's offset at bytes 22 to 25.
        /// </summary>
        private static byte[] Piece(byte[] segment, int offset, int count)
        {
            var piece = new byte[26 + count];
            Buffer.BlockCopy(segment, 0, piece, 0, 26);
            PutBigEndian(piece, 22, offset, 4);
            Buffer.BlockCopy(segment, 26 + offset, piece, 26, count);
            return piece;
        }

        private static UDPMediaStream Open(Action<MediaFrameList> viewer)
        {
            var installations = new Mock<IInstallationRepository>();
            installations.Setup(repository => repository.GetInstallation(It.IsAny<Guid>())).Returns(new InstallationFacade(new FileSystem()));
            var demuxes = new Mock<IUDPDemuxManager>();
            demuxes.Setup(manager => manager.GetInstance(false)).Returns(new Mock<IUDPDemux>().Object);
            var stream = new UDPMediaStream(installations.Object, demuxes.Object) { OnNewImageStream = viewer };
            stream.Init(EntityType.VideoServer, EntityType.VideoInput, 7, Guid.NewGuid(), 41, "127.0.0.1", 5000, new VsMulticast(), true);
            return stream;
        }

        private static long[] Receive(BlockingCollection<MediaFrame> frames, long last)
        {
            var received = new List<long>();
            while (!received.Contains(last) && frames.TryTake(out var frame, TimeSpan.FromSeconds(10)))
            {
                received.Add(frame.TimeStamp);
            }
            return received.ToArray();
        }

        [Test]
        public void AfterTheSenderNumbersItsFramesAnewTheNewFramesAreShown()
        {
            var frames = new BlockingCollection<MediaFrame>();
            using (var stream = Open(list => list.MediaFrames.ForEach(frames.Add)))
            {
                for (uint number = 100; number <= 102; number++)
                {
                    stream.EnqueueFrame(Segment(number, 1000 + number));
                }
                CollectionAssert.AreEqual(new long[] { 1100, 1101, 1102 }, Receive(frames, 1102));

                // The device manager restarts its numbering: 20 frames count as old, then the
                // stream starts again from the next one.
                for (uint number = 1; number <= 25; number++)
                {
                    stream.EnqueueFrame(Segment(number, 2000 + number));
                }
                CollectionAssert.AreEqual(new long[] { 2021, 2022, 2023, 2024, 2025 }, Receive(frames, 2025));
            }
        }

        [Test]
        public void AFrameWhoseFirstPieceArrivesTwiceIsStillShown()
        {
            var frames = new BlockingCollection<MediaFrame>();
            using (var stream = Open(list => list.MediaFrames.ForEach(frames.Add)))
            {
                // The network repeats the first of frame 1's two pieces.
                var first = Segment(1, 1001);
                stream.EnqueueFrame(Piece(first, 0, 16));
                stream.EnqueueFrame(Piece(first, 0, 16));
                stream.EnqueueFrame(Piece(first, 16, 5));
                stream.EnqueueFrame(Segment(2, 1002));
                CollectionAssert.AreEqual(new long[] { 1001, 1002 }, Receive(frames, 1002));
            }
        }

        [Test]
        public void AfterTheViewerFailedOnAFrameTheLaterFramesStillReachIt()
        {
            var frames = new BlockingCollection<MediaFrame>();
            var first = true;
            using (var stream = Open(list =>
            {
                if (first)
                {
                    first = false;
                    throw new InvalidOperationException("viewer busy");
                }
                list.MediaFrames.ForEach(frames.Add);
            }))
            {
                for (uint number = 1; number <= 5; number++)
                {
                    stream.EnqueueFrame(Segment(number, 1000 + number));
                }
                // The first frame failed in the viewer; the one whose handing on reports that
                // failure is lost with it.
                CollectionAssert.AreEqual(new long[] { 1003, 1004, 1005 }, Receive(frames, 1005));
            }
        }
    }
}
