/*
 * Adapts a camera grid object to the export contract: archive frame requests, undecoded frame
 * streaming, stop and dispose are passed to the wrapped object, and each MediaFrame it returns is
 * wrapped in an ExportMediaFrame. The constructor hooks ShowOverlay into the wrapped object so
 * that overlay errors surface as a StatusChanged event, and Dispose removes that hook before
 * disposing the wrapped object. Failed results from the wrapped calls, and unsupported goto modes,
 * become ExportException.
 */
using System;
using System.Collections.Generic;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Exception;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.Media.GridObjects;

namespace SolneDor.Media.Adapter.Export
{
    public class ExportCameraGridObject : IExportCameraGridObject, IDisposable
    {
        private readonly ICameraGridObject _cameraGridObject;
        /// <summary>
        /// Starts with an empty handler so ShowOverlay can raise it without a null check.
        /// </summary>
        public event EventHandler<ExportCameraStatus> StatusChanged = (i, x) => { };

        public ExportCameraGridObject(ICameraGridObject cameraGridObject)
        {
            _cameraGridObject = cameraGridObject ?? throw new ArgumentNullException(nameof(cameraGridObject));
            _cameraGridObject.ShowOverlay = ShowOverlay;
        }

        /// <summary>
        /// Maps the contract goto mode onto the wrapped object's own mode, and any value other than
        /// Nearest or ExactMatch throws before a request is made. The frame is requested in its
        /// original format.
        /// </summary>
        public IExportMediaFrame RequestArchiveFrame(ExportGotoMode gotoMode, long timestamp)
        {
            GotoMode exportGotoMode;
            switch (gotoMode)
            {
                case ExportGotoMode.Nearest:
                    exportGotoMode = GotoMode.Nearest;
                    break;
                case ExportGotoMode.ExactMatch:
                    exportGotoMode = GotoMode.ExactMatch;
                    break;
                default:
                    throw new ExportException($"{gotoMode} is not supported!");
            }
            var mediaFrame = _cameraGridObject.RequestArchiveFrame(exportGotoMode, timestamp, MediaFrameTargetFormat.OriginalFrameTargetFormat);
            return new ExportMediaFrame(mediaFrame);
        }

        public IExportMediaFrame CreatePseudoFrame(long timestamp)
        {
            var frame = new MediaFrame(true) { TimeStamp = timestamp };
            return new ExportMediaFrame(frame);
        }

        /// <summary>
        /// Each frame the wrapped object delivers is wrapped before it reaches callback, and a
        /// result other than Error.OK from the request throws.
        /// </summary>
        public void RequestUndecodedCameraArchiveFrames(Action<IExportMediaFrame> callback, int i, long startTime,
            long stopTime,
            bool includePartialFrames, bool includeAudio)
        {
            var frameTypes = GetMediaTypes(includePartialFrames, includeAudio);
            var errorCode = _cameraGridObject.RequestUndecodedCameraArchiveFrames(
                new Action<MediaFrame>(frame => callback.Invoke(new ExportMediaFrame(frame))), frameTypes, i,
                startTime,
                stopTime,
                8192L);
            if (errorCode != Error.OK)
            {
                throw new ExportException("Requesting archive frames failed!");
            }
        }

        public void Stop()
        {
            _cameraGridObject.Stop();
        }

        public void Dispose()
        {
            // Unhooked first so that the disposed object keeps no link back to this adapter
            // through the overlay callback.
            _cameraGridObject.ShowOverlay = null;
            _cameraGridObject.Dispose();
        }

        /// <summary>
        /// Builds the list in a fixed order: the five video types always come first, then the two
        /// partial video types and audio when asked for, then MJPEG, MXPEG and stream info always.
        /// With both flags false the list has 8 entries, and with both true it has 11.
        /// </summary>
        private List<FrameType> GetMediaTypes(bool includePartialFrames, bool includeAudio)
        {
            var mediaTypes = new List<FrameType>
            {
                global::SolneDor.Base.FrameType.VideoIFrame,
                global::SolneDor.Base.FrameType.VideoPFrame,
                global::SolneDor.Base.FrameType.VideoIFrameEnd,
                global::SolneDor.Base.FrameType.VideoGopFrame,
                global::SolneDor.Base.FrameType.VideoGopIFrame
            };

            if (includePartialFrames)
            {
                mediaTypes.Add(global::SolneDor.Base.FrameType.VideoIFramePartial);
                mediaTypes.Add(global::SolneDor.Base.FrameType.VideoPFramePartial);
            }

            if (includeAudio)
            {
                mediaTypes.Add(global::SolneDor.Base.FrameType.AudioFrame);
            }

            mediaTypes.Add(global::SolneDor.Base.FrameType.MjpegFrame);
            mediaTypes.Add(global::SolneDor.Base.FrameType.MxpegFrame);
            mediaTypes.Add(global::SolneDor.Base.FrameType.StreamInfo);

            return mediaTypes;
        }

        private void ShowOverlay(ImageOverlay imageOverlay, Uri urlErrorImage, Error error)
        {
            // Any error raises InitializationFailed except a failed camera permission lookup for
            // the overlay, which is ignored here.
            if (error != Error.OK &&
                error.Code != ErrorCode.IMAGEOVERLAY_FAILED_TO_GET_CAMERA_PERMISSION)
            {
                StatusChanged(this, ExportCameraStatus.InitializationFailed);
            }
        }
    }
}
