/*
 * Compares each frame with a stored background image and turns the per-channel differences into a
 * one-byte-per-pixel difference map. It also provides 3x3 dilation and erosion passes over
 * one-byte-per-pixel data, plus a result record for a motion region. Each filter keeps its own
 * scratch FilterImage, which Apply rebuilds through Init whenever the incoming frame's width or
 * height differs from it. DifferenceFilter returns a new image over its scratch buffer. The
 * dilation and erosion filters instead copy their scratch result back into the frame they were
 * given and return that same object. MotionDetectionResult carries one region's outcome and can
 * copy it into a TrackingDataMotionDetectionRegion.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class MotionDetectionResult
    {

        #region Fields (4) 

        public bool OverThreshold;
        public long RegionID;
        public double Threshold;

        public float Value;
        public string NameOfRegion = string.Empty;
        #endregion Fields 

        #region Constructors (3) 

        public MotionDetectionResult()
        {
        }

        public MotionDetectionResult(bool over)
        {
            OverThreshold = over;
        }

        public MotionDetectionResult(bool over, float value)
        {
            OverThreshold = over;
            Value = value;
        }

        #endregion Constructors 

        #region Methods (1) 

        /// <summary>
        /// Copies the stored fields into a new tracking record, with Value becoming Ratio;
        /// OverThreshold is not carried over.
        /// </summary>
        public TrackingDataMotionDetectionRegion GetTrackingData()
        {
            TrackingDataMotionDetectionRegion tdmdr = new TrackingDataMotionDetectionRegion();
            tdmdr.Ratio = Value;
            tdmdr.RegionID = RegionID;
            tdmdr.RegionName = NameOfRegion;
            tdmdr.Threshold = Threshold;
            return tdmdr;
        }

        #endregion Methods 
    }

    public class DifferenceFilter : Filter
    {

        #region Fields (3) 
        /// <summary>
        /// Reference image each frame is compared with; its NumberOfChannels sets the stride used
        /// when reading the diff below.
        /// </summary>
        public FilterImage BackgroundImage;
        public DistanceType DistanceMeasurement;
        public FilterImage ResultImage;
        #endregion Fields 


        public DifferenceFilter(DistanceType distanceMeasurement, FilterImage backgroundImage)
        {
            DistanceMeasurement = distanceMeasurement;
            BackgroundImage = backgroundImage;
        }

        #region Methods (3) 
        // Public Methods (3) 

        public void Init(int width, int height, int numberOfChannels)
        {
            // Always one channel, whatever numberOfChannels says, since the map holds a single
            // difference per pixel.
            ResultImage = new FilterImage(width, height, 1);
        }

        public FilterImage Apply(FilterImage filterImage)
        {
            // The buffer is rebuilt only when width or height changes, so same-sized frames reuse
            // it.
            if ((ResultImage == null) || (ResultImage.Width != filterImage.Width) ||
                (ResultImage.Height != filterImage.Height))
            {
                Init(filterImage.Width, filterImage.Height, 1);
            }

            // The diff is taken in place on a copy, so the frame keeps its pixels. It gets
            // BackgroundImage's channel count, not the frame's, so both images must share one layout
            // and length. Each pixel of ResultImage gets the largest difference of its channels.
            byte[] imageData = (byte[])filterImage.ImageData.Clone();
            ImageProcessing.DiffImageFast(BackgroundImage.ImageData, imageData, BackgroundImage.NumberOfChannels);
            int channels = BackgroundImage.NumberOfChannels;
            // The loop runs Width*Height times; with three channels, pixel 2 reads the differences
            // at bytes 6, 7 and 8 of the diffed copy.
            for (int i = 0; i < ResultImage.ImageData.Length; i++)
            {
                byte difference = 0;
                for (int c = 0; c < channels; c++)
                {
                    difference = Math.Max(difference, imageData[i * channels + c]);
                }
                ResultImage.ImageData[i] = difference;
            }

            // The returned image wraps ResultImage's array rather than a copy, so the next Apply
            // overwrites what earlier callers hold.
            return new FilterImage(ResultImage.ImageData, filterImage.Width, filterImage.Height, 1);
        }
        // Public Methods (3) 

        public void Apply(FilterImage source, FilterImage destination)
        {
            throw new NotImplementedException();
        }

        #endregion Methods 
    }

    public class DilationFilter : Filter
    {
        #region Fields

        private FilterImage _resultImage;

        #endregion

        #region Methods

        #region Public Methods

        public void Init(int width, int height, int numberOfChannels)
        {
            _resultImage = new FilterImage(width, height, 1);
        }

        public FilterImage Apply(FilterImage filterImage)
        {
            // The scratch buffer is reallocated only on a size change, so frames of equal size
            // reuse it.
            if ((_resultImage == null) || (_resultImage.Width != filterImage.Width) || (_resultImage.Height != filterImage.Height))
            {
                Init(filterImage.Width, filterImage.Height, 1);
            }

            // Called with ImageType.Grayscale, as the scratch buffer holds one byte per pixel.
            ImageProcessing.Dilate3x3(filterImage.ImageData, _resultImage.ImageData, filterImage.Width,
                filterImage.Height, ImageType.Grayscale);

            // Copies Width*Height bytes back into the frame, so the input is changed in place; if
            // the frame has more bytes than that, the remaining bytes keep their old values.
            _resultImage.CopyDataTo(filterImage);
            return filterImage;
        }

        public void Apply(FilterImage source, FilterImage destination)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }

    public class ErosionFilter : Filter
    {
        #region Fields

        private FilterImage _resultImage;

        #endregion

        #region Methods

        #region Public Methods

        public void Init(int width, int height, int numberOfChannels)
        {
            _resultImage = new FilterImage(width, height, 1);
        }

        public FilterImage Apply(FilterImage filterImage)
        {
            if ((_resultImage == null) || (_resultImage.Width != filterImage.Width) ||
                (_resultImage.Height != filterImage.Height))
            {
                Init(filterImage.Width, filterImage.Height, 1);
            }

            // Follows the same scratch-and-copy-back flow as the dilation filter, with a 3x3
            // erosion as the operation.
            ImageProcessing.Erode3x3(filterImage.ImageData, _resultImage.ImageData, filterImage.Width, filterImage.Height, ImageType.Grayscale);

            _resultImage.CopyDataTo(filterImage);
            return filterImage;
        }

        public void Apply(FilterImage source, FilterImage destination)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
