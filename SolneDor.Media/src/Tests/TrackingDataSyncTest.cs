/*
 * Unit tests for when the image handler must hold a video frame back until tracking data catches
 * up. SetUp builds a fresh handler before each test. Each test then pushes video and tracking
 * frames whose timestamps are offsets from one base time, asks TestIsWaitingForTrackingDataNeeded,
 * and asserts the answer. Tests call ConsumeVideoFrame before pushing the next video frame, so
 * each check looks at the newest video timestamp against the tracking timestamps queued so far.
 */
using System;
using SolneDor.Media;
using SolneDor.Base;
using NUnit.Framework;

namespace SolneDor.Media.Tests
{
    [TestFixture]
    public class TrackingDataSyncTest
    {
        /// <summary>
        /// Recreated in SetUp before every test, so frames pushed in one test never reach another.
        /// </summary>
        TestableImagehandler ImageHandlerUnderTest;

        [SetUp]
        public void SetUp() 
        {
            ImageHandlerUnderTest = new TestableImagehandler();
            // All three flags are set before any frame is pushed; every test assumes a handler
            // that is initialized, ready and showing tracking data.
            ImageHandlerUnderTest.Initialized = true;
            ImageHandlerUnderTest.Ready = true;
            ImageHandlerUnderTest.ShowTrackingData = true;
        }

        [Test]
        public void NoTrackingDataAvailable()
        {
            // One video frame at offset 0 and no tracking frame at all; the test expects no
            // waiting.
            PushNextVideoFrame(0);

            bool waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(!waiting, "With no Tracking Data, there should be no waiting needed");
        }

  
        [Test]
        public void OldTrackingDataAvailable()
        {
            // The only tracking frame (0) is 100 older than the video frame (100), so the test
            // expects waiting.
            PushNextVideoFrame(100);
            PushNextTrackingDataFrame(0);

            bool waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(waiting, "With only one old Tracking Data, there should be waiting needed");
        }

        [Test]
        public void TestTrackingDataWaiting()
        {
            // Tracking frames 100 apart, from 1 to 401, set up a steady spacing before any video
            // arrives.
            PushNextTrackingDataFrame(1);
            PushNextTrackingDataFrame(101);
            PushNextTrackingDataFrame(201);
            PushNextTrackingDataFrame(301);
            PushNextTrackingDataFrame(401);
            // Video at 500 falls between tracking 401 and 501, and 501 is pushed right after it.
            PushNextVideoFrame(500);
            PushNextTrackingDataFrame(501);

            bool waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(!waiting, "With Trackingdata and Video matching, there should be no waiting needed");

            ImageHandlerUnderTest.ConsumeVideoFrame();

            waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(!waiting, "No Video Data, there should be no waiting needed");


            // 599 is 98 after the newest tracking frame at 501 and is expected not to wait. 600,
            // 99 after it, is expected to wait, so the test pins the boundary between those two
            // gaps.
            PushNextVideoFrame(599); 

             waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(!waiting, "With Trackingdata and Video matching, there should be no waiting needed");

            ImageHandlerUnderTest.ConsumeVideoFrame();

            PushNextVideoFrame(600);

            waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(waiting, "With Trackingdata beeing older than meanTrackingDataTime from Video , there should be waiting needed");

            // A tracking frame newer than the video frame at 600 clears the wait.
            PushNextTrackingDataFrame(601);

            waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(!waiting, "With Trackingdata and Video matching, there should be no waiting needed");
        }

        [Test]
        public void TestQueueTrimingAndMeanCalculation()
        {
            // Twenty tracking frames 1 apart come first, then five 100 apart. Here video 519 (18
            // after 501) is expected not to wait, while 520 (19 after) is expected to wait.
            PushNextTrackingDataFrame(1);
            PushNextTrackingDataFrame(2);
            PushNextTrackingDataFrame(3);
            PushNextTrackingDataFrame(4);
            PushNextTrackingDataFrame(5);
            PushNextTrackingDataFrame(6);
            PushNextTrackingDataFrame(7);
            PushNextTrackingDataFrame(8);
            PushNextTrackingDataFrame(9);
            PushNextTrackingDataFrame(10);
            PushNextTrackingDataFrame(11);
            PushNextTrackingDataFrame(12);
            PushNextTrackingDataFrame(13);
            PushNextTrackingDataFrame(14);
            PushNextTrackingDataFrame(15);
            PushNextTrackingDataFrame(16);
            PushNextTrackingDataFrame(17);
            PushNextTrackingDataFrame(18);
            PushNextTrackingDataFrame(19);
            PushNextTrackingDataFrame(20);
            PushNextTrackingDataFrame(101);
            PushNextTrackingDataFrame(201);
            PushNextTrackingDataFrame(301);
            PushNextTrackingDataFrame(401);
            PushNextTrackingDataFrame(501);
            PushNextVideoFrame(519);


            bool waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(!waiting, "With Trackingdata and Video matching, there should be no waiting needed");

            ImageHandlerUnderTest.ConsumeVideoFrame();

            PushNextVideoFrame(520);

            waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(waiting, "With Trackingdata beeing older than meanTrackingDataTime from Video , there should be waiting needed");

            // Twenty-one tracking frames 100 apart, up to 2601, run far ahead of video 520.
            PushNextTrackingDataFrame(601);
            PushNextTrackingDataFrame(701);
            PushNextTrackingDataFrame(801);
            PushNextTrackingDataFrame(901);
            PushNextTrackingDataFrame(1001);
            PushNextTrackingDataFrame(1101);
            PushNextTrackingDataFrame(1201);
            PushNextTrackingDataFrame(1301);
            PushNextTrackingDataFrame(1401);
            PushNextTrackingDataFrame(1501);
            PushNextTrackingDataFrame(1601);
            PushNextTrackingDataFrame(1701);
            PushNextTrackingDataFrame(1801);
            PushNextTrackingDataFrame(1901);
            PushNextTrackingDataFrame(2001);
            PushNextTrackingDataFrame(2101);
            PushNextTrackingDataFrame(2201);
            PushNextTrackingDataFrame(2301);
            PushNextTrackingDataFrame(2401);
            PushNextTrackingDataFrame(2501);
            PushNextTrackingDataFrame(2601);

            waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(!waiting, "With Trackingdata beeing way ahead of Video, there should be no waiting needed");

            ImageHandlerUnderTest.ConsumeVideoFrame();

            // 2699 is 98 after tracking 2601 and 2700 is 99 after it. This is the same
            // not-wait/wait split as in TestTrackingDataWaiting, now after the long run of
            // 100-unit steps.
            PushNextVideoFrame(2699);

            waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(!waiting, "With Trackingdata and Video matching, there should be no waiting needed");

            ImageHandlerUnderTest.ConsumeVideoFrame();

            PushNextVideoFrame(2700);

            waiting = ImageHandlerUnderTest.TestIsWaitingForTrackingDataNeeded();

            Assert.True(waiting, "With Trackingdata beeing older than meanTrackingDataTime from Video , there should be waiting needed");
        }

        /// <summary>
        /// Base timestamp taken once when the fixture object is built; every offset pushed in a
        /// test is added to it.
        /// </summary>
        private long CurrentTime = TimeConversion.DateTimeToLong (DateTime.Now);


        private void PushNextVideoFrame(long timeoffset)
        {
            ImageHandlerUnderTest.PushNewSample(GenerateNewVideoFrame(CurrentTime + timeoffset), 0, 0, false);
        }

        /// <summary>
        /// Wraps the offset timestamp in a frame and hands it to the handler's tracking-data input
        /// instead of its video input.
        /// </summary>
        private void PushNextTrackingDataFrame(long timeoffset)
        {
            ImageHandlerUnderTest.PushNewTrackingDataSample(GenerateNewVideoFrame(CurrentTime + timeoffset));
        }

        private MediaFrame GenerateNewVideoFrame(long timestamp)
        {
            // The frame carries no pixel data; these tests only set its timestamp, RGB24 type and
            // OK status.
            MediaFrame newframe = new MediaFrame(null, timestamp, SolneDor.Base.FrameType.RGB24, SolneDor.Base.Error.OK);

            return newframe;
        }

        private MediaFrame GenerateNewTrackingDataFrame(long timestamp)
        {
            // Same as GenerateNewVideoFrame but typed TrackedObjectsV0.
            MediaFrame newframe = new MediaFrame(null, timestamp, SolneDor.Base.FrameType.TrackedObjectsV0, SolneDor.Base.Error.OK);

            return newframe;
        }
    }
}
