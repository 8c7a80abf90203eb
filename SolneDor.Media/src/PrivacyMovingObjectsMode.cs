/*
 * Masks moving objects by keeping a running-average background of the downsized frame and handing
 * it to the inherited CreateBlurMask and ApplyMask as the reference image. ApplyPrivacyMasking
 * first throttles: a frame too close in time to the last processed one just gets a copy of the
 * stored data. Otherwise it downsizes the frame, updates the background, builds and applies the
 * mask, and then stores a copy of the frame data and its timestamp for the next throttle check.
 * The averaging window adapts to the timestamp gap between frames, so the buffer covers a span
 * chosen by the mask's duration setting.
 */
using System;
using System.Windows;
using SolneDor.Base;

namespace SolneDor.Media
{
    public partial class PrivacyMovingObjectsMode : PrivacyMotionScrambling
    {
        private static readonly ILogger Log;
        private readonly TimeoutService _checkTimeout = new TimeoutService();
        /// <summary>
        /// This is the averaging window in frames. It starts at 20, returns to 20 whenever a frame
        /// has timestamp 0, and is never set below 2.
        /// </summary>
        private float _advancedBgExtractionBufferSize = 20f;
        private long _lastTimeStampFormBackgroundExtraction;
        private long _lastFrameTime;
        private byte[] _imageLastFrame;
        /// <summary>
        /// Per-pixel background average, allocated on first use with the downsized image's length
        /// and filled with 128.
        /// </summary>
        private float[] BackMem;

        public PrivacyMovingObjectsMode(ref MediaFrame frame) : base(ref frame)
        {
        }

        static PrivacyMovingObjectsMode()
        {
            Log = LoggerFactory.GetLogger(typeof(PrivacyMovingObjectsMode));
        }

        public override void ApplyPrivacyMasking(ref MediaFrame currentFrame)
        {
            Frame = currentFrame;

            //Diese Prüfung ist nur zur Performanceverbesserung vorhanden !
            if (!IsItTimeToProcessNextFrame())
            {
                // Skipping only happens after a frame has been stored, so _imageLastFrame is
                // non-null here. Cloning keeps the stored buffer from being shared with the output
                // frame.
                currentFrame.DataArray = (byte[])_imageLastFrame.Clone();
                return;
            }
            
            ImageSmall = DownsizeImageArray(Frame.DataArray);
            ImageReference = AdvancedBackgroundExtraction();
            CreateBlurMask();
            ApplyMask();

            PrepareForNextFrame();
        }

        private byte[] AdvancedBackgroundExtraction()
        {
            if (Frame.TimeStamp == 0)
            {
                //wenn alter Timestamp = 0 wurde im Gridobject die Pause der Playeback aufgehoben
                _advancedBgExtractionBufferSize = 20f;
            }
            else
            {
                long deltaPlayTime = Math.Abs(Frame.TimeStamp - _lastTimeStampFormBackgroundExtraction);
                if (deltaPlayTime == 0)
                {
                    // A zero gap is clamped to 1 to avoid dividing by zero below.
                    deltaPlayTime = 1;
                }
                long deltaDesignTime = LookUpDuration(Frame.PrivacyMask.PrivacyDuration);
                // For example, duration setting 1 looks up 50, and with frames 100 apart the
                // target window is 50*1000/100 = 500.
                int newAdvancedBgExtractionBuffersize = (int)((deltaDesignTime * 1000 / deltaPlayTime));
                // The window only changes when the target falls outside ±10% of the current value,
                // for example outside 18 to 22 when it is 20.
                if (newAdvancedBgExtractionBuffersize < (_advancedBgExtractionBufferSize - _advancedBgExtractionBufferSize / 10f)   /*  -10%  */
                    || newAdvancedBgExtractionBuffersize > (_advancedBgExtractionBufferSize + _advancedBgExtractionBufferSize / 10f) /*  +10%  */ )
                {
                    if (_checkTimeout.IsDelayTimeOver("AdvancedBackgroundExtraction", 0))
                    {
                        var strLog = String.Format("BGExtraction virtual Framebuffer changed from: {0} to {1} : {2}; {3}; {4} ***accessc count: {5}",
                            _advancedBgExtractionBufferSize,
                            (newAdvancedBgExtractionBuffersize + _advancedBgExtractionBufferSize) / 2f, 
                            deltaPlayTime,
                            deltaDesignTime,
                            newAdvancedBgExtractionBuffersize,
                            _checkTimeout.GetDelayTimeCount("AdvancedBackgroundExtraction"));
                        Log.Debug("AdvancedBackgroundExtraction", strLog);
                    }
                    // The window moves halfway toward the target, for example (500 + 20) / 2 =
                    // 260, which damps jumps from uneven frame gaps.
                    _advancedBgExtractionBufferSize = (newAdvancedBgExtractionBuffersize + _advancedBgExtractionBufferSize) / 2f; 
                    if (_advancedBgExtractionBufferSize < 2)
                    {
                        _advancedBgExtractionBufferSize = 2f;
                    }
                }
            }
            // The timestamp is stored even after a reset, so the next frame measures its gap from
            // this one.
            _lastTimeStampFormBackgroundExtraction = Frame.TimeStamp;
             
            
            if (BackMem == null)
            {
                BackMem = new float[ImageSmall.Length];

                for (int i = 0; i < ImageSmall.Length; i++)
                {
                    BackMem[i] = 128;
                }

            }

            for (int i = 0; i < BackMem.Length; i++)
            {
                // This is an exponential moving average. With a window of 20, an old value of 128
                // and a pixel of 228, the result is (128*19 + 228)/20 = 133. A larger window makes
                // the background adapt more slowly.
                float backgroundNeueWert = (((BackMem[i] * (_advancedBgExtractionBufferSize - 1)) + ImageSmall[i]) / _advancedBgExtractionBufferSize);
                BackMem[i] = backgroundNeueWert;
            }

            // The cast to byte truncates, so 133.9 becomes 133. Averages of byte pixels starting
            // at 128 stay within 0 to 255.
            return FloatAsByte(BackMem);
        }

        private void PrepareForNextFrame()
        {
            // The buffer is reused and only reallocated when the frame data length changes.
            if (_imageLastFrame == null)
            {
                _imageLastFrame = new byte[Frame.DataArray.Length];
            }
            else
            {
                if (_imageLastFrame.Length != Frame.DataArray.Length)
                {
                    _imageLastFrame = new byte[Frame.DataArray.Length];
                }
            }
            Array.Copy(Frame.DataArray, 0, _imageLastFrame, 0, Frame.DataArray.Length);
            _lastFrameTime = Frame.TimeStamp;
        }

        private byte[] FloatAsByte(float[] data)
        {
            byte[] ret = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                ret[i] = (byte)data[i];
            }
            return ret;
        }

        protected override int GetSensibility()
        {
            int sensibility;
            // Setting 0 maps to 40, 1 to 20, 2 to 10, and any other value to 20.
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

        protected override int GetGranularity()
        {
            // Setting 0 maps to 80, 1 to 40 and 2 to 20. Any other value is returned unchanged, so
            // 30 gives 30.
            switch (Frame.PrivacyMask.PrivacySize)
            {
                case 0:
                    return 80;
                case 1:
                    return 40;
                case 2:
                    return 20;
                default:
                    return Frame.PrivacyMask.PrivacySize;
            }
        }

        /// <summary>
        /// Setting 0 maps to 5, 1 to 50, 2 to 100, and any other value to 50. The result scales the
        /// target window in AdvancedBackgroundExtraction.
        /// </summary>
        private int LookUpDuration(int sliderSize)
        {
            int durationCount;
            switch (sliderSize)
            {
                case 0:
                    durationCount = 5;
                    break;
                case 1:
                    durationCount = 50;
                    break;
                case 2:
                    durationCount = 100;
                    break;
                default:
                    durationCount = 50;
                    break;
            }
            return durationCount;
        }

        private bool IsItTimeToProcessNextFrame()
        {
            bool isItTimeToProcess = true;
            if (_imageLastFrame != null)
            {
                // Large frames of at least 700000 pixels (for example 1280x720 = 921600) need a
                // timestamp gap of 200 before they are processed again. Smaller ones (for example
                // 640x480 = 307200) need 75. A change in data length always forces processing.
                if ((Frame.Width * Frame.Height) >= 700000)
                {
                    if (Math.Abs(Frame.TimeStamp - _lastFrameTime) < 200 && _imageLastFrame.Length == Frame.DataLength)
                    {
                        isItTimeToProcess = false;
                    }
                }
                else
                {
                    if (Math.Abs(Frame.TimeStamp - _lastFrameTime) < 75 && _imageLastFrame.Length == Frame.DataLength)
                    {
                        isItTimeToProcess = false;
                    }
                }
            }
            return isItTimeToProcess;
        }
    }
}
