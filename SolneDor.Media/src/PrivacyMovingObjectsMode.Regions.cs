/*
 * Masks moving objects by keeping a running-average background of downsized frames and handing it
 * to the inherited mask steps as the reference image. Each processed frame updates the average,
 * builds the blur mask and applies it, then keeps a copy of the frame data. Frames that arrive too
 * soon after the last processed one are not analysed; they get that kept copy instead. The
 * averaging length adapts to the frame interval and the mask's duration setting.
 */
using System;
using System.Diagnostics;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;

namespace SolneDor.Media
{
    public class PrivacyMovingObjectsMode : PrivacyMotionScrambling
    {
        static PrivacyMovingObjectsMode()
        {
            Log = LoggerFactory.GetLogger(typeof(PrivacyMovingObjectsMode));
        }

        #region APPLY_PRIVACY_MASKING

        /// <summary>
        /// The steps run in a fixed order: downsizing fills ImageSmall, which the background
        /// average reads, and PrepareForNextFrame runs last so it stores the masked data.
        /// </summary>
        public override void ApplyPrivacyMasking(ref MediaFrame currentFrame)
        {
            
            Frame = currentFrame;

            if (IsItTimeToProcessNextFrame() == false)
            {
                // A skipped frame gets a clone of the last processed output, so the caller never
                // sees an unmasked frame and the stored copy stays untouched.
                currentFrame.DataArray = (byte[]) imageLastFrame.Clone();
                return;
            }

            ImageSmall = DownsizeImageArray(Frame.DataArray);
            ImageReference = AdvancedBackgroundExtraction();
            CreateBlurMask();
            ApplyMask();
            PrepareForNextFrame();
        }
        #endregion

        #region ADVANCED_BACKGROUND_EXTRACTION

        /// <summary>
        /// Updates BackMem, a per-pixel float running average over about
        /// AdvancedBGExtractionBufferSize frames, and returns it as bytes for ImageReference.
        /// </summary>
        private byte[] AdvancedBackgroundExtraction()
        {
            if (Frame.TimeStamp == 0)
            {
                // A zero timestamp resets the averaging length to 20 frames.
                AdvancedBGExtractionBufferSize = 20; // frame count
            }
            else
            {
                long newCalculatedFrameBufferTimeDeltaMilliSec = Math.Abs(Frame.TimeStamp - LastTimeStampFormBackgroundExtraction);
                if (newCalculatedFrameBufferTimeDeltaMilliSec == 0)
                {
                    // Clamping a zero interval to 1 ms avoids a division by zero in the next
                    // calculation.
                    newCalculatedFrameBufferTimeDeltaMilliSec = 1;
                }
                long privacyMaskDurationSec = LookUpDuration(Frame.PrivacyMask.PrivacyDuration);
                // Target frame count is duration divided by frame interval, e.g. 50 s at 40 ms
                // gives 50*1000/40 = 1250.
                int newCalculatedFrameBuffer = (int)(privacyMaskDurationSec * 1000 / newCalculatedFrameBufferTimeDeltaMilliSec);


                // Only targets outside a 10% band trigger a change; with a size of 20 the band is
                // 18 to 22.
                if (newCalculatedFrameBuffer < AdvancedBGExtractionBufferSize - (AdvancedBGExtractionBufferSize / 10) ||
                    newCalculatedFrameBuffer > AdvancedBGExtractionBufferSize + (AdvancedBGExtractionBufferSize / 10))
                {
                    if (CheckTimeout.IsDelayTimeOver("AdvancedBackgroundExtraction"))
                    {
                        string logmessage = string.Format(
                            "BGExtraction virtual Framebuffer changed from: {0} to {1} : {2}; {3}; {4} ***accessc count: {5}",
                            AdvancedBGExtractionBufferSize,
                            (newCalculatedFrameBuffer + AdvancedBGExtractionBufferSize) / 2,
                            newCalculatedFrameBufferTimeDeltaMilliSec,
                            privacyMaskDurationSec,
                            newCalculatedFrameBuffer,
                            CheckTimeout.GetDelayTimeCount("AdvancedBackgroundExtraction"));

                        Log.Debug("AdvancedBackgroundExtraction", logmessage);
                    }

                    // Moves halfway toward the target so the size settles gradually, e.g. (1250 +
                    // 20) / 2 = 635.
                    AdvancedBGExtractionBufferSize = (newCalculatedFrameBuffer + AdvancedBGExtractionBufferSize) / 2;

                    if (AdvancedBGExtractionBufferSize < 2)
                    {
                        AdvancedBGExtractionBufferSize = 2; // don't go below
                    }
                }
            }

            LastTimeStampFormBackgroundExtraction = Frame.TimeStamp;


            // The buffer is sized from the first downsized frame and starts at mid-grey.
            if (BackMem == null)
            {
                BackMem = new float[ImageSmall.Length];
                for (int i = 0; i < ImageSmall.Length; i++)
                {
                    // grey background to start with
                    BackMem[i] = (float)128.0;
                }
            }

            for (int i = 0; i < BackMem.Length; i++)
            {
                // With size 20, old 128 and pixel 228: (128*19 + 228) / 20 = 133. Each step mixes
                // old value and byte input, so results stay within 0 to 255.
                float newBackMem = (BackMem[i] * (AdvancedBGExtractionBufferSize - 1) +
                                    ImageSmall[i]) / AdvancedBGExtractionBufferSize;
                BackMem[i] = newBackMem;
            }

            byte[] result = FloatAsByte(BackMem);
            return result;
        }

        #endregion


        #region PREPARE_FOR_NEXT_FRAME

        /// <summary>
        /// Keeps a copy of the frame data for skipped frames, reallocating only when the length
        /// changes, and records the timestamp for the timing check.
        /// </summary>
        private void PrepareForNextFrame()
        {
            if (imageLastFrame == null)
            {
                imageLastFrame = new byte[Frame.DataArray.Length];
            }
            else if (imageLastFrame.Length != Frame.DataArray.Length)
            {
                imageLastFrame = new byte[Frame.DataArray.Length];
            }

            Array.Copy(Frame.DataArray, 0, imageLastFrame, 0, Frame.DataArray.Length);

            lastFrameTime = Frame.TimeStamp;
        }
        #endregion
        #region APPLICATION SPECIFIC METHODS


        /// <summary>
        /// The cast truncates, so 133.9 becomes 133.
        /// </summary>
        private byte[] FloatAsByte(float[] data)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)data[i];
            }
            return result;
        }

        #endregion

        #region ABSTRACT_BACKGROUND_OVERRIDE

        /// <summary>
        /// Sensibility setting 0, 1 and 2 map to 40, 20 and 10; any other value gives 20.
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
        /// Size setting 0, 1 and 2 map to 80, 40 and 20; any other value gives 30, not the initial
        /// 60.
        /// </summary>
        protected override int GetGranularity()
        {
            int size = 60;

            switch (Frame.PrivacyMask.PrivacySize)
            {
                case 0: size = 80; break;
                case 1: size = 40; break;
                case 2: size = 20; break;
                default: size = 30; break;
            }
            return size;
        }

        /// <summary>
        /// Returns the averaging duration in seconds that the background extraction multiplies by
        /// 1000.
        /// </summary>
        private int LookUpDuration(int sliderSize)
        {
            int duration;
            switch (sliderSize)
            {
                case 0: duration = 5; break;
                case 1: duration = 50; break;
                case 2: duration = 100; break;
                default: duration = 50; break;
            }

            return duration;
        }
        #endregion

        #region REDUCE_CPU_USAGE
        /// <summary>
        /// The first frame is always processed. Later frames are skipped if they come within 200 ms
        /// (large frames) or 75 ms of the last processed one, unless the data length changed.
        /// </summary>
        private bool IsItTimeToProcessNextFrame()
        {
            bool isItTime = true;
            if (imageLastFrame != null) // not the first frame
            {
                // 1280 x 720 = 921600 pixels uses the 200 ms window; 640 x 480 = 307200 uses 75
                // ms.
                if ((Frame.Width * Frame.Height) >= 700000)
                    // bigger than HDReady
                {
                    if (Math.Abs(Frame.TimeStamp - lastFrameTime) < 200 && imageLastFrame.Length == Frame.DataLength)
                    {
                        isItTime = false;
                    }
                }
                else
                {
                    if (Math.Abs(Frame.TimeStamp - lastFrameTime) < 75 && imageLastFrame.Length == Frame.DataLength)
                    {
                        isItTime = false;
                    }
                }
            }
            return isItTime;
        }
        #endregion        
    }
}
