/*
 * Masks moving objects by keeping a slowly adapting average of a downsized frame as the
 * background. Each call first stores the frame in Frame, which every helper reads. A frame that
 * arrives too soon after the last processed one only gets a copy of the previous output. Any other
 * frame is downsized and the average is updated. A blur mask is then built and applied, and the
 * result is cached with its timestamp for the next call.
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
            // Frame must be set before any helper runs, because the time check, the background
            // update and the caching all read it rather than taking parameters.
            Frame = currentFrame;

            if (!IsItTimeToProcessNextFrame())
            {
                // A clone is handed out, so later changes to this frame's array cannot alter the
                // cached output that further skipped frames reuse.
                currentFrame.DataArray = (byte[])_imageLastFrame.Clone();
                return;
            }

            // The steps run in this order because the background update reads ImageSmall, and
            // PrepareForNextFrame caches Frame.DataArray as the earlier steps left it.
            ImageSmall = DownsizeImageArray(Frame.DataArray);

            ImageReference = AdvancedBackgroundExtraction();

            CreateBlurMask();

            ApplyMask();

            PrepareForNextFrame();


        }

        /// <summary>
        /// Keeps a per-pixel running average whose weight N follows the ratio of the configured
        /// duration to the gap between frame timestamps. A zero timestamp resets N to 20.
        /// </summary>
        private byte[] AdvancedBackgroundExtraction()
        {

            if (Frame.TimeStamp == 0)// Clear for seek and playback
            {
                _advancedBgExtractionBufferSize = 20;
            }
            else
            {

                // A zero gap is raised to 1 so the division below cannot fail. Math.Abs makes
                // backward jumps count as gaps too.
                long _frameTimeDifference = Math.Abs(Frame.TimeStamp - _lastTimeStampFormBackgroundExtraction);
                if (_frameTimeDifference == 0)
                    _frameTimeDifference = 1;
                long _durationInMilliSeconds = LookUpDuration(Frame.PrivacyMask.PrivacyDuration);

                // Example: a duration of 50 and a gap of 100 give 50 * 1000 / 100 = 500.
                int recalculatedBufferSize = (int)((_durationInMilliSeconds * 1000) / _frameTimeDifference);

                // N changes only when the estimate falls outside ±10% of its current value; with N
                // = 20 the tolerated band is 18 to 22.
                if (recalculatedBufferSize < _advancedBgExtractionBufferSize - (_advancedBgExtractionBufferSize / 10f) || recalculatedBufferSize > _advancedBgExtractionBufferSize + (_advancedBgExtractionBufferSize / 10f))
                {
                    if (_checkTimeout.IsDelayTimeOver("AdvancedBackgroundExtraction"))
                    {
                        var description = string.Format("BGExtraction virtual Framebuffer changed from: {0} to {1} : {2}; {3}; {4} ***accessc count: {5}", _advancedBgExtractionBufferSize, (recalculatedBufferSize + _advancedBgExtractionBufferSize) / 2, _frameTimeDifference, _durationInMilliSeconds, recalculatedBufferSize, _checkTimeout.GetDelayTimeCount("AdvancedBackgroundExtraction"));
                        Log.Debug("AdvancedBackgroundExtraction", description);
                    }
                    // N moves halfway toward the estimate: 500 against 20 gives 260. The floor of
                    // 2 keeps N from dropping below 2 as estimates shrink.
                    _advancedBgExtractionBufferSize = (recalculatedBufferSize + _advancedBgExtractionBufferSize) / 2;

                    if (_advancedBgExtractionBufferSize < 2)
                    {
                        _advancedBgExtractionBufferSize = 2;
                    }
                }
            }

            // This is recorded on every call, including the reset path, so the next gap is
            // measured from this frame.
            _lastTimeStampFormBackgroundExtraction = Frame.TimeStamp;
            if (BackMem == null)
            {
                // On the first call every background pixel starts at mid-grey 128.
                BackMem = new float[ImageSmall.Length];
                for (int i = 0; i < ImageSmall.Length; i++)
                {
                    BackMem[i] = 128;
                }
            }

            for (int i = 0; i < BackMem.Length; i++)
            {
                // With N = 20, a stored 128 and a new pixel of 228 give (128 * 19 + 228) / 20 =
                // 133, so a larger N adapts more slowly.
                float divergence = (BackMem[i] * (_advancedBgExtractionBufferSize - 1.0f) + ImageSmall[i]) / _advancedBgExtractionBufferSize;
                BackMem[i] = divergence;
            }

            return FloatAsByte(BackMem);
        }

        /// <summary>
        /// Caches the frame data and timestamp for the time check and the skip path. The buffer is
        /// reallocated only when it is missing or the frame size changes.
        /// </summary>
        private void PrepareForNextFrame()
        {
            if (_imageLastFrame == null)
            {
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
            byte[] imageByte = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                imageByte[i] = (byte)data[i];
            }

            return imageByte;
        }

        /// <summary>
        /// Sensibility setting 0, 1 or 2 maps to 40, 20 or 10; any other value gives 20.
        /// </summary>
        protected override int GetSensibility()
        {
            int sensibility = 20;
            switch (Frame.PrivacyMask.PrivacySensibility)
            {
                case 0:
                    sensibility = 40;
                    break;
                case 1:
                    sensibility = 20;
                    break;
                case 2:
                    sensibility = 10;
                    break;
                default:
                    sensibility = 20;
                    break;
            }
            return sensibility;
        }
        /// <summary>
        /// Size setting 0, 1 or 2 maps to 80, 40 or 20; any other value gives 30.
        /// </summary>
        protected override int GetGranularity()
        {
            int granularity = 60;
            switch (Frame.PrivacyMask.PrivacySize)
            {
                case 0:
                    granularity = 80;
                    break;
                case 1:
                    granularity = 40;
                    break;
                case 2:
                    granularity = 20;
                    break;
                default:
                    granularity = 30;
                    break;
            }
            return granularity;
        }

        /// <summary>
        /// Duration setting 0, 1 or 2 maps to 5, 50 or 100; any other value gives 50.
        /// </summary>
        private int LookUpDuration(int sliderSize)
        {

            int dur = 50;
            switch (sliderSize)
            {
                case 0:
                    dur = 5;
                    break;
                case 1:
                    dur = 50;
                    break;
                case 2:
                    dur = 100;
                    break;
                default:
                    dur = 50;
                    break;
            }
            return dur;
        }
        /// <summary>
        /// Frames of 700000 pixels or more need a timestamp gap of 200 since the last processed
        /// frame, and smaller frames need 75. So 1280 x 720 uses 200 and 640 x 480 uses 75. A frame
        /// is skipped only when the cached buffer length matches its data length, and the first
        /// frame is always processed.
        /// </summary>
        private bool IsItTimeToProcessNextFrame()
        {
            bool timeToSpare = true;
            if (_imageLastFrame != null)
            {

                if (Frame.Width * Frame.Height >= 700000)
                {
                    if (Math.Abs(Frame.TimeStamp - _lastFrameTime) < 200 && ((_imageLastFrame.Length == Frame.DataLength)))
                    {
                        timeToSpare = false;
                    }
                }
                else if (Math.Abs(Frame.TimeStamp - _lastFrameTime) < 75 && ((_imageLastFrame.Length == Frame.DataLength)))
                {
                    timeToSpare = false;
                }
            }
            return timeToSpare;
        }


    }
}
