/*
 * Implements one video tile of a canvas. It shows live, recorded or still video from a camera
 * through a video panel made by the provider, and can show a cardholder photo beside the video,
 * over it or in its place. It also draws overlays for access, alarm, door status and the tile
 * number. Incoming events go through DisplayEvent, which queues them under a lock; a threading
 * timer drains the queue one item at a time, and DisplayEventImmediate moves each item onto the UI
 * thread, where it picks the camera, sets the tile mode, starts playback, snapshot or live view
 * and then adds overlays. Setting TileMode lays out the child controls again and rebuilds the
 * overlays, so most state changes pass through that setter. Speed, pause and PTZ calls go straight
 * to the current video panel, while menus, drag-drop and clicks raise the tile's events so the
 * owning canvas can react.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using static ConfigView.LogicalViewLogic;
using DashboardNameSpace;
using VideoPlusInterface;
using System.Diagnostics.CodeAnalysis;
using WindowsFormsApplication1.Properties;

namespace WindowsFormsApplication1
{
    public class TilePanel : UserControl
    {
        /// <summary>
        /// Transaction type codes compared with the event's TrnType in DisplayOverlays. Only
        /// AccessGranted selects the granted colour; every other code, these two included, selects
        /// the denied colour.
        /// </summary>
        private const short AccessGranted = 1;
        private const short AccessDenied = 3;
        private const short CardUnkown = 61;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Video provider that creates video panels and answers camera questions such as presets,
        /// names and microphones. It is used without null checks, so it must be assigned before any
        /// display or playback call reaches the tile.
        /// </summary>
        public INVRProvider myProvider;
        /// <summary>
        /// Replaced on every GenerateVideoPanel call, which closes the previous panel first. It is
        /// null until the first camera is shown, and the playback, pause and PTZ methods call it
        /// directly.
        /// </summary>
        IVideoPanel videoPL; // actual video panel that plays the video
        private Container components = null;
        /// <summary>
        /// Default number of seconds that playback starts before the event when the preeventseconds
        /// setting is absent.
        /// </summary>
        private const int CONST_PRE_EVENT_SECONDS = 15;
        /// <summary>
        /// Zero-based tile index. Every visible label (the empty-tile paint and the tile-number
        /// badge) shows id + 1.
        /// </summary>
        public long id;
        /// <summary>
        /// Backing field of TileMode. Live and RedrawImage read it directly, so they avoid the
        /// setter's relayout and redraw.
        /// </summary>
        private TileModeType _TileMode;
        private bool isSelected = false;
        private PictureBox pictPhoto;
        /// <summary>
        /// Current playback speed shared by FastForward, Rewind and the playback methods.
        /// FastForward and Rewind step it from its last value, so it carries state from one button
        /// click to the next.
        /// </summary>
        private double currentSpeed = 0;
        private StreamPanel streamPanel1; 
        private ContextMenu TileContextMenu;
        /// <summary>
        /// Event last handed to DisplayEventImmediate. It is stored even when the tile is hidden or
        /// the event has no camera. RefreshContent, the overlay builders and the cardholder menu
        /// item all read it.
        /// </summary>
        private EventFields _CurrentEventFields;
        /// <summary>
        /// Vertical edge of the event overlay band. DisplayOverlays overwrites it from the
        /// overlayposition setting on each call, so a value set from outside lasts only while that
        /// setting is absent.
        /// </summary>
        public DockStyle OverlayVerticalDocking = DockStyle.Top;
        /// <summary>
        /// Camera currently shown. An empty string means no camera yet, and Playback(DateTime,
        /// double) and HasSound test for that.
        /// </summary>
        public string CurrentCameraID = "";
        /// <summary>
        /// Set after an event has been displayed and cleared when a tree node is dropped.
        /// DisplayOverlays does nothing while it is false, so a live view started by dragging a
        /// camera gets no event band.
        /// </summary>
        bool _hasOverlay = false;
        private bool m_isMute = true; // assume it is muted

        /// <summary>
        /// Owning canvas. The tile asks it about viewability and full-screen state, and tells it to
        /// refresh its dashboard after the tile changes.
        /// </summary>
        private VideoCanvas CanvasFather;

        public delegate void DisplayEventDelegate(EventFields eventInfo);
        /// <summary>
        /// TileSelected, DisplayEventEvent and DisplayCardholder are invoked without a null check,
        /// so the owner subscribes to them before the tile is used. TileModeChanged and FullScreen
        /// are raised only when someone has subscribed.
        /// </summary>
        public event EventHandler TileSelected;
        public event EventHandler TileModeChanged;
        public event EventHandler FullScreen;
        public event DisplayEventDelegate DisplayEventEvent;
        public delegate void DisplayCardholerEvent(int CardholderID);
        public event DisplayCardholerEvent DisplayCardholder;
        /// <summary>
        /// Refreshed from the provider whenever DisplayEventImmediate or DisplayLiveCamera chooses
        /// a camera.
        /// </summary>
        public bool HasPresets = false;
        /// <summary>
        /// True while the tile has zero width or height. OnResize keeps it in step with the size,
        /// and DisplayEventImmediate and RedrawImage skip video and overlay work while it is set.
        /// </summary>
        public bool isHidden;
        /// <summary>
        /// Set to the current time whenever TileMode becomes a non-empty mode, and to a fixed early
        /// date for Empty. Comparing tiles by this value therefore puts empty tiles ahead of any
        /// tile that has been used.
        /// </summary>
        public DateTime LastViewDate;

        // A state of paused would be set when:
        // 1. The user manually paused the video.
        // 2. The stream was playing backward and reached its begining.
        // 3. The stream was playing forward and reached its end.
        public DashboardNameSpace.Dashboard.DashboardPlaybackStateType PlaybackState;

        /// <summary>
        /// Stored mute preference. SetMute updates it only for non-temporary changes, so a
        /// temporary mute leaves the saved preference as it was.
        /// </summary>
        public Boolean isMute
        {
            get { return m_isMute; }
            set { m_isMute = value; }
        }

        /// <summary>
        /// Overlay band colours by event type. DisplayOverlays applies them with an alpha of 200,
        /// so the video shows faintly through the band.
        /// </summary>
        Color AccessDeniedOverlayColor = Color.FromArgb(240, 170, 168);
        Color AccessGrantedOverlayColor = Color.FromArgb(191, 210, 233);
        Color AlarmOverlayColor = Color.FromArgb(138, 83, 94);
        Color Am5OverlayColor = Color.Yellow;
        Brush OverlayFontBrush = Brushes.Black;

        Color PanelBackground = Color.FromArgb(233, 240, 249);
        Color PanelIDColor = Color.Blue;

        Color TileNumberCoolor = Color.White;

        /// <summary>
        /// Mode used for incoming events. The constructor may replace it from the defaulteventview
        /// setting. DisplayEventImmediate sets TileMode to it, but may play a non-grid event back
        /// even when this is Live.
        /// </summary>
        private TileModeType myDisplayEventMode = TileModeType.Playback; // the mode that will be used when diplaying events on this tile

        public TileModeType DisplayEventMode
        {
            get { return myDisplayEventMode; }
            set
            {
                myDisplayEventMode = value;
            }
        }
        /// <summary>
        /// Pending events in a non-generic queue guarded by thisLock. DisplayEvent enqueues from
        /// any thread, and TimerCallback dequeues one item per tick.
        /// </summary>
        Queue EventQueue = new Queue();
        AutoResetEvent autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Created by DisplayEvent when it is null, and disposed and set to null by TimerCallback
        /// once the queue is empty. A non-null value therefore means the queue is being drained.
        /// </summary>
        System.Threading.Timer myTimer = null;
        /// <summary>
        /// Delay in milliseconds after one event is displayed before the timer fires again. The
        /// pausebetweenevents setting read in the constructor overrides it.
        /// </summary>
        int pauseBetweenEvents = 1000; // number of milliseconds to wait before displaying the next event

        /// <summary>
        /// Backing field of DisplayPhotoMode, Overlay by default.
        /// </summary>
        private VideoCanvas.DisplayPhotoModeType myDisplayPhotoMode = VideoCanvas.DisplayPhotoModeType.Overlay;

        public VideoCanvas.DisplayPhotoModeType DisplayPhotoMode
        {
            get
            {
                return myDisplayPhotoMode;
            }
            set
            {
                myDisplayPhotoMode = value;
                // The layout is worked out first, so that RefreshContent queues the current event
                // against the new photo arrangement. The event is replayed only if there is one
                // and the tile is showing video or waiting.
                ResizeTileElements();
                if (TileMode == TileModeType.Snapshot || TileMode == TileModeType.Live || TileMode == TileModeType.Playback || TileMode == TileModeType.Waiting)
                {
                    if (_CurrentEventFields != null)
                    {
                        RefreshContent();
                    }
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // A zero dimension marks the tile hidden. Hide relies on this, and the display and
            // overlay code checks isHidden to skip work on a tile nobody can see.
            if (this.Width == 0 || this.Height == 0)
            {
                isHidden = true;
            }
            else
            {
                isHidden = false;
            }
            base.OnResize(e);
        }

        /// <summary>
        /// Replays the current event by queuing it again, so a change takes effect through the
        /// normal timer path. In any mode other than Live, Playback or Snapshot nothing is queued.
        /// </summary>
        public void RefreshContent()
        {
            try
            {
                switch (TileMode)
                {
                    case TileModeType.Live:
                        DisplayEvent(_CurrentEventFields);
                        break;
                    case TileModeType.Playback:
                        DisplayEvent(_CurrentEventFields);
                        break;
                    case TileModeType.Snapshot:
                        DisplayEvent(_CurrentEventFields);
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::RefreshContent::" + ex.Message);
            }
        }

        // We want to be able to reuse a tile, because all video providers don't allow us
        // to unload and dispose a video stream object and reuse it (causes memory errors).

        // So we want to hide it by resizing it to (0,0).
        // Just before we do that we want to set it to a black screen, by calling the
        // close() method.
        public void Close()
        {
            if (this.videoPL != null)
            {
                this.videoPL.Close();
            }
        }

        /// <summary>
        /// isHidden is set directly because assigning a size the tile already has raises no resize.
        /// When the size does change, OnResize sets it as well.
        /// </summary>
        public void Hide()
        {
            this.isHidden = true;
            this.Width = 0;
            this.Height = 0;
        }

        /// <summary>
        /// TileMode is set before InitializeComponent, so its layout and redraw run while the child
        /// controls are still null. ResizeFullView null-checks them and RedrawImage finds no video
        /// panel, which keeps this order working.
        /// </summary>
        public TilePanel(VideoCanvas father, long _id)
        {
            this.TileMode = TileModeType.Empty;
            CanvasFather = father;
            
            this.InitializeComponent();
            try
            {
                this.MouseEnter += new EventHandler(this.TilePanel_MouseEnter);
                this.AllowDrop = true;
                this.id = _id;
                // Assigning the property rather than the field lays out the child controls now
                // that they exist.
                DisplayPhotoMode = VideoCanvas.DisplayPhotoModeType.Overlay;

                // Settings come from the global parameter dictionary. A value that does not
                // convert throws, and because the rest of the setup shares this try block, the
                // click and dispose handlers, the background colour and the context menu are then
                // skipped and only a log entry is written.
                if (MainForm.globalParams.ContainsKey("pausebetweenevents"))
                {
                    pauseBetweenEvents = Convert.ToInt32(MainForm.globalParams["pausebetweenevents"]);
                }

                if (MainForm.globalParams.ContainsKey("defaulteventview"))
                {
                    String defaultMode = MainForm.globalParams["defaulteventview"].ToLower();
                    defaultMode = defaultMode.Substring(0, 1).ToUpper() + defaultMode.Substring(1).ToLower();
                    String newMode = MainForm.globalParams["defaulteventview"];
                    // The value "video" stands for Playback. Any other value goes to Enum.Parse,
                    // called here without ignoring case, so it must be an exact member name such
                    // as Live, Playback or Snapshot.
                    if (newMode.ToLower() == "video")
                    {
                        newMode = "Playback";
                    }
                    myDisplayEventMode = (TileModeType)Enum.Parse(typeof(TileModeType), newMode);
                }

                MouseClick += new MouseEventHandler(TilePanel_MouseClick);
                this.Disposed += new EventHandler(TilePanel_Disposed);
                this.BackColor = this.PanelBackground;

                // Builds the first menu, which holds only the full-screen item because there is no
                // event yet.
                PrepareContextMenu(null);
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::TilePanel:: Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Stops the event timer, so its callback cannot start another display after the control
        /// has been disposed.
        /// </summary>
        void TilePanel_Disposed(object sender, EventArgs e)
        {
            if (myTimer != null)
            {
                myTimer.Dispose();
                myTimer = null;
            }
        }

        /// <summary>
        /// A click anywhere on the tile selects it. The stream panel, the photo box and the video
        /// panel forward their clicks the same way.
        /// </summary>
        void TilePanel_MouseClick(object sender, MouseEventArgs e)
        {
            this.SelectMyself();
        }

        private void TilePanel_MouseEnter(object sender, EventArgs e)
        {
        }

        ~TilePanel()
        {
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictPhoto = new System.Windows.Forms.PictureBox();
            this.streamPanel1 = new WindowsFormsApplication1.StreamPanel();
            ((System.ComponentModel.ISupportInitialize)(this.pictPhoto)).BeginInit();
            this.SuspendLayout();
            // 
            // pictPhoto
            // 
            this.pictPhoto.Location = new System.Drawing.Point(163, 74);
            this.pictPhoto.Name = "pictPhoto";
            this.pictPhoto.Size = new System.Drawing.Size(100, 112);
            this.pictPhoto.TabIndex = 1;
            this.pictPhoto.TabStop = false;
            this.pictPhoto.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictPhoto_MouseClick);
            // 
            // streamPanel1
            // 
            this.streamPanel1.Location = new System.Drawing.Point(7, 36);
            this.streamPanel1.Name = "streamPanel1";
            this.streamPanel1.Size = new System.Drawing.Size(150, 150);
            this.streamPanel1.TabIndex = 0;
            this.streamPanel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.streamPanel1_MouseClick);
            this.streamPanel1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.streamPanel1_MouseDoubleClick);
            this.streamPanel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.streamPanel1_MouseMove);
            // 
            // TilePanel
            // 
            this.AllowDrop = true;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(240)))), ((int)(((byte)(249)))));
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.pictPhoto);
            this.Controls.Add(this.streamPanel1);
            this.Name = "TilePanel";
            this.Size = new System.Drawing.Size(286, 254);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.TilePanel_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.TilePanel_DragEnter);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TilePanel_Paint);
            this.MouseHover += new System.EventHandler(this.TilePanel_MouseHover);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TilePanel_MouseMove);
            this.Resize += new System.EventHandler(this.TilePanel_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pictPhoto)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting this changes only the border style. The red selection outline itself is drawn in
        /// TilePanel_Paint.
        /// </summary>
        public bool SelectedTile
        {
            get { return this.isSelected; }
            set
            {
                isSelected = value;
                DrawSelection(value);
            }
        }

 
        /// <summary>
        /// A selected tile drops its fixed border, so the red outline drawn in TilePanel_Paint
        /// stands alone. An unselected tile gets the single-line border back.
        /// </summary>
        private void DrawSelection(bool value)
        {
            try
            {
                if (value)// same tile is selected, make selection outline
                {
                    this.BorderStyle = BorderStyle.None;
                }
                else // tile was unselected
                {
                    this.BorderStyle = BorderStyle.FixedSingle;
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::DrawSelection::" + ex.Message);
            }
        }

        public TileModeType TileMode
        {
            get { return _TileMode; }
            set
            {
                try
                {
                    // 0 is TileModeType.Empty, the first member of the enum.
                    if (value == 0) // empty
                    {
                        LastViewDate = new DateTime(2000, 1, 1);
                    }
                    else
                    {
                        LastViewDate = DateTime.Now;
                    }


                    // The field is stored before the relayout and redraw because both read the
                    // mode, for example to decide whether the stream panel is visible.
                    this._TileMode = value;
                    ResizeTileElements();
                    RedrawImage();
                    
                    // Raised last, once the layout already reflects the new mode. It is raised
                    // even when the new mode equals the old one.
                    if (TileModeChanged != null)
                        TileModeChanged(this, new EventArgs());
                }
                catch (Exception e)
                {
                    log.Error(this.Name + "::TileMode::Set::" + e.Message);
                }
            }
        }

        private void TilePanel_DragEnter(object sender, DragEventArgs e)
        {
            // Every drag over the tile is accepted as a move. The data formats are checked only
            // when the item is dropped.
            e.Effect = DragDropEffects.Move;
        }

        private void TilePanel_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                String[] formats = e.Data.GetFormats();
                // A camera tree node carries the camera id in its node name. The node is read back
                // through the standard tree node format.
                if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode") || e.Data.GetDataPresent("Telerik.WinControls.UI.RadTreeNode"))
                {
                    TreeNode node = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

                    // Clearing the current event and the overlay flag makes the dropped camera a
                    // plain live view, so later redraws add no event band.
                    _hasOverlay = false;


                    _CurrentEventFields = null;
                    String CameraName = node.Name;
                    EventFields tempEventField = new EventFields();
                    tempEventField.CameraUniqueID.Add(CameraName);
                    tempEventField.SelectedCamera = CameraName;

                    streamPanel1.Dock = DockStyle.None;

                    DisplayLiveCamera(tempEventField);
                }

                

                // if it is a drag from the ObjectView class.
                if (e.Data.GetDataPresent("WindowsFormsApplication1.DragObject"))
                {
                    // An object dragged in must carry at least one camera. The document task then
                    // returns the tile assignments allowed for that event, and only the first one
                    // is displayed; with none the user is told the camera is not allowed.
                    DragObject dragObject = (DragObject)e.Data.GetData("WindowsFormsApplication1.DragObject");

                    // cameraName : use this to select the camera in live mode.
                    if ((dragObject.myEventField.CameraUniqueID == null) || (dragObject.myEventField.CameraUniqueID.Count == 0))
                    {
                        MessageBox.Show(MainForm.lang.GetString(this, "NoCameraAssociated"));
                        return;
                    }
                    DocumentTask mydocumentTask = CanvasFather.fatherDocumentTask;
                    var TilesArray = mydocumentTask.HasTilesDefined(dragObject.myEventField, true);

                    if (TilesArray.Count > 0)
                    {
                        EventFields eventFields = TilesArray[0].Value;
                        // Marking the source as Drag makes PlaybackCamera ask the user what to do
                        // when no recording exists at the event time.
                        eventFields.EventSource = EventSourceType.Drag;
                        DisplayEvent(eventFields);
                        this.SelectMyself();
                    }
                    else
                    {
                        MessageBox.Show(MainForm.lang.GetString(this, "CameraNotAllowed"));
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::TilePanel_DragDrop::" + ex.Message);
            }
        }

        private delegate void DisplayEventImmediateDelegate(EventFields myEventField);
        /// <summary>
        /// This function is used when we want to display an event
        /// We cannot want to display it immediatly, because then two different frames would overlap.
        /// We display them with a pause of 1 second in between (see timercallback)
        /// </summary>
        /// <param name="myEventField"></param>

        public void DisplayEvent(EventFields myEventField)
        {
            try
            {
                if (DisplayPhotoMode == VideoCanvas.DisplayPhotoModeType.SideBySide)
                {
                    // resize the panel to accomodate the picture, before creating a videopanel
                    // otherwise with the windows gui library there is an error of wrong creation width.
                    ResizeSideBySide();
                }
                DateTime time = DateTime.Now;
                Trace.WriteLine(time.ToString() + "::TilePanel::DisplayEvent Entered");

                // The queue and the timer are touched only under thisLock. The timer first fires
                // after 1 ms, and from then on TimerCallback sets its pace, so a burst of calls is
                // shown one event at a time. Example: with pauseBetweenEvents at 1000, three quick
                // calls show the first almost at once, the second about a second after the first
                // finishes and the third a second after that; a further second later the timer
                // finds the queue empty and disposes itself.
                lock (thisLock)
                {
                    this.EventQueue.Enqueue(myEventField);
                    if (myTimer == null)
                    {
                        myTimer = new System.Threading.Timer(TimerCallback, autoEvent, 1, 1000);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::DisplayEvent::" + ex.Message);
            }

        }
        /// <summary>
        /// Guards EventQueue and myTimer across the timer thread, the UI thread and the threads
        /// that call DisplayEvent.
        /// </summary>
        private object thisLock = new Object();
        /// <summary>
        /// Runs on a thread-pool thread. When the queue is empty it disposes the timer, so the next
        /// DisplayEvent creates a fresh one. Otherwise it stops the timer before handing one event
        /// on, and DisplayEventImmediate starts it again when the display is done, so a slow
        /// display never overlaps the next tick.
        /// </summary>
        void TimerCallback(Object state)
        {
            log.Debug(DateTime.Now.ToString() + "::TilePanel::TimerCallback Entered");
            try
            {
                lock (thisLock)
                {
                    if (this.EventQueue.Count == 0)
                    {
                        Trace.WriteLine(DateTime.Now.ToString() + "::Queue  empty, disposing timer");
                        if (myTimer != null)
                        {
                            myTimer.Dispose();
                        }
                        myTimer = null;
                    }
                    else
                    {
                        myTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        EventFields tempEventField = (EventFields)this.EventQueue.Dequeue();
                        // Called from this thread, DisplayEventImmediate only posts the work to
                        // the UI thread. The lock is therefore released quickly, and the finally
                        // block on the UI thread can take it again without waiting on this thread.
                        DisplayEventImmediate(tempEventField);
                    }
                }
                log.Debug(DateTime.Now.ToString() + "::TilePanel::TimerCallback Exited");
            }
            catch (Exception ex)
            {
                log.Error(this.Name + "::TimerCallback::" + ex.Message);
            }
            
        }

        /// <summary>
        /// Does the real work of showing one event and must run on the UI thread. A call from
        /// another thread is posted back with BeginInvoke and returns at once. Only the pass on the
        /// UI thread reaches the finally block that starts the timer again.
        /// </summary>
        private void DisplayEventImmediate(EventFields myEventField)
        {
            if (pictPhoto.InvokeRequired)
            {
                // we need to invoke another thread.
                this.BeginInvoke(new DisplayEventImmediateDelegate(DisplayEventImmediate), new object[] { myEventField });
            }
            else
            {
                
                try
                {
                    log.Debug(DateTime.Now.ToString() + "::DisplayEventImmediate Entered");
                    // Stored before the checks below, so a hidden tile or an event without a
                    // camera still becomes the current event that RefreshContent can replay later.
                    _CurrentEventFields = myEventField;
                    if ((myEventField.CameraUniqueID != null) && (!isHidden))
                    {
                        switch (DisplayPhotoMode)
                        {
                            // Both modes load the photo, but only SideBySide assigns it here.
                            // PhotoOnly releases it and gets its image from OverlayOnPicture in
                            // DisplayOverlays.
                            case VideoCanvas.DisplayPhotoModeType.SideBySide:
                            case VideoCanvas.DisplayPhotoModeType.PhotoOnly:
                                {
                                    Bitmap myPhoto = GetCardholderPhoto(myEventField);
                                    if (DisplayPhotoMode == VideoCanvas.DisplayPhotoModeType.SideBySide)
                                    {
                                        pictPhoto.Image = myPhoto;
                                    }
                                    else if (myPhoto != null)
                                    {
                                        myPhoto.Dispose();
                                    }
                                    pictPhoto.Visible = true;
                                    pictPhoto.BorderStyle = BorderStyle.FixedSingle;

                                    break;
                                }
                            default:
                                pictPhoto.Visible = false;
                                break;
                        }

                        // ModifiedEventDate is rebuilt from the original date on every display.
                        // The pre-event offset subtracted further down therefore never adds up
                        // when the same event is replayed.
                        if (myEventField.EventType == DocumentTask.EventType.Access || myEventField.EventType == DocumentTask.EventType.Playback)
                        {
                            // playback event
                            myEventField.ModifiedEventDate = myEventField.EventDate;
                        }
                        else
                        {
                            // alarm
                            myEventField.ModifiedEventDate = myEventField.AlarmDate;
                        }
                        if ((myEventField.CameraUniqueID != null) && (myEventField.CameraUniqueID.Count > 0))
                        {
                            // Setting the mode here lays out the tile and notifies listeners
                            // before the viewability check, so the mode changes even when the
                            // canvas is not viewable.
                            this.TileMode = DisplayEventMode;
                            if (IsViewable())
                            {
                                // An explicit SelectedCamera wins, such as one set by a tree drop
                                // or by the right-click menu. Otherwise the event's first camera
                                // is used.
                                if (myEventField.SelectedCamera != null)
                                {
                                    CurrentCameraID = myEventField.SelectedCamera;
                                }
                                else
                                {
                                    CurrentCameraID = myEventField.CameraUniqueID[0];
                                }
                                log.Debug("DisplayEventImmediate::CurrentCameraID== " + CurrentCameraID);
                                HasPresets = myProvider.HasPresets(CurrentCameraID);
                                ResizeTileElements();

                                // In PhotoOnly mode the video panel is still created, but no
                                // playback or snapshot is started, because only the photo is
                                // shown.
                                var onlyGeneratePanel = DisplayPhotoMode == VideoCanvas.DisplayPhotoModeType.PhotoOnly;


                                // unless grid event is in live mode, then we have to show it in playback mode (once the user changes a cam, the playback time is reset)
                                TileModeType tileMode = DisplayEventMode;
                                // A Live display mode still starts at the event time for any
                                // source other than the grid. Only grid events actually open the
                                // live stream.
                                if (myEventField.EventSource != EventSourceType.Gird && DisplayEventMode == TileModeType.Live)
                                    tileMode = TileModeType.Playback;

                                switch (tileMode)
                                {
                                    case TileModeType.Playback:
                                        // Override Playback settings to include pre event seconds.
                                        int preEventSeconds = 0;

                                        if (MainForm.globalParams.ContainsKey("preeventseconds"))
                                        {
                                            // The setting is read as a 16-bit integer. Example:
                                            // with the default 15 seconds and an event at
                                            // 12:00:30, playback is asked to start at 12:00:15.
                                            preEventSeconds = Convert.ToInt16(MainForm.globalParams["preeventseconds"]);
                                        }
                                        else
                                        {
                                            preEventSeconds = CONST_PRE_EVENT_SECONDS;
                                        }

                                        myEventField.ModifiedEventDate = myEventField.ModifiedEventDate.AddSeconds(-1 * preEventSeconds);
                                        PlaybackCamera(myEventField, onlyGeneratePanel);
                                        break;
                                    case TileModeType.Snapshot:
                                        SnapshotCamera(myEventField, onlyGeneratePanel);
                                        break;

                                    case TileModeType.Live:
                                        DisplayLiveCamera(myEventField, CurrentCameraID);
                                        break;
                                }

                                // The dashboard is updated and the overlay flag is set before
                                // DisplayOverlays runs, because DisplayOverlays returns at once
                                // unless that flag is true.
                                CanvasFather.UpdateDashboard(this);
                                _hasOverlay = true;

                                this.DisplayOverlays();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("TilePanel::DisplayEventImmediate::" + ex.Message);
                }
                finally
                {
                    lock (thisLock)
                    {
                        // Using pauseBetweenEvents as both the delay and the period spaces
                        // consecutive events. The timer is null here only if it was disposed along
                        // with the control.
                        if (myTimer != null)
                        {
                            // hide after pauseBetweenEvents.
                            myTimer.Change(pauseBetweenEvents, pauseBetweenEvents);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Builds the overlay for the current event. It picks a band colour and text by event type,
        /// then either hands a translucent bitmap to the video panel or, in PhotoOnly mode, paints
        /// straight onto the photo. It does nothing before an event has been displayed or when
        /// disableoverlays is "true" in any letter case.
        /// </summary>
        private void DisplayOverlays()
        {
            try
            {
                if (!_hasOverlay)
                    return;

                if (MainForm.globalParams.ContainsKey("disableoverlays") && MainForm.globalParams["disableoverlays"].ToLower() == "true")
                {
                    return;
                }

                Color EventColor = Color.Olive;

                //check for new position
                if (MainForm.globalParams.ContainsKey("overlayposition"))
                {
                    // Only "bottom" moves the band down; any other value puts it at the top.
                    OverlayVerticalDocking = (MainForm.globalParams["overlayposition"].ToLower() == "bottom") ? DockStyle.Bottom : DockStyle.Top;
                }

                String EventText = "";

                switch (_CurrentEventFields.EventType)
                {

                    case DocumentTask.EventType.Access:
                        EventColor = Color.FromKnownColor(KnownColor.Green);
                        // Only AccessGranted gets the granted colour. Denied, unknown-card and
                        // every other code all get the denied colour.
                        switch (_CurrentEventFields.TrnType)
                        {
                            case AccessGranted:
                                EventColor = AccessGrantedOverlayColor;
                                break;
                            case AccessDenied:
                            case CardUnkown:
                                EventColor = AccessDeniedOverlayColor;
                                break;
                            default: //anything else
                                EventColor = AccessDeniedOverlayColor;
                                break;
                        }

                        EventText = (OverlayVerticalDocking == DockStyle.Top ? "    " : "") + ConstructTransactionEvent(_CurrentEventFields);
                        break;

                    case DocumentTask.EventType.Alarm:
                        EventColor = AlarmOverlayColor;
                        EventText = CostructAlarmEvent(_CurrentEventFields);
                        break;
                    // A playback event uses the alarm layout when it has an input and the
                    // transaction layout when it has a cardholder; otherwise it shows the optional
                    // action name above the event date. Event types not handled here keep the
                    // olive colour and an empty text.
                    case DocumentTask.EventType.Playback:
                        EventColor = Am5OverlayColor;
                        if (_CurrentEventFields.InputID > 0)
                        {
                            EventText = CostructAlarmEvent(_CurrentEventFields);
                        }
                        else if (_CurrentEventFields.CardholderID > 0)
                        {
                            EventText = ConstructTransactionEvent(_CurrentEventFields);
                        }
                        else
                        {
                            EventText = ((_CurrentEventFields.ActionName == null) ? "" : _CurrentEventFields.ActionName + "\n") +
                                            _CurrentEventFields.EventDate.ToString();
                        }
                        break;

                }

                // An alpha of 200 out of 255 leaves the picture faintly visible through the band.
                Color colorOverlay = Color.FromArgb(200, EventColor);
                var sizeOverlay = OverlayVerticalDocking;
                Bitmap overlayBitmap = null;

                // Only one of the two paths runs: either the video panel gets a bitmap, or the
                // photo box is painted directly. In PhotoOnly mode overlayBitmap stays null.
                if (DisplayPhotoMode != VideoCanvas.DisplayPhotoModeType.PhotoOnly)
                {
                    overlayBitmap = PrepareBitmapForOverlay(colorOverlay, EventText);
                }
                else
                {
                    OverlayOnPicture(colorOverlay, EventText, sizeOverlay);
                }

                // The event band is docked at the chosen edge and aligned left, under an overlay
                // id that differs from the one given to the photo overlay below.
                if (this.videoPL != null && DisplayPhotoMode != VideoCanvas.DisplayPhotoModeType.PhotoOnly)
                {
                   
                    // display the overlay.
                    videoPL.OverlayBitmap(overlayBitmap, sizeOverlay, DockStyle.Left, "20");
                }

                // photo overlay for access and playback events
                if (_CurrentEventFields.EventType == DocumentTask.EventType.Access ||
                              _CurrentEventFields.EventType == DocumentTask.EventType.Playback)
                {
                    // In Overlay photo mode the cardholder photo is added at the right as a 50x50
                    // picture. When the event has no photo file, the unknown-contact image is used
                    // instead.
                    if (DisplayPhotoMode == VideoCanvas.DisplayPhotoModeType.Overlay)
                    {

                        Bitmap overlay = PreparePictureOverlay(_CurrentEventFields, Resources.unknown_contact);
                        videoPL.OverlayBitmap(overlay, sizeOverlay, DockStyle.Right, "21");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::DisplayOverlays::" + ex.Message);
            }
        }

        /// <summary>
        /// Builds three lines: the event name, the cardholder's first and last name taken from
        /// _CurrentEventFields, and the event date. Any exception returns an empty string.
        /// </summary>
        private string ConstructTransactionEvent(EventFields CurrentEventFields)
        {
            //DocumentTask.EventType.Access
            try
            {
                string EventText;

                String cardholder = _CurrentEventFields.Cardholder_FirstName + " " + _CurrentEventFields.Cardholder_LastName;
                EventText = CurrentEventFields.EventName + "\n" + cardholder + "\n" + CurrentEventFields.EventDate;

                return EventText;
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::ConstructTransactionEvent::" + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Builds three lines: the alarm name, the input name and the alarm date. An exception
        /// returns an empty string, which leaves the band without text.
        /// </summary>
        private string CostructAlarmEvent(EventFields CurrentEventFields)
        {
            //DocumentTask.EventType.Alarm

            try
            {
                String alarmDateTime = CurrentEventFields.AlarmName + "\n" + _CurrentEventFields.InputName + "\n" + _CurrentEventFields.AlarmDate;

                return alarmDateTime;
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::CostructAlarmEvent::" + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Chooses the layout of the child controls from the photo mode. The two photo modes fall
        /// back to the full video layout until an event exists, so an empty tile never shows a
        /// blank photo area.
        /// </summary>
        private void ResizeTileElements()
        {
            try
            {
                switch (DisplayPhotoMode)
                {
                    case VideoCanvas.DisplayPhotoModeType.Overlay:
                        ResizeFullView();
                        break;
                    case VideoCanvas.DisplayPhotoModeType.SideBySide:
                        if (_CurrentEventFields != null)
                        {
                            ResizeSideBySide();
                        }
                        else
                        {
                            ResizeFullView();
                        }
                        break;
                    case VideoCanvas.DisplayPhotoModeType.PhotoOnly:
                        if (_CurrentEventFields == null)
                        {
                            ResizeFullView();
                        }
                        else
                        {
                            ResizePhotoOnly();
                        }
                        break;
                    case VideoCanvas.DisplayPhotoModeType.None:
                        ResizeFullView();
                        pictPhoto.Visible = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::ResizeTileElements::" + ex.Message);
            }
        }
        /// <summary>
        /// Stretches the stream panel over the tile, leaving a small margin, and hides the photo.
        /// Example: the default 286x254 tile gives a 282x251 panel at (3, 1). The panel is visible
        /// only in Live, Playback or Snapshot. Both controls are null-checked because the
        /// constructor sets TileMode before they exist.
        /// </summary>
        private void ResizeFullView()
        {
            try
            {
                if (streamPanel1 != null)
                {
                    streamPanel1.Width = this.Width - 4;
                    streamPanel1.Left = 3;
                    streamPanel1.Height = this.Height - 3;
                    streamPanel1.Top = 1;
                    streamPanel1.BorderStyle = BorderStyle.FixedSingle;
                    streamPanel1.Dock = DockStyle.None;
                    if (this.TileMode == TileModeType.Playback || this.TileMode == TileModeType.Snapshot || this.TileMode == TileModeType.Live)
                    {
                        this.streamPanel1.Visible = true;
                    }
                    else
                    {
                        this.streamPanel1.Visible = false;
                    }
                }
                if (pictPhoto != null)
                {
                    pictPhoto.Visible = false;
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::ResizeFullView::" + ex.Message);
            }        
        }
        /// <summary>
        /// Splits the tile into video on the left half and photo on the right half. Without
        /// keepphotoaspectratio the photo is stretched over the right half; with it, the photo is
        /// scaled by the smaller of the two fit ratios and centred in that half. Example: a 400x300
        /// tile and a 50x150 photo give ratios 4 and 2, so the scale is 2, giving a 100x300 box at
        /// top 1 and left 200 + (100 - 50) = 250.
        /// </summary>
        private void ResizeSideBySide()
        {
            try
            {
                int origPhotoWidth = 0;
                int origPhotoHeight = 0;

                // The image size is read before the photo box is resized. With no image both
                // values stay 0, and the aspect branch is skipped, so the photo keeps its old left
                // edge and width.
                if (pictPhoto.Image != null)
                {
                    origPhotoWidth = pictPhoto.Image.Size.Width;
                    origPhotoHeight = pictPhoto.Image.Size.Height;

                }

                pictPhoto.Height = this.Height - 2;
                pictPhoto.Visible = true;
                pictPhoto.SizeMode = PictureBoxSizeMode.StretchImage;
                if (KeepPhotoAspectRatio() == false)
                {
                    pictPhoto.Top = 1;
                    pictPhoto.Width = this.Width / 2;
                    pictPhoto.Left = this.Width / 2;

                }
                else //adjust the photo location and width base on the ratio
                            if (origPhotoWidth > 0)
                            {
                                double picFit = 0;
                                double currFit = 0;

                                picFit = (double)(this.Width / 2) / (double)origPhotoWidth;
                                currFit = (double)this.Height / (double)origPhotoHeight;

                                picFit = Math.Min(picFit, currFit);

                                pictPhoto.Top = 1 + (this.Height - (int)(origPhotoHeight * picFit)) / 2;
                                pictPhoto.Height = (int)(origPhotoHeight * picFit);
                                pictPhoto.Width = (int)(origPhotoWidth * picFit);
                                pictPhoto.Left = this.Width / 2 + ((this.Width / 4) - ((int)(origPhotoWidth * picFit) / 2));
                            }

                streamPanel1.Width = this.Width / 2;
                streamPanel1.Left = 1;
                streamPanel1.Height = this.Height - 2;
                streamPanel1.Top = 1;
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::ResizeSideBySide::" + ex.Message);
            }
        }
        /// <summary>
        /// The photo fills the tile, and the stream panel is kept but shrunk to zero size, so the
        /// video panel hosted in it is not closed.
        /// </summary>
        private void ResizePhotoOnly()
        {
            try
            {
                this.pictPhoto.Left = 1;
                this.pictPhoto.Width = this.Width;
                this.pictPhoto.Height = this.Height - 2;
                this.pictPhoto.Visible = true;
                this.pictPhoto.SizeMode = PictureBoxSizeMode.StretchImage;
                this.pictPhoto.Top = 1;

                streamPanel1.Width = 0;
                streamPanel1.Left = 1;
                streamPanel1.Height = 0;
                streamPanel1.Top = 1;
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::ResizePhotoOnly::" + ex.Message);
            }
        }

        /// <summary>
        /// Returns a new bitmap holding an image and optional text. With no text it is a 50x50
        /// thumbnail of the event photo or of the given resource. With Overlay text it takes the
        /// resource's size and centres the text over the image; TextBeforeImage widens it by the
        /// text width and first fills it with translucent black. Errors are logged, and the bitmap
        /// built so far, which may be null, is returned.
        /// </summary>
        private Bitmap PreparePictureOverlay(EventFields eventInfo,  Bitmap resource, String text = "", TextImageRelation relation= TextImageRelation.Overlay)  
        {
            if (eventInfo != null)
            {
                log.Verbose("PreparePictureOverlay Entered, PhotoFilename=" + eventInfo.PhotoFilename + " text=" + text);
            }
            Bitmap bitMap=null;
            int width = 50;
            int height = 50;
            Font font=null;
            SizeF textSize=new SizeF();
            
            try
            {
                // do text calculation first, so we can accommondate the optional text
                if (text != "")
                {
                     // The text is measured first because its width sets the bitmap width in the
                     // TextBeforeImage layout.
                     font = new System.Drawing.Font("Arial", 9);
                     textSize = new SizeF();
                     using (Graphics graph = Graphics.FromImage(resource))
                     {
                         textSize = graph.MeasureString(text, font);
                     }

                    if (relation == TextImageRelation.TextBeforeImage)
                    {
                        width = Convert.ToInt16(textSize.Width) + resource.Width;
                    }

                    if (relation == TextImageRelation.Overlay)
                    {
                        width = resource.Width;
                    }
                    height = resource.Height;

                }
                else
                {
                    height = 50;
                    width = 50;
                }
                bitMap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                Bitmap bitmapPhoto;
                // A photo file is loaded when the event names one or reports an image. Otherwise
                // the resource is drawn.
                if (eventInfo != null && (eventInfo.PhotoFilename != "" || eventInfo.hasImage))
                {
                    bitmapPhoto = new Bitmap(eventInfo.PhotoFilename);
                }
                else
                {
                    bitmapPhoto = resource;
                }

                log.Verbose("Drawing bitmap, bitmapHeight:" + height + "  bitmapWidth:" + width);
                using (Graphics graph = Graphics.FromImage(bitMap))
                {
                    // The branch below is chosen by width, so any bitmap whose width works out to
                    // exactly 50 is drawn as a scaled thumbnail without text. In the text branch
                    // the image is drawn at its own size, not scaled.
                    RectangleF rectf = new RectangleF(0, 0, width, height);


                     // no text
                    if (width == 50)
                    {
                        graph.DrawImage(bitmapPhoto, rectf);
                    }
                    else
                    {
                        Brush overlayBrush = new SolidBrush(Color.FromArgb(200, Color.Black));
                        Brush outlineBrush= new SolidBrush(TileNumberCoolor);
                        if (relation != TextImageRelation.Overlay)
                        {
                            graph.FillRectangle(overlayBrush, new RectangleF(0, 0, width, height));
                        }
                        int XStartPoint = 0;
                        if (relation == TextImageRelation.TextBeforeImage)
                        {
                            XStartPoint = Convert.ToInt16(textSize.Width); // move the picture image to the side of the text
                        }
                        else
                        {
                            XStartPoint = 0;
                        }
                        graph.DrawImage(bitmapPhoto, XStartPoint, 0);
                        if (text != "")
                        {
                            // calculate the ratio, so we can align the text in the center vertically and horizontally
                            float yLocation = (height - textSize.Height) / 2;
                            float xLocation = (width - textSize.Width) / 2;

                            log.Verbose("Drawing text on bitmap, y:" + yLocation);
                            graph.DrawString(text, font, outlineBrush, xLocation, yLocation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            return bitMap;
        }

        /// <summary>
        /// Paints the event band onto the photo box in PhotoOnly mode. The cardholder photo is
        /// resized to the box and swapped in, the old image is disposed, and then a translucent
        /// band with the event text and the tile-number badge is drawn onto the new image.
        /// </summary>
        private void OverlayOnPicture(Color colorOverlay, String EventText, DockStyle overlayDocking)
        {
            // Normal size mode shows the image pixel for pixel, which fits because the image is
            // resized to the box just below.
            pictPhoto.SizeMode = PictureBoxSizeMode.Normal;
            try
            {
                Bitmap originalCardholderPhoto = GetCardholderPhoto(_CurrentEventFields);
                Bitmap CardholderPhoto = ResizeImage(originalCardholderPhoto, pictPhoto.Size);
                if (originalCardholderPhoto != null)
                {
                    originalCardholderPhoto.Dispose();
                }
                // The old image is disposed only after the new one is assigned, so the box never
                // holds a disposed image.
                Image oldImage = pictPhoto.Image;
                pictPhoto.Image = CardholderPhoto;
                if (oldImage != null)
                {
                    oldImage.Dispose();
                }
                using (Graphics graph = Graphics.FromImage(pictPhoto.Image))
                using (Brush overlayBrush = new SolidBrush(colorOverlay))
                using (Font textFont = new Font("Tahoma", 9, FontStyle.Regular))
                {
                    SizeF textSize = graph.MeasureString(EventText, textFont);

                    float yLocation;
                    if (overlayDocking == DockStyle.Top)
                    {
                        yLocation = 0;
                    }
                    else
                    {
                        // The band height is the measured text height, so text with more lines
                        // gives a taller band. At the bottom that height also sets where the band
                        // begins.
                        yLocation = pictPhoto.Size.Height - textSize.Height;
                    }

                    graph.FillRectangle(overlayBrush, new RectangleF(0, yLocation, pictPhoto.Width, textSize.Height));

                    // The text starts 5 pixels in, wraps within half the tile width and is centred
                    // vertically in the band.
                    RectangleF rectf = new RectangleF(5, yLocation, this.Size.Width / 2, textSize.Height);

                    DrawTextWithAlign(graph, EventText, StringAlignment.Near, rectf);
                    using (var tileNumberImage = PreparePictureOverlay(null, Resources.numberHolder, (id + 1).ToString(), TextImageRelation.Overlay))
                    {
                        graph.DrawImage(tileNumberImage, new Point(0, 0));
                    }

                    graph.Flush();
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::OverlayOnPicture:: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the event's photo file when one is named or flagged, and otherwise returns the
        /// unknown-contact resource. A file that cannot be loaded is logged and null is returned,
        /// so callers handle null.
        /// </summary>
        private Bitmap GetCardholderPhoto(EventFields myEventField)
        {
            Bitmap bmp = null;
            try
            {
                if ((myEventField.PhotoFilename != "" && myEventField.PhotoFilename != null) || myEventField.hasImage)
                {
                    bmp = new Bitmap(myEventField.PhotoFilename);
                }
                else
                {
                    bmp = Properties.Resources.unknown_contact;
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::GetCardholderPhoto:: " + ex.Message);
            }
            return bmp;
        }

        /// <summary>
        /// Builds the event band for the video panel: the full tile width, a fixed height of 45
        /// pixels, filled with the translucent colour and with the text drawn 5 pixels in. A tile
        /// of zero width returns null.
        /// </summary>
        private Bitmap PrepareBitmapForOverlay(Color colorOverlay, String EventText)
        {
            int width = this.Size.Width;
            int height = this.Size.Height;
            Bitmap bitMap = null;

            try
            {
                if (width > 0)
                {
                    int maxOverlayHeight = 45;
                    bitMap = new Bitmap(width, maxOverlayHeight);

                    RectangleF rectf = new RectangleF(5, 0, width, maxOverlayHeight);
                    using (Graphics graph = Graphics.FromImage(bitMap))
                    {
                        Brush overlayBrush = new SolidBrush(colorOverlay);
                        graph.FillRectangle(overlayBrush, new RectangleF(0, 0, width, height));
                        DrawTextWithAlign(graph, EventText, StringAlignment.Near, rectf);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::PrepareBitmapForOverlay::" + ex.Message);
            }

            return bitMap;
        }

        /// <summary>
        /// Draws text in the 9-point Tahoma overlay font with the black overlay brush. It is
        /// aligned horizontally as asked, always centred vertically in the rectangle, and drawn
        /// with high-quality smoothing.
        /// </summary>
        private void DrawTextWithAlign(Graphics g1, String mytext, StringAlignment myAlligment, RectangleF rectf)
        {
            try
            {
                g1.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g1.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g1.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                StringFormat LeftFormat = new StringFormat();
                LeftFormat.Alignment = myAlligment;
                LeftFormat.LineAlignment = StringAlignment.Center;
                g1.DrawString(mytext, new System.Drawing.Font("Tahoma", 9, System.Drawing.FontStyle.Regular), OverlayFontBrush, rectf, LeftFormat);
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::DrawTextWithAlign::" + ex.Message);
            }
        }

        /// <summary>
        /// Switches the tile to live view of one camera. The mode is set first, then the explicit
        /// camera id or the event's first camera is chosen, the tile selects itself, and a new
        /// video panel is created before Live starts the stream. The tile number is added last,
        /// after Live has cleared the panel's overlays, so it stays. A null event changes only the
        /// mode.
        /// </summary>
        public void DisplayLiveCamera(EventFields eventInfo, String cameraID = "")
        {
            try
            {
                this.TileMode = TileModeType.Live;
                if (eventInfo != null)
                {
                    String CameraName = "";
                    if (cameraID == "")
                    {
                        CameraName = eventInfo.CameraUniqueID[0];
                    }
                    else
                    {
                        CameraName = cameraID;
                    }
                    CurrentCameraID = CameraName;
                    HasPresets = myProvider.HasPresets(CameraName);
                    this.SelectMyself();
                    
                    if (GenerateVideoPanel(CameraName))
                    {
                        this.Live(eventInfo);
                        AddIOOverlay();
                        OverlayTileNumber();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::DisplayLiveCamera::" + ex.Message);
            }
            
        }

        // this function will use the attached video player provider and
        // load a stream for the speciefied time.
        private Boolean GenerateVideoPanel(String CameraName)
        {
            // The previous panel is closed first. The provider then creates a fresh one, which
            // receives the global settings, is hosted in streamPanel1, has its selection,
            // double-click and end-of-recording events wired to this tile, and is bound to the
            // camera. The method returns false when the provider gives no panel or any step
            // throws, and callers then skip playback or snapshot.
            if (this.videoPL != null)
            {
                this.videoPL.Close();
            }

            try
            {
                this.videoPL = myProvider.GenerateVideoPanel(CameraName);
                if (this.videoPL != null)
                {
                    this.videoPL.SetConfiguration(MainForm.globalParams);
                    streamPanel1.Visible = true;
                    this.videoPL.AssignUserControlContainer(this.streamPanel1);
                    this.videoPL.PanelSelected += new EventHandler(videoPL_PanelSelected);
                    this.videoPL.PanelDoubleClick += new EventHandler(videoPL_PanelDoubleClick);
                    this.videoPL.EndOfRecording += new EventHandler(videoPL_EndOfRecording);
                    log.Debug("TilePanel::GenerateVideoPanel::CameraName==" + CameraName);
                    this.videoPL.AssignCamera(CameraName);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Error(this.Name + "::GenerateVideoPanel::" + ex.Message);
                return false;
            }      
        }

        /// <summary>
        /// Tells the user the recording has ended, with %s in the localized text replaced by the
        /// name of the current camera.
        /// </summary>
        void videoPL_EndOfRecording(object sender, EventArgs e)
        {
            try
            {
                String archiveEnd = MainForm.lang.GetString(this, "ArchiveEnd");
                archiveEnd = archiveEnd.Replace("%s", myProvider.GetCameraName(this.CurrentCameraID));
                MessageBox.Show(archiveEnd);
            }
            catch (Exception ex)
            {
                log.Error(this.Name + "::videoPL_EndOfRecording::" + ex.Message);
            }
        }

        /// <summary>
        /// Passes a double-click inside the video panel on as a left double-click on the tile, so
        /// the owner handles one double-click event no matter where it happened.
        /// </summary>
        void videoPL_PanelDoubleClick(object sender, EventArgs e)
        {
            var ex = new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 1);
            this.OnMouseDoubleClick(ex);
        }

        public void PlaybackCamera(EventFields myEvent)
        {
            PlaybackCamera(myEvent, false);
        }
        /// <summary>
        /// Load a stream from the event time of myEvent and play back the video.
        /// </summary>
        /// <param name="myEvent">an object that specifies event time and camera</param>
        public void PlaybackCamera(EventFields myEvent, Boolean onlyGeneratePanel)
        {
            try
            {
                
                String CameraName;
                // An empty or null SelectedCamera falls back to the event's first camera.
                if (myEvent.SelectedCamera != "" && myEvent.SelectedCamera != null)
                {
                    CameraName = myEvent.SelectedCamera;
                }
                else
                {
                    CameraName = myEvent.CameraUniqueID[0];
                }
                if (GenerateVideoPanel(CameraName))
                {
                    // we might want to disable video (for demo purposes), and only display a still image of the video.
                    if (MainForm.globalParams.ContainsKey("disablevideo") && MainForm.globalParams["disablevideo"].ToLower() == "true")
                    {
                        // Returning here also skips the context menu update, so the tile keeps the
                        // menu it had before.
                        return;
                    }

                    SequeneceChoice hasASequence = SequeneceChoice.NoSequence;
                    if (!onlyGeneratePanel)
                    {
                        // Only events dragged in or chosen from the right-click menu check whether
                        // a recording exists, and the user is asked whether to use the next one.
                        // Declining stops here; other sources play without the check.
                        if (myEvent.EventSource == EventSourceType.Drag || myEvent.EventSource == EventSourceType.TileRightClick)
                        {
                            hasASequence = CheckHasSequence(myEvent.ModifiedEventDate, CameraName);

                            if (hasASequence == SequeneceChoice.NoSequence)
                                return;
                        }

                        this.videoPL.RemoveOverlays();
                        double forwardSpeed = 0;
                        // get the default values
                        this.videoPL.GetForwardValues(ref currentSpeed, ref forwardSpeed);
                        // GetForwardValues has just overwritten currentSpeed with the panel's
                        // default, so each new playback starts at that speed rather than at an
                        // earlier fast-forward speed.
                        Playback1(myEvent.ModifiedEventDate, hasASequence, currentSpeed);

                    }

                    PrepareContextMenu(myEvent);
                }

            }
            catch (Exception ex)
            {
                log.Error(this.Name + "::PlaybackCamera::" + ex.Message);
            }


        }

        /// <summary>
        /// Result of CheckHasSequence: there was no recording and the user declined, a recording
        /// exists at the time, or the user accepted playing the next closest recording.
        /// </summary>
        private enum SequeneceChoice
        {
            NoSequence,
            HasSequence,
            NextSequence
        }

        /// <summary>
        /// Starts playback of the current camera at a given time and speed. Nothing happens when
        /// video is disabled, when there is no current camera, or when the user declines the
        /// no-recording prompt.
        /// </summary>
        public void Playback(DateTime startTime, double speed)
        {
            try
            {
                if (MainForm.globalParams.ContainsKey("disablevideo") && MainForm.globalParams["disablevideo"].ToLower() == "true")
                {
                    return;
                }

                if (CurrentCameraID != "")
                {
                    SequeneceChoice choice = CheckHasSequence(startTime, CurrentCameraID);
                    if (choice == SequeneceChoice.NoSequence)
                    {
                        return;
                    }
                    this.videoPL.RemoveOverlays();
                    this.currentSpeed = speed;
                    Playback1(startTime, choice, speed);
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::Playback::" + ex.Message);
            }
        }

        /// <summary>
        /// HasSequence plays at the requested time. NextSequence asks the panel for the closest
        /// following recording; if there is none, it shows a message and changes no state. A speed
        /// of exactly 1.0 is stored as Play and any other speed as Forward, and the mode ends as
        /// Playback.
        /// </summary>
        private void Playback1(DateTime startTime, SequeneceChoice choice, double speed)
        {
            try
            {
                if (choice == SequeneceChoice.HasSequence)
                {
                    this.videoPL.Playback(startTime, speed);
                }
                else
                {
                    var result = this.videoPL.PlayNextClosest(startTime);
                    if (!result)
                    {
                        MessageBox.Show(MainForm.lang.GetString(this, "NoVideoSequences"));
                        return;
                    }
                }
                if (speed == 1.0)
                {
                    PlaybackState = DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Play;
                }
                else
                {
                    PlaybackState = DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Forward;
                }
                this.TileMode = TileModeType.Playback;
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::Playback1::" + ex.Message);
            }
        }

        /// <summary>
        /// Returns HasSequence when the check is disabled, when there is no panel, when a recording
        /// exists or when the check throws. Only a missing recording prompts the user: No gives
        /// NoSequence and Yes gives NextSequence.
        /// </summary>
        private SequeneceChoice CheckHasSequence(DateTime startTime, String cameraID)
        {
            try
            {
                if (MainForm.globalParams.ContainsKey("disablecheck") && MainForm.globalParams["disablecheck"].ToLower() == "true")
                {
                    return SequeneceChoice.HasSequence;
                }

                log.Debug("TilePanel::CheckHasSequence entered");
                if (this.videoPL != null && !this.videoPL.HasSequence(startTime))
                {
                    log.Debug("TilePanel::CheckHasSequence no sequence");
                    String noSequence = MainForm.lang.GetString(this, "NoSequence");
                    noSequence = noSequence.Replace("%s", myProvider.GetCameraName(cameraID));
                    DialogResult result = MessageBox.Show(noSequence, "", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return SequeneceChoice.NoSequence;
                    }
                    return SequeneceChoice.NextSequence;
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::CheckHasSequence::" + ex.Message);
            }
            return SequeneceChoice.HasSequence;
        }

        

        // this function is used in the case where the user presses play on a stream
        // that is already instantiated.
        public void Playback(double speed)
        {
            try
            {
                if (MainForm.globalParams.ContainsKey("disablevideo") && MainForm.globalParams["disablevideo"].ToLower() == "true")
                {
                    return;
                }

                // The stored speed goes back to 1 and the state to Play whatever speed is passed
                // in, so a later FastForward steps up from normal speed.
                this.currentSpeed = 1;
                PlaybackState = DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Play;
                this.videoPL.Playback(speed);
                this.TileMode = TileModeType.Playback;
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::Playback::" + ex.Message);
            }

            
        }

        /// <summary>
        /// Pause the stream.
        /// </summary>
        public void Pause()
        {

            try
            {
                PlaybackState = DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Pause;
                this.videoPL.Pause();
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::Pause::" + ex.Message);
            }
            
        }

        /// <summary>
        /// This function loads the stream of eventInfo.camChosen.
        /// The stream is set to live.
        /// </summary>
        /// <param name="eventInfo">an object containing the info of an event in order to know which camera is to be loaded.</param>
        public void Live(EventFields eventInfo)
        {
            try
            {
                // Only a tile already showing video switches to live; otherwise only the context
                // menu is rebuilt. Overlays are cleared before the door-status overlay is added
                // again, and the dashboard is updated once the mode is Live.
                if (_TileMode == TileModeType.Playback || _TileMode == TileModeType.Snapshot || _TileMode == TileModeType.Live)
                {
                    this.videoPL.Live();
                    this.videoPL.RemoveOverlays();
                    AddIOOverlay();
                    
                    PlaybackState = DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Play;
                    this.TileMode = TileModeType.Live;
                    CanvasFather.UpdateDashboard(this);
                }
                PrepareContextMenu(eventInfo);
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::Live::" + ex.Message);
            }
        }


        /// <summary>
        /// This function Increases the video play speed.
        /// If the playspeed is greater than the maxSpeed, then it is set to the default speed again
        /// </summary>
        public void FastForward()
        {
            try
            {
                // Works only in Playback mode. The first value returned is the default speed and
                // the second is the maximum. While playing or forwarding below the maximum, the
                // speed steps up from the current value; otherwise, when below the maximum or
                // coming from another state, it steps up from the default. Example: when already
                // forwarding at the maximum, neither branch applies and the speed stays at the
                // maximum; when paused at the maximum, it starts again from one step above the
                // default.
                if (this.TileMode == TileModeType.Playback)
                {
                    double forwardSpeed = 0, rewindSpeed = 0;
                    this.videoPL.GetForwardValues(ref rewindSpeed, ref forwardSpeed);
                    if ((PlaybackState == DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Forward ||
                        PlaybackState == DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Play) && currentSpeed < forwardSpeed)
                    {
                        currentSpeed = this.videoPL.IncreaseForwardSpeed(currentSpeed);
                    }
                    // just click to check, only set to default speed if any other control was clicked in between.
                    else if (currentSpeed < forwardSpeed || PlaybackState != DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Forward)
                    {
                        currentSpeed = this.videoPL.IncreaseForwardSpeed(rewindSpeed);
                    }

                    PlaybackState = DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Forward;
                    this.videoPL.Playback(currentSpeed);
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::FastForward::" + ex.Message);
            }
        }

        public void Rewind()
        {
            //Start video playback at standard reversespeed, 
            //if the reverse speed is more than maxReverse, set reverse speed back to standard reverse speed
            //and start playback.
            try
            {
                // Works only in Playback mode. GetRewindValues fills in the default reverse speed
                // and the maximum. While already rewinding below the maximum, the speed steps up;
                // otherwise, when below the maximum or coming from another state, it goes back to
                // the default. Rewinding at the maximum keeps the maximum.
                if (this.TileMode == TileModeType.Playback)
                {
                    double forwardSpeed = 0, rewindSpeed = 0;
                    this.videoPL.GetRewindValues(ref rewindSpeed, ref forwardSpeed);
                    if (PlaybackState == DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Rewind && currentSpeed < forwardSpeed)
                    {
                        currentSpeed = this.videoPL.IncreaseRewindSpeed(currentSpeed);
                    }
                    // just click to check, only set to default speed if any other control was clicked in between.
                    else if (currentSpeed < forwardSpeed || PlaybackState != DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Rewind)
                    {
                        currentSpeed = rewindSpeed;
                    }

                    PlaybackState = DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Rewind;
                    this.videoPL.Rewind(currentSpeed);
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::Rewind::" + ex.Message);
            }
        }

        //obsolete
        public void NextSequence()
        {
            switch (this.TileMode)
            {
                // next preset
                case TileModeType.Live:
                    break;
                // next sequence
                case TileModeType.Playback:
                    break;
                // next event 
                case TileModeType.Snapshot:
                    break;

            }
        }

        //obsolete
        public void PreviousSequence()
        {
            switch (this.TileMode)
            {
                // prev stream
                case TileModeType.Playback:
                    break;
                // prev event
                case TileModeType.Snapshot:
                    break;
            }
        }

        /// <summary>
        /// Each PTZ command from here on is sent only in Live mode; in any other mode the call does
        /// nothing.
        /// </summary>
        public void PTZ_Up()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_Up();
            }
        }

        public void PTZ_Down()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_Down();
            }
        }

        public void PTZ_Left()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_Left();
            }
        }

        public void PTZ_Right()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_Right();
            }
        }

        public void PTZ_UpLeft()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_UpLeft();
            }
        }

        public void PTZ_UpRight()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_UpRight();
            }
        }

        public void PTZ_DownLeft()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_DownLeft();
            }
        }

        public void PTZ_DownRight()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_DownRight();
            }
        }

        public void PTZ_ZoomIn()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_ZoomIn();
            }
        }

        public void PTZ_ZoomOut()
        {
            if (this.TileMode == TileModeType.Live)
            {
                this.videoPL.PTZ_ZoomOut();
            }
        }

        /// <summary>
        /// Presets are addressed by the current camera id and, like the PTZ moves, are sent only in
        /// Live mode.
        /// </summary>
        public void GotoPreset(String PresetID)
        {
            if (this.TileMode == TileModeType.Live)
            {
                videoPL.GotoPreset(CurrentCameraID, PresetID);
            }
        }

        /// <summary>
        /// Rebuilds the tile's context menu from scratch on each call. With an event and a video
        /// mode, it adds a cardholder item when the event has a cardholder and a submenu with one
        /// item for each camera the provider names. The full-screen toggle is always added, and its
        /// text follows the canvas's current state.
        /// </summary>
        public void PrepareContextMenu(EventFields myEvent)
        {
            try
            {
                TileContextMenu = new ContextMenu();
                if (myEvent != null)
                {
                    switch (TileMode)
                    {
                        case TileModeType.Live:
                        case TileModeType.Playback:
                        case TileModeType.Snapshot:
                            {
                                if (myEvent.CardholderID > 0)
                                {
                                    MenuItem miCardholder = TileContextMenu.MenuItems.Add(MainForm.lang.GetString(this, "Display Cardholder Info"));
                                    miCardholder.Click += miCardholderInfo_Click;
                                }
                                MenuItem SubMenu = TileContextMenu.MenuItems.Add(MainForm.lang.GetString(this, "Show on other Cameras"));

                                // Each camera item carries its own copy of the event, marked as a
                                // right-click source with that camera selected. Choosing it hands
                                // that copy to DisplayEventEvent, and PlaybackCamera then runs the
                                // recording check for it.
                                foreach (String camID in myEvent.CameraUniqueID)
                                {
                                    // Cameras for which the provider returns an empty name are
                                    // left out.
                                    if (myProvider.GetCameraName(camID) != "")
                                    {
                                        MenuItem subMenuItem = SubMenu.MenuItems.Add(myProvider.GetCameraName(camID));
                                        subMenuItem.Click += miCamera_Click;
                                        EventFields tempEventField = new EventFields(myEvent);
                                        tempEventField.EventSource = EventSourceType.TileRightClick;
                                        tempEventField.SelectedCamera = camID;
                                        subMenuItem.Tag = tempEventField;
                                    }
                                }
                                break;
                            }
                    }
                }


                {
                    String text;
                    if (CanvasFather.isFullScreen)
                    {
                        text = MainForm.lang.GetString(this, "CancelFullScreen");
                    }
                    else
                    {
                        text = MainForm.lang.GetString(this, "FullScreen");
                    }
                    {
                        MenuItem mi = TileContextMenu.MenuItems.Add(text);
                        mi.Click += miFullScreen_Click;
                        this.ContextMenu = TileContextMenu;
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error(this.Name + "::PrepareContextMenu::" + ex.Message);
            }
        }

        /// <summary>
        /// The new label is the opposite of the canvas's current full-screen state, and it is set
        /// before FullScreen is raised.
        /// </summary>
        void miFullScreen_Click(object sender, EventArgs e)
        {
            try
            {
                String text;
                MenuItem mi = (MenuItem)sender;
                if (!CanvasFather.isFullScreen)
                {
                    text = MainForm.lang.GetString(this, "CancelFullScreen");
                }
                else
                {
                    text = MainForm.lang.GetString(this, "FullScreen");
                }
                mi.Text = text;
                if (this.FullScreen != null)
                {
                    this.FullScreen(sender, e);
                }
            }
            catch (Exception ex)
            {
                log.Error(this.Name + "::miFullScreen_Click::" + ex.Message);
            }
            
        }

        /// <summary>
        /// Raises DisplayEventEvent with the event copy that PrepareContextMenu stored in the
        /// item's Tag.
        /// </summary>
        void miCamera_Click(object sender, EventArgs e)
        {
            try
            {
                MenuItem mi = (MenuItem)sender;
                EventFields eventField = (EventFields)mi.Tag;
                this.DisplayEventEvent(eventField);
            }
            catch (Exception ex)
            {
                log.Error(this.Name + "::miCamera_Click::" + ex.Message);
            }

        }

        /// <summary>
        /// Raises DisplayCardholder with the cardholder id of the tile's current event.
        /// </summary>
        void miCardholderInfo_Click(object sender, EventArgs e)
        {
            this.DisplayCardholder(_CurrentEventFields.CardholderID);
        }

        public void SnapshotCamera(EventFields myEventInfo)
        {
            SnapshotCamera(myEventInfo, false);
        }
        /// <summary>
        /// Sets Snapshot mode, opens a panel for the selected or first camera, clears its overlays
        /// and marks the state as paused. The still at ModifiedEventDate is requested only when
        /// GeneratePanelOnly is false. If no panel can be created, the mode stays Snapshot and the
        /// menu is not updated.
        /// </summary>
        public void SnapshotCamera(EventFields myEventInfo, Boolean GeneratePanelOnly)
        {
            try
            {
                // get a snapshot of the video
                TileMode = TileModeType.Snapshot;
                String CameraName = (myEventInfo.SelectedCamera != "" && myEventInfo.SelectedCamera != null) ? myEventInfo.SelectedCamera : myEventInfo.CameraUniqueID[0];
                if (!GenerateVideoPanel(CameraName))
                {
                    return;
                }
                videoPL.RemoveOverlays();
                PlaybackState = DashboardNameSpace.Dashboard.DashboardPlaybackStateType.Pause;

                PrepareContextMenu(myEventInfo);
                if (!GeneratePanelOnly)
                {
                    videoPL.Snapshot(myEventInfo.ModifiedEventDate);
                }
            }
            catch (Exception ex)
            {
                log.Error(this.Name + "::SnapshotCamera::" + ex.Message);
            }
        }

        private bool IsViewable()
        {
            return CanvasFather.IsViewable();
        }

        void videoPL_PanelSelected(object sender, EventArgs e)
        {
            this.SelectMyself();
        }

        /// <summary>
        /// Marks the tile selected and raises TileSelected with a synthetic left click, so clicks
        /// on the tile, its children and the video panel all reach the owner the same way.
        /// </summary>
        public void SelectMyself()
        {
            this.SelectedTile = true;
            var ex = new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 1);
            this.TileSelected(this, ex);
        }

        private void TilePanel_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // The red outline is drawn on every paint of a selected tile.
                if (this.SelectedTile == true)
                {
                    Rectangle tileRectangle = this.ClientRectangle;
                    ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.Red, ButtonBorderStyle.Solid);
                }

                // Empty tiles show their number counted from one, so id 0 shows "1".
                if (this.TileMode == TileModeType.Empty)
                {
                    // print the Tile Number in the center of the panel

                    Font stringFont = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
                    // Draw string to screen.
                    Rectangle drawRect = new Rectangle(0, 0, this.Width, this.Height + 15);
                    SolidBrush myBrushPan = new SolidBrush(PanelIDColor);

                    Brush stringBrush = myBrushPan;

                    e.Graphics.DrawString((id + 1).ToString(), stringFont, stringBrush, drawRect);

                }

                // a small hack, for some reason when the image is moved to the picture box, 
                // it does not inherit the overlays. So we have to do the overlay every time the 
                // user switches the options.
                // I know it is an overkill, but it works fine.
                if (DisplayPhotoMode == VideoCanvas.DisplayPhotoModeType.PhotoOnly)
                {
                    this.DisplayOverlays();
                }
            }
            catch (Exception ex)
            {
                log.Error(this.Name + "::TilePanel_Paint::" + ex.Message);
            }

        }

        /// <summary>
        /// Every resize triggers a full relayout and rebuilds the overlays through RedrawImage.
        /// </summary>
        private void TilePanel_Resize(object sender, EventArgs e)
        {
            this.RedrawImage();
        }

        /// <summary>
        /// If the camera is not already displaying the correct image, it will get the latest signals from the camera and display them,
        /// the correct image that is needed for the overlay can be requested from the database.
        /// 
        /// We need to handle all the cases. In particular, not all video panels allow us to resize our UI.
        /// For this we can compare our old coordinates and compare, and leave the same video panel
        /// if the size has not changed.
        /// 
        /// If, the video panel has a different size, we have to handle the responses of the panel for the resizing.
        /// There are a few things we want to happen:
        /// 1. Tile started with an event and no video. Then an event was displayed. Resize.
        /// 2. Tile started with an event and no video. User initiated Playback, hit resize. (CameraUnqiueID needs to be set already)
        /// 3. Tile started with an event and no video. User Initiated Live.
        /// 4. Tile started with live, then resized - user should still be able to witness live stream.
        /// 5. Tile started with playback, then resized - user should still witness playback.
        /// </summary>

        public void RedrawImage()
        {
            try
            {
                ResizeTileElements();

                if (this.videoPL != null)
                {
                    // All overlays are removed first, so each redraw adds them once instead of
                    // stacking copies: the tile number in any non-empty mode, the event band for
                    // playback, snapshot or live from the grid while the tile is visible, and the
                    // door status in live.
                    this.videoPL.RemoveOverlays();
                    if (this._TileMode != TileModeType.Empty)
                    {
                        OverlayTileNumber();
                    }

                    this.videoPL.ResizeVideoScreen();

                    if (_TileMode == TileModeType.Playback || _TileMode == TileModeType.Snapshot ||
                       (_TileMode == TileModeType.Live && _CurrentEventFields != null && _CurrentEventFields.EventSource == EventSourceType.Gird))
                    {

                        if (!isHidden)
                        {
                            this.DisplayOverlays();
                        }

                    }

                    if (_TileMode == TileModeType.Live)
                    {
                        AddIOOverlay();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::RedrawImage::exception " + ex.Message);
            }
        }

        /// <summary>
        /// This function allows to save the current image in the stream to a file.
        /// It is used by the ActiveX component to create a snapshot.
        /// to keep things simpel it saves it to a particular file.
        /// </summary>
        public void Snapshot()
        {
            // Only a tile showing video saves a snapshot. The file goes to a Snapshots folder
            // under the application directory and is named from the camera name and the current
            // time written as year-month-day-hour-minute-second; the user is then shown the path
            // or told it failed.
            try
            {
                if (_TileMode == TileModeType.Live || _TileMode == TileModeType.Playback || _TileMode == TileModeType.Snapshot)
                {
                    String localFile;
                    DateTime now = System.DateTime.Now;
                    string time = now.ToString("yyyy-MM-dd-HH-mm-ss");
                    string camName = myProvider.GetCameraName(CurrentCameraID);
                    localFile = Application.StartupPath + "\\Snapshots\\snapshot_" + camName + "_" + time + ".bmp";
                    if (this.videoPL.SnapShot(localFile))
                    {
                        MessageBox.Show(MainForm.lang.GetString("Snapshot saved at:") + localFile);
                    }
                    else
                    {
                        MessageBox.Show(MainForm.lang.GetString("Failed to save snapshot"));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::Snapshot::" + ex.Message);
            }
        }

        /// <summary>
        /// Sound is reported only when a panel exists and a camera is set. The provider decides
        /// from that camera's microphone.
        /// </summary>
        public Boolean HasSound()
        {
            try
            {
                if (this.videoPL != null)
                {
                    if (this.CurrentCameraID != "")
                    {
                        return myProvider.HasMicrophone(CurrentCameraID);
                    }
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::HasSound::" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Mute the video.
        /// </summary>
        /// <param name="muteEnable"> A boolean that tell whether or not to mute the video,</param>
        public void SetMute(Boolean muteEnable, Boolean temporary = false)
        {
            // A temporary mute changes the panel but not isMute, so the stored preference can be
            // restored later. Nothing happens when there is no panel.
            try
            {
                log.Debug("muteEnable:" + muteEnable + " temporary:" + temporary + " TilePanel ID:" + this.id);
                if (this.videoPL != null)
                {
                    if (!temporary)
                    {
                        isMute = muteEnable;
                    }
                    this.videoPL.Mute(muteEnable);
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::SetMute::" + ex.Message);
            }
        }

        /// <summary>
        /// othew class objects can call this function if they want to call to set the volume of the video player
        /// </summary>
        /// <param name="volumLevel"></param>
        public void SetVolume(int volumLevel)
        {
            // The integer level is divided by 10, so 7 becomes 0.7.
            if (this.videoPL != null)
            {
                this.videoPL.SetVolume((float)volumLevel / 10);
            }
        }

        /// <summary>
        /// True only when the setting is present and converts to true. A value that is not a
        /// boolean string throws to the caller.
        /// </summary>
        private Boolean KeepPhotoAspectRatio()
        {
            return (MainForm.globalParams.ContainsKey("keepphotoaspectratio") && Convert.ToBoolean(MainForm.globalParams["keepphotoaspectratio"]));
        }

        public enum DoorStatus
        {
            Locked,
            UnLocked,
            Opened
        }

        /// <summary>
        /// Overlay id used both when adding and when removing the door-status overlay, so the two
        /// stay paired.
        /// </summary>
        private enum OverlayID
        {
            ReaderOverlay = 33
        }

        /// <summary>
        /// Empty must stay the first member, because the TileMode setter tests value == 0 to detect
        /// it.
        /// </summary>
        public enum TileModeType
        {
            Empty,
            Live,
            Playback,
            Door,
            Map,
            Snapshot,
            Waiting
        }

        /// <summary>
        /// Shows the door-status icon for a reader at the top of the video panel, under the reader
        /// overlay id. It does this only when overlays are not disabled and the doorstatus setting
        /// is true.
        /// </summary>
        public void DoorStatusUpdate(ReaderInfo readerStatus)
        {
            log.Debug("DoorStatusUpdate Entered");
            if (MainForm.globalParams.ContainsKey("disableoverlays") && MainForm.globalParams["disableoverlays"] == "true")
            {
                return;
            }

            if (MainForm.globalParams.ContainsKey("doorstatus") && Convert.ToBoolean(MainForm.globalParams["doorstatus"]))
            {
                try
                {
                    Bitmap overlayBitmap = CreateDoorStatusBitmap(readerStatus);

                    // display the overlay.
                    if (this.videoPL != null && overlayBitmap != null)
                    {
                        int docingXID = (int)OverlayID.ReaderOverlay;
                        videoPL.OverlayBitmap(overlayBitmap, DockStyle.Top, DockStyle.None, docingXID.ToString());
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// create a overlay bitmap to display the current door / lock status
        /// </summary>
        /// <param name="readerStatus"></param>
        /// <returns></returns>
        private Bitmap CreateDoorStatusBitmap(ReaderInfo readerStatus)
        {
            Bitmap bitMap = null;
            log.Debug("CreateDoorStatusBitmap Entered, camStatus:" + readerStatus.DoorState.ToString());
            try
            {
                Bitmap resource;
                // Each door state maps to one icon, open or closed and locked or unlocked; any
                // other state shows closed and locked. The reader name is placed before the icon
                // on a translucent dark strip.
                switch (readerStatus.DoorState)
                {
                    case DoorState.DoorContactOff:
                        resource = Resources.door_closed_lock;
                        break;
                    case DoorState.DoorRelayOn:
                        resource = Resources.door_closed_unlock;
                        break;
                    case DoorState.DoorContactOn:
                        resource = Resources.door_open_lock;
                        break;
                    case DoorState.DoorContactOnRelayOn:
                        resource = Resources.door_open_unlock;
                        break;
                    default:
                        resource = Resources.door_closed_lock;
                        break;
                } // end switch
                bitMap = PreparePictureOverlay(null, resource, readerStatus.ReaderName, TextImageRelation.TextBeforeImage);

                return bitMap;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A null list updates the overlay whatever the camera; otherwise it is updated only when
        /// the list names this tile's camera. The camera is mapped to its reader, and a reader
        /// without information is only logged.
        /// </summary>
        public void DisplayIOStatus(List<String> myCams)
        {
            try
            {
                log.Debug("DisplayIOStatus Entered");
                // Only update door status if the list contains the camera shown on this tile.
                if (myCams == null || myCams.Contains(CurrentCameraID))
                {
                    int readerID = MainForm.myIOXml.CameraToReader[CurrentCameraID];
                    ReaderInfo myrinfo = MainForm.myIOXml.ReadersInfo[readerID];
                    if (myrinfo != null)
                    {
                        DoorStatusUpdate(myrinfo);
                    }
                    else
                    {
                        log.Debug("DisplayIOStatus::Camera " + CurrentCameraID + " has not info");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

        }

        /// <summary>
        /// This method is used to add the IOXml overlay to screen.
        /// Warning: Must use in Live mode only, as the overlay will be deleted in all the other modes
        /// </summary>
        public void AddIOOverlay()
        {
            // Runs only when doorstatus is on. A camera with a reader whose controller is active
            // gets the door overlay through DisplayIOStatus; a camera without a reader, or with an
            // inactive controller, has the overlay removed.
            try
            {
                if (MainForm.globalParams.ContainsKey("doorstatus") && Convert.ToBoolean(MainForm.globalParams["doorstatus"]))
                {
                    if (MainForm.myIOXml.CameraHasReader(CurrentCameraID))
                    {
                        int readerID = MainForm.myIOXml.CameraToReader[CurrentCameraID];
                        ReaderInfo myrinfo = MainForm.myIOXml.ReadersInfo[readerID];
                        if (MainForm.m_ACObjects.IsActive(myrinfo.ControllerID, EntityType.Reader))
                        {
                            List<String> list = new List<string>();
                            list.Add(this.CurrentCameraID);
                            this.DisplayIOStatus(list);
                        }
                        else
                            RemoveIOOverlay();
                    }
                    else
                    {
                        RemoveIOOverlay();
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error("TilePanel:AddIOOverlay:: " + ex.Message);
            }
        }
        private void RemoveIOOverlay()
        {
            if (this.videoPL != null)
            {
                int docingXID = (int)OverlayID.ReaderOverlay;
                videoPL.RemoveOverlay(docingXID.ToString());
            }
        }

        /// <summary>
        /// Adds the tile-number badge, counted from one, at the top left of the video panel unless
        /// overlays are disabled. DisplayLiveCamera and RedrawImage call it after the overlays have
        /// been cleared.
        /// </summary>
        private void OverlayTileNumber()
        {
            try
            {
                if (MainForm.globalParams.ContainsKey("disableoverlays") && MainForm.globalParams["disableoverlays"].ToLower() == "true")
                {
                    return;
                }

                Bitmap overlayBitmap = PreparePictureOverlay(null, Resources.numberHolder, (this.id + 1).ToString(), TextImageRelation.Overlay);

                // display the time overlay.
                if (this.videoPL != null && overlayBitmap != null)
                {
                    videoPL.OverlayBitmap(overlayBitmap, DockStyle.Top, DockStyle.Left, "44");
                }
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::OverlayTileNumber:: " + ex.Message);
            }
        }

        private void streamPanel1_MouseClick(object sender, MouseEventArgs e)
        {
            this.SelectMyself();
        }
        private void streamPanel1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var ex = new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 1);
            this.OnMouseDoubleClick(ex);
        }
        private void pictPhoto_MouseClick(object sender, MouseEventArgs e)
        {
            this.SelectMyself();
        }

        private void streamPanel1_MouseMove(object sender, MouseEventArgs e)
        {
            switch (this.TileMode)
            {
                case TileModeType.Live:
                    break;

                case TileModeType.Playback:
                    break;

                case TileModeType.Snapshot:
                    break;
            }
        }

        private void TilePanel_MouseHover(object sender, EventArgs e)
        {
            switch (this.TileMode)
            {
                case TileModeType.Live:
                    break;

                case TileModeType.Playback:
                    break;

                case TileModeType.Snapshot:
                    break;
            }
        }

        private void TilePanel_MouseMove(object sender, MouseEventArgs e)
        {
            switch (this.TileMode)
            {
                case TileModeType.Live:
                    break;

                case TileModeType.Playback:
                    break;

                case TileModeType.Snapshot:
                    break;
            }
        }

        /// <summary>
        /// Returns a new bitmap of exactly the given size with the image stretched into it,
        /// ignoring the aspect ratio. A null image or a zero size throws inside and returns null.
        /// The caller owns the result.
        /// </summary>
        public static Bitmap ResizeImage(Bitmap imgToResize, Size size)
        {
            try
            {
                var b = new Bitmap(size.Width, size.Height);
                using (var g = Graphics.FromImage(b))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                    g.DrawImage(imgToResize, 0, 0, size.Width, size.Height);
                }

                return b;
            }
            catch (Exception ex)
            {
                log.Error("TilePanel::ResizeImage:: " + ex.Message);
                return null;
            } 
        }
    }
}
