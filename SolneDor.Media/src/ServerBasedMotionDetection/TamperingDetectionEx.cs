/*
 * Detects camera tampering by comparing live edge images against a reference edge image.
 * CreateTamperingBgImage must run first, once per frame, to build ReferenceImage and
 * CountPixelRefImage. AnalyzeImages then picks a comparison from those results and Threshold.
 * Reset clears the reference so that it is built again from the next frames.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media.ServerBasedMotionDetection
{
    public class TamperingDetectionEx
    {
        private const int NUMBER_OF_BACKGROUND_IMAGES = 20;
        private float[] _backMem;
        public const int LevelThreshold = 64;
        public byte[] ReferenceImage;
        private int _referenceImgCountProcessedImages = 0;
        public int CountPixelRefImage;
        public bool TamperingThresholdChanged = false;
        /// <summary>
        /// Live-pixel count for one percent of the frame, used by Case2; it keeps this value until
        /// the reference is finished, then becomes width * height / 100.
        /// </summary>
        private int _pixelCountOnePercent = 780;
        public double DiffPixelCountPercent = 0;

        public int Threshold { get; set; }

        public byte[] GetEdgeImageNormalized(byte[] image, int width, int height, bool fastMode = false)
        {
            if (image == null || image.Length < 1)
            {
                return null;
            }

            // The edge and level calls below work on this copy, so the caller's frame is left
            // unchanged; without fast mode the BGR data is first turned to grey.
            byte[] newImage = new byte[image.Length];
            image.CopyTo(newImage, 0);

            if (!fastMode)
            {
                ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(newImage, width, height);
            }
            ImageProcessing.EdgeDetectDifference(newImage, 50, width, height);
            ImageProcessing.NormalizeAndLevelImage(newImage, LevelThreshold, width, height);

            return newImage;
        }

        public bool CreateTamperingBgImage(byte[] imageArray, int videoWidth, int videoHeight, bool useFastMode = false)
        {
            // Accepts frames while the counter is 0 to 20; once it passes 20 the method returns
            // false and leaves the reference alone.
            if (_referenceImgCountProcessedImages <= NUMBER_OF_BACKGROUND_IMAGES)
            {
                byte[] edgeImage = GetEdgeImageNormalized(imageArray, videoWidth, videoHeight, useFastMode);
                if (ReferenceImage == null || ReferenceImage.Length != edgeImage.Length)
                {
                    ReferenceImage = new byte[edgeImage.Length];
                }

                BackgroundExtraction(edgeImage, videoWidth, videoHeight).CopyTo(ReferenceImage, 0);

                // On the frame where the counter is 20, the blended reference is levelled and its
                // white pixels counted. For example, at 640x480 one percent becomes 3072 pixels.
                if (_referenceImgCountProcessedImages >= NUMBER_OF_BACKGROUND_IMAGES)
                {
                    ImageProcessing.ConvertLevelOperation(ReferenceImage, LevelThreshold);
                    var countPixelCalc = ImageProcessing.CountWhitePixel(ReferenceImage);
                    CountPixelRefImage = countPixelCalc;
                    TamperingThresholdChanged = false;
                    _pixelCountOnePercent = videoWidth * videoHeight / 100;
                }

                _referenceImgCountProcessedImages++;
                return true;
            }
            return false;
        }

        public byte[] BackgroundExtraction(byte[] source, int width, int height)
        {

            // The buffer holds width * height * 3 floats and is reallocated whenever the frame
            // size changes.
            if (_backMem == null || _backMem.Length != width * height * 3)
            {
                _backMem = new float[width * height * 3];
            }

            // The counter is passed by reference, so this library call sees how many reference
            // frames have been processed.
            return ImageProcessing.BackgroundExtraction(ref _backMem, ref _referenceImgCountProcessedImages, ref source);
        }

        public bool AnalyzeImages(byte[] live, byte[] backgroundImage, out int countDiffPixel, int width, int height, out TamperingUsedAlgo tamperingCase)
        {
            countDiffPixel = 0;

            // A reference with fewer than 50 edge pixels gives too small a base for a percentage,
            // so Case2 compares against a share of the frame instead.
            if (CountPixelRefImage < 50)
            {
                tamperingCase = TamperingUsedAlgo.Case2;
                return Case2(live, backgroundImage, out countDiffPixel, width, height);
            }

            // With integer math, 1000 reference pixels and Threshold 30 give 1000 >= 300, so Case1
            // runs; Threshold 150 gives 1000 >= 1500, which is false, so NoneNeeded is returned.
            if (CountPixelRefImage >= CountPixelRefImage * Threshold / 100)
            {
                tamperingCase = TamperingUsedAlgo.Case1;
                return Case1(live, backgroundImage, out countDiffPixel, width, height);
            }


            tamperingCase = TamperingUsedAlgo.NoneNeeded;
            return false;

        }

        /// <summary>
        /// Image modification normal mode
        /// </summary>
        private bool Case1(byte[] live, byte[] backgroundImage, out int countPixelLiveImage, int width, int height)
        {
            live = ImageProcessing.TamperingOperationsCase1(live, backgroundImage, width, height);
            countPixelLiveImage = ImageProcessing.CountWhitePixel(live);
            // The live white count is taken as a percentage of the reference count: 400 of 1000
            // gives 40, which meets a Threshold of 30.
            double diffPixelCountPercent = ((double)countPixelLiveImage / (double)CountPixelRefImage * 100);
            DiffPixelCountPercent = diffPixelCountPercent;

            if (diffPixelCountPercent >= Threshold)
                return true;

            return false;
        }

        /// <summary>
        /// Image modification fast mode
        /// </summary>
        private bool Case2(byte[] live, byte[] backgroundImage, out int countLivePixel, int width, int height)
        {
            live = ImageProcessing.TamperingOperationsCase2(live, backgroundImage, width, height);
            countLivePixel = ImageProcessing.CountWhitePixel(live);
            DiffPixelCountPercent = 0;

            // For example, at 640x480 with Threshold 50, tampering is reported from 3072 * 50 /
            // 100 = 1536 white pixels.
            if (countLivePixel >= _pixelCountOnePercent * Threshold / 100)
                return true;

            return false;
        }

        /// <summary>
        /// Resets all images
        /// </summary>
        public void Reset()
        {
            _backMem = null;
            ReferenceImage = null;
            this._referenceImgCountProcessedImages = 0;
        }
    }
}
