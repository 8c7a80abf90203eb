/*
 * Implements one dockable monitoring document. On the left are a logical-view tree and an entity
 * list; on the right are an event or alarm grid, a toolbar strip, a video tile canvas and a
 * playback/PTZ dashboard. The constructor builds the controls, opens a database connection, loads
 * the entity-to-tile map and fills the tree and grid. Grid rows, external XML commands and canvas
 * requests all funnel into DisplayEvent, which maps each event's cameras to tiles through
 * xDocEntities. Dashboard buttons drive the canvas or build relay and arm menus from database
 * queries; each menu item encodes its command in its tag and is re-raised as an event for the
 * owner, and GetLayout writes the panel state back as XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using static ConfigView.LogicalViewLogic;
using ConfigView.LogicalViewControls;
using Telerik.WinControls.UI.Docking;
using System.Drawing;
using VideoPlusInterface;
using Telerik.WinControls.UI;
using WindowsFormsApplication1.Properties;
using Telerik.WinControls.Data;
using System.Xml.Linq;
using System.Data;
using System.Linq;
using DebuggerSupport;
using Telerik.WinControls;
using log4net;
using System.Reflection;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Database;

namespace WindowsFormsApplication1
{
    public class DocumentTask : DocumentWindow
    {
        /// <summary>
        /// Logger keyed to the declaring type; it records diagnostics and the errors that are
        /// logged instead of shown to the user.
        /// </summary>
        private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        //colors
        public Color SplitterBackgroundColor = Color.FromArgb(159, 187, 223);
        /// <summary>
        /// Odd/even row colours are picked in grid_RowFormatting: the Event* set applies to
        /// Monitoring documents and the Alarm* set to alarm documents.
        /// </summary>
        public Color EventGridOddRowBackgroundColor = Color.FromArgb(159, 187, 223);
        public Color EventGridEvenRowBackgroundColor = Color.FromArgb(191, 210, 233);
        public Color AlarmGridOddRowBackgroundColor = Color.FromArgb(250, 236, 207);
        public Color AlarmGridEvenRowBackgroundColor = Color.FromArgb(244, 226, 212);
        /// <summary>
        /// Background for Monitoring rows whose TrnType cell is anything but 1; it takes precedence
        /// over the odd/even colours.
        /// </summary>
        public Color EventDeniedRowBackgroundColor = Color.FromArgb(240, 170, 168);
        /// <summary>
        /// Header gradient stops: Monitoring uses EventGridHeaderBackgroundColor for both stops,
        /// giving a flat header, while alarm documents blend AlarmGridHeaderBackgroundColor into
        /// AlarmGridHeaderBackgroundColor2.
        /// </summary>
        public Color EventGridHeaderBackgroundColor = Color.FromArgb(42, 88, 180);
        public Color AlarmGridHeaderBackgroundColor = Color.FromArgb(166, 64, 75);
        public Color AlarmGridHeaderBackgroundColor2 = Color.FromArgb(128, 11, 17);
        public Color AlarmGridHeaderForeground = Color.White;
        public Color GridCurrentRowBackgroundColor = Color.Orange;
        /// <summary>
        /// Text colour for the Canvas caption painted on the toolbar and for GridTypeLabel, parsed
        /// with ColorTranslator.FromHtml wherever it is used.
        /// </summary>
        public string labelHTMLColor = "#1f365d";
        Color TreeViewBackgroundColor = Color.FromArgb(227, 239, 253);

        /// <summary>
        /// Separates the camera ID from the rest of a relay menu tag (cameraID^command#reader).
        /// OpenRelayMenu_Click splits on its first occurrence, so a camera ID containing this
        /// character would be cut at that point.
        /// </summary>
        string cameraIDSeparator = "^";
        /// <summary>
        /// Shared tooltip for treeView1; treeView1_MouseMove sets its text only when it differs
        /// from the current text.
        /// </summary>
        ToolTip toolTip1 = new ToolTip();

        /// <summary>
        /// Copies the full-screen settings into the canvas. isFullScreen was already taken from
        /// DocumentParams by the constructor, so this must be called after construction.
        /// </summary>
        public void Init(bool enableFullScreen)
        {
            myCanvas.enableFullScreen = enableFullScreen;
            myCanvas.isFullScreen = isFullScreen;
        }
        #region d_delegates
        /// <summary>
        /// Only FullScreen is checked for subscribers before it is raised. The other events here
        /// are invoked directly, so the owner must attach handlers before the matching buttons or
        /// menus are used.
        /// </summary>
        public delegate void AckAlarmDelegate(object sender, string InputName, short InputID);
        public event AckAlarmDelegate AckAlarm;
        public delegate void ConfAlarmDelegate(object sender, short inputID, string inputName, DateTime currentTime, string comment);
        public event ConfAlarmDelegate ConfAlarm;
        /// <summary>
        /// Raised from OpenRelayMenu_Click with the reader ID (0 meaning every reader of the
        /// camera), a RelayCommands code and the configured open duration in seconds.
        /// </summary>
        public delegate void RelayCommandDelegate(object sender, string UniqueCameraID, int ReaderID, RelayCommands command, int duration);
        public event RelayCommandDelegate RelayCommand;

        /// <summary>
        /// Raised from IGMenu_Click with the input-group ID as text ("0" for all groups of the
        /// camera) and a duration that counts seconds or minutes depending on the command.
        /// </summary>
        public delegate void ArmCommandDelegate(object sender, string UniqueCameraID, string IG_ID, ArmCommands command, int duration);
        public event ArmCommandDelegate ArmCommand;
        /// <summary>
        /// Raised by the alarm grid's Confirm all item with the time of the click.
        /// </summary>
        public delegate void ConfirmAllDelegate(object sender, DateTime currentTime);
        public event ConfirmAllDelegate ConifrmAll;

        /// <summary>
        /// Forwarded from the canvas after the document has collapsed or restored its side panels.
        /// </summary>
        public delegate void FullScreenDelegate(object sender, Boolean bFullScreen);
        public event FullScreenDelegate FullScreen;
        #endregion

        private System.Windows.Forms.Button btnView16;
        private System.Windows.Forms.Button btnView9;
        private System.Windows.Forms.Button btnView4;
        private System.Windows.Forms.Button btnView1;
        private System.Windows.Forms.Button btnClearTiles;
        private System.Windows.Forms.PictureBox btnAckAlarm;
        private System.Windows.Forms.PictureBox btnConfirmAlarm;
        private PictureBox splitter;
        private Label GridTypeLabel;
        private PictureBox GridArrow;
        private ContextMenuStrip EventsMenu;
        private ToolStripMenuItem miFilterWithVideo;
        private RadSplitContainer radSplitContainer1;
        private TabControl SelectorPanel;
        private SplitPanel splitPanel1;
        private TabPage LogicalViewTab;
        private TabPage EntitiesTab;
        private EntitiesControl myEntitiesControl;
        private SplitPanel splitPanel11;
        private TreeView treeView1;
        private RadTreeView treeView2;
        private SplitPanel splitPanel2;
        private RadSplitContainer radSplitContainer2;
        private SplitPanel splitPanel3;
        private RadGridView radGridView1;
        private SplitPanel splitPanel4;
        private SplitPanel splitPanel5;
        private RadSplitContainer radSplitContainer3;
        private SplitPanel splitPanel6;
        private VideoCanvas myCanvas;
        private SplitPanel splitPanel7;
        public DashboardNameSpace.Dashboard dashboard1;
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// Refresh kind the owner can store; DoCommand(dbRefreshType) shows how each value reloads
        /// the grid.
        /// </summary>
        public dbRefreshType NeedDBRefresh { get; set; }
        /// <summary>
        /// Half-transparent ghost form shown while the toolbar strip is dragged; a new one is
        /// created on each press and disposed on release.
        /// </summary>
        private Form MyNewForm;

        private int startYpos; //store the point where mouse down occured for later use in mouse move 

        /// <summary>
        /// Height of the window frame above the client area in screen pixels, measured when a drag
        /// starts and reused while the ghost moves.
        /// </summary>
        private int titleHeight;
        /// <summary>
        /// Left edge of the painted toolbar arrow, set by splitter_Paint. Presses in the 20 pixels
        /// after it open the events menu instead of starting a drag.
        /// </summary>
        private float CanvasArrowXPosition;

        VideoPlusInterface.INVRProvider _myProvider;

        /// <summary>
        /// Set from DocumentParams before InitializeDocument runs, because that method reads it to
        /// show the alarm buttons and choose the tab image.
        /// </summary>
        public DocumentType documentType;
        /// <summary>
        /// Set when a RadTreeView drag starts; while it is true, treeView2_NodeFormatting leaves
        /// node images alone.
        /// </summary>
        private bool duringDDMove;
        /// <summary>
        /// True only between a press that started a ghost drag and the matching release.
        /// </summary>
        private bool bSplitterMouseDown;
        /// <summary>
        /// Connection, adapter and data set for the logical-view tree, kept as fields so Closing
        /// can dispose them.
        /// </summary>
        private DB treeDBConnection;
        private DataSet treeDataSet;
        private DBDataAdapter treeDataAdapter;
        /// <summary>
        /// Connection opened by the constructor and used by the event, relay and arm queries.
        /// </summary>
        private DB DocumentDBConnection;
        /// <summary>
        /// Set when the document's database connection cannot be opened; the owner can check it
        /// after construction.
        /// </summary>
        public bool DocumentTaskFailed;
        private bool isFullScreen;
        private Cursor originalCursor;
        /// <summary>
        /// Blink timer for unviewed alarms; it is null whenever no blinking is running.
        /// </summary>
        private System.Threading.Timer dbRefreshTimer;
        private bool bActiveAlarmsNotViewed=false;
        /// <summary>
        /// Setting true starts a one-second blink timer if none exists. Setting false does not stop
        /// the timer directly: the next TimerCallback tick restores the tab colour and disposes it.
        /// </summary>
        public bool ActiveAlarmsNotViewed
        {
            get { return bActiveAlarmsNotViewed; }
            set
            {
                bActiveAlarmsNotViewed = value;
                if (value == true)
                {
                    if (dbRefreshTimer == null)
                    {
                        // The first tick fires after one second and then every second, on a
                        // thread-pool thread.
                        dbRefreshTimer = new System.Threading.Timer(TimerCallback, null, 1000, 1000);
                    }
                }
            }
        }
        /// <summary>
        /// Fired on a thread-pool thread and passed on to the UI thread. While the flag is set, each tick flips the tab between red
        /// and the unselected colour, a two-second blink cycle. Once the flag is cleared, the next
        /// tick takes the else branch, leaves the unselected colour and disposes the timer.
        /// </summary>
        private void TimerCallback(object state)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new System.Threading.TimerCallback(TimerCallback), state);
                return;
            }
            if (this.TabStripItem.BackColor != Color.Red && bActiveAlarmsNotViewed == true)
            {
                this.TabStripItem.BackColor = Color.Red;
            }
            else
            {
                this.TabStripItem.BackColor = MainForm.UnSelectedTabBackgroundColor;
            }
            // Because the field is set to null here, a later true assignment to
            // ActiveAlarmsNotViewed creates a fresh timer.
            if (bActiveAlarmsNotViewed == false)
            {
                if (dbRefreshTimer != null)
                {
                    dbRefreshTimer.Dispose();
                }
                dbRefreshTimer = null;
            }
        }
        /// <summary>
        /// Wrapper around radGridView1 that loads events or alarms; it stays null if the
        /// constructor returns before PrepareGrid.
        /// </summary>
        private LogicalGrid _myGrid;

        /// <summary>
        /// Builds the document from saved parameters. Order matters: documentType must be set
        /// before InitializeDocument, and the controls must exist before sizes and tooltips are
        /// applied. The entity XML must also be loaded before any event is routed to tiles.
        /// Exceptions are only logged, so a failure part way through leaves the document partly
        /// built.
        /// </summary>
        public DocumentTask(INVRProvider myProvider, DocumentParams docParams)
        {
            myDocParams = docParams;
            this._myProvider = myProvider;
            documentType = docParams.DocType;
            this.Text = docParams.Name;
            this.Name = docParams.Name;
            this.Tag = docParams.UniqueID;

            isFullScreen = docParams.isFullscreen;
            try
            {
                InitializeDocument();

                // EventView must be a member name of DisplayEventModeType. Any other text makes
                // Enum.Parse throw, and the catch below then skips the rest of the setup.
                if (docParams.EventView != null)
                {
                    myCanvas.DisplayEventMode = (VideoCanvas.DisplayEventModeType)Enum.Parse(typeof(VideoCanvas.DisplayEventModeType), docParams.EventView);
                }

                this.dashboard1.SetLanguageSupport(MainForm.lang);
                MainForm.lang.SetToolTip(this, EntitiesTab);
                MainForm.lang.SetToolTip(this, LogicalViewTab);
                SelectorPanel.ShowToolTips = true;
                // Zero or negative sizes keep the layout defaults set by InitializeDocument.
                if (docParams.SplitterHeight > 0)
                {
                    this.splitPanel3.SizeInfo.AbsoluteSize = new Size(0, docParams.SplitterHeight);
                }
                if (docParams.LogicalViewPaneWidth > 0)
                {
                    this.splitPanel1.SizeInfo.AbsoluteSize = new Size(docParams.LogicalViewPaneWidth, 200);

                }

                // Each document gets its own connection. On failure the constructor stops here, so
                // the grid, tree and canvas provider are never set up, and DocumentTaskFailed
                // tells the owner.
                this.DocumentDBConnection = MainForm.myDBManager.DBGetNewConnection();
                DocumentDBConnection.Init("DocumentDBConnection");
                DocumentDBConnection.Connect();
                if (DocumentDBConnection.Connected == false)
                {
                    MessageBox.Show("No Connection to database. Document cann't be open");
                    this.DocumentTaskFailed = true;
                    return;
                }
                // Loads the entity list into the Entities tab and rebuilds xDocEntities whenever
                // the user edits it, which keeps the tile lookups in GetCameraTiles current.
                this.myEntitiesControl.LoadGrid(docParams.EntityList, this._myProvider.ConnectionCameraNames);
                this.myEntitiesControl.EntitiesUpdated += new EventHandler(myEntitiesControl_EntitiesUpdated);
                UpdateXDocEntities();
                FillTreeView2();
                // The parameters store panel visibility, while split panels expose Collapsed,
                // hence the negations.
                this.splitPanel1.Collapsed = !docParams.LogicalViewVisibility;
                this.myCanvas.myProvider = myProvider;
                this.myCanvas.SwitchView(docParams.CanvasLayout);
                this.myCanvas.DisplayPhotoMode = docParams.DisplayPhotoMode;
                // The dashboard stays disabled until a tile is selected; UpdateDashboard enables
                // it.
                this.dashboard1.Enabled = false;
                this.splitPanel7.Collapsed = !docParams.DashboardVisibilty;
                // PrepareGrid sets the label's text and position, so the arrow placement below
                // must come after it.
                PrepareGrid();

                System.Drawing.Color labelColor = System.Drawing.ColorTranslator.FromHtml(labelHTMLColor);
                this.GridTypeLabel.Font = new Font("Tahoma", 10, FontStyle.Bold);
                this.GridTypeLabel.ForeColor = labelColor;
                // Puts the arrow just past the auto-sized label, overlapping it by 5 pixels. With
                // the label at x 380 and 60 pixels wide, the arrow lands at x 435.
                this.GridArrow.Location = new Point(this.GridTypeLabel.Location.X + this.GridTypeLabel.Width - 5,
                    GridArrow.Location.Y);
            }
            catch (Exception e)
            {
                log.Error("DocumentTask::DocumentTask:: exception " + e.Message);
            }
        }
        private void dbRefreshTimer_Tick(object sender, EventArgs e)
        {
            if (this.TabStripItem.BackColor != Color.Red)
            {
                this.TabStripItem.BackColor = Color.Red;
            }
            else
            {
                this.TabStripItem.BackColor = MainForm.UnSelectedTabBackgroundColor;

            }
        }


        /// <summary>
        /// Creates the LogicalGrid for this document type, applies optional row limits from the
        /// global parameters, styles the grid, loads it and builds the drop-down menu behind
        /// GridArrow. Alarm documents get Confirm all plus a video filter item; event documents get
        /// Clear events plus the filter item.
        /// </summary>
        private void PrepareGrid()
        {
            this.splitPanel3.Collapsed = !myDocParams.GridVisibility;
            this._myGrid = new LogicalGrid(this.radGridView1, myDocParams.DocType, this);
            // Both limits are optional. A non-numeric value makes Convert.ToInt16 throw, and the
            // constructor's catch logs it.
            if (MainForm.globalParams.ContainsKey("displaylastalarms"))
            {
                _myGrid.DisplayLastAlarms = Convert.ToInt16(MainForm.globalParams["displaylastalarms"]);
            }
            if (MainForm.globalParams.ContainsKey("displaylastevents"))
            {
                _myGrid.DisplayLastEvents = Convert.ToInt16(MainForm.globalParams["displaylastevents"]);
            }
            // Each new row from LogicalGrid goes to _myGrid_NewRow, which shows it on the canvas
            // only when this tab is in front.
            _myGrid.NewRow += new LogicalGrid.NewRowDelegate(_myGrid_NewRow);
            this.SubscribeForGridEvents(this.radGridView1);

            GridViewTemplate template = radGridView1.MasterGridViewTemplate;
            template.AutoSizeColumnsMode = GridViewAutoSizeColumnsMode.Fill;
            template.AllowRowResize = false;

            template.ShowRowHeaderColumn = false;
            // Rows have a fixed 90-pixel height, and row resizing is turned off so it stays that
            // way.
            radGridView1.GridElement.RowHeight = 90;

            _myGrid.PrepareGrid();
            _myGrid.PopulateGrid(false); //so it would not blink

            MainForm.lang.SetToolTip(this, this.btnAckAlarm);
            MainForm.lang.SetToolTip(this, this.btnConfirmAlarm);
            MainForm.lang.SetToolTip(this, this.btnClearTiles);

            MainForm.lang.SetToolTip(this, this.btnView1);
            MainForm.lang.SetToolTip(this, this.btnView16);
            MainForm.lang.SetToolTip(this, this.btnView4);
            MainForm.lang.SetToolTip(this, this.btnView9);
            // The same menu is reused for every GridArrow click; EventsMenu_Opening refreshes the
            // check mark each time it opens.
            EventsMenu = new ContextMenuStrip();
            switch (myDocParams.DocType)
            {
                case DocumentType.AlarmMonitoring:
                    GridTypeLabel.Text = MainForm.lang.GetString(null, "Alarms");
                    GridTypeLabel.Location = new Point(380, 10);
                    {
                        ToolStripMenuItem miConfirmAll = new ToolStripMenuItem(MainForm.lang.GetString("Confirm all"));
                        miConfirmAll.Click += new EventHandler(miConfirmAllAlarms_Click);
                        // miFilterWithVideo is created in each branch with a caption for that
                        // document type and added after the switch, so it is always the last item.
                        miFilterWithVideo = new ToolStripMenuItem(MainForm.lang.GetString("FilterAlarmsWithVideo"));
                        EventsMenu.Items.Add(miConfirmAll);
                    }
                    break;
                case DocumentType.Monitoring:

                    GridTypeLabel.Text = MainForm.lang.GetString(null, "Events");
                    GridTypeLabel.Location = new Point(380, 10);
                    {
                        miFilterWithVideo = new ToolStripMenuItem(MainForm.lang.GetString("FilterEventsWithVideo"));

                        ToolStripMenuItem miClear = new ToolStripMenuItem(MainForm.lang.GetString("Clear events"));
                        EventsMenu.Items.Add(miClear);
                        miClear.Click += new EventHandler(miClearEvents_Click);
                    }
                    break;
            }

            EventsMenu.Items.Add(miFilterWithVideo);

            EventsMenu.Opening += new System.ComponentModel.CancelEventHandler(EventsMenu_Opening);
            miFilterWithVideo.Click += new EventHandler(miFilterWithVideo_Click);
            GridArrow.MouseClick += new MouseEventHandler(GridArrow_MouseClick);
        }

        private void _myGrid_CurrentRowChanged(object sender, string state)
        {
        }

        private delegate void ChangeAlarmButtonsStateDelegate(string state);
        /// <summary>
        /// Enables exactly one alarm button for the known states: an active alarm can be
        /// acknowledged, an acknowledged one can be confirmed, and any other state disables both.
        /// The comparison ignores case, so "Active" and "active" both match.
        /// </summary>
        private void ChangeAlarmButtonsState(string state)
        {
            // When called from another thread, it re-posts itself to the UI thread with the same
            // state string and returns.
            if (btnAckAlarm.InvokeRequired)
            {
                this.BeginInvoke(new ChangeAlarmButtonsStateDelegate(ChangeAlarmButtonsState), state);
                return;
            }
            switch (state.ToLower())
            {
                case "acknowledge":
                    btnAckAlarm.Enabled = false;
                    btnConfirmAlarm.Enabled = true;

                    break;
                case "active":
                    btnConfirmAlarm.Enabled = false;
                    btnAckAlarm.Enabled = true;

                    break;
                default:
                    btnConfirmAlarm.Enabled = false;
                    btnAckAlarm.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Shows a check image on the filter item when the grid is already limited to rows with
        /// video.
        /// </summary>
        void EventsMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_myGrid.FilterWithVideo)
            {
                miFilterWithVideo.Image = Resources.check;
            }
            else
            {
                miFilterWithVideo.Image = null;
            }
        }

        /// <summary>
        /// Flips the grid filter; the check mark is redrawn the next time the menu opens.
        /// </summary>
        void miFilterWithVideo_Click(object sender, EventArgs e)
        {
            _myGrid.FilterWithVideo = !_myGrid.FilterWithVideo;
        }

        void GridArrow_MouseClick(object sender, MouseEventArgs e)
        {
            // Opens the menu 10 pixels in from the arrow's top-left corner.
            EventsMenu.Show(this.GridArrow, new Point(10, 10), ToolStripDropDownDirection.BelowRight);
        }

        /// <summary>
        /// Takes the current time once and hands it to the ConifrmAll subscribers.
        /// </summary>
        void miConfirmAllAlarms_Click(object sender, EventArgs e)
        {
            DateTime currentTime = DateTime.Now;
          
            ConifrmAll(this, currentTime);
        }
        void miClearEvents_Click(object sender, EventArgs e)
        {
            _myGrid.ClearEvents();
        }
        void myEntitiesControl_EntitiesUpdated(object sender, EventArgs e)
        {
            UpdateXDocEntities();
        }

        XmlDocument xDocEntities;
        /// <summary>
        /// Parses the entity control's XML into a new document on every call. GetCameraTiles
        /// queries this document for camera-to-tile entries, so it must be rebuilt after every
        /// edit.
        /// </summary>
        void UpdateXDocEntities()
        {
            this.xDocEntities = new XmlDocument();
            this.xDocEntities.InnerXml = this.myEntitiesControl.GetEntityList();
        }

        /// <summary>
        /// Handler for rows added by LogicalGrid. An event that reaches a document whose tab is not
        /// active is dropped, not queued.
        /// </summary>
        void _myGrid_NewRow(object sender, EventFields eventInfo)
        {
            try
            {
                if (this.IsViewable())
                {
                    DisplayEvent(eventInfo);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("DocumentTask::_myGrid_NewRow::" + ex.Message);
            }
        }

        private delegate void DisplayEventDelagate(EventFields eventInfo);
        /// <summary>
        /// Shows an event on the canvas. CalculateDisplayPanels returns null when the event has no
        /// camera list or the lookup failed, and an empty list when no tile qualifies. Only the
        /// empty case coming from a tile right-click tells the user; other sources stay silent.
        /// </summary>
        public void DisplayEvent(EventFields eventInfo)
        {
            
            // Called from grid events, DoCommand and canvas callbacks; off the UI thread it
            // re-posts itself with the same event and returns.
            if (myCanvas.InvokeRequired)
            {
                this.BeginInvoke(new DisplayEventDelagate(DisplayEvent), eventInfo);
                return;
            }
            log.Debug("DocumentTask::DisplayEvent entered");
            
                try
                {
                    List<KeyValuePair<TilePanel, EventFields>> displayPanels = CalculateDisplayPanels(eventInfo);
                    if (displayPanels != null)
                    {
                        if (displayPanels.Count > 0)
                        {
                            myCanvas.DisplayEvent(displayPanels);
                        }
                        else
                        {
                            if (eventInfo.EventSource == EventSourceType.TileRightClick)
                            {
                                MessageBox.Show(MainForm.lang.GetString(this, "Not allowed to display"));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(this.Name + "::DisplayEvent::" + e.Message);

                }
            
           

        }
        /// <summary>
        /// Gate before HasTilesDefined: an event with a null CameraUniqueID list yields null, which
        /// DisplayEvent treats as nothing to show.
        /// </summary>
        private List<KeyValuePair<TilePanel, EventFields>> CalculateDisplayPanels(EventFields eventInfo)
        {
            log.Debug("DocumentTask::CalculateDisplayPanels entered");
            List<KeyValuePair<TilePanel, EventFields>> displayPanels = null;
            try
            {
                if (eventInfo.CameraUniqueID != null)
                {
                    displayPanels = HasTilesDefined(eventInfo);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this.Name + "::CalculateDisplayPanel::" + e.Message);

            }
            return displayPanels;
        }
        /// <summary>
        /// Builds tile/event pairs for an event. When SelectedCamera is set, only that camera is
        /// placed; otherwise every camera in CameraUniqueID is tried in order, and each may fill
        /// several tiles. The name check uses the selected camera or the first listed one, so an
        /// unknown first camera blocks the whole event. forTesting computes the pairs without
        /// marking any tile Waiting.
        /// </summary>
        public List<KeyValuePair<TilePanel, EventFields>> HasTilesDefined(EventFields eventInfo, bool forTesting=false)
        {
            log.Debug("DocumentTask::HasTilesDefined:: Entered1");
            List<KeyValuePair<TilePanel, EventFields>> a = new List<KeyValuePair<TilePanel, EventFields>>();

            try
            {
                string selectedCamera = "";
                if (eventInfo.SelectedCamera == null)
                {
                    log.Debug("DocumentTask::HasTilesDefined:: eventInfo.SelectedCamera == null");
                    // With no selected camera and an empty list, the name lookup below runs on an
                    // empty ID.
                    if (eventInfo.CameraUniqueID.Count > 0)
                    {
                        selectedCamera = eventInfo.CameraUniqueID[0];
                    }
                }
                else
                {
                    log.Debug("DocumentTask::HasTilesDefined:: eventInfo.SelectedCamera" + eventInfo.SelectedCamera.ToString());
                    selectedCamera = eventInfo.SelectedCamera;
                }
                log.Debug("DocumentTask::HasTilesDefined:: selectedCamera" + selectedCamera);
                if (_myProvider.GetCameraName(selectedCamera) != "")
                {
                    if (eventInfo.SelectedCamera != null)
                    {
                        log.Debug("DocumentTask::HasTilesDefined:: eventInfo.SelectedCamera  ::" + eventInfo.SelectedCamera.ToString());
                        GetCameraTiles(ref a, eventInfo.SelectedCamera, eventInfo, forTesting);
                    }
                    else
                    {
                        foreach (string uniquCameraID in eventInfo.CameraUniqueID)
                        {
                            // GetCameraTiles appends to the shared list, so pairs from all listed
                            // cameras accumulate in list order.
                            if (GetCameraTiles(ref a, uniquCameraID, eventInfo, forTesting))
                            {
                                if (MainForm.globalParams.ContainsKey("unpack") && !MainForm.globalParams.ContainsKey("unpack"))
                                {
                                    break;
                                }

                                log.Debug("Unpacking: " + uniquCameraID);
                            }
                        }
                    }
                }
                else
                {
                    log.Debug("DocumentTask::HasTilesDefined:: camera name not found ::" + selectedCamera);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this.Name + "::HasTilesDefined::" + e.Message);
            }
            return a;
        }
        /// <summary>
        /// Adds tile/event pairs for one camera. Each Table1 row in xDocEntities whose EntityID
        /// equals the camera gives a tile index: index 0, or one the canvas does not resolve, adds
        /// nothing, and any other index adds that tile. A camera with no row at all takes the
        /// oldest tile, after ResizeIfNeeded. Example: rows (C1, 2) and (C1, 0) put C1 on tile 2
        /// only. Returns true if any pair was added.
        /// </summary>
        private bool GetCameraTiles(ref List<KeyValuePair<TilePanel, EventFields>> a, string uniquCameraID, EventFields eventInfo, bool forTesting=false)
        {
            bool returnResult = false;
            EventFields newEvent = null;
            XmlNodeList cameraIndex = xDocEntities.SelectNodes("/NewDataSet/Table1/EntityID[text()='" + uniquCameraID + "']");
            if (cameraIndex.Count > 0)
            {
                foreach (XmlNode myNode in cameraIndex)
                {

                    // Reads the tile index from the second child element of each Table1 row.
                    XmlNode index = myNode.ParentNode.ChildNodes[1];
                    TilePanel myTile = null;
                    if (index.InnerText == "0")
                    {
                        myTile = null;
                    }
                    else
                    {
                        myTile = myCanvas.GetTileByIndex(Convert.ToInt32(index.InnerText));
                    }
                    // Each pair gets its own EventFields built from the incoming one, so
                    // SelectedCamera can differ per tile.
                    newEvent = new EventFields(eventInfo);

                    if (myTile != null)
                    {
                        newEvent.SelectedCamera = uniquCameraID;
                        a.Add(new KeyValuePair<TilePanel, EventFields>(myTile, newEvent));
                        if (!forTesting)
                        {
                            // Marks the tile as waiting for video; test mode skips this so probing
                            // has no visible effect.
                            myTile.TileMode = TilePanel.TileModeType.Waiting;
                        }
                        returnResult = true;
                    }
                }
            }
            else
            {
                // A camera that is not listed still gets a tile: the canvas may grow first, then
                // its oldest tile is reused.
                myCanvas.ResizeIfNeeded();
                TilePanel oldestTile = myCanvas.GetOldsetTile();
                newEvent = new EventFields(eventInfo);
                newEvent.SelectedCamera = uniquCameraID;
                a.Add(new KeyValuePair<TilePanel, EventFields>(oldestTile, newEvent));
                if (!forTesting)
                {
                    oldestTile.TileMode = TilePanel.TileModeType.Waiting;
                }
                returnResult = true;
            }
            return returnResult;
        }
        private DocumentParams myDocParams;
        /// <summary>
        /// Releases what the document holds, in this order: leaves full screen, disposes the tree's
        /// data objects and both database connections, stops all videos and disposes the grid.
        /// _myGrid can be null if construction stopped early, hence the check.
        /// </summary>
        public void Closing()
        {
            if (myCanvas.isFullScreen == true)
            {
                myCanvas.isFullScreen=false;
                
            }
            if (treeDataSet != null)
                treeDataSet.Dispose();
            if (treeDataAdapter != null)
                treeDataAdapter.Dispose();

            if (treeDBConnection != null)
            {
                treeDBConnection.Close();
                treeDBConnection.Dispose();
            }
            

            if (DocumentDBConnection != null)
            {
                DocumentDBConnection.Close();
                DocumentDBConnection.Dispose();
            }
            
            
            myCanvas.RemoveAllVideos(null);
            if (this._myGrid != null)
                this._myGrid.Dispose();
        }
        /// <summary>
        /// Runs an XML command. The root element name, compared in upper case, selects the action;
        /// only DISPLAYCAMERA is handled and other names are ignored. Any failure, such as a
        /// missing required attribute, ends in a message box.
        /// </summary>
        public void DoCommand(XmlDocument command)

        {
            log.Debug("DocumentTask::DoCommand::Entered"+command.ToString());
            try
            {
                string command1 = command.DocumentElement.Name.ToUpper();

                switch (command1)
                {
                    case "DISPLAYCAMERA":

                        // FirstChild must be the command element itself, so the document must not
                        // begin with a declaration or a comment; otherwise the cast throws.
                        XmlElement cameraCommand = (XmlElement)command.FirstChild;

                        // CameraID and StartTime are required attributes; ActionName and PTZ are
                        // optional and default to empty.
                        string UniqueCameraID = cameraCommand.Attributes["CameraID"].Value.ToString();
                        string sStartTime = cameraCommand.Attributes["StartTime"].Value.ToString();
                        string ActionName = "";
                        if (cameraCommand.Attributes["ActionName"] != null)
                        {
                            ActionName = cameraCommand.Attributes["ActionName"].Value.ToString();
                        }
                        string PTZ = "";
                        if (cameraCommand.Attributes["PTZ"] != null)
                        {
                            PTZ = cameraCommand.Attributes["PTZ"].Value.ToString();
                        }


                        int controllerID = 0;
                        int readerID = 0;
                        int CardholderID = 0;
                        // When ControllerID is present, ReaderID and CardholderID must be present
                        // too, and the log lookup below is enabled.
                        if (cameraCommand.Attributes["ControllerID"] != null)
                        {
                            controllerID = Convert.ToInt32(cameraCommand.Attributes["ControllerID"].Value);
                            readerID = Convert.ToInt32(cameraCommand.Attributes["ReaderID"].Value);
                            CardholderID = Convert.ToInt32(cameraCommand.Attributes["CardholderID"].Value);
                        }

                        EventFields newEvent = new EventFields();

                        // A non-empty StartTime requests playback from that moment; an empty one
                        // requests live video.
                        if (sStartTime != null && sStartTime != "")
                        {
                            DateTime startTime = ConvertDateFromAm5(sStartTime);
                            newEvent.EventType = EventType.Playback;
                            newEvent.EventDate = startTime;
                            newEvent.CardholderID = CardholderID;
                            // The log row is looked up only when a controller ID was given, to
                            // fill in names, photo and alarm details.
                            if (controllerID > 0)
                            {
                                PopulateEvent(ref newEvent, startTime, controllerID, readerID, CardholderID);
                            }
                        }
                        else
                        {
                            newEvent.EventType = EventType.Live;
                        }
                        // PTZ is at least an empty string at this point, so PTZPreset is always
                        // assigned.
                        if (PTZ != null)
                        {
                            newEvent.PTZPreset = PTZ;
                        }
                        if (ActionName != null && ActionName != "")
                        {
                            newEvent.ActionName = ActionName;
                        }
                        // The requested camera is both the only listed camera and the selected
                        // one, so HasTilesDefined places only this camera.
                        newEvent.CameraUniqueID.Add(UniqueCameraID);
                        newEvent.SelectedCamera = UniqueCameraID;

                        DisplayEvent(newEvent);

                        break;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("DocumenmtTask::DoCommand::" + e.Message);
            }
        }

        /// <summary>
        /// Fills myEvent from the log row recorded at exactly recordedTime for the given reader,
        /// controller and cardholder. SQL Server queries LOGt with a quoted date; the other
        /// database type queries LOG with #-delimited dates and also joins Parameters on Lang. Only
        /// the first row is read, and no row leaves myEvent unchanged. The method always returns
        /// true; errors show a message box, and the reader is closed in finally.
        /// </summary>
        private bool PopulateEvent(ref EventFields myEvent, DateTime recordedTime, int controllerID, int readerID, int cardholderID)
        {
            DBCommand ReportsCommand = null;

            // The invariant culture and a fixed 24-hour pattern keep the date literal independent
            // of the machine's locale.
            string sFormattedTime = recordedTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            DBDataReader myReader = null;
            string strSQL = "";
            if (MainForm.myDBManager.databaseType == DatabaseType.SQL)
            {
                strSQL =
                     " SELECT [Trn_Type]  ,[From_Name]   ,[Acknowledged]   ,[Confirmed]  ,[Soc2]   ,[CameraID]       , CRDHLD.Last_Name, CRDHLD.First_name, CRDHLD.Photo, Log_Events.Caption, logt.Input" +
                     "   FROM [LOGt]  " +
                     "   INNER JOIN Log_Events ON LOGt.Trn_Type = Log_Events.ID  " +
                     " Left outer  join CRDHLD on LOGt.Cardholder = CRDHLD.ID " +
                     " where Date ='" + sFormattedTime + "'" +
                     "  AND (LOGt.Reader = " + readerID + ")" +
                     " AND (LOGt.Controller = " + controllerID + ") AND (LOGt.Cardholder = " + cardholderID + " )";

            }
            else
            {
                strSQL =
                    " SELECT LOG.Trn_Type, LOG.From_Name, LOG.Acknowledged, LOG.Confirmed, LOG.Soc2, LOG.CameraID, CRDHLD.Last_Name, CRDHLD.First_Name, CRDHLD.Photo, Log_Events.Caption, LOG.[Input] " +
                    " FROM ((LOG " +
                    " INNER JOIN Log_Events ON LOG.Trn_Type = Log_Events.ID) " +
                    " LEFT JOIN CRDHLD ON LOG.Cardholder = CRDHLD.ID) " +
                    " INNER JOIN [Parameters] ON Log_Events.Lang = Parameters.Lang " +
                    " where Date =#" + sFormattedTime + "#" +
                    "  AND (LOG.Reader = " + readerID + ")" +
                    " AND (LOG.Controller = " + controllerID + ") AND (LOG.Cardholder = " + cardholderID + " )";
            }
            try
            {


                ReportsCommand = this.DocumentDBConnection.CreateCommand(strSQL);

                myReader = ReportsCommand.ExecuteReader();
                if (myReader != null)
                {
                    if (myReader.Read())
                    {
                        // Trn_Type is read as a byte; codes 10 and 11 are handled as alarm rows
                        // and everything else as a cardholder event.
                        int iType = myReader.GetByte(0);

                        string readerName = myReader.GetString(1);
                        myEvent.ActionName = myReader.GetString(9);
                        {
                            myEvent.EventName = myEvent.ActionName;
                        }
                        // For alarm rows, the alarm takes the playback date and the caption,
                        // From_Name becomes the input name, and column 10 gives the input ID.
                        if (iType == 10 || iType == 11)
                        {
                            myEvent.AlarmDate = myEvent.EventDate;
                            myEvent.AlarmName = myEvent.ActionName;
                            myEvent.InputID = myReader.GetInt32(10);
                            myEvent.InputName = readerName;
                        }
                        else
                        {
                            // Columns 6 to 8 come from the left-joined CRDHLD row. The photo path
                            // is the portraits directory plus the stored file name, and it is set
                            // only when the name is not empty.
                            myEvent.Cardholder_LastName = myReader.GetString(6);
                            myEvent.Cardholder_FirstName = myReader.GetString(7);
                            string photoFile = myReader.GetString(8);
                            if (photoFile != "")
                            {
                                myEvent.PhotoFilename = MainForm.portraitsDirPath + photoFile;
                            }
                        }
                        myEvent.Reader_Name = readerName;
                    }




                }

            }
            catch (Exception e)
            {
                MessageBox.Show("DocumenmtTask::PopulateEvent::" + e.Message);
            }
            finally
            {
                if (myReader != null)
                {
                    myReader.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Parses the first match of six dash-separated number groups as year, month, day, hour,
        /// minute and second. Text without that pattern yields default(DateTime); numbers out of
        /// range make the DateTime constructor throw, which DoCommand catches.
        /// </summary>
        private DateTime ConvertDateFromAm5(string Am5Format)
        {
            Regex reg = new Regex(@"(\d+)-(\d+)-(\d+)-(\d+)-(\d+)-(\d+)");

            Match match = reg.Match(Am5Format);
            if (match.Success)
            {
                match.Groups[1].ToString();
                DateTime d = new DateTime(Convert.ToInt32(match.Groups[1].Value), Convert.ToInt32(match.Groups[2].Value), Convert.ToInt32(match.Groups[3].Value), Convert.ToInt32(match.Groups[4].Value), Convert.ToInt32(match.Groups[5].Value), Convert.ToInt32(match.Groups[6].Value));

                return d;
            }
            return new DateTime();
        }

        /// <summary>
        /// Reloads the grid: onlynew appends the rows after the last one loaded, while none and all
        /// both repopulate it completely.
        /// </summary>
        public void DoCommand(dbRefreshType NeedDBRefresh)
        {
            log.Debug("DocumentTask::DoCommand::Entered");
            dbRefreshType savedNeedDBRefresh = NeedDBRefresh;
            NeedDBRefresh = dbRefreshType.none;
            if (savedNeedDBRefresh == dbRefreshType.onlynew)
            {
                this._myGrid.PopulateGridFromLast();
            }
            else
            {
                _myGrid.PopulateGrid(false);
            }
        }


        /// <summary>
        /// Builds treeView1 from the LogicalView rows that match the user's soc values or have no
        /// soc. The image list order defines the ImageIndex values PopulateTreeView assigns: 0 to 4
        /// by entity type, 5 and 6 for inactive readers and inputs, 7 for a disconnected camera and
        /// 8 for a recording one. The connection is closed after the fill; if it cannot connect,
        /// the tree stays empty, and errors are only logged.
        /// </summary>
        private void FillTreeView2()
        {
            treeDBConnection = MainForm.myDBManager.DBGetNewConnection();
            try {


                treeDBConnection.Init("treeDBConnection");
                treeDBConnection.Connect();
                System.Windows.Forms.ImageList imageList = new ImageList();
                imageList.Images.Add("0", Resources.root_tiny);
                imageList.Images.Add("1", Resources.area_tiny);
                imageList.Images.Add("2", Resources.reader_tiny);
                imageList.Images.Add("3", Resources.camera_tiny);
                imageList.Images.Add("4", Resources.Input_tiny);
                imageList.Images.Add("5", Resources.reader_tiny_disabled);
                imageList.Images.Add("6", Resources.Input_tiny_disabled);
                imageList.Images.Add("7", Resources.camera_disconnected);
                imageList.Images.Add("8", Resources.camera_record);
                imageList.ImageSize = new Size(32, 32);

                this.treeView1.ImageList = imageList;
                this.treeView1.ShowLines = false;
                this.treeView1.Indent = 17;
                if (treeDBConnection.Connected == true)
                {
                    string commandStr = "select id,pid,name,entityType, entityID, Description from LogicalView  where soc in (" + MainForm.getUserSoc() + ") or soc is null";
                    treeDataAdapter = treeDBConnection.CreateDataAdapter(commandStr);
                    treeDataSet = new DataSet();

                    // The table is filled as "logicalview" and read back as "logicalView". DataSet
                    // table lookup ignores case when only one table matches, so both names reach
                    // the same table.
                    treeDataAdapter.Fill(treeDataSet, "logicalview");
                    // Starts at pid 0, the top level of the tree.
                    PopulateTreeView(treeView1.Nodes, 0, treeDataSet.Tables["logicalView"]);
                    this.treeView1.ExpandAll();
                    treeDBConnection.Close();

                }
            }
            catch (Exception exc)
            {
                log.Error("DocumentTask::FillTreeView2: " + exc.Message);
            }
        }
        /// <summary>
        /// Recursively adds the rows whose pid equals parentID, depth first, scanning the whole
        /// table at each level. The rows must form a tree rooted at pid 0; rows whose parent chain
        /// never reaches 0 are not shown.
        /// </summary>
        private void PopulateTreeView(TreeNodeCollection parentNode, int parentID, DataTable folders)
        {
            
            foreach (DataRow row in folders.Rows)
            {
                
                if (Convert.ToInt32(row["pid"]) == parentID)
                {
                    string entityID = row[4].ToString();
                    string name = row["name"].ToString();

                    // The node key is the entity ID from column 4, and its text is the name.
                    TreeNode entityNode = parentNode.Add(entityID, name);
                    string entityType=row["entityType"].ToString();
                    Int16 connected = 0;
                    ConfigView.LogicalViewLogic.EntityType t = (ConfigView.LogicalViewLogic.EntityType)(Convert.ToInt16(entityType));
                    // Readers and inputs whose access-control object is inactive move to a
                    // disabled icon. With the type codes 2 and 4 used in the queries, reader 2
                    // plus 3 gives 5 and input 4 plus 2 gives 6, the disabled images added in
                    // FillTreeView2.
                    if (t == ConfigView.LogicalViewLogic.EntityType.Input || t == ConfigView.LogicalViewLogic.EntityType.Reader)
                    {
                        if (MainForm.m_ACObjects.IsActive(Convert.ToInt32(entityID), t) == false)
                        {
                            connected = Convert.ToInt16(t == ConfigView.LogicalViewLogic.EntityType.Reader ? 3 : 2);
                        }
                    }

                    if (t != ConfigView.LogicalViewLogic.EntityType.Camera)
                    {
                        entityNode.ImageIndex = Convert.ToInt32(t)+ connected;

                    }
                    else
                    {
                        string ID=row["EntityID"].ToString();
                        bool isRecording = false;
                        bool isConnected = false;
                        // Live camera status is queried only when the updatestatus parameter is
                        // present and true; otherwise every camera is drawn as connected and not
                        // recording.
                        if (MainForm.globalParams.ContainsKey("updatestatus") && Convert.ToBoolean(MainForm.globalParams["updatestatus"]))
                        {
                            this._myProvider.GetCameraStatus(ID, ref isRecording, ref isConnected);
                        }
                        else
                        {
                            isConnected = true;
                        }
                        if (isConnected)
                        {
                            // A recording camera adds 5 to its code, so camera code 3 becomes 8,
                            // the recording icon; a disconnected camera uses 7.
                            entityNode.ImageIndex = Convert.ToInt16(ConfigView.LogicalViewLogic.EntityType.Camera) + (isRecording ? 5 : 0);
                            entityNode.SelectedImageIndex = Convert.ToInt32(t);
                        }
                        else
                            entityNode.ImageIndex = 7;
                    }
                    // This applies to every node, so a selected node keeps the same status icon.
                    entityNode.SelectedImageIndex = entityNode.ImageIndex;
                    entityNode.Tag = row["Description"].ToString();
                    TreeNodeCollection childNode = entityNode.Nodes;
                    PopulateTreeView(childNode, Convert.ToInt32(row[0]), folders);
                }

            }
        }

        /// <summary>
        /// Binds treeView2 to the unfiltered LogicalView table through the pid/id self-reference,
        /// so the RadTreeView builds the hierarchy itself; it also attaches the drag-drop preview
        /// handlers. Nothing is bound when the query returns no rows, and the connection is closed
        /// once the data set is filled.
        /// </summary>
        private void FillTreeView1()
        {
            DB Database = MainForm.myDBManager.DBGetNewConnection();
            Database.Init("FillTreeView1");
            Database.Connect();
            string commandStr = "select  id, pid, name, entityType, entityID from LogicalView";
            DBDataAdapter logicalViewDataAdapter = Database.CreateDataAdapter(commandStr);
            DataSet treeViewDataSet = new DataSet();


            int rowsSelected = logicalViewDataAdapter.Fill(treeViewDataSet, "LogicalView");
            if (rowsSelected > 0)
            {
                this.treeView2.DisplayMember = "name";
                this.treeView2.ParentMember = "pid";
                this.treeView2.ChildMember = "id";
                this.treeView2.ValueMember = "entityID";
                this.treeView2.TreeViewElement.DragDropService.PreviewDragDrop += new EventHandler<RadDropEventArgs>(DragDropService_PreviewDragDrop);
                this.treeView2.TreeViewElement.DragDropService.PreviewDragOver += new EventHandler<RadDragOverEventArgs>(DragDropService_PreviewDragOver);
                DataTable dt = treeViewDataSet.Tables["LogicalView"];

                // Binding errors are ignored, and the tree is expanded either way.
                try
                {
                    treeView2.DataSource = dt;
                }
                catch (Exception)
                {
                }

                this.treeView2.ExpandAll();
            }
            Database.Close();
        }
        /// <summary>
        /// Allows a drop only over a RadPanelElement; any other target keeps the service's default.
        /// </summary>
        private void DragDropService_PreviewDragOver(object sender, RadDragOverEventArgs e)
        {
            RadPanelElement target = e.HitTarget as RadPanelElement;
            if (target != null)
                e.CanDrop = true;
        }
        /// <summary>
        /// Marks drops on a RadPanelElement as handled so the service does not run its default
        /// drop.
        /// </summary>
        void DragDropService_PreviewDragDrop(object sender, RadDropEventArgs e)
        {
            RadPanelElement target = e.HitTarget as RadPanelElement;
            if (target != null)
            {
                Label label1 = new Label();
                label1.Text = "Hello";

                e.Handled = true;
            }
        }


        private void btnView1_CheckedChanged(object sender, EventArgs e)
        {
            myCanvas.SwitchView(1);


        }

        private void btnView4_CheckedChanged(object sender, EventArgs e)
        {
            myCanvas.SwitchView(4);
        }

        private void btnView9_CheckedChanged(object sender, EventArgs e)
        {
            myCanvas.SwitchView(9);
        }


        private void btnView16_CheckedChanged(object sender, EventArgs e)
        {
            myCanvas.SwitchView(16);
        }

        private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            DoDragDrop(e.Item, DragDropEffects.Move);
        }

        /// <summary>
        /// Only camera nodes can be dragged: ImageIndex 3 for connected and 8 for recording.
        /// Disconnected cameras (7) and other entities cannot. The node is selected first, then
        /// dragged as a TreeNode with the Move effect.
        /// </summary>
        private void treeView1_ItemDrag_1(object sender, ItemDragEventArgs e)
        {
            if (((TreeNode)e.Item).ImageIndex == 3 || ((TreeNode)e.Item).ImageIndex == 8)
            {
                TreeNode myLogicalNode = (TreeNode)e.Item;

                treeView1.SelectedNode = myLogicalNode;               
                DoDragDrop(e.Item, DragDropEffects.Move);
            }
        }
        /// <summary>
        /// Maps the selected tile's mode to a dashboard state: Live to Live, Playback and Snapshot
        /// both to Playback, anything else to Disabled. Only real playback also copies the tile's
        /// playback state. With no selected tile, the dashboard is left as it was.
        /// </summary>
        private void UpdateDashboardMode()
        {
            TilePanel tilePaenl = myCanvas.GetSelectedTile();

            try
            {
                if (tilePaenl != null)
                {
                    switch (tilePaenl.TileMode)
                    {
                        case TilePanel.TileModeType.Live:
                            this.dashboard1.DashboardState = DashboardNameSpace.Dashboard.DashboardStateType.Live;
                            break;
                        case TilePanel.TileModeType.Playback:
                            this.dashboard1.DashboardState = DashboardNameSpace.Dashboard.DashboardStateType.Playback;
                            break;
                        case TilePanel.TileModeType.Snapshot:
                            this.dashboard1.DashboardState = DashboardNameSpace.Dashboard.DashboardStateType.Playback;
                            break;
                        default:
                            this.dashboard1.DashboardState = DashboardNameSpace.Dashboard.DashboardStateType.Disabled;
                            break;
                    }
                    if (tilePaenl.TileMode == TilePanel.TileModeType.Playback)
                    {
                        this.dashboard1.PlaybackState = tilePaenl.PlaybackState;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this.Name + "::UpdateDashboardMode::" + e.Message);
            }
        }
        private void myCanvas_TileSwitched(object sender, EventArgs e)
        {
            TilePanel tilePaenl = myCanvas.GetSelectedTile();
            FullDashboardUpdate();

        }
        /// <summary>
        /// The mode must be set before UpdateDashboard runs, because UpdateDashboard reads
        /// DashboardState to decide whether to load presets.
        /// </summary>
        public void FullDashboardUpdate()
        {
            UpdateDashboardMode();
            UpdateDashboard();

        }
        /// <summary>
        /// Syncs the dashboard with the selected tile: PTZ presets only in Live mode, the sound
        /// control, and the tile's mute state, which is also pushed to the canvas. With no selected
        /// tile, the dashboard is disabled.
        /// </summary>
        private void UpdateDashboard()
        {
            TilePanel tilePanel = myCanvas.GetSelectedTile();
            if (tilePanel != null)
            {
                if (dashboard1.DashboardState == DashboardNameSpace.Dashboard.DashboardStateType.Live)
                {
                    if (tilePanel.HasPresets == true)
                    {
                        dashboard1.FillPresets(_myProvider.GetCameraPresets(tilePanel.CurrentCameraID));
                    }
                    else
                    {
                        dashboard1.ClearPresets();
                    }
                }
                this.dashboard1.EnableSound(tilePanel.HasSound());
                myCanvas.Mute(tilePanel.isMute);
                this.dashboard1.SetMute(tilePanel.isMute, false);
                this.dashboard1.Enabled = true;
            }
            else
            {
                this.dashboard1.Enabled = false;
            }
        }

        /// <summary>
        /// Any splitter move changes the canvas area, so each of these handlers lays the tiles out
        /// again.
        /// </summary>
        private void radSplitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            myCanvas.RedrawTiles();
        }

        private void radSplitContainer2_SplitterMoved(object sender, SplitterEventArgs e)
        {
            myCanvas.RedrawTiles();
        }

        private void radSplitContainer3_SplitterMoved(object sender, SplitterEventArgs e)
        {
            myCanvas.RedrawTiles();
        }

        /// <summary>
        /// The toolbar strip and the splitter picture box that covers it share the same drag
        /// handlers. The picture box sits at (0,0) inside the strip, so mouse coordinates from both
        /// are comparable.
        /// </summary>
        private void splitPanel4_MouseDown(object sender, MouseEventArgs e)
        {
            this.SplitterMouseDown(e);
        }

        /// <summary>
        /// Starts dragging the toolbar strip by showing a half-transparent form the size of
        /// splitPanel4 over it. A press inside the arrow's 20-pixel zone starts no drag and leaves
        /// bSplitterMouseDown false, so the release can open the events menu instead.
        /// </summary>
        private void SplitterMouseDown(MouseEventArgs e)
        {
            if (e.X > CanvasArrowXPosition && e.X < CanvasArrowXPosition + 20)
            {
                bSplitterMouseDown = false;
                return; //no widnow for arrow 
            }
            MyNewForm = new Form();
            MyNewForm.Opacity = 0.5;
            MyNewForm.MaximizeBox = false;
            MyNewForm.MinimizeBox = false;
            MyNewForm.ControlBox = false;
            MyNewForm.ShowInTaskbar = false;
            MyNewForm.StartPosition = FormStartPosition.Manual;
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;

            Point p = new Point();

            Point p2 = new System.Drawing.Point(0, 0);
            Point mouseDownPoint = this.PointToScreen(p2);

            // X is the document's client origin on screen plus the right pane's left edge, which
            // lines the ghost up with the grid/canvas column.
            p.X = mouseDownPoint.X + this.splitPanel2.Left;
            Rectangle r = this.RectangleToScreen(this.ClientRectangle);
            // Distance from the window's Top to its client area on screen; it is added so the
            // ghost is placed in screen coordinates.
            titleHeight = (r.Top - this.Top);
            p.Y = this.Location.Y + this.radSplitContainer1.Top + titleHeight;
            MyNewForm.Width = this.splitPanel4.Width;
            MyNewForm.Height = this.splitPanel4.Height;
            MyNewForm.Location = p;
            // The press offset is remembered because both move and release work with the distance
            // from it.
            startYpos = e.Y;
            MyNewForm.Show();
            bSplitterMouseDown = true;
        }
        private void splitPanel4_MouseMove(object sender, MouseEventArgs e)
        {
            this.SplitterMouseMove(e);
        }

        /// <summary>
        /// Moves the ghost vertically by the mouse's distance from the press point; the horizontal
        /// position stays fixed.
        /// </summary>
        private void SplitterMouseMove(MouseEventArgs e)
        {
            if (MyNewForm != null)
            {
                MyNewForm.Top = this.Top + (e.Y - startYpos) + splitPanel4.Top + titleHeight;
            }
        }
        private void splitPanel4_MouseUp(object sender, MouseEventArgs e)
        {
            this.SplitterMouseUp(e);
            bSplitterMouseDown = false;
        }

        /// <summary>
        /// A release inside the arrow zone without a drag opens the events menu. After a drag, the
        /// grid height changes by the vertical mouse travel, clamped to at least 20 pixels: a
        /// 200-pixel grid dragged down 50 becomes 250, and dragged up 300 becomes 20. The ghost is
        /// then disposed and the tiles redrawn.
        /// </summary>
        private void SplitterMouseUp(MouseEventArgs e)
        {
            // With CanvasArrowXPosition at 54, the zone covers x from 55 to 73, since both bounds
            // are exclusive.
            if (e.X > CanvasArrowXPosition && e.X < CanvasArrowXPosition + 20 && !bSplitterMouseDown)
            {
                this.ShowEventsMenu(this.splitPanel4, new Point(e.X, e.Y));
                return;
            }
            if (bSplitterMouseDown)
            {
                int newSize = Math.Max(this.splitPanel3.SizeInfo.AbsoluteSize.Height + (e.Y - startYpos), 20);
                this.splitPanel3.SizeInfo.AbsoluteSize = new Size(0, newSize);
                MyNewForm.Dispose();
                this.myCanvas.RedrawTiles();
            }
        }
        /// <summary>
        /// Builds a fresh context menu on every call, so the check marks always reflect the
        /// canvas's current display, photo and auto-resize modes. The photo submenu exists only for
        /// Monitoring documents.
        /// </summary>
        private void ShowEventsMenu(Control myControl, Point myPoint)
        {
            ContextMenuStrip cms = new ContextMenuStrip();
            ToolStripMenuItem displayMenu = new ToolStripMenuItem(MainForm.lang.GetString(this, "Display Event"));
            cms.Items.Add(displayMenu);
            ToolStripItem displayEventAsSnapshot = displayMenu.DropDownItems.Add(MainForm.lang.GetString(this, "Display events as snapshot"));
            displayEventAsSnapshot.Click += new EventHandler(displayEventAsSnapShot_Click);
            ToolStripItem displayEventAsVideo = displayMenu.DropDownItems.Add(MainForm.lang.GetString(this, "Display events as video"));
            ToolStripItem displayEventAsLive = displayMenu.DropDownItems.Add(MainForm.lang.GetString(this, "Display events as live"));


            if (this.documentType == DocumentType.Monitoring)
            {
                ToolStripMenuItem displayPhotoMenu = new ToolStripMenuItem(MainForm.lang.GetString(this, "Display Photo"));
                ToolStripItem display1 = displayPhotoMenu.DropDownItems.Add(MainForm.lang.GetString(this, "Photo in Overlay"));
                display1.Click += new EventHandler(PhotoOverlay_Click);
                ToolStripItem display2 = displayPhotoMenu.DropDownItems.Add(MainForm.lang.GetString(this, "Side by Side Video"));
                display2.Click += new EventHandler(PhotoSideBySide_Click);
                ToolStripItem display3 = displayPhotoMenu.DropDownItems.Add(MainForm.lang.GetString(this, "Photo Only"));
                display3.Click += new EventHandler(PhotoOnly_Click);

                ToolStripItem display4 = displayPhotoMenu.DropDownItems.Add(MainForm.lang.GetString(this, "Hide Photo"));
                display4.Click += new EventHandler(PhotoHide_Click);
                cms.Items.Add(displayPhotoMenu);

                switch (this.myCanvas.DisplayPhotoMode)
                {
                    case VideoCanvas.DisplayPhotoModeType.None:
                        display4.Image = Resources.check;
                        break;
                    case VideoCanvas.DisplayPhotoModeType.Overlay:
                        display1.Image = Resources.check;
                        break;
                    case VideoCanvas.DisplayPhotoModeType.SideBySide:
                        display2.Image = Resources.check;
                        break;
                    case VideoCanvas.DisplayPhotoModeType.PhotoOnly:
                        display3.Image = Resources.check;
                        break;
                    default:
                        break;
                }

            }


            // Auto Resize toggles the canvas AutoResize flag, and its check mark mirrors the
            // current value.
            ToolStripItem autoResize = cms.Items.Add(MainForm.lang.GetString(this, "Auto Resize"));
            autoResize.Click +=new EventHandler(autoResize_Click);

            displayEventAsVideo.Click += new EventHandler(displayEventAsVideo_Click);
            displayEventAsLive.Click += new EventHandler(displayEventAsLive_Click);
            // Items start without an image, so only the current mode's item gets the check mark.
            switch (myCanvas.DisplayEventMode)
            {
                case VideoCanvas.DisplayEventModeType.Video:
                    displayEventAsVideo.Image = Resources.check;
                    displayEventAsSnapshot.Image = null;
                    break;
                case VideoCanvas.DisplayEventModeType.Snapshot:
                    displayEventAsVideo.Image = null;
                    displayEventAsSnapshot.Image = Resources.check;
                    break;
                case VideoCanvas.DisplayEventModeType.Live:
                    displayEventAsVideo.Image = null;
                    displayEventAsLive.Image = Resources.check;
                    break;
                default:
                    break;
            }
            if (myCanvas.AutoResize == true)
            {
                autoResize.Image = Resources.check;
            }
            else
            {
                autoResize.Image = null;
            }
            cms.Show(myControl, myPoint, ToolStripDropDownDirection.BelowRight);
        }

        private void displayEventAsLive_Click(object sender, EventArgs e)
        {
            myCanvas.DisplayEventMode = VideoCanvas.DisplayEventModeType.Live;
        }

        private void PhotoOnly_Click(object sender, EventArgs e)
        {
            myCanvas.DisplayPhotoMode = VideoCanvas.DisplayPhotoModeType.PhotoOnly;
        }

        private void autoResize_Click(object sender, EventArgs e)
        {
            myCanvas.AutoResize = !myCanvas.AutoResize;
        }


        /// <summary>
        /// Each Hide method toggles its panel, so a second call shows the panel again.
        /// </summary>
        public void LogicalViewHide()
        {
            splitPanel1.Collapsed = !splitPanel1.Collapsed;
        }
        public void GridViewHide()
        {
            splitPanel3.Collapsed = !splitPanel3.Collapsed;
        }
        public void DashboardHide()
        {
            splitPanel7.Collapsed = !splitPanel7.Collapsed;
        }


        private void PhotoHide_Click(object sender, EventArgs e)
        {
            myCanvas.DisplayPhotoMode = VideoCanvas.DisplayPhotoModeType.None;
        }

        private void PhotoSideBySide_Click(object sender, EventArgs e)
        {
            myCanvas.DisplayPhotoMode = VideoCanvas.DisplayPhotoModeType.SideBySide;
        }

        private void PhotoOverlay_Click(object sender, EventArgs e)
        {
            myCanvas.DisplayPhotoMode = VideoCanvas.DisplayPhotoModeType.Overlay;
        }

        private void displayEventAsVideo_Click(object sender, EventArgs e)
        {
            myCanvas.DisplayEventMode = VideoCanvas.DisplayEventModeType.Video;
        }

        private void displayEventAsSnapShot_Click(object sender, EventArgs e)
        {
            myCanvas.DisplayEventMode = VideoCanvas.DisplayEventModeType.Snapshot;
        }

        /// <summary>
        /// Hooks formatting, the custom grid behaviour and hover-cursor handling onto the grid;
        /// PrepareGrid calls it once.
        /// </summary>
        private void SubscribeForGridEvents(RadGridView grid)
        {
            this.radGridView1.CellFormatting += new CellFormattingEventHandler(this.radGridView1_CellFormatting);
            grid.GridBehavior = new CustomGridBehaviour();
            grid.EnableAlternatingRowColor = true;
            grid.RowFormatting += new RowFormattingEventHandler(grid_RowFormatting);
            grid.ViewRowFormatting += new RowFormattingEventHandler(grid_ViewRowFormatting);
            grid.MouseMove += new MouseEventHandler(grid_MouseMove);
        }

         
        /// <summary>
        /// Shows a hand cursor over data cells in rows whose CameraID is 1 or more, and restores
        /// the saved cursor elsewhere. originalCursor is shared with the tree-view mouse handlers,
        /// so only one saved cursor exists at a time.
        /// </summary>
        void grid_MouseMove(object sender, MouseEventArgs e)
        {
            
            var element = this.radGridView1.RootElement.ElementTree.GetElementAtPoint(e.Location) as GridDataCellElement;
            if (element != null && Convert.ToInt16(element.RowInfo.Cells["CameraID"].Value) >= 1)
            {
                if (originalCursor == null)
                {
                    originalCursor = radGridView1.Cursor;
                    radGridView1.Cursor = Cursors.Hand;
                }
            }
            else
            {
                if (originalCursor != null)
                {
                    radGridView1.Cursor = originalCursor;
                    originalCursor = null;
                }
            }
        }

        /// <summary>
        /// Styles the header row with a two-stop linear gradient and white bold text, and gives the
        /// selected row a green border.
        /// </summary>
        void grid_ViewRowFormatting(object sender, RowFormattingEventArgs e)
        {
            if (e.RowElement is GridTableHeaderRowElement)
            {
                e.RowElement.BackColor = (documentType == DocumentType.Monitoring) ? EventGridHeaderBackgroundColor : AlarmGridHeaderBackgroundColor;
                e.RowElement.BackColor2 = (documentType == DocumentType.Monitoring) ? EventGridHeaderBackgroundColor : AlarmGridHeaderBackgroundColor2;
                e.RowElement.NumberOfColors = 2;
                e.RowElement.DrawFill = true;
                e.RowElement.ForeColor = AlarmGridHeaderForeground;
                e.RowElement.Font = new Font("Courier", 12, FontStyle.Bold);
                
                e.RowElement.GradientStyle = GradientStyles.Linear;

            }
            if (e.RowElement.IsSelected == true)
            {
                e.RowElement.BorderColor = Color.Green;
                e.RowElement.DrawBorder = true;
              
            }
            else
            {
                e.RowElement.DrawBorder = false;
            }

        }

        /// <summary>
        /// Row colour precedence: the selected current row gets a 3-pixel dark red border.
        /// Otherwise, in Monitoring documents any row whose TrnType is not 1 gets the denied
        /// colour; otherwise odd and even rows alternate. Example: a Monitoring row with TrnType 0
        /// is shown in the denied colour whether it is odd or even, while alarm documents never
        /// check TrnType.
        /// </summary>
        void grid_RowFormatting(object sender, RowFormattingEventArgs e)
        {
            try
            {
                if (e.RowElement.IsSelected == true && e.RowElement.IsCurrent == true)
                {
                    e.RowElement.DrawFill = true;
                    e.RowElement.BorderWidth = 3;
                    e.RowElement.HorizontalLineColor = Color.Blue;
                    e.RowElement.DrawBorderOnTop = true;

                    e.RowElement.DrawBorder = true;

                    e.RowElement.BorderBottomColor = e.RowElement.BorderColor = System.Drawing.Color.FromArgb(139, 26, 32);
                    e.RowElement.BorderBoxStyle = Telerik.WinControls.BorderBoxStyle.SingleBorder;
                    e.RowElement.BorderGradientStyle = GradientStyles.Solid;

                }
                else if (documentType == DocumentType.Monitoring && Convert.ToInt16(e.RowElement.RowInfo.Cells["TrnType"].Value) != 1)
                {
                    e.RowElement.DrawFill = true;
                    e.RowElement.BackColor = EventDeniedRowBackgroundColor;
                    e.RowElement.GradientStyle = GradientStyles.Solid;
                }
                else if (e.RowElement.IsOdd == true)
                {
                    e.RowElement.DrawFill = true;
                    e.RowElement.BackColor = (documentType == DocumentType.Monitoring) ? EventGridOddRowBackgroundColor : AlarmGridOddRowBackgroundColor;
                    e.RowElement.GradientStyle = GradientStyles.Solid;

                }
                else
                {
                    e.RowElement.DrawFill = true;
                    e.RowElement.BackColor = (documentType == DocumentType.Monitoring) ? EventGridEvenRowBackgroundColor : AlarmGridEvenRowBackgroundColor;
                    e.RowElement.GradientStyle = GradientStyles.Solid;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("DocumentTask::grid_RowFormatting:"+ exc.Message);
            }

        }

        /// <summary>
        /// Cells draw no fill of their own, so the row colours from grid_RowFormatting show
        /// through; AllowDrag allows dragging from a cell.
        /// </summary>
        private void radGridView1_CellFormatting(object sender, CellFormattingEventArgs e)
        {
            e.CellElement.AllowDrag = true;
            e.CellElement.DrawFill = false;


        }
        private void myCanvas_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.All;
        }

        private void panel1_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }


        /// <summary>
        /// Forces an incremental grid reload from the last loaded row.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.radSplitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._myGrid.PopulateGridFromLast();
        }


        /// <summary>
        /// Returns true when this document is the active window of any DocumentTabStrip under the
        /// dock manager, searching all nested child controls.
        /// </summary>
        public bool IsViewable()
        {
            foreach (Control ctrl in Telerik.WinControls.ControlHelper.EnumChildControls(this.DockManager, true))
            {
                DocumentTabStrip docTabStrip = ctrl as DocumentTabStrip;
                if (docTabStrip != null)
                {
                    if (docTabStrip.ActiveWindow == this)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Creates and lays out all controls. radSplitContainer1 holds the selector tabs on the
        /// left (splitPanel1) and splitPanel2 on the right. splitPanel2 stacks the grid
        /// (splitPanel3), the 44-pixel toolbar strip (splitPanel4) and splitPanel5, which splits
        /// into the canvas (splitPanel6) and the dashboard (splitPanel7). Each
        /// BeginInit/SuspendLayout is paired with an EndInit/ResumeLayout at the end, so layout
        /// runs once after all properties are set.
        /// </summary>
        private void InitializeDocument()
        {
            try
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentTask));

                this.btnView16 = new System.Windows.Forms.Button();
                this.btnView9 = new System.Windows.Forms.Button();
                this.btnView4 = new System.Windows.Forms.Button();
                this.btnView1 = new System.Windows.Forms.Button();
                this.btnClearTiles = new System.Windows.Forms.Button();

                this.btnAckAlarm = new System.Windows.Forms.PictureBox();
                this.btnConfirmAlarm = new System.Windows.Forms.PictureBox();

                this.splitter = new System.Windows.Forms.PictureBox();
                this.GridTypeLabel = new System.Windows.Forms.Label();
                this.GridArrow = new System.Windows.Forms.PictureBox();

                this.radSplitContainer1 = new Telerik.WinControls.UI.RadSplitContainer();
                this.SelectorPanel = new System.Windows.Forms.TabControl();
                this.splitPanel1 = new Telerik.WinControls.UI.SplitPanel();
                this.splitPanel11 = new Telerik.WinControls.UI.SplitPanel();

                this.treeView1 = new System.Windows.Forms.TreeView();
                this.treeView2 = new Telerik.WinControls.UI.RadTreeView();
                this.splitPanel2 = new Telerik.WinControls.UI.SplitPanel();
                this.radSplitContainer2 = new Telerik.WinControls.UI.RadSplitContainer();
                this.splitPanel3 = new Telerik.WinControls.UI.SplitPanel();
                this.radGridView1 = new Telerik.WinControls.UI.RadGridView();
                this.splitPanel4 = new Telerik.WinControls.UI.SplitPanel();
                this.button1 = new System.Windows.Forms.Button();
                this.splitPanel5 = new Telerik.WinControls.UI.SplitPanel();
                this.radSplitContainer3 = new Telerik.WinControls.UI.RadSplitContainer();
                this.splitPanel6 = new Telerik.WinControls.UI.SplitPanel();
                this.splitPanel7 = new Telerik.WinControls.UI.SplitPanel();
                this.dashboard1 = new DashboardNameSpace.Dashboard();
                this.myCanvas = new VideoCanvas(this);

                this.LogicalViewTab = new TabPage();
                this.LogicalViewTab.Text = MainForm.lang.GetString(this,"LogicalViewTab");
                this.LogicalViewTab.Name = "LogicalViewTab";

                this.EntitiesTab = new TabPage();
                this.EntitiesTab.Text = MainForm.lang.GetString(this, "EntitiesTab");
                this.EntitiesTab.Name = "EntitiesTab";
                // Keeps the entities control 4 pixels narrower than its tab whenever the tab
                // resizes.
                this.EntitiesTab.Resize += new EventHandler(EntitiesTab_Resize);

                this.myEntitiesControl = new EntitiesControl();
                this.myEntitiesControl.Dock = DockStyle.Fill;
                this.EntitiesTab.Controls.Add(this.myEntitiesControl);
                ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer1)).BeginInit();
                this.radSplitContainer1.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel1)).BeginInit();
                this.splitPanel1.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel2)).BeginInit();
                this.splitPanel2.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer2)).BeginInit();
                this.radSplitContainer2.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel3)).BeginInit();
                this.splitPanel3.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.radGridView1)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel4)).BeginInit();
                this.splitPanel4.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel5)).BeginInit();
                this.splitPanel5.SuspendLayout();

                ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer3)).BeginInit();
                this.radSplitContainer3.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel6)).BeginInit();
                this.splitPanel6.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel7)).BeginInit();
                this.splitPanel7.SuspendLayout();
                this.SuspendLayout();


                //
                // btnView16
                //
                this.btnView16.BackgroundImage = (System.Drawing.Image)(resources.GetObject("4x4"));
                this.btnView16.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;

                this.btnView16.Cursor = System.Windows.Forms.Cursors.Hand;
                this.btnView16.Location = new System.Drawing.Point(250, 15);
                this.btnView16.Margin = new System.Windows.Forms.Padding(0);
                this.btnView16.Name = "btnView16";
                this.btnView16.Size = new System.Drawing.Size(25, 25);
                this.btnView16.TabIndex = 24;


                this.btnView16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                this.btnView16.UseVisualStyleBackColor = true;
                this.btnView16.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnView16_MouseClick);

                // 
                // btnView9
                // 
                this.btnView9.BackgroundImage = (System.Drawing.Image)(resources.GetObject("3x3"));
                this.btnView9.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                this.btnView9.Cursor = System.Windows.Forms.Cursors.Hand;
                this.btnView9.Location = new System.Drawing.Point(210, 15);
                this.btnView9.Margin = new System.Windows.Forms.Padding(0);
                this.btnView9.Name = "btnView9";
                this.btnView9.Size = new System.Drawing.Size(25, 25);
                this.btnView9.TabIndex = 23;
                this.btnView9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                this.btnView9.UseVisualStyleBackColor = true;
                this.btnView9.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnView9_MouseClick);

                // 
                // btnView4
                // 
                this.btnView4.BackgroundImage = (System.Drawing.Image)(resources.GetObject("2x2"));
                this.btnView4.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                this.btnView4.Cursor = System.Windows.Forms.Cursors.Hand;
                this.btnView4.Location = new System.Drawing.Point(170, 15);
                this.btnView4.Margin = new System.Windows.Forms.Padding(0);
                this.btnView4.Name = "btnView4";
                this.btnView4.Size = new System.Drawing.Size(25, 25);
                this.btnView4.TabIndex = 22;
                this.btnView4.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnView4_MouseClick);

                // 
                // btnView1
                // 
                this.btnView1.BackgroundImage = (System.Drawing.Image)(resources.GetObject("1x1"));
                this.btnView1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
                this.btnView1.Cursor = System.Windows.Forms.Cursors.Hand;
                this.btnView1.Location = new System.Drawing.Point(130, 15);
                this.btnView1.Margin = new System.Windows.Forms.Padding(0);
                this.btnView1.Name = "btnView1";
                this.btnView1.Size = new System.Drawing.Size(25, 25);
                this.btnView1.TabIndex = 21;
                this.btnView1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                this.btnView1.UseVisualStyleBackColor = true;
                this.btnView1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnView1_MouseClick);

                // 
                // btnClearTiles
                //
                btnClearTiles.Text = "C";
                this.btnClearTiles.BackgroundImage = (System.Drawing.Image)(resources.GetObject("1x1"));
                this.btnClearTiles.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
                this.btnClearTiles.Cursor = System.Windows.Forms.Cursors.Hand;
                this.btnClearTiles.Location = new System.Drawing.Point(290, 15);
                this.btnClearTiles.Margin = new System.Windows.Forms.Padding(0);
                this.btnClearTiles.Name = "btnClearTiles";
                this.btnClearTiles.Size = new System.Drawing.Size(25, 25);
                this.btnClearTiles.TabIndex = 21;
                this.btnClearTiles.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                this.btnClearTiles.UseVisualStyleBackColor = true;
                this.btnClearTiles.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnClearTiles_MouseClick);

                //btnAckAlarm 
                System.Drawing.Icon btnAckIcon = ((System.Drawing.Icon)(resources.GetObject("Acknowledge")));
                this.btnAckAlarm.BackgroundImage =(System.Drawing.Image)(resources.GetObject("acknowledge1"));
                this.btnAckAlarm.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
                this.btnAckAlarm.Cursor = System.Windows.Forms.Cursors.Hand;
                this.btnAckAlarm.Location = new System.Drawing.Point(500, 2);
                this.btnAckAlarm.Margin = new System.Windows.Forms.Padding(0);
                this.btnAckAlarm.Name = "btnAckAlarm";
                this.btnAckAlarm.Size = new System.Drawing.Size(32, 32);
                this.btnAckAlarm.TabIndex = 23;
                // Visibility depends on documentType, which the constructor sets before calling
                // this method.
                this.btnAckAlarm.Visible = (this.documentType == DocumentType.AlarmMonitoring);
              
                this.btnAckAlarm.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnAckAlarm_MouseClick);
                this.btnAckAlarm.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnAckAlarm_MouseUp);
                this.btnAckAlarm.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnAckAlarm_MouseDown);

                //btnConfirmAlarm 
                System.Drawing.Icon btnConfirmIcon = ((System.Drawing.Icon)(resources.GetObject("Confirm")));
                this.btnConfirmAlarm.BackgroundImage = (System.Drawing.Image)(resources.GetObject("confirmed"));
                this.btnConfirmAlarm.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
                this.btnConfirmAlarm.Cursor = System.Windows.Forms.Cursors.Hand;
                this.btnConfirmAlarm.Location = new System.Drawing.Point(540, 2);
                this.btnConfirmAlarm.Margin = new System.Windows.Forms.Padding(0);
                this.btnConfirmAlarm.Name = "btnConfirmAlarm";
                this.btnConfirmAlarm.Size = new System.Drawing.Size(32, 32);
                this.btnConfirmAlarm.TabIndex = 24;
                this.btnConfirmAlarm.Visible = (this.documentType == DocumentType.AlarmMonitoring);
                this.btnConfirmAlarm.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnConfirmAlarm_MouseClick);

                this.btnConfirmAlarm.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnConfirmAlarm_MouseDown);
                this.btnConfirmAlarm.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnConfirmAlarm_MouseUp);

                //
                // splitter
                //
                this.splitter.BackgroundImage = global::WindowsFormsApplication1.Properties.Resources.panel;
                this.splitter.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
                this.splitter.Cursor = System.Windows.Forms.Cursors.Hand;
                this.splitter.Location = new System.Drawing.Point(0, 0);
                this.splitter.Margin = new System.Windows.Forms.Padding(0);
                this.splitter.Name = "pictSplitter";
                this.splitter.Size = new System.Drawing.Size(1280, 45);
                this.splitter.TabIndex = 25;
                // The splitter picture box forwards its mouse events to the same drag logic as
                // splitPanel4, and its Paint handler draws the Canvas caption and arrow.
                this.splitter.MouseDown += new MouseEventHandler(splitter_MouseDown);
                this.splitter.MouseMove += new MouseEventHandler(splitter_MouseMove);
                this.splitter.MouseUp += new MouseEventHandler(splitter_MouseUp);
                this.splitter.Paint += new PaintEventHandler(splitter_Paint);

                //this.GridTypeLabel
                System.Drawing.Icon gridLabelIcon = ((System.Drawing.Icon)(resources.GetObject("VIEWER")));
                GridTypeLabel.Text = "";
                this.GridTypeLabel.AutoSize = true;
                this.GridTypeLabel.Location = new System.Drawing.Point(440, 12);
                // 
                // GridArrow
                // 
                GridArrow.Size = new Size(20, 15);
                GridArrow.Location = new System.Drawing.Point(435, 15);
                
                GridArrow.Image = Resources.arrrowdown;
                GridArrow.TabIndex = 25;
                GridArrow.Visible = true;

                // The tab image also depends on documentType.
                if (this.documentType == DocumentType.Monitoring)
                    this.Image = ((System.Drawing.Image)(resources.GetObject("monitoring")));
                else
                    this.Image = ((System.Drawing.Image)(resources.GetObject("alarm_tab")));

                // radSplitContainer1
                // 
                this.radSplitContainer1.Controls.Add(this.splitPanel1);
                this.radSplitContainer1.Controls.Add(this.splitPanel2);
                this.radSplitContainer1.Location = new System.Drawing.Point(0, 0);
                this.radSplitContainer1.Name = "radSplitContainer1";
                // 
                // radSplitContainer1.RootElement
                // 
                this.radSplitContainer1.RootElement.MinSize = new System.Drawing.Size(25, 25);
                this.radSplitContainer1.SizeInfo.AbsoluteSize = new System.Drawing.Size(231, 580);
                this.radSplitContainer1.TabIndex = 28;
                this.radSplitContainer1.TabStop = false;
                this.radSplitContainer1.Text = "radSplitContainer1";
                this.radSplitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.radSplitContainer1_SplitterMoved);
                // 
                // splitPanel1
                //
                this.splitPanel1.Controls.Add(SelectorPanel);
                this.splitPanel1.BackColor = Color.FromArgb(233, 240, 249);
                this.LogicalViewTab.Controls.Add(this.treeView1);

                this.SelectorPanel.Dock =DockStyle.Fill;
                this.SelectorPanel.Controls.Add(this.LogicalViewTab);
                this.splitPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                this.SelectorPanel.BackColor = Color.FromArgb(233, 240, 249);
                this.SelectorPanel.DrawMode = System.Windows.Forms.TabDrawMode.Normal;
                this.SelectorPanel.Alignment = System.Windows.Forms.TabAlignment.Bottom;
                this.SelectorPanel.Controls.Add(this.EntitiesTab);
                this.SelectorPanel.Resize += new EventHandler(SelectorPanel_Resize);

                this.splitPanel1.Location = new System.Drawing.Point(0, 0);
                this.splitPanel1.Name = "splitPanel1";
                this.splitPanel1.Dock = DockStyle.Fill;
                // Absolute size mode lets the saved LogicalViewPaneWidth set the left pane's
                // width.
                this.splitPanel1.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Absolute;
                // 
                // splitPanel1.RootElement;
                // 
                this.splitPanel1.RootElement.MinSize = new System.Drawing.Size(25, 25);
                this.splitPanel1.Size = new System.Drawing.Size(400, 580);
                this.splitPanel1.SizeInfo.AbsoluteSize = new System.Drawing.Size(250, 580);
                this.splitPanel1.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(-0.2633588F,0F);
                this.splitPanel1.SizeInfo.SplitterCorrection = new System.Drawing.Size(-211, 0);
                this.splitPanel1.TabIndex = 0;
                this.splitPanel1.TabStop = false;
                this.splitPanel1.Text = "splitPanel1";

                // 
                // treeView1
                // 
                this.treeView1.AllowDrop = true;
                this.treeView1.Dock = DockStyle.Fill;
                this.treeView1.Location = new System.Drawing.Point(0, 0);
                this.treeView1.Name = "treeView1";
                this.treeView1.Size = new System.Drawing.Size(196, 580);
                this.treeView1.TabIndex = 3;
                this.treeView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView1_ItemDrag_1);
                this.treeView1.MouseMove+=new MouseEventHandler(treeView1_MouseMove);
                treeView1.BackColor = TreeViewBackgroundColor;
                //
                // radTreeView1
                // 

                this.treeView2.Dock = DockStyle.Fill;
                this.treeView2.AllowDrop = true;

                this.treeView2.AllowDragDrop = true;

                this.treeView2.Font = new System.Drawing.Font("Segoe UI", 8.25F);
                this.treeView2.ForeColor = System.Drawing.Color.Black;
                this.treeView2.ItemHeight = 35;
                this.treeView2.Location = new System.Drawing.Point(0, 0);
                this.treeView2.Name = "radTreeView1";
                this.treeView2.RightToLeft = System.Windows.Forms.RightToLeft.No;
                this.treeView2.NodeFormatting += new Telerik.WinControls.UI.TreeNodeFormattingEventHandler(this.treeView2_NodeFormatting);
                // 
                // splitPanel2
                // 
                this.splitPanel2.Controls.Add(this.radSplitContainer2);
                this.splitPanel2.Location = new System.Drawing.Point(199, 0);
                this.splitPanel2.Name = "splitPanel2";
                // 
                // splitPanel2.RootElement
                // 
                this.splitPanel2.RootElement.MinSize = new System.Drawing.Size(25, 25);
                this.splitPanel2.Size = new System.Drawing.Size(632, 580);
                this.splitPanel2.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0.2633588F,0F);
                this.splitPanel2.SizeInfo.SplitterCorrection = new System.Drawing.Size(211, 0);
                this.splitPanel2.TabIndex = 1;
                this.splitPanel2.TabStop = false;
                this.splitPanel2.Text = "splitPanel2";
                // 
                // radSplitContainer2
                // 
                this.radSplitContainer2.Controls.Add(this.splitPanel3);
                this.radSplitContainer2.Controls.Add(this.splitPanel4);
                this.radSplitContainer2.Controls.Add(this.splitPanel5);
                this.radSplitContainer2.Dock = DockStyle.Fill;
                this.radSplitContainer2.Location = new System.Drawing.Point(0, 0);
                this.radSplitContainer2.Name = "radSplitContainer2";
                this.radSplitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
                // 
                // radSplitContainer2.RootElement
                // 
                this.radSplitContainer2.RootElement.MinSize = new System.Drawing.Size(25, 25);
                this.radSplitContainer2.Size = new System.Drawing.Size(632, 580);
                this.radSplitContainer2.SplitterWidth = 1;

                this.radSplitContainer2.TabIndex = 1;
                this.radSplitContainer2.TabStop = false;
                this.radSplitContainer2.Text = "radSplitContainer2";
                radSplitContainer2.SplitterMoved += new SplitterEventHandler(radSplitContainer2_SplitterMoved);
                // 
                // splitPanel3
                // 
                this.splitPanel3.Controls.Add(this.radGridView1);
                this.splitPanel3.Location = new System.Drawing.Point(0, 0);
                this.splitPanel3.Name = "splitPanel3";
                // 
                // splitPanel3.RootElement
                // 
                this.splitPanel3.RootElement.MinSize = new System.Drawing.Size(25, 25);
                this.splitPanel3.Size = new System.Drawing.Size(632, 200);
                this.splitPanel3.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0F, -0.03611112F);
                // Absolute mode lets SplitterHeight and toolbar drags set the grid height in
                // pixels.
                this.splitPanel3.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Absolute;
                this.splitPanel3.SizeInfo.SplitterCorrection = new System.Drawing.Size(0, -42);
                this.splitPanel3.TabIndex = 0;
                this.splitPanel3.TabStop = false;
                this.splitPanel3.Text = "splitPanel3";
                // 
                // radGridView1
                // 
                this.radGridView1.AllowDrop = true;
                this.radGridView1.Dock = DockStyle.Fill;
                this.radGridView1.Location = new System.Drawing.Point(0, 0);
                this.radGridView1.Name = "radGridView1";
                this.radGridView1.ShowGroupPanel = true;
                this.radGridView1.Size = new System.Drawing.Size(632, 200);
                this.radGridView1.TabIndex = 28;
                this.radGridView1.Text = "radGridView1";
                // 
                // splitPanel4
                // 
                this.splitPanel4.AllowDrop = true;
                this.splitPanel4.Controls.Add(this.btnView4);
                this.splitPanel4.Controls.Add(this.btnView1);
                this.splitPanel4.Controls.Add(this.btnView16);
                this.splitPanel4.Controls.Add(this.btnView9);
                this.splitPanel4.Controls.Add(this.btnClearTiles);
                this.splitPanel4.Controls.Add(this.btnAckAlarm);
                this.splitPanel4.Controls.Add(this.btnConfirmAlarm);
                this.splitPanel4.Controls.Add(this.splitter);
                this.splitPanel4.Controls.Add(this.GridTypeLabel);
                this.splitPanel4.Controls.Add(this.GridArrow);
                // Controls added later sit lower in the z-order. The label and arrow were added
                // after the full-width splitter picture, so they are brought to the front to stay
                // visible; the buttons were added before it and already sit on top.
                this.GridTypeLabel.BringToFront();
                this.GridArrow.BringToFront();
                this.splitPanel4.BackColor = SplitterBackgroundColor;
                this.splitPanel4.Location = new System.Drawing.Point(0, 201);
                this.splitPanel4.Name = "splitPanel4";
                // 
                // splitPanel4.RootElement
                // 
                this.splitPanel4.RootElement.MaxSize = new System.Drawing.Size(0, 44);
                this.splitPanel4.RootElement.MinSize = new System.Drawing.Size(25, 44);
                this.splitPanel4.Size = new System.Drawing.Size(632, 44);
                this.splitPanel4.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0F, -0.2361111F);
                this.splitPanel4.SizeInfo.MaximumSize = new System.Drawing.Size(0, 44);
                this.splitPanel4.SizeInfo.MinimumSize = new System.Drawing.Size(25, 44);
                this.splitPanel4.SizeInfo.SplitterCorrection = new System.Drawing.Size(0, -131);
                this.splitPanel4.TabIndex = 1;
                this.splitPanel4.TabStop = false;
                this.splitPanel4.Text = "splitPanel4";
                this.splitPanel4.MouseDown += new MouseEventHandler(splitPanel4_MouseDown);
                this.splitPanel4.MouseMove += new MouseEventHandler(splitPanel4_MouseMove);
                this.splitPanel4.MouseUp += new MouseEventHandler(splitPanel4_MouseUp);
                //
                // button1
                this.button1.Location = new System.Drawing.Point(325, 6);
                this.button1.Name = "button1";
                this.button1.Size = new System.Drawing.Size(39, 33);
                this.button1.TabIndex = 25;
                this.button1.Text = "R";
                this.button1.UseVisualStyleBackColor = true;
                this.button1.Click+=new EventHandler(button1_Click);
                //
                //
                // splitPanel5
                //
                (this.splitPanel5).Controls.Add(this.radSplitContainer3);
                (this.splitPanel5).Location = new System.Drawing.Point(0, 246);
                (this.splitPanel5).Name = "splitPanel5";
                // 
                // splitPanel5.RootElement
                // 
                (this.splitPanel5).RootElement.MinSize = new System.Drawing.Size(25, 25);
                (this.splitPanel5).Size = new System.Drawing.Size(632, 334);
                (this.splitPanel5).SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0, 0.2722222F);
                (this.splitPanel5).SizeInfo.SplitterCorrection = new System.Drawing.Size(0, 173);
                (this.splitPanel5).TabIndex = 2;
                (this.splitPanel5).TabStop = false;
                (this.splitPanel5).Text = "splitPanel5";
                // 
                // radSplitContainer3
                // 
                (this.radSplitContainer3).Controls.Add(this.splitPanel6);
                (this.radSplitContainer3).Controls.Add(this.splitPanel7);
                (this.radSplitContainer3).Dock = DockStyle.Fill;
                (this.radSplitContainer3).Location = new System.Drawing.Point(0, 0);
                (this.radSplitContainer3).Name = "radSplitContainer3";
                // 
                // radSplitContainer3.RootElement
                // 
                (this.radSplitContainer3).RootElement.MinSize = new System.Drawing.Size(25, 25);
                (this.radSplitContainer3).Size = new System.Drawing.Size(632, 334);
                (this.radSplitContainer3).TabIndex = 28;
                (this.radSplitContainer3).TabStop = false;
                (this.radSplitContainer3).Text = "radSplitContainer3";
                this.radSplitContainer3.SplitterMoved += new SplitterEventHandler(radSplitContainer3_SplitterMoved);
                // 
                // splitPanel6
                // 
                this.splitPanel6.Controls.Add(myCanvas);
                this.splitPanel6.Location = new System.Drawing.Point(0, 0);
                this.splitPanel6.Name = "splitPanel6";
                // 
                // splitPanel6.RootElement
                // 
                this.splitPanel6.RootElement.MinSize = new System.Drawing.Size(25, 25);
                this.splitPanel6.Size = new System.Drawing.Size(1620, 334);
                this.splitPanel6.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0.34F, 0F);
                this.splitPanel6.SizeInfo.SplitterCorrection = new System.Drawing.Size(0, 0);
                this.splitPanel6.SizeInfo.AbsoluteSize = new System.Drawing.Size(1200, 600);
                this.splitPanel6.TabIndex = 0;
                this.splitPanel6.TabStop = false;
                this.splitPanel6.Text = "splitPanel6";

                // 
                // splitPanel7
                // 
                this.splitPanel7.Controls.Add(this.dashboard1);
                this.splitPanel7.BackColor = this.dashboard1.BackColor;
                this.splitPanel7.Location = new System.Drawing.Point(0, 0);
                this.splitPanel7.Name = "splitPanel7";
                // 
                // splitPanel7.RootElement
                // 
                this.splitPanel7.RootElement.MinSize = new System.Drawing.Size(25, 25);
                this.splitPanel7.Size = new System.Drawing.Size(131, 334);
                this.splitPanel7.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(-0.1332418F,0F);
                this.splitPanel7.SizeInfo.SplitterCorrection = new System.Drawing.Size(-13, 0);
                this.splitPanel7.TabIndex = 1;
                this.splitPanel7.TabStop = false;
                this.splitPanel7.Text = "splitPanel7";
                // 
                // dashboard1
                // 
                this.dashboard1.BorderStyle = BorderStyle.None;
                this.dashboard1.Dock = DockStyle.None;
                this.dashboard1.DashboardState = DashboardNameSpace.Dashboard.DashboardStateType.Disabled;
                this.dashboard1.Location = new System.Drawing.Point(5, 5);
                this.dashboard1.Name = "dashboard1";
                this.dashboard1.Size = new System.Drawing.Size(150, 600);
                this.dashboard1.TabIndex = 1;
                this.dashboard1.myDashBoardEvent+=new DashboardNameSpace.Dashboard.DashboardEvent(dashboard1_myDashBoardEvent);
                //
                // myCanvas
                this.myCanvas.AllowDrop = true;
                this.myCanvas.Dock = System.Windows.Forms.DockStyle.Fill;
                this.myCanvas.Location = new System.Drawing.Point(0, 0);
                this.myCanvas.Name = "myCanvas";
                this.myCanvas.Size = new System.Drawing.Size(620, 334);
                this.myCanvas.TabIndex = 30;
                // Canvas events drive the dashboard (selection and mode changes), re-enter
                // DisplayEvent, and forward full-screen and cardholder requests.
                this.myCanvas.TileSwitched += new VideoCanvas.TileSwitchedHandler(this.myCanvas_TileSwitched);
                this.myCanvas.CanvasCurrentModeChanged += new EventHandler(myCanvas_CanvasCurrentModeChanged);
                this.myCanvas.DragEnter += new System.Windows.Forms.DragEventHandler(this.myCanvas_DragEnter);
                this.myCanvas.DisplayCardholer += new TilePanel.DisplayCardholerEvent(myCanvas_DisplayCardholer);
                this.myCanvas.DisplayEventEvent +=new VideoCanvas.DisplayEventEventDelegate (DisplayEventEvent);
                this.myCanvas.FullScreen += new VideoCanvas.FullScreenDelegate(myCanvas_FullScreen);
                // 
                // DocumentTask
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.radSplitContainer1.Dock = DockStyle.Fill;
                this.Controls.Add(this.radSplitContainer1);
                ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer1)).EndInit();
                this.radSplitContainer1.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel1)).EndInit();
                this.splitPanel1.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel2)).EndInit();
                this.splitPanel2.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer2)).EndInit();
                this.radSplitContainer2.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel3)).EndInit();
                this.splitPanel3.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.radGridView1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel4)).EndInit();
                this.splitPanel4.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel5)).EndInit();
                this.splitPanel5.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer3)).EndInit();
                this.radSplitContainer3.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel6)).EndInit();
                this.splitPanel6.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitPanel7)).EndInit();
                this.splitPanel7.ResumeLayout(false);
                this.ResumeLayout(false);
            }
            catch (Exception e)
            {
                MessageBox.Show("DocumentTask::intializeDocument::" + e.Message);
            }
        }

        private void EntitiesTab_Resize(object sender, EventArgs e)
        {
            this.myEntitiesControl.Width = this.EntitiesTab.Width - 4;
        }

        private void SelectorPanel_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Entering full screen collapses the grid, toolbar, dashboard and left pane, leaving only
        /// the canvas. Leaving it expands all four, whatever state they were in before.
        /// </summary>
        void myCanvas_FullScreen(object sender, bool isFullScreen)
        {
            this.splitPanel3.Collapsed = isFullScreen; 
            this.splitPanel4.Collapsed = isFullScreen;
            this.splitPanel7.Collapsed = isFullScreen;
            this.splitPanel1.Collapsed = isFullScreen;

            if (FullScreen != null)
            {
                FullScreen(this, isFullScreen);
            }
        }


        /// <summary>
        /// Paints the Canvas caption at (4,16) and the drop-down arrow right after it, then stores
        /// the arrow's X for hit-testing in the splitter mouse handlers. Example: a caption 50
        /// pixels wide puts the arrow at x 54.
        /// </summary>
        private void splitter_Paint(object sender, PaintEventArgs e)
        {
            
            SolidBrush obj = new SolidBrush(System.Drawing.ColorTranslator.FromHtml(labelHTMLColor));
            SizeF size;
            using(Font f = new Font("Tahoma", 10, FontStyle.Bold))
            {
                string canvasString = MainForm.lang.GetString(this, "Canvas");
                e.Graphics.DrawString(canvasString, f, obj, new Point(4, 16));
                size = e.Graphics.MeasureString(canvasString, f, 500);
            }
            Image canvasArrow = Resources.arrrowdown;
            this.CanvasArrowXPosition = 4 + size.Width;
            e.Graphics.DrawImage(canvasArrow, this.CanvasArrowXPosition, 20, 20, 15);
        }

        public delegate void DisplayCardholerEvent(int CardholderID);
        public event DisplayCardholerEvent DisplayCardholer;

        void myCanvas_DisplayCardholer(int CardholderID)
        {
            DisplayCardholer(CardholderID);
        }
        private void DisplayEventEvent(EventFields myInfo)
        {
            this.DisplayEvent(myInfo);
        }
        /// <summary>
        /// A drag has started in the Rad tree; duringDDMove is set so node formatting stops
        /// touching images during the drag.
        /// </summary>
        void treeView2_DragStarted(object sender, RadTreeViewDragEventArgs e)
        {
            duringDDMove = true;
            DoDragDrop(e.Node, DragDropEffects.Move);
        }
        /// <summary>
        /// Shows a hand cursor over non-root nodes of treeView2. The cursor saved and replaced
        /// belongs to treeView1, and it shares originalCursor with the other hover handlers.
        /// </summary>
        private void treeView2_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            RadTreeNode node = this.treeView2.GetNodeAt(e.X, e.Y);
            if (node != null && node.Level!=0)
            {
                if (originalCursor == null)
                {
                    originalCursor = treeView1.Cursor;
                    treeView1.Cursor = Cursors.Hand;
                }
            }
            else
            {
                if (originalCursor != null)
                {
                    treeView1.Cursor = originalCursor;
                    originalCursor = null;
                }
            }
        }
        void treeView2_ItemDrag(object sender, RadTreeViewEventArgs e)
        {
            duringDDMove = true;
            DoDragDrop(e.Node, DragDropEffects.Move);
        }
        /// <summary>
        /// Sets each bound node's image from its row's EntityType, skipping detached rows and NULL
        /// types; errors go to a message box.
        /// </summary>
        void treeView2_NodeFormatting(object sender, Telerik.WinControls.UI.TreeNodeFormattingEventArgs e)
        {
            if (!duringDDMove)
            {
                DataRowView myDataRowView = e.Node.DataBoundItem as DataRowView;
                try
                {
                    if (myDataRowView.Row.RowState != DataRowState.Detached)
                    {
                        if (!Convert.IsDBNull(myDataRowView.Row["EntityType"]))
                        {
                            Int16 entityType = Convert.ToInt16(myDataRowView.Row["EntityType"]);
                            e.NodeElement.ImageElement.Image = GetEntityImageFromResource((EntityType)entityType);
                        }
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show("ConfigViewControl:: radTreeView1_NodeFormatting:: "+exc.Message);
                }


            }

        }

        /// <summary>
        /// Maps the five known entity types to tree icons; Unknown or any other value returns null.
        /// </summary>
        private Image GetEntityImageFromResource(EntityType entityType)
        {
            Image a = null;
            switch (entityType)
            {
                case EntityType.Root:
                    a=Resources.root_tiny;
                    break;
                case EntityType.Area:
                    a = Resources.area_tiny;
                    break;
                case EntityType.Reader:
                    a = Resources.reader_tiny;
                    break;
                case EntityType.Camera:
                    a = Resources.camera_tiny;
                    break;
                case EntityType.Input:
                    a = Resources.Input_tiny;
                    break;
            }
            return a;
        }

        /// <summary>
        /// Pressed and released images for the alarm buttons, loaded from the form's resources on
        /// each mouse event.
        /// </summary>
        private void btnAckAlarm_MouseDown(object sender, MouseEventArgs e)
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DocumentTask));

            btnAckAlarm.BackgroundImage = ((Image)(resources.GetObject("acknowledge on")));

        }

        private void btnAckAlarm_MouseUp(object sender, MouseEventArgs e)
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DocumentTask));
            btnAckAlarm.BackgroundImage = ((Image)(resources.GetObject("acknowledge1")));
        }

        private void btnConfirmAlarm_MouseUp(object sender, MouseEventArgs e)
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DocumentTask));
            btnConfirmAlarm.BackgroundImage = ((Image)(resources.GetObject("confirmed")));

        }

        private void btnConfirmAlarm_MouseDown(object sender, MouseEventArgs e)
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DocumentTask));
            btnConfirmAlarm.BackgroundImage = ((Image)(resources.GetObject("confirmed on")));
        }
        /// <summary>
        /// A canvas mode change updates only the dashboard state, not the presets or sound.
        /// </summary>
        private void myCanvas_CanvasCurrentModeChanged(object sender, EventArgs e)
        {
            UpdateDashboardMode();
        }
       

        private void btnClearTiles_MouseClick(object sender, MouseEventArgs e)
        {
            this.myCanvas.ClearLayout();
        }

        /// <summary>
        /// Over camera nodes (ImageIndex 3 or 8) it shows a hand cursor and the CameraNode tooltip,
        /// and over other nodes it sets the arrow cursor. Away from any node, it clears the tooltip
        /// and restores the saved cursor.
        /// </summary>
        private void treeView1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Forms.TreeNode node = this.treeView1.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                if ((node.ImageIndex == 3) || (node.ImageIndex == 8))
                {
                    if (originalCursor == null)
                    {
                        originalCursor = treeView1.Cursor;
                        treeView1.Cursor = Cursors.Hand;
                    }

                    // The text is set only when it differs, so the tooltip is not reset on every
                    // mouse move.
                    if (toolTip1.GetToolTip(this.treeView1) != MainForm.lang.GetString(this, "CameraNode"))
                    {
                        toolTip1.SetToolTip(this.treeView1, MainForm.lang.GetString(this, "CameraNode"));
                    }
                }
                else
                {
                    this.treeView1.Cursor = System.Windows.Forms.Cursors.Arrow;
                }
            }
            else
            {
                string ToolTip = "";
                if(node != null)
                {
                    ToolTip = node.Tag.ToString();
                }
                if (toolTip1.GetToolTip(this.treeView1) != ToolTip)
                {
                    toolTip1.SetToolTip(this.treeView1, ToolTip);
                }
                if (originalCursor != null)
                {
                    treeView1.Cursor = originalCursor;
                    originalCursor = null;
                }
            }
        }

        private void splitter_MouseUp(object sender, MouseEventArgs e)
        {
            SplitterMouseUp( e);
        }

        private void splitter_MouseMove(object sender, MouseEventArgs e)
        {
            this.SplitterMouseMove(e);
        }

        private void splitter_MouseDown(object sender, MouseEventArgs e)
        {
            this.SplitterMouseDown(e);
        }

        /// <summary>
        /// The layout buttons wired in InitializeDocument pass 4, 1, 3 and 2 to SwitchView, for
        /// btnView16, btnView1, btnView9 and btnView4 in that order.
        /// </summary>
        private void btnView16_MouseClick(object sender, MouseEventArgs e)
        {
            myCanvas.SwitchView(4);
     }

        private void btnView1_MouseClick(object sender, MouseEventArgs e)
        {
            myCanvas.SwitchView(1);
        }

        private void btnView9_MouseClick(object sender, MouseEventArgs e)
        {
            myCanvas.SwitchView(3);
        }

        private void btnView4_MouseClick(object sender, MouseEventArgs e)
        {
            myCanvas.SwitchView(2);
        }

        /// <summary>
        /// Acknowledges the selected grid alarm. GetSelectedAlarm returns false when nothing is
        /// selected. trnType 2 is refused as not authorised, and an alarm that is already
        /// acknowledged is left alone. The input ID is stored on the grid before AckAlarm is
        /// raised.
        /// </summary>
        private void btnAckAlarm_MouseClick(object sender, MouseEventArgs e)
        {
            short InputID=0;
            string InputName;
            string UniqueCameraID="";
            InputName ="";
            bool InputAcknowledged = false;
            int trnType = 0;
            if (_myGrid.GetSelectedAlarm(ref InputID, ref InputName, ref UniqueCameraID, ref InputAcknowledged, ref trnType))
            {
                if(trnType==2)
                {
                    MessageBox.Show(MainForm.lang.GetString("NotAuthorized"));
                }
                else if (InputAcknowledged == false)
                {
                    _myGrid.currentRowInputID = InputID;
                    AckAlarm(this, InputName, InputID);
                }
            }

        }

        /// <summary>
        /// Confirms the selected alarm: trnType must be 1 and the alarm must already be
        /// acknowledged, otherwise a message explains why. The time is taken before the comment
        /// dialog opens, so ConfAlarm reports the time of the click. Nothing is raised if the
        /// dialog is cancelled.
        /// </summary>
        private void btnConfirmAlarm_MouseClick(object sender, MouseEventArgs e)
        {
            short InputID = 0;
            string InputName;
            string UniqueCameraID = "";
            string comment = "";
            InputName = "";
            bool InputAcknowledged = false;
            int trnType = 0;
            if (_myGrid.GetSelectedAlarm(ref InputID, ref InputName, ref UniqueCameraID, ref InputAcknowledged, ref trnType))
            {
                
                if (trnType != 1)
                {
                    MessageBox.Show(MainForm.lang.GetString("NotAuthorized"));
                }
                else if (InputAcknowledged == true)
                {
                    DateTime currentTime = DateTime.Now;
                    ConfirmAlarm confirmAlarm = new ConfirmAlarm(InputName, currentTime, UniqueCameraID);
                    if (confirmAlarm.ShowDialog() == DialogResult.OK)
                    {
                        comment = confirmAlarm.Comment;
                        ConfAlarm(this, InputID, InputName, currentTime,comment);
                    }
                }
                else
                {
                    MessageBox.Show(MainForm.lang.GetString(null,"BeforeConfirm"));
                }
            }
        }

        public void ResizeControls()
        {
        }

        /// <summary>
        /// Routes dashboard operations to the canvas's selected tile. Playback starts from now and
        /// Goto from the chosen date, while Live also refreshes the dashboard so presets and sound
        /// match. Relay and arm operations open menus built from the database, and UnMute reapplies
        /// the dashboard's volume level.
        /// </summary>
        private void dashboard1_myDashBoardEvent(object sender, DashboardNameSpace.DashboardEventArgs e)
        {
            switch (e.OperationType)
            {
                case DashboardNameSpace.DashBoardOperation.Play:
                    myCanvas.PlaybackSelected();
                    break;
                case DashboardNameSpace.DashBoardOperation.Pause:
                    myCanvas.PauseSelected();
                    break;
                case DashboardNameSpace.DashBoardOperation.FastForward:
                    myCanvas.FastForward();
                    break;
                case DashboardNameSpace.DashBoardOperation.Rewind:
                    myCanvas.Rewind();
                    break;
                case DashboardNameSpace.DashBoardOperation.JumpBackward:
                    myCanvas.PreviousSequence();
                    break;
                case DashboardNameSpace.DashBoardOperation.JumpFoward:
                    myCanvas.NextSequence();
                    break;
                case DashboardNameSpace.DashBoardOperation.Playback:
                    myCanvas.PlaybackSelected(DateTime.Now);
                    break;
                case DashboardNameSpace.DashBoardOperation.Goto:
                    myCanvas.PlaybackSelected(e.GotoDate);
                    break;
                case DashboardNameSpace.DashBoardOperation.Snapshot:
                    myCanvas.Snapshot();
                    break;
                case DashboardNameSpace.DashBoardOperation.Live:
                    myCanvas.LiveSelected();
                    UpdateDashboard();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_Up:
                    myCanvas.PTZ_Up();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_Down:
                    myCanvas.PTZ_Down();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_Left:
                    myCanvas.PTZ_Left();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_Right:
                    myCanvas.PTZ_Right();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_UpLeft:
                    myCanvas.PTZ_UpLeft();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_UpRight:
                    myCanvas.PTZ_UpRight();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_DownLeft:
                    myCanvas.PTZ_DownLeft();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_DownRight:
                    myCanvas.PTZ_DownRight();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_ZoomOut:
                    myCanvas.PTZ_ZoomOut();
                    break;
                case DashboardNameSpace.DashBoardOperation.PTZ_ZoomIn:
                    myCanvas.PTZ_ZoomIn();
                    break;
                case DashboardNameSpace.DashBoardOperation.GotoPreset:
                    myCanvas.GotoPreset(e.PresetID);
                    break;
                case DashboardNameSpace.DashBoardOperation.OpenRelay:
                    this.RelayCommandMenu(myCanvas.GetSelectedTileCameraID(), DocumentTask.RelayCommands.OpenTemp);
                    break;
                case DashboardNameSpace.DashBoardOperation.CloseRelay:
                    this.RelayCommandMenu(myCanvas.GetSelectedTileCameraID(), DocumentTask.RelayCommands.Lock);
                    break;
                case DashboardNameSpace.DashBoardOperation.Arm:
                    this.ArmIG(myCanvas.GetSelectedTileCameraID(), DocumentTask.ArmCommands.ArmConstantly);
                    break;
                case DashboardNameSpace.DashBoardOperation.DisArm:
                    this.ArmIG(myCanvas.GetSelectedTileCameraID(), DocumentTask.ArmCommands.DisarmConstantly);
                    break;
                case DashboardNameSpace.DashBoardOperation.DisarmNormal:
                    this.ArmIG(myCanvas.GetSelectedTileCameraID(), DocumentTask.ArmCommands.DisarmNormal);
                    break;
                case DashboardNameSpace.DashBoardOperation.UnMute:
                    myCanvas.Mute(false);
                    myCanvas.SetVolume(dashboard1.volumeLevel());
                    break;
                case DashboardNameSpace.DashBoardOperation.Mute:
                    myCanvas.Mute(true);
                    break;
                case DashboardNameSpace.DashBoardOperation.VolumeChanged:
                    myCanvas.SetVolume(e.VolumeLevel);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Lists the readers linked to a camera and shows a relay menu under the dashboard's relay
        /// button. In LogicalView a camera node (type 3) is a child of a reader node (type 2), and
        /// only readers on active controllers count; on SQL Server the camera node must also match
        /// the user's soc values. With several readers, the menu has an All readers entry (reader
        /// ID 0) plus one submenu per reader; with one reader, its commands go straight into the
        /// top menu. If no reader matches, nothing is shown.
        /// </summary>
        private void RelayCommandMenu(string cameraUniqueID, RelayCommands myRelayCommand)
        {
            DBCommand ReportsCommand = null;
            if (MainForm.myDBManager.databaseType == DatabaseType.SQL)
            {
                // SET NOCOUNT OFF makes SQL Server report row counts again for the following
                // statements on this connection.
                ReportsCommand = this.DocumentDBConnection.CreateCommand("set nocount off");
                ReportsCommand.ExecuteNonQuery();
            }

            // Single quotes are doubled so the ID stays inside its SQL string literal.
            string safeCameraID = (cameraUniqueID ?? "").Replace("'", "''");
            string strSQL = "";
            if (MainForm.myDBManager.databaseType == DatabaseType.SQL)
            {
                strSQL = " SELECT     Reader.Name, Reader.ID " +
                " FROM         LogicalView INNER JOIN " +
                " LogicalView AS LogicalView_1 ON LogicalView.pid = LogicalView_1.id INNER JOIN " +
                "  Reader ON LogicalView_1.EntityID = Reader.ID " +
                "INNER JOIN " +
                " Controller ON Reader.Controller = Controller.ID " +
                " where (LogicalView.EntityType = 3) And (LogicalView_1.EntityType = 2) and (LogicalView.EntityID='" + safeCameraID + "')  " +
                  "  and logicalview.soc in (" + MainForm.getUserSoc1(1) + ")" +
                " GROUP BY Reader.Name, Reader.ID , Controller.Active " +
                " HAVING      (Controller.Active = 1) ";
            }
            else
            {
                strSQL =
                " SELECT     Reader.Name, Reader.ID " +
               " FROM         ((LogicalView INNER JOIN " +
               " LogicalView AS LogicalView_1 ON LogicalView.pid = LogicalView_1.id) INNER JOIN " +
               " Reader ON clng(LogicalView_1.EntityID) = Reader.ID ) " +
               " INNER JOIN " +
               " Controller ON Reader.Controller = Controller.ID " +
               " where (LogicalView.EntityType = 3) And (LogicalView_1.EntityType = 2) and (LogicalView.EntityID='" + safeCameraID + "') " +
               " GROUP BY Reader.Name, Reader.ID , Controller.Active " +
               " HAVING      (Controller.Active = 1) ";
            }
            ReportsCommand = this.DocumentDBConnection.CreateCommand(strSQL);
            DBDataReader myReader = ReportsCommand.ExecuteReader();
            if (myReader == null)
            {
                MessageBox.Show(MainForm.lang.GetString("NoDBConnection"));
                return;
            }

            if (myReader.Read())
            {
                ContextMenuStrip cms = new ContextMenuStrip();
                string actionMainText = "";

                if (myRelayCommand == RelayCommands.OpenTemp)
                {
                    actionMainText= MainForm.lang.GetString("OpenRelay");
                }
                else
                {
                    actionMainText = MainForm.lang.GetString("CloseRelay");
                }
                string readerName="";
                string actionText="";
                readerName = MainForm.lang.GetString(this, "AllReaders");
                actionText = actionMainText.Replace("%s", readerName);
                ToolStripMenuItem allReaders = new ToolStripMenuItem(actionText);
                AddRelayCommandToMenu(cameraUniqueID, allReaders, myRelayCommand, readerName, 0,null);
                cms.Items.Add(allReaders);
                // Example: for readers R1 and R2, the loop adds R1 because a next row exists, then
                // R2 because the menu already has two items, giving All readers, R1, R2. For a
                // single reader, the first pass finds no next row while only All readers is in the
                // menu, so it removes that entry and adds the reader's commands directly.
                bool readerObjectAvailable;
                do
                {
                    readerName = myReader.GetString(0).ToString();
                    int readerID = myReader.GetInt32(1);
                    actionText = actionMainText.Replace("%s", readerName);
                    ToolStripMenuItem ReaderItem = new ToolStripMenuItem(actionText);
                    // Reading ahead here is what tells the loop whether the current row is the
                    // last one.
                    readerObjectAvailable = myReader.Read();
                    if (!readerObjectAvailable && cms.Items.Count == 1)
                    {
                        cms.Items.Remove(allReaders);
                        AddRelayCommandToMenu(cameraUniqueID, null, myRelayCommand, readerName, readerID,cms);
                    }
                    else
                    {
                        AddRelayCommandToMenu(cameraUniqueID, ReaderItem, myRelayCommand, readerName, readerID, null);
                        cms.Items.Add(ReaderItem);
                    }
                } while (readerObjectAvailable == true);
                
                Control myControl = null;
                switch (myRelayCommand)
                {
                    case RelayCommands.Lock:
                        myControl = dashboard1.GetCloseRelayButton();
                        break;
                    case RelayCommands.OpenTemp:
                        myControl = dashboard1.GetOpenRelayButton();
                        break;
                }
                if (myControl != null)
                {
                    cms.Show(myControl, new Point(myControl.Size.Width, myControl.Size.Height), ToolStripDropDownDirection.BelowRight);
                }
            }
            myReader.Close();
        }
        /// <summary>
        /// Adds the relay commands for one reader to the submenu RelayMenu, or straight to cms when
        /// RelayMenu is null. Open adds Unlock (open constantly) and OpenTemp (open for the
        /// configured seconds, default 5); close adds Lock; both end with Normal. Each tag encodes
        /// camera, command code and reader as cameraID^code#readerID, so a timed open of reader 3
        /// on camera C7 gives C7^12#3.
        /// </summary>
        private void AddRelayCommandToMenu(string cameraUniqueID, ToolStripMenuItem RelayMenu, RelayCommands myRelayCommand, string RelayName, int ReaderID, ContextMenuStrip cms)
        {
            // The reader name is wrapped in quotes for display in the captions.
            RelayName = "'" + RelayName+"'";
            string commandText = "";
            if (myRelayCommand == RelayCommands.OpenTemp)
            {
                commandText = MainForm.lang.GetString(this, "OpenConstantly");
                ToolStripItem openRelay = null;
                openRelay = this.AddToMenu(RelayMenu, cms, commandText.Replace("%s", RelayName));
                openRelay.Tag = cameraUniqueID+cameraIDSeparator + (int)RelayCommands.Unlock + "#" + ReaderID;
                openRelay.Click += new EventHandler(OpenRelayMenu_Click);

                string delayStr="";
                commandText = MainForm.lang.GetString(this, "OpenForXSec");
                if (MainForm.globalParams.ContainsKey("openrelayseconds"))
                {
                    delayStr = MainForm.globalParams["openrelayseconds"].ToString();
                }
                else
                {
                    delayStr = "5";
                }
                commandText = commandText.Replace("%s", RelayName);
                // Captions use %s for the name and %d for the delay.
                commandText = commandText.Replace("%d", delayStr);
                ToolStripItem openRelayDelayed = this.AddToMenu(RelayMenu, cms, commandText);
                openRelayDelayed.Tag = cameraUniqueID+cameraIDSeparator + (int)RelayCommands.OpenTemp + "#" + ReaderID;
                openRelayDelayed.Click += new EventHandler(OpenRelayMenu_Click);

            }
            else
            {
                commandText = MainForm.lang.GetString(this, "CloseConstantly");
                commandText = commandText.Replace("%s", "'"+RelayName+"'");
                ToolStripItem CLoseRelay  = AddToMenu(RelayMenu, cms, commandText);
                CLoseRelay.Click += new EventHandler(OpenRelayMenu_Click);
                CLoseRelay.Tag = cameraUniqueID+cameraIDSeparator + (int)RelayCommands.Lock + "#" + ReaderID;
            }

            commandText = MainForm.lang.GetString(this, "returnToNormal");
            commandText = commandText.Replace("%s", RelayName);
            ToolStripItem returnToNormal = this.AddToMenu(RelayMenu, cms, commandText);
            returnToNormal.Tag = cameraUniqueID +cameraIDSeparator+ (int)RelayCommands.Normal + "#" + ReaderID;
            returnToNormal.Click += new EventHandler(OpenRelayMenu_Click);
        }
        /// <summary>
        /// Adds to the given submenu when there is one, otherwise to the top level of cms; one of
        /// the two must be non-null.
        /// </summary>
        private ToolStripItem AddToMenu(ToolStripMenuItem mymenuItem, ContextMenuStrip cms, string entry)
        {
            if (mymenuItem != null)
            {
                return mymenuItem.DropDownItems.Add(entry);
            }
            else
            {
                return cms.Items.Add(entry);
            }
        }
        /// <summary>
        /// Decodes a relay tag and raises RelayCommand. C7^12#3 splits at the first ^ into camera
        /// C7 and 12#3, then at # into command 12 (OpenTemp) and reader 3. The delay,
        /// openrelayseconds or 5, is sent with every command. Malformed tags or non-numeric values
        /// end in a message box.
        /// </summary>
        private void OpenRelayMenu_Click(object sender, EventArgs e)
        {
            string UniqueCameraID = "";
            ToolStripItem myMenu = (ToolStripItem)sender;
            try
            {
                string myFullTag = myMenu.Tag.ToString();
                int cameraSeparatorIndex = myFullTag.IndexOf(cameraIDSeparator);
                string delaySecondsStr = "";
                if (MainForm.globalParams.ContainsKey("openrelayseconds"))
                {
                    delaySecondsStr = MainForm.globalParams["openrelayseconds"].ToString();
                }
                else
                {
                    delaySecondsStr = "5";
                }
                string uniqueCameraIDStr= myFullTag.Substring(0, cameraSeparatorIndex);
                myFullTag = myFullTag.Substring(cameraSeparatorIndex+1);
                int commandSeparatorIndex = myFullTag.IndexOf("#");
                RelayCommands myRelayCommand = (RelayCommands)Convert.ToInt16(myFullTag.Substring(0, commandSeparatorIndex));

                myFullTag = myFullTag.Substring(commandSeparatorIndex + 1);
                // What remains after the # is the reader ID, converted to a number for the event.
                UniqueCameraID = myFullTag;
                RelayCommand(this, uniqueCameraIDStr, Convert.ToInt16(UniqueCameraID), myRelayCommand, Convert.ToInt16(delaySecondsStr));
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "OpenRelayMenu_Click::"+exc.Message);
            }
        }
        /// <summary>
        /// Numeric relay codes written into menu tags and cast back in OpenRelayMenu_Click.
        /// </summary>
        public enum RelayCommands
        {
            Unlock = 6,
            Lock = 7,
            Normal = 1,
            OpenTemp = 12
        }

        /// <summary>
        /// Arm/disarm codes written into input-group menu tags. The Seconds and Minutes variants
        /// take a duration from the global parameters; IGMenu_Click sends 0 for the rest.
        /// </summary>
        public enum ArmCommands
        {
            DisarmSeconds = 9,
            DisarmMinutes = 10,
            DisarmConstantly = 11,
            DisarmNormal = 12,
            DisarmUntilZone=13,
            ArmSeconds = 14,
            ArmMinutes=15,
            ArmConstantly=16,
            ArmNormal=17,
            ArmUntilZone=18
        }
        /// <summary>
        /// Lists the input groups of the input nodes (type 4) that are parents of a camera node in
        /// LogicalView, and shows an arm or disarm menu under the matching dashboard button. Only
        /// the first row's controller state is checked: an inactive controller shows
        /// ControllerUnactive, and no rows shows NoInputGroup. The menu follows the same layout as
        /// RelayCommandMenu, with "0" as the all-groups ID. Errors are logged, and the reader is
        /// closed in finally.
        /// </summary>
        private void ArmIG(string cameraUniqueID,ArmCommands myArmCommand)
        {
            string safeCameraID = (cameraUniqueID ?? "").Replace("'", "''");
            string strSQL;
            DBDataReader myReader = null;
            if (MainForm.myDBManager.databaseType == DatabaseType.SQL)
            {
                strSQL = " SELECT     Join_Input.IGRP, IGRP.Name , cast(Controller.Active as int) as active1 " +
                " FROM         LogicalView INNER JOIN " +
                 " LogicalView AS LogicalView_1 ON LogicalView.pid = LogicalView_1.id INNER JOIN " +
                 "  Join_Input ON LogicalView_1.EntityID = Join_Input.ID_Input " +
                 " INNER JOIN IGRP ON Join_Input.IGRP = IGRP.ID   INNER JOIN " +
                 "  Input ON Join_Input.ID_Input = Input.ID INNER JOIN " +
                 "         Controller ON Input.Controller = Controller.ID" +
                 " where (LogicalView.EntityType = 3) " +
                 "And (LogicalView_1.EntityType = 4) and  (LogicalView.EntityID='" + safeCameraID + "') " +
                 "  and (logicalview.soc in (" + MainForm.getUserSoc1(1) + " )) " +
                 " GROUP BY Join_Input.IGRP, IGRP.Name, Controller.Active ";
            }
            else
            {
                strSQL = " SELECT     Join_Input.IGRP, IGRP.Name, cint(Controller.Active) " +
                " FROM         ((((LogicalView INNER JOIN " +
                 " LogicalView AS LogicalView_1 ON LogicalView.pid = LogicalView_1.id) INNER JOIN " +
                 "  Join_Input ON cint(LogicalView_1.EntityID) = Join_Input.ID_Input) " +
                 " INNER JOIN IGRP ON Join_Input.IGRP = IGRP.ID) INNER JOIN " +
                 "  [Input] ON Join_Input.ID_Input = [Input].ID) INNER JOIN " +
                 "         Controller ON [Input].Controller = Controller.ID" +
                 " where (LogicalView.EntityType = 3) " +
                 "And (LogicalView_1.EntityType = 4) and  (LogicalView.EntityID='" + safeCameraID + "') " +
                 " GROUP BY Join_Input.IGRP, IGRP.Name,  Controller.Active";
            }
            try 
            
            {
                DBCommand ReportsCommand = this.DocumentDBConnection.CreateCommand(strSQL);

                myReader = ReportsCommand.ExecuteReader();
                if (myReader != null)
                {
                    if (myReader.Read())
                    {
                        string actionMainText = "";

                        if (myArmCommand == DocumentTask.ArmCommands.ArmConstantly)
                        {
                            actionMainText = MainForm.lang.GetString(this, "ArmInput");
                        }
                        else
                        {
                            actionMainText = MainForm.lang.GetString(this, "DisArmInput");
                        }
                        string readerName = "";
                        string actionText = "";
                        readerName = MainForm.lang.GetString(this, "All input groups associated to this camera");
                        int controllerActive;
                        // The active flag comes back as a 32-bit integer from the SQL Server cast
                        // and as a 16-bit integer from cint on the other database type, so a
                        // different getter is used for each.
                        if(MainForm.myDBManager.databaseType==DatabaseType.SQL)
                        {
                            controllerActive=myReader.GetInt32(2);
                        }
                        else
                        {
                            controllerActive=myReader.GetInt16(2);
                        }
                        if (controllerActive == 1)
                        {
                            actionText = actionMainText.Replace("%s", readerName);
                            ContextMenuStrip cms = new ContextMenuStrip();
                            ToolStripMenuItem allReaders = new ToolStripMenuItem(actionText);
                            AddIGToMenu(cameraUniqueID, allReaders, myArmCommand, readerName, "0", null);
                            cms.Items.Add(allReaders);
                            bool IGObjectAvailable;
                            do
                            {
                                readerName = myReader.GetString(1).ToString();
                                string inputGroupID=myReader.GetInt32(0).ToString();

                                if (myArmCommand == DocumentTask.ArmCommands.ArmConstantly)
                                {
                                    actionMainText = MainForm.lang.GetString(this, "ArmInput");
                                }
                                else
                                {
                                    actionMainText = MainForm.lang.GetString(this, "DisArmInput");
                                }
                                actionText = actionMainText.Replace("%s", readerName);
                                ToolStripMenuItem ReaderItem = new ToolStripMenuItem(actionText);
                                IGObjectAvailable = myReader.Read();
                                if (!IGObjectAvailable && cms.Items.Count == 1)
                                {
                                    cms.Items.Remove(allReaders);
                                    AddIGToMenu(cameraUniqueID, null, myArmCommand, readerName, inputGroupID, cms);
                                }
                                else
                                {
                                    AddIGToMenu(cameraUniqueID, ReaderItem, myArmCommand, readerName, inputGroupID, null);
                                    cms.Items.Add(ReaderItem);
                                }
                            } while (IGObjectAvailable == true);
                            Control myControl = null;
                            // ArmConstantly maps to the arm button, and both disarm requests map
                            // to the disarm button that anchors the menu.
                            switch (myArmCommand)
                            {
                                case DocumentTask.ArmCommands.DisarmConstantly:
                                case DocumentTask.ArmCommands.DisarmNormal:
                                    myControl = dashboard1.GetDisArmButton();
                                    break;
                                case DocumentTask.ArmCommands.ArmConstantly:
                                    myControl = dashboard1.GetArmButton();
                                    break;
                            }
                            cms.Show(myControl, new Point(myControl.Size.Width, myControl.Size.Height), ToolStripDropDownDirection.BelowRight);

                        }
                        else
                        {
                            MessageBox.Show(MainForm.lang.GetString(this, "ControllerUnactive"));
                        }
                        
                    }
                    else
                    {
                        MessageBox.Show(MainForm.lang.GetString(this, "NoInputGroup"));
                    }
                }
                else
                {
                    MessageBox.Show(MainForm.lang.GetString("NoDBConnection"));
                }
            }
            catch (Exception e)
            {
                log.Error("DocumentTask::AddIG:: " + e.Message);
            }
            finally
            {
                if (myReader != null)
                {
                    myReader.Close();
                }
            }
        }

        /// <summary>
        /// Adds the four arm or four disarm commands for one input group: for a number of seconds,
        /// for a number of minutes, constantly, and the UntilZone command. Durations come from
        /// arminputseconds (default 5) and arminputminutes (default 1) and appear only in captions;
        /// IGMenu_Click reads them again. Tags use cameraID^code^groupID, so arming group 5 for
        /// seconds on camera C7 gives C7^14^5.
        /// </summary>
        private void AddIGToMenu(string cameraUniqueID, ToolStripMenuItem IGItem, ArmCommands myArmCommand, string IGName, string IG_ID, ContextMenuStrip cms)
        {
            IGName = "'" + IGName + "'";
            string commandText = "";
            string delaySecondsStr = "";
            string delayMinutesStr = "";
             if (MainForm.globalParams.ContainsKey("arminputseconds"))
                {
                    delaySecondsStr = MainForm.globalParams["arminputseconds"].ToString();
                }
                else
                {
                    delaySecondsStr = "5";
                }
                if (MainForm.globalParams.ContainsKey("arminputminutes"))
                {
                    delayMinutesStr = MainForm.globalParams["arminputminutes"].ToString();
                }
                else
                {
                    delayMinutesStr = "1";
                }
            try
            {
                if (myArmCommand == DocumentTask.ArmCommands.ArmConstantly)
                {
                    commandText = MainForm.lang.GetString(this, "ActivateDuringSec");
                    commandText = commandText.Replace("%s", IGName);
                    commandText=commandText.Replace("%d",delaySecondsStr);
                    ToolStripItem armIGSeconds = this.AddToMenu(IGItem, cms, commandText);
                    // Input-group tags use the same ^ character as cameraIDSeparator, written
                    // literally, and also use it between the command and the group.
                    armIGSeconds.Tag = cameraUniqueID + "^" + (int)DocumentTask.ArmCommands.ArmSeconds + "^"+IG_ID;
                    armIGSeconds.Click += new EventHandler(IGMenu_Click);

                    commandText = MainForm.lang.GetString(this, "ActivateDuringMin");
                    commandText = commandText.Replace("%s", IGName);
                    commandText = commandText.Replace("%d", delayMinutesStr);
                    ToolStripItem armIGMinutes = this.AddToMenu(IGItem, cms, commandText);
                    armIGMinutes.Tag = cameraUniqueID + "^" + (int)DocumentTask.ArmCommands.ArmMinutes + "^"+IG_ID;
                    armIGMinutes.Click += new EventHandler(IGMenu_Click);



                    commandText = MainForm.lang.GetString(this, "ActivateConstrantly");
                    commandText = commandText.Replace("%s", IGName);
                    ToolStripItem armIGContinuousely = this.AddToMenu(IGItem, cms, commandText);
                    armIGContinuousely.Tag = cameraUniqueID + "^" + (int)DocumentTask.ArmCommands.ArmConstantly + "^"+IG_ID;
                    armIGContinuousely.Click += new EventHandler(IGMenu_Click);
                    commandText = MainForm.lang.GetString(this, "ActivateUntilNext"); 
                    commandText = commandText.Replace("%s", IGName);
                    ToolStripItem ArmUntilNextClosing = this.AddToMenu(IGItem, cms, commandText);
                    ArmUntilNextClosing.Tag = cameraUniqueID + "^" + (int)DocumentTask.ArmCommands.ArmUntilZone + "^"+IG_ID;
                    ArmUntilNextClosing.Click += new EventHandler(IGMenu_Click);
                }
                else
                {
                    commandText = MainForm.lang.GetString(this, "DeactivateDuringSec");
                    commandText = commandText.Replace("%s", IGName);
                    commandText = commandText.Replace("%d", delaySecondsStr);
                    ToolStripItem disarmIGSeconds = this.AddToMenu(IGItem, cms, commandText);
                    disarmIGSeconds.Tag = cameraUniqueID +"^"+ (int)DocumentTask.ArmCommands.DisarmSeconds + "^"+IG_ID;
                    disarmIGSeconds.Click += new EventHandler(IGMenu_Click);
                    commandText = MainForm.lang.GetString(this, "DeactivateDuringMin"); 
                    commandText = commandText.Replace("%s", IGName);
                    commandText = commandText.Replace("%d", delayMinutesStr);
                    ToolStripItem disarmIGMinutes = this.AddToMenu(IGItem, cms, commandText);
                    disarmIGMinutes.Tag = cameraUniqueID + "^" + (int)DocumentTask.ArmCommands.DisarmMinutes + "^"+IG_ID;
                    disarmIGMinutes.Click += new EventHandler(IGMenu_Click);
                    commandText = MainForm.lang.GetString(this, "DeActivateConstrantly"); 
                    commandText = commandText.Replace("%s", IGName);
                    ToolStripItem disarmIGContinuousely = this.AddToMenu(IGItem, cms, commandText);
                    disarmIGContinuousely.Tag = cameraUniqueID + "^" + (int)DocumentTask.ArmCommands.DisarmConstantly + "^"+IG_ID;
                    disarmIGContinuousely.Click += new EventHandler(IGMenu_Click);


                    commandText = MainForm.lang.GetString(this, "DeActivateUntilNext");
                    commandText = commandText.Replace("%s", IGName);
                    ToolStripItem DisarmUntilNextClosing = this.AddToMenu(IGItem, cms, commandText);
                    DisarmUntilNextClosing.Tag = cameraUniqueID +"^"+ (int)DocumentTask.ArmCommands.DisarmUntilZone+ "^"+IG_ID;
                    DisarmUntilNextClosing.Click += new EventHandler(IGMenu_Click);

                }
            }
            catch (Exception e)
            {
                log.Error("DocumentTask::AddIGtoMenu:: " + e.Message);
            }
        }
        /// <summary>
        /// Decodes an input-group tag and raises ArmCommand. C7^14^5 gives camera C7, command 14
        /// (ArmSeconds) and group 5. Seconds commands send arminputseconds (default 5), minutes
        /// commands send arminputminutes (default 1) in the same argument, and all others send 0.
        /// Errors are logged.
        /// </summary>
        private void IGMenu_Click(object sender, EventArgs e)
        {
            string UniqueCameraID = "";
            string IG_ID = "";
            try
            {
                ToolStripItem myMenu = (ToolStripItem)sender;
                string myFullTag = myMenu.Tag.ToString();
                int cameraSeparatorIndex = myFullTag.IndexOf("^");
                UniqueCameraID = myFullTag.Substring(0, cameraSeparatorIndex);
                myFullTag = myFullTag.Substring(cameraSeparatorIndex + 1);
                cameraSeparatorIndex = myFullTag.IndexOf("^");
                IG_ID = myFullTag.Substring(cameraSeparatorIndex + 1);
                // Command codes go up to 18, so they fit the signed-byte conversion.
                ArmCommands armCommand = (DocumentTask.ArmCommands)Convert.ToSByte(myFullTag.Substring(0, cameraSeparatorIndex));
                string armDelaySeconds = "0";
                if(armCommand==DocumentTask.ArmCommands.ArmSeconds ||
                    armCommand==DocumentTask.ArmCommands.DisarmSeconds)
                {
                    if (MainForm.globalParams.ContainsKey("arminputseconds"))
                    {
                        armDelaySeconds = MainForm.globalParams["arminputseconds"].ToString();
                    }
                    else
                    {
                        armDelaySeconds = "5";
                    }
                }
                  if(armCommand==DocumentTask.ArmCommands.ArmMinutes ||
                    armCommand==DocumentTask.ArmCommands.DisarmMinutes)
                {
                    if (MainForm.globalParams.ContainsKey("arminputminutes"))
                    {
                        armDelaySeconds = MainForm.globalParams["arminputminutes"].ToString();
                    }
                    else
                    {
                        armDelaySeconds = "1";
                    }
                  }
                ArmCommand(this, UniqueCameraID, IG_ID, armCommand, Convert.ToInt16(armDelaySeconds));
            }
            catch (Exception exc)
            {

                log.Error("DocumentTask::IGMenu_Click: " + exc.Message);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        public void RedrawCanvas()
        {
            DebuggerSupport.Debugger.OutputDebugStringVarArg("RedrawCanvas\n");
            myCanvas.RedrawTiles();
        }
        /// <summary>
        /// Column positions in the logical-view queries: id is first and entityID fifth, matching
        /// row[0] and row[4] in PopulateTreeView.
        /// </summary>
        public enum LOGICALVIEW_FIELD_INDEXS
        {
            ID = 0,
            EntityID = 4
        }

        /// <summary>
        /// Entity codes as stored in LogicalView.EntityType; the relay and arm queries filter on 2
        /// for readers, 3 for cameras and 4 for inputs.
        /// </summary>
        public enum EntityType
        {
            Unknown=-1,
            Root = 0,
            Area = 1,
            Reader = 2,
            Camera = 3,
            Input = 4,
        }

        public enum EventType
        {
            Alarm = 0,
            Access = 1,
            Live = 2,
            Playback = 3
        }

        /// <summary>
        /// GetLayout stores this as its number. Only AlarmMonitoring shows the acknowledge and
        /// confirm buttons.
        /// </summary>
        public enum DocumentType
        {
            Monitoring = 0,
            AlarmMonitoring = 1
        }

        /// <summary>
        /// Saved layout for one document, read by the constructor. A SplitterHeight or
        /// LogicalViewPaneWidth of 0 or less keeps the default size, and EventView is either null
        /// or a DisplayEventModeType name.
        /// </summary>
        public struct DocumentParams
        {
            public Int16 CanvasLayout;
            public string Name;
            public string UniqueID;
            public DocumentTask.DocumentType DocType;
            public XElement EntityList;
            public int SplitterHeight;
            public int LogicalViewPaneWidth;
            public bool DashboardVisibilty;
            public bool GridVisibility;
            public bool LogicalViewVisibility;
            public string EventView;
            public bool isFullscreen;
            public VideoCanvas.DisplayPhotoModeType DisplayPhotoMode;
        }
        /// <summary>
        /// Serialises this document's layout as a SingleLayout element created in the caller's
        /// document, holding a Paramteres element of Name/Value Param entries. The EntityList Param
        /// is created inside Paramteres, then appended to SingleLayout, which moves it there, and
        /// the entity XML becomes its child. On error, a message is shown and whatever was built so
        /// far is returned.
        /// </summary>
        public XmlElement GetLayout(XmlDocument layout)
        {
            XmlElement SingleLayout = layout.CreateElement("SingleLayout");
            try
            {
                XmlElement parameters = layout.CreateElement("Paramteres");
                SingleLayout.AppendChild(parameters);
                AddParam(layout, parameters, "Name", this.TabStripItem.Text);
                AddParam(layout,parameters, "DocumentType", ((Int16)documentType).ToString());
                AddParam(layout, parameters, "CanvasLayout", myCanvas.CurrentView.ToString());
                AddParam(layout, parameters, "EventView", myCanvas.DisplayEventMode.ToString());
                AddParam(layout, parameters,"SplitterHeight",this.splitPanel3.SizeInfo.AbsoluteSize.Height.ToString());
                this.radSplitContainer1.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Absolute;
                AddParam(layout, parameters,"LogicalViewPaneWidth",this.splitPanel1.SizeInfo.AbsoluteSize.Width.ToString());

                bool logicalViewPanel = false, girdPanel = false, dashboard = false;
                GetPanelsVisability(ref logicalViewPanel, ref girdPanel, ref dashboard);
                AddParam(layout, parameters, "DashboardVisibility", dashboard.ToString());
                AddParam(layout, parameters, "GridVisibility", girdPanel.ToString());
                AddParam(layout, parameters, "LogicalViewVisibility", logicalViewPanel.ToString());
                AddParam(layout, parameters, "Fullscreen", myCanvas.isFullScreen.ToString());
                AddParam(layout, parameters, "DisplayPhotoMode", this.myCanvas.DisplayPhotoMode.ToString());
                XmlNode el = AddParam(layout, parameters, "EntityList", "");
                XmlDocumentFragment entityDocument = layout.CreateDocumentFragment();
                entityDocument.InnerXml = this.myEntitiesControl.GetEntityList();
                SingleLayout.AppendChild(el);
                el.AppendChild(entityDocument);
            }
            catch (Exception exc)
            {
                MessageBox.Show("DocumentTask::GetLayout::" + exc.Message);
            }
            return SingleLayout;
        }
        /// <summary>
        /// Appends one Param element with Name and Value attributes and returns it, so callers can
        /// add children to it.
        /// </summary>
        private XmlNode AddParam(XmlDocument layout, XmlElement myElement,string strParam,string strValue)
        {
            XmlElement el = layout.CreateElement("Param");
            XmlAttribute param = layout.CreateAttribute("Name");
            param.Value = strParam;
            el.Attributes.Append(param);

            XmlAttribute value = layout.CreateAttribute("Value");
            value.Value = strValue;
            el.Attributes.Append(value);

            return myElement.AppendChild(el);
        }
        /// <summary>
        /// Reports each panel as visible when its split panel is not collapsed.
        /// </summary>
        public void GetPanelsVisability(ref bool logicalViewPanel, ref bool girdPanel, ref bool dashboard)
        {
            logicalViewPanel = !this.splitPanel1.Collapsed;
            girdPanel = !this.splitPanel3.Collapsed;
            dashboard = !this.splitPanel7.Collapsed;
        }
        /// <summary>
        /// Can be called from another thread: it re-posts itself to the UI thread, then clears the
        /// tree and refills it through a new tree connection.
        /// </summary>
        public void RefreshLogicalView()
        {
            if (treeView1.InvokeRequired)
            {
                this.BeginInvoke(new RefreshLogicalViewDelegate(RefreshLogicalView));
                return;
            }
            this.treeView1.Nodes.Clear();
            this.FillTreeView2();
        }

        private delegate void RefreshLogicalViewDelegate();

        /// <summary>
        /// Passes the IDs of the changed cameras on to the canvas.
        /// </summary>
        public void RefreshIO(List<string>camToUpdate)
        {
            this.myCanvas.RefreshIO(camToUpdate);
        }
        public void RefreshTilesOverlay() { myCanvas.RefreshTilesOverlay(); }

        /// <summary>
        /// Values understood by DoCommand(dbRefreshType), where only onlynew avoids a full reload.
        /// </summary>
        public enum dbRefreshType
        {
            none,
            onlynew,
            all
        }
    }
}
