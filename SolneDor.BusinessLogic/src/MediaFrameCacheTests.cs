/*
 * Tests the media frame cache by filling it with 50 frames built from 25 H.264 sample files, then
 * checking its count, the last-frame flag and timestamp lookups. GetTranscodingFrames builds the
 * frames, and Init hands the whole list to the cache before the test runs. The cache field is
 * created once per fixture instance, while Init adds frames before every test. Test methods that
 * share this fixture therefore depend on how Add treats frames that were added earlier.
 */
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using System;
using System.Collections.Generic;
using System.IO;

namespace SolneDor.BusinessLogic
{
    [TestFixture]
    public class MediaFrameCacheTests
    {
        private MediaFrameCache CacheForTest = new MediaFrameCache();
        private static int NumberOfH264TestFrames = 25;

        private static ILogger Log = LoggerFactory.GetLogger(typeof(MediaFrameCacheTests));

        [SetUp]
        public void Init()
        {
            // Start 0, step 100 and 50 frames give timestamps 100, 200, … 5000, because each
            // frame's timestamp is set only after the counter has been advanced.
            List<MediaFrame> testfiles = GetTranscodingFrames(0, 100, 50);
            CacheForTest.Add(testfiles);
        }

        [Test]
        public void GetNextFramesTests()
        {
            Assert.False(CacheForTest.ContainsLastframe, "MediaFrameCache contains unexpected Last Frame");
            Assert.True(CacheForTest.Count == 50, "MediaFrame Cache does not contains expected number of frames");
            // The smallest timestamp above 101 is 200, and the read is expected to remove that
            // frame, so the count drops from 50 to 49.
            Assert.True(CacheForTest.GetNextFrame(101, true).TimeStamp == 200, "Retrieved Frame does not have expected timestamp");
            Assert.True(CacheForTest.Count == 49, "MediaFrame Cache should still count 49 frame after the previous read operation");
            // 10001 lies beyond the last timestamp (5000), so the cache has to answer with its
            // miss result code.
            Assert.True((int)CacheForTest.GetNextFrame(10001, true).Result.Code == -33513, "Retrieved Frame is not the expected Cache Miss Frame");
        }

        private List<MediaFrame> GetTranscodingFrames(long starttimestamp, long timedifference, long numberOfFrames)
        {
            List<MediaFrame> frameList = new List<MediaFrame>();
            try
            {
                long timestampCounter = starttimestamp;
                // The inner loop runs once over the 25 sample files, and this outer loop repeats
                // it until enough frames exist, so 50 frames take exactly two passes.
                while (frameList.Count < numberOfFrames)
                {
                    byte[] fileBytes;
                    for (int i = 0; i < NumberOfH264TestFrames; i++)
                    {
                        fileBytes = File.ReadAllBytes("Tests\\FrameDataH264" + i.ToString() + "bin");
                        // Each sample file starts with a 20-byte prefix; the frame type is the
                        // 4-byte integer at offset 12, and the payload is everything after the
                        // prefix.
                        var frametype = (FrameType)ByteArraySerializer.ReadInt4(fileBytes, 12);
                        var frameData = new byte[(fileBytes.Length - 20)];
                        Array.Copy(fileBytes, 20, frameData, 0, (fileBytes.Length - 20));

                        MediaFrame mf = new MediaFrame(frameData,
                                                     timestampCounter,
                                                     frametype,
                                                     Error.OK);
                        // The constructor has already received the old counter value, so the
                        // TimeStamp set here overrides it with the advanced value.
                        mf.Continue = true;
                        timestampCounter += timedifference;
                        mf.TimeStamp = timestampCounter;
                        frameList.Add(mf);

                        if (frameList.Count >= numberOfFrames)
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures such as a missing sample file are logged and then rethrown, so setup
                // fails instead of leaving a partial list.
                Log.Info("GetTranscodingFrames", "Exception: " + e);
                throw;
            }

            return frameList;
        }
    }
}
