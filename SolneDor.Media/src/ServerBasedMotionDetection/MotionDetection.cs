using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SolneDor.Media.ServerBasedMotionDetection
{
    using SolneDor.Base;
    using SolneDor.Media.ServerBasedMotionDetection.VcaFilters;

    /// <summary>
    /// The motion detection.
    /// </summary>
    public partial class MotionDetection
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MotionDetection));

        private long _lastTimeStamp;
        private long _startTimeStamp;

        private int _downscaledSize = 0;

        #region --Variables
        private FilterImage _backgroundImage;

        private int _downscalingWidth = 1;
        private int _downscalingHeight = 1;
        /// <summary>
        /// Used as a divisor in RasterWidth and RasterHeight together with the downscaling factors,
        /// so none of these may be 0.
        /// </summary>
        private int _rasterCount = 10;

        private List<MotionDetectionBinaryRegionMask> _motionSensitiveMasks = new List<MotionDetectionBinaryRegionMask>();

		private Tuple<MotionDetectionResult, byte[]>[] _motionResults;

		private double[] _threshold;
		private double[] _sensitivity;

        /// <summary>
        /// Divisor of the running average. Higher values make the background adapt more slowly. It
        /// is clamped to at least 2.
        /// </summary>
        private int _backgroundWeighting = 20; // temporal background extraction
        private bool _useNewBackgroundImage = true;

		private byte[][] _motionMasksResult;
		private byte[][] _motionMasks;
        private float[] _advancedBackgroundEstImage;
		
        private DifferenceFilter _diffFilter;
		private FilterPipeline _filterPipeline;
		private Mean3x3Filter _meanFilter;
		private ThresholdFilterInPlace _thresholdFilter;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionDetection"/> class.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <param name="fastMode">
        /// The fast mode.
        /// </param>
        public MotionDetection(int width, int height, bool fastMode)
        {
            this.Width = width;
            this.Height = height;
            this._isFastMode = fastMode;

            // Starts as true so the first fast-mode frame builds the master mask and the
            // per-region arrays.
            this.MasterMaskChanged = true;
            
            // This constructor leaves the downscaling at 1, so every pixel is sampled.
            Log.Info("MotionDetection", string.Format("created MotionDetection with downscaling factor {0} and fastMode status {1}", this._downscalingWidth, this._isFastMode));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionDetection"/> class.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <param name="fastMode">
        /// The fast mode.
        /// </param>
        /// <param name="downscalinWidth">
        /// The downscalin width.
        /// </param>
        /// <param name="downscalingHeight">
        /// The downscaling height.
        /// </param>
        /// <param name="timeStamp">
        /// The time stamp.
        /// </param>
        public MotionDetection(int width, int height, bool fastMode, int downscalinWidth, int downscalingHeight, long timeStamp)
        {
            this.Width = width;
            this.Height = height;
            this._isFastMode = fastMode;

            this.MasterMaskChanged = true;
            // Step sizes used for sampling in CreateMasterMask and AdvancedBackgroundExtraction.
            // They must be positive, or those loops never end.
            this._downscalingWidth = downscalinWidth;
            this._downscalingHeight = downscalingHeight;
            this._lastTimeStamp = timeStamp;
            this._startTimeStamp = timeStamp;
            Log.Info("MotionDetection", string.Format("created MotionDetection with downscaling factor {0} {1} and fastMode status {2}", downscalinWidth, downscalingHeight, this._isFastMode));
        }


       
		public bool MasterMaskChanged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether fast mode.
        /// </summary>
        public bool FastMode
        {
			get { return this._isFastMode; }
			set { this._isFastMode = value; }
        }

        private bool _isFastMode;
	    
	    private int[] _masterMask;

		public bool InitDone;
        private bool _sawAtLeastOneMotionOnce;
	    private readonly object _lockMasterMask = new object();

        /// <summary>
        /// Gets or sets a value indicating whether quality mode.
        /// </summary>
        public bool QualityMode
        {
            get
            {
                if (this._isFastMode)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            set
            {
                if (value)
                {
                    this._isFastMode = false;
                }
                else
                {
                    this._isFastMode = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set fast mode.
        /// </summary>
        public bool SetFastMode
        {
            get
            {
                return this._isFastMode;
            }

            set
            {
                this._isFastMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// Gets the raster height.
        /// </summary>
        public int RasterHeight
        {
            get
            {
                // Example: height 480, downscaling 2 and raster count 10 give 480 / 2 / 10 = 24
                // with integer division.
                return this.Height / this._downscalingHeight / this._rasterCount;
            }
        }

        /// <summary>
        /// Gets the raster width.
        /// </summary>
        public int RasterWidth
        {
            get
            {
                return this.Width / this._downscalingWidth / this._rasterCount;
            }
        }

        /// <summary>
        /// The init.
        /// </summary>
        /// <param name="initialBackgroundImage">
        /// The initial background image.
        /// </param>
        public void Init(FilterImage initialBackgroundImage, bool isGaussEnabled)
        {
            this.Width = initialBackgroundImage.Width;
            this.Height = initialBackgroundImage.Height;
            if (isGaussEnabled)
            {
				// The initial background is blurred the same way as later frames, so blurring
				// alone does not show up as a difference.
				initialBackgroundImage.ImageData = ImageProcessing.GaussBlur(initialBackgroundImage.ImageData,initialBackgroundImage.Width, initialBackgroundImage.Height, 3, initialBackgroundImage.NumberOfChannels);
            }
			// A copy is taken so that later in-place filtering of the input does not change the
			// background.
			this._backgroundImage = initialBackgroundImage.Copy();

            // initalize filterpipeline + add relevant filters
            if (!this._isFastMode)
            {
                // The pipeline is built only in quality mode. Switching to quality mode after Init
                // builds it on the next frame.
                this.InitFilterPipeline();
            }            

            this.InitDone = true;

        }

        /// <summary>
        /// The init filter pipeline.
        /// </summary>
        private void InitFilterPipeline()
        {
            this._filterPipeline = new FilterPipeline();
			// The difference filter holds the background object itself, so background updates in
			// Apply reach it.
			this._diffFilter = new DifferenceFilter(this._backgroundImage);
			this._filterPipeline.Add(this._diffFilter);

			this._thresholdFilter = new ThresholdFilterInPlace();
			this._thresholdFilter.Regions = this._motionSensitiveMasks;
			this._thresholdFilter.MajorMask = null;
			this._filterPipeline.Add(this._thresholdFilter);

            // Dilation and then erosion close small gaps in the binary motion image.
            this._filterPipeline.Add(new DilationFilter());
            this._filterPipeline.Add(new ErosionFilter());
        }

        /// <summary>
        /// The calculate binary region masks.
        /// </summary>
        private void CalculateBinaryRegionMasks()
        {
            for (int i = 0; i < this._motionSensitiveMasks.Count; i++)
            {
                var region = this._motionSensitiveMasks[i].CorrespondingRegion;
                var tempMask = this.CalculateBinaryRegionMask(region);
                this._motionSensitiveMasks[i].Mask = tempMask;
            }
        }

        /// <summary>
        /// The calculate binary region mask.
        /// </summary>
        /// <param name="region">
        /// The region.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        private byte[] CalculateBinaryRegionMask(VideoAnalysisMotionDetectionRegion region)
        {
            // Points are relative, from 0 to 1, and are scaled to pixels with the current Width
            // and Height.
            var points = region.points;
            var regionAbs = new ObservableCollection<Point>();

            for (int k = 0; k < points.Count; k++)
            {
                var pt = points[k];
                double tempX = pt.X;
                double tempY = pt.Y;
                tempX *= this.Width;
                tempY *= this.Height;
                var absPt = new Point((int)tempX, (int)tempY);
                regionAbs.Add(absPt);
            }

            // One byte per pixel: 255 inside the polygon and 0 outside.
            byte[] tempMask = new byte[this.Width * this.Height];
            for (int k = 0; k < tempMask.Length; k++)
            {
                int x = k % this.Width;
                int y = k / this.Width;

                // The pixel grid is walked in full for every pixel, so the cost is pixel count
                // times corner count.
                if (this.IsPixelWithinPolygonArea(x, y, regionAbs.ToArray()))
                {
                    tempMask[k] = (byte) 255;
                }
                else
                {
                    tempMask[k] = (byte) 0;
                }
            }

            return tempMask;
        }

        /// <summary>
        /// Checks if the pixel is included in a mask
        /// </summary>
        /// <param name="x">
        /// x-coordinate of the pixel
        /// </param>
        /// <param name="y">
        /// y-coordinate of the pixel
        /// </param>
        /// <param name="region">
        /// Array of points inside the mask
        /// </param>
        /// <returns>
        /// true if inside the mask, false if not
        /// </returns>
        private bool IsPixelWithinPolygonArea(int x, int y, Point[] region)
        {
            // Even-odd ray casting: each polygon edge crossed to the left of the pixel flips the
            // result.
            bool isInside = false;
            int pX = x;
            int pY = y;
            if (region != null)
            {
                int polyCorners = region.GetLength(0);
                // Starts at the last corner, so the first edge joins the last corner to the first
                // and closes the polygon.
                int currentPoint = polyCorners - 1;

                for (int i = 0; i < polyCorners; i++)
                {
                    // Only edges that straddle the pixel's row count, using half-open bounds, so a
                    // vertex on the row is counted once.
                    if (region[i].Y < pY && region[currentPoint].Y >= pY
                        || region[currentPoint].Y < pY && region[i].Y >= pY)
                    {
                        if (region[i].X <= pX || region[currentPoint].X <= pX)
                        {
                            if ((float)region[i].X + (float)(pY - region[i].Y) / (float)(region[currentPoint].Y - region[i].Y)
                                 * (float)(region[currentPoint].X - region[i].X) < pX)
                            {
                                isInside = !isInside;
                            }
                        }
                    }

                    currentPoint = i;
                }
            }

            return isInside;
        }

        /// <summary>
        /// Apply a gauss filter on the input image, after that do the background extraction and the the thresholding and define the areas of motion
        /// </summary>
        /// <param name="image">
        /// The image.
        /// </param>
        /// <param name="timeStamp">
        /// The time Stamp.
        /// </param>
        /// <returns>
        /// The <see cref="Tuple"/>.
        /// </returns>
        public Tuple<MotionDetectionResult, byte[]>[] Apply(FilterImage image, long timeStamp, bool isGaussFilterActivated)
        {
            // Measured before any reset, so it compares against the timestamp of the previous
            // background update.
            long frameDiff = timeStamp - this._lastTimeStamp;
            // A change in channel count or frame size makes the background and pipeline useless,
            // so everything is rebuilt from this frame.
            if (this._backgroundImage != null && (image.NumberOfChannels != this._backgroundImage.NumberOfChannels || image.Width != this.Width || image.Height != this.Height))
            {
                Log.Warn("Apply", "The number of channels of the inputimage been different from the number of channels of the background image, reinitalizing");
                this.Init(image, isGaussFilterActivated);
                this.CalculateBinaryRegionMasks();
                this.MasterMaskChanged = true;
                this._startTimeStamp = timeStamp;
                this._lastTimeStamp = timeStamp;
            }
            if (isGaussFilterActivated)
            {
                image.ImageData = ImageProcessing.GaussBlur(image.ImageData, image.Width, image.Height, 3, image.NumberOfChannels);
            }

            // Width and Height are updated only in Init, which runs above on a size change, so
            // this only rebuilds the masks for frames that arrive before Init.
            if (image.Height != Height || image.Width != Width)
            {
                this.CalculateBinaryRegionMasks();
            }

            if (this.InitDone)
            {
                if (this._isFastMode)
                {
                    // Masks and per-region arrays are rebuilt only after regions change, not on
                    // every frame.
                    if (this.MasterMaskChanged)
                    {
                        this._masterMask = this.CreateMasterMask();
                        this.InitVariables(isGaussFilterActivated);
                    }
                    this.StartUnsafeMotionDetection(image.ImageData, isGaussFilterActivated);
                }
                else
                {
                    FilterImage filterData = new FilterImage();
                    if (this._filterPipeline == null)
                    {
                        this.InitFilterPipeline();
                    }
                    // The pipeline filters a copy of the frame, so the background update below
                    // sees the unprocessed frame.
                    filterData = this._filterPipeline.Apply(image);
                    this._motionResults = this.BatchAnalyze(filterData);
                }

                // determine new background image

                if ((this._isFastMode && (frameDiff > 3000 || ((timeStamp - this._startTimeStamp) < 5000))) || (this._isFastMode && this._useNewBackgroundImage))
                {
                    if (this._useNewBackgroundImage)
                    {
                        // Copies over the existing buffer, so the difference filter keeps using
                        // the same array.
                        Array.Copy(image.ImageData, this._backgroundImage.ImageData, image.ImageData.Length);
                    }
                    else
                    {
                        // Replaces the background buffer with a new array. References held to the
                        // old array no longer see updates.
                        this._backgroundImage.ImageData = this.AdvancedBackgroundExtraction(image.ImageData, timeStamp, 45, this._sawAtLeastOneMotionOnce);
                    }

                    this._sawAtLeastOneMotionOnce = false;
                }
                else if (!this._isFastMode)// qualtity mode
                {
                    // The raw frame is used unless a mean filter exists, in which case its
                    // smoothed result is used.
                    if (this._meanFilter == null)
                    {
                        ImageProcessing.MoveTowardsBackgroundEstimation(
                            this._backgroundImage.ImageData,
                            image.ImageData,
                            this.Width,
                            this.Height,
                            2,
                            this._downscalingWidth);
                    }
                    else
                    {
                        ImageProcessing.MoveTowardsBackgroundEstimation(
                            this._backgroundImage.ImageData,
                            this._meanFilter.ResultImage.ImageData,
                            this.Width,
                            this.Height,
                            2,
                            this._downscalingWidth);
                    }
                }

                // In fast mode this returns the arrays built by InitVariables. The shown code does
                // not fill them in.
                return this._motionResults;
            }

            // Returned as an empty array, not null, until Init has run.
            return new Tuple<MotionDetectionResult, byte[]>[0];
        }

        /// <summary>
        /// The batch analyze.
        /// </summary>
        /// <param name="binaryImageWithMotion">
        /// The binary image with motion.
        /// </param>
        /// <returns>
        /// The <see cref="Tuple[]"/> analyze result and image with areas where motions were found
        /// </returns>
        private Tuple<MotionDetectionResult, byte[]>[] BatchAnalyze(FilterImage binaryImageWithMotion)
        {
            var result = new Tuple<MotionDetectionResult, byte[]>[this._motionSensitiveMasks.Count];
            for (int i = this._motionSensitiveMasks.Count, j = 0; j < i; j++)
            {
                var currentRegionMask = this._motionSensitiveMasks[j].Mask; // mask of the i.th region

                double tempThresh;
                // -1 is the marker for "no absolute threshold". The percentage is then converted
                // to a fraction, for example 5 to 0.05.
                if (this._motionSensitiveMasks[j].CorrespondingRegion.AbsoluteThreshold == -1d)
                {
                    tempThresh = this._motionSensitiveMasks[j].CorrespondingRegion.Threshold / 100d;
                }
                else
                {
                    tempThresh = this._motionSensitiveMasks[j].CorrespondingRegion.AbsoluteThreshold;
                }

                var analyzeResultsAndMask = this.Analyze(binaryImageWithMotion, currentRegionMask, tempThresh);
                analyzeResultsAndMask.Item1.NameOfRegion = this._motionSensitiveMasks[j].CorrespondingRegion.Name;
                result[j] = new Tuple<MotionDetectionResult, byte[]>(analyzeResultsAndMask.Item1, analyzeResultsAndMask.Item2);
            }

            return result;
        }

        /// <summary>
        /// The analyze.
        /// </summary>
        /// <param name="binaryImageWithMotion">
        /// The binary image with motion.
        /// </param>
        /// <param name="regionMask">
        /// The region mask.
        /// </param>
        /// <param name="threshold">
        /// The threshold.
        /// </param>
        /// <returns>
        /// The <see cref="Tuple"/> analyze results and image with areas with motion
        /// </returns>
        private Tuple<MotionDetectionResult, byte[]> Analyze(FilterImage binaryImageWithMotion, byte[] regionMask, double threshold)
        {
            bool overThreshold = false;

            byte[] data = binaryImageWithMotion.ImageData;
            int whitePixelCount = 0;

            for (int i = 0; i < data.Length; i++)
            {
                byte val = data[i];
                
                // The mask must be at least as long as the image data. Only pixels with value 255
                // in both the mask and the image count.
                if (regionMask[i] == 255)
                {
                    if (val == 255)
                    {
                        whitePixelCount++;
                    }
                }
            }

            // The count is divided by the whole frame's area, not the region's area, so small
            // regions reach the threshold only with a low value.
            float whitePixelRatio = (float)whitePixelCount / (this.Width * this.Height);

            if (whitePixelRatio >= threshold)
            {
                overThreshold = true;
            }

            // The returned data is the shared pipeline image, the same array for every region.
            return new Tuple<MotionDetectionResult, byte[]>(new MotionDetectionResult(overThreshold, whitePixelRatio), data);
        }

        /// <summary>
        /// The update sensitivity for region.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="sensitivity">
        /// The sensitivity.
        /// </param>
        public void UpdateSensitivityForRegion(string name, double sensitivity)
        {
            var foundRegion = this._motionSensitiveMasks.Find((m) =>
            {
                return m.CorrespondingRegion.Name == name;
            });

            if (foundRegion != null)
            {
                // Only the stored value changes. Fast mode picks it up in InitVariables, which
                // runs only when MasterMaskChanged is set.
                foundRegion.CorrespondingRegion.Sensitivity = sensitivity;
            }
        }


        /// <summary>
        /// The add region.
        /// </summary>
        /// <param name="region">
        /// The region.
        /// </param>
        public void AddRegion(VideoAnalysisMotionDetectionRegion region)
        {
            // Check if contains region. If it contains region, simply return.
            var hasRegion = this._motionSensitiveMasks.Find((m) =>
                                                            {
                                                                return m.CorrespondingRegion.Name == region.Name;
                                                            });
            // Region names are unique. A duplicate name is ignored silently.
            if (hasRegion != null)
            {
                return;
            }

            var mask = this.CalculateBinaryRegionMask(region);
            var mBRMask = new MotionDetectionBinaryRegionMask { CorrespondingRegion = region, Mask = mask };

            // The check uses > 255, so up to 256 regions are accepted. The mask is computed even
            // if the region is then rejected.
            if (this._motionSensitiveMasks.Count > 255)
            {
                Log.Error("AddRegion", "only 256 Regions are allowed");
                return;
            }

            this._motionSensitiveMasks.Add(mBRMask);
            this.MasterMaskChanged = true;
        }

        public void SetNewBackgroundImage()
        {
            // Makes the next fast-mode background update reseed the estimate from the current
            // frame.
            this._sawAtLeastOneMotionOnce = true;
        }

        /// <summary>
        /// The add regions.
        /// </summary>
        /// <param name="regions">
        /// The regions.
        /// </param>
        public void AddRegions(IEnumerable<VideoAnalysisMotionDetectionRegion> regions)
        {
            // The limit is only logged here. AddRegion enforces it for each region.
            if (regions != null && regions.Count() > 255)
            {
                Log.Error("AddRegions", "onyl 256 Regions are allowed");
            }

            if (regions != null)
            {
                foreach (var region in regions)
                {
                    this.AddRegion(region);
                }
            }
        }

        /// <summary>
        /// The remove region.
        /// </summary>
        /// <param name="region">
        /// The region.
        /// </param>
        public void RemoveRegion(VideoAnalysisMotionDetectionRegion region)
        {
            // Matches by object reference, not by name, so an equal copy of a region is not
            // removed.
            this._motionSensitiveMasks.RemoveAll((r) => { return r.CorrespondingRegion == region; });
            this.MasterMaskChanged = true;
        }

        /// <summary>
        /// The clear regions.
        /// </summary>
        public void ClearRegions()
        {
            this.MasterMaskChanged = true;
            this._motionSensitiveMasks.Clear();
        }

        /// <summary>
        /// Create a mask with the overlayed regions
        /// </summary>
        /// <returns>
        /// The <see cref="int[]"/>.
        /// </returns>
        public int[] CreateMasterMask()
        {
            this._downscaledSize = 0;

            // Sized to the background buffer, so a 3-channel background gives a larger array than
            // the pixels need.
            var maskIsFilledStatusArray = new bool[this._backgroundImage.ImageData.Length];
            int[] intIndexArray = new int[this._backgroundImage.ImageData.Length];

            int realIndex = 0;

            for (int i = 0; i < maskIsFilledStatusArray.Length; i++)
            {
                maskIsFilledStatusArray[i] = false;
            }

            for (int hIndex = 0; hIndex < this.Height; hIndex += this._downscalingHeight)
            {
                for (int wIndex = 0; wIndex < this.Width; wIndex += this._downscalingWidth)
                {
                    // convert to 1D index
                    var oneDIndex = hIndex * this.Width + wIndex;
                    this._downscaledSize++;
                    // If the region list changes during the scan, the exception is caught and the
                    // previous master mask is returned. MasterMaskChanged then stays true, so the
                    // build is tried again.
                    lock (this._lockMasterMask)
                    {
                        try
                        {
                            for (int j = 0; j < this._motionSensitiveMasks.Count; j++)
                            {
                                if (this._motionSensitiveMasks[j].Mask[oneDIndex] == 255)
                                {
                                    if (!maskIsFilledStatusArray[oneDIndex])
                                    {
                                        intIndexArray[realIndex] = oneDIndex;
                                        maskIsFilledStatusArray[oneDIndex] = true;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            Log.Info("CreateMasterMask", "Too many changes in md sensitivity at same time.");
                            return this._masterMask;
                        }
                    }
                    // realIndex moves forward only once per pixel, even when several regions
                    // overlap there.
                    if (maskIsFilledStatusArray[oneDIndex])
                    {
                        realIndex++;
                    }
                }
            }

            var cutIndexArray = new int[realIndex];

            for (int i = 0; i < cutIndexArray.Length; i++)
            {
                cutIndexArray[i] = intIndexArray[i];
            }

            // Cleared only after a complete build.
            this.MasterMaskChanged = false;
            return cutIndexArray;
        }

        /// <summary>
        /// Set some internal variables
        /// </summary>
        public void InitVariables(bool isGaussFilterActivated)
        {
            this._threshold = new double[this._motionSensitiveMasks.Count];
            this._sensitivity = new double[this._motionSensitiveMasks.Count];
            this._motionMasksResult = new byte[this._motionSensitiveMasks.Count][];
            this._motionMasks = new byte[this._motionSensitiveMasks.Count][];

            for (int i = 0; i < this._motionSensitiveMasks.Count; i++)
            {
                this._motionMasksResult[i] = new byte[this.Width * this.Height];
                this._motionMasks[i] = this._motionSensitiveMasks[i].Mask;

                // Sensitivity is scaled linearly. Example: 0 gives 5 and 1 gives 150.
                this._sensitivity[i] = (double)this._motionSensitiveMasks[i].CorrespondingRegion.Sensitivity * 145 + 5;
                if (isGaussFilterActivated)
                {
                    // With Gauss filtering the raw Threshold is kept, with no percent conversion
                    // and no absolute override.
                    this._threshold[i] = this._motionSensitiveMasks[i].CorrespondingRegion.Threshold;
                }
                else
                {
                    if (this._motionSensitiveMasks[i].CorrespondingRegion.AbsoluteThreshold == -1d)
                    {
                        this._threshold[i] = this._motionSensitiveMasks[i].CorrespondingRegion.Threshold / 100d;
                    }
                    else
                    {
                        this._threshold[i] = this._motionSensitiveMasks[i].CorrespondingRegion.AbsoluteThreshold;
                    }
                }
            }            
            
            this._motionResults = new Tuple<MotionDetectionResult, byte[]>[this._motionSensitiveMasks.Count];
        }

        public byte[] AdvancedBackgroundExtraction(byte[] data, long time, long duration, bool renewBackground)
        {
            // set "weighting" for moving image mean (is adapted to slow down or speed up the background change)
            if (time == 0)
            {
                this._backgroundWeighting = 20;
            }
            else
            {
                // Weighting is the duration times 1000 divided by the frame gap, with a gap of 0
                // treated as 1. Example: 45 * 1000 / 1500 gives 30.
                var abs = Math.Abs(time - this._lastTimeStamp);

                if (abs == 0)
                {
                    abs = 1;
                }

                var result = (int)(duration * 1000 / abs);
                // The weighting is adjusted only when the new value lies outside ±10% of the
                // current one. It then moves halfway, for example 20 toward 30 becomes 25.
                if (result < (this._backgroundWeighting - (this._backgroundWeighting / 10)) || result > (this._backgroundWeighting + (this._backgroundWeighting / 10)))
                {
                    Log.Debug("AdvancedBackgroundExtraction", String.Format("BGExtraction virtual Framebuffer changed from: {0} to {1} : {2}; {3};{4}", this._backgroundWeighting, (result + this._backgroundWeighting) / 2, abs, duration, result));
                    this._backgroundWeighting = (result + this._backgroundWeighting) / 2;
                    if (this._backgroundWeighting < 2) // 2 = kleinster, sinnvoller Wert
                    {
                        this._backgroundWeighting = 2;
                    }
                }
            }
            this._lastTimeStamp = time;

            // On the first call, or when a reset is requested, the estimate is seeded from the
            // frame.
            if (this._advancedBackgroundEstImage == null)
            {
                this._advancedBackgroundEstImage = new float[data.Length];

                for (int i = 0; i < data.Length; i++)
                {
                    this._advancedBackgroundEstImage[i] = data[i];
                }
            }
            else
            {
                if (renewBackground)
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        this._advancedBackgroundEstImage[i] = data[i];
                    }
                }
            }

            // Only sampled pixels are averaged. The other pixels keep their seeded values.
            for (int hIndex = 0; hIndex < this.Height; hIndex += this._downscalingHeight)
            {
                for (int wIndex = 0; wIndex < this.Width; wIndex += this._downscalingWidth)
                {
                    // konvertiere zu 1D Index
                    var bufferIndex = hIndex * this.Width + wIndex;
                    // Running mean: new = (old * (w - 1) + sample) / w. For example, w 20, old 100
                    // and sample 120 give 101.
                    this._advancedBackgroundEstImage[bufferIndex] = ((this._advancedBackgroundEstImage[bufferIndex] * (this._backgroundWeighting - 1)) + data[bufferIndex]) / this._backgroundWeighting;
                }
            }
            // Index 10000 is read directly, so an image with fewer than 10001 values throws here.
            Log.Debug("MotionDetection", String.Format("PixelValue: {0}", this._advancedBackgroundEstImage[10000]));
            return this.ConvertAnArrayOfFloatsToAnArrayOfBytes(this._advancedBackgroundEstImage);
        }

        public byte[] ConvertAnArrayOfFloatsToAnArrayOfBytes(float[] data)
        {
            byte[] resultBytes = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // The cast truncates rather than rounds. Values stay within 0 to 255 because they
                // are averages of bytes.
                resultBytes[i] = (byte)data[i];
            }
            return resultBytes;
        }
    }
}
