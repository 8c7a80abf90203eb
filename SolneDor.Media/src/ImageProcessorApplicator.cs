/*
 * Processes one raw unmanaged pixel buffer per frame for a video graph, taking settings from the
 * image handler's VideoGraphSetupData and frame times from its TimestampTracker. The video path
 * applies privacy masking, tracking overlays, dewarping, 180° rotation and the registered image
 * processors, then hands the result to decoded-image callbacks or a WPF bitmap. The canvas path
 * applies canvas processors and an optional rate-limited JPEG export. Steps share the managed copy
 * _myTempSample and pass on a flag that says whether that copy still matches the buffer, so a step
 * re-reads the buffer only when it is stale.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

using SolneDor.Base;
using SolneDor.DataAccess.Cameras;
using Lanratra.Media.Contract.Interfaces;

namespace SolneDor.Media
{
    public class ImageProcessorApplicator
    {
        /// <summary>
        /// An empty value turns JPEG export off. A trailing ".jpg" is removed at export time
        /// because SaveFrameToJpegFile appends a timestamp and the extension itself.
        /// </summary>
        internal string JpegFilename { get; set; } = string.Empty;
        /// <summary>
        /// Zero means no rate limit. Otherwise frames closer than 1000000 / fps timestamp units are
        /// skipped; for example, 10 fps gives a minimum gap of 100000.
        /// </summary>
        internal int JpegSequenceFPS { get; set; }
        /// <summary>
        /// The ID used to look up the sequence object passed to every image processor. It is looked
        /// up again whenever it differs from the cached sequence's ID.
        /// </summary>
        internal Guid SequenceID { get; set; }

        /// <summary>
        /// -1 means unset. Only TargetHeight is tested: when it is above zero, both target values
        /// replace the canvas size derived from the output size plus padding.
        /// </summary>
        internal int TargetWidth { get; set; } = -1;
        internal int TargetHeight { get; set; } = -1;
        /// <summary>
        /// Passed unchanged to ChangeDecodedImageCallback with every frame and with every
        /// tracking-data frame.
        /// </summary>
        internal MediaFrame YPlaneMediaFrame { get; set; } = MediaFrame.Invalid;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ImageProcessorApplicator));

        /// <summary>
        /// Timestamp of the last canvas frame sent to JPEG export; it spaces exports by
        /// JpegSequenceFPS.
        /// </summary>
        private long _lastExportedJpegTimestamp;
        private readonly ImageHandler _imageHandler;
        /// <summary>
        /// Delivered timestamp of the last processed frame. FilterJpegFrame measures from it, and
        /// while it is still zero no frame is filtered.
        /// </summary>
        private long _lastGrabberTimestamp;
        /// <summary>
        /// Working copy of the current frame. It is reallocated when bufferLen changes, but
        /// dewarping, scrambling, tracking overlays and the change callback can replace it with
        /// arrays of another length.
        /// </summary>
        private byte[] _myTempSample = new byte[1];
        private readonly Scrambler _scrambler = new Scrambler(false);
     
        /// <summary>
        /// Cached so the camera identifier lookup runs only when SequenceID changes.
        /// </summary>
        private IUniqueSequence _currentExportSequence;

        private IGraphAgentApplicator _graphAgent;

        private VideoGraphSetupData VideoGraphSetupData
        { 
            get { return _imageHandler.VideoGraphSetupData; } 
        }

        /// <summary>
        /// Created on first use and stored on the setup data, so later frames reuse the same
        /// Privacy object.
        /// </summary>
        private Privacy PrivacyApplicator 
        {
            get
            {
                return VideoGraphSetupData.PrivacyApplicator ?? (VideoGraphSetupData.PrivacyApplicator = new Privacy());
            }
        }

        public ImageProcessorApplicator(ImageHandler imageHandler, IGraphAgentApplicator graphAgent)
        {
            _imageHandler = imageHandler;
            _graphAgent = graphAgent;
        }

        #region ###  IMAGE EFFECTS ###

        /// <summary>
        /// The buffer size alone decides the pixel layout. With output 640x480 and no padding,
        /// 921600 bytes means 3 bytes per pixel (stride 1920) and 1228800 means 4 (stride 2560).
        /// Any other length is logged and the frame is left untouched.
        /// </summary>
        internal void ApplyImageEffectsOnCanvas(IntPtr buffer, int bufferLen, bool flip)
        {
            try
            {
                // Kept the same length as the buffer so later copies into it need no resize.
                if (_myTempSample == null || _myTempSample.Length != bufferLen)
                {
                    _myTempSample = new byte[bufferLen];
                }

                int height = this.VideoGraphSetupData.OutputHeight
                    + this.VideoGraphSetupData.Padding.Top + this.VideoGraphSetupData.Padding.Bottom;

                int width = this.VideoGraphSetupData.OutputWidth
                    + this.VideoGraphSetupData.Padding.Left + this.VideoGraphSetupData.Padding.Right;
                if (TargetHeight > 0)
                {
                    height = TargetHeight;
                    width = TargetWidth;
                }
                int stride;
                if (bufferLen == width * height * 3)
                {
                    stride = width * 3;
                }
                else if (bufferLen == width * height * 4)
                {
                    Log.Warn("ApplyImageEffectsOnCanvas", this.VideoGraphSetupData.LogString, $"This Image has 4 byte per pixel, some Analytics can only handle 3 byte per pixel");
                    stride = width * 4;
                }
                else
                {
                    Log.Error("ApplyImageEffectsOnCanvas", this.VideoGraphSetupData.LogString, "BufferLen does not match videoSize, not able to process Image Effect");
                    return;
                }
                // Only processors marked ApplyOnCanvas run here, with the flip setting applied
                // while copying in and out.
                ApplyImageProcessors(buffer, bufferLen, height, width, stride, flip, true);

                // Export is rate-limited against the last exported frame, not against the last
                // processed frame.
                if (this.JpegFilename != string.Empty && !FilterJpegFrame(this._lastExportedJpegTimestamp))
                {
                    // Ordinal comparison, so "cam.jpg" becomes "cam" but "cam.JPG" is kept as is.
                    if (this.JpegFilename.EndsWith(".jpg", StringComparison.Ordinal))
                        this.JpegFilename = this.JpegFilename.Substring(0, this.JpegFilename.Length - 4);

                    SaveFrameToJpegFile(buffer, flip, width, height, stride);
                    // Updated even when no file was written, because SaveFrameToJpegFile skips
                    // early timestamps and swallows its own exceptions.
                    this._lastExportedJpegTimestamp = this._imageHandler.TimestampTracker.LastDeliveredTimestamp;
                }

                // Recorded after every canvas frame; the public FilterJpegFrame overload measures
                // from this value.
                _lastGrabberTimestamp = _imageHandler.TimestampTracker.LastDeliveredTimestamp;
            }
            catch (Exception ex)
            {
                Log.Error("ApplyImageEffectsOnCanvas", this.VideoGraphSetupData.LogString, ex.GetType().Name + " in BufferCB: " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Order matters: privacy masking runs first, so tracking overlays, dewarping, processors,
        /// callbacks and rendering only see masked pixels. Width, height and stride are passed by
        /// ref because dewarping can change them, and callers receive the final size.
        /// </summary>
        internal void ApplyImageEffectsOnVideo(IntPtr buffer, int bufferLen, ref int videoWidth, ref int videoHeight, ref int videoStride)
        {
            try
            {
                if (_myTempSample == null || _myTempSample.Length != bufferLen)
                {
                    _myTempSample = new byte[bufferLen];
                }

                // Manual rotation comes from an effect flag. This is separate from
                // ImageRotation.ROTATE180, which only tells tracking overlays and the change
                // callback how the image is oriented.
                bool rotate180Needed = this.VideoGraphSetupData.IsEffectFlagActive(ImageEffectsFlags.MANUAL_ROTATION);

                // Starts as false because _myTempSample does not yet hold this frame.
                bool tempSampleContainsLatestImage = ApplyPrivacyMasking(buffer, bufferLen, videoWidth, 
                    videoHeight, videoStride, false);

                // Warm-up frames are blacked out and go no further, so no callback or renderer
                // receives them. CheckPrivacyMask also skips loading a mask for them.
                if (_imageHandler.TimestampTracker.IsWarmupFrame)
                {
                    OverwriteImage(buffer, bufferLen, videoWidth, videoHeight);
                    return;
                }

                tempSampleContainsLatestImage = ApplyTrackingData(buffer, bufferLen, tempSampleContainsLatestImage,
                    videoHeight, videoWidth, videoStride, this.VideoGraphSetupData.ImageRotation == ImageRotation.ROTATE180);

                ApplyDewarping(buffer, bufferLen, ref tempSampleContainsLatestImage, ref videoHeight,
                    ref videoWidth, ref videoStride);

                tempSampleContainsLatestImage = ApplyImageRotation(buffer, bufferLen, videoWidth, videoHeight,
                    videoStride, rotate180Needed, tempSampleContainsLatestImage);

                //Applies all registered image processors on the video image.
                ApplyImageProcessors(buffer, bufferLen, videoHeight, videoWidth, videoStride, false, false);

                // Set before the H264 exit, so FilterJpegFrame also measures from frames that
                // reach no callback.
                this._lastGrabberTimestamp = _imageHandler.TimestampTracker.LastDeliveredTimestamp;

                // For an H264 target the processed image stays in the buffer; decoded-image
                // callbacks and WPF rendering are skipped.
                if (this.VideoGraphSetupData.TargetFormat.TargetFormatMediaCodec == MediaCodec.H264)
                {
                    return;
                }

                // The change callback runs first and writes its result back into the buffer and
                // _myTempSample. Either way, NewDecodedImageCallback then receives the changed
                // image.
                if (this.VideoGraphSetupData.ChangeDecodedImageCallback != null)
                {
                    HandleChangeDecodedImageCallback(buffer, bufferLen, videoWidth, videoHeight, videoStride,
                        tempSampleContainsLatestImage, this.VideoGraphSetupData.ImageRotation == ImageRotation.ROTATE180);
                }
                if (this.VideoGraphSetupData.NewDecodedImageCallback != null)
                {
                    HandleNewDecodedImageCallback(buffer, bufferLen, videoWidth, videoHeight, videoStride, tempSampleContainsLatestImage);
                }

                if (_graphAgent?.ConcreteRenderer?.RendererType == RendererType.WPFImage)
                {
                    // The buffer is handed over as Bgr24, so it must hold 3 bytes per pixel at
                    // this point.
                    _graphAgent.RenderWindowViewModel.MediaElement2D.SetBitmap(buffer, bufferLen, videoWidth, videoHeight, System.Windows.Media.PixelFormats.Bgr24);
                }
            }
            catch (Exception ex)
            {
                Log.Error("ApplyImageEffectsOnVideo", this.VideoGraphSetupData.LogString, ex.GetType().Name + " in ApplyImageEffectsOnVideo: " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns true when the frame should be skipped because it follows the previously
        /// processed frame too closely.
        /// </summary>
        internal bool FilterJpegFrame()
        {
            return FilterJpegFrame(_lastGrabberTimestamp);
        }

        private bool FilterJpegFrame(long lastProcessedTimestamp)
        {
            // For example, at 5 fps the limit is 200000; an elapsed time of 150000 filters the
            // frame and 200000 lets it through.
            long elapsed = _imageHandler.TimestampTracker.LastDeliveredTimestamp - lastProcessedTimestamp;
            return (this.JpegSequenceFPS != 0) && (_lastGrabberTimestamp > 0) &&
                                        (elapsed < 1000000 / this.JpegSequenceFPS);
        }

        private void SaveFrameToJpegFile(IntPtr buffer, bool flip, int videoWidth, int videoHeight, int videoStride)
        {
            string fn = "";
            try
            {
                // The bitmap wraps the buffer directly as 24-bit pixels using the given stride,
                // with no separate pixel array.
                using (var bmp = new Bitmap(videoWidth, videoHeight, videoStride, PixelFormat.Format24bppRgb, buffer))
                {
                    if (flip)
                        bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
                    // The file name is the base name, an underscore and the frame time formatted
                    // as year-month-day hours.minutes.seconds.milliseconds, followed by ".jpg".
                    fn = String.Format("{0}_{1:yyyy'-'MM'-'dd HH.mm.ss.fff}.jpg", this.JpegFilename, TimeConversion.LongToDateTime(_imageHandler.TimestampTracker.LastDeliveredTimestamp));
                    // Frames whose timestamp is not later than the fixed cutoff get no file,
                    // though the name is still built for the error log.
                    if (_imageHandler.TimestampTracker.LastDeliveredTimestamp > TimeConversion.DateTimeToLong(new DateTime(1980, 1, 1)))
                    {
                        bmp.Save(fn, ImageFormat.Jpeg);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("SaveFrameToJpegFile", this.VideoGraphSetupData.LogString, ex.GetType().Name + " saving JPEG Image " + fn + " " + ex.Message + " " + ex.StackTrace);
            }
        }

        private bool ApplyImageRotation(IntPtr buffer, int bufferLen, int videoWidth, int videoHeight, int videoStride, bool rotationNeeded, bool tempSampleContainsLatestImage)
        {
            if (rotationNeeded)
            {
                // Rotate180 receives false, so a failed rotation marks the copy as stale and later
                // steps re-read the buffer.
                tempSampleContainsLatestImage = Rotate180(buffer, bufferLen, false, 
                    videoHeight, videoWidth, videoStride);
            }

            return tempSampleContainsLatestImage;
        }

        /// <summary>
        /// When no mask is valid, or any step throws, the whole frame is blacked out instead of
        /// being passed on unmasked. Moving-area and object scrambling run before static masking.
        /// </summary>
        private bool ApplyPrivacyMasking(IntPtr buffer, int bufferLen, int videoWidth, 
            int videoHeight, int videoStride, bool tempSampleContainsLatestImage)
        {
            try
            {
                //if no valid privacymask exists, black out entire image
                if (!this.CheckPrivacyMask())
                {
                    this.OverwriteImage(buffer, bufferLen, videoWidth, videoHeight);
                    // The blackout leaves _myTempSample unchanged, so the incoming flag still
                    // describes it correctly.
                    return tempSampleContainsLatestImage;
                }

                tempSampleContainsLatestImage = ApplyPrivacyMaskScrambling(buffer, bufferLen,
                    tempSampleContainsLatestImage, videoHeight, videoWidth, videoStride);

                tempSampleContainsLatestImage = ApplyPrivacyMaskStaticMode(buffer, bufferLen,
                    tempSampleContainsLatestImage, videoHeight, videoWidth);
            }
            catch (Exception e)
            {
                Log.Error("ApplyPrivacyMasking", $"Exception: {e}");
                // A failure while masking blacks out the frame, like a missing mask does.
                this.OverwriteImage(buffer, bufferLen, videoWidth, videoHeight);
            }
            
            return tempSampleContainsLatestImage;
        }

        private void OverwriteImage(IntPtr buffer, int bufferLen, int videoWidth, int videoHeight) 
        {
            // A new array is all zeros, so copying it fills the buffer with black pixels at 3
            // bytes per pixel.
            byte[] PrivacyModeSample = new byte[bufferLen];
            Log.Error("ApplyPrivacyMasking", this.VideoGraphSetupData.LogString,
                "Error in privacy mode, due to security, image will be displayed all black.");
            ImageProcessing.CopyArrayToPointer(
                samplePixels: ref PrivacyModeSample,
                buffer: buffer,
                bufferLen: bufferLen,
                height: videoHeight,
                width: videoWidth,
                bpp: 3,
                flip: false
                );
        }

        private bool CheckPrivacyMask()
        {
            // The mask is reloaded only when it is missing or the frame time lies outside
            // ValidFrom..ValidTill, both ends inclusive. With a mask valid for 100..200, a frame
            // at 200 keeps it and a frame at 201 triggers a reload.
            long currentTimeStamp = _imageHandler.TimestampTracker.LastDeliveredTimestamp;

            // Warm-up frames always pass without loading a mask; the caller blacks them out
            // anyway.
            if (!_imageHandler.TimestampTracker.IsWarmupFrame)
            {
                if (this.VideoGraphSetupData.PrivacyMask == null
                        || this.VideoGraphSetupData.PrivacyMask.ValidFrom > currentTimeStamp
                        || currentTimeStamp > this.VideoGraphSetupData.PrivacyMask.ValidTill)
                {
                    this.VideoGraphSetupData.PrivacyMask = this.VideoGraphSetupData.CameraEntity.GetPrivacyMask(currentTimeStamp);

                    if (this.VideoGraphSetupData.PrivacyMask == null)
                    {
                        // Reports the failed load through ErrorCallback, if one is set, before the
                        // caller blacks out the frame.
                        this.VideoGraphSetupData.ErrorCallback?.Invoke(new ErrorState(ErrorCode.CodecPrivacyModeLoadPrivacyMaskFailed));
                        return false;
                    }
                }
            }

            return true;
        }

        private void ApplyDewarping(IntPtr buffer, int bufferLen, ref bool tempSampleContainsLatestImage, ref int videoHeight,
            ref int videoWidth, ref int videoStride)
        {

            if (this.VideoGraphSetupData.DewarpingOptions != null
                && this.VideoGraphSetupData.DewarpingOptions.Enabled)
            {
                // Dewarping reads from _myTempSample, so the copy is refreshed from the buffer
                // when it is stale.
                if (!tempSampleContainsLatestImage)
                {
                    ImageProcessing.CopyPointerToArray(buffer: buffer, bufferLen: bufferLen,
                        samplePixels: ref _myTempSample, height: videoHeight, width: videoWidth,
                        stride: videoStride, flip: false);
                }
                MediaFrame mediaFrame = this.GetDewarpedFrame(videoHeight, videoWidth);

                // Reset before the branches, so that a branch which returns early makes later
                // steps read the buffer again.
                tempSampleContainsLatestImage = false;

                // With a transcoding stream, the dewarped frame goes out as JPEG and DirectShow
                // frames are ignored from then on. The buffer and sizes stay as they were.
                if (this.VideoGraphSetupData.TranscodingStream != null)
                {
                    ImageProcessing.ConvertMediaFrame(ref mediaFrame, MediaFrameTargetFormat.JpegTargetFormat);
                    this.VideoGraphSetupData.TranscodingStream.IgnoreDShowFrames = true;
                    this.VideoGraphSetupData.TranscodingStream.EnqueueMediaFrame(mediaFrame);
                    return;
                }
                else
                {
                    // A null result leaves the buffer and sizes untouched.
                    if (mediaFrame.DataArray == null)
                    {
                        Log.Error("ApplyDewarping", this.VideoGraphSetupData.LogString
                            , "Returned Dewarped Image does not match expected Size! ");
                        return;
                    }

                    // For AVI output the dewarped image is resized back to the incoming size, so
                    // the sizes reported to the caller stay the same.
                    if (this.VideoGraphSetupData.VideoDestination == VideoDestination.AVIFile)
                    {
                        Bitmap b = ImageProcessing.ConvertBgrbyteArrayToImage(mediaFrame.DataArray, false, mediaFrame.Width, mediaFrame.Height);
                        b = ImageProcessing.ResizeBitmap(b, videoWidth, videoHeight, false, true);
                        mediaFrame.DataArray = ImageProcessing.ConvertBitmapToBgrByteArray(b);
                        mediaFrame.FrameData = mediaFrame.DataArray;
                        mediaFrame.Width = b.Width;
                        mediaFrame.Height = b.Height;
                    }

                    // For other destinations the caller receives the dewarped size. For example,
                    // 1280x720 gives a stride of 3840, assuming tightly packed 3-byte pixels.
                    videoHeight = mediaFrame.Height;
                    videoWidth = mediaFrame.Width;
                    videoStride = mediaFrame.Width * 3;
                    _myTempSample = mediaFrame.DataArray;

                    tempSampleContainsLatestImage = true;

                    //attempt to send decoder output Resolution to IGraphAgentApplicator, all other info, like ImageRotation,
                    //will be send anyway when a new image is encoded
                    if (this.VideoGraphSetupData.DewarpingOptions.Enabled)
                    {
                        int x = videoWidth;
                        int y = videoHeight;
                        // Tells the graph agent the new output resolution so it can match the
                        // dewarped frame size.
                        _graphAgent.SetDecoderOutputResolution(x, y);
                    }
                }


                // Written back only when the unmanaged buffer can hold the whole dewarped image.
                if (bufferLen >= _myTempSample.Length)
                {
                    ImageProcessing.CopyArrayToPointer(
                        samplePixels: ref _myTempSample,
                        buffer: buffer,
                        bufferLen: bufferLen,
                        height: videoHeight,
                        width: videoWidth,
                        bpp: videoStride,
                        flip: false
                    );
                }
                else
                {
                    Log.Error("ApplyDewarping", this.VideoGraphSetupData.LogString,
                        "Unmanaged Buffer is smaller than image, something went wrong here!");
                }
            }
        }

        private MediaFrame GetDewarpedFrame(int videoHeight, int videoWidth)
        {
            // Callers must have refreshed _myTempSample first; the frame is built from it as it
            // stands.
            MediaFrame mediaframe = this.CreateNewMediaFrame(_myTempSample, videoHeight, videoWidth);

            MediaFrame returnFrame = _graphAgent.Dewarping.DewarpingSetImageData(mediaframe);
            // A failed result is recorded as the agent's error code, but the frame is still
            // returned for the caller to check.
            if (returnFrame.Result != Error.OK)
            {
                _graphAgent.MyErrorCode = returnFrame.Result.Code;
            }

            return returnFrame;
        }

        private MediaFrame CreateNewMediaFrame(byte[] rgbsample, int videoHeight, int videoWidth)
        {
            // Carries the current frame's timestamp, transaction ID and privacy mask so the
            // dewarper receives the same context as the callbacks.
            return new MediaFrame(rgbsample, _imageHandler.TimestampTracker.LastDeliveredTimestamp,
                FrameType.IP, videoWidth, videoHeight)
            {
                PrivacyMask = this.VideoGraphSetupData.PrivacyMask,
                TransactionID = _imageHandler.LastDeliveredTransactionID,
                Continue = true
            };
        }

        private bool ApplyTrackingData(IntPtr buffer, int bufferLen, bool tempSampleContainsLatestImage, 
            int videoHeight, int videoWidth, int videoStride, bool rotate180Needed)
        {
            // Once tracking display is on, the copy is always written back and marked current,
            // even when no tracking data is queued.
            if (this.VideoGraphSetupData.IsShowTrackingData())
            {
                if (!tempSampleContainsLatestImage)
                {
                    ImageProcessing.CopyPointerToArray(buffer, bufferLen,
                        ref _myTempSample, videoHeight, videoWidth, videoStride, false);
                }

                if (_imageHandler.TrackingDataQueue.Count > 0)
                {
                    // Looks up tracking data for the delivered timestamp, which may differ from
                    // it; the debug log shows the difference.
                    MediaFrame trackingData = _imageHandler.GetCorrespondingTrackingData(
                        _imageHandler.TimestampTracker.LastDeliveredTimestamp);
                    if (trackingData.DataLength > 0)
                    {
                        // AddMetaData can return a new array, which then becomes the working copy.
                        _myTempSample = ImageProcessing.AddMetaData(_myTempSample, videoWidth, videoHeight,
                            trackingData.FrameData as byte[], this.VideoGraphSetupData.MyImageEffects, rotate180Needed);
                        if (Log.IsDebugEnabled())
                        {
                            var debugMsg = "[" + this.VideoGraphSetupData.LogString + "]" +
                                " TrackingData Applied to VideoData, Image Timestamp: " +
                                TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(_imageHandler.TimestampTracker.LastDeliveredTimestamp)) +
                                " TrackingData Timestamp: " +
                                TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(trackingData.TimeStamp)) +
                                " Difference : " + (trackingData.TimeStamp - _imageHandler.TimestampTracker.LastDeliveredTimestamp).ToString() + "ms ";
                            Log.Debug("Apply TrackingData", debugMsg);
                        }
                    }
                    else
                    {
                        Log.Debug("ApplyTrackingData", this.VideoGraphSetupData.LogString, "TrackingData Size = 0 bytes, no TrackingData applied");
                    }
                }

                ImageProcessing.CopyArrayToPointer(ref _myTempSample, buffer, bufferLen, videoHeight, videoWidth, videoStride, false);
                tempSampleContainsLatestImage = true;
            }

            return tempSampleContainsLatestImage;
        }

        private bool ApplyPrivacyMaskStaticMode(IntPtr buffer, int bufferLen, 
            bool tempSampleContainsLatestImage, int videoHeight, int videoWidth)
        {
            // Held for the whole check, rebuild and apply, so the cached mask array cannot be
            // replaced while it is being used.
            lock (VideoGraphSetupData.PrivacyMaskLockStaticMaskByteArray)
            {
                if (VideoGraphSetupData.PrivacyMask.Enabled && (VideoGraphSetupData.PrivacyMask.Mode & PrivacyMaskMode.PRIVACYMODEMASKINGSTATIC) == PrivacyMaskMode.PRIVACYMODEMASKINGSTATIC)
                {
                    //Calculate static masks which can never change without the camera resolution changing.
                    if (videoWidth > 0 && (videoWidth != VideoGraphSetupData.PrivacyMask.StaticMaskByteArrayPixelWidth
                        || videoHeight != VideoGraphSetupData.PrivacyMask.StaticMaskByteArrayPixelHeight)
                        || VideoGraphSetupData.PrivacyMask.StaticMaskByteArrayValidFrom != VideoGraphSetupData.PrivacyMask.ValidFrom)
                    {
                        VideoGraphSetupData.PrivacyMask.StaticMaskByteArrayPixelHeight = videoHeight;
                        VideoGraphSetupData.PrivacyMask.StaticMaskByteArrayPixelWidth = videoWidth;
                        VideoGraphSetupData.PrivacyMask.StaticMaskByteArrayValidFrom = VideoGraphSetupData.PrivacyMask.ValidFrom;
                        VideoGraphSetupData.PrivacyMask.StaticMaskByteArray =
                            Privacy.CalculateMask(VideoGraphSetupData.PrivacyMask.StaticAreas, videoWidth, videoHeight, !VideoGraphSetupData.PrivacyMask.StaticScramble, true);
                    }

                    // Both branches change the unmanaged buffer directly, so they return false to
                    // mark _myTempSample as stale.
                    if (VideoGraphSetupData.PrivacyMask.StaticScramble)
                    {
                        tempSampleContainsLatestImage = ApplyScrambledStaticPrivacyMask(buffer, bufferLen, videoHeight, videoWidth);
                    }
                    else
                    {
                        _graphAgent.MyErrorCode = Privacy.ApplyStaticMask(buffer, videoWidth, videoHeight, VideoGraphSetupData.PrivacyMask, false);
                        tempSampleContainsLatestImage = false;
                    }

                }
            }

            return tempSampleContainsLatestImage;
        }

        private unsafe bool ApplyScrambledStaticPrivacyMask(IntPtr buffer, int bufferLen, 
            int videoHeight, int videoWidth)
        {
            // Scrambles the unmanaged buffer in place through a raw pointer, using the cached mask
            // and the mask's granularity.
            _scrambler.ScrambleMask(VideoGraphSetupData.PrivacyMask.StaticMaskByteArray,
                (byte*)buffer.ToPointer(), bufferLen, videoWidth, videoHeight,
                VideoGraphSetupData.PrivacyMask.StaticScramblingGranularity);
            return false;
        }


        private bool ApplyPrivacyMaskScrambling(IntPtr buffer, int bufferLen, bool tempSampleContainsLatestImage, 
            int videoHeight, int videoWidth, int videoStride)
        {
            if (this.VideoGraphSetupData.PrivacyMask.Enabled)
            {
                // Only moving-area or object modes need per-frame scrambling; static areas are
                // handled in ApplyPrivacyMaskStaticMode.
                if (this.VideoGraphSetupData.PrivacyMask.Mode.HasFlag(PrivacyMaskMode.PRIVACYMODEMASKINGPTZAREAS) ||
                    this.VideoGraphSetupData.PrivacyMask.Mode.HasFlag(PrivacyMaskMode.PRIVACYMODEMASKINGOBJECTS))
                {
                    if (!tempSampleContainsLatestImage)
                    {
                        ImageProcessing.CopyPointerToArray(buffer, bufferLen, ref _myTempSample, videoHeight, videoWidth, videoStride, false);
                    }

                    MediaFrame mediaFrame = new MediaFrame(_myTempSample, this._imageHandler.TimestampTracker.LastDeliveredTimestamp,
                        FrameType.IP, videoWidth, videoHeight)
                    {
                        MediaCodec = MediaCodec.RGB24,
                        PrivacyMask = this.VideoGraphSetupData.PrivacyMask
                    };

                    // A nonzero result skips the write-back and reports the copy as stale.
                    if (this.PrivacyApplicator.Scramble(ref mediaFrame) != 0)
                    {
                        return false;
                    }

                    // When the result has no data, a zero-filled array is written, so the frame
                    // becomes black.
                    if (mediaFrame.DataArray != null)
                    {
                        _myTempSample = mediaFrame.DataArray;
                    }
                    else
                    {
                        _myTempSample = new byte[bufferLen];
                    }
                       

                    ImageProcessing.CopyArrayToPointer(ref _myTempSample, buffer, bufferLen, videoHeight, videoWidth, videoStride, false);
                    tempSampleContainsLatestImage = true;
                }
            }

            return tempSampleContainsLatestImage;
        }


        //Applies the image processors to the sample array.
        private void ApplyImageProcessors(IntPtr buffer, int bufferLen, int videoHeight, int videoWidth, int videoStride, bool flip, bool applyOnCanvas)
        {
            if (this.VideoGraphSetupData.ImageProcessors.Any())
            {
                // Refreshes the cached sequence when SequenceID has changed or nothing is cached
                // yet.
                if (_currentExportSequence?.SequenceId != SequenceID)
                    _currentExportSequence = this.VideoGraphSetupData.GetCameraIdentifierBySequenceId(SequenceID);

                // A new array of height × stride bytes for each call, separate from _myTempSample,
                // so the shared copy and its flag are not affected.
                byte[] sampleArray = new byte[videoHeight * videoStride];
                // The same flip value is used for copying in and out, so processors see the
                // flipped image while the buffer keeps its original orientation.
                ImageProcessing.CopyPointerToArray(buffer, bufferLen, ref sampleArray, videoHeight, videoWidth, videoStride, flip);

                // Processors run in list order on one array passed by ref, so each sees the
                // changes made by the ones before it and may replace the array.
                foreach (var imageProcessor in this.VideoGraphSetupData.ImageProcessors.Where(x => x.ApplyOnCanvas == applyOnCanvas))
                {
                    imageProcessor.ProcessImage(_currentExportSequence, ref sampleArray, bufferLen, videoWidth, videoHeight, videoStride, TimeConversion.LongToDateTime(_imageHandler.TimestampTracker.LastDeliveredTimestamp));
                }

                ImageProcessing.CopyArrayToPointer(ref sampleArray, buffer, bufferLen, videoHeight, videoWidth, videoStride, flip);
            }
        }

        private bool Rotate180(IntPtr buffer, int bufferLen, bool tempSampleContainsLatestImage, 
            int videoHeight, int videoWidth, int videoStride)
        {
            try
            {
                // Treats the buffer as 24-bit pixels with the given stride, then writes the
                // rotated pixels back through _myTempSample.
                Bitmap Bitmap = new Bitmap(
                    videoWidth, videoHeight,videoStride, PixelFormat.Format24bppRgb, buffer);
                Bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                ImageProcessing.ConvertBitmapToBgrByteArray(Bitmap, ref this._myTempSample);
                ImageProcessing.CopyArrayToPointer(
                    samplePixels: ref this._myTempSample,
                    buffer: buffer,
                    bufferLen: bufferLen,
                    height: videoHeight,
                    width: videoWidth,
                    bpp: videoStride,
                    flip: false);
                Bitmap.Dispose();
                tempSampleContainsLatestImage = true;
            }
            catch (Exception eInnner)
            {
                // On failure the method returns the incoming flag, which the caller always passes
                // as false.
                Log.Error("Rotate180", this.VideoGraphSetupData.LogString, eInnner.GetType().Name + " rotating Image: " + eInnner.Message);
            }

            return tempSampleContainsLatestImage;
        }

        private void HandleNewDecodedImageCallback(IntPtr buffer, int bufferLen, int videoWidth, int videoHeight, int videoStride, bool tempSampleContainsLatestImage)
        {
            if (!tempSampleContainsLatestImage)
            {
                ImageProcessing.CopyPointerToArray(buffer, bufferLen, ref _myTempSample, videoHeight, videoWidth, videoStride, false);
            }

            // The callback gets its own copy of the pixels, so later writes to _myTempSample do
            // not change a frame it keeps.
            MediaFrame mediaFrame = new MediaFrame(
                (byte[])_myTempSample.Clone(), _imageHandler.TimestampTracker.LastDeliveredTimestamp,
                FrameType.IP, videoWidth, videoHeight)
            {
                TransactionID = _imageHandler.LastDeliveredTransactionID,
                PrivacyMask = this.VideoGraphSetupData.PrivacyMask,
                Continue = true
            };

            // Marks the frame when the handler reports that the last frame has been delivered.
            if (_imageHandler.LastFrameDelivered)
            {
                mediaFrame.LastFrame = true;
            }

            if (this.VideoGraphSetupData.TargetFormat.Enabled)
            {

                // Converted to the configured target format only when that format is enabled.
                ImageProcessing.ConvertMediaFrame(ref mediaFrame, this.VideoGraphSetupData.TargetFormat);
            }

            this.VideoGraphSetupData.NewDecodedImageCallback?.Invoke(mediaFrame);
        }

        private void HandleChangeDecodedImageCallback(IntPtr buffer, int bufferLen, int videoWidth, int videoHeight, 
            int videoStride, bool tempSampleContainsLatestImage, bool rotate180Needed)
        {
            if (!tempSampleContainsLatestImage)
            {
                ImageProcessing.CopyPointerToArray(buffer, bufferLen, ref _myTempSample, videoHeight, videoWidth, videoStride, false);
            }

            MediaFrame mediaFrame = new MediaFrame(
                (byte[])_myTempSample.Clone(), _imageHandler.TimestampTracker.LastDeliveredTimestamp,
                FrameType.IP, videoWidth, videoHeight)
            {
                TransactionID = _imageHandler.LastDeliveredTransactionID,
                PrivacyMask = this.VideoGraphSetupData.PrivacyMask,
                Continue = true
            };
            
            // The returned frame replaces the original; its DataArray is written back into the
            // buffer at the end.
            mediaFrame = this.VideoGraphSetupData.ChangeDecodedImageCallback.Invoke(mediaFrame, YPlaneMediaFrame, rotate180Needed);
            try
            {
                // Tracking data is also sent through the same callback and its result is ignored.
                // Exceptions here are only logged, while exceptions from the image call above
                // reach ApplyImageEffectsOnVideo's handler.
                if (_imageHandler.TrackingDataQueue.Count > 0)
                {
                    MediaFrame trackingData = _imageHandler.GetCorrespondingTrackingData(mediaFrame.TimeStamp);
                    trackingData.TransactionID = _imageHandler.LastDeliveredTransactionID;
                    trackingData.Continue = true;
                    this.VideoGraphSetupData.ChangeDecodedImageCallback.Invoke(trackingData, YPlaneMediaFrame, rotate180Needed);
                }
            }
            catch (Exception ex)
            {
                Log.Error("HandleChangeDecodedImageCallback", this.VideoGraphSetupData.LogString, ex.GetType().Name + " parsing TrackingData " + ex.Message);
            }

            _myTempSample = mediaFrame.DataArray;
            // Written back using the sizes from before the callback, so the callback must keep the
            // frame size.
            ImageProcessing.CopyArrayToPointer(ref _myTempSample, buffer, bufferLen, videoHeight, videoWidth, videoStride, false);
        }

        #endregion
    }
}
