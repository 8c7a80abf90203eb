/*
 * Detects motion inside polygon regions of a video frame by comparing each frame against a
 * background estimate. A caller constructs it, calls Init with a first frame, adds regions (each
 * rasterised into a byte mask), and then feeds frames to Apply, which returns one result per
 * region. In fast mode, Apply rebuilds a list of sampled pixel indices covering all regions, plus
 * per-region threshold and sensitivity arrays, whenever MasterMaskChanged is set, and then hands
 * the frame to StartUnsafeMotionDetection. In quality mode, a filter pipeline produces a binary
 * motion image that BatchAnalyze scores per region. After each frame the background is refreshed:
 * fast mode copies or averages in the frame, and quality mode moves the background towards it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.Base;

namespace SolneDor.Media
{
    public partial class MotionDetection
    {
        #region member

        /// <summary>
        /// Step between sampled columns and rows in the fast path and in background averaging; 1
        /// samples every pixel, 2 samples every second one.
        /// </summary>
        private int _downscalingWidth = 1;
        private int _downscalingHeight = 1;
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// Background compared with each frame; it starts as a copy of the frame given to Init and
        /// is later overwritten or updated in place by Apply.
        /// </summary>
        private FilterImage _backgroundImage;
        /// <summary>
        /// Time of the last advanced background update or reinitialisation; Apply measures its 3000
        /// gap from here, and AdvancedBackgroundExtraction derives its weighting from it.
        /// </summary>
        private long _lastTimeStamp;
        /// <summary>
        /// Start of the warm-up window: for 5000 after it, fast mode refreshes the background on
        /// every frame.
        /// </summary>
        private long _startTimeStamp;

        private bool _isFastMode = true;
        public bool FastMode
        {
            get { return _isFastMode; }
            set { _isFastMode = value; }
        }

        private int _rasterCount = 10;
        /// <summary>
        /// Size of one raster cell after downscaling; for example, Height 480, downscaling 2 and
        /// _rasterCount 10 give 24 rows per cell.
        /// </summary>
        public int RasterHeight { get { return Height / _downscalingHeight / _rasterCount; } }
        public int RasterWidth { get { return Width / _downscalingWidth / _rasterCount; } }

        /// <summary>
        /// Regions with their pixel masks; the quality-mode threshold filter holds this same list,
        /// so changes here reach it. Index i lines up with the per-region arrays built by
        /// InitVariables.
        /// </summary>
        private List<MotionDetectionBinaryRegionMask> _motionSensitiveMasks = new List<MotionDetectionBinaryRegionMask>();

        /// <summary>
        /// Set whenever regions are added, removed or cleared, or the frame is reinitialised; fast
        /// mode then rebuilds _masterMask and the per-region arrays before the next detection.
        /// </summary>
        public bool MasterMaskChanged { get; set; }
        /// <summary>
        /// Linear pixel indices, in raster order and each listed once, that lie on the downscaled
        /// sampling grid and inside at least one region.
        /// </summary>
        private int[] _masterMask;
        
        private Tuple<MotionDetectionResult, byte[]>[] _motionResults;

        /// <summary>
        /// Number of grid positions visited by the last CreateMasterMask, whether inside a region
        /// or not.
        /// </summary>
        private int _downscaledSize;

        /// <summary>
        /// Per-region thresholds and sensitivities cached for fast mode, index-aligned with
        /// _motionSensitiveMasks and refreshed only by InitVariables.
        /// </summary>
        private double[] _threshold;

        private double[] _sensitivity;

        private byte[][] _motionMasksResult;

        private byte[][] _motionMasks;
        //Advanced BG Estimation

        private float[] _advancedBackgroundEstImage;

        /// <summary>
        /// Chooses how fast mode refreshes the background: true copies the frame straight in, false
        /// blends it in with AdvancedBackgroundExtraction.
        /// </summary>
        private bool _useNewBackgroundImage = true;
        #endregion 
        #region Classical BGSubstraction
        private DifferenceFilter _diffFilter;
        private FilterPipeline _filterPipeline;
        private Mean3x3Filter _meanFilter;
        private ThresholdFilterInPlace _thresholdFilter;
        /// <summary>
        /// Divisor of the running average in AdvancedBackgroundExtraction; larger values make the
        /// background adapt more slowly. It is adjusted there and never drops below 2.
        /// </summary>
        private int _backgroundWeighting = 20;
        /// <summary>
        /// Set by Init; until then, Apply returns an empty array.
        /// </summary>
        public bool InitDone = false;

        #endregion
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MotionDetection));


        /// <summary>
        /// Inverse view of _isFastMode; FastMode and SetFastMode read and write the same flag.
        /// </summary>
        public bool QualityMode { get { return _isFastMode ? false : true; } set { if (value) _isFastMode = false; else _isFastMode = true; } }

        public bool SetFastMode { get { return _isFastMode; } set { _isFastMode = value; } }

        /// <summary>
        /// Raised by SetNewBackgroundImage and cleared after each fast-mode background refresh;
        /// while it is set, the next advanced extraction reseeds the estimate from the frame.
        /// </summary>
        private bool _sawAtLeastOneMotionOnce;

        private object _lockMasterMask = new object();

        /// <summary>
        /// Keeps downscaling at 1 in both directions and both timestamps at 0; Init later replaces
        /// Width and Height with the first frame's size.
        /// </summary>
        public MotionDetection(int width, int height, bool fastMode)
        {
            this.Width = width;
            this.Height = height;
            MasterMaskChanged = true;
            _isFastMode = fastMode;

            Log.Info("MotionDetection", string.Format("created MotionDetection with downscaling factor {0} and fastMode status {1}", _downscalingWidth, _isFastMode));
        }

        /// <summary>
        /// Also sets the sampling steps and starts both timestamps at timeStamp, so the 5000
        /// warm-up is counted from construction.
        /// </summary>
        public MotionDetection(int width, int height, bool fastMode, int downscalinWidth, int downscalingHeight, long timeStamp)
        {
            this.Width = width;
            this.Height = height;
            MasterMaskChanged = true;
            _isFastMode = fastMode;
            _downscalingWidth = downscalinWidth;
            _downscalingHeight = downscalingHeight;
            _lastTimeStamp = timeStamp;
            _startTimeStamp = timeStamp;

            Log.Info("MotionDetection", string.Format("created MotionDetection with downscaling factor {0} {1} and fastMode status {2}", downscalinWidth, downscalingHeight, _isFastMode));
        }


        /// <summary>
        /// Must run before Apply produces results. When Gauss is enabled, the caller's image data
        /// is replaced by its blurred form before being copied into the background.
        /// </summary>
        public void Init(FilterImage initialBackgroundImage, bool isGaussEnabled)
        {
            this.Width = initialBackgroundImage.Width;
            this.Height = initialBackgroundImage.Height;
            if (isGaussEnabled)
            {
                initialBackgroundImage.ImageData = ImageProcessing.GaussBlur(initialBackgroundImage.ImageData, initialBackgroundImage.Width, initialBackgroundImage.Height, MaxFilterDimension.Mask3x3, initialBackgroundImage.NumberOfChannels);
            }
            _backgroundImage = initialBackgroundImage.Copy();

            // The filter pipeline is only needed for quality mode, so fast mode builds it only
            // when Apply runs after a switch to quality mode.
            if (!_isFastMode) InitFilterPipeline();

            InitDone = true;
        }

        /// <summary>
        /// Builds the quality-mode chain: difference against the background, per-region
        /// thresholding, then dilation followed by erosion, a morphological closing that fills
        /// small gaps in the motion image.
        /// </summary>
        private void InitFilterPipeline()
        {
            _filterPipeline = new FilterPipeline();
            _diffFilter = new DifferenceFilter(DistanceType.EuclideanDistance, _backgroundImage);
            
            _filterPipeline.Add(_diffFilter);
            _thresholdFilter = new ThresholdFilterInPlace();
            _thresholdFilter.Regions = _motionSensitiveMasks;
            _thresholdFilter.MajorMask = null;

            _filterPipeline.Add(_thresholdFilter);
            _filterPipeline.Add(new DilationFilter());
            _filterPipeline.Add(new ErosionFilter());
        }

        /// <summary>
        /// The outer regions might be obsolete because the region contains values in percent -> not pixel
        /// </summary>
        private void CalculateBinaryRegionMasks()
        {
            // Recomputes every mask at the current Width and Height.
            for (int i = 0; i < _motionSensitiveMasks.Count; i++)
            {
                VideoAnalysisMotionDetectionRegion currentOuterRegion = _motionSensitiveMasks[i].CorrespondingRegion;
                byte[] binaryRegionMask = CalculateBinaryRegionMask(currentOuterRegion);
                _motionSensitiveMasks[i].Mask = binaryRegionMask;
            }
        }

        /// <summary>
        /// The outer region might be obsolete because the region contains values in percent -> not pixel
        /// </summary>
        private byte[] CalculateBinaryRegionMask(VideoAnalysisMotionDetectionRegion region)
        {
            // Region points are fractions of the frame and are scaled to pixels: (0.5, 0.25) on
            // 640x480 becomes (320, 120).
            var points = region.points;
            var absolutePointsInPixel = new System.Collections.ObjectModel.ObservableCollection<Point>();

            for (int i = 0; i < points.Count; i++)
            {
                Point point = points[i];
                double x = point.X;
                double y = point.Y;
                x *= Width;
                y *= Height;
                Point newPoint = new Point((int) x, (int) y);
                absolutePointsInPixel.Add(newPoint);
            }
            // One byte per pixel, 0xff inside the polygon and 0x00 outside, in row-major order, so
            // index i is column i % Width and row i / Width.
            var binaryRegionMask = new byte[Width*Height];
            for (int i = 0; i < binaryRegionMask.Length; i++)
            {
                int x = i%Width;
                int y = i/Width;
                if (IsPixelWithinPolygonArea(x, y, absolutePointsInPixel.ToArray()))
                    binaryRegionMask[i] = 0xff;
                else
                    binaryRegionMask[i] = 0x00;
            }

            return binaryRegionMask;
        }

        /// <summary>
        /// Even-odd ray test that counts how many polygon edges cross a horizontal ray running left
        /// from the pixel; an odd count means inside. A null or empty polygon gives false.
        /// </summary>
        private bool IsPixelWithinPolygonArea(int x, int y, Point[] region)
        {
            bool isInside = false;
            int pointXXX = x;
            int pointYYY = y;
            if (region != null)
            {
                int pointCount = region.GetLength(0);
                // j trails i as the previous vertex, starting at the last one so the edge that
                // closes the polygon is tested too.
                int j = pointCount - 1;
                for (int i = 0; i < pointCount; i++)
                {
                    // Half-open test: one endpoint's Y is below the pixel's Y and the other's is
                    // not. A vertex on the row therefore counts once, and the two Y values always
                    // differ, which keeps the division below nonzero.
                    if (((region[i].Y < pointYYY) && (region[j].Y >= pointYYY)) ||
                        ((region[j].Y < pointYYY) && (region[i].Y >= pointYYY)))
                        //if a Polygon Line goes through this Point
                    {
                        if ((region[i].X <= pointXXX) ||
                            (region[j].X <= pointXXX)) //if at least one X-Val is left of the Point
                        {
                            // X where the edge meets the pixel's row, by linear interpolation; a
                            // crossing left of the pixel flips the state. Example: for the square
                            // (0,0),(10,0),(10,10),(0,10) and pixel (5,5), the left edge crosses
                            // at x 0 and flips, the right edge crosses at 10 and does not, so the
                            // pixel is inside.
                            if (((float) region[i].X + (((float) (pointYYY - region[i].Y)/
                                                          (float) (region[j].Y - region[i].Y))*(float) (region[j].X - region[i].X))) <
                                pointXXX) //if fullfills line function calculation flip entry
                            {
                                isInside = !isInside;
                            }
                        }
                    }

                    j = i;
                }
            }
            return isInside;
        }

        /// <summary>
        /// Processes one frame and returns one result per region, or an empty array before Init.
        /// The time gap is taken before any reinitialisation resets _lastTimeStamp.
        /// </summary>
        public Tuple<MotionDetectionResult, byte[]>[] Apply(FilterImage image, long timeStamp, bool isGaussFilterActivated)
        {
            var timeDiff = timeStamp - _lastTimeStamp;
            // A change in channel count or frame size makes the stored background unusable, so
            // everything is rebuilt from this frame.
            if (_backgroundImage != null && (image.NumberOfChannels != _backgroundImage.NumberOfChannels || image.Width != Width || image.Height != Height))
            {
                Log.Warn("Apply", "The number of channels of the inputimage been different from the number of channels of the background image, reinitalizing");
                this.Init(image, isGaussFilterActivated);
                CalculateBinaryRegionMasks();
                MasterMaskChanged = true;
                _startTimeStamp = timeStamp;
                _lastTimeStamp = timeStamp;
            }
            if (isGaussFilterActivated)
            {
                image.ImageData = ImageProcessing.GaussBlur(image.ImageData, image.Width, image.Height, MaxFilterDimension.Mask3x3, image.NumberOfChannels);
            }

            // Frames whose size differs from Width and Height get their masks recomputed at the
            // stored size.
            if (image.Height != Height || image.Width != Width)
                CalculateBinaryRegionMasks();

            if (InitDone)
            {
                if (_isFastMode)
                {
                    // Region changes are picked up here: the master index list and per-region
                    // arrays are rebuilt before detection.
                    if (MasterMaskChanged)
                    {
                        _masterMask = CreateMasterMask();
                        InitVariables(isGaussFilterActivated);
                    }
                    StartUnsafeMotionDetection(image.ImageData, isGaussFilterActivated);
                }
                else
                {
                    FilterImage filterImageToMotionDetection = new FilterImage();

                    // Built lazily when quality mode is switched on after Init ran in fast mode.
                    if (_filterPipeline == null) InitFilterPipeline();
                    filterImageToMotionDetection = _filterPipeline.Apply(image);

                    _motionResults = BatchAnalyze(filterImageToMotionDetection);
                }

                // Fast mode refreshes the background when more than 3000 has passed since
                // _lastTimeStamp, during the first 5000 after _startTimeStamp, or whenever
                // _useNewBackgroundImage is set. Quality mode instead calls
                // MoveTowardsBackgroundEstimation on every frame.
                if((_isFastMode && (timeDiff > 3000 || timeStamp - _startTimeStamp < 5000)) || (_isFastMode && _useNewBackgroundImage)) //this if beams the new image into the background estimation after 3 seconds without motion
                {
                    // Copies into the existing array instead of assigning, so the background keeps
                    // its own buffer; the advanced path passes duration 45 and any pending reseed
                    // request.
                    if (_useNewBackgroundImage) Array.Copy(image.ImageData, _backgroundImage.ImageData, image.ImageData.Length);
                    else _backgroundImage.ImageData = AdvancedBackgroundExtraction(image.ImageData, timeStamp, 45, _sawAtLeastOneMotionOnce);
                    _sawAtLeastOneMotionOnce = false;
                }
                else if (!_isFastMode)
                {
                    // Uses the mean-filter result as the target when that filter exists, otherwise
                    // the raw frame.
                    if (_meanFilter == null)
                    {
                        ImageProcessing.MoveTowardsBackgroundEstimation(_backgroundImage.ImageData, image.ImageData, Width, Height, 2, _downscalingWidth);
                    }
                    else
                    {
                        ImageProcessing.MoveTowardsBackgroundEstimation(_backgroundImage.ImageData, _meanFilter.ResultImage.ImageData, Width, Height, 2, _downscalingWidth);
                    }
                }
                return _motionResults;
            }
            else
            {
                return new Tuple<MotionDetectionResult, byte[]>[0];
            }
            
        }

        /// <summary>
        /// Quality-mode scoring in list order. Each region's threshold is AbsoluteThreshold, or
        /// Threshold / 100 when that is -1, so Threshold 5 becomes 0.05.
        /// </summary>
        private Tuple<MotionDetectionResult, byte[]>[] BatchAnalyze(FilterImage binaryImageWithMotion)
        {
            var results = new Tuple<MotionDetectionResult, byte[]>[_motionSensitiveMasks.Count];

            int countRegions = _motionSensitiveMasks.Count;
            for (int i = 0; i < countRegions; i++)
            {
                byte[] mask = _motionSensitiveMasks[i].Mask;
                var currentSensitivity = _motionSensitiveMasks[i].CorrespondingRegion;

                var threshold = currentSensitivity.AbsoluteThreshold;

                if (threshold == -1)
                    threshold = _motionSensitiveMasks[i].CorrespondingRegion.Threshold / 100d;
                else
                    threshold = currentSensitivity.AbsoluteThreshold;

                var motion = Analyze(binaryImageWithMotion, mask, threshold);
                motion.Item1.NameOfRegion = _motionSensitiveMasks[i].CorrespondingRegion.Name;
                results[i] = new Tuple<MotionDetectionResult, byte[]>(motion.Item1, motion.Item2);
            }
            return results;
        }

        /// <summary>
        /// Counts pixels that are 0xff in both the region mask and the motion image, then divides
        /// by the whole frame area, not the region's area. For example, 15360 such pixels on
        /// 640x480 give 0.05, which alarms when the threshold is at most 0.05. The mask must be at
        /// least as long as the motion image.
        /// </summary>
        private Tuple<MotionDetectionResult, byte[]> Analyze(FilterImage binaryImageWithMotion, byte[] regionMask, double threshold)
        {
            int sum = 0;
            byte[] binaryImageWithMotionData = binaryImageWithMotion.ImageData;
            bool zoneUnderAlarm = false;

            for (int j = 0; j < binaryImageWithMotionData.Length; j++)
            {
                byte binaryPixelWithMotion = binaryImageWithMotionData[j];
                if (regionMask[j] == 0xff && binaryPixelWithMotion == 0xff)
                {
                    sum++;
                }
            }
            var sumInPercent = (float) sum/(Width*Height);
            if (sumInPercent >= threshold)
                zoneUnderAlarm = true;

            // Every region's result carries the same motion image array.
            return new Tuple<MotionDetectionResult, byte[]>(new MotionDetectionResult(zoneUnderAlarm, sumInPercent), binaryImageWithMotionData);
        }


        /// <summary>
        /// Matches the first region with that name and ignores unknown names. Fast mode sees the
        /// new value only when InitVariables next runs after MasterMaskChanged is set.
        /// </summary>
        public void UpdateSensitivityForRegion(string name, double sensitivity)
        {
            var selectedMask =
                _motionSensitiveMasks.Find(m => m.CorrespondingRegion.Name == name);
            if (selectedMask != null)
            {
                selectedMask.CorrespondingRegion.Sensitivity = sensitivity;
            }
        }

        /// <summary>
        /// Names are unique: a region whose name is already present is skipped. The mask is built
        /// at the current Width and Height, and adding stops once 256 regions are stored.
        /// </summary>
        public void AddRegion(VideoAnalysisMotionDetectionRegion region)
        {
            if(_motionSensitiveMasks.Find(m => m.CorrespondingRegion.Name == region.Name)!= null)
                return;
            
            var binaryRegionMask = CalculateBinaryRegionMask(region);
            var binaryRegionMaskWithResult = new MotionDetectionBinaryRegionMask
            {
                CorrespondingRegion = region,
                Mask = binaryRegionMask
            };
            if (_motionSensitiveMasks.Count > 0xff)
            {
                Log.Error("AddRegion", "only 256 Regions are allowed");
                return;
            }
            
            _motionSensitiveMasks.Add(binaryRegionMaskWithResult);

            MasterMaskChanged = true;
        }

        /// <summary>
        /// Only requests a reseed; the next fast-mode advanced background update overwrites its
        /// estimate with that frame.
        /// </summary>
        public void SetNewBackgroundImage()
        {
            _sawAtLeastOneMotionOnce = true;
        }

        /// <summary>
        /// The size check only logs; AddRegion's own cap and name check decide which regions are
        /// kept.
        /// </summary>
        public void AddRegions(IEnumerable<VideoAnalysisMotionDetectionRegion> regions)
        {
            if (regions != null && regions.Count() > 0xff)
                Log.Error("AddRegions", "onyl 256 Regions are allowed");

            if (regions != null)
            {
                foreach (VideoAnalysisMotionDetectionRegion region in regions)
                {
                    this.AddRegion(region);
                }
            }
        }

        /// <summary>
        /// Matches with == on the region, while AddRegion and UpdateSensitivityForRegion match by
        /// Name.
        /// </summary>
        public void RemoveRegion(VideoAnalysisMotionDetectionRegion region)
        {
            _motionSensitiveMasks.RemoveAll(r => r.CorrespondingRegion == region);
            MasterMaskChanged = true;
        }

        public void ClearRegions()
        {
            MasterMaskChanged = true;
            _motionSensitiveMasks.Clear();
        }

        /// <summary>
        /// Walks the sampling grid and records, in raster order, each position covered by any
        /// region; the flag array keeps a position from being listed twice. On a 4x2 frame with
        /// steps 2 and 1, positions 0, 2, 4 and 6 are visited and _downscaledSize becomes 4.
        /// </summary>
        public int[] CreateMasterMask()
        {
            _downscaledSize = 0;
            var isPixelOfInstersestingZone = new bool[_backgroundImage.ImageData.Length];
            var pixelsOfInterestingZone = new int[_backgroundImage.ImageData.Length];
 
            int pixelOfInterestingZoneLength = 0;
            int linearPositionInImage;
            for (int i = 0; i < isPixelOfInstersestingZone.Length; i++)
            {
                isPixelOfInstersestingZone[i] = false;
            }

            for (int y = 0; y < Height; y += _downscalingHeight)
            {
                for (int x = 0; x < Width; x += _downscalingWidth) 
                {
                    linearPositionInImage = y*Width + x;
                    _downscaledSize++;

                    lock (_lockMasterMask) //multiple threads can't get access to _motionSensitiveMasks; that would cause exceptions => lock 
                    {
                        try
                        {
                            for (int maskIndex = 0; maskIndex < _motionSensitiveMasks.Count; maskIndex++)
                            {
                                if (_motionSensitiveMasks[maskIndex].Mask[linearPositionInImage] == 0xff &&
                                    isPixelOfInstersestingZone[linearPositionInImage] == false)
                                {
                                    pixelsOfInterestingZone[pixelOfInterestingZoneLength] = linearPositionInImage;
                                    isPixelOfInstersestingZone[linearPositionInImage] = true;
                                }
                            }
                        }
                        catch 
                        {
                            // Any exception while reading the masks returns the previous
                            // _masterMask and leaves MasterMaskChanged set, so the next fast-mode
                            // frame tries again.
                            Log.Info("CreateMasterMask", "Too many changes in md sensitivity at same time.");
                            return _masterMask;
                        }
                    }
                    
                    // Advances the list length only when this position was just marked, which
                    // keeps the entry written above.
                    if (isPixelOfInstersestingZone[linearPositionInImage]) pixelOfInterestingZoneLength++;
                }
            }

            // Trims the list to the positions found; clearing MasterMaskChanged marks the cache as
            // current.
            var pixelsNeededInTheLastRun = new int[pixelOfInterestingZoneLength];
            for (int i = 0; i < pixelsNeededInTheLastRun.Length; i++)
            {
                pixelsNeededInTheLastRun[i] = pixelsOfInterestingZone[i];
            }
            MasterMaskChanged = false;
            return pixelsNeededInTheLastRun;
        }

        /// <summary>
        /// Rebuilds the fast-mode caches in list order. Sensitivity maps as Sensitivity * 145 + 5,
        /// so 0 gives 5 and 0.5 gives 77.5. With Gauss active the threshold is the raw Threshold;
        /// otherwise it follows the same rule as BatchAnalyze.
        /// </summary>
        public void InitVariables(bool isGaussFilterActivated)
        {
            _threshold = new double[_motionSensitiveMasks.Count];
            _sensitivity = new double[_motionSensitiveMasks.Count];
            _motionMasksResult = new byte[_motionSensitiveMasks.Count][];
            _motionMasks = new byte[_motionSensitiveMasks.Count][];
            for (int i = 0; i < this._motionSensitiveMasks.Count; i++)
            {
                _motionMasksResult[i] = new byte[Width*Height];
                _motionMasks[i] = _motionSensitiveMasks[i].Mask;
                _sensitivity[i] = _motionSensitiveMasks[i].CorrespondingRegion.Sensitivity * 145 + 5;
                if (isGaussFilterActivated)
                {
                    _threshold[i] = _motionSensitiveMasks[i].CorrespondingRegion.Threshold;
                }
                else
                {
                    if (_motionSensitiveMasks[i].CorrespondingRegion.AbsoluteThreshold == -1)
                        _threshold[i] =
                            _motionSensitiveMasks[i].CorrespondingRegion.Threshold / 100d;
                    else
                        _threshold[i] =
                            _motionSensitiveMasks[i].CorrespondingRegion.AbsoluteThreshold;
                }
            }
            // Fresh result array with one empty slot per region; Apply returns it in fast mode.
            _motionResults = new Tuple<MotionDetectionResult, byte[]>[this._motionSensitiveMasks.Count];
        }

        /// <summary>
        /// Updates the background estimation. Used as background substraction.
        /// </summary>
        /// <param name="time"> time display since start of MD, stops during movement</param>
        public byte[] AdvancedBackgroundExtraction(byte[] data, long time, long duration, bool renewBackground)
        {
            int linearPositionInImage;
            // A zero timestamp resets the weighting to 20. Otherwise the target weighting is
            // duration * 1000 / gap, with the gap at least 1.
            if (time == 0)
                _backgroundWeighting = 20;
            else
            {

                 //Zeitkonstante is bigger ~20 from experiment
                long timeDiff = Math.Abs(time - _lastTimeStamp);
                if (timeDiff == 0) timeDiff = 1;
                //For the 1. part it's an int cast of integer values without remainder

                int backgroundWeightingConstant = (int)((duration * 1000) / timeDiff);

                // The weighting moves halfway to the target only when the target lies outside ±10%
                // of it, with a floor of 2. Example: duration 45 and a 3000 gap give 15; against
                // 20 the band is 18 to 22, so the weighting becomes (15 + 20) / 2 = 17.
                if (backgroundWeightingConstant < _backgroundWeighting - _backgroundWeighting / 10 || backgroundWeightingConstant > _backgroundWeighting + _backgroundWeighting / 10)
                {
                    Log.Debug("AdvancedBackgroundExtraction", string.Format("BGExtraction virtual Framebuffer changed from: {0} to {1} : {2}; {3};{4}",
                        _backgroundWeighting, (backgroundWeightingConstant+ _backgroundWeighting) / 2, timeDiff, duration, backgroundWeightingConstant));
                    _backgroundWeighting = (backgroundWeightingConstant + _backgroundWeighting) / 2;
                    if (_backgroundWeighting < 2) _backgroundWeighting = 2;
                }
            }
            // Updated on every call, which also moves Apply's reference point for the 3000 gap.
            _lastTimeStamp = time;

            // The float estimate keeps fractional values between frames; it is seeded from the
            // frame on first use or when a reseed is requested.
            if (_advancedBackgroundEstImage == null)
            {
                _advancedBackgroundEstImage = new float[data.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    _advancedBackgroundEstImage[i] = data[i];
                }
            }
            else if (renewBackground)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    _advancedBackgroundEstImage[i] = data[i];
                }
            }

            for (int y = 0; y < Height; y += _downscalingHeight)
            {
                for (int x = 0; x < Width; x += _downscalingWidth) 
                {
                    linearPositionInImage = y*Width + x;

                    // Running average over sampled pixels only: with weighting 17, an estimate of
                    // 100 and a pixel of 117 give (100 * 16 + 117) / 17 = 101.
                    _advancedBackgroundEstImage[linearPositionInImage] =
                        (_advancedBackgroundEstImage[linearPositionInImage]*(_backgroundWeighting - 1) +
                         data[linearPositionInImage])/_backgroundWeighting;
                }
            }

            // Requires at least 10001 entries in the estimate.
            Log.Debug("MotionDetection", string.Format("PixelValue: {0}", _advancedBackgroundEstImage[10000]));
            return ConvertAnArrayOfFloatsToAnArrayOfBytes(_advancedBackgroundEstImage);
        }
        
        /// <summary>
        /// Truncates each value toward zero, so 101.9 becomes 101; averages of byte inputs stay
        /// within 0 to 255.
        /// </summary>
        public byte[] ConvertAnArrayOfFloatsToAnArrayOfBytes (float[] data)
        {
            var imageData = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                imageData[i] = (byte)data[i];
            }
            return imageData;
        }
    }
}
