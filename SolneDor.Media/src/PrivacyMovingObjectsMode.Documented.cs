using System;
using System.Drawing;

using SolneDor.Base;

namespace SolneDor.Media
{
    /// <summary>
    /// This class implements the Moving Objects Mode that uses
    /// the background extraction and lightmask pervacy masking 
    /// technique, to mask objects that move or change in the light. 
    /// 
    /// The module handles the pixel data as gray images. To optimize 
    /// the processing time smaller size versions of the original 
    /// input image are processed.
    /// </summary>
    public class PrivacyMovingObjectsMode : PrivacyMotionScrambling
    {
        static PrivacyMovingObjectsMode()
        {
            Log = LoggerFactory.GetLogger(typeof(PrivacyMovingObjectsMode));
        }

        // *********************************************************************
        // Methods:
        // *********************************************************************

        /// <summary>
        /// Main entry point to pass an image and scramble areas of movement.
        /// </summary>
        public override void ApplyPrivacyMasking(ref MediaFrame currentFrame)
        {
            Frame = currentFrame;

            // Pprocess a frame only if the previous frame is old enough!
            if (IsItTimeToProcessNextFrame() == false)
            {
                // Skipped frames reuse the last masked output, so the viewer never sees an
                // unmasked frame between processing steps.
                currentFrame.DataArray = (byte[])imageLastFrame.Clone();
                return;
            }

            // Background and mask work run on the downsized gray image to keep processing time
            // low.
            ImageSmall = DownsizeImageArray(Frame.DataArray);

            ImageReference = AdvancedBackgroundExtraction();

            CreateBlurMask();
            ApplyMask();

            PrepareForNextFrame();
        }


        /// <summary>
        /// Extract the "permanent" background image from the image stream.
        /// </summary>
        /// <returns>Background image</returns>
        private byte[] AdvancedBackgroundExtraction()
        {
            // 1.) First perform a validation and correction if needed of the background extraction ring buffer:

            // Get the time that has passed between the two frames:
            if (Frame.TimeStamp == 0)
            {
                // Frame Rate is 20 fps for new cameras
                AdvancedBGExtractionBufferSize = 20.0f;
            }
            else
            {
                // Absolute value keeps the buffer size positive even if timestamps go backwards.
                long differenceFromLastProcessedFrame = Math.Abs(Frame.TimeStamp - LastTimeStampFormBackgroundExtraction);

                // Guards against division by zero when two frames carry the same timestamp.
                if (differenceFromLastProcessedFrame == 0)
                    differenceFromLastProcessedFrame = 1;


                // Check if we get values in the expected area: (10%)


                long validTimeFrom = LookUpDuration(Frame.PrivacyMask.PrivacyDuration);
                
                // calculate the number of frames that this duration is processed with:
                int currentBGExtractionBufferSize = (int)(validTimeFrom * 1000 / differenceFromLastProcessedFrame);

                

                // Check if we are out of the old defined Buffer Size with a toleranze of 10%:

                if (currentBGExtractionBufferSize < AdvancedBGExtractionBufferSize - (AdvancedBGExtractionBufferSize / 10) ||
                    currentBGExtractionBufferSize > AdvancedBGExtractionBufferSize + (AdvancedBGExtractionBufferSize / 10))
                {
                    // Only log if the hysteresis time is over:
                    if (CheckTimeout.IsDelayTimeOver("AdvancedBackgroundExtraction", 0))
                        Log.Debug("AdvancedBackgroundExtraction", "BGExtraction virtual Framebuffer changed from: " + AdvancedBGExtractionBufferSize + " to " + (currentBGExtractionBufferSize + AdvancedBGExtractionBufferSize) / 2 + " : " + differenceFromLastProcessedFrame + "; " + validTimeFrom + ";" + currentBGExtractionBufferSize + "  *** access count:" + CheckTimeout.GetDelayTimeCount("AdvancedBackgroundExtraction"));

                    // Moves halfway to the new size instead of jumping, so a single irregular
                    // frame interval only partly changes the learning rate.
                    AdvancedBGExtractionBufferSize = (currentBGExtractionBufferSize + AdvancedBGExtractionBufferSize) / 2;

                    // Min. 
                    if (AdvancedBGExtractionBufferSize < 2.0f)
                        AdvancedBGExtractionBufferSize = 2.0f;
                }
            }

            // Stored for the next call's frame interval, also on the fixed 20 fps path.
            LastTimeStampFormBackgroundExtraction = Frame.TimeStamp;

            // Get here the corrected backbground buffer length! --> AdvancedBGExtractionBufferSize!

            if (BackMem == null)
            {
                // A mid-gray start means the whole picture differs from the background at first
                // and is masked until the average settles.
                BackMem = new float[ImageSmall.Length];
                for (int i = 0; i < ImageSmall.Length; i++)
                {
                    BackMem[i] = 128f;
                }
            }

            for (int i = 0; i < BackMem.Length; i++)
            {
                // Running average over AdvancedBGExtractionBufferSize frames. Example: buffer 20,
                // old 128, pixel 148 gives (128 * 19 + 148) / 20 = 129.
                float min = (BackMem[i] * (AdvancedBGExtractionBufferSize - 1) + ImageSmall[i]) / AdvancedBGExtractionBufferSize;
                BackMem[i] = min;
            }

            return FloatAsByte(BackMem);
        }

        /// <summary>
        /// Prepare local varibales for the next iteration. 
        /// </summary>
        private void PrepareForNextFrame()
        {
            // Reallocated when the frame size changes, so the copy below never overruns.
            if (imageLastFrame == null)
                imageLastFrame = new byte[Frame.DataArray.Length];
            else if (imageLastFrame.Length != Frame.DataArray.Length)
                imageLastFrame = new byte[Frame.DataArray.Length];

            Array.Copy(Frame.DataArray, 0, imageLastFrame, 0, Frame.DataArray.Length);

            lastFrameTime = Frame.TimeStamp;
        }


        /// <summary>
        /// Convert a float array into a byte array. 
        /// </summary>
        /// <param name="data">Float array.</param>
        /// <returns>Byte equivalent of the flaot array.</returns>
        private byte[] FloatAsByte(float[] data)
        {
            byte[] byteData = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // The cast truncates; background values stay within 0 to 255 because they are
                // averages of byte pixels.
                byteData[i] = (byte)data[i];
            }
            return byteData;
        }

    #region Get Properties

        protected override int GetSensibility()
        {
            // preconfigured values:
            int masksensibility = 20;

            // A higher index gives a lower value; 1 and unknown values share the default of 20.
            switch (Frame.PrivacyMask.PrivacySensibility)
            {
                case 0:
                    masksensibility = 40;
                    break;

                case 1:
                    masksensibility = 20;
                    break;

                case 2:
                    masksensibility = 10;
                    break;

                default:
                    masksensibility = 20;
                    break;
            }

            return masksensibility;
        }


        protected override int GetGranularity()
        {
            // preconfigured values:
           int maskTileSize = 60;

           // Larger setting index gives smaller tiles; unknown values use 30, which none of the
           // listed cases produce.
           switch (Frame.PrivacyMask.PrivacySize)
              {
                  case 0:
                      maskTileSize = 80;           
                      break;
  
                  case 1:
                      maskTileSize = 40;           
                      break;
  
                  case 2:
                      maskTileSize = 20;           
                      break;
  
                  default:
                      maskTileSize = 30;           
                      break;
            }

            return maskTileSize;      
        }


        /// <summary>
        /// Look up the Duration from the duration.
        /// </summary>
        /// <param name="sliderSize">Slider position</param>
        /// <returns></returns>
        private int LookUpDuration(int sliderSize)
        {
            int arrayItem = 50;

            // look up duration:
            switch (sliderSize)
            {
                case 0:
                    arrayItem = 5;
                    break;

                case 1:
                    arrayItem = 50;
                    break;

                case 2:
                    arrayItem = 100;
                    break;

                default:
                    arrayItem = 50;
                    break;
            }

            return arrayItem;
        }


        private bool IsItTimeToProcessNextFrame()
        {  // two conditions must be expected to process on a certain level the next frame (default 15fps):
            bool processFrame = true;


           // The first frame always gets processed, since there is no previous output to reuse.
           if (imageLastFrame != null)
           {
               // high resolution
               // 5fps: 200 - 15fps: 75
               if (Frame.Width * Frame.Height >= 700000)
               {
                   if (Math.Abs(Frame.TimeStamp - lastFrameTime) < 200)
                       if (imageLastFrame.Length == Frame.DataLength)
                           processFrame = false;
               }
               else
               {
                   if (Math.Abs(Frame.TimeStamp - lastFrameTime) < 75 && imageLastFrame.Length == Frame.DataLength)
                       processFrame = false;
               }
           }

            return processFrame;
        }

    #endregion

    }
}
