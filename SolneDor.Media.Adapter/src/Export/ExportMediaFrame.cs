/*
 * Wraps a MediaFrame so it can cross the export contract, passing most properties straight through
 * and mapping the codec and frame type onto the contract's enums.
 */
using System;
using System.Linq;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Base;

namespace SolneDor.Media.Adapter.Export
{
    public class ExportMediaFrame : IExportMediaFrame
    {
        private MediaFrame _mediaFrame;

        public ExportMediaFrame(MediaFrame frame)
        {
            _mediaFrame = frame;
        }

        public bool LastFrame
        {
            get => _mediaFrame.LastFrame;
            set => _mediaFrame.LastFrame = value;
        }

        public long TimeStamp
        {
            get => _mediaFrame.TimeStamp;
            set
            {
                _mediaFrame.TimeStamp = value;
                // Keeps the newest preroll entry in step with the frame: the last entry is taken
                // out, given the new timestamp and added back at the end, so it stays last.
                if (_mediaFrame.Preroll.Any())
                {
                    var resolution = _mediaFrame.Preroll.Last();
                    _mediaFrame.Preroll.Remove(resolution);
                    resolution.TimeStamp = value;
                    _mediaFrame.Preroll.Add(resolution);
                }
            }
        }

        public ArraySegment<byte> MediaFrameDataArraySegment => _mediaFrame.MediaFrameDataArraySegment;

        /// <summary>
        /// Cast by numeric value, so the contract's Codec values must line up with the wrapped
        /// codec values.
        /// </summary>
        public Codec MediaCodec => (Codec)_mediaFrame.MediaCodec.Value;

        public Guid SequenceId
        {
            get => _mediaFrame.SequenceId;
            set => _mediaFrame.SequenceId = value;
        }

        /// <summary>
        /// Only audio, I-frames and GOP I-frames get their own kinds, and every other type,
        /// including partial frames, I-frame ends, MJPEG, MXPEG and stream info, is reported as
        /// VideoPFrame.
        /// </summary>
        public ExportFrameType FrameType =>
            MediaFrame.FrameType == global::SolneDor.Base.FrameType.AudioFrame
                ? ExportFrameType.Audio
                : MediaFrame.FrameType == global::SolneDor.Base.FrameType.VideoIFrame
                  || MediaFrame.FrameType == global::SolneDor.Base.FrameType.VideoGopIFrame
                    ? ExportFrameType.VideoIFrame
                    : ExportFrameType.VideoPFrame;

        public bool IsVideoFrame => _mediaFrame.IsVideoFrame;

        public int Width => _mediaFrame.Width;

        public int Height => _mediaFrame.Height;

        public short AudioBitrate => _mediaFrame.AudioBitrate;

        public int AudioSampleRate => _mediaFrame.AudioSampleRate;

        public MediaFrame MediaFrame => _mediaFrame;
    }
}
