/*
 * Searches a camera's recorded archive over a time range and keeps the matching frames, exposing
 * its state as protected members. Init stores the range, the areas of interest and the
 * preferences, then builds the archive source; GetSingleImageSynchronized depends on that source,
 * so Init must run first. GetSingleImageSynchronized reads the frame at or before a time and
 * shrinks it to fit 640x480 (or 480x640 for portrait frames). AddResult collects hits and makes
 * the kept frames smaller as the list grows. CalculateMask draws the relative shapes of an area of
 * interest into a black-and-white mask at a given pixel size.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media.GridObjects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows;

namespace SolneDor.Media
{
    public class ISearchImpl
    {
        /// <summary>
        /// Result-list limits used by AddResult: after 50 results frames are cut to thumbnails, and
        /// after 200 their pixel data is dropped.
        /// </summary>
        private const int MAX_NUMBER_OF_BIG_IMAGES = 50;
        private const int MAX_NUMBER_OF_SMALL_IMAGES = 200;
        /// <summary>
        /// Longest side in pixels of a thumbnail made by AddResult.
        /// </summary>
        private const float MAX_WIDTH_HEIGHT_FOR_SMALL_IMAGES = 100;
        protected readonly List<FrameType> MediaTypes = new List<FrameType>() { FrameType.Mjpeg, FrameType.H264, FrameType.H265 };

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ISearchImpl));

        protected ISearchAlgorithm ImageProcessor { get; } = new ISearchAlgorithm();

        protected ISearchPreferences SearchPreferences;

        protected List<MediaFrame> ISearchResults { get; } = new List<MediaFrame>();

        protected List<MediaFrame> Images { get; } = new List<MediaFrame>();

        protected readonly object ImagesLock = new object();
        /// <summary>
        /// Records how far AddResult has shrunk the results: 0 means untouched, 1 means cut to
        /// thumbnails, 2 means pixel data dropped. The value only rises, so each pass over the
        /// whole list runs once.
        /// </summary>
        private int _resultCompressionState;

        protected VaProgressInformation Progress { get; } = new VaProgressInformation();

        protected int FpsProcessTotal { get; set; }



        /// <summary>
        /// Hands over the TimeInSeconds left for the search
        /// </summary>
        public Action<int, int> UpdateTimeLeft { get; set; }

        /// <summary>
        /// Hands over the actual progres
        /// </summary>
        public Action<VaProgressInformation> UpdateProgressState { get; set; }

        /// <summary>
        /// Function for canceling an iSerach
        /// </summary>
        public Action Cancel { get; set; }

        /// <summary>
        /// Public cancel query, separate from the protected IsCanceled flag that
        /// GetSingleImageSynchronized sets on a read error.
        /// </summary>
        public Func<bool> IsCancelled { get; set; }

        protected bool IsCanceled { get; set; }

        protected int DeadTime { get; set; }
        protected MediaFrame ImageStart { get; set; }

        protected MediaFrame ImageEnd { get; set; }

        protected bool EndReached { get; set; }

        protected bool SearchEndReached { get; set; }

        protected long RequestedImageTime { get; set; }

        protected long SearchStart { get; set; }

        protected long SearchEnd { get; set; }

        protected long SearchStartNeu { get; set; }
        protected long SearchEndNeu { get; set; }


        protected long ActualImageTime { get; set; }

        protected DateTime SearchStartedTime { get; set; }

        protected UniversalShapeCollection AreaOfInterest = new UniversalShapeCollection();

        protected Thread ISearchIPThread { get; set; }

        protected IArchiveGridObject ArchiveCameraGridObject { get; private set; }

        public Action<long> JumpToPointInArchive { get; set; }

        


        /// <summary>
        /// Returns the same Progress instance each time, so callers see later updates to it.
        /// </summary>
        public VaProgressInformation GetProgress()
        {
            return Progress;
        }

        public virtual void Init(
            long camID,
            long startTime,
            long endTime,
            UniversalShapeCollection areasOfInterests,
            ISearchPreferences preferences,
            IEntityAgent entityAgent)
        {
            // The preferences, range and areas are stored before the camera lookup, so they are
            // kept even when the lookup fails and Init returns early.
            SearchPreferences = preferences;
            SearchEnd = endTime;
            SearchStart = startTime;
            AreaOfInterest = areasOfInterests;

            var camEntity = entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(camID);
            if (camEntity.Result != Error.OK)
            {
                // On a failed lookup any archive source from an earlier Init stays in place.
                return;
            }

            // A second Init replaces the old archive source: it is stopped and disposed first, and
            // then a generation-0 collection is forced.
            if (ArchiveCameraGridObject != null)
            {
                ArchiveCameraGridObject.Stop();
                ArchiveCameraGridObject.Dispose();
                ArchiveCameraGridObject = null;
                GC.Collect(0, GCCollectionMode.Forced);
            }

            // The camera object is built in live mode and initialized before its Entity and
            // LightEntity are read to build the archive source.
            var cgr = new CameraGridObjectImpl(camEntity.ReturnValue, StreamMode.Live, null, null);

            cgr.Init();

            var archiveMediaInfo = new MediaSourceAgent(cgr.Entity.InstallationID, cgr.Entity.ID);

            ArchiveCameraGridObject = new ArchiveCameraGridObject(
                cgr,
                archiveMediaInfo,
                new ArchiveTimeRestrictionCheckFactory(entityAgent).Create(cgr.LightEntity),
                15000.0
            );
        }

        /// <summary>
        /// Always returns (-1, -1, -1); no range is tracked here.
        /// </summary>
        public Tuple<long, long, long> ActualSearchRange()
        {
            return new Tuple<long, long, long>(-1, -1, -1);
        }

        /// <summary>
        /// Adds a frame in one of three tiers chosen by the count before the add. Above 200 all
        /// frames lose their pixel data and size. Above 50 they are cut so the longer side is 100
        /// pixels. Otherwise the frame is kept as is. Example: a 1920x1080 frame added at count 60
        /// becomes 100 by (100/1920)*1080 = 56.25, truncated to 56.
        /// </summary>
        protected void AddResult(MediaFrame mediaFrame)
        {
            if (ISearchResults.Count > MAX_NUMBER_OF_SMALL_IMAGES)
            {
                // The first time past 200, every stored frame is stripped; later frames are
                // stripped one at a time as they arrive.
                if (_resultCompressionState < 2)
                {
                    for (int i = 0; i < ISearchResults.Count; i++)
                    {
                        var mf = ISearchResults[i];
                        mf.FrameData = null;
                        mf.Width = 0;
                        mf.Height = 0;
                        ISearchResults[i] = mf;
                    }
                }

                _resultCompressionState = 2;

                mediaFrame.FrameData = null;
                mediaFrame.Width = 0;
                mediaFrame.Height = 0;
                ISearchResults.Add(mediaFrame);
            }
            else if (ISearchResults.Count > MAX_NUMBER_OF_BIG_IMAGES)
            {
                // The first time past 50, every stored frame is resized once; after that only the
                // new frame is resized.
                if (_resultCompressionState < 1)
                {
                    for (int i = 0; i < ISearchResults.Count; i++)
                    {
                        var mf = ISearchResults[i];
                        float width;
                        float height;
                        // Landscape or square frames fix the width at 100 and scale the height;
                        // portrait frames fix the height at 100 and scale the width.
                        if (mf.Width >= mf.Height)
                        {
                            width = MAX_WIDTH_HEIGHT_FOR_SMALL_IMAGES;
                            height = (MAX_WIDTH_HEIGHT_FOR_SMALL_IMAGES / mf.Width) * mf.Height;
                        }
                        else
                        {
                            height = MAX_WIDTH_HEIGHT_FOR_SMALL_IMAGES;
                            width = (MAX_WIDTH_HEIGHT_FOR_SMALL_IMAGES / mf.Height) * mf.Width;
                        }

                        ISearchResults[i] = ImageProcessing.ResizeMediaFrame(mf, (int)width, (int)height);
                    }
                }

                _resultCompressionState = 1;

                float finalWidth;
                float finalHeight;
                if (mediaFrame.Width >= mediaFrame.Height)
                {
                    finalWidth = MAX_WIDTH_HEIGHT_FOR_SMALL_IMAGES;
                    finalHeight = (MAX_WIDTH_HEIGHT_FOR_SMALL_IMAGES / mediaFrame.Width) * mediaFrame.Height;
                }
                else
                {
                    finalHeight = MAX_WIDTH_HEIGHT_FOR_SMALL_IMAGES;
                    finalWidth = (MAX_WIDTH_HEIGHT_FOR_SMALL_IMAGES / mediaFrame.Height) * mediaFrame.Width;
                }
                mediaFrame = ImageProcessing.ResizeMediaFrame(mediaFrame, (int)finalWidth, (int)finalHeight);

                ISearchResults.Add(mediaFrame);
            }
            else
            {
                ISearchResults.Add(mediaFrame);
            }
        }
   
        /// <summary>
        /// Wraps raw data as a ByteArray frame with the given time and size, then uses the tiered
        /// AddResult.
        /// </summary>
        protected void AddResult(byte[] data, long time, int w, int h)
        {
            AddResult(new MediaFrame(data, time, FrameType.ByteArray, w, h));
        }

        /// <summary>
        /// A range where start equals end still counts as valid.
        /// </summary>
        protected bool IsTimeValid()
        {
            return SearchStart <= SearchEnd;
        }

        /// <summary>
        /// Reads the frame at or before the given time as a byte array. Frames larger than 640x480
        /// (480x640 for portrait) are scaled down with their aspect ratio kept.
        /// </summary>
        protected MediaFrame GetSingleImageSynchronized(long time)
        {
            var mediaFrame = ArchiveCameraGridObject.RequestArchiveFrame(GotoMode.AbsoluteBackward, time, MediaFrameTargetFormat.ByteArrayTargetFormat);

            // A failed read sets all three end and cancel flags so a running search stops, but the
            // frame that came back is still measured and returned.
            if (mediaFrame.Result.Code != ErrorCode.OK)
            {
                Log.Error("GetSingleImageSynchronized", "Error getting a single Image: " + mediaFrame.Result?.ToString());
                EndReached = true;
                SearchEndReached = true;
                IsCanceled = true;
            }

            var height = mediaFrame.Height;
            var width = mediaFrame.Width;

            if (IsDownsizingNecessary(ref height, ref width))
            {
                mediaFrame = ImageProcessing.ResizeMediaFrame(mediaFrame, width, height);
            }

            return mediaFrame;
        }

        /// <summary>
        /// Computes the downscaled size in place and reports whether a resize is needed. For
        /// portrait frames the width is capped at 480, or else the height at 640; for other frames
        /// the width is capped at 640, or else the height at 480. Only one cap is applied per call.
        /// Example: 1920x1080 gives 640 by 1080*640/1920 = 360, while 1000x1000 gives 640x640.
        /// </summary>
        private bool IsDownsizingNecessary(ref int tHeight, ref int tWidth)
        {
            if (tHeight > tWidth)
            {
                if (tWidth > 480)
                {
                    tHeight = (int)(((float)tHeight) * 480.0f / ((float)tWidth));
                    tWidth = 480;

                    return true;
                }
                if (tHeight > 640)
                {
                    tWidth = (int)(((float)tWidth) * 640.0f / ((float)tHeight));
                    tHeight = 640;

                    return true;
                }
                
                return false;
            }
            else
            {
                if (tWidth > 640)
                {
                    tHeight = (int)(((float)tHeight) * 640.0f / ((float)tWidth));
                    tWidth = 640;

                    return true;
                }
                if (tHeight > 480)
                {
                    tWidth = (int)(((float)tWidth) * 480.0f / ((float)tHeight));
                    tHeight = 480;

                    return true;
                }
                
                return false;
            }
            
        }


        

        /// <summary>
        /// Scales relative coordinates (0 to 1) to pixels, truncating toward zero.
        /// </summary>
        private System.Drawing.Point[] GetAbsolutePoints(IReadOnlyList<System.Windows.Point> points, int width, int height)
        {
            var pointArray = new System.Drawing.Point[points.Count];
            for (var i = 0; i < points.Count; i++)
            {
                pointArray[i] = new System.Drawing.Point((int)(points[i].X * width), (int)(points[i].Y * height));
            }
            return pointArray;
        }

        /// <summary>
        /// only works for 4 relational points
        /// since the Rectangle the user draws is always parallel to the sides and in the cameras coordinate system the result equals 
        /// the "absolute" Rectangle which provides the function below
        /// </summary>
        /// <returns>Rectangle which includes the relational points</returns>
        private Rectangle GetAbsoluteRectangleFromRelativePoints(IReadOnlyCollection<System.Windows.Point> points, int width, int height)
        {
            // Any other point count yields an empty rectangle, so nothing gets drawn for that
            // shape.
            if (points.Count != 4)
            {
                return new Rectangle();
            }

            // The start values assume coordinates between 0 and 1. toY ends up as the smallest Y
            // (the top edge) and fromY as the largest (the bottom edge).
            double fromX = 1.0;
            double toX = 0.0;
            double fromY = 0.0;
            double toY = 1.0;

            foreach (var point in points)
            {
                fromX = Math.Min(fromX, point.X);
                toX = Math.Max(toX, point.X);

                toY = Math.Min(toY, point.Y);
                fromY = Math.Max(fromY, point.Y);
            }

            // Example: corners (0.2,0.1), (0.6,0.1), (0.6,0.5) and (0.2,0.5) at 640x480 give x
            // 128, y 48, width 256 and height 192.
            var x = fromX * width;
            var y = toY * height;
            var w = (toX - fromX) * width;
            var h = (fromY - toY) * height;

            return new Rectangle((int)x, (int)y, (int)w, (int)h);
        }

        /// <summary>
        /// Paints the mask white on black: rectangles and ellipses use the bounding box of their
        /// four points, and polygons and polylines use their scaled points. Each shape is outlined,
        /// then filled.
        /// </summary>
        protected byte[] CalculateMask(UniversalShapeCollection detectionMaskCollection, int width, int height)
        {
            System.Drawing.Image maskImage = new Bitmap(width, height);
            System.Drawing.Graphics maskImagePainter = System.Drawing.Graphics.FromImage(maskImage);
            maskImagePainter.Clear(Color.Black);
            var brush = new SolidBrush(Color.FromArgb(255, Color.White));

            for (int i = 0; i < detectionMaskCollection.Count; i++)
            {
                // Each shape runs in its own try block, so a shape that throws is logged and
                // skipped while the others are still drawn.
                try
                {
                    if (detectionMaskCollection[i] == null)
                        continue;
                    switch (detectionMaskCollection[i].Type)
                    {
                        case ShapeType.Rectangle:

                            maskImagePainter.DrawRectangle(new Pen(Color.White), GetAbsoluteRectangleFromRelativePoints(detectionMaskCollection[i].Points, width, height));

                            maskImagePainter.FillRectangle(brush, GetAbsoluteRectangleFromRelativePoints(detectionMaskCollection[i].Points, width, height));

                            break;

                        case ShapeType.Ellipse:

                            maskImagePainter.DrawEllipse(new Pen(Color.White), GetAbsoluteRectangleFromRelativePoints(detectionMaskCollection[i].Points, width, height));
                            maskImagePainter.FillEllipse(brush, GetAbsoluteRectangleFromRelativePoints(detectionMaskCollection[i].Points, width, height));

                            break;

                        case ShapeType.Polygon:
                        case ShapeType.Polyline:

                            maskImagePainter.DrawPolygon(new Pen(Color.White), GetAbsolutePoints(detectionMaskCollection[i].Points, width, height));

                            maskImagePainter.FillPolygon(brush, GetAbsolutePoints(detectionMaskCollection[i].Points, width, height));

                            break;
                        // Lines add nothing to the mask.
                        case ShapeType.Line:
                        
                            break;
                    }
                }
                catch (Exception exc)
                {
                    Log.Error("CalculateMasks", exc.Message);
                }
            }

            try
            {
                // Returns the mask as a BGR byte array, or null if the conversion throws.
                return ImageProcessing.ConvertBitmapToBgrByteArray(new Bitmap(maskImage));
            }
            catch (Exception exc)
            {
                Log.Info("CalculateMask", "Exception: " + exc?.ToString());
            }

            return null;
        }

        public void Dispose()
        {
            // Does nothing when Init never built an archive source.
            if (ArchiveCameraGridObject == null)
            {
                return;
            }

            ArchiveCameraGridObject.Stop();
            ArchiveCameraGridObject.Dispose();
        }
    }
}
