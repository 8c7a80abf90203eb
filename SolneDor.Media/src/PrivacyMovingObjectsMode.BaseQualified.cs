/*
 * Hides moving content by comparing each frame with a background built as a running average of
 * earlier frames. ApplyPrivacyMasking downsizes the frame, updates the background, then runs the
 * base class's CreateBlurMask and ApplyMask, and keeps a copy of the resulting data with its
 * timestamp. Frames that arrive too soon after the last processed one get that copy instead of a
 * full pass. The averaging weight adapts to the gap between frames and to the mask's duration
 * setting.
 */
using System;

namespace SolneDor.Media
{
    public class PrivacyMovingObjectsMode : PrivacyMotionScrambling
    {
        static PrivacyMovingObjectsMode()
        {
            Log = Base.LoggerFactory.GetLogger(typeof(PrivacyMovingObjectsMode));
        }

        public override void ApplyPrivacyMasking(ref Base.MediaFrame currentFrame)
        {
            // Frame is the working value the base-class steps read. currentFrame is passed by
            // reference so that skipped frames can have their data replaced.
            Frame = currentFrame;
            if (!IsItTimeToProcessNextFrame())
            {
                // A clone is handed out so that later changes to the outgoing frame cannot alter
                // the stored copy.
                currentFrame.DataArray =(byte[]) _imageLastFrame.Clone();
                return;
            }
            ImageSmall = DownsizeImageArray(Frame.DataArray);
            ImageReference = AdvancedBackgroundExtraction();
            CreateBlurMask();
            ApplyMask();
            PrepareForNextFrame();
        }

        /// <summary>
        /// Updates the background BackMem as a running average with weight 1/N and returns it as
        /// bytes, where N is _advancedBgExtractionBufferSize. A frame with timestamp 0 resets N to
        /// 20. Otherwise N moves toward a target of duration * 1000 / gap between frames.
        /// </summary>
        private byte[] AdvancedBackgroundExtraction()
        {
            if (Frame.TimeStamp == 0)
            {
                _advancedBgExtractionBufferSize = 20;
            }
            else
            {
                // The gap is taken as an absolute value and raised to at least 1, so the division
                // below never divides by zero.
                long deltaTime = Math.Abs(Frame.TimeStamp - _lastTimeStampFormBackgroundExtraction);
                if (deltaTime == 0)
                {
                    deltaTime = 1;
                }
                long privacyDurationInMs = LookUpDuration(Frame.PrivacyMask.PrivacyDuration);
                // For example, duration setting 1 gives 50, and a 40 ms gap then gives 50*1000/40
                // = 1250.
                var timeScale = (int)((privacyDurationInMs * 1000) / deltaTime);
                // N changes only when the target lies outside N plus or minus 10%. With N = 20,
                // targets from 18 to 22 leave it alone. A target of 1250 moves it halfway, to
                // (1250 + 20) / 2 = 635, then to 942.5, closing in over later frames.
                if (timeScale  < _advancedBgExtractionBufferSize - _advancedBgExtractionBufferSize/10 || timeScale > _advancedBgExtractionBufferSize + _advancedBgExtractionBufferSize/10)
                {
                    if (_checkTimeout.IsDelayTimeOver("AdvancedBackgroundExtraction",0))
                    {
                        string text = "BGExtraction virtual Framebuffer changed from: " + _advancedBgExtractionBufferSize + 
                        " to " + ((timeScale + _advancedBgExtractionBufferSize)/2f) + " : " + deltaTime + "; " + privacyDurationInMs  + "; " + timeScale + " ***accessc count: " + _checkTimeout.GetDelayTimeCount("AdvancedBackgroundExtraction");
                        Log.Debug("AdvancedBackgroundExtraction", text);
                    }

                    _advancedBgExtractionBufferSize = (timeScale + _advancedBgExtractionBufferSize)/2f;
                    // N is kept at 2 or more, so a new frame never gets more than half the weight.
                    if (_advancedBgExtractionBufferSize < 2)
                    {
                        _advancedBgExtractionBufferSize = 2;
                    }
                }
            }
            _lastTimeStampFormBackgroundExtraction = Frame.TimeStamp;

            // The background starts as 128 everywhere and takes its size from the first downsized
            // frame.
            if (BackMem == null)
            {
                BackMem = new float[ImageSmall.Length];
                for (int n = 0; n < ImageSmall.Length; n++)
                {
                    BackMem[n] = 128;
                }
            }
            for (int n = 0; n < BackMem.Length; n++)
            {
                // For example, N = 20, background 128 and pixel 228 give (128*19 + 228) / 20 =
                // 133.
                float  temp = (BackMem[n] * (_advancedBgExtractionBufferSize -1)  + ImageSmall[n])/_advancedBgExtractionBufferSize;
                BackMem[n] = temp;
            }
            return FloatAsByte(BackMem);
        }

        /// <summary>
        /// Keeps a copy of the processed frame data and its timestamp for the skip test and for
        /// reuse on skipped frames. The buffer is reallocated only when it is missing or has a
        /// different length.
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
            Array.Copy(Frame.DataArray,0,_imageLastFrame,0, Frame.DataArray.Length);
            _lastFrameTime = Frame.TimeStamp;
        }

        /// <summary>
        /// Casting truncates, for example 133.9 becomes 133. Averages of bytes and 128 stay within
        /// 0 to 255.
        /// </summary>
        private byte[] FloatAsByte(float[] data)
        {
            var byteData = new byte[data.Length];
            for (int x = 0; x < data.Length; x++)
            {
                byteData[x] = (byte)data[x];
            }
            return byteData;
        }

        /// <summary>
        /// Lower settings give larger thresholds: 0 gives 40, 1 gives 20, 2 gives 10, and anything
        /// else gives 20.
        /// </summary>
        protected override int GetSensibility()
        {
            int thresholdReusltingImage = 20;
            switch (Frame.PrivacyMask.PrivacySensibility)
            {
                case 0:
                    thresholdReusltingImage = 40;
                    break;

                case 1:
                    thresholdReusltingImage = 20;
                    break;

                case 2:
                    thresholdReusltingImage = 10;
                    break;

                default:
                    thresholdReusltingImage = 20;
                    break;
            }
            return thresholdReusltingImage;
        }

        /// <summary>
        /// Size setting 0 gives 80, 1 gives 40, 2 gives 20, and anything else gives 30.
        /// </summary>
        protected override int GetGranularity()
        {
            int size = 60;
            switch (Frame.PrivacyMask.PrivacySize)
            {
                case 0:
                    size = 80;
                    break;

                case 1:
                    size = 40;
                    break;

                case 2:
                    size = 20;
                    break;

                default:
                    size = 30;
                    break;
            }

            return size;
        }

        /// <summary>
        /// Maps duration setting 0, 1 and 2 to 5, 50 and 100, and any other value to 50.
        /// </summary>
        private int LookUpDuration(int sliderSize)
        {
            int advancedBgBufferSize = 50;
            switch (sliderSize)
            {
                case 0:
                    advancedBgBufferSize = 5;
                    break;

                case 1:
                    advancedBgBufferSize = 50;
                    break;

                case 2:
                    advancedBgBufferSize = 100;
                    break;

                default:
                    advancedBgBufferSize = 50;
                    break;
            }
            return advancedBgBufferSize;
        }

        /// <summary>
        /// A frame is skipped only if one was processed before and the data length matches. Its
        /// timestamp must also lie within 200 ms of that frame for 700000 pixels or more, or within
        /// 75 ms for fewer. For example, 1280x720 = 921600 pixels uses 200 ms, and 640x480 = 307200
        /// uses 75 ms.
        /// </summary>
        private bool IsItTimeToProcessNextFrame()
        {
            bool result = true;
            if (_imageLastFrame != null)
            {
                if (Frame.Width*Frame.Height >= 700000)
                {
                    if (Math.Abs(Frame.TimeStamp - _lastFrameTime) < 200 && _imageLastFrame.Length == Frame.DataLength)
                    {
                        result = false;
                    }
                } 
                else
                {
                    if (Math.Abs(Frame.TimeStamp - _lastFrameTime) < 75 && _imageLastFrame.Length == Frame.DataLength)
                    {
                        result = false;
                    }
                }
            }
              return result;
        }
    }
}
