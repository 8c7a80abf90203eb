/*
 * Holds the steps of a tampering check. An image is reduced to edges and smoothed, then averaged
 * into a reference. A frame is compared with that reference, and the resulting count from
 * CompareImages is tested against ThresholdValue. Several methods change the array they are given
 * and return that same array. The float average buffer persists between calls until Reset clears
 * it together with the image counter.
 */
namespace SolneDor.Media
{
    public class TamperingDetection
    {
        public int ThresholdValue { get; set; }

        private float[] _backMem;

        public int NumberOfImagesForReferenceImageCreation;


        /// <summary>
        /// The array is converted and edge-filtered in place, so the caller's buffer holds the
        /// result.
        /// </summary>
        public byte[] CreateEdgeImage(byte[] image, int width, int height)
        {
            ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(image, width, height);
            ImageProcessing.EdgeDetectDifference(image, 50, width, height);
            return image;
        }

        /// <summary>
        /// Dilating into a temporary buffer and then eroding back into input is a morphological
        /// closing. The buffer assumes three bytes per pixel.
        /// </summary>
        public byte[] DilateAndErode(byte[] input, int width, int height)
        {
            byte[] smoothed = new byte[width * height * 3];
            ImageProcessing.Dilate3x3(input, smoothed, width, height, Base.ImageType.RGBImage);
            ImageProcessing.Erode3x3(smoothed, input, width, height, Base.ImageType.RGBImage);
            return input;
        }
        // return the average image
        public byte[] BackgroundExtraction(byte[] source, int width, int height)
        {
            // The buffer holds three floats per pixel and is replaced when the image size changes,
            // which drops the previous average.
            if (_backMem == null || _backMem.Length != width * height * 3)
            {
                _backMem = new float[width * height * 3];
            }
            return ImageProcessing.BackgroundExtraction(ref _backMem, ref NumberOfImagesForReferenceImageCreation,
                ref source);
        }

        public void Analyze(byte[] source, byte[] reference, int width, int height, long maxDivergence,
            out int diffCount)
        {
            diffCount = ImageProcessing.CompareImages(source, reference, maxDivergence, true);
        }

        public void Reset()
        {
            _backMem = null;
            NumberOfImagesForReferenceImageCreation = 0;
        }

        

        //Método que chequeia si la imagen está tapeada
        public bool CheckNumberOfPixelLessThan(int diffCount)
        {
            // With a threshold of 500, counts of 500 and 120 return true and 501 returns false.
            if (diffCount <= ThresholdValue)
            {
                return true;
            }
            return false;
        }
    }
}
