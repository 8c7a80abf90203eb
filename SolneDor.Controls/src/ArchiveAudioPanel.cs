/*
 * Plays archived audio for one audio source as a shared panel in an archive grid. SetAudio
 * releases the previous source, loads the new entity, opens a playback-only media agent, applies
 * that source's volume and mute settings, and registers the panel with the grid object manager.
 * Frames from the agent arrive in OnNewImage, which strips the audio header, hands the payload to
 * the sound player and positions it at the panel's time. Sound player tick and end events update
 * the position and raise TimeChanged. Boolean flags make each register and deregister call happen
 * once, and a selection made before registration is held until registration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Entities;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.BusinessLogic.Camera;
using SolneDor.Controls.Archive;

namespace SolneDor.Controls
{
    public class ArchiveAudioPanel : LayerImpl, ArchiveGridObject
    {
        #region Fields
        private readonly Logger Log = LoggerFactory.GetLogger(typeof(ArchiveAudioPanel));

        /// <summary>
        /// The one shared instance, created by GetInstance; InitSoundPlayer and FireTimeChanged
        /// refer to it directly.
        /// </summary>
        private static ArchiveAudioPanel AudioPanel;
        private SoundPlayer SoundPlayer;
        private float Speed = 1.0F;
        private MediaAgent Camera;
        private AudioSourceEntity AudioEntity;
        private AudioSettings Settings;
        /// <summary>
        /// SaveAs resets this event, and OnNewImage sets it only after a frame has been handed to
        /// the sound player. Frames rejected by an early return leave it unset, so SaveAs then
        /// waits the full timeout.
        /// </summary>
        private readonly ManualResetEvent ImageEvent = new ManualResetEvent(false);
        /// <summary>
        /// Current playback position reported through Time; written by Goto and by the sound
        /// player's tick and end events.
        /// </summary>
        private long AudioActualTime;
        /// <summary>
        /// Timestamp of the last frame received, passed to the sound player as the start time of
        /// the data it loads.
        /// </summary>
        private long AudioStartTime;
        private bool ObjSelected;
        /// <summary>
        /// Tracks whether GridObjectManager.Register has been called, so Register and Deregister
        /// each run once.
        /// </summary>
        private bool ArchivePanelRegistered;
        private bool ArchivePanelRegisterSelected;
        /// <summary>
        /// Set when selection is requested before the panel is registered; SetArchivePanelRegister
        /// applies it on the next registration.
        /// </summary>
        private bool ArchivePanelNeedsToBeRegisterSelected;
        /// <summary>
        /// True while SaveAs is reading a frame, so OnNewImage loads the data without calling
        /// RunAt.
        /// </summary>
        private bool ReadFrameFromExport;

        /// <summary>
        /// Restrictions are only stored and reported here; nothing in this class applies them to
        /// playback.
        /// </summary>
        private readonly List<ArchiveRestriction> Restrictions = new List<ArchiveRestriction>();
        #endregion Fields

        public bool HardSynchronisation { get; set; }

        /// <summary>
        /// Private constructor, so instances come only from GetInstance.
        /// </summary>
        private ArchiveAudioPanel()
            : base(new GridLayer(new HeavyweightEntity()))
        {
        }

        /// <summary>
        /// Later calls return the existing panel and ignore lazyInit. When lazyInit is true, the
        /// sound player is created on a task, so SoundPlayer can still be null after this returns;
        /// the null checks elsewhere cover that gap.
        /// </summary>
        public static ArchiveAudioPanel GetInstance(bool lazyInit)
        {
            if (AudioPanel == null)
            {
                AudioPanel = new ArchiveAudioPanel();
                AudioPanel.Init(new HeavyweightEntity());

                // Sets up an empty audio source, which leaves AudioEntity non-null for ObjSelect
                // and ObjDeselect. SoundPlayer is not created yet, so Close is skipped here.
                AudioPanel.MyInit(Guid.Empty, 0);

                if (lazyInit)
                    Task.Factory.StartNew(AudioPanel.InitSoundPlayer);
                else
                    AudioPanel.InitSoundPlayer();
            }

            return AudioPanel;
        }

        public override void Dispose()
        {
            DisposeCamera();

            if (Settings != null)
                Settings.AudioChangedEvent -= OnAudioSettingsChanged;

            Settings = null;

            base.Dispose();
        }

        /// <summary>
        /// Selected registration is removed before plain registration. The empty replacement entity
        /// makes CameraID read 0 rather than -1.
        /// </summary>
        private void DisposeCamera()
        {
            SetArchivePanelRegisterSelected(false);
            SetArchivePanelRegister(false);

            if (Camera != null)
            {
                Camera.Dispose();
                Camera = null;
                AudioEntity = new AudioSourceEntity();
            }
        }

        /// <summary>
        /// Runs once from MyInit to apply the stored settings, then on every settings change. The
        /// Volume and Mute setters write to Settings, so their values reach the player through this
        /// handler.
        /// </summary>
        private void OnAudioSettingsChanged()
        {
            if (Log.IsDebugEnabled())
                Log.Debug("onAudioSettingsChanged", $"new settings: {Settings.Mute}, {Settings.Volume}, current settings {(this as ArchiveGridObject).Mute}, {(this as ArchiveGridObject).Volume}");
            SetSoundPlayerMute(Settings.Mute);
            SetSoundPlayerVolume(Settings.Volume);
        }

        private void InitSoundPlayer()
        {
            SoundPlayer = SoundPlayer.GetInstance();
            SoundPlayer.Init();
            // The handlers belong to the shared instance, which is this panel.
            SoundPlayer.OnAudioEnd += AudioPanel.SoundPlayer_OnAudioEnd;
            SoundPlayer.OnAudioTick += AudioPanel.OnAudioTick;
        }

        /// <summary>
        /// Each call first tears down the previous source. An id of zero or less leaves the panel
        /// empty, deselected and unregistered; MyDispose uses this path. A failed entity lookup
        /// returns that error and leaves the empty entity that DisposeCamera set. If the media
        /// agent cannot be created, the result is still OK.
        /// </summary>
        private Error MyInit(Guid installationId, long id)
        {
            DisposeCamera();

            if (SoundPlayer != null)
                SoundPlayer.Close();

            if (Settings != null)
                Settings.AudioChangedEvent -= OnAudioSettingsChanged;

            Settings = null;

            AudioSourceEntity audioSourceEntity;

            if (id <= 0)
            {
                audioSourceEntity = new AudioSourceEntity();
                audioSourceEntity.ID = 0;
                audioSourceEntity.Name = "";
            }
            else
            {
                var audioSourceEntityResult = InstallationManager.GetInstance()
                                                      .GetInstallation(installationId)
                                                      .EntityAgent.GetHeavyweightEntityByID<AudioSourceEntity>(id);

                if (audioSourceEntityResult.Result != Error.OK)
                    return audioSourceEntityResult.Result;
                audioSourceEntity = audioSourceEntityResult.ReturnValue;
            }

            AudioEntity = audioSourceEntity;

            if (AudioEntity.ID == 0)
            {
                ObjDeselect();
                SetArchivePanelRegisterSelected(false);
                SetArchivePanelRegister(false);
                return Error.OK;
            }

            Camera = CameraAgent.CreateInstance(AudioEntity);

            if (Camera == null)
            {
                Log.Warn("myInit", "error initializing Audio-GetInstance");
                return Error.OK;
            }

            try
            {
                Camera.NewMediaFrameEvent += OnNewImage;
                var error = Camera.Init(StreamMode.PlaybackOnly);
                Log.Warn("myInit", "Error Intializing Camera: " + error);
            }
            catch (Exception ex)
            {
                Log.Warn("myInit", " exception initializing Audio-Init: " + ex.Message);
                return Error.Unknown;
            }

            Settings = AudioSettings.GetSettings(AudioEntity.ID);
            Settings.AudioChangedEvent += OnAudioSettingsChanged;
            OnAudioSettingsChanged();

            // AudioStartTime is reset to 0 and a one-byte MP3 buffer is loaded until the first
            // frame supplies a real timestamp.
            AudioStartTime = 0;
            var tmp = new byte[1];
            if (SoundPlayer != null)
                SoundPlayer.LoadByteArray(tmp, AudioHeader.AUDIO_FRAME_SUB_TYPE.MP3_AUDIO, AudioStartTime);

            // Selecting the panel here calls SetArchivePanelRegisterSelected before registration,
            // so the request is held in ArchivePanelNeedsToBeRegisterSelected. The next line
            // applies it; the check after that is then a no-op.
            SetSelectedState();
            SetArchivePanelRegister(true);
            if (ObjSelected)
                SetArchivePanelRegisterSelected(true);

            return Error.OK;
        }

        public Error SetAudio(Guid installationId, long id)
        {
            return MyInit(installationId, id);
        }

        public void Init()
        {
        }

        public void MyDispose()
        {
            MyInit(Guid.Empty, 0);
        }

        /// <summary>
        /// Returns Unknown if there is no sound player. Otherwise it asks the agent for a frame
        /// near the current time and waits up to 30 seconds for OnNewImage to load it. It then
        /// saves whatever the player holds, even if the wait timed out. Any exception becomes
        /// PlatformError.
        /// </summary>
        public Error SaveAs(string filename)
        {
            var error = Error.Unknown;
            if (SoundPlayer != null)
            {
                try
                {
                    ReadFrameFromExport = true;
                    ImageEvent.Reset();
                    var result = Camera.ReadFrame(GotoMode.PrevIFrame, (this as ArchiveGridObject).Time + 1);
                    if (result.Error != Error.OK)
                        Log.Warn("SaveAs", " Error reading Frame: " + result.Error);
                    ImageEvent.WaitOne(TimeSpan.FromSeconds(30));
                    ReadFrameFromExport = false;
                    error = SoundPlayer.SaveAs(filename);
                }
                catch (Exception ex)
                {
                    error = new Error(ErrorCode.PlatformError);
                    Log.Info("SaveAs", $"Cannot save to {filename}: {ex.GetType().Name} ({ex.Message})");
                }
                finally
                {
                    ReadFrameFromExport = false;
                }
            }
            return error;
        }

        /// <summary>
        /// Frame layout: a 4-byte marker, a 4-byte header length, the header, then the payload. For
        /// example, a 100-byte frame with a 20-byte header has its payload at offset 28, 72 bytes
        /// long. AudioStartTime is updated before the frame-type check, so non-audio frames also
        /// move it.
        /// </summary>
        private void OnNewImage(MediaFrame frame)
        {
            Log.Debug("OnNewImage", "Audio " + frame);
            if (SoundPlayer == null)
                return;
            if (frame.Result != Error.OK)
            {
                Log.Debug("OnNewImage", "Audio OnNewImage: Error: " + frame.Result);
                return;
            }
            AudioStartTime = frame.TimeStamp;
            if (frame.FrameType != FrameType.AudioData)
                return;
            var audioData = frame.FrameData as byte[];
            if (audioData == null || audioData.Length < 8)
            {
                Log.Error("OnNewImage", "audioData too short for AUDIO_HEADER_BEGIN");
                return;
            }
            if (ByteArraySerializer.ReadInt4(audioData, 0) != -1599029040)
            {
                Log.Error("OnNewImage", "audioData without AUDIO_HEADER_BEGIN");
                return;
            }
            var sizeOfAudioHeader = ByteArraySerializer.ReadInt4(audioData, 4);
            // Rejects a negative length or a header longer than the bytes after the first 8. The
            // payload may be zero bytes long.
            if (sizeOfAudioHeader < 0 || sizeOfAudioHeader > audioData.Length - 8)
            {
                Log.Error("OnNewImage", "audioData with invalid audioHeader size: " + sizeOfAudioHeader);
                return;
            }
            var audioHeaderByteArray = new byte[sizeOfAudioHeader];
            Array.Copy(audioData, 8, audioHeaderByteArray, 0, sizeOfAudioHeader);
            var audioHeader = AudioHeader.LoadFromByteArray(audioHeaderByteArray);
            if (!audioHeader.Initialized)
            {
                Log.Error("OnNewImage", "audioData with invalid audioHeader");
                return;
            }
            var dataStart = 8 + sizeOfAudioHeader;
            var dataLength = audioData.Length - dataStart;
            var data = new byte[dataLength];
            Array.Copy(audioData, dataStart, data, 0, dataLength);
            switch (audioHeader.AudioType)
            {
                case AudioHeader.AUDIO_FRAME_SUB_TYPE.MP3_AUDIO:
                    SoundPlayer.LoadByteArray(data, audioHeader.AudioType, AudioStartTime);
                    break;
                case AudioHeader.AUDIO_FRAME_SUB_TYPE.MP3_INFOS:
                    // MP3 info blocks are loaded with the extra flag set; unlisted subtypes are
                    // skipped but still reach RunAt and the event below.
                    SoundPlayer.LoadByteArray(data, audioHeader.AudioType, AudioStartTime, true);
                    break;
                case AudioHeader.AUDIO_FRAME_SUB_TYPE.PCM_AUDIO:
                case AudioHeader.AUDIO_FRAME_SUB_TYPE.PCM_AUDIO_8000:
                    SoundPlayer.LoadByteArray(data, audioHeader.AudioType, AudioStartTime);
                    break;
            }

            if (!ReadFrameFromExport)
                SoundPlayer.RunAt((this as ArchiveGridObject).Time);

            ImageEvent.Set();
        }

        /// <summary>
        /// Records the player's position even when the panel is not selected, but reports it only
        /// when selected.
        /// </summary>
        private void SoundPlayer_OnAudioEnd(object sender, AudioEventArgs e)
        {
            if (Log.IsDebugEnabled())
                Log.Debug("SoundPlayer_OnAudioEnd", "ArchiveAudio: OnAudioEnd");

            if (GridObjectManager == null)
                return;
            if (SoundPlayer == null)
                return;
            AudioActualTime = SoundPlayer.CurrentTime;
            if (ObjSelected)
            {
                if (TimeChanged != null)
                    TimeChanged((this as ArchiveGridObject), AudioActualTime);
            }
        }

        /// <summary>
        /// Unlike the end event, the position is stored only while the panel is selected.
        /// </summary>
        private void OnAudioTick(object sender, AudioEventArgs e)
        {
            if (Log.IsDebugEnabled())
                Log.Debug("soundPlayer_OnAudioTick", "ArchiveAudio: OnAudioTick: " + e.Time.LongToDateTime().ToString("hh:mm:ss fff") + " now is " + DateTime.Now.ToString("hh:mm:ss fff"));

            if (GridObjectManager == null)
                return;
            if (SoundPlayer == null)
                return;

            if (ObjSelected)
            {
                AudioActualTime = SoundPlayer.CurrentTime;
                FireTimeChanged();
            }
        }

        /// <summary>
        /// ObjSelect calls back into this method, but the inner call's ObjSelect returns false, so
        /// the layer and grid events fire once, from the outer call.
        /// </summary>
        private void SetSelectedState()
        {
            if (ObjSelect())
            {
                FireLayerSelected();
                FireGridObjectSelect(AudioEntity);
            }
        }

        public override void LayerDeselect()
        {
            ObjDeselect();
            base.LayerDeselect();
        }

        /// <summary>
        /// Returns true only on a change from unselected to selected. Registration as selected
        /// happens only for a real source, an ID above 0.
        /// </summary>
        private bool ObjSelect()
        {
            if (ObjSelected)
                return false;
            ObjSelected = true;
            SetSelectedState();
            if (AudioEntity.ID > 0)
                SetArchivePanelRegisterSelected(true);
            return true;
        }

        private void ObjDeselect()
        {
            if (!ObjSelected)
                return;
            ObjSelected = false;
            if (AudioEntity.ID > 0)
                SetArchivePanelRegisterSelected(false);
        }

        /// <summary>
        /// With no GridObjectManager, nothing changes and the flags stay as they are, so a later
        /// call can still register.
        /// </summary>
        public void SetArchivePanelRegister(bool mode)
        {
            if (Log.IsDebugEnabled())
                Log.Debug("setArchivePanelRegister", $"Camera = {Camera}, mode = {mode}");
            if (GridObjectManager == null)
                return;
            if (mode)
            {
                if (!ArchivePanelRegistered)
                {
                    ArchivePanelRegistered = true;
                    GridObjectManager.Register(this);
                    if (ArchivePanelNeedsToBeRegisterSelected)
                    {
                        ArchivePanelNeedsToBeRegisterSelected = false;
                        SetArchivePanelRegisterSelected(true);
                    }
                }
            }
            else
            {
                if (ArchivePanelRegistered)
                {
                    ArchivePanelRegistered = false;
                    GridObjectManager.Deregister(this);
                }
            }
        }

        /// <summary>
        /// A selection request made while unregistered is deferred instead of being sent to the
        /// manager.
        /// </summary>
        private void SetArchivePanelRegisterSelected(bool mode)
        {
            if (Log.IsDebugEnabled())
                Log.Debug("setArchivePanelRegisterSelected", $"Camera = {Camera}, mode = {mode}");
            if (GridObjectManager == null)
                return;
            if (mode)
            {
                if (!ArchivePanelRegisterSelected)
                {
                    if (ArchivePanelRegistered)
                    {
                        ArchivePanelRegisterSelected = true;
                        GridObjectManager.RegisterSelected(this);
                    }
                    else
                        ArchivePanelNeedsToBeRegisterSelected = true;
                }
            }
            else
            {
                if (ArchivePanelRegisterSelected)
                {
                    ArchivePanelRegisterSelected = false;
                    GridObjectManager.DeregisterSelected(this);
                }
            }
        }

        #region ArchiveGridObject
        bool ArchiveGridObject.IsPlaying
        {
            get { return SoundPlayer.Playing; }
        }

        /// <summary>
        /// Audio plays only at speed exactly 1. Goto sets and reports the position, and ReadFrame
        /// requests data; OnNewImage then starts the player at that position.
        /// </summary>
        void ArchiveGridObject.Play(long time)
        {
            Log.Debug("ArchiveGridObject.Play", "Audio Start: " + "Time: " + time.LongToDateTime());
            if (SoundPlayer == null)
            {
                Log.Debug("ArchiveGridObject.Play", " Soundplayer is null. No Audio ");
                return;
            }
            if (Speed != 1)
            {
                Log.Debug("ArchiveGridObject.Play", "Playback Speed not 1.0. No Audio ");
                return;
            }
            if (Camera == null)
            {
                Log.Debug("ArchiveGridObject.Play", "Camera is null. No Audio");
                return;
            }
            (this as ArchiveGridObject).Goto(GotoMode.ExactAfter, time);
            Camera.ReadFrame(GotoMode.PrevIFrame, time + 1);
        }

        /// <summary>
        /// Stop and Pause both only pause the player.
        /// </summary>
        void ArchiveGridObject.Stop()
        {
            Log.Debug("ArchiveGridObject.Stop", "Audio Stop");
            if (SoundPlayer == null)
                return;
            SoundPlayer.Pause();
        }

        void ArchiveGridObject.Pause()
        {
            Log.Debug("ArchiveGridObject.Pause", "Audio Pause");
            if (SoundPlayer == null)
                return;
            SoundPlayer.Pause();
        }

        /// <summary>
        /// The speed is kept even when no agent exists, so a later Play still checks it.
        /// </summary>
        float ArchiveGridObject.Speed
        {
            get
            {
                return Speed;
            }
            set
            {
                Speed = value;
                if (Camera != null)
                    Camera.SetPlaybackSpeed(value);
            }
        }

        /// <summary>
        /// Maps the player's volume range onto 0-100. With Min 0, Max 2 and Volume 1, the result is
        /// 100*(1-0)/(2-0) = 50.
        /// </summary>
        int ArchiveGridObject.Volume
        {
            get
            {
                if (SoundPlayer == null)
                    return 0;
                return (int)(100 * (SoundPlayer.Volume - SoundPlayer.MinVolume) / (SoundPlayer.MaxVolume - SoundPlayer.MinVolume));
            }
            set
            {
                Settings.Volume = value;
            }
        }

        /// <summary>
        /// Inverse of the Volume getter: with Min 0 and Max 2, a value of 50 becomes 50*2/100+0 =
        /// 1.
        /// </summary>
        private void SetSoundPlayerVolume(int volume)
        {
            if (SoundPlayer == null)
                return;
            SoundPlayer.Volume = ((float)volume * (SoundPlayer.MaxVolume - SoundPlayer.MinVolume) / 100) + SoundPlayer.MinVolume;
        }

        /// <summary>
        /// With no player, the panel reports itself as muted.
        /// </summary>
        bool ArchiveGridObject.Mute
        {
            get
            {
                if (SoundPlayer == null)
                    return true;
                return SoundPlayer.Mute;
            }
            set
            {
                Settings.Mute = value;
            }
        }

        private void SetSoundPlayerMute(bool mute)
        {
            if (SoundPlayer == null)
                return;
            SoundPlayer.Mute = mute;
        }

        bool ArchiveGridObject.IsSelected
        {
            get
            {
                if (Log.IsDebugEnabled())
                    Log.Debug("ArchiveGridObject.Selected", $"Camera = {Camera}, Value = {ObjSelected}");
                return ObjSelected;
            }
            set
            {
                if (Log.IsDebugEnabled())
                    Log.Debug("ArchiveGridObject.Selected", $"Camera = {Camera}, Value = {value}");
                // The layer-selected event fires on every set to true, even when the panel was
                // already selected.
                if (value)
                {
                    ObjSelect();
                    FireLayerSelected();
                }
                else
                    ObjDeselect();
            }
        }

        public event Action<ArchiveGridObject, long> TimeChanged;
        private void FireTimeChanged()
        {
            // Reads the position from the shared instance, which is this panel.
            if (TimeChanged != null)
                TimeChanged(this, AudioPanel.AudioActualTime);
        }

        /// <summary>
        /// NextIFrame moves the target one unit after the current time, PrevIFrame one unit before
        /// it, and other modes use the current time.
        /// </summary>
        void ArchiveGridObject.Goto(GotoMode mode)
        {
            switch (mode)
            {
                case GotoMode.NextIFrame:
                    (this as ArchiveGridObject).Goto(mode, (this as ArchiveGridObject).Time + 1);
                    break;
                case GotoMode.PrevIFrame:
                    (this as ArchiveGridObject).Goto(mode, (this as ArchiveGridObject).Time - 1);
                    break;
                default:
                    (this as ArchiveGridObject).Goto(mode, (this as ArchiveGridObject).Time);
                    break;
            }
        }

        /// <summary>
        /// Records and reports the position only. The mode is logged, and no frame is requested
        /// from the agent.
        /// </summary>
        void ArchiveGridObject.Goto(GotoMode mode, long time)
        {
            Log.Debug("Audio Goto", "Time: " + time.LongToDateTime() + " Mode: " + mode);
            AudioActualTime = time;
            FireTimeChanged();
        }

        /// <summary>
        /// 0 for the empty source, -1 only if no entity is set.
        /// </summary>
        long ArchiveGridObject.CameraID
        {
            get
            {
                if (AudioEntity != null)
                    return AudioEntity.ID;
                else
                    return -1;
            }
        }

        Guid ArchiveGridObject.InstallationID
        {
            get
            {
                if (AudioEntity != null)
                    return AudioEntity.InstallationID;

                return Guid.Empty;
            }
        }

        public DeviceDefinition DeviceDefinition
        {
            get { return null; }
        }

        /// <summary>
        /// Reads 0 whenever no agent is loaded, even if a position was stored.
        /// </summary>
        long ArchiveGridObject.Time
        {
            get
            {
                if (Camera == null)
                    return 0;
                return AudioActualTime;
            }
        }

        long ArchiveGridObject.ID
        {
            get
            {
                return (this as ArchiveGridObject).CameraID;
            }
        }

        GridPosition ArchiveGridObject.GridPosition
        {
            get
            {
                return new GridPosition(long.MaxValue, 0);
            }
        }

        bool ArchiveGridObject.HasRestrictions
        {
            get
            {
                return Restrictions.Count > 0;
            }
        }

        /// <summary>
        /// The read-only wrapper shows later additions and removals made to the underlying list.
        /// </summary>
        IEnumerable<ArchiveRestriction> ArchiveGridObject.Restrictions
        {
            get
            {
                return new ReadOnlyCollection<ArchiveRestriction>(Restrictions);
            }
        }

        void ArchiveGridObject.AddRestriction(ArchiveRestriction restriction)
        {
            Restrictions.Add(restriction);
            OnRestrictionsChanged();
        }

        /// <summary>
        /// RestrictionsChanged fires even when the restriction was not in the list.
        /// </summary>
        void ArchiveGridObject.RemoveRestriction(ArchiveRestriction restriction)
        {
            Restrictions.Remove(restriction);
            OnRestrictionsChanged();
        }

        void ArchiveGridObject.RemoveAllRestrictions()
        {
            Restrictions.Clear();
            OnRestrictionsChanged();
        }

        public event Action<ArchiveGridObject> RestrictionsChanged;
        private void OnRestrictionsChanged()
        {
            if (RestrictionsChanged != null)
                RestrictionsChanged(this);
        }

        void ArchiveGridObject.OnShowErrorOverlay(ImageOverlay imageOverlay, Uri urlErrorImage, Error error)
        {
        }

        /// <summary>
        /// -1 because the panel has no video.
        /// </summary>
        int ArchiveGridObject.VideoWidth
        {
            get { return -1; }
        }

        int ArchiveGridObject.VideoHeight
        {
            get { return -1; }
        }

        AudioMode ArchiveGridObject.AudioMode
        {
            get { return AudioMode.LiveAudio; }
        }
        #endregion ArchiveGridObject

        public System.Drawing.Image GetImage()
        {
            return null;
        }

        public bool IsOfflineViewerObject
        {
            get { return false; }
        }
    }
}
