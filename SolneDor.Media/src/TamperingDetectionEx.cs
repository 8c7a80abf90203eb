/*
 * Detects camera tampering by comparing edge images against a learned background.
 * CreateTamperingBgImage turns each frame into a levelled edge image and folds it into a running
 * background copied to ReferenceImage. When the count reaches NumberOfBGImages, the reference is
 * fixed and its white pixels are counted. AnalyzeImages then picks the relative Case1 test or the
 * absolute Case2 test, and Reset starts learning over.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Media.Camera;

namespace SolneDor.Media
{
    /// <summary>
    /// umgehäuste TamperingDetection()-Methods
    /// </summary>
    public class TamperingDetectionEx
    {
        #region private members

        /// <summary>
        /// Pixel count that stands for one percent of the frame in Case2. The value 780 applies
        /// until a background is fixed; after that it becomes width*height/100.
        /// </summary>
        private int _pixelCountOnePercent = 780;

        private const int NumberOfBGImages = 20;
        /// <summary>
        /// Running background accumulator holding three floats per pixel, passed by reference to
        /// ImageProcessing.BackgroundExtraction.
        /// </summary>
        private float[] _backMem;
        #endregion

        #region public properties
        public byte[] ReferenceImage;
        private int _referenceImgCountProcessedImages;

        public int CountPixelRefImage;
        public bool TamperingThresholdChanged;
        #endregion

        #region Tampering Detection TEST

        #region algo   calculation public, because handled from the overlaymanager
        public const int LevelThreshold = 64;
        #endregion algo

        public int Threshold { get; set; }
        public double DiffPixelCountPercent = 0.0;

        #region public methods EDGE
        /// <summary>
        /// Works on a copy, so the caller's array is left unchanged, and returns null for a null or
        /// empty image. With fastMode the BGR-to-grey step is skipped, so the edge and level steps
        /// see the bytes as passed.
        /// </summary>
        public byte[] GetEdgeImageNormalized(byte[] image, int width, int height, PixelValueType valueType, bool fastMode)
        {
            if (image == null || image.Length < 1)
            {
                return null;
            }

            byte[] edgeImage = new byte[image.Length];
            image.CopyTo(edgeImage, 0);
            //3 Channels (Blue, Green, Red) -> 1 Y Channel
            if (!fastMode)
            {
                ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(edgeImage, width, height);
            }
            ImageProcessing.EdgeDetectDifference(edgeImage, 50, width, height);

            ImageProcessing.NormalizeAndLevelImage(edgeImage, valueType, LevelThreshold, width, height);

            return edgeImage;
        }
        #endregion public methods EDGE

        #region public methods AGGREGATION
        public bool CreateTamperingBgImage(byte[] imageArray, int videoWidth, int videoHeight, bool useFastMode)
        {
            if (_referenceImgCountProcessedImages <= NumberOfBGImages)
            {
                byte[] EdgeImage = GetEdgeImageNormalized(imageArray, videoWidth, videoHeight, PixelValueType.PixelValue_Triple, useFastMode);

                // Reallocated when the edge image size differs, for example after a resolution
                // change, so the copy below fits.
                if (ReferenceImage == null || ReferenceImage.Length != EdgeImage.Length)
                {
                    ReferenceImage = new byte[EdgeImage.Length];
                }

                BackgroundExtraction(EdgeImage, videoWidth, videoHeight).CopyTo(ReferenceImage, 0);

                //sobald genug Bilder da sind, setze den Hintergrund fix 
                //(dann createTamperingBgImage nicht mehr aufrufen!)
                if (_referenceImgCountProcessedImages >= NumberOfBGImages)
                {
                    // The reference is levelled with the same LevelThreshold used for the edge
                    // images, and its white pixels then become CountPixelRefImage.
                    ImageProcessing.ConvertLevelOperation(ReferenceImage, LevelThreshold);

                    int _countPixelRefImage = 0;
                    _countPixelRefImage = ImageProcessing.CountWhitePixel(ReferenceImage);
                    CountPixelRefImage = _countPixelRefImage;
                    // This also clears the threshold-changed flag. The next statement sets the
                    // one-percent count from the frame size, e.g. 640x480 gives 3072 pixels.
                    TamperingThresholdChanged = false;

                    // threshold setting not dynamically
                    _pixelCountOnePercent = ((videoWidth * videoHeight) / 100);
                }
                _referenceImgCountProcessedImages++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// calls BackgroundExtraction from ImageProcessing 
        /// normally in the function AnalyseLive()
        /// </summary>
        /// <param name="source">the input image, which current reference image will be combined with</param>
        /// <param name="width">image width in pixels</param>
        /// <param name="height">image height in pixels</param>
        /// <returns>the new reference image</returns>
        public byte[] BackgroundExtraction(byte[] source, int width, int height)
        {
            // Sized for three channels per pixel, and reallocated whenever width*height changes,
            // which drops the accumulated background.
            if (_backMem == null || _backMem.Length != (width * height * 3))
            {
                _backMem = new float[width * height * 3];
            }

            // The processed-image counter is passed by reference, so the library can read and
            // change the count that CreateTamperingBgImage checks.
            return ImageProcessing.BackgroundExtraction(ref _backMem, ref _referenceImgCountProcessedImages, ref source);
            
        }

        /// <summary>
        /// AnalyseImages() used to detect tampering
        /// </summary>
        /// <remarks>
        /// calls two different TamperingDetection() code-parts, how the test-data analysis decides
        /// dependent on one of two cases
        /// </remarks>
        /// <returns>true, if tampering detected</returns>
        public bool AnalyzeImages(byte[] live, byte[] backgroundImage, out int countDiffPixel, int width, int height, out TamperingUsedAlgo tamperingCase)
        {
            countDiffPixel = 0;

            // Fewer than 50 reference white pixels selects Case2, which does not divide by
            // CountPixelRefImage.
            if (CountPixelRefImage < 50)
            {
                tamperingCase = TamperingUsedAlgo.Case2;
                return Case2(live, backgroundImage, out countDiffPixel, width, height);
            }
            else if (CountPixelRefImage >= CountPixelRefImage * Threshold / 100)
            {
                // Reached with 50 or more reference pixels. The test holds when Threshold is at
                // most 100: 1000 >= 1000*30/100 = 300 holds, while Threshold 150 gives 1000 >=
                // 1500, which fails and leads to NotClear.
                tamperingCase = TamperingUsedAlgo.Case1;
                return Case1(live, backgroundImage, out countDiffPixel, width, height);
            }
            else
            {
                tamperingCase = TamperingUsedAlgo.NotClear;
            }

            return false;
        }

        /// <summary>
        /// Takes the live white pixels left after TamperingOperationsCase1 as a percentage of the
        /// reference's. For example, 150 of 1000 gives 15.0, which is stored in
        /// DiffPixelCountPercent and signals tampering once it reaches Threshold.
        /// </summary>
        private bool Case1(byte[] live, byte[] backgroundImage, out int countPixelLiveImage, int width, int height)
        {
            live = ImageProcessing.TamperingOperationsCase1(live, backgroundImage, width, height);

            int _tmpDiffPixelCountPercent;
            countPixelLiveImage = _tmpDiffPixelCountPercent = ImageProcessing.CountWhitePixel(live);

            double _diffPixelCountPercent = (((double)_tmpDiffPixelCountPercent / CountPixelRefImage) * 100);
            DiffPixelCountPercent = _diffPixelCountPercent;
            if (_diffPixelCountPercent >= Threshold)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the live white-pixel count with Threshold percent of the one-percent count,
        /// e.g. 3072*50/100 = 1536 pixels. DiffPixelCountPercent is set to 0 because no ratio is
        /// computed.
        /// </summary>
        private bool Case2(byte[] live, byte[] backgroundImage, out int countLivePixel, int width, int height)
        {
            live = ImageProcessing.TamperingOperationsCase2(live, backgroundImage, width, height);
            int _countLivePixel;
            countLivePixel = _countLivePixel = ImageProcessing.CountWhitePixel(live);
            DiffPixelCountPercent = 0.0;

            if (_countLivePixel >= (_pixelCountOnePercent * Threshold / 100))
            {
                return true;
            }
            return false;
        }
        #endregion public methods AGGREGATION

        #endregion

        /// <summary>
        /// reset the tampering, normally in the reset() method of the image handler
        /// </summary>
        public void Reset()
        {
            // Clearing the accumulator, reference and counter makes the next
            // CreateTamperingBgImage calls learn a new background. CountPixelRefImage and the
            // one-percent count keep their old values until then.
            _backMem = null;
            ReferenceImage = null;
            _referenceImgCountProcessedImages = 0;
        }

    }
}
