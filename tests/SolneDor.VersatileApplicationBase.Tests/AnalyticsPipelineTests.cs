using System.Collections.Generic;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.Media.ServerBasedMotionDetection;
using SolneDor.VersatileApplicationBase.AnalyticsPipeline;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The analytics pipeline: a device reads its motion detection channel and signals the channel's trigger when
    /// its camera's frames show motion.
    /// </summary>
    [TestFixture]
    public class AnalyticsPipelineTests
    {
        private const int Width = 320;
        private const int Height = 240;

        /// <summary>The pipeline device with the trigger it sends to the core recorded instead.</summary>
        private class PipelineDevice : ExtensionDeviceAnalyticsPipeline
        {
            public readonly List<long> Triggers = new List<long>();

            public PipelineDevice(IEntityAgent entityAgent, long id) : base(entityAgent, id, false)
            {
            }

            protected override void SignalEventMethod(long triggerId) => Triggers.Add(triggerId);

            protected override VideoSourceEntity GetVideoSourceEntity() => null;

            /// <summary>The comparison for a camera with no stored reference image, against which every frame differs.</summary>
            protected override void InitRefImageComparison() => RefImageComparison = RefImageComparison ?? new ReferenceImageComparison();

            public void Frame(byte brightness, bool withObject, long timeStamp)
            {
                var image = new byte[Width * Height * 3];
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width * 3; x++)
                    {
                        bool inObject = withObject && y >= 60 && y < 180 && x >= 240 && x < 720;
                        image[y * Width * 3 + x] = inObject ? (byte)230 : brightness;
                    }
                }
                WorkWithImage(new MediaFrame(image, timeStamp, FrameType.ByteArray, Width, Height) { DataArray = image });
            }
        }

        private static PipelineDevice StartDevice(VideoAnalysisMotionDetectionChannel channel)
        {
            var entityAgent = new Mock<IEntityAgent>();
            entityAgent.Setup(a => a.GetHeavyweightEntityByID<HeavyweightEntity>(channel.ID, It.IsAny<VmsTimeout>()))
                .Returns(new MethodResult<HeavyweightEntity>(channel));
            entityAgent.Setup(a => a.LocateService(It.IsAny<long>(), It.IsAny<VmsTimeout>()))
                .Returns(new MethodResult<LocateServiceResult>(new Error(ErrorCode.OBJECTNOTINSERVICE)));
            var device = new PipelineDevice(entityAgent.Object, channel.ID);
            Assert.AreEqual(Error.OK, device.Init());
            return device;
        }

        [Test]
        public void MotionInTheFullFrameSignalsItsTriggerOnceWithinTheDeadTime()
        {
            var channel = new VideoAnalysisMotionDetectionChannel { ID = 7, Name = "Entrance", Enabled = true, PerformMotiondetection = true };
            channel.FullFrame.TriggerId = 42;
            channel.FullFrame.DeadTimeSeconds = 60;
            var device = StartDevice(channel);

            for (int i = 0; i < 10; i++)
            {
                device.Frame(40, false, 1000 + i * 200);
            }
            Assert.IsEmpty(device.Triggers, "a still picture is no motion");

            device.Frame(40, true, 3200);
            device.Frame(40, true, 3400);
            CollectionAssert.AreEqual(new[] { 42L }, device.Triggers);
        }

        [Test]
        public void TheReferenceImageCheckOnATimeIntervalComparesTheFirstFrame()
        {
            var channel = new VideoAnalysisMotionDetectionChannel { ID = 8, Name = "Gate", Enabled = true, PerformAutomaticReferenceImageCheck = true };
            // The configuration page's "time interval" choice.
            channel.VARefImageCompareProperties.ExecutionMode = ExecuteModeEnum.MODE_ALL_MINUTE;
            channel.VARefImageCompareProperties.TriggerID = 43;
            var device = StartDevice(channel);

            device.Frame(40, false, 1000);
            CollectionAssert.AreEqual(new[] { 43L }, device.Triggers);
        }
    }
}
