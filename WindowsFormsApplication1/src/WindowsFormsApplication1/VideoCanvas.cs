/*
 * Hosts a grid of TilePanel child controls, arranges them in square layouts, tracks one selected
 * tile and relays tile events to canvas-level events. The constructor builds layouts 0 to 4 (0, 1,
 * 4, 9 and 16 tiles). SwitchView and ResizeIfNeeded move between them through SwitchLayout, which
 * repositions existing tiles with DrawTile and creates missing ones wired by AddTileEvents.
 * CurrentView keys Layouts, except that a double-click zooms one tile, stores it in
 * doubleClickedPanel and sets CurrentView to 1 until the next layout switch. Playback, PTZ,
 * snapshot and audio commands go only to the selected tile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using log4net;
using VideoPlusInterface;

namespace WindowsFormsApplication1
{
    public partial class VideoCanvas : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public delegate void DisplayEventEventDelegate(EventFields myEventInfo);
        public delegate void FullScreenDelegate(object e, bool isFullScreen);
        /// <summary>
        /// Key into Layouts for the active grid; SwitchView sets it before the relayout runs, and a
        /// tile double-click sets it to 1 without any layout switch.
        /// </summary>
        public short CurrentView;
        /// <summary>
        /// Re-entry guard for SwitchView: while set, a nested call only records the requested view
        /// in CurrentView and returns without relayout.
        /// </summary>
        private bool switching;
        public delegate void TileSwitchedHandler(object sender, EventArgs e);
        /// <summary>
        /// Backing delegate for TileSwitched, raised directly by SwitchTiles when the selection
        /// changes and by t_DragDrop after a drop on any tile.
        /// </summary>
        private TileSwitchedHandler TileSwitchedHandlers;
        public event TileSwitchedHandler TileSwitched
        {
            add { TileSwitchedHandlers += value; }
            remove { TileSwitchedHandlers -= value; }
        }
        /// <summary>
        /// Raised by t_TileModeChanged, with the canvas as sender, whenever any tile reports a mode
        /// change.
        /// </summary>
        private EventHandler CanvasCurrentModeChangedHandler;
        public event EventHandler CanvasCurrentModeChanged
        {
            add { CanvasCurrentModeChangedHandler += value; }
            remove { CanvasCurrentModeChangedHandler -= value; }
        }

        private TilePanel.DisplayCardholerEvent DisplayCardholerHandlers;
        public event TilePanel.DisplayCardholerEvent DisplayCardholer
        {
            add { DisplayCardholerHandlers += value; }
            remove { DisplayCardholerHandlers -= value; }
        }
        /// <summary>
        /// Raised by the isFullScreen setter, but only after enableFullScreen has been set, which
        /// t_FullScreen does.
        /// </summary>
        private FullScreenDelegate FullScreenHandlers;
        public event FullScreenDelegate FullScreen
        {
            add { FullScreenHandlers += value; }
            remove { FullScreenHandlers -= value; }
        }
        /// <summary>
        /// Invoked by t_DisplayEventEvent to pass a tile's event request up to the owner.
        /// </summary>
        public DisplayEventEventDelegate DisplayEventEvent;

        /// <summary>
        /// Canvas-level mode; the DisplayEventMode setter maps it to a TilePanel.TileModeType for
        /// every tile, with Video becoming Playback.
        /// </summary>
        public enum DisplayEventModeType { Video, Snapshot, Live };
        private DisplayEventModeType myDisplayEventsMode = DisplayEventModeType.Video;
        private bool myAutoResize = false;
        private bool m_isFullScreen = false;
        public bool enableFullScreen = false;
        public enum DisplayPhotoModeType { None, Overlay, SideBySide, PhotoOnly }
        private DisplayPhotoModeType myDisplayPhotoMode = DisplayPhotoModeType.Overlay;
        /// <summary>
        /// Copied into each tile as it is created in AddTileEvents; assigning it later does not
        /// reach tiles that already exist.
        /// </summary>
        public VideoPlusInterface.INVRProvider myProvider;

        /// <summary>
        /// One square grid: XDevisions by YDevisions cells, plus a map from tile index to the cell
        /// rectangle that tile occupies.
        /// </summary>
        private class Layout
        {
            public short numberOfTiles;
            public short XDevisions;
            public short YDevisions;
            public short id;
            /// <summary>
            /// Each Rectangle holds the left and top cell in X and Y and the right and bottom cell
            /// boundaries in Width and Height; DrawTile subtracts X and Y to get the span, so in
            /// the 2x2 grid tile 3 is (1,1,2,2) and spans one cell.
            /// </summary>
            public Dictionary<short, Rectangle> TileOrder;

            public Layout(short myId, short NumberOfTiles, short XDev, short YDev)
            {
                id = myId;
                numberOfTiles = NumberOfTiles;
                XDevisions = XDev;
                YDevisions = YDev;
                TileOrder = new Dictionary<short, Rectangle>();
            }

            /// <summary>
            /// Dictionary.Add throws on a repeated tile number, so each index can be registered
            /// only once per layout.
            /// </summary>
            public void AddTiles(short TileNumber, Rectangle TileLayout)
            {
                TileOrder.Add(TileNumber, TileLayout);
            }
        }
        private short oldViewID;
        /// <summary>
        /// Non-null only while one tile is zoomed to the full canvas by a double-click; RedrawTiles
        /// then lays out just that tile, and SwitchLayout clears it.
        /// </summary>
        private TilePanel doubleClickedPanel = null;
        /// <summary>
        /// Keyed by layout id 0 to 4; ResizeIfNeeded walks keys 0 to Count-1, so the ids must stay
        /// contiguous from zero.
        /// </summary>
        private Dictionary<short, Layout> Layouts;
        public DocumentTask fatherDocumentTask;
        /// <summary>
        /// Tile that receives the forwarded commands; changed through SwitchTiles (also called from
        /// SwitchLayout) and UpdateDashboard, and set to null by ClearLayout.
        /// </summary>
        private TilePanel selectedTile;
        public bool isFullScreen
        {
            get { return m_isFullScreen; }
            // Stores the flag first, then gives every empty tile a fresh context menu, then
            // notifies FullScreen subscribers; the foreach casts each child to TilePanel, and any
            // exception is only logged.
            set
            {
                try
                {
                    m_isFullScreen = value;
                    foreach (TilePanel t in this.Controls)
                    {
                        if (t.TileMode == TilePanel.TileModeType.Empty)
                            t.PrepareContextMenu(null);
                    }

                    // Setting the property before any tile has made a full-screen request only
                    // changes the stored flag and the menus, because enableFullScreen is still
                    // false.
                    if (FullScreenHandlers != null && enableFullScreen)
                        FullScreenHandlers.Invoke(this, value);


                }
                catch (Exception e)
                {
                    log.Error("VideoCanvas::isFullScreen::set:: " + e.Message);
                }
            }
        }
        /// <summary>
        /// Read only by ResizeIfNeeded, which does nothing while this is false.
        /// </summary>
        public bool AutoResize
        {
            get { return myAutoResize; }
            set
            {
                myAutoResize = value;
            }
        }
        public DisplayEventModeType DisplayEventMode
        {
            get { return myDisplayEventsMode; }
            set
            {
                try
                {

                    // The new mode is pushed to every existing tile; tiles created later receive
                    // it because SwitchLayout reassigns this property after adding them.
                    myDisplayEventsMode = value;
                    foreach (TilePanel t in this.Controls)
                    {
                        switch (value)
                        {
                            case DisplayEventModeType.Video:
                                t.DisplayEventMode = TilePanel.TileModeType.Playback;
                                break;
                            case DisplayEventModeType.Snapshot:
                                t.DisplayEventMode = TilePanel.TileModeType.Snapshot;
                                break;
                            case DisplayEventModeType.Live:
                                t.DisplayEventMode = TilePanel.TileModeType.Live;
                                break;
                        }

                    }
                }
                catch (Exception e)
                {

                    log.Error("VideoCanvas::DisplayEventMode::set:: " + e.Message);
                }
            }
        }


        public DisplayPhotoModeType DisplayPhotoMode
        {
            get { return myDisplayPhotoMode; }
            set
            {
                // Pushed to every current tile without a try block; SwitchLayout copies the value
                // to each new tile before adding it.
                myDisplayPhotoMode = value;
                foreach (TilePanel t in this.Controls)
                {
                    t.DisplayPhotoMode = value;
                }
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when no tile is selected.
        /// </summary>
        public string GetSelectedTileCameraID()
        {
            if (selectedTile != null)
                return selectedTile.CurrentCameraID;
            return "";
        }

        private Guid myID;

        /// <summary>
        /// InitializeComponent runs first, then all five layouts are built; CurrentView stays 0, so
        /// no tiles exist until a SwitchView call. Any exception, including a bad defaulteventview
        /// value, is logged and leaves the layouts already built.
        /// </summary>
        public VideoCanvas(DocumentTask father)
        {
            fatherDocumentTask = father;
            try
            {
                InitializeComponent();

                myID = Guid.NewGuid();
                Layouts = new Dictionary<short, Layout>();
                this.AddDefaultLayouts();
                if (MainForm.globalParams.ContainsKey("defaulteventview"))
                {
                    // The setting is normalised to a leading capital with the rest in lower case,
                    // e.g. "SNAPSHOT" becomes "Snapshot", and written back into
                    // MainForm.globalParams so Enum.Parse matches the member name; an empty value
                    // makes Substring throw and an unknown name makes Enum.Parse throw, and both
                    // end in the catch.
                    String eventView = MainForm.globalParams["defaulteventview"].ToLower();
                    eventView = eventView.Substring(0, 1).ToUpper() + eventView.Substring(1).ToLower();
                    MainForm.globalParams["defaulteventview"] = eventView;
                    String myEventView = MainForm.globalParams["defaulteventview"];
                    DisplayEventMode = (VideoCanvas.DisplayEventModeType)Enum.Parse(typeof(VideoCanvas.DisplayEventModeType), myEventView);
                }
            }
            catch (Exception e)
            {

                log.Error("VideoCanvas::VideoCanvas:: exception " + e.Message);

            }
        }

        /// <summary>
        /// Registers layout 0 with no tiles and zero divisions, then ids 1 to 4 as n-by-n grids
        /// where n equals the id, giving 1, 4, 9 and 16 tiles.
        /// </summary>
        private void AddDefaultLayouts()
        {
            try
            {
                //no tile layout
                Layout myLayout = new Layout(0, 0, 0, 0);
                Layouts.Add(0, myLayout);


                //1X1 tiles layout
                myLayout = new Layout(1, 1, 1, 1);
                AddDefLayout(myLayout, 1);
                Layouts.Add(1, myLayout);


                //2X2 tiles layout
                myLayout = new Layout(2, 4, 2, 2);
                AddDefLayout(myLayout, 2);
                Layouts.Add(2, myLayout);

                //3X3 tiles layout
                myLayout = new Layout(3, 9, 3, 3);
                AddDefLayout(myLayout, 3);
                Layouts.Add(3, myLayout);

                //4X4 tiles layout
                myLayout = new Layout(4, 16, 4, 4);
                AddDefLayout(myLayout, 4);
                Layouts.Add(4, myLayout);
            }
            catch (Exception ex)
            {

                log.Error("VideoCanvas::VideoCanvas:: AddDefaultLayouts " + ex.Message);
            }
        }

        /// <summary>
        /// Fills TileOrder row by row with one cell per tile: the index is x + y * division, so
        /// with division 3 the cell at x 2, y 1 gets index 5 and rectangle (2,1,3,2).
        /// </summary>
        private void AddDefLayout(Layout myLayout, short division)
        {
            try
            {
                for (short y = 0; y < division; y++)
                {
                    for (short x = 0; x < division; x++)
                    {
                        short tileID = (short)(x + y * division);
                        myLayout.AddTiles(tileID, new Rectangle(x, y, x + 1, y + 1));
                    }
                }
            }
            catch (Exception ex)
            {

                log.Error("VideoCanvas::VideoCanvas:: AddDefLayout " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the canvas for NewLayoutID: cancels any double-click zoom, repositions and
        /// shows the tiles that fit, creates tiles when the layout grows, moves the selection if it
        /// falls outside the grid, and re-applies the event mode.
        /// </summary>
        private void SwitchLayout(short oldLayoutID, short NewLayoutID)
        {
            // These two lookups sit outside the try, so an unknown layout id throws to the caller
            // instead of being logged.
            Layout currentLayout = Layouts[oldLayoutID];
            Layout NewLayout = Layouts[NewLayoutID];
            doubleClickedPanel = null;
            try
            {
                int XdiffSinze = this.Width / NewLayout.XDevisions;
                int YdiffSinze = this.Height / NewLayout.YDevisions;

                // Existing tiles up to the new tile count are placed and made visible again, which
                // also undoes the Hide calls from a double-click zoom.
                for (short t = 0; t < Math.Min(this.Controls.Count, NewLayout.numberOfTiles); t++)
                {
                    DrawTile(NewLayout, t, t);
                    TilePanel tp = (TilePanel)this.Controls[t];
                    tp.Show();
                    tp.Refresh();

                }
                // New tiles are created only when the target has at least as many tiles as the
                // source; equal counts matter for ClearLayout, which empties Controls and then
                // switches to the same layout so that this loop rebuilds every tile.
                if (currentLayout.numberOfTiles <= NewLayout.numberOfTiles)
                {
                    while (this.Controls.Count < NewLayout.numberOfTiles)
                    {
                        // The index is taken before Controls.Add so it equals the new tile's
                        // position; DrawTile runs after the Add because it only positions tiles
                        // that are already in Controls.
                        short tileNumber = (short)this.Controls.Count;
                        TilePanel t = new TilePanel(this, this.Controls.Count);
                        AddTileEvents(t);
                        t.DisplayPhotoMode = this.DisplayPhotoMode;
                        this.Controls.Add(t);
                        DrawTile(NewLayout, tileNumber, tileNumber);
                    }
                }
                // If the selected tile's id lies beyond the new grid, e.g. id 5 when moving to the
                // 4-tile layout, that tile is deselected and tile 0 becomes selected through
                // SwitchTiles.
                if (selectedTile != null)
                    if (NewLayout.numberOfTiles < selectedTile.id + 1)
                    {
                        selectedTile.SelectedTile = false;
                        SwitchTiles((TilePanel)this.Controls[0]);
                    }
                // Assigning the property to itself runs its setter, which pushes the mode to the
                // tiles created above.
                DisplayEventMode = DisplayEventMode;
                // Set last; SwitchView has usually set it already, but ResizeIfNeeded calls this
                // method directly and relies on this assignment.
                CurrentView = NewLayoutID;
            }
            catch (Exception e)
            {

                log.Error("VideoCanvas:: SwitchLayout::" + e.Message);
            }
        }

        public bool IsViewable()
        {
            return fatherDocumentTask.IsViewable();
        }

        /// <summary>
        /// When AutoResize is on and every tile of the current layout shows something, switches to
        /// the next larger layout and returns true; returns false when auto-resize is off, any tile
        /// is empty, the 4x4 layout is already active, or an exception occurs.
        /// </summary>
        public bool ResizeIfNeeded()
        {
            log.Debug("ResizeIfNeeded entered ");
            try
            {
                if (!this.AutoResize)
                {
                    return false;
                }
                for (short t = 0; t < Layouts[CurrentView].numberOfTiles; t++)
                {
                    if (((TilePanel)this.Controls[t]).TileMode == TilePanel.TileModeType.Empty)
                        return false;
                }
                //if all tiles occupied by camera, try to add another tile in oreder to keep the same size of the tiles
                short minLayout = 100;
                Layout newLayout = null;
                // Finds the layout with the smallest tile count above the current one; minLayout
                // starts at 100, above the largest count of 16. From the 2x2 view (4 tiles) the
                // candidates hold 9 and 16 tiles, so layout 3 is chosen.
                for (short t = 0; t < Layouts.Count; t++)
                {
                    if (Layouts[t].numberOfTiles > Layouts[CurrentView].numberOfTiles)
                        if (minLayout > Layouts[t].numberOfTiles)
                        {
                            minLayout = Layouts[t].numberOfTiles;
                            newLayout = Layouts[t];
                        }
                }
                if (newLayout == null)
                    return false;

                // Calls SwitchLayout directly rather than SwitchView, so oldViewID and the
                // switching guard are left untouched.
                SwitchLayout(CurrentView, newLayout.id);
                return true;
            }
            catch (Exception e)
            {
                log.Error("VideoCanvas:: ResizeIfNeeded::" + e.Message);
                return false;
            }

        }

        /// <summary>
        /// Picks the tile in the current layout with the earliest LastViewDate, breaking ties by
        /// the lower id, then stamps it with the current time so repeated calls rotate through the
        /// tiles. Controls[0] is the default when no tile is older than now; with no tiles at all
        /// the indexer throws and null is returned.
        /// </summary>
        public TilePanel GetOldsetTile()
        {
            TilePanel theOldestTile = null;
            try
            {
                theOldestTile = (TilePanel)this.Controls[0];
                DateTime oldestTime = DateTime.Now;
                Database.DB.log.Debug("TilePanel::GetOldsetTile entered");
                foreach (TilePanel t in this.Controls)
                {
                    // Only tiles whose id falls inside the current layout's tile count qualify, so
                    // tiles beyond that count are never chosen here.
                    if ((t.LastViewDate < oldestTime) && t.id < Layouts[CurrentView].numberOfTiles)
                    {
                        theOldestTile = t;
                        oldestTime = t.LastViewDate;
                    }
                    else if (t.LastViewDate == oldestTime && t.id < theOldestTile.id)
                        theOldestTile = t;
                }
                Database.DB.log.Debug("TilePanel::selectedTile =  " + theOldestTile.id);
                theOldestTile.LastViewDate = DateTime.Now;
            }
            catch (Exception e)
            {
                log.Error("VideoCanvas:: GetOldsetTile::" + e.Message);
            }
            return theOldestTile;
        }
        /// <summary>
        /// tileIndex is 1-based: 1 returns Controls[0], and a value above the tile count returns
        /// null.
        /// </summary>
        public TilePanel GetTileByIndex(int tileIndex)
        {
            if (this.Controls.Count >= tileIndex) return (TilePanel)this.Controls[tileIndex - 1];
            return null;
        }
        /// <summary>
        /// Closes and removes every tile, drops the selection, then rebuilds the same layout, which
        /// creates fresh tiles because the old and new tile counts are equal.
        /// </summary>
        public void ClearLayout()
        {
            try
            {
                this.RemoveAllVideos(null);
                selectedTile = null;
                this.SwitchLayout(this.CurrentView, this.CurrentView);
                if (selectedTile != null)
                {
                    selectedTile.TileMode = TilePanel.TileModeType.Empty;
                    selectedTile.BackColor = Color.Black;
                }

            }
            catch (Exception e)
            {
                log.Error("VideoCanvas:: ClearLayout::" + e.Message);
            }

        }
        /// <summary>
        /// Places control TileNumber into the cell of slot TilePosition; each cell is the canvas
        /// size divided by the divisions, minus one pixel. With a 572x512 canvas in 2x2, cells are
        /// 285x255, so slot 1 (1,0,2,1) gives Left 285, Top 0, Width 285 and Height 255.
        /// </summary>
        private void DrawTile(Layout NewLayout, short TileNumber, short TilePosition)
        {
            try
            {
                int xSize = this.Width / NewLayout.XDevisions - 1;
                int ySize = this.Height / NewLayout.YDevisions - 1;
                // Does nothing for a tile not yet in Controls, which is why SwitchLayout adds a
                // new tile before drawing it.
                if (this.Controls.Count > TileNumber)
                {
                    TilePanel t = (TilePanel)this.Controls[TileNumber];

                    t.Left = NewLayout.TileOrder[TilePosition].X * xSize;
                    t.Top = NewLayout.TileOrder[TilePosition].Y * ySize;
                    t.Width = (NewLayout.TileOrder[TilePosition].Width - NewLayout.TileOrder[TilePosition].X) * xSize;
                    t.Height = (NewLayout.TileOrder[TilePosition].Height - NewLayout.TileOrder[TilePosition].Y) * ySize;
                    t.RedrawImage();
                    t.Invalidate();
                }
            }

            catch (Exception e)
            {
                log.Error("VideoCanvas::DrawTile:: " + e.Message);
            }
        }

        public TilePanel GetSelectedTile()
        {
            return selectedTile;
        }

        /// <summary>
        /// This and the following commands act only on the selected tile and do nothing when no
        /// tile is selected.
        /// </summary>
        public void PlaybackSelected(DateTime startTime)
        {
            if (selectedTile != null)
                selectedTile.Playback(startTime, 1);
        }
        public void PlaybackSelected()
        {
            if (selectedTile != null)
                selectedTile.Playback(1);
        }
        public void PauseSelected()
        {
            if (selectedTile != null)
                selectedTile.Pause();
        }
        public void LiveSelected()
        {
            if (selectedTile != null)
                selectedTile.Live(null);
        }
        public void FastForward()
        {
            if (selectedTile != null)
                selectedTile.FastForward();
        }
        public void Rewind()
        {
            if (selectedTile != null)
                selectedTile.Rewind();
        }
        public void PreviousSequence()
        {
            if (selectedTile != null)
                selectedTile.PreviousSequence();
        }

        public void NextSequence()
        {
            if (selectedTile != null)
                selectedTile.NextSequence();
        }


        public void PTZ_Up()
        {
            if (selectedTile != null)
                selectedTile.PTZ_Up();
        }

        public void PTZ_Down()
        {
            if (selectedTile != null)
                selectedTile.PTZ_Down();
        }

        public void PTZ_Left()
        {
            if (selectedTile != null)
                selectedTile.PTZ_Left();
        }

        public void PTZ_Right()
        {
            if (selectedTile != null)
                selectedTile.PTZ_Right();
        }

        public void PTZ_UpLeft()
        {
            if (selectedTile != null)
                selectedTile.PTZ_UpLeft();
        }

        public void PTZ_UpRight()
        {
            if (selectedTile != null)
                selectedTile.PTZ_UpRight();
        }
        public void PTZ_DownLeft()
        {
            if (selectedTile != null)
                selectedTile.PTZ_DownLeft();
        }

        public void PTZ_DownRight()
        {
            if (selectedTile != null)
                selectedTile.PTZ_DownRight();
        }

        public void Snapshot()
        {
            if (selectedTile != null)
                selectedTile.Snapshot();
        }
        public void PTZ_ZoomIn()
        {
            if (selectedTile != null)
                selectedTile.PTZ_ZoomIn();
        }
        public void PTZ_ZoomOut()
        {
            if (selectedTile != null)
                selectedTile.PTZ_ZoomOut();
        }
        public void GotoPreset(string PresetID)
        {
            if (selectedTile != null)
                selectedTile.GotoPreset(PresetID);
        }

        /// <summary>
        /// While a tile is zoomed, CurrentView is 1, so without this branch Controls[0] would be
        /// stretched instead; the zoomed tile is placed in slot 0 of the 1x1 layout, filling the
        /// canvas less one pixel.
        /// </summary>
        public void RedrawTiles()
        {
            try
            {
                if (doubleClickedPanel != null)
                {
                    DrawTile(Layouts[1], (short)doubleClickedPanel.id, 0);
                }
                else
                {
                    Layout CurrentLayout = Layouts[CurrentView];
                    for (short t = 0; t < CurrentLayout.numberOfTiles; t++)
                    {
                        DrawTile(CurrentLayout, t, t);
                    }
                }

            }
            catch (Exception e)
            {
                log.Error("VideoCanvas::RedrawTiles:: " + e.Message);
            }

        }

        /// <summary>
        /// CurrentView and oldViewID are recorded before the guard, so even a nested call changes
        /// CurrentView. Requesting the current view does no relayout; after a double-click zoom
        /// CurrentView is 1, so switching back to the grid's id runs SwitchLayout(1, id), which
        /// shows and repositions the hidden tiles.
        /// </summary>
        public void SwitchView(short viewID)
        {

            oldViewID = CurrentView;
            CurrentView = viewID;
            if (switching)
                return;
            switching = true;
            try
            {

                if (oldViewID != viewID)
                {
                    this.SwitchLayout(oldViewID, viewID);
                }
                switching = false;

            }
            catch (Exception e)
            {

                log.Error("VideoCanvas::SwitchView:: " + e.Message);
            }
        }

        #region events

        /// <summary>
        /// Wires a new tile's events to the canvas handlers and gives it the current provider and a
        /// single-line border; SwitchLayout calls it once for each tile it creates.
        /// </summary>
        private void AddTileEvents(TilePanel t)
        {
            t.MouseEnter += new EventHandler(t_MouseEnter);
            t.MouseHover += new EventHandler(t_MouseHover);
            t.DragEnter += new DragEventHandler(t_DragEnter);
            t.DragDrop += new DragEventHandler(t_DragDrop);
            t.MouseDoubleClick += new MouseEventHandler(t_MouseDoubleClick);
            t.TileModeChanged += new EventHandler(t_TileModeChanged);
            t.myProvider = myProvider;
            t.TileSelected += new EventHandler(t_TileSelected);
            t.DisplayEventEvent += new TilePanel.DisplayEventDelegate(t_DisplayEventEvent);
            t.BorderStyle = BorderStyle.FixedSingle;
            t.DisplayCardholder += new TilePanel.DisplayCardholerEvent(t_DisplayCardholder);
            t.FullScreen += new EventHandler(t_FullScreen);
        }

        /// <summary>
        /// A tile's full-screen request both enables the FullScreen event and toggles isFullScreen,
        /// whose setter then raises it.
        /// </summary>
        private void t_FullScreen(object sender, EventArgs e)
        {
            enableFullScreen = true;
            isFullScreen = !isFullScreen;
        }

        void t_DisplayEventEvent(EventFields eventInfo)
        {
            DisplayEventEvent(eventInfo);
        }


        /// <summary>
        /// Passes the cardholder id from any tile on to DisplayCardholer subscribers.
        /// </summary>
        void t_DisplayCardholder(int CardholderID)
        {
            DisplayCardholerHandlers(CardholderID);
        }


        void t_TileModeChanged(object sender, EventArgs e)
        {
            CanvasCurrentModeChangedHandler(this, new EventArgs());
        }

        /// <summary>
        /// Tiles report their own selection; the canvas only records it and notifies subscribers
        /// through SwitchTiles.
        /// </summary>
        void t_TileSelected(object sender, EventArgs e)
        {
            TilePanel t = (TilePanel)sender;

            SwitchTiles(t);
        }

        /// <summary>
        /// In multi-tile views (CurrentView 2 and above), zooms the clicked tile to fill the
        /// canvas: every other tile is hidden, the tile is remembered in doubleClickedPanel, and
        /// CurrentView becomes 1, so a second double-click does nothing and RedrawTiles keeps the
        /// zoom on resize.
        /// </summary>
        private void t_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (CurrentView > 1)
                {
                    doubleClickedPanel = (TilePanel)sender;
                    foreach (TilePanel t in this.Controls)
                    {
                        if (t != doubleClickedPanel)
                        {
                            t.Hide();
                        }

                    }
                    doubleClickedPanel.SelectedTile = false;
                    doubleClickedPanel.Top = 0;
                    doubleClickedPanel.Left = 0;
                    doubleClickedPanel.Width = this.Width;
                    doubleClickedPanel.Height = this.Height;
                    CurrentView = 1;
                    doubleClickedPanel.SelectedTile = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("VideoCanvas::t_MouseDoubleClick:: " + ex.Message);
            }

        }

        /// <summary>
        /// A drop on any tile raises TileSwitched with the canvas as sender.
        /// </summary>
        private void t_DragDrop(object sender, DragEventArgs e)
        {

            EventArgs myargs = new EventArgs();
            TileSwitchedHandlers(this, myargs);
        }

        /// <summary>
        /// WinForms raises DragDrop only if DragEnter sets an effect other than None, so every drag
        /// is accepted here.
        /// </summary>
        private void t_DragEnter(object sender, DragEventArgs e)
        {

            e.Effect = DragDropEffects.All;
        }

        private void t_MouseHover(object sender, EventArgs e)
        {
        }

        private void t_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Ignores a repeat of the current tile; otherwise clears the old tile's selection and
        /// mutes it before storing the new tile and raising TileSwitched.
        /// </summary>
        private void SwitchTiles(TilePanel newTile)
        {
            try
            {
                if (selectedTile == null || !selectedTile.Equals(newTile))
                {
                    if (selectedTile != null)
                    {
                        selectedTile.SelectedTile = false;
                        selectedTile.SetMute(true, true);
                    }
                    selectedTile = newTile;
                    EventArgs args = new EventArgs();
                    TileSwitchedHandlers(this, args);
                }
            }
            catch (Exception ex)
            {
                log.Error("VideoCanvas::SwitchTiles:: " + ex.Message);
            }
        }
        /// <summary>
        /// Sets the selection directly, without deselecting or muting the previous tile and without
        /// raising TileSwitched, then asks the owning document task for a full dashboard refresh.
        /// </summary>
        public void UpdateDashboard(TilePanel myselectedTile)
        {
            selectedTile = myselectedTile;
            fatherDocumentTask.FullDashboardUpdate();
        }
        private void t_Click(object sender, EventArgs e)
        {
            MessageBox.Show(e.ToString());
        }

        private void ArrangeTiles()
        {
            int viewNumber = CurrentView;
            int xSize = this.Width;
            int ySize = this.Height;

            try
            {
                if (viewNumber == 1)
                {
                    TilePanel t = (TilePanel)this.Controls[0];
                    t.Left = 10;
                    t.Top = 0;
                    t.Width = xSize;
                    t.Height = ySize;

                }
                else if (viewNumber == 4)
                {
                    //if arranged in shape of 2X2 tiles 
                    xSize = this.Width / 2 - 1;
                    ySize = this.Height / 2 - 1;
                    int tIndex = 0;

                    for (int y = 0; y < 2; y++)
                    {
                        for (int x = 0; x < 2; x++)
                        {
                            TilePanel t = (TilePanel)this.Controls[tIndex];
                            t.Left = x == 0 ? 0 : (xSize * x + 1);
                            t.Top = y == 0 ? 0 : (ySize * y + 1);
                            t.Width = xSize;
                            t.Height = ySize;
                            tIndex++;
                        }
                    }
                }
                else if (viewNumber == 9)
                {
                    xSize = this.Width / 3 - 1;
                    ySize = this.Height / 3 - 1;
                    int tIndex = 0;

                    for (int y = 0; y < 3; y++)
                    {
                        for (int x = 0; x < 3; x++)
                        {
                            TilePanel t = (TilePanel)this.Controls[tIndex];
                            t.Left = x == 0 ? 0 : (xSize * x + 2);
                            t.Top = y == 0 ? 0 : (ySize * y + 2);
                            t.Width = xSize;
                            t.Height = ySize;
                            tIndex++;
                        }
                    }
                }
                else if (viewNumber == 16)
                {
                    //if arranged in shape of 4X4 tiles 
                    xSize = this.Width / 4 - 1;
                    ySize = this.Height / 4 - 1;
                    int tIndex = 0;

                    for (int y = 0; y < 4; y++)
                    {
                        for (int x = 0; x < 4; x++)
                        {
                            TilePanel t = (TilePanel)this.Controls[tIndex];
                            t.Left = x == 0 ? 0 : (xSize * x + 3);
                            t.Top = y == 0 ? 0 : (ySize * y + 3);
                            t.Width = xSize;
                            t.Height = ySize;
                            tIndex++;
                        }
                    }
                }
            }
            catch (Exception e)
            {

                log.Error("VideoCanvas::ArrangeTiles:: " + e.Message);
            }
        }

        /// <summary>
        /// Closes and removes every tile except butThisTile; null removes them all. Walking from
        /// the last index down keeps RemoveAt from shifting tiles that are still to be visited.
        /// </summary>
        public void RemoveAllVideos(TilePanel butThisTile)
        {
            try
            {
                TilePanel t;
                for (int i = this.Controls.Count - 1; i >= 0; i--)
                {
                    t = (TilePanel)this.Controls[i];
                    if (!this.Controls[i].Equals(butThisTile))
                    {
                        t.Close();
                        this.Controls.RemoveAt(i);
                        t.LastViewDate = new DateTime(2000, 01, 01);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("VideoCanvas::RemoveAllVideos:: " + ex.Message);
            }
        }

        /// <summary>
        /// Layout 0 has no tiles and zero divisions, so a resize redraws only while a grid is
        /// active.
        /// </summary>
        private void VideoCanvas_Resize(object sender, EventArgs e)
        {

            if (CurrentView > 0)
                RedrawTiles();
        }

        /// <summary>
        /// Sets mute on the selected tile only; the other tiles keep their current state.
        /// </summary>
        public void Mute(bool enableMute)
        {
            if (selectedTile != null)
            {
                selectedTile.SetMute(enableMute, false);
            }
        }

        public void SetVolume(int volumeLevel)
        {
            if (selectedTile != null)
            {
                selectedTile.SetVolume(volumeLevel);
            }
        }

        #endregion
        /// <summary>
        /// For each tile and event pair, live events open the camera and then move to the PTZ
        /// preset when one is given, and every other type goes to the tile's DisplayEvent. A null
        /// list and null tiles are skipped; the try wraps the whole loop, so an exception from one
        /// tile stops the remaining pairs.
        /// </summary>
        public void DisplayEvent(List<KeyValuePair<TilePanel, EventFields>> panelList)
        {
            try
            {
                if (panelList != null)
                {
                    foreach (KeyValuePair<TilePanel, EventFields> panelPair in panelList)
                    {
                        if (panelPair.Key != null)
                        {
                            if (panelPair.Value.EventType == DocumentTask.EventType.Live)
                            {
                                panelPair.Key.DisplayLiveCamera(panelPair.Value,"");
                                if (panelPair.Value.PTZPreset != "")
                                {
                                    panelPair.Key.GotoPreset(panelPair.Value.PTZPreset);
                                }
                            }
                            else
                                panelPair.Key.DisplayEvent(panelPair.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                log.Error("VideoCanvas::DisplayEvent:: " + e.Message);

            }
        }

        /// <summary>
        /// Only Live tiles get the IO status update; Door tiles pass the outer test but not the
        /// inner one, so they are left unchanged.
        /// </summary>
        public void RefreshIO(List<string> myCams)
        {
            {
                try
                {
                    foreach (Control c in this.Controls)
                    {
                        TilePanel t = (TilePanel)c;
                        if ((t.TileMode == TilePanel.TileModeType.Live) || (t.TileMode == TilePanel.TileModeType.Door))
                        {
                            if (t.TileMode == TilePanel.TileModeType.Live)
                            {
                                t.DisplayIOStatus(myCams);

                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                    log.Error("VideoCanvas::RefreshIO:: " + ex.Message);
                }
            }

        }
        /// <summary>
        /// Uses the same filter as RefreshIO: the IO overlay is added only to tiles in Live mode.
        /// </summary>
        public void RefreshTilesOverlay()
        {
            try
            {
                foreach (Control c in this.Controls)
                {
                    TilePanel t = (TilePanel)c;
                    if ((t.TileMode == TilePanel.TileModeType.Live) || (t.TileMode == TilePanel.TileModeType.Door))
                    {
                        if (t.TileMode == TilePanel.TileModeType.Live)
                        {
                            t.AddIOOverlay();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                log.Error("VideoCanvas::RefreshTilesOverlay:: " + ex.Message);
            }
        }
    }
}
