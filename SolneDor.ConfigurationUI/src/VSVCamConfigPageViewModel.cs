/*
 * Lets the user pick a crop rectangle for a camera's first video source. The rectangle is held
 * both as absolute pixels (X, Y, Width, Height) and as a shape drawn over a snapshot in a
 * shape-drawing view model that uses relative 0..1 coordinates. UpdateViewModel loads the stored
 * cropping and aspect-ratio flags, shows a placeholder and starts a media agent whose Active
 * service event requests a JPEG snapshot; UpdateEntity writes the values back. Number edits reach
 * the drawing through UpdateRegion and AbsoluteToRelative, drawing edits reach the numbers through
 * RegionsChangedEventCallback and RelativeToAbsolute, and _ignoreChanged stops the two directions
 * from feeding each other.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.TextResources;
using SolneDor.Base;
using SolneDor.Controls;

using System.Windows;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Shapes;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Cameras;
using SolneDor.Media.GridObjects;
using System.IO;
using System.Windows.Media.Imaging;

using ButtonChange = System.Tuple<System.String, System.Boolean>;
using CalculateGridLengthPairCallback = System.Func<System.Windows.GridLength, System.Tuple<System.Windows.GridLength, System.Windows.GridLength>>;

using HeavyweightGuid = System.Guid;


namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Page view model for the cropping settings; its editable values are dependency properties, so
    /// their change callbacks run on every set.
    /// </summary>
    public class VSVCamConfigPageViewModel : VSConfigPageViewModel
    {
        #region fields

        /// <summary>
        /// Only index 0 of VideoSources and SelectedCaptureModes is read; this field must be set
        /// before UpdateViewModel, UpdateEntity or the reload command run, as they dereference it
        /// without a null check.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource;
        /// <summary>
        /// Only VideoServers[0] is read, for the capture-mode resolution that sizes snapshots and
        /// scales between relative and absolute coordinates.
        /// </summary>
        public MultiVideoServerConfiguration VideoServer;
        /// <summary>
        /// Re-entrancy guard: while true, UpdateRegion does nothing and UpdateAspectRatio is
        /// skipped, so property sets made inside a conversion do not redraw the shape or start a
        /// second ratio adjustment.
        /// </summary>
        bool _ignoreChanged = false;
        /// <summary>
        /// Created on first use by UpdateViewModel (only for an enabled source) or by the reload
        /// command, and reused after that.
        /// </summary>
        private IMediaAgent _camAgent = null;
        #endregion

        #region props
        /// <summary>
        /// Holds the drawn crop rectangle in relative coordinates; it is configured once by
        /// InitShapeDrawingViewModel.
        /// </summary>
        public ShapeDrawingControlViewModel DrawingViewModel
        {
            get { return (ShapeDrawingControlViewModel)GetValue(DrawingViewModelProperty); }
            set { SetValue(DrawingViewModelProperty, value); }
        }

        #region Dependency properties

        public static readonly DependencyProperty DrawingViewModelProperty =
            DependencyProperty.Register("DrawingViewModel", typeof(ShapeDrawingControlViewModel),
                                        typeof(VSVCamConfigPageViewModel));
        // AspectRatio 4:3 props
        public bool AspectRatio4to3
        {
            get { return (bool)GetValue(AspectRatio4to3Property); }
            set { SetValue(AspectRatio4to3Property, value); }
        }
        // AspectRatio 16:9 props
        public bool AspectRatio16to9
        {
            get { return (bool)GetValue(AspectRatio16to9Property); }
            set { SetValue(AspectRatio16to9Property, value); }
        }

        // AspectRatioAny props
        public bool AspectRatioAny
        {
            get { return (bool)GetValue(AspectRatioAnyProperty); }
            set { SetValue(AspectRatioAnyProperty, value); }
        }
        // AspectRatioOption Available Props
        public bool AspectRatio4to3Available
        {
            // The three Available flags are set true by UpdateViewModel, the Any flag only for IP
            // camera device types; nothing in this class sets them back to false.
            get { return (bool)GetValue(AspectRatio4to3AvailableProperty); }
            set { SetValue(AspectRatio4to3AvailableProperty, value); }
        }
        public bool AspectRatio16to9Available
        {
            get { return (bool)GetValue(AspectRatio16to9AvailableProperty); }
            set { SetValue(AspectRatio16to9AvailableProperty, value); }
        }

        public bool AspectRatioAnyAvailable
        {
            get { return (bool)GetValue(AspectRatioAnyAvailableProperty); }
            set { SetValue(AspectRatioAnyAvailableProperty, value); }
        }
        public int X
        {
            get { return (int)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }
        public int Y
        {
            get { return (int)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
        public int Width
        {
            get { return (int)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        public int Height
        {
            get { return (int)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        /// <summary>
        /// XMax, YMax, WidthMax and HeightMax are the bounds that keep the rectangle inside the
        /// image, for example XMax is image width minus Width; both conversion methods recompute
        /// them.
        /// </summary>
        public int XMax
        {
            get { return (int)GetValue(XMaxProperty); }
            set { SetValue(XMaxProperty, value); }
        }
        public int YMax
        {
            get { return (int)GetValue(YMaxProperty); }
            set { SetValue(YMaxProperty, value); }
        }
        public int WidthMax
        {
            get { return (int)GetValue(WidthMaxProperty); }
            set { SetValue(WidthMaxProperty, value); }
        }
        public int HeightMax
        {
            get { return (int)GetValue(HeightMaxProperty); }
            set { SetValue(HeightMaxProperty, value); }
        }
        public int ActualImageWidth
        {
            get { return (int)GetValue(ActualImageWidthProperty); }
            set { SetValue(ActualImageWidthProperty, value); }
        }
        public int ActualImageHeight
        {
            get { return (int)GetValue(ActualImageHeightProperty); }
            set { SetValue(ActualImageHeightProperty, value); }
        }
        /// <summary>
        /// Starts as the placeholder image set by UpdateViewModel and is replaced by each
        /// successfully decoded snapshot.
        /// </summary>
        public BitmapSource Image
        {
            get { return (BitmapSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Each ratio flag runs OnAspectRatioChanged, which acts only when a flag becomes true.
        /// </summary>
        private static readonly DependencyProperty AspectRatio4to3Property =
                    DependencyProperty.Register("AspectRatio4to3", typeof(bool), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnAspectRatioChanged));
        private static readonly DependencyProperty AspectRatio16to9Property =
            DependencyProperty.Register("AspectRatio16to9", typeof(bool), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnAspectRatioChanged));
        private static readonly DependencyProperty AspectRatioAnyProperty =
            DependencyProperty.Register("AspectRatioAny", typeof(bool), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnAspectRatioChanged));
        /// <summary>
        /// All four rectangle values share OnCroppingCoordinatesChanged, which passes the property
        /// name on so the ratio adjustment knows which side was edited.
        /// </summary>
        private static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnCroppingCoordinatesChanged));
        private static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnCroppingCoordinatesChanged));
        private static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnCroppingCoordinatesChanged));
        private static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnCroppingCoordinatesChanged));
        /// <summary>
        /// The bounds have no change callback: they are outputs of the conversions, so setting them
        /// never redraws the shape.
        /// </summary>
        private static readonly DependencyProperty XMaxProperty =
            DependencyProperty.Register("XMax", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata());
        private static readonly DependencyProperty YMaxProperty =
            DependencyProperty.Register("YMax", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata());
        private static readonly DependencyProperty WidthMaxProperty =
            DependencyProperty.Register("WidthMax", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata());
        private static readonly DependencyProperty HeightMaxProperty =
            DependencyProperty.Register("HeightMax", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata());
        private static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(BitmapSource), typeof(VSVCamConfigPageViewModel));
        private static readonly DependencyProperty AspectRatio4to3AvailableProperty =
            DependencyProperty.Register("AspectRatio4to3Available", typeof(bool), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty AspectRatio16to9AvailableProperty =
            DependencyProperty.Register("AspectRatio16to9Available", typeof(bool), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty AspectRatioAnyAvailableProperty =
            DependencyProperty.Register("AspectRatioAnyAvailable", typeof(bool), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        /// <summary>
        /// Defaults to 100 through its registration metadata, as does ActualImageHeight.
        /// </summary>
        private static readonly DependencyProperty ActualImageWidthProperty =
            DependencyProperty.Register("ActualImageWidth", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(100));
        private static readonly DependencyProperty ActualImageHeightProperty =
            DependencyProperty.Register("ActualImageHeight", typeof(int), typeof(VSVCamConfigPageViewModel), new UIPropertyMetadata(100));


        #endregion

        #endregion


        #region commands

        /// <summary>
        /// Bound to ReloadImageCommandHandler in InitCommands.
        /// </summary>
        public ICommand ReloadCommand
        {
            get;
            private set;
        }
        #endregion

        public VSVCamConfigPageViewModel()
        {
            // Held true while the drawing view model is built, so no setup change is reported as a
            // user edit.
            this.IgnoreModified = true;
            
            PageCaption = Resource1.Configuration_VCam;

            InitCommands();
            InitShapeDrawingViewModel();


            this.IgnoreModified = false;
        }

        private void InitCommands()
        {
            this.ReloadCommand = new RelayCommand((param) => this.ReloadImageCommandHandler());
        }

        /// <summary>
        /// Restricts drawing to rectangles shown as a translucent red fill with a transparent
        /// border, so the cropped area appears as a red tint on the snapshot.
        /// </summary>
        private void InitShapeDrawingViewModel()
        {
            this.DrawingViewModel = new ShapeDrawingControlViewModel();
            this.DrawingViewModel.SetSupportedDrawingModes(ShapeType.Rectangle);
            this.DrawingViewModel.DefaultShapeBorderColor = System.Windows.Media.Colors.Transparent;
            // Every edit of the drawn shape calls RegionsChangedEventCallback, which converts it
            // back into X, Y, Width and Height.
            this.DrawingViewModel.OnElementModified += RegionsChangedEventCallback;
            this.DrawingViewModel.CurrentShapeColor = System.Windows.Media.Colors.Red;
            this.DrawingViewModel.DefaultShapeColor = System.Windows.Media.Colors.Red;
            this.DrawingViewModel.ShapeOpacity = 0.2;
            this.DrawingViewModel.SelectedShapeOpacity = 0.2;
        }

        /// <summary>
        /// Creates the agent if neither UpdateViewModel nor an earlier reload did, then asks it for
        /// a snapshot sized to the server's capture mode; the decoded image arrives later in
        /// JpegSnapshotCallback.
        /// </summary>
        private void ReloadImageCommandHandler()
        {
            // This path does not check Enabled and does not subscribe OnService; it requests the
            // snapshot directly below.
            if (this._camAgent == null)
            {
                _camAgent = MediaAgentFactory.CreateMediaAgentInstance(this.VideoSource.VideoSources[0]);
                _camAgent.Init(StreamMode.SnapShotSample);
            }
            if (this._camAgent != null)
            {
                //fetching actual image size of the camera to better calculate because of widht and height swap issue in WPF

                CameraResolution calCR;
                // Uses the server's configured capture-mode resolution, or the device definition's
                // default capture mode when none is set; OnService makes the same choice.
                if (this.VideoServer.VideoServers[0].CaptureModeResolution != null)
                {
                    calCR = this.VideoServer.VideoServers[0].CaptureModeResolution;
                }
                else
                {
                    calCR = this.VideoServer.VideoServers[0].DeviceDefinition.DefaultCaptureMode.Resolution;
                }

                _camAgent.GetJpegSnapshot(JpegSnapshotCallback, calCR.Width, calCR.Height);

                // The drawn rectangle is cleared now and redrawn by UpdateRegion when the snapshot
                // callback succeeds.
                if (DrawingViewModel != null)
                {
                    DrawingViewModel.ClearElements();
                }
            }
        }

        #region OnPropertyChanged

        /// <summary>
        /// Reacts only when a ratio flag turns true and the page is not loading; turning a flag off
        /// changes nothing else. The property name tells UpdateAspectRatio which ratio to apply.
        /// </summary>
        public static void OnAspectRatioChanged(DependencyObject source,
                                                DependencyPropertyChangedEventArgs e)
        {
            VSVCamConfigPageViewModel page = (VSVCamConfigPageViewModel)source;
            if (page != null && e.OldValue != e.NewValue && (bool)e.NewValue && !page.IgnoreModified)
            {
                page.UpdateAspectRatio(e.Property.Name);
                page.OnMultiConfigValueChanged();
            }
        }
        /// <summary>
        /// Every change of X, Y, Width or Height outside loading redraws the shape and reports the
        /// change; during a conversion UpdateRegion returns early because _ignoreChanged is set,
        /// but OnMultiConfigValueChanged still runs.
        /// </summary>
        public static void OnCroppingCoordinatesChanged(DependencyObject source,
                                        DependencyPropertyChangedEventArgs e)
        {
            VSVCamConfigPageViewModel page = (VSVCamConfigPageViewModel)source;
            if (page != null && e.OldValue != e.NewValue && !page.IgnoreModified)
            {
                page.UpdateRegion(e.Property.Name);
                page.OnMultiConfigValueChanged();
            }
        }
        #endregion

        #region privats functions
        /// <summary>
        /// Applies the newly chosen ratio by recomputing Width from Height, or Height from Width
        /// when the wider result would not fit; the guard stops those sets from re-entering through
        /// UpdateRegion.
        /// </summary>
        private void UpdateAspectRatio(String propertyNameEvent)
        {
            if (!this._ignoreChanged)
            {
                this._ignoreChanged = true;
                // Example: Height 480 and WidthMax 800 give 480 * 4 / 3 = 640, which fits, so
                // Width becomes 640; if it did not fit, Height would be derived from Width, and if
                // neither fits nothing changes.
                if (this.AspectRatio4to3 && propertyNameEvent.Equals(AspectRatio4to3Property.Name))
                {
                    if ((int)(Height * 4.0 / 3.0) <= WidthMax)
                    {
                        Width = (int)(Height * 4.0 / 3.0);
                    }
                    else
                        if ((int)(Width / (4.0 / 3.0)) <= HeightMax)
                        {
                            Height = (int)(Width / (4.0 / 3.0));
                        }
                }
                // Example for 16:9: Height 480 gives 853, which exceeds a WidthMax of 800, so with
                // Width 800 Height becomes 800 / (16 / 9) = 450 provided HeightMax allows it.
                if (this.AspectRatio16to9 && propertyNameEvent.Equals(AspectRatio16to9Property.Name))
                {
                    if ((int)(Height * 16.0 / 9.0) <= WidthMax)
                    {
                        Width = (int)(Height * 16.0 / 9.0);
                    }
                    else
                        if ((int)(Width / (16.0 / 9.0)) <= HeightMax)
                        {
                            Height = (int)(Width / (16.0 / 9.0));
                        }
                }
                // Choosing the free ratio keeps the current rectangle unchanged.
                if (this.AspectRatioAny)
                {

                    if (propertyNameEvent.Equals(AspectRatioAnyProperty.Name))
                    {
                        //Do nothing on any
                    }
                }
                // The guard is cleared before UpdateRegion(null) so the redraw actually happens;
                // the null name stops AbsoluteToRelative from adjusting the ratio a second time.
                this._ignoreChanged = false;
                UpdateRegion(null);
            }
        }

        /// <summary>
        /// Replaces the drawn rectangle with one built from the absolute values; skipped while a
        /// conversion is in progress or before the drawing view model exists.
        /// </summary>
        private void UpdateRegion(String propertyNameEvent)
        {
            if (!this._ignoreChanged && DrawingViewModel != null)
            {
                // Clearing first leaves exactly one shape, the one RegionsChangedEventCallback
                // reads at index 0.
                DrawingViewModel.ClearElements();
                this.DrawingViewModel.AddRelativeShapeToBeDrawn(AbsoluteToRelative(propertyNameEvent));
                

            }
        }

        /// <summary>
        /// Runs for every edit in the drawing control; outside loading it reports the page as
        /// modified and copies the first shape's corners back into the absolute properties.
        /// </summary>
        private void RegionsChangedEventCallback(Object source)
        {
            if (!this.IgnoreModified)
            {
                Modified(this, new EventArgs());
                UniversalShapeCollection updatedShape = DrawingViewModel.GetRelativeShapes();
                // An empty collection, as after ClearElements, leaves the numbers unchanged.
                if (updatedShape.Count > 0)
                {
                    System.Windows.Point[] points = updatedShape[0].Points;
                    RelativeToAbsolute(points);

                }
            }
        }

        /// <summary>
        /// Converts the drawn rectangle into pixels of the capture resolution, using corner 0 as
        /// top-left and corner 2 as the opposite corner (the order AbsoluteToRelative builds), then
        /// recomputes the bounds and snaps to the selected ratio.
        /// </summary>
        private void RelativeToAbsolute(System.Windows.Point[] relativeCoordinates)
        {
            // Set for the whole method so each property set below does not redraw the shape being
            // dragged.
            this._ignoreChanged = true;

            //fetching actual image size of the camera to better calculate because of widht and height swap issue in WPF
            double imageWidth = 1.0;
            double imageHeight = 1.0;

            // The server's capture resolution is used when it is set and has a positive width;
            // otherwise the source's first selected capture mode supplies the size.
            // AbsoluteToRelative makes the same choice, so both directions scale alike.
            if (this.VideoServer.VideoServers[0].CaptureModeResolution != null && this.VideoServer.VideoServers[0].CaptureModeResolution.Width > 0)
            {
                imageWidth = this.VideoServer.VideoServers[0].CaptureModeResolution.Width;
                imageHeight = this.VideoServer.VideoServers[0].CaptureModeResolution.Height;
            }
            else
            {
                imageWidth = this.VideoSource.SelectedCaptureModes[0].Resolution.Width;
                imageHeight = this.VideoSource.SelectedCaptureModes[0].Resolution.Height;
            }

            // Example: a 1920x1080 image with corners (0.25, 0.5) and (0.75, 1.0) gives X 480, Y
            // 540, Width 960 and Height 540; the casts truncate any fractions.
            X = (int)(imageWidth * relativeCoordinates[0].X);
            Y = (int)(imageHeight * relativeCoordinates[0].Y);
            Width = (int)(imageWidth * (relativeCoordinates[2].X - relativeCoordinates[0].X));
            Height = (int)(imageHeight * (relativeCoordinates[2].Y - relativeCoordinates[0].Y));
            // With those numbers XMax is 960, YMax 540, WidthMax 1440 and HeightMax 540.
            XMax = (int)imageWidth - Width;
            YMax = (int)imageHeight - Height;
            WidthMax = (int)imageWidth - X;
            HeightMax = (int)imageHeight - Y;
            // With 4:3 selected, the example snaps Width to 540 * 4 / 3 = 720, which is within
            // WidthMax.
            if (this.AspectRatio4to3)
            {
                if ((int)(Height * 4.0 / 3.0) <= WidthMax)
                {
                    Width = (int)(Height * 4.0 / 3.0);
                }
                else
                    if ((int)(Width / (4.0 / 3.0)) <= HeightMax)
                    {
                        Height = (int)(Width / (4.0 / 3.0));
                    }
            }
            if (this.AspectRatio16to9)
            {
                if ((int)(Height * 16.0 / 9.0) <= WidthMax)
                {
                    Width = (int)(Height * 16.0 / 9.0);
                }
                else
                    if ((int)(Width / (16.0 / 9.0)) <= HeightMax)
                    {
                        Height = (int)(Width / (16.0 / 9.0));
                    }
            }
            if (this.AspectRatioAny)
            {

            }
            this._ignoreChanged = false;
        }

        /// <summary>
        /// Builds the relative rectangle for the drawing from the absolute values, first
        /// recomputing the bounds and, when Width or Height was the edited property, deriving the
        /// other side from the selected ratio.
        /// </summary>
        private UniversalShape AbsoluteToRelative(String propertyNameEvent)
        {
            // Set so the Width or Height adjustment below does not call back into UpdateRegion and
            // recurse.
            this._ignoreChanged = true;

            //fetching actual image size of the camera to better calculate because of widht and height swap issue in WPF
            double imageWidth = 1.0;
            double imageHeight = 1.0;

            if (this.VideoServer.VideoServers[0].CaptureModeResolution != null && this.VideoServer.VideoServers[0].CaptureModeResolution.Width > 0)
            {
                imageWidth = this.VideoServer.VideoServers[0].CaptureModeResolution.Width;
                imageHeight = this.VideoServer.VideoServers[0].CaptureModeResolution.Height;
            }
            else
            {
                imageWidth = this.VideoSource.SelectedCaptureModes[0].Resolution.Width;
                imageHeight = this.VideoSource.SelectedCaptureModes[0].Resolution.Height;
            }

            // The bounds use the current values, for example a 1280x720 image with X 320 and Width
            // 640 gives XMax 640 and WidthMax 960.
            XMax = (int)imageWidth - Width;
            YMax = (int)imageHeight - Height;
            WidthMax = (int)imageWidth - X;
            HeightMax = (int)imageHeight - Y;
            // A null name, used for redraws after loading, snapshots or ratio changes, skips the
            // adjustment; editing Height recomputes Width (Height 360 gives Width 480 at 4:3) and
            // editing Width recomputes Height, each only if the result fits its bound.
            if (this.AspectRatio4to3 && propertyNameEvent != null)
            {
                if (propertyNameEvent.Equals(HeightProperty.Name) && (int)(Height * 4.0 / 3.0) <= WidthMax)
                {
                    Width = (int)(Height * 4.0 / 3.0);
                }
                else
                    if (propertyNameEvent.Equals(WidthProperty.Name) && (int)(Width / (4.0 / 3.0)) <= HeightMax)
                    {
                        Height = (int)(Width / (4.0 / 3.0));
                    }
            }
            if (this.AspectRatio16to9 && propertyNameEvent != null)
            {
                if (propertyNameEvent.Equals(HeightProperty.Name) && (int)(Height * 16.0 / 9.0) <= WidthMax)
                {
                    Width = (int)(Height * 16.0 / 9.0);
                }
                else
                    if (propertyNameEvent.Equals(WidthProperty.Name) && (int)(Width / (16.0 / 9.0)) <= HeightMax)
                    {
                        Height = (int)(Width / (16.0 / 9.0));
                    }
            }
            if (this.AspectRatioAny)
            {

            }
            // Cleared before building the points, since the remaining statements only read
            // properties.
            this._ignoreChanged = false;
            // Example: 1280x720 with X 320, Y 180, Width 640 and Height 360 gives p1 (0.25, 0.25)
            // and p3 (0.75, 0.75).
            System.Windows.Point p1 = new System.Windows.Point((X) / (imageWidth),
                                 (Y) / (imageHeight));
            System.Windows.Point p3 = new System.Windows.Point(p1.X + ((Width) / (imageWidth)),
                                 p1.Y + ((Height) / (imageHeight)));
            // p2 and p4 complete the rectangle in the order top-left, top-right, bottom-right,
            // bottom-left, so index 2 is the corner opposite index 0.
            System.Windows.Point p2 = new System.Windows.Point(p3.X, p1.Y);
            System.Windows.Point p4 = new System.Windows.Point(p1.X, p3.Y);
            return new UniversalShape(ShapeType.Rectangle,new System.Windows.Point[] { p1, p2, p3, p4 });
        }

        /// <summary>
        /// Receives snapshots requested by the reload command or OnService; it may run on another
        /// thread, so it re-invokes itself on the dispatcher before touching dependency properties.
        /// </summary>
        void JpegSnapshotCallback(JpegSnapshot jpegSnapshot)
        {
            // Dispatcher.Invoke blocks until the UI-thread call finishes, and this call then
            // returns so the work is not done twice.
            if(!this.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<JpegSnapshot>(JpegSnapshotCallback),
                    new object[]{jpegSnapshot});
                return;
            }
            // A failed snapshot leaves the current image, placeholder or earlier snapshot, in
            // place.
            if(jpegSnapshot.Result != Error.OK)
            {
                return;
            }
            BitmapFrame image = BitmapFrame.Create(new MemoryStream(jpegSnapshot.Jpegdata));
           
            if(image != null)
            {
                this.Image=image;
                // Redraws the rectangle, which the reload command cleared, over the new image.
                UpdateRegion(null);
            }
        }
        #endregion

        #region overrides

        /// <summary>
        /// Loads the page from the entity; IgnoreModified stays true until the end, so the property
        /// sets below do no callback work and are not reported, and a single UpdateRegion(null)
        /// then draws the loaded rectangle.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            this.IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            // Only on first load: shows the video-not-valid overlay as a placeholder and, for an
            // enabled source, creates the agent and waits for its service event before requesting
            // a snapshot.
            if (this._camAgent == null)
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(CameraGridObjectImpl.GetOverlayImageFilename(ImageOverlay.VideoNotValid));
                // OnLoad reads the file during EndInit, and Freeze makes the image read-only so it
                // can be used across threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                this.Image = image;

                if (this.VideoSource.VideoSources[0].Enabled)
                {
                    _camAgent = MediaAgentFactory.CreateMediaAgentInstance(this.VideoSource.VideoSources[0]);
                    _camAgent.Init(StreamMode.SnapShotSample);
                    // OnService requests the first snapshot once the agent reports Active and then
                    // unsubscribes.
                    _camAgent.ServiceEvent += OnService;
                }
            }

            VsCropping cropping = this.VideoSource.VideoSources[0].Cropping;

            // Aspectratio
            this.AspectRatio16to9 = this.VideoSource.VideoSources[0].Cropping.Use16to9;
            // The ratio flags are set while IgnoreModified is true, so OnAspectRatioChanged does
            // not reshape the stored rectangle.
            this.AspectRatio16to9Available = true;
            this.AspectRatio4to3 = this.VideoSource.VideoSources[0].Cropping.Use4to3;
            this.AspectRatio4to3Available = true;

            // Check whether the camera supports any aspect ratio
            bool anyAspectRatioCheck = false;
            // Only IP camera devices or their subtypes offer the free ratio; it is selected when
            // neither fixed ratio is stored, since UpdateEntity stores only the two fixed flags.
            if (this.EntityAgent.IsEqualOrSubtypeOf(EntityType.IpCameraDevice, this.VideoSource.VideoSources[0].Type))
            {
                anyAspectRatioCheck = true;
                this.AspectRatioAnyAvailable = true;
            }
            if (anyAspectRatioCheck && !this.VideoSource.VideoSources[0].Cropping.Use16to9 && !this.VideoSource.VideoSources[0].Cropping.Use4to3)
            {
                this.AspectRatioAny = true;
            }

            // Setting these while loading triggers no redraw; the UpdateRegion(null) below draws
            // them once with the bounds recomputed.
            this.X = cropping.CroppingRectangleX;
            this.Y = cropping.CroppingRectangleY;
            this.Width = cropping.CroppingRectangleWidth;
            this.Height = cropping.CroppingRectangleHeight;

            UpdateRegion(null);

            this.IgnoreModified = false;
        }
        /// <summary>
        /// Writes the rectangle and the two fixed-ratio flags back to the first video source; the
        /// free ratio is stored as both flags being false.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            this.VideoSource.VideoSources[0].Cropping.CroppingRectangleHeight = this.Height;
            this.VideoSource.VideoSources[0].Cropping.CroppingRectangleWidth = this.Width;
            this.VideoSource.VideoSources[0].Cropping.CroppingRectangleX = this.X;
            this.VideoSource.VideoSources[0].Cropping.CroppingRectangleY = this.Y;
            this.VideoSource.VideoSources[0].Cropping.Use16to9 = this.AspectRatio16to9;
            this.VideoSource.VideoSources[0].Cropping.Use4to3 = this.AspectRatio4to3;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Handles the agent's service events, acting only on the Active state: it picks the same
        /// resolution as the reload command, requests one snapshot and then detaches itself, so
        /// later state changes request nothing.
        /// </summary>
        public void OnService(Service myevent)
        {
            if(myevent.State == ServiceState.Active)
            {
                CameraResolution calCR;
                if (this.VideoServer.VideoServers[0].CaptureModeResolution != null)
                {
                    calCR = this.VideoServer.VideoServers[0].CaptureModeResolution;
                }
                else
                {
                    calCR = this.VideoServer.VideoServers[0].DeviceDefinition.DefaultCaptureMode.Resolution;
                }

                _camAgent.GetJpegSnapshot(JpegSnapshotCallback, calCR.Width, calCR.Height);

                _camAgent.ServiceEvent -= OnService;
            }
        }
        #endregion
    }
}
