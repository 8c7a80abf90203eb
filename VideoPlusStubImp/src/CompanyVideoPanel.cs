/*
 * Adapts an ActiveX video control to the IVideoPanel contract. It hosts the control inside a
 * caller's UserControl, binds it to a camera looked up through CompanyProvider, and turns panel
 * calls into live view, recorded playback at a speed, snapshots, pan-tilt moves, presets and
 * bitmap overlays; every video call addresses viewport 0. Recorded playback is a small state
 * machine: preparePlayback records the wanted state, seeks, and arms a 1.5-second timer whose
 * handler pauses and then starts autoplay, one step per tick. Overlays are tracked by caller ID in
 * overlayExists and by element slot in usedOverlay, and are placed again whenever the control
 * resizes. AssignUserControlContainer has to run before any call that touches the control,
 * AssignCamera before live, playback or presets, and SetConfiguration before playback, since
 * preparePlayback reads the settings dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using log4net;
using VideoPlusInterface;
using System.Windows.Forms;

using Ocularis;
using AxBralaTia;
using System.Reflection;
using System.Drawing;
using System.Timers;
using System.Threading;

namespace VideoPlusStubImp
{
    /// <summary>
    /// Each instance owns one control, one playback timer and its own overlay bookkeeping; the
    /// event accessors below keep their handler lists in the private delegate fields declared
    /// further down.
    /// </summary>
    class CompanyVideoPanel : IVideoPanel
    {
        /// <summary>
        /// Created by AssignUserControlContainer and null before it; most video methods dereference
        /// it without a check, so that call has to come first.
        /// </summary>
        private AxBralaTia.AxAuga axAuga1;

        /// <summary>
        /// Win32 OLE call that withdraws a window's drop-target registration; it is applied to the
        /// control's handle so the video area takes no drag-and-drop.
        /// </summary>
        [DllImport("ole32.dll")]
        private static extern int RevokeDragDrop(IntPtr hwnd);

        #region Public Events

        /// <summary>
        /// Lock-free accessor. It reads the current delegate, builds the combined list, and stores
        /// it with CompareExchange only if the field still holds the value read. If another thread
        /// changed the field meanwhile, CompareExchange returns that newer value and the loop
        /// retries with it, so no concurrent add is lost. The other three events repeat this
        /// pattern on their own fields.
        /// </summary>
        public event EventHandler PanelSelected
        {
            add
            {
                EventHandler handler = this.panelSelectedHandler;

                EventHandler comparand;

                do
                {
                    comparand = handler;

                    EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);

                    handler = Interlocked.CompareExchange<EventHandler>(ref this.panelSelectedHandler, combined, comparand);
                }
                while ((handler != comparand));
            }
            // Same retry loop using Delegate.Remove; removing a handler that was never added
            // leaves the list as it was, and removing the last one stores null.
            remove
            {
                EventHandler handler = this.panelSelectedHandler;

                EventHandler comparand;

                do
                {
                    comparand = handler;

                    EventHandler remaining = (EventHandler)Delegate.Remove(comparand, value);

                    handler = Interlocked.CompareExchange<EventHandler>(ref this.panelSelectedHandler, remaining, comparand);
                }
                while ((handler != comparand));
            }
        }

        /// <summary>
        /// Same compare-and-swap accessors as PanelSelected, over panelDoubleClickHandler.
        /// </summary>
        public event EventHandler PanelDoubleClick
        {
            add
            {
                EventHandler handler = this.panelDoubleClickHandler;

                EventHandler comparand;

                do
                {
                    comparand = handler;

                    EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);

                    handler = Interlocked.CompareExchange<EventHandler>(ref this.panelDoubleClickHandler, combined, comparand);
                }
                while ((handler != comparand));
            }
            remove
            {
                EventHandler handler = this.panelDoubleClickHandler;

                EventHandler comparand;

                do
                {
                    comparand = handler;

                    EventHandler remaining = (EventHandler)Delegate.Remove(comparand, value);

                    handler = Interlocked.CompareExchange<EventHandler>(ref this.panelDoubleClickHandler, remaining, comparand);
                }
                while ((handler != comparand));
            }
        }

        /// <summary>
        /// Same compare-and-swap accessors, over mouseOverPictureOverlayHandler.
        /// </summary>
        public event EventHandler MouseOverPictureOverlay
        {
            add
            {
                EventHandler handler = this.mouseOverPictureOverlayHandler;

                EventHandler comparand;

                do
                {
                    comparand = handler;

                    EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);

                    handler = Interlocked.CompareExchange<EventHandler>(ref this.mouseOverPictureOverlayHandler, combined, comparand);
                }
                while ((handler != comparand));
            }
            remove
            {
                EventHandler handler = this.mouseOverPictureOverlayHandler;

                EventHandler comparand;

                do
                {
                    comparand = handler;

                    EventHandler remaining = (EventHandler)Delegate.Remove(comparand, value);

                    handler = Interlocked.CompareExchange<EventHandler>(ref this.mouseOverPictureOverlayHandler, remaining, comparand);
                }
                while ((handler != comparand));
            }
        }

        /// <summary>
        /// Same compare-and-swap accessors, over endOfRecordingHandler.
        /// </summary>
        public event EventHandler EndOfRecording
        {
            add
            {
                EventHandler handler = this.endOfRecordingHandler;

                EventHandler comparand;

                do
                {
                    comparand = handler;

                    EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);

                    handler = Interlocked.CompareExchange<EventHandler>(ref this.endOfRecordingHandler, combined, comparand);
                }
                while ((handler != comparand));
            }
            remove
            {
                EventHandler handler = this.endOfRecordingHandler;

                EventHandler comparand;

                do
                {
                    comparand = handler;

                    EventHandler remaining = (EventHandler)Delegate.Remove(comparand, value);

                    handler = Interlocked.CompareExchange<EventHandler>(ref this.endOfRecordingHandler, remaining, comparand);
                }
                while ((handler != comparand));
            }
        }

        #endregion

        /// <summary>
        /// One logger shared by all instances, named after this class by reflecting on the
        /// declaring type of the static initializer.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Null until SetConfiguration; preparePlayback reads the "playbackmargin" key from it.
        /// </summary>
        private Dictionary<string, string> settings = null;

        private bool b_isMute = true;

        private Ocularis.ICamera _camera;

        //playback parameters
        private int frameCount = 0;

        private string myConfiguration;
        /// <summary>
        /// Speed in thousandths as handed to StartAutoplay, for example 1.5 becomes 1500; written
        /// by Playback1 and read by the timer when it starts autoplay.
        /// </summary>
        private short mySpeed = 0;
        /// <summary>
        /// Power-of-two speed kept by SetSpeed; starts at 0.
        /// </summary>
        private double currentSpeed;
        /// <summary>
        /// Preset ID to preset name map for the assigned camera, filled by AssignCamera and read by
        /// GotoPreset.
        /// </summary>
        private Dictionary<string, string> myPresets;

        /// <summary>
        /// Provider taken from the constructor argument; camera lookup and preset loading go
        /// through it.
        /// </summary>
        private CompanyProvider myprovider;
        private int myConnectionID;

        /// <summary>
        /// Playback stages. currentCameraState is where the control is now, and wantedCameraState
        /// is the goal the timer drives toward. PlaybackAfterPlayabck marks a new playback request
        /// that arrives while already playing, which needs a pause and a fresh seek before autoplay
        /// resumes.
        /// </summary>
        enum cameraState
        {
            Empty,
            Live,
            Playback,
            Snapshot,
            Paused,
            Goto,
            PlaybackAfterPlayabck
        };
        cameraState currentCameraState = cameraState.Empty;
        cameraState wantedCameraState = cameraState.Empty;
        enum directionType
        {
            Pause,
            Forward,
            Rewind
        }
        /// <summary>
        /// currentDirection is the latest direction asked for; prevDirection keeps the one before
        /// it, and both are updated by Playback and Pause.
        /// </summary>
        directionType currentDirection = directionType.Pause;
        directionType prevDirection = directionType.Pause;
        System.Timers.Timer PlaybackTimer;
        object waitTillFrame;
        /// <summary>
        /// UTC seek target saved by preparePlayback for the seeks the timer makes on later ticks.
        /// </summary>
        DateTime gotoTime;
        /// <summary>
        /// Parent that receives the control; its size drives ResizeVideoScreen.
        /// </summary>
        Control _fatherControl;

        /// <summary>
        /// Placement record per caller overlay ID: realID is the control element slot currently
        /// showing it, width and height are the size of the single source bitmap, and the two docks
        /// choose the edge or corner.
        /// </summary>
        private class OverlayInfo
        {
            public int realID;
            public int width;
            public int height;
            public DockStyle verticalDock, horizonalDock;
        }
        /// <summary>
        /// In-use flags for control element IDs 0 to 999; the constructor sizes it, overlay code
        /// marks slots, and nothing in this class clears one.
        /// </summary>
        bool[] usedOverlay;
        /// <summary>
        /// Caller overlay ID to its current placement; keys are the parsed caller IDs, not the
        /// element slots.
        /// </summary>
        Dictionary<int, OverlayInfo> overlayExists = new Dictionary<int, OverlayInfo>();
                  
 
        //playback function
        private System.Timers.Timer playTimer;

        /// <summary>
        /// Pan, tilt and zoom commands; DoPreset maps each to a relative direction value, except
        /// the last two, which get no mapping.
        /// </summary>
        enum PS_CMDS { PTZ_MOVE_LEFT, PTZ_MOVE_RIGHT, PTZ_MOVE_UP, PTZ_MOVE_DOWN, PTZ_MOVE_UPLEFT, PTZ_MOVE_UPRIGHT, PTZ_MOVE_DOWNLEFT, PTZ_MOVE_DOWNRIGHT, PTZ_ZOOM_IN, PTZ_ZOOM_OUT, PTZ_ZOOM_ABSOLUTE, PTZ_JOYSTICK }

        //Events

        EventHandler panelSelectedHandler;
        /// <summary>
        /// Backing delegates for the four events, replaced atomically by the accessors and null
        /// when no handler is attached.
        /// </summary>
        EventHandler panelDoubleClickHandler;
        EventHandler mouseOverPictureOverlayHandler;
        EventHandler endOfRecordingHandler;
            
        ~CompanyVideoPanel()
        {
        }

        /// <summary>
        /// CTor works with reference to CompanyProvider.
        /// </summary>
        /// <param name="provider"></param>
        public CompanyVideoPanel(INVRProvider provider, string ConnectionID)
        {
            // Only CompanyProvider is accepted; any other INVRProvider makes this cast throw
            // InvalidCastException.
            myprovider = ((CompanyProvider)provider);
            // The connection string is resolved once into a numeric ID kept for the panel's
            // lifetime.
            myConnectionID = myprovider.GetUserByConnection(ConnectionID);
            usedOverlay=new bool[1000]; //1000 is number of overlays expected to be done
        }

        // Events
        private AutoResetEvent myEvent = new AutoResetEvent(false);



        /// <summary>
        /// Adds panel container inside user control (the main UI)
        /// </summary>
        /// <param name="fatherControl"></param>
        public void AssignUserControlContainer(Control fatherControl)
        {
            _fatherControl = fatherControl;
            videoBox = new PictureBox();
             axAuga1 = new AxAuga();

            // The father control is expected to be a UserControl; its first child, if any, is
            // removed so the new control replaces whatever the panel showed before.
            UserControl uctrls = (UserControl)_fatherControl;
            if (uctrls.Controls.Count > 0)
                uctrls.Controls.RemoveAt(0);
            uctrls.Controls.Add(axAuga1);

            
            // Clicks raise PanelSelected, and resizes place the overlays again.
            axAuga1.MouseClicked += new _IAugaEvents_MouseClickedEventHandler(axAuga1_MouseClicked);
            axAuga1.Resize += new EventHandler(axAuga1_Resize);
            axAuga1.AllowDrop = false;
            
            axAuga1.Init("");
            // Reading Handle makes sure the window exists before its OLE drop registration is
            // withdrawn, so drags onto the video are not accepted.
            RevokeDragDrop(axAuga1.Handle);
            axAuga1.AllowDrop = false;
            axAuga1.Visible = true;
            // Fits the new control inside the father with a 6-pixel margin.
            ResizeVideoScreen();
        }

        private PictureBox videoBox;

        /// <summary>
        /// Docked positions depend on the control size, so each stored overlay is placed again with
        /// its saved size and docks; elements hidden off-view by RemoveOverlays come back into view
        /// here as well.
        /// </summary>
        void axAuga1_Resize(object sender, EventArgs e)
        {
            foreach (KeyValuePair<int, OverlayInfo> overlayInfo in overlayExists)
            {
                int id = overlayInfo.Value.realID;
                int width = overlayInfo.Value.width;
                int height = overlayInfo.Value.height;
                DockStyle verticalDock = overlayInfo.Value.verticalDock;
                DockStyle horizontalDock = overlayInfo.Value.horizonalDock;
                AdjustOverlay(overlayInfo.Value.realID, width, height, verticalDock, horizontalDock);
            }
        }

        void axAuga1_MouseClicked(object sender, _IAugaEvents_MouseClickedEvent e)
        {
            // With no handler attached nothing is raised; handlers get empty arguments and this
            // panel as sender.
            if (panelSelectedHandler != null)
            { 
                this.panelSelectedHandler(this, new EventArgs());
            }

        }

        /// <summary>
        /// Method sets configuration values. A configuration [String,String] entry.
        /// Inside the provider there should be enough information and mapping to provide configuration for each panel
        /// </summary>
        /// <param name="configuration"></param>
        public void SetConfiguration(Dictionary<string, string> configuration)
        {
            settings = configuration;
        }

        /// <summary>
        /// Connects the panel to a defined camera (physical or playback)
        /// </summary>
        /// <param name="CameraName"></param>
        public void AssignCamera(string CameraName)
        {
            string allocationGroup = "";
            string cameraRelativeID = myprovider.GetCameraRelativeID(CameraName,ref allocationGroup);

            // Throws KeyNotFoundException when the provider has no camera under this name.
            _camera = (myprovider.myCamerasID[CameraName]);

            if (axAuga1 != null)
            {
                string camID = _camera.GetID();
                // The control receives the camera object itself under its ID, and the camera's
                // presets are loaded for GotoPreset.
                axAuga1.SetCameraIDispatch(camID, _camera);

                myPresets = myprovider.GetCameraPresets(camID);
            }
         

            // Viewport 0 gets an empty source here; Live and preparePlayback set the live URL
            // later.
            axAuga1.SetViewportSource(0, "");
        }

        /// <summary>
        /// Saves the frame now shown in viewport 0 to the given path. It returns true only when the
        /// control hands back a frame with positive width and height and the save succeeds; a null
        /// frame, a zero size or any exception all give false.
        /// </summary>
        public bool SnapShot(string fullFilenamePath)
        {
            try
            {

                string filename = fullFilenamePath;



                string url = _camera.GetLiveUrl();

                byte[] output = null;
                int width = 0;
                int height = 0;
                // The control returns raw pixel bytes and reports their size through the out
                // parameters.
                output = axAuga1.GetCurrentFrame(0, out width, out height);
                if (output != null)
                {
                    if (width > 0 && height > 0)
                    {
                        // The using block disposes the bitmap once it is saved.
                        using (Bitmap i = GetBitmapRGB(output, width, height))
                        {
                            i.Save(filename);
                            return true;
                        }
                    }
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Copies packed 3-byte-per-pixel rows into a 24-bit bitmap. Source rows are exactly
        /// Width*3 bytes, while GDI+ pads each bitmap row (Stride) to a multiple of 4, so rows are
        /// copied one at a time: for Width 5 each source row is 15 bytes at offset row*15 and lands
        /// at Scan0 + row*16. Bytes go across unchanged, so the source must already be in the
        /// bitmap's in-memory Blue, Green, Red order. An array shorter than Width*3*Height makes
        /// Marshal.Copy throw.
        /// </summary>
        private Bitmap GetBitmapRGB(Byte[] arr, Int32 Width, Int32 Height)
        {
            {
                int height = Height;
                Bitmap returnValue = new Bitmap(Width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                System.Drawing.Imaging.BitmapData bmpData = returnValue.LockBits(new Rectangle(0, 0, Width, height),
                                            System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                // The destination address is computed in long so that row times Stride cannot
                // overflow for tall frames.
                for (int row = 0; row < height; row++)
                    Marshal.Copy(arr, row * Width * 3, new IntPtr(bmpData.Scan0.ToInt64() + (long)row * bmpData.Stride), Width * 3);
                // Unlocking is required before the bitmap can be drawn or saved.
                returnValue.UnlockBits(bmpData);

                return returnValue;
            }
        }

        private Bitmap GetSnapshotBitmap()
        {
            Bitmap rotated = null;
            try
            {
              

                return rotated;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Shuts down the control, takes the first child out of the father control and releases the
        /// provider reference.
        /// </summary>
        public void Close()
        {
            axAuga1.ShutDown();
            UserControl uctrls = (UserControl)_fatherControl;
            if (uctrls.Controls.Count > 0)
                uctrls.Controls.RemoveAt(0);

            myprovider = null;

        }

        /// <summary>
        /// Example: a 640x480 father gives a 634x474 control. Needs both the father and the control
        /// from AssignUserControlContainer.
        /// </summary>
        public void ResizeVideoScreen()
        {
            axAuga1.Width = _fatherControl.Width - 6;
            axAuga1.Height = _fatherControl.Height - 6;
        }

        /// <summary>
        /// Resumes forward autoplay on viewport 0 at speed*1000, for example 2.0 gives 2000. The
        /// value must fit in a short, so speeds up to 32.767 are representable; the maximum of 32
        /// offered by GetForwardValues gives 32000. SetSpeed and the direction fields are updated
        /// first.
        /// </summary>
        public void Playback(double speed)
        {
            bool result = true;
            bool reversedTimeline = false;
            bool availableOnFileSystem = false;
            SetSpeed(speed);
            prevDirection = currentDirection;
            currentDirection = directionType.Forward;

            short autoSpeed=(short)(speed*1000);
            axAuga1.StartAutoplay(0,1,autoSpeed);
        }

        /// <summary>
        /// Moves currentSpeed toward speed in doublings or halvings, starting from 1 when it is 0,
        /// and stops at the first value on the far side. Example: from 0 with speed 3 it goes 1, 2,
        /// 4 and stops at 4; from 4 with speed 1.5 it goes 2, 1 and stops at 1.
        /// </summary>
        private void SetSpeed(double speed)
        {
            uint ucount = 1;
            if (speed > currentSpeed)
                while (speed > currentSpeed)
                {
                    if (currentSpeed == 0) currentSpeed = 1;
                    else
                    currentSpeed *= 2.0;                    
                }
            else
                while (speed < currentSpeed)
                {
                    currentSpeed /= 2.0;
                }
        }

        /// <summary>
        /// Seeks the recording to startTime and leaves it still there. The timer takes it from Goto
        /// to Paused, then seeks again to the saved time, sets the state to Snapshot and stops
        /// ticking. Exceptions are swallowed, so the caller gets no sign of failure.
        /// </summary>
        public void Snapshot(DateTime startTime)
        {
            bool result = false;
            try
            {
                wantedCameraState = cameraState.Snapshot;
                bool useSharp = true;
                preparePlayback(startTime, useSharp);
            }
            catch (Exception)
            {
            }
        }

        public void PlaybackCallBack(int lPlayHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, uint dwUser)
        {
            uint anagmaCallback = 1;
        }

        /// <summary>
        /// Starts playback at normal speed (1, sent as 1000) with true passed for NextClosest;
        /// returns false only if preparing playback threw.
        /// </summary>
        public bool PlayNextClosest(DateTime startTime)
        {
            bool useSharp = true;
            return Playback1(startTime, 1, useSharp);
        }

        /// <summary>
        /// Seeks to startTime and plays at speed; the success flag from Playback1 is not passed on.
        /// </summary>
        public void Playback(DateTime startTime, double speed)
        {
            log.Debug("Plyaback datetime entered");
            bool useSharp = false;
            Playback1(startTime, speed, useSharp);
        }


        /// <summary>
        /// Records Playback as the goal, prepares the seek and the timer, then stores the speed.
        /// mySpeed is written after the timer is armed; the timer first reads it on a later tick,
        /// at least 1.5 seconds on. Any exception, such as settings still null or a camera of
        /// another type, is logged and gives false.
        /// </summary>
        private bool Playback1(DateTime startTime, double speed,bool NextClosest=false,int PrePlaybackInSeconds=0)
        {
            uint res;
            bool ret;
            bool result = true;
            try
            {
                wantedCameraState=cameraState.Playback;

                preparePlayback(startTime,NextClosest);
                mySpeed = (short)(speed * 1000);
            }
            catch (Exception ex)
            {
                log.Error("PLayback1:: expcetion : "+ex.Message);
                result = false;
            }
            return result;

        }

        private void preparePlayback(DateTime startTime, bool NextClosest)
        {
            // Margin in minutes, 15 by default, overridable by the "playbackmargin" setting; a
            // value that is not a whole number in Int16 range makes Convert throw, which the
            // callers catch.
            int playbackMargin = 15;
            if (settings.ContainsKey("playbackmargin"))
                playbackMargin = Convert.ToInt16(settings["playbackmargin"]);

            DateTime sharpTime;
            if (NextClosest)
                sharpTime = System.DateTime.Now;
            else
                sharpTime = startTime.AddMinutes(playbackMargin);

            // ToUniversalTime treats an Unspecified kind as local time; the control is then given
            // UTC date parts.
            startTime = startTime.ToUniversalTime();

            // First preparation only: connect the camera, then point viewport 0 at it.
            if (currentCameraState == cameraState.Empty)
            {
                OCAdapter.OCCamera ocCam = _camera as OCAdapter.OCCamera;


                // Blocks the calling thread, asking for a connection and sleeping one second
                // between checks, with no upper limit. A camera that is not an OCAdapter.OCCamera
                // leaves ocCam null and throws here.
                while (!ocCam.IsConnectedToNVR())
                {
                    ocCam.AsyncConnect();
                    Thread.Sleep(1000);
                }
                
                if (currentCameraState == cameraState.Empty)
                {
                    axAuga1.SetViewportSource(0, _camera.GetLiveUrl());
                    axAuga1.SetCameraIDispatch(_camera.GetID(), _camera);
                }

                // Subscribed on the first preparation only, because the state always leaves Empty
                // further down.
                ocCam.OnCameraStatusChanged += new CameraStatusChange(ocCam_OnCameraStatusChanged);
            }
            // Seek now unless already playing; while playing, the timer pauses first and seeks to
            // gotoTime on a later tick.
            if (currentCameraState != cameraState.Playback)
            {
                Goto(startTime);
            }
            gotoTime = startTime;

            // Created once and reused; Elapsed turns it off at the start of each tick, so it
            // behaves as a one-shot that each step re-arms.
            if (playTimer == null)
            {
                playTimer = new System.Timers.Timer(1500);
                playTimer.Elapsed += new ElapsedEventHandler(playTimer_Elapsed);
                playTimer.Start();
            }
            // First request from Empty, Live or a snapshot: state becomes Goto, tick one pauses
            // (Paused), tick two starts autoplay (Playback), so video runs about 3 seconds after
            // the call.
            if (currentCameraState != wantedCameraState)
            {
              currentCameraState = cameraState.Goto;
              playTimer.Enabled = true;
            }
            else
            {
                // Already playing: tick one pauses, tick two seeks to gotoTime and returns to
                // Goto, tick three starts autoplay and clears the goal to Empty.
                wantedCameraState = cameraState.PlaybackAfterPlayabck;
                playTimer.Enabled = true;
            }
            
        }

        private void Goto(DateTime adate)
        {
            DateTime gotoDate = adate;

            // Each date part is handed to the control separately as a short, for viewport 0.
            axAuga1.Goto(0, (short)gotoDate.Year, (short)gotoDate.Month, (short)gotoDate.Day, (short)gotoDate.Hour, (short)gotoDate.Minute, (short)gotoDate.Second, (short)gotoDate.Millisecond);
        }

        /// <summary>
        /// Takes one step per tick toward wantedCameraState; each step issues one control command
        /// and re-arms the timer only when another step remains.
        /// </summary>
        void playTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            playTimer.Enabled = false;
            if (currentCameraState == cameraState.Goto)
            {

                // After a seek, a playback or snapshot goal pauses the video and waits one more
                // tick.
                if (wantedCameraState == cameraState.Playback || wantedCameraState == cameraState.Snapshot)
                {
                    log.Debug("Pausing..");
                    axAuga1.PauseVideo(0);
                    currentCameraState = cameraState.Paused;
                    playTimer.Enabled = true;
                }
                // Seek done for a restart while playing: autoplay resumes at mySpeed and the
                // sequence ends with the goal cleared.
                if (wantedCameraState == cameraState.PlaybackAfterPlayabck)
                {
                    axAuga1.StartAutoplay(0, 1, (int)mySpeed);
                    wantedCameraState = cameraState.Empty;
                    currentCameraState = cameraState.Playback;
                    playTimer.Enabled = false;
                }
                if (wantedCameraState == cameraState.Playback || wantedCameraState == cameraState.Snapshot)
                    playTimer.Enabled = true;
            }
            else
            {
                if (currentCameraState == cameraState.Paused)
                {
                    // Paused on the way to plain playback: autoplay starts and the timer stays
                    // off.
                    if (wantedCameraState == cameraState.Playback)
                    {
                        axAuga1.StartAutoplay(0, 1, (int)mySpeed);

                        log.Debug("StartAutoplay: Speed " + mySpeed);
                        currentCameraState = cameraState.Playback;
                    }
                    // Restart while playing: seek to the saved time, then one more tick to start
                    // autoplay.
                    if (wantedCameraState == cameraState.PlaybackAfterPlayabck)
                    {
                        Goto(gotoTime);
                        currentCameraState = cameraState.Goto;
                        playTimer.Enabled = true;
                    }
                    // Snapshot: seek again to the saved time and stop; the timer takes no further
                    // action in the Snapshot state.
                    if (wantedCameraState == cameraState.Snapshot)
                    {
                        Goto(gotoTime);
                        log.Debug("Goto: " + gotoTime.ToString());
                        currentCameraState = cameraState.Snapshot;
                        playTimer.Enabled = false;
                        return;
                    }
                }
                // A restart request while playing begins by pausing.
                if (currentCameraState == cameraState.Playback)
                {
                    if (wantedCameraState == cameraState.PlaybackAfterPlayabck)
                    {
                        log.Debug("Pausing..");
                        axAuga1.PauseVideo(0);
                        currentCameraState = cameraState.Paused;
                        playTimer.Enabled = true;

                    }
                }
            }
        }

        void ocCam_OnCameraStatusChanged(ICamera camera, CAMERA_STATUS newstatus)
        {
        }

        /// <summary>
        /// Backward autoplay (direction -1) at speed*1000 as an int; currentSpeed and the direction
        /// fields are left as they are.
        /// </summary>
        public void Rewind(double speed)
        {
            bool result = true;
            bool reversedTimeline = false;

            int intSpeed = (int)(1000 * speed);
            axAuga1.StartAutoplay(0, -1, intSpeed);
        }

        /// <summary>
        /// Same as Rewind with direction 1; unlike Playback(double) it leaves currentSpeed and the
        /// direction fields unchanged.
        /// </summary>
        public void Forward(double speed)
        {
            bool result = true;
            bool reversedTimeline = false;
            int intSpeed = (int)(1000 * speed);
            axAuga1.StartAutoplay(0, 1, intSpeed);
        }

        public void NextSequence()
        {
            
        }

        public void PreviousSequence()
        {
            
        }

        /// <summary>
        /// prevDirection is updated only on a change, so pausing twice keeps the last moving
        /// direction there; the control is paused either way.
        /// </summary>
        public void Pause()
        {
            if (currentDirection != directionType.Pause)
            {
                prevDirection = currentDirection;
                currentDirection = directionType.Pause;
            }
            axAuga1.PauseVideo(0);

            
        }

        /// <summary>
        /// Does nothing until both a camera and a control exist. Browse mode is left before
        /// viewport 0 switches to the live URL, and the Live state makes the next playback request
        /// start with a fresh seek.
        /// </summary>
        public void Live()
        {
            if (_camera != null && axAuga1 != null)
            {
                string url = _camera.GetLiveUrl();
                axAuga1.ExitBrowseMode();
                axAuga1.SetViewportSource(0, url);
                currentCameraState = cameraState.Live;
            }
        }

        /// <summary>
        /// Maps a command to the integer that is cast to PTZRelativeDirection and asks the camera
        /// for a relative move. PTZ_ZOOM_ABSOLUTE and PTZ_JOYSTICK fall to -1 and do nothing.
        /// </summary>
        private void DoPreset(PS_CMDS iCmd)
        {
            int nCmd;
            bool result = false;

            switch (iCmd)
            {
                case PS_CMDS.PTZ_MOVE_LEFT:
                    nCmd = 2;
                    break;
                case PS_CMDS.PTZ_MOVE_RIGHT:
                    nCmd = 3;
                    break;
                case PS_CMDS.PTZ_MOVE_UP:
                    nCmd = 1;
                    break;
                case PS_CMDS.PTZ_MOVE_DOWN:
                    nCmd = 0;
                    break;
                case PS_CMDS.PTZ_MOVE_UPLEFT:
                    nCmd = 5;
                    break;
                case PS_CMDS.PTZ_MOVE_UPRIGHT:
                    nCmd = 6;
                    break;
                case PS_CMDS.PTZ_MOVE_DOWNLEFT:
                    nCmd = 7;
                    break;
                case PS_CMDS.PTZ_MOVE_DOWNRIGHT:
                    nCmd = 8;
                    break;
                case PS_CMDS.PTZ_ZOOM_IN:
                    nCmd = 9;
                    break;
                case PS_CMDS.PTZ_ZOOM_OUT:
                    nCmd = 10;
                    break;
                default:
                    nCmd = -1;
                    break;
            }

            // A camera that does not implement IPTZDevice makes the cast throw
            // InvalidCastException, which is not caught here.
            if (nCmd >= 0)
            {
                try
                {
                    ((IPTZDevice)_camera).SetPanTiltRelative((Ocularis.PTZRelativeDirection)nCmd);
                }
                catch (NotImplementedException)
                {
                    // A NotImplementedException from the camera is shown to the user in a modal
                    // error box rather than passed up.
                    System.Windows.Forms.MessageBox.Show("SetPanTiltRelative() is not implemented for ES cameras.",
                                                         "Function Not Implemented",
                                                         MessageBoxButtons.OK,
                                                         MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Each PTZ_ method from here on passes its own command straight to DoPreset.
        /// </summary>
        public void PTZ_Up()
        {
            DoPreset(PS_CMDS.PTZ_MOVE_UP);
        }

        public void PTZ_Down()
        {
            DoPreset(PS_CMDS.PTZ_MOVE_DOWN);
        }

        public void PTZ_Left()
        {
            DoPreset(PS_CMDS.PTZ_MOVE_LEFT);
        }

        public void PTZ_Right()
        {
            DoPreset(PS_CMDS.PTZ_MOVE_RIGHT);
        }

        public void PTZ_UpLeft()
        {
            DoPreset(PS_CMDS.PTZ_MOVE_UPLEFT);
        }

        public void PTZ_UpRight()
        {
            DoPreset(PS_CMDS.PTZ_MOVE_UPRIGHT);
        }

        public void PTZ_DownLeft()
        {
            DoPreset(PS_CMDS.PTZ_MOVE_DOWNLEFT);
        }

        public void PTZ_DownRight()
        {
            DoPreset(PS_CMDS.PTZ_MOVE_DOWNRIGHT);
        }

        public void PTZ_ZoomIn()
        {
            DoPreset(PS_CMDS.PTZ_ZOOM_IN);
        }

        public void PTZ_ZoomOut()
        {
            DoPreset(PS_CMDS.PTZ_ZOOM_OUT);
        }

        /// <summary>
        /// Looks up the preset name by ID in the map loaded by AssignCamera and selects it on
        /// viewport 0; an unknown ID does nothing, and myPresets is null until AssignCamera has run
        /// with a control.
        /// </summary>
        public void GotoPreset(string CameraID, string PresetID)
        {
            string presetName ="";
            if (myPresets.ContainsKey(PresetID))
            {
                presetName = myPresets[PresetID];
                axAuga1.SelectPresetByName(0,presetName);
            }
        }

        /// <summary>
        /// Guards overlayExists and usedOverlay between OverlayBitmap and RemoveOverlays.
        /// </summary>
        object myLocker = new object();
        /// <summary>
        /// Shows a bitmap as a control element docked to an edge, keyed by the caller's overlayID.
        /// A first call for an ID takes the first free slot at or above the ID; a repeat call moves
        /// the old element off-view and takes the next free slot above it, so the picture is always
        /// drawn into a fresh element. Example: ID "5" with free slots uses element 5, the next
        /// update uses 6, then 7, while the key stays 5. Errors are logged and not rethrown.
        /// </summary>
        public void OverlayBitmap(System.Drawing.Bitmap abitmap,System.Windows.Forms.DockStyle VerticalDock,System.Windows.Forms.DockStyle horizonalDock, string overlayID)
        {
            try
            {
                lock (myLocker)
                {
                    int tempOverlayID;

                    // A non-numeric ID parses to 0.
                    int.TryParse(overlayID, out tempOverlayID);
                    OverlayInfo overlayInfo;
                    int id, width, height;

                    log.Debug("OverlayBitmap overlayID: " + overlayID);
                    if (!overlayExists.ContainsKey(tempOverlayID))
                    {
                        log.Debug("Creting new overlay for id: " + tempOverlayID);
                        overlayInfo = new OverlayInfo();
                        int newID;
                        // Scans up to slot 999; if none is free the index reaches 1000, and
                        // marking that slot further down throws, which the catch logs.
                        for (newID = tempOverlayID; newID < 1000 && usedOverlay[newID]; newID++) ;
                        overlayInfo.realID = newID;
                        overlayInfo.verticalDock = VerticalDock;
                        overlayInfo.horizonalDock = horizonalDock;
                        id = tempOverlayID;
                        tempOverlayID = newID;
                        
                    }
                    else
                    {
                        overlayInfo = overlayExists[tempOverlayID];
                        id = overlayInfo.realID;

                        // Moving an element to (Width, -Height) puts it outside the visible area;
                        // this is how overlays are hidden.
                        axAuga1.SetElementPixelPos(id, axAuga1.Width, -axAuga1.Height);
                        usedOverlay[id] = true;
                        int freeID;
                        // Searches past the old slot, which stays marked in use; reaching slot
                        // 1000 throws on the array access and ends in the catch.
                        for (freeID = id + 1; usedOverlay[freeID] && freeID < 1000; freeID++) ;
                        log.Debug("Found available slot: " + freeID);
                        log.Debug("Remove from overlayExists " + tempOverlayID);
                        // The entry is removed here and added again under the same key further
                        // down, with its new slot.
                        overlayExists.Remove(tempOverlayID);
                        overlayInfo.realID = freeID;
                        overlayInfo.horizonalDock=horizonalDock;
                        overlayInfo.verticalDock=VerticalDock;
                        log.Debug("Adding to overlayExists id: " + tempOverlayID);
                        id = tempOverlayID;
                        tempOverlayID=freeID;
                    }
                    Bitmap bitmap = abitmap;
                    Bitmap bitmap2 = new Bitmap(abitmap);
                    // A strip three times as wide holds the bitmap followed by two copies: a
                    // 100x20 bitmap gives a 300x20 image. The stored width stays the single-bitmap
                    // 100, which AdjustOverlay uses for placement.
                    Bitmap bitmap3 = new Bitmap(abitmap.Width*3,abitmap.Height);
                    using (Graphics bitmap4 = Graphics.FromImage(bitmap3)) { 
                    bitmap4.DrawImage(bitmap,0,0);
                    bitmap4.DrawImage(bitmap2, bitmap.Width,0);
                    bitmap4.DrawImage(bitmap2, bitmap.Width*2,0);
                    };
                    
                    
                    overlayInfo.width = bitmap.Width;
                    overlayInfo.height = bitmap.Height;
                    log.Debug("Adding to overlayExists id: " + id);
                    overlayExists.Add(id,overlayInfo);
                    // The strip passes through a fixed relative file, resolved against the working
                    // directory and overwritten on every call; the lock keeps two calls from using
                    // it at once.
                    bitmap3.Save("temp.png");
                    log.Debug("creatingElemnt ID: " + tempOverlayID);
                    // The element is created under the slot ID, then its slot is marked used
                    // before it is docked.
                    axAuga1.CreateElement(tempOverlayID, "temp.png");
                    usedOverlay[tempOverlayID] = true;
                    AdjustOverlay(tempOverlayID, overlayInfo.width, overlayInfo.height, overlayInfo.verticalDock, overlayInfo.horizonalDock);
                }
            }
            catch (Exception ex)
            {
                log.Error("ZaldaliaViddeoPanelImp::OverlayBitmap " + ex.Message);
            }
        }

        /// <summary>
        /// Places element id by its docks: Top puts it at y 0 and any other vertical value at the
        /// bottom edge; Left, Right and Fill or None set x to the left edge, right edge or centre,
        /// and other horizontal values leave x at 0. Example: a 634x474 control and a 100x20
        /// overlay docked Bottom and Right land at (534, 454); with None it is centred at x 267.
        /// </summary>
        private void AdjustOverlay(int id, int width, int Height,DockStyle vertical,DockStyle horizontal)
        {
            int X=0;
            int Y=0;
            
            Y  = vertical ==DockStyle.Top?0:axAuga1.Height-Height;
            switch (horizontal)
            {
                case DockStyle.Left:
                    X = 0;
                    break;
                case DockStyle.Right:
                    X = axAuga1.Width - width;
                    break;
                case DockStyle.Fill:
                case DockStyle.None:
                    X = (axAuga1.Width - width)/2;
                    break;
            }
            axAuga1.SetElementPixelPos(id,X, Y);
        }

        /// <summary>
        /// Hides every overlay by moving it off-view; the entries stay in overlayExists, so a later
        /// resize or a repeat OverlayBitmap with the same ID brings them back.
        /// </summary>
        public void RemoveOverlays()
        {
            lock (myLocker)
            {
                foreach (KeyValuePair<int, OverlayInfo> info in overlayExists)
                {
                    axAuga1.SetElementPixelPos(info.Value.realID, axAuga1.Width, -axAuga1.Height);
                }
            }
        }

        /// <summary>
        /// Fixed range: default 1, maximum 32; doubling from 1 with IncreaseRewindSpeed reaches 32
        /// in five steps.
        /// </summary>
        public void GetRewindValues(ref double mdefaultValue, ref double maxRewind)
        {
            mdefaultValue = 1;
            maxRewind = 32;
        }

        public void GetForwardValues(ref double defaultValue, ref double max)
        {
            defaultValue = 1;
            max = 32;
        }

        /// <summary>
        /// Doubles the given speed; no cap is applied here.
        /// </summary>
        public double IncreaseRewindSpeed(double currentSpeed)
        {
            return currentSpeed * 2;
        }

        public double IncreaseForwardSpeed(double currentSpeed)
        {
            return currentSpeed * 2;
        }

        /// <summary>
        /// Reports whether the camera has any recorded clip in the UTC hour or hours around time.
        /// The start is cut back to the hour and the end pushed to the next hour boundary, both
        /// turned into whole hours since 1970 UTC, and each hour index between them is queried
        /// until one has clips. Example: 10:25:40 gives 10:00 to 11:00, one hour; 10:59:30 becomes
        /// 11:00:00 after the seconds step and then gains 60 minutes to 12:00, so hours 10 and 11
        /// are both checked.
        /// </summary>
        public bool HasSequence(DateTime time)
        {
            string xml = "";
            time = time.ToUniversalTime();
            List<ITimelineClip> alist = new List<ITimelineClip>();
            DateTime tempStart = time;
            DateTime tempEnd = time;
            int seconds = tempStart.Second;
            int minutes = tempStart.Minute;
            tempStart = tempStart.AddSeconds(-seconds);
            tempStart = tempStart.AddMinutes(-minutes);
            seconds = tempEnd.Second;
            tempEnd = tempEnd.AddSeconds(60 - seconds);
            minutes = tempEnd.Minute;
            tempEnd = tempEnd.AddMinutes(60 - minutes);
            Int64 hourStart, hourEnd, i;
            // Casting TotalHours to Int64 drops the fraction, so leftover milliseconds do not
            // change the hour index.
            hourStart = (Int64)(tempStart - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalHours;
            hourEnd = (Int64)(tempEnd - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalHours;
            bool hasTimeline = false;
            for (i = hourStart; i < hourEnd && hasTimeline == false; i++)
            {
                OCAdapter.OCCamera tempCamera = _camera as OCAdapter.OCCamera;

                // Waits one second at a time until timeline data for that hour is available, with
                // no upper limit, blocking the calling thread.
                while (tempCamera.GetTimelineInfo(i) == null)
                {
                    Thread.Sleep(1000);
                }
                ITimelineInfo tInfo = tempCamera.GetTimelineInfo(i);
                hasTimeline = hasTimeline || tInfo.ClipCount() > 0;


            }
            return hasTimeline;
        }

        public void SetVolume(float value)
        {
            value = 65535 * value;
            ushort newValue = (ushort)value;
        }

        public void Mute(bool b_Mute)
        {
        }


        public string GetPlaybackID()
        {
            return "";
        }


        /// <summary>
        /// Hides one overlay by its caller ID, parsed as in OverlayBitmap so a non-numeric ID means
        /// 0; the entry stays in overlayExists, and an unknown ID does nothing.
        /// </summary>
        public void RemoveOverlay(string id)
        {
            int iid;
            int.TryParse(id, out iid);
            
            if (overlayExists.ContainsKey(iid))
                    axAuga1.SetElementPixelPos(overlayExists[iid].realID,0, -axAuga1.Width);
        }
    }
}
