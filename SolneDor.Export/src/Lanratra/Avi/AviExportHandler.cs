using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Lanratra.Export.Contract.Enums;
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Exception;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.Export.Extensions;
using SolneDor.Media;
using Timer = System.Timers.Timer;

namespace Lanratra.Export.Avi
{
    /// <summary>
    /// Exports the sequences of the settings, in list order, into one file. An analyzer pass reads each
    /// sequence's frames for its video and audio definition, which the render facade is built from; the
    /// encoding pass then hands every frame to that facade. (SolneDor.Export.Avi.AviExportHandler is the older
    /// form of this class, working on the media classes directly.)
    /// </summary>
    public class AviExportHandler : IExportHandler
    {
        private readonly IExportRenderFacadeFactory _renderFacadeFactory;
        private readonly IExportCameraGridObjectFactory _cameraGridObjectFactory;
        private readonly IMediaFrameParser _mediaFrameParser;
        private readonly IExportSettings _settings;
        private readonly ManualExportEventGenerator _eventGenerator;
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Set when the last frame of a request arrives, which releases the awaiting RequestFrames.
        /// </summary>
        private readonly AutoResetEvent _requestWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Watchdog for stalled requests: every frame restarts it, and an elapse fails the export.
        /// </summary>
        private Timer _timer = new Timer { AutoReset = false };
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private IExportRenderFacade _renderFacade;
        private IExportSequence _currentSequence;
        private IExportSequence _announcedSequence;
        private long _currentPosition;
        private long _totalExportedDuration;
        private long _framesForEncodingReceived;
        private bool _isCanceled;

        public AviExportHandler(IExportRenderFacadeFactory renderFacadeFactory, IExportCameraGridObjectFactory cameraGridObjectFactory,
            IMediaFrameParser mediaFrameParser, IExportSettings settings, IExportEventAgent eventAgent)
        {
            _renderFacadeFactory = renderFacadeFactory;
            _cameraGridObjectFactory = cameraGridObjectFactory;
            _mediaFrameParser = mediaFrameParser;
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _eventGenerator = new ManualExportEventGenerator(eventAgent);
        }

        /// <summary>
        /// True once the export has been cancelled, has failed or has been cleaned up.
        /// </summary>
        private bool IsStopped => _cancellationTokenSource?.IsCancellationRequested != false;

        public TimeSpan RequestTimeout { get; set; } = new TimeSpan(0, 0, 0, 10);

        public Action<IExportSummary> StatusChanged { private get; set; }

        /// <summary>
        /// Runs the whole export and reports every outcome through StatusChanged instead of throwing.
        /// </summary>
        public async Task StartAsync()
        {
            try
            {
                SetExportStatus(new ExportSummary(ExportStatus.RUNNING));
                _stopwatch.Start();
                _timer.Elapsed += OnTimerElapsed;
                _timer.Interval = RequestTimeout.TotalMilliseconds;
                _renderFacadeFactory.StatusChanged += OnRenderFacadeStatusChanged;

                foreach (var sequence in _settings.ExportSequences)
                {
                    await RequestFrames(sequence, frame => ReceiveFrameForAnalyzer(sequence, frame), false).ConfigureAwait(false);
                }

                if (_settings.ExportSequences.All(sequence => sequence.VideoDefinition.SampleWidth == 0))
                {
                    throw new ExportException("No video data available for given time range");
                }

                SetHighestResolution();
                _renderFacade = _renderFacadeFactory.Create(_settings);

                foreach (var sequence in _settings.ExportSequences)
                {
                    if (_currentSequence != null)
                        _totalExportedDuration += _currentSequence.Duration;
                    _currentSequence = _announcedSequence = sequence;
                    _currentPosition = sequence.StartTime;
                    _eventGenerator.SequenceExportStarted(sequence, _settings);
                    await RequestFrames(sequence, frame => ReceiveFrameForEncoding(sequence, frame), !_settings.OnlyIFrames).ConfigureAwait(false);
                    _eventGenerator.SequenceExportCompleted(sequence, _settings);
                    _announcedSequence = null;
                }

                _renderFacade.SoftStop();
                _stopwatch.Stop();
                SetExportStatus(new ExportSummary(ExportStatus.FINISHED) { ExportedFrames = _framesForEncodingReceived });
            }
            catch (OperationCanceledException)
            {
                // Cancel or the failure status has already reported the end.
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
            finally
            {
                Cleanup();
            }
        }

        public void Cancel()
        {
            _isCanceled = true;
            SetExportStatus(new ExportSummary(ExportStatus.CANCELLED));
        }

        public bool IsCanceled()
        {
            return _isCanceled;
        }

        public void Dispose()
        {
            Cleanup();
        }

        /// <summary>
        /// Opens the sequence's camera, requests its frames and waits until the last one has arrived;
        /// throws OperationCanceledException once the export is cancelled or has failed.
        /// </summary>
        private async Task RequestFrames(IExportSequence sequence, Action<IExportMediaFrame> callback, bool partialFrames)
        {
            var cameraGridObject = await _cameraGridObjectFactory.CreateAsync(_settings, sequence).ConfigureAwait(false);
            try
            {
                cameraGridObject.StatusChanged += OnCameraStatusChanged;
                RestartTimer();
                cameraGridObject.RequestUndecodedCameraArchiveFrames(callback, -1, sequence.StartTime, sequence.StopTime, partialFrames, _settings.IncludeAudio);
                await _requestWaitHandle.WaitOneAsync(_cancellationTokenSource.Token).ConfigureAwait(false);
                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
            }
            finally
            {
                cameraGridObject.StatusChanged -= OnCameraStatusChanged;
                cameraGridObject.Stop();
                cameraGridObject.Dispose();
            }
        }

        /// <summary>
        /// The first video frame of a sequence gives its video definition (with the padding its processors ask
        /// for), the first audio frame its audio definition.
        /// </summary>
        private void ReceiveFrameForAnalyzer(IExportSequence sequence, IExportMediaFrame frame)
        {
            try
            {
                RestartTimer();
                if (!IsStopped && _mediaFrameParser.ParseMediaFrameHeader(ref frame))
                {
                    if (frame.IsVideoFrame && sequence.VideoDefinition.SampleWidth == 0)
                    {
                        sequence.VideoDefinition = new VideoDefinition
                        {
                            SampleWidth = frame.Width,
                            SampleHeight = frame.Height,
                            VideoCodec = frame.MediaCodec,
                            Padding = GetPadding(sequence, frame)
                        };
                    }

                    if (frame.FrameType == ExportFrameType.Audio && sequence.AudioDefinition.AudioCodec == Codec.Unknown)
                    {
                        sequence.AudioDefinition = new AudioDefinition
                        {
                            AudioCodec = frame.MediaCodec,
                            Bitrate = frame.AudioBitrate,
                            SampleRate = frame.AudioSampleRate,
                            IsArchiveAudio = true,
                            AudioSourceFilterBufferSize = (short)frame.MediaFrameDataArraySegment.Count
                        };
                    }
                }

                if (frame.LastFrame)
                {
                    StopTimer();
                    _requestWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        private void ReceiveFrameForEncoding(IExportSequence sequence, IExportMediaFrame frame)
        {
            try
            {
                RestartTimer();
                if (!IsStopped && _mediaFrameParser.ParseMediaFrameHeader(ref frame))
                {
                    _framesForEncodingReceived++;
                    _currentPosition = frame.TimeStamp;
                    frame.SequenceId = sequence.SequenceId;
                    SetExportStatus(new ExportSummary(ExportStatus.RUNNING));
                    _renderFacade.OnNewMediaFrame(frame);
                }

                if (frame.LastFrame)
                {
                    StopTimer();
                    _requestWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        private Padding GetPadding(IExportSequence sequence, IExportMediaFrame frame)
        {
            var padding = new Padding();
            foreach (var imageProcessor in _settings.ImageProcessors.Concat(sequence.ImageProcessors))
            {
                var processorPadding = imageProcessor.GetPaddingForFrame(sequence, frame.Width, frame.Height, TimeConversion.LongToDateTime(frame.TimeStamp));
                padding.Left = Math.Max(padding.Left, processorPadding.Left);
                padding.Top = Math.Max(padding.Top, processorPadding.Top);
                padding.Right = Math.Max(padding.Right, processorPadding.Right);
                padding.Bottom = Math.Max(padding.Bottom, processorPadding.Bottom);
            }
            return padding;
        }

        /// <summary>
        /// DV always scales to width 720, keeping the aspect of the first sequence: 1280x720 gives 720x405.
        /// Otherwise, when the sequences differ in format and no scale was requested, the output takes the size
        /// of the widest one (the first of equally wide ones).
        /// </summary>
        private void SetHighestResolution()
        {
            var videoDefinitions = _settings.ExportSequences.Select(sequence => sequence.VideoDefinition).Where(definition => definition.SampleWidth > 0).ToList();
            if (_settings.Encoder == AviEncoder.DV_ENCODER)
            {
                _settings.ScaleExport = true;
                _settings.NewWidth = 720;
                _settings.NewHeight = (int)(720 * ((double)videoDefinitions[0].SampleHeight / videoDefinitions[0].SampleWidth));
            }
            else if (!_settings.ScaleExport && videoDefinitions.Select(definition => new { definition.VideoCodec, definition.SampleWidth, definition.SampleHeight }).Distinct().Count() > 1)
            {
                var widest = videoDefinitions.OrderByDescending(definition => definition.SampleWidth).First();
                _settings.ScaleExport = true;
                _settings.NewWidth = widest.SampleWidth;
                _settings.NewHeight = widest.SampleHeight;
            }
        }

        private void OnCameraStatusChanged(object sender, ExportCameraStatus status)
        {
            if (status == ExportCameraStatus.Error)
            {
                Fail(new ExportException("The camera of an export sequence failed."));
            }
        }

        private void OnRenderFacadeStatusChanged(object sender, RenderFacadeStatus status)
        {
            if (status == RenderFacadeStatus.Error)
            {
                Fail(new ExportException("Error coding video."));
            }
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs args)
        {
            Fail(new ExportException("Timeout while processing frames -> Cancel export"));
        }

        private void Fail(Exception exception)
        {
            SetExportStatus(new ExportSummary(exception as ExportException ?? new ExportException(exception.Message)));
        }

        /// <summary>
        /// Fills the progress fields and notifies the caller. ERROR and CANCELLED announce the failure of the
        /// sequence being exported and cancel the token, which ends the waiting request.
        /// </summary>
        private void SetExportStatus(ExportSummary summary)
        {
            summary.TotalDuration = _settings.ExportSequences.Sum(sequence => sequence.Duration);
            summary.Position = _currentSequence == null ? 0 : _currentPosition - _currentSequence.StartTime;
            summary.TotalPosition = _totalExportedDuration + summary.Position;
            summary.Runtime = _stopwatch.Elapsed;
            summary.ExportSequence = _currentSequence;

            StatusChanged?.Invoke(summary);

            if (summary.Status == ExportStatus.ERROR || summary.Status == ExportStatus.CANCELLED)
            {
                var announcedSequence = _announcedSequence;
                _announcedSequence = null;
                if (announcedSequence != null)
                {
                    _eventGenerator.SequenceExportFailed(announcedSequence, _settings,
                        summary.Status == ExportStatus.CANCELLED ? ErrorCode.UserInputDataAbortedByUser : ErrorCode.MediaExportErrorAviFileWrite);
                }
                _cancellationTokenSource?.Cancel();
            }
        }

        private void RestartTimer()
        {
            _timer?.Stop();
            _timer?.Start();
        }

        private void StopTimer()
        {
            _timer?.Stop();
        }

        /// <summary>
        /// Each resource is released and set to null, so a repeated call does nothing more.
        /// </summary>
        private void Cleanup()
        {
            _renderFacadeFactory.StatusChanged -= OnRenderFacadeStatusChanged;

            if (_renderFacade != null)
            {
                _renderFacade.Stop();
                _renderFacade.Dispose();
                _renderFacade = null;
            }

            if (_timer != null)
            {
                _timer.Elapsed -= OnTimerElapsed;
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }
    }
}
