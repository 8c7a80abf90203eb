/*
 * Hides moving objects by keeping a slowly adapting background estimate and comparing each
 * downsized frame against it. ApplyPrivacyMasking throttles work by timestamp: a frame that
 * arrives too soon after the last processed one gets a copy of the stored data instead. Otherwise
 * the frame is downsized and folded into the running-average background held in BackMem, and the
 * inherited methods build and apply the blur mask. The frame data and its timestamp are then
 * stored for the next call. The length of the averaging window adapts to the frame rate and to the
 * mask's duration setting.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class PrivacyMovingObjectsMode : PrivacyMotionScrambling
    {
        static PrivacyMovingObjectsMode()
        {
            Log = LoggerFactory.GetLogger(typeof(PrivacyMovingObjectsMode));
        }

        public override void ApplyPrivacyMasking(ref MediaFrame currentFrame)
        {
            Frame = currentFrame;

            // When throttled, the frame's data is replaced by a clone of what PrepareForNextFrame
            // stored, so the output stays steady while the background and mask work is skipped.
            if (!IsItTimeToProcessNextFrame())
            {
                currentFrame.DataArray = (byte[])_imageLastFrame.Clone();
                return;
            }

            // ImageSmall must be set before AdvancedBackgroundExtraction, which sizes BackMem from
            // it and averages it into BackMem.
            ImageSmall = DownsizeImageArray(Frame.DataArray);
            ImageReference = AdvancedBackgroundExtraction();

            CreateBlurMask();

            ApplyMask();

            PrepareForNextFrame();
        }

        private byte[] AdvancedBackgroundExtraction()
        {
            // A zero timestamp resets the averaging window to 20 frames.
            if(Frame.TimeStamp  == 0)
            {
                _advancedBgExtractionBufferSize = 20;
            }
            else
            {
                var deltaFrames = Math.Abs(Frame.TimeStamp - _lastTimeStampFormBackgroundExtraction);
                if (deltaFrames == 0) deltaFrames = 1; //avoid division by zero

                long frameBufferLength = LookUpDuration(Frame.PrivacyMask.PrivacyDuration);
                // The window target is the number of frames expected within the duration setting:
                // with duration 50 and a timestamp step of 40, 50*1000/40 = 1250.
                var lastAccessCount = (int)((frameBufferLength * 1000) / deltaFrames);
                // Only a change of more than 10% triggers an update, so with a window of 20 any
                // count from 18 to 22 leaves it alone.
                if (lastAccessCount < _advancedBgExtractionBufferSize - _advancedBgExtractionBufferSize / 10.0f ||
                    lastAccessCount > _advancedBgExtractionBufferSize + _advancedBgExtractionBufferSize / 10.0f)
                {
                    if (_checkTimeout.IsDelayTimeOver("AdvancedBackgroundExtraction", 0))
                    {
                        String message = String.Format("BGExtraction virtual Framebuffer changed from: {0} to {1} : {2}; {3}; {4} ***accessc count: {5}",
                        _advancedBgExtractionBufferSize, (lastAccessCount + _advancedBgExtractionBufferSize) / 2.0f, deltaFrames, frameBufferLength, lastAccessCount, _checkTimeout.GetDelayTimeCount("AdvancedBackgroundExtraction"));
                        Log.Debug("AdvancedBackgroundExtraction", message);
                    }

                    // If framerate changes, then take the average of both between out and in
                    _advancedBgExtractionBufferSize = (lastAccessCount + _advancedBgExtractionBufferSize) / 2.0f;
                    // Continuing the example, (1250 + 20) / 2 = 635, so the window moves halfway
                    // toward the new count on each call; the floor of 2 keeps the N-1 weight above
                    // zero.
                    if (_advancedBgExtractionBufferSize < 2)
                    {
                        _advancedBgExtractionBufferSize = 2; // Min 2
                    }
                }
            }
            _lastTimeStampFormBackgroundExtraction = Frame.TimeStamp;

            // Get background references
            // Init for the first image
            if (BackMem == null)
            {
                // BackMem is created once, at the size of the first downsized image, and every
                // pixel starts at mid-grey 128.
                BackMem = new float[ImageSmall.Length];
                for (int j = 0; j < ImageSmall.Length; j++)
                {
                    BackMem[j] = 128;
                }
            }
            // Update backmem with new image as a running average
            for (int j = 0; j < BackMem.Length; j++)
            {
                // With a window of N = 20, a background of 128 and a pixel of 228, this gives
                // (128*19 + 228)/20 = 133.
                var t = (BackMem[j] * (_advancedBgExtractionBufferSize - 1) + ImageSmall[j]) / _advancedBgExtractionBufferSize;
                BackMem[j] = t;
            }
            return FloatAsByte(BackMem);
        }

        /// <summary>
        /// Prepares the lastFrame storage for the next frame.
        /// </summary>
        private void PrepareForNextFrame()
        {
            if (_imageLastFrame == null)
            {
                // The buffer is reallocated only when it is missing or its size differs, and
                // otherwise overwritten in place; the stored timestamp drives the throttle in
                // IsItTimeToProcessNextFrame.
                _imageLastFrame = new byte[Frame.DataArray.Length];
            }
            else if (_imageLastFrame.Length != Frame.DataArray.Length)
            {
                _imageLastFrame = new byte[Frame.DataArray.Length];
            }
            Array.Copy(Frame.DataArray, 0, _imageLastFrame, 0, Frame.DataArray.Length);

            _lastFrameTime = Frame.TimeStamp;
        }

        private byte[] FloatAsByte(float[] data)
        {
            var output = new byte[data.Length];

            for (int i = 0; i < data.Length; i++)
            {
                // The cast truncates, so 133.9 becomes 133.
                output[i] = (byte)data[i];
            }

            return output;
        }

        /// <summary>
        /// Maps the mask's sensibility setting 0, 1, 2 to 40, 20, 10; any other value gives 20.
        /// </summary>
        protected override int GetSensibility()
        {
            int sensibility = 20;

            switch (Frame.PrivacyMask.PrivacySensibility)
            {
                case 0: sensibility = 40; break;
                case 1: sensibility = 20; break;
                case 2: sensibility = 10; break;
                default: sensibility = 20; break;
            }

            return sensibility;
        }

        /// <summary>
        /// Maps the mask's size setting 0, 1, 2 to 80, 40, 20; any other value gives 30.
        /// </summary>
        protected override int GetGranularity()
        {
            int granularity = 60;

            switch (Frame.PrivacyMask.PrivacySize)
            {
                case 0: granularity = 80; break;
                case 1: granularity = 40; break;
                case 2: granularity = 20; break;
                default: granularity = 30; break;
            }

            return granularity;
        }

        /// <summary>
        /// Looks up the Duration Value in the table which match with the slider value.
        /// </summary>
        /// <param name="sliderSize">The slider bar value of the GUI.</param>
        /// <returns>Returns the Duration Value in the corresponding unit.</returns>
        private int LookUpDuration(int sliderSize)
        {
            // Values other than 0, 1 and 2 fall back to 50, the same as setting 1.
            int size = 50;

            switch (sliderSize)
            {
                case 0: size = 5; break;
                case 1: size = 50; break;
                case 2: size = 100; break;
                default: size = 50; break;
            }

            return size;
        }

        /// <summary>
        /// Checks if its time to process the next frame, this is scenario dependend.
        /// </summary>
        private bool IsItTimeToProcessNextFrame()
        {
            bool result = true;

            if (_imageLastFrame != null)
            {
                // Frames of 700000 pixels or more, such as 1920x1080 (2073600 pixels), are skipped
                // for 200 timestamp units after the last processed frame, and smaller ones, such
                // as 640x480, for 75; a change in data length forces processing.
                if ((Frame.Width * Frame.Height) >= 700000)
                {
                    if (Math.Abs(Frame.TimeStamp - _lastFrameTime) < 200 && (_imageLastFrame.Length == Frame.DataLength))
                    {
                        result = false;
                    }
                }
                else
                {
                    if (Math.Abs(Frame.TimeStamp - _lastFrameTime) < 75 && (_imageLastFrame.Length == Frame.DataLength))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
    }
}
