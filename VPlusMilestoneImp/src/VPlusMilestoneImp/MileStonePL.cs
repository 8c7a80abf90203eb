/*
 * Wraps one Milestone image viewer, its optional audio player and a shared playback controller
 * behind the IVideoPanel interface, so the host can show live or recorded video from one camera
 * inside a container control. AssignUserControlContainer and SetConfiguration must run before
 * AssignCamera, which builds the viewer, wires its events, connects it and switches to live. Time
 * navigation works through SmartClient playback and mode messages sent to the shared playback
 * controller FQID, while PTZ moves are posted to the camera's FQID. Overlay ids are tracked in a
 * dictionary so they can be cleared later, and isLive decides whether unmuted audio starts live or
 * in browse mode.
 */
namespace VPlusMilestoneImp
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using VideoOS.Platform;
    using VideoOS.Platform.Client;
    using VideoOS.Platform.Data;
    using VideoOS.Platform.Messaging;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using VideoPlusInterface;
    using DebuggerSupport;
    using log4net;
    using WindowsFormsApplication1;
    using Message = VideoOS.Platform.Messaging.Message;


    /// <summary>
    /// The playback to use for Milestone. The underlying Milestone framework must be loaded prior to instantiating objects of this class 
    /// </summary>
    internal class MileStonePL : IVideoPanel
    {
        private string myConfiguration;

        /// <summary>
        /// Milestone's image control to diplay the video from an IP camera
        /// </summary>
        ImageViewerControl _imageViewerControl1;

        /// <summary>
        /// The ID of the playback controller
        /// </summary>
        VideoOS.Platform.FQID _playbackControllerFQID = null;

        /// <summary>
        /// Created only in AssignCamera when the provider reports a microphone for the camera;
        /// otherwise it stays null, and Mute and SetVolume then do nothing.
        /// </summary>
        AudioPlayerControl _audioPlayerControl;

        /// <summary>
        /// Set once in the constructor and used to resolve camera, microphone and preset names into
        /// Milestone items and FQIDs.
        /// </summary>
        private MilestoneProvider myprovider;

        /// <summary>
        /// Host container supplied by AssignUserControlContainer; AssignCamera, ResizeVideoScreen
        /// and Close read it, so it must be assigned before any of them runs.
        /// </summary>
        private Control _fatherControl;
        /// <summary>
        /// Raised from the viewer's ClickEvent with the viewer as sender.
        /// </summary>
        public event EventHandler PanelSelected;
        /// <summary>
        /// Raised from the viewer's DoubleClickEvent, not from the WinForms DoubleClick event.
        /// </summary>
        public event EventHandler PanelDoubleClick;
        public event EventHandler MouseOverPictureOverlay;

        /// <summary>
        /// The interface event is implemented explicitly and only adds or removes handlers on the
        /// public EndOfRecordingHandlers delegate field, so both names refer to the same invocation
        /// list.
        /// </summary>
        event EventHandler IVideoPanel.EndOfRecording
        {
            add
            {
                this.EndOfRecordingHandlers += value;
            }
            remove
            {
                this.EndOfRecordingHandlers -= value;
            }
        }

        /// <summary>
        /// Null until SetConfiguration runs; AssignCamera looks keys up in lower case, so
        /// "LiveIndicator" is read as "liveindicator".
        /// </summary>
        private Dictionary<string, string> settings = null;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Tracks overlay ids that have been set on the viewer; key and value are the same id, so
        /// the dictionary serves as a set that RemoveOverlay and RemoveOverlays consult before
        /// clearing.
        /// </summary>
        private Dictionary<int, int> overlayExists = new Dictionary<int, int>();


        /// <summary>
        /// Bounds of the time span covered by the sequence handlers; starting at MaxValue and
        /// MinValue lets the first sequence seen set both ends.
        /// </summary>
        DateTime _startCache = DateTime.MaxValue;
        DateTime _endCache = DateTime.MinValue;
        /// <summary>
        /// Filled only by SequenceRecordingsHandler; SequenceHandler widens the bounds without
        /// adding to this collection.
        /// </summary>
        Collection<SequenceData> _cacheRecordings = new Collection<SequenceData>();
        object _syncState = new object();

        /// <summary>
        /// Kept open after HasSequence returns and closed at the start of the next HasSequence
        /// call.
        /// </summary>
        private VideoOS.Platform.Data.SequenceDataSource _dataSource;

        // Summary:
        //      Occurs when recorded video has beenn totally palayed
        public EventHandler EndOfRecordingHandlers;

        /// <summary>
        /// Starts true; Live sets it to true and both Playback overloads set it to false, and Mute
        /// reads it to choose StartLive or StartBrowse.
        /// </summary>
        private bool isLive = true;

        /// <summary>
        /// The cast throws InvalidCastException if the provider is any INVRProvider other than a
        /// MilestoneProvider.
        /// </summary>
        public MileStonePL(INVRProvider provider)
        {

            myprovider = (MilestoneProvider)provider;
        }


        /// <summary>
        /// Assign the control to where the video stream has to be displayed. It is the  
        /// </summary>
        /// <param name="fatherControl"></param>
        public void AssignUserControlContainer(Control fatherControl)
        {
            // Only stored here; the control must still be a UserControl, because AssignCamera
            // casts it before adding the viewer.
            _fatherControl = fatherControl;
        }


        /// <summary>
        /// Configuration settings. Communinicated by the proider
        /// </summary>
        /// <param name="configuration"></param>
        public void SetConfiguration(Dictionary<string, string> configuration)
        {

            // Keeps a reference to the caller's dictionary, so later changes to it are seen by the
            // next AssignCamera.
            settings = configuration;
        }

        /// <summary>
        /// Assign a particular camera and display the control. Should hide elemnets like camera icon and collapse the controls of the video stream window that are not needed in this embedded version.
        /// </summary>
        /// <param name="CameraName"></param>
        public void AssignCamera(string CameraName)
        {
            Debugger.OutputDebugStringVarArg("MileStonePL::AssignCamera\n");


            // A fresh viewer is generated on each call, while the playback controller below is
            // generated only once and then reused by every viewer and audio player this object
            // creates.
            _imageViewerControl1 = ClientControl.Instance.GenerateImageViewerControl();


            // Any exception in the setup below is reported in a message box and not rethrown, so a
            // failure leaves the panel partly built.
            try
            {

                if (_playbackControllerFQID == null)
                    _playbackControllerFQID = ClientControl.Instance.GeneratePlaybackController();

                //set playback FQID
                _imageViewerControl1.PlaybackControllerFQID = _playbackControllerFQID;

                // The one-pixel offset and the six-pixel reduction keep the viewer inside the
                // container's border; for a 400x300 container the viewer is 394x294 at (1,1).
                _imageViewerControl1.Top = 1;
                _imageViewerControl1.Left = 1;

                _imageViewerControl1.Width = _fatherControl.Width - 6;
                _imageViewerControl1.Height = _fatherControl.Height - 6;
                _imageViewerControl1.EnableVisibleHeader = true;

              
                // Everything in the container is removed before the new viewer is added, so only
                // one viewer is shown at a time.
                _fatherControl.Controls.Clear();

               
                // If the provider cannot resolve the name, the returned item is null and the
                // resulting exception ends up in the catch block.
                _imageViewerControl1.CameraFQID = myprovider.GetFQID(CameraName).FQID;

            


                _imageViewerControl1.EnableVisibleHeader = true;

                // Convert.ToBoolean accepts only "true" or "false" strings (any case); any other
                // value throws and aborts the rest of the setup through the catch block.
                if ( settings != null && settings.ContainsKey( "LiveIndicator".ToLower() ) )
                             _imageViewerControl1.EnableVisibleLiveIndicator =Convert.ToBoolean( settings["LiveIndicator".ToLower()] );



                _imageViewerControl1.EnableMousePtzEmbeddedHandler = true;
                // Add ImageViewerControl to the user interface
                ((UserControl)_fatherControl).Controls.Add(_imageViewerControl1);


                // Handlers are attached before Initialize and Connect so that clicks and image
                // events from the first frames are not missed.
                _imageViewerControl1.ClickEvent += _imageViewerControl1_ClickEvent;
                _imageViewerControl1.DoubleClick += _imageViewerControl1_DoubleClick;
                _imageViewerControl1.DoubleClickEvent += _imageViewerControl1_DoubleClickEvent;
                _imageViewerControl1.MouseMove += _imageViewerControl1_MouseMove;


                _imageViewerControl1.ImageReceivedEvent += _imageViewerControl1_ImageReceivedEvent;
         

                // These later assignments override the earlier EnableMousePtzEmbeddedHandler =
                // true, so the viewer ends up with mouse PTZ turned off.
                _imageViewerControl1.EnableMouseControlledPtz = false;
                _imageViewerControl1.EnableMousePtzEmbeddedHandler = false;


                _imageViewerControl1.EnableLiveStreamInformation = true;         // Required to enable LiveStreamInfomationEvent events

                _imageViewerControl1.EnableNextImageReceivedEvent = true;
                _imageViewerControl1.EnableRecordedImageDisplayedEvent = true;


                // Initialize must follow all property setup and precede Connect, which starts the
                // stream from the assigned camera.
                _imageViewerControl1.Initialize();
                _imageViewerControl1.Connect();

                _imageViewerControl1.Selected = true;

                _imageViewerControl1.RecordedImageReceivedEvent += _imageViewerControl1_RecordedImageReceivedEvent;

                {
                    //create audio player
                    if (myprovider.HasMicrophone(CameraName))
                    {
                        _audioPlayerControl = ClientControl.Instance.GenerateAudioPlayerControl();
                        _fatherControl.Controls.Add(_audioPlayerControl);


                        // The audio player is bound to the same playback controller as the viewer
                        // so that recorded audio follows the same time position as the video.
                        _audioPlayerControl.MicrophoneFQID = myprovider.microphoneID[CameraName].FQID;


                        _audioPlayerControl.PlaybackControllerFQID = _playbackControllerFQID;
                        _audioPlayerControl.Initialize();
                        _audioPlayerControl.Connect();

                        _audioPlayerControl.Volume = 1.0;

                    }
                }
                // Every successful assignment ends in live mode, which also sets isLive to true.
                Live();


            }

            catch (Exception ex)
            {

                // The message box blocks the UI thread until dismissed.
                MessageBox.Show("MilestonePL::AssignCAmera::" + ex.Message);
            }

        }



        void _imageViewerControl1_RecordedImageReceivedEvent(object sender, RecordedImageReceivedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the playback controller's object id as text, or an empty string when no viewer
        /// exists, for example before AssignCamera or after Close.
        /// </summary>
        public string GetPlaybackID()
        {
            if (_imageViewerControl1 != null)
                return _imageViewerControl1.PlaybackControllerFQID.ObjectId.ToString();
            else
                return "";

        }

        void _imageViewerControl1_ImageReceivedEvent(object sender, EventArgs e)
        {
        }

        void _imageViewerControl1_MouseMove(object sender, MouseEventArgs e)
        {
            // Cursor.Position is in screen coordinates, so the 50-pixel test is measured from the
            // screen's left edge, not from the viewer's.
            if (Cursor.Position.X > 50)
                _imageViewerControl1.Cursor = Cursors.Help;
        }
        void _imageViewerControl1_MouseHover(object sender, EventArgs e)
        {
            if (Cursor.Position.X > 50)
                _imageViewerControl1.Cursor = Cursors.Help;
        }


        void _imageViewerControl1_DoubleClickEvent(object sender, EventArgs e)
        {
            // Forwards to host subscribers when any are attached; with none, the double click is
            // ignored.
            if (PanelDoubleClick != null)
                PanelDoubleClick(sender, e);
        }

        void _imageViewerControl1_DoubleClick(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Provided a full path and file name in the file system, one will generate a snapshot. The display has to be suspended second
        /// </summary>
        /// <param name="fullFilenamePath"></param>
        public Boolean SnapShot(String fullFilenamePath)
        {
            // Returns true only when a bitmap was obtained and saved; a null bitmap or any
            // exception from Save yields false, and errors are logged instead of thrown.
            Boolean result = false;
            try
            {
                log.Debug("MilestonePL::SnapShot::Before GetSnapshotBitmap");
                Bitmap bm = GetSnapshotBitmap();
                if (bm != null)
                {
                    log.Debug("MilestonePL::SnapShot::Before Save at:" + fullFilenamePath);
                    // The path must be writable; a missing folder or locked file throws and is
                    // turned into a false result by the catch block.
                    bm.Save(fullFilenamePath);

                    result = true;
                }
                else
                    result = false;



            }

            catch (Exception ex)
            {
                log.Error("MilestonePL::Snapshot::" + ex.Message);

                result = false;

            }
            return result;

        }

        /// <summary>
        /// Once can use directly the bitmap feature fo Milestone.
        /// </summary>
        /// <returns></returns>
        private Bitmap GetSnapshotBitmap()
        {
            // Returns whatever frame the viewer currently shows; any exception, including a null
            // viewer, is logged and converted to null so SnapShot can report false.
            log.Debug("MilestonePL::GetSnapshotBitmap::Entered");

            try
            {
                return _imageViewerControl1.GetCurrentDisplayedImageAsBitmap();
            }

            catch (Exception ex)
            {
                log.Error("MilestonePL::GetSnapshotBitmap::" + ex.Message);

                return null;


            }
        }




        /// <summary>
        /// Detach and close down the viewer
        /// </summary>
        public void Close()
        {
            // Does nothing when no viewer exists, so calling it twice is harmless.
            if (_imageViewerControl1 != null)
            {
                _imageViewerControl1.Close();
                if (_audioPlayerControl != null)
                    _audioPlayerControl.Close();

                // Tracked overlay ids belong to the closed viewer, so they are dropped to keep
                // RemoveOverlay from clearing ids on a later viewer.
                overlayExists.Clear();

                _fatherControl.Controls.Remove(_imageViewerControl1);


                // Nulling the field makes ResizeVideoScreen, GetPlaybackID and RemoveOverlays skip
                // their work until AssignCamera runs again.
                _imageViewerControl1 = null;
            }

        }

        /// <summary>
        /// To be called every time where the main window is resized. It should resize the player window, too.
        /// </summary>
        public void ResizeVideoScreen()
        {
            // Uses the same six-pixel reduction as AssignCamera so the viewer keeps its border
            // after the host resizes.
            if (_imageViewerControl1 != null)
            {


                _imageViewerControl1.Width = _fatherControl.Width - 6;
                _imageViewerControl1.Height = _fatherControl.Height - 6;
            }
        }

        private void _imageViewerControl1_ClickEvent(object sender, EventArgs e)
        {
            if (PanelSelected != null)
                PanelSelected(sender, e);
        }

        /// <summary>
        /// Sends three messages to the shared controller in order: stop any running play, switch to
        /// playback mode, then play forward at the given speed from the controller's current
        /// position.
        /// </summary>
        public void Playback(double speed)
        {
            isLive = false;
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayStop" }), _playbackControllerFQID);

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.System.ModeChangeCommand, Mode.Playback), _playbackControllerFQID);

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayForward", Speed = speed }), _playbackControllerFQID);

        }
        /// <summary>
        /// Stops play, switches to playback mode and jumps to startTime without starting play, so
        /// the frame at that time stays on screen; unlike Playback it leaves isLive as it is.
        /// </summary>
        public void Snapshot(DateTime startTime)
        {
            System.Diagnostics.Debug.WriteLine("Playback " + startTime.ToString() + "\n");
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayStop" }), _playbackControllerFQID);

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.System.ModeChangeCommand, Mode.Playback), _playbackControllerFQID);

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "Goto", DateTime = startTime }), _playbackControllerFQID);




        }

        /// <summary>
        /// Always reports true; it starts forward playback at normal speed from startTime without
        /// checking that a recording exists there.
        /// </summary>
        public bool PlayNextClosest(DateTime startTime)
        {
            Playback(startTime, 1.0);
            return true;
        }
        /// <summary>
        /// Same sequence as Playback(speed) with a Goto to startTime before play starts; the
        /// DoEvents calls let pending Windows messages run between the Goto and PlayForward and
        /// after PlayForward.
        /// </summary>
        public void Playback(DateTime startTime, double speed)
        {
            isLive = false;
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayStop" }), _playbackControllerFQID);

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.System.ModeChangeCommand, Mode.Playback), _playbackControllerFQID);

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "Goto", DateTime = startTime }), _playbackControllerFQID);
            Application.DoEvents();

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayForward", Speed = speed }), _playbackControllerFQID);
            Application.DoEvents();


        }
        /// <summary>
        /// Sends no mode change, so reverse play acts on the controller in whatever mode it is in,
        /// and isLive is not changed.
        /// </summary>
        public void Rewind(double speed)
        {
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayStop" }), _playbackControllerFQID);

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayReverse", Speed = speed }), _playbackControllerFQID);
        }


        /// <summary>
        /// Like Rewind, it only stops and restarts play forward at the new speed, without a mode
        /// change or a Goto.
        /// </summary>
        public void Forward(double speed)
        {
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayStop" }), _playbackControllerFQID);

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayForward", Speed = speed }), _playbackControllerFQID);
        }


        /// <summary>
        /// Asks the controller to jump to the next recorded sequence; PreviousSequence below does
        /// the same backwards.
        /// </summary>
        public void NextSequence()
        {
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "NextSequence" }), _playbackControllerFQID);

        }

        public void PreviousSequence()
        {
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PreviousSequence" }), _playbackControllerFQID);

        }
        public void Pause()
        {
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayStop" }), _playbackControllerFQID);
        }
        /// <summary>
        /// Sets isLive first so a later Mute(false) starts live audio, then stops play and puts the
        /// controller into Mode.Idle.
        /// </summary>
        public void Live()
        {
            isLive = true;
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.SmartClient.PlaybackCommand, new VideoOS.Platform.Messaging.PlaybackCommandData { Command = "PlayStop" }), _playbackControllerFQID);

            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.System.ModeChangeCommand, Mode.Idle), _playbackControllerFQID);
        }


        public void PTZ_Up()
        {

            // PTZ commands are posted to the camera's FQID rather than the playback controller;
            // each PTZ method differs only in the direction string it sends.
            Message msg = new Message("Control.PTZMoveCommand", "Up");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }

        public void PTZ_Down()
        {
            Message msg = new Message("Control.PTZMoveCommand", "Down");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }
        public void PTZ_Left()
        {
            Message msg = new Message("Control.PTZMoveCommand", "Left");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }

        public void PTZ_Right()
        {
            Message msg = new Message("Control.PTZMoveCommand", "Right");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }

        public void PTZ_UpLeft()
        {
            Message msg = new Message("Control.PTZMoveCommand", "UpLeft");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }

        public void PTZ_UpRight()
        {
            Message msg = new Message("Control.PTZMoveCommand", "UpRight");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }

        public void PTZ_DownLeft()
        {
            Message msg = new Message("Control.PTZMoveCommand", "DownLeft");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }
        public void PTZ_DownRight()
        {
            Message msg = new Message("Control.PTZMoveCommand", "DownRight");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }

        public void PTZ_ZoomIn()
        {
            Message msg = new Message("Control.PTZMoveCommand", "ZoomIn");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }

        public void PTZ_ZoomOut()
        {
            Message msg = new Message("Control.PTZMoveCommand", "ZoomOut");
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(msg, _imageViewerControl1.CameraFQID);
        }

        public void PTZ_PresetPosition(Int16 position)
        {
            Message message = new Message(VideoOS.Platform.Messaging.MessageId.Control.TriggerCommand);
        }

        /// <summary>
        /// Resolves the preset through the provider; when it returns null nothing is sent,
        /// otherwise a TriggerCommand is sent to the preset's FQID.
        /// </summary>
        public void GotoPreset(string CameraID, string PresetID)
        {
            FQID fqid = myprovider.GetPresetFQID(CameraID, PresetID);
            if (fqid != null)
            {
                Message message = new Message(VideoOS.Platform.Messaging.MessageId.Control.TriggerCommand);

                VideoOS.Platform.EnvironmentManager.Instance.SendMessage(message, fqid);
            }
        }

        public void OverlayBitmap(Bitmap bitmap, DockStyle VerticalDock, DockStyle horizonalDoc, string overlayID)
        {
            try
            {
                log.Verbose("Before  Convert");
                // Convert.ToInt16 accepts only decimal strings from -32768 to 32767, so "12" gives
                // 12 while "abc" or "40000" throws and is logged by the catch block.
                int oid = Convert.ToInt16(overlayID);
                if (bitmap != null)
                {

                    log.Verbose("Before  ClearOverlay overlayID:" + oid);
                    log.Verbose("Overlay overlayID:" + oid);

                    bool scaleOverlay = false;
                    bool keepAspectRatio = false;
                    log.Debug("Scale OVerlay:" + scaleOverlay.ToString());

                    // The overlay is drawn unscaled at factor 1.0 with no offset, placed by the
                    // two dock values; setting the same id again on the viewer replaces that
                    // overlay.
                    _imageViewerControl1.SetOverlay(
                             bitmap,
                             oid,
                             keepAspectRatio, false, scaleOverlay, 1.0,
                             VerticalDock,
                             horizonalDoc, 0, 0);
                }

                // The id is recorded even when bitmap is null, so RemoveOverlays will later clear
                // it on the viewer as well.
                AddOverlay(oid);
            }
            catch (Exception ex)
            {
                log.Error("OverlayBitmap::" + ex.Message);

            }
        }



        /// <summary>
        /// Passing false keeps RemoveOverlays(int, bool) from removing entries while the dictionary
        /// is being enumerated, which would throw; the whole dictionary is cleared once the loop
        /// ends.
        /// </summary>
        public void RemoveOverlays()
        {
            if (_imageViewerControl1 != null)
            {
                foreach (KeyValuePair<int, int> element in overlayExists)
                {
                    RemoveOverlays(element.Value, false);
                }
                overlayExists.Clear();
            }


        }


        /// <summary>
        /// Ids not in overlayExists are ignored; a non-numeric or out-of-range id throws from
        /// Convert.ToInt16 and, unlike in OverlayBitmap, the exception reaches the caller.
        /// </summary>
        public void RemoveOverlay(string overlayID)
        {
            int oid = Convert.ToInt16(overlayID);
            if (overlayExists.ContainsKey(oid))
            {
                overlayExists.Remove(oid);
                _imageViewerControl1.ClearOverlay(oid);
            }

        }
        /// <summary>
        /// Adding an id that is already tracked is a no-op, so setting the same overlay twice
        /// leaves one entry.
        /// </summary>
        private void AddOverlay(int overlayID)
        {
            log.Verbose("AddOverlay Entered, overlayID:" + overlayID);
            if (!overlayExists.ContainsKey(overlayID))
                overlayExists.Add(overlayID, overlayID);
        }
        /// <summary>
        /// Only clears ids that are tracked; with deleteFromCollection false the entry stays and
        /// the caller removes it.
        /// </summary>
        private void RemoveOverlays(int overlayID, bool deleteFromCollection = true)
        {
            if (overlayExists.ContainsKey(overlayID))
            {
                _imageViewerControl1.ClearOverlay(overlayID);

                if (deleteFromCollection)
                    overlayExists.Remove(overlayID);
            }
        }

        /// <summary>
        /// Fixed values: normal speed 1.0 and a maximum of 16.0; GetForwardValues returns the same
        /// pair.
        /// </summary>
        public void GetRewindValues(ref double mdefaultValue, ref double maxRewind)
        {
            mdefaultValue = 1.0;
            maxRewind = 16.0;
        }
        public void GetForwardValues(ref double defaultValue, ref double max)
        {
            defaultValue = 1.0;
            max = 16.0;
        }


        /// <summary>
        /// Doubles the speed with no upper bound, so 1 becomes 2, 4, 8, 16 and then 32; callers
        /// must compare against the maximum from GetRewindValues or GetForwardValues.
        /// </summary>
        public double IncreaseRewindSpeed(double currentSpeed)
        {

            return currentSpeed * 2.0;
        }
        public double IncreaseForwardSpeed(double currentSpeed)
        {
            return currentSpeed * 2.0;
        }

        /// <summary>
        /// Unmuting also starts the audio stream, live or browse depending on isLive; muting only
        /// sets the flag and does not stop the stream.
        /// </summary>
        public void Mute(Boolean shouldMute)
        {
            if (_audioPlayerControl != null)
            {
                _audioPlayerControl.Mute = shouldMute;

                if (!shouldMute)
                {
                    if (isLive)
                        _audioPlayerControl.StartLive();
                    else
                        _audioPlayerControl.StartBrowse();
                }
            }
        }


        /// <summary>
        /// The float is widened to the double the audio player expects; with no audio player the
        /// call is ignored.
        /// </summary>
        public void SetVolume(float volume)
        {
            if (_audioPlayerControl != null)
                _audioPlayerControl.Volume = volume;
        }

        public bool HasSequence(DateTime ti)
        {
            Boolean reret = false;
            DateTime d = ti;
            // The camera is looked up again through the provider using the viewer's camera object
            // id as a string.
            Item camera = myprovider.GetFQID(_imageViewerControl1.CameraFQID.ObjectId.ToString());


            // Any data source left open by an earlier call is closed before a new one is created,
            // so at most one is held at a time.
            if (_dataSource != null)
            {
                _dataSource.Close();
                _dataSource = null;
            }
            reret = false;
            try
            {
                if (camera != null)
                {

                    _dataSource = new VideoOS.Platform.Data.SequenceDataSource(camera);

                    List<VideoOS.Platform.Data.DataType> types = _dataSource.GetTypes();

                    bool hasMotion = false;
                   
                    bool hasRecording = false;
                    bool hasMotionSeq = false;

                    // Records which sequence types the camera offers; of these flags, only
                    // hasMotion decides whether a query is made below.
                    foreach (DataType dataType in types)
                    {
                        if (dataType.Id == DataType.SequenceTypeGuids.RecordingSequence)
                            hasRecording = true;
                        if (dataType.Id == DataType.SequenceTypeGuids.MotionSequence)
                            hasMotion = true;
                        if (dataType.Id == DataType.SequenceTypeGuids.TimelineMotionDetected)
                            hasMotionSeq = true;
                    }

                    TimeSpan loadInterval = TimeSpan.FromSeconds(5);
                    TimeSpan preLoad = TimeSpan.FromSeconds(-10);


                    // Get sequences when motion sequences are available
                    if (hasMotion)
                    {
                        // The query time is converted to UTC, which shifts a Local or Unspecified
                        // DateTime by the machine's offset and leaves a Utc one unchanged; the
                        // 1-second span with count 5 and the 5-second loadInterval with count 300
                        // bound the query around that time.
                        List<object> result = _dataSource.GetData(d.ToUniversalTime(),TimeSpan.FromSeconds(1), 5,loadInterval, 300);
                        // True is returned when at least one sequence comes back; an empty result,
                        // a camera without motion sequences or a null camera all yield false.
                        if (result.Count>0)
                        {
                            SequenceData rec = (SequenceData)result[0];
                             reret = true;
                        }
                  
                        else
                            reret = false;

                    }
                }
            }


            catch (Exception ex)
            {
                // Errors are shown in a blocking message box and reported as false.
                MessageBox.Show(ex.Message);
                return false;

            }
            return reret;
        }
        /// <summary>
        /// Converts each sequence to local time, clamps an end that lies in the future to now, and
        /// widens _startCache and _endCache; for example, after sequences 10:00–10:05 and
        /// 09:50–10:02 the bounds are 09:50–10:05.
        /// </summary>
        private void SequenceRecordingsHandler(object objects, object syncState)
        {
            SequenceData[] recSequence = objects as SequenceData[];
            foreach (SequenceData sequence in recSequence)
            {
                // Each sequence is cached before its times are adjusted, so the cached item keeps
                // its original UTC times, including an end that may be in the future.
                _cacheRecordings.Add(sequence);
                DateTime start = sequence.EventSequence.StartDateTime.ToLocalTime();

                DateTime end = sequence.EventSequence.EndDateTime.ToLocalTime();
                // A sequence still being recorded can report an end after now; clamping keeps
                // _endCache from pointing into the future.
                if (end > DateTime.Now)
                    end = DateTime.Now;
                if (start < _startCache)
                    _startCache = start;

                if (end > _endCache)
                    _endCache = end;
                System.Diagnostics.Debug.WriteLine("REC:" + start.ToLongTimeString() + "..." + end.ToLongTimeString());
            }

        }

        /// <summary>
        /// Widens the same _startCache and _endCache bounds as SequenceRecordingsHandler, with the
        /// same local-time conversion and clamping, but does not add the sequences to
        /// _cacheRecordings.
        /// </summary>
        private void SequenceHandler(object objects, object syncState)
        {
            SequenceData[] recSequence = objects as SequenceData[];
            foreach (SequenceData sequence in recSequence)
            {

                DateTime start = sequence.EventSequence.StartDateTime.ToLocalTime();

                DateTime end = sequence.EventSequence.EndDateTime.ToLocalTime();
                if (end > DateTime.Now)
                    end = DateTime.Now;
                if (start < _startCache)
                    _startCache = start;

                if (end > _endCache)
                    _endCache = end;
                System.Diagnostics.Debug.WriteLine("Seq:" + start.ToLongTimeString() + "..." + end.ToLongTimeString());
            }


        }



    }
}
