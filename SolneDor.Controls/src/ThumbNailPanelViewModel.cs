/*
 * Keeps a strip of seven archive keyframe thumbnails from one camera centred on a moving current
 * time. Becoming visible opens an archive stream object and builds the strip; CurrentTime and
 * VisibleDuration changes then run Update, which slides the strip through LeftMargin and, once the
 * time drifts past half a thumb interval, loads one new thumbnail at one end and drops the other.
 * Three parallel collections hold each slot's timestamp, image and masking rectangle and must keep
 * the same length and order. Ranges passed to UpdateCumulatedRanges decide which slots get real
 * frames and how their masks are clipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using CameraGridObject = SolneDor.Media.GridObjects.ICameraGridObject;

namespace SolneDor.Controls
{
    /// <summary>
    /// Must be made visible before time changes have any effect, since Update and UpdateAllThumbs
    /// return at once while no stream object exists; Dispose releases only that stream object.
    /// </summary>
    public class ThumbNailPanelViewModel : DependencyObject, IDisposable
    {
        /// <summary>
        /// Resolves the full camera entity once, through the installation's entity agent. The seven
        /// blank images and unclipped masks are placeholders, while ThumbnailInfo starts empty and
        /// is filled only by UpdateAllThumbs.
        /// </summary>
        public ThumbNailPanelViewModel(LightweightEntity cameraLight)
        {
            this.CameraHeavyweightEntity = InstallationManager.GetInstance().GetInstallation(cameraLight.InstallationID).EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(cameraLight.ID).ReturnValue;
            this.ThumbnailInfo = new List<ThumbnailInfo>();
            this.ThumbnailImages = new ObservableCollection<BitmapSource>
                                       {
                                           new BitmapImage(), 
                                           new BitmapImage(), 
                                           new BitmapImage(), 
                                           new BitmapImage(), 
                                           new BitmapImage(), 
                                           new BitmapImage(), 
                                           new BitmapImage()
                                       };
            this.ThumbnailMaskingRectangle = new ObservableCollection<Rect>
                                                 {
                                                     new Rect(0, 0, ThumbnailWidth, 45),
                                                     new Rect(0, 0, ThumbnailWidth, 45),
                                                     new Rect(0, 0, ThumbnailWidth, 45),
                                                     new Rect(0, 0, ThumbnailWidth, 45),
                                                     new Rect(0, 0, ThumbnailWidth, 45),
                                                     new Rect(0, 0, ThumbnailWidth, 45),
                                                     new Rect(0, 0, ThumbnailWidth, 45),
                                                 };
        }

        #region Dependency Properties

        public static readonly DependencyProperty LeftMarginProperty =
            DependencyProperty.Register("LeftMargin", typeof(long), typeof(ThumbNailPanelViewModel),
                new UIPropertyMetadata(-80L));

        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility",
            typeof (Visibility), typeof (ThumbNailPanelViewModel),
            new UIPropertyMetadata(Visibility.Collapsed, OnVisibilityChangedStatic));

        /// <summary>
        /// Forwards a visibility change to the instance
        /// </summary>
        /// <param name="source">Active Instance</param>
        /// <param name="e">Property changed</param>
        private static void OnVisibilityChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as ThumbNailPanelViewModel).OnVisibilityChanged((Visibility)e.NewValue);
        }

        /// <summary>
        /// Handles new visibility
        /// </summary>
        /// <param name="visibility"></param>
        public void OnVisibilityChanged(Visibility visibility)
        {
            // Any earlier stream object is disposed before a new one is created; the strip is
            // rebuilt before Update because Update reads ThumbnailInfo[3].
            if (visibility == Visibility.Visible)
            {
                if (this.CameraGridObject != null)
                {
                    this.CameraGridObject.Dispose();
                    this.CameraGridObject = null;
                }
                this.CameraGridObject = new CameraGridObjectImpl(this.CameraHeavyweightEntity, StreamMode.Archive);
                this.CameraGridObject.Init();
                UpdateAllThumbs();
                Update();
            }
            else
            {

                // Hiding releases the stream object but leaves thumbnails, ranges and margin as
                // they are.
                if (this.CameraGridObject != null)
                {
                    this.CameraGridObject.Dispose();
                    this.CameraGridObject = null;
                }
            }
        }

        /// <summary>
        /// Index i in this list, ThumbnailImages and ThumbnailMaskingRectangle describes the same
        /// slot; right after a rebuild slot 3 sits exactly at the current time.
        /// </summary>
        public List<ThumbnailInfo> ThumbnailInfo { get; private set; }
        public ObservableCollection<BitmapSource> ThumbnailImages { get; private set; }
        public ObservableCollection<Rect> ThumbnailMaskingRectangle { get; private set; }

        public long LeftMargin
        {
            get
            {
                return (long)this.GetValue(LeftMarginProperty);
            }

            set
            {
                // Off the UI thread the assignment is queued with BeginInvoke and the setter
                // returns at once, so a read right after such a set may still see the old margin.
                if (!this.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke((Action)(() => { this.LeftMargin = value; }));
                    return;
                }

                SetValue(LeftMarginProperty, value);
            }
        }

        private long VisibleDurationProperty;
        public long VisibleDuration
        {
            get { return this.VisibleDurationProperty; }
            set
            {
                // Only a real change rebuilds the strip, because the spacing between thumbs is
                // derived from this value.
                if (this.VisibleDurationProperty != value)
                {
                    VisibleDurationProperty = value;
                    UpdateAllThumbs();
                    Update();
                }
            }
        }

        private long CurrentTimeProperty;
        public long CurrentTime
        {

            get { return CurrentTimeProperty; }
            set
            {
                // Every set, even of the same value, runs Update, so stepping the time moves the
                // strip continuously.
                CurrentTimeProperty = value;
                Update();
            }
        }

        #endregion
        #region Fields

        /// <summary>
        /// Pixel width of one thumbnail; the 41.5 used in CalcMaskForImage is its half.
        /// </summary>
        private const double ThumbnailWidth = 83d;
        /// <summary>
        /// Pixel width the visible duration is spread across when time is turned into pixels.
        /// </summary>
        private const long VisibleWidth = 420L;

        private SolneDor.BusinessLogic.HeavyweightEntity CameraHeavyweightEntity;
        private bool Disposed = false;

        CameraGridObject CameraGridObject;

        #endregion
        #region Methods

        public SolneDor.Base.Range GetCorrespondingRange(long timeStamp)
        {
            foreach (var range in CumulatedRanges)
            {
                if (range.Contains(timeStamp))
               {
                    return range;
                }
            }
            return null;
        }

        /// <summary>
        /// Empty until UpdateCumulatedRanges is called, so until then every slot counts as
        /// unrecorded and stays blank.
        /// </summary>
        private List<SolneDor.Base.Range> CumulatedRanges = new List<SolneDor.Base.Range>();

        public bool TimeExistInRange(long timeStamp)
        {
            foreach (var range in CumulatedRanges)
            {
                if (range.Contains(timeStamp))
                {
                    return true;
                }
            }
            return false;
        }

        private void UpdateAllThumbs()
        {
            if (this.CameraGridObject == null)
            {
                return;
            }
            // One fifth of the visible duration separates neighbouring thumbs, and starting three
            // intervals back puts slot 3 at the current time; e.g. duration 5000 and current time
            // 10000 give interval 1000 and timestamps 7000 through 13000.
            long everyTimeStamp = this.VisibleDuration / 5;

            long startTimestamp = CurrentTimeProperty - (3 * everyTimeStamp);

            // The three collections are cleared and refilled together, so each ends with exactly
            // seven aligned entries.
            this.ThumbnailInfo.Clear();
            this.ThumbnailImages.Clear();
            this.ThumbnailMaskingRectangle.Clear();

            for (int i = 0; i < 7; i++)
            {
                long timeStamp = startTimestamp + (i * everyTimeStamp);
                // Only timestamps inside a range request a keyframe from the archive; the rest get
                // a blank image, ImageLoaded false and an unclipped mask, which
                // UpdateCumulatedRanges can fill in later.
                if (TimeExistInRange(timeStamp))
                {
                    MediaFrame frame =
                    this.CameraGridObject.RequestArchiveFrame(GotoMode.Keyframes, timeStamp,
                                                        MediaFrameTargetFormat.BitmapImageTargetFormat);
                    var temp = (BitmapSource)frame.FrameData;

                    this.ThumbnailImages.Add(temp);
                    this.ThumbnailInfo.Add(new ThumbnailInfo(timeStamp, true));

                    var mask = CalcMaskForImage(timeStamp);
                    this.ThumbnailMaskingRectangle.Add(mask);
                    Log.Info("Info", "Rectangle X1: " + mask.BottomLeft + "X2: " + mask.BottomRight);
                }
                else
                {
                    var temp = new BitmapImage();
                    this.ThumbnailImages.Add(temp);
                    this.ThumbnailInfo.Add(new ThumbnailInfo(timeStamp, false));
                    this.ThumbnailMaskingRectangle.Add(new Rect(0, 0, ThumbnailWidth, 45));
                }
            }
        }

        /// <summary>
        /// Reached only after TimeExistInRange succeeded, so GetCorrespondingRange finds a range
        /// here.
        /// </summary>
        private Rect CalcMaskForImage(long newTimestamp)
        {
            SolneDor.Base.Range range = GetCorrespondingRange(newTimestamp);

            double durationPerPixle = (double)VisibleDuration / VisibleWidth;

            var L_Time = newTimestamp - range.Start;
            var R_Time = range.Stop - newTimestamp;

            double sideL_InPixle = L_Time / durationPerPixle;
            double sideR_InPixle = R_Time / durationPerPixle;
            
            double width_Left = 0;
            double width_Right = ThumbnailWidth;
            // A range start nearer than 41.5 px moves the mask's left edge in by the shortfall,
            // and a range stop nearer than 37.5 px sets the width to 41.5 plus that distance; e.g.
            // duration 4200 gives 10 time units per pixel, so a range starting 200 before and
            // ending 100 after the timestamp yields x 21.5 and width 51.5.
            if (sideL_InPixle < 41.5)
            {
                width_Left = 41.5 - sideL_InPixle;
            }
            if (sideR_InPixle < 37.5)
            {
                width_Right = 41.5 + sideR_InPixle;
            }

            return new Rect(width_Left, 0, width_Right, 45);
        }

        static ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected virtual void Update()
        {
            if (this.CameraGridObject == null)
            {
                return;
            }

            // Returning here also keeps the time-per-pixel factor below from being zero.
            if (VisibleDurationProperty == 0)
            {
                //nothing to display
                return;
            }
    
            double totalTimePerPixel = (double)this.VisibleDuration / VisibleWidth;

            // Slot 3 is the reference thumb; the margin follows the drift from it in pixels, kept
            // under 100 px by the remainder; e.g. 10 units per pixel and a drift of 300 give -84 -
            // 30 = -114.
            long refTimestamp = this.ThumbnailInfo[3].Timestamp;
            long deltaToRefTimestamp = this.CurrentTime - refTimestamp;
            this.LeftMargin = -84 - (long)((deltaToRefTimestamp / totalTimePerPixel) % 100);


            long delta = this.CurrentTime - refTimestamp;
            long everyTimeStamp = this.VisibleDuration / 5;

            // A jump of more than one and a half thumb intervals, more than one shift can make up, rebuilds
            // the whole strip around the current time.
            if (Math.Abs(delta) > everyTimeStamp * 3 / 2)
            {
                UpdateAllThumbs();
                this.LeftMargin = -84;
                delta = 0;
            }

            // With interval 1000, a drift of 600 shifts one thumb, right for later times and left
            // for earlier ones, while a drift of exactly 500 does not; a drift of 1600 was already
            // rebuilt above. The margins -126 and -42 are -84 minus or plus 42.
            if (Math.Abs(delta) > everyTimeStamp / 2)
            {
                //time to load a new image, and remove one from the list, so that always 7 images in here
                Log.Info("Info", "Load a new Thumbnail");
                if (delta < 0)
                {
                    LoadLeftImage(everyTimeStamp);
                    this.LeftMargin = -126;
                }
                if (delta > 0)
                {

                    LoadRightImage(everyTimeStamp);
                    this.LeftMargin = -42;
                }
            }
            Log.Info("Update", "Margin = " + this.LeftMargin);
        }

        /// <summary>
        /// Appends the slot one interval after the last one and then drops slot 0, so the count
        /// stays seven and the middle slot moves one interval later.
        /// </summary>
        private void LoadRightImage(long DurationOfOneThumbnails)
        {
            Log.Info("Info", "Load right");
            long lastTimestamp = this.ThumbnailInfo[this.ThumbnailInfo.Count - 1].Timestamp + DurationOfOneThumbnails;
            if (TimeExistInRange(lastTimestamp))
            {
                MediaFrame mediaFrame = this.CameraGridObject.RequestArchiveFrame(GotoMode.Keyframes, lastTimestamp, MediaFrameTargetFormat.BitmapImageTargetFormat);

                var temp = (BitmapSource)mediaFrame.FrameData;

                this.ThumbnailImages.Add(temp);
                this.ThumbnailInfo.Add(new ThumbnailInfo(lastTimestamp, true));

                var mask = CalcMaskForImage(lastTimestamp);
                this.ThumbnailMaskingRectangle.Add(mask);
            }
            else
            {
                var temp = new BitmapImage();
                this.ThumbnailImages.Add(temp);
                this.ThumbnailInfo.Add(new ThumbnailInfo(lastTimestamp, false));
                this.ThumbnailMaskingRectangle.Add(new Rect(0, 0, ThumbnailWidth, 45));
            }
            this.ThumbnailInfo.RemoveAt(0);
            this.ThumbnailImages.RemoveAt(0);
            this.ThumbnailMaskingRectangle.RemoveAt(0);

        }

        /// <summary>
        /// Mirror of LoadRightImage: inserts the slot one interval before the first one and drops
        /// the last.
        /// </summary>
        private void LoadLeftImage(long DurationOfOneThumbnails)
        {
            Log.Info("Info", "Load left");
            long lastTimestamp = this.ThumbnailInfo[0].Timestamp - DurationOfOneThumbnails;
            if (TimeExistInRange(lastTimestamp))
            {
                MediaFrame mediaFrame = this.CameraGridObject.RequestArchiveFrame(GotoMode.Keyframes, lastTimestamp, MediaFrameTargetFormat.BitmapImageTargetFormat);
                var temp = (BitmapSource)mediaFrame.FrameData;

                this.ThumbnailImages.Insert(0, temp);
                this.ThumbnailInfo.Insert(0, new ThumbnailInfo(lastTimestamp, true));

                var mask = CalcMaskForImage(lastTimestamp);
                this.ThumbnailMaskingRectangle.Insert(0, mask);
            }
            else
            {
                var temp = new BitmapImage();
                this.ThumbnailImages.Insert(0, temp);
                this.ThumbnailInfo.Insert(0, new ThumbnailInfo(lastTimestamp, false));
                this.ThumbnailMaskingRectangle.Insert(0, new Rect(0, 0, ThumbnailWidth, 45));
            }
            this.ThumbnailInfo.RemoveAt(this.ThumbnailInfo.Count - 1);
            this.ThumbnailImages.RemoveAt(this.ThumbnailImages.Count - 1);
            this.ThumbnailMaskingRectangle.RemoveAt(this.ThumbnailMaskingRectangle.Count - 1);
        }

        public void UpdateCumulatedRanges(List<SolneDor.Base.Range> list)
        {
            try
            {
                // Stores the passed list itself, so later changes the caller makes to it are seen
                // here too.
                this.CumulatedRanges = list;


                // Before the strip has been built there are no slots to refresh, so only the
                // ranges are kept.
                if (this.ThumbnailInfo.Count < 7 || this.ThumbnailMaskingRectangle.Count < 7)
                {
                    return;
                }



                // Slots whose timestamp now lies in a range get their frame fetched once, guarded
                // by ImageLoaded, and their mask recomputed for the new range bounds; slots
                // outside every range keep their current image and mask.
                for (int i = 0; i < 7; i++)
                {
                    if (TimeExistInRange(this.ThumbnailInfo[i].Timestamp))
                    {
                        if (!this.ThumbnailInfo[i].ImageLoaded)
                        {
                            MediaFrame frame =
                                this.CameraGridObject.RequestArchiveFrame(GotoMode.Keyframes, this.ThumbnailInfo[i].Timestamp,
                                                                      MediaFrameTargetFormat.BitmapImageTargetFormat);
                            this.ThumbnailImages[i] = (BitmapSource)frame.FrameData;
                            this.ThumbnailInfo[i].ImageLoaded = true;
                        }
                        Rect mask = CalcMaskForImage(this.ThumbnailInfo[i].Timestamp);
                        this.ThumbnailMaskingRectangle[i] = mask;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception, such as one from a frame request, is logged and swallowed,
                // leaving earlier slots updated and later ones unchanged.
                Log.Info("UpdateCumulatedRanges", "Exception: " + exc);
            }
        }


        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Later calls return at once; Disposed is read nowhere else, so becoming visible again
            // still opens a new stream object.
            if (this.Disposed)
            {
                return;
            }

            if (this.CameraGridObject != null)
            {
                this.CameraGridObject.Dispose();
                this.CameraGridObject = null;
            }
            this.Disposed = true;
        }
        #endregion


    }
}
