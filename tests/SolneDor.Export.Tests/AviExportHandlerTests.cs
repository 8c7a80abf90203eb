using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanratra.Export.Avi;
using Lanratra.Export.Contract.Enums;
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Exception;
using Lanratra.Media.Contract.Interfaces;
using Moq;
using NUnit.Framework;
using SolneDor.Base;

namespace Lanratra.Export.Tests
{
    /// <summary>
    /// AVI exports through the handler that the media adapter creates, with the cameras, frame parser, render facade and
    /// event agent it would hand in replaced by doubles: each camera delivers three frames (at the start, the middle and
    /// the stop of its sequence) of the size given for it.
    /// </summary>
    [TestFixture, FixtureLifeCycle(LifeCycle.InstancePerTestCase)]
    public class AviExportHandlerTests
    {
        private class Frame : IExportMediaFrame
        {
            public bool LastFrame { get; set; }
            public long TimeStamp { get; set; }
            public ArraySegment<byte> MediaFrameDataArraySegment => new ArraySegment<byte>(new byte[8]);
            public Codec MediaCodec => Codec.H264;
            public Guid SequenceId { get; set; }
            public ExportFrameType FrameType => ExportFrameType.VideoIFrame;
            public bool IsVideoFrame => true;
            public int Width { get; set; }
            public int Height { get; set; }
            public short AudioBitrate => 0;
            public int AudioSampleRate => 0;
        }

        private readonly ICameraIdentifier _camera = Mock.Of<ICameraIdentifier>(c => c.CameraId == 7 && c.InstallationId == Guid.Empty);
        private readonly Mock<IExportEventAgent> _eventAgent = new Mock<IExportEventAgent>();
        private readonly Mock<IExportRenderFacade> _renderFacade = new Mock<IExportRenderFacade>();
        private readonly List<IExportMediaFrame> _renderedFrames = new List<IExportMediaFrame>();
        private readonly List<IExportSummary> _summaries = new List<IExportSummary>();
        private readonly List<Mock<IExportCameraGridObject>> _cameras = new List<Mock<IExportCameraGridObject>>();
        /// <summary>The sequences' widths and the output scale when the render facade is built.</summary>
        private (int[] Widths, bool ScaleExport, int NewWidth, int NewHeight) _atCreate;
        /// <summary>The number of the camera request (from 1) at which the user cancels instead of frames arriving.</summary>
        private int _cancelAtRequest;
        private AviExportHandler _handler;

        private async Task Export(ExportSettings settings, params (int Width, int Height)[] frameSizes)
        {
            var cameraFactory = new Mock<IExportCameraGridObjectFactory>();
            cameraFactory.Setup(f => f.CreateAsync(settings, It.IsAny<IExportSequence>())).ReturnsAsync((IExportSettings s, IExportSequence sequence) =>
            {
                var size = frameSizes[settings.ExportSequences.IndexOf(sequence)];
                var camera = new Mock<IExportCameraGridObject>();
                camera.Setup(c => c.RequestUndecodedCameraArchiveFrames(It.IsAny<Action<IExportMediaFrame>>(), It.IsAny<int>(), It.IsAny<long>(), It.IsAny<long>(), It.IsAny<bool>(), It.IsAny<bool>()))
                    .Callback((Action<IExportMediaFrame> callback, int track, long start, long stop, bool partialFrames, bool includeAudio) =>
                    {
                        if (_cameras.Count == _cancelAtRequest)
                        {
                            _handler.Cancel();
                            return;
                        }
                        foreach (var time in new[] { start, (start + stop) / 2, stop })
                            callback(new Frame { TimeStamp = time, LastFrame = time == stop, Width = size.Width, Height = size.Height });
                    });
                _cameras.Add(camera);
                return camera.Object;
            });
            var parser = new Mock<IMediaFrameParser>();
            parser.Setup(p => p.ParseMediaFrameHeader(ref It.Ref<IExportMediaFrame>.IsAny)).Returns(true);
            var renderFacadeFactory = new Mock<IExportRenderFacadeFactory>();
            renderFacadeFactory.Setup(f => f.Create(settings)).Returns(_renderFacade.Object)
                .Callback(() => _atCreate = (settings.ExportSequences.Select(s => s.VideoDefinition.SampleWidth).ToArray(), settings.ScaleExport, settings.NewWidth, settings.NewHeight));

            _handler = new AviExportHandler(renderFacadeFactory.Object, cameraFactory.Object, parser.Object, settings, _eventAgent.Object)
            {
                StatusChanged = _summaries.Add
            };
            await _handler.StartAsync();
        }

        private ExportSettings TwoSequences()
        {
            return new ExportSettings("export.avi", ExportFormat.AVI, new List<IExportSequence>
            {
                new ExportSequence(_camera, new ExportRange(1000, 2000)),
                new ExportSequence(_camera, new ExportRange(5000, 8000))
            });
        }

        [Test]
        public async Task SequencesOfDifferentSizesAreExportedIntoOneFileAtTheWidestSize()
        {
            var settings = TwoSequences();
            _renderFacade.Setup(r => r.OnNewMediaFrame(It.IsAny<IExportMediaFrame>())).Callback((IExportMediaFrame frame) => _renderedFrames.Add(frame));

            await Export(settings, (640, 480), (1280, 720));

            // The render facade is built from what the analyzer pass found in each sequence.
            Assert.That(_atCreate.Widths, Is.EqualTo(new[] { 640, 1280 }));
            Assert.That((_atCreate.ScaleExport, _atCreate.NewWidth, _atCreate.NewHeight), Is.EqualTo((true, 1280, 720)));
            Assert.That(_renderedFrames.Select(f => f.SequenceId), Is.EqualTo(Enumerable.Repeat(settings.ExportSequences[0].SequenceId, 3).Concat(Enumerable.Repeat(settings.ExportSequences[1].SequenceId, 3))));
            var last = _summaries.Last();
            Assert.That((last.Status, last.ExportedFrames, last.GetPercent()), Is.EqualTo((ExportStatus.FINISHED, 6L, 100.0)));
            // One camera, so one start and one completion spanning both sequences.
            _eventAgent.Verify(a => a.AnnounceExportStart(It.Is<IExportEvent>(e => e.Start == TimeConversion.LongToDateTime(1000) && e.Stop == TimeConversion.LongToDateTime(8000))), Times.Once);
            _eventAgent.Verify(a => a.AnnounceExportComplete(It.IsAny<IExportEvent>()), Times.Once);
            _renderFacade.Verify(r => r.SoftStop());
        }

        [Test]
        public async Task ARenderErrorFailsTheExportAndIsAnnouncedAsAFailure()
        {
            var settings = TwoSequences();
            _renderFacade.Setup(r => r.OnNewMediaFrame(It.IsAny<IExportMediaFrame>())).Throws(new ExportException("Rendering frame failed"));

            await Export(settings, (640, 480), (640, 480));

            var last = _summaries.Last();
            Assert.That((last.Status, last.Exception?.Message), Is.EqualTo((ExportStatus.ERROR, "Rendering frame failed")));
            _eventAgent.Verify(a => a.AnnounceExportFailure(It.IsAny<IExportEvent>(), ErrorCode.MediaExportErrorAviFileWrite), Times.Once);
            _eventAgent.Verify(a => a.AnnounceExportComplete(It.IsAny<IExportEvent>()), Times.Never);
            // The second camera is never opened for encoding, and every opened one is closed.
            Assert.That(_cameras.Count, Is.EqualTo(3));
            _cameras.ForEach(c => c.Verify(o => o.Dispose()));
        }

        [Test]
        public async Task AnExportCancelledWhileEncodingEndsAsCancelledAndIsAnnouncedAsAbortedByTheUser()
        {
            // Two analyzer requests, then the encoding request of the first sequence.
            _cancelAtRequest = 3;

            await Export(TwoSequences(), (640, 480), (640, 480));

            Assert.That((_summaries.Last().Status, _handler.IsCanceled()), Is.EqualTo((ExportStatus.CANCELLED, true)));
            _eventAgent.Verify(a => a.AnnounceExportFailure(It.IsAny<IExportEvent>(), ErrorCode.UserInputDataAbortedByUser), Times.Once);
            Assert.That(_cameras.Count, Is.EqualTo(3));
            _renderFacade.Verify(r => r.Dispose());
        }
    }
}
