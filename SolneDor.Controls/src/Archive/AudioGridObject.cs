/*
 * Plays archived audio for one audio source tile. Init loads the entity and creates a media agent
 * in replay mode whose frames arrive in OnNewAudioFrame. That handler unpacks each payload into
 * the shared sound player and starts it at the current time. The sound player's tick and end
 * events store its current time in _audioActualTime and, while the tile is selected, raise
 * TargetTimeChanged. SaveAs reads one frame synchronously through _imageEvent before the sound
 * player writes the file.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using Range = SolneDor.Base.Range;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// Manager for an audio grid object in the archive viewer
    /// 
    /// An audio grid object is a camera in all but a single respect 
    /// it has no video, but consists only of sound.
    /// </summary>
    public class AudioGridObject : IAudioGridObject
    {
       

        private ISoundPlayer _soundPlayer;
        /// <summary>
        /// Holds the last time reported by the sound player or set by Goto. StreamTime, FrameTime
        /// and the playback start all read this value.
        /// </summary>
        private long _audioActualTime = 0;
        private AudioSourceEntity _audioSourceEntity;
        private IMediaAgent _mediaAgent;
        /// <summary>
        /// Holds the timestamp of the last frame with an OK result, including non-audio frames.
        /// Each load into the sound player is tagged with it.
        /// </summary>
        private long _audioStartTime = 0;
        /// <summary>
        /// Signalled after each accepted frame; SaveAs waits on it.
        /// </summary>
        private readonly ManualResetEvent _imageEvent = new ManualResetEvent(false);
        private bool _hardSynchronization;
        private bool _isSelected;
        /// <summary>
        /// True only while SaveAs is waiting for its frame, so that frame is loaded without
        /// starting playback.
        /// </summary>
        private bool _readFrameFromExport = false;

        public event Action<IGridObject, bool> IsSelectedChangedEvent;

        public event Action<bool> AlarmModeChangedEvent;

        public event Action<bool> IsEnabledChangedEvent;

        public event Action<bool> IsFocusTileChangedEvent;

        public event Action<bool> VisibilityChangedEvent;

        public event Action AuthGrantedChangedEvent;

        #region constructor
        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="installationID"></param>
        /// <param name="entityID"></param>
        /// <param name="soundPlayer"> the sound player object which content a sinlge soundplayer, mixer and stremaring buffer</param>
        public AudioGridObject(Guid installationID, long entityID, ISoundPlayer soundPlayer)
        {
            // The sound player must be set first, because Init closes it and loads the room tone
            // into it; with a null player both steps would be skipped.
            InitSoundPlayer(soundPlayer);          
            Init(installationID, entityID);
            GridPosition = new GridPosition(); // ensure that GridPosition is not null
        }

        private void InitSoundPlayer(ISoundPlayer soundPlayer)
        {
            _soundPlayer = soundPlayer;
            _soundPlayer.Init();
            _soundPlayer.OnAudioEnd += SoundPlayerOnAudioEnd;
            _soundPlayer.OnAudioTick += SoundPlayerOnAudioTick;
        }

        /// <summary>
        /// Timer tick handler which calculates the current time, if the grid object is selected, 
        /// the current time is send to the grid object manager
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SoundPlayerOnAudioTick(object sender, AudioEventArgs e)
        {
            if (_soundPlayer == null) return;

            // The time comes from the player itself, not from a local clock.
            _audioActualTime = _soundPlayer.GetCurrentTime();
            if (IsSelected)
                TargetTimeChanged?.Invoke(_audioActualTime);
        }

        private void SoundPlayerOnAudioEnd(object sender, AudioEventArgs e)
        {
            if (_soundPlayer == null) return;

            // Reports the final position once playback reaches its end, in the same way as a tick.
            _audioActualTime = _soundPlayer.GetCurrentTime();
            if (IsSelected)
                TargetTimeChanged?.Invoke(_audioActualTime);
        }
        #endregion

        #region IGridObject implementation
        public IMediaAgent MediaAgent
        {
            get { return _mediaAgent; }
        }

        public long GridObjectID
        {
            // Returns -1 when no entity is loaded.
            get { return Entity?.ID ?? -1; }
        }

        public HeavyweightEntity Entity
        {
            get { return _audioSourceEntity; }
        }

        public LightweightEntity LightEntity
        {
            get
            {
                return InstallationManager.GetLightweightEntity(Entity.InstallationID, Entity.ID);
            }
        }

        public GridPosition GridPosition { get; set; }


        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    IsSelectedChangedEvent?.Invoke(this, _isSelected);
                }
            }
        }

        public bool IsEnabled { get; set; }

        public bool IsFocusTile { get; set; }

        public bool IsAlarmTile { get; set; }

        /// <summary>
        /// An audio source has no picture, so the tile is always audio only.
        /// </summary>
        public bool IsAudioOnly
        {
            get { return true; }
            set { }
        }

        public bool Visibility { get; set; }
        public bool AuthGranted { get { return false; } }

        public bool AlarmMode { get; set; }

        public bool IsAffected(HeavyweightEvent ev)
        {
            return false;
        }

        public void EndAlarm()
        {
        }

        public void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs)
        {
        }

        public void BeginUpdate(EventType ev)
        {
        }

        public void Update(EventType ev)
        {
        }

        public void UpdateContent(HeavyweightEntity entity, EventType ev)
        {
        }
        #endregion

        #region IAudioGridObject implementation
        public bool HardSynchronization
        {
            // The media agent's value wins when an agent exists; otherwise the stored field is
            // returned.
            get { return MediaAgent?.HardSynchronization ?? _hardSynchronization; }
            set
            {
                // While paused, the setter changes neither the field nor the agent.
                if(IsPaused)
                    return;

                _hardSynchronization = value;
                if (MediaAgent == null) return;
                MediaAgent.HardSynchronization = value;
            }

        }

        public Guid InstallationID
        {
            get { return Entity?.InstallationID ?? Guid.Empty; }
        }

        public long EntityID
        {
            get { return Entity.ID; }
        }

        public AudioMode AudioMode
        {
            get { return AudioMode.AllPlaying; }
        }

        /// <summary>
        /// The volume from 0 to 100, set on the shared sound player.
        /// </summary>
        public int Volume
        {
            get
            {
                if (_soundPlayer == null) return 0;
                // Maps the player's volume linearly onto 0..100 and rounds it; a volume halfway
                // between MinVolume and MaxVolume reads as 50.
                return (int)Math.Round(100 * (_soundPlayer.Volume - SoundPlayer.MinVolume) / (SoundPlayer.MaxVolume - SoundPlayer.MinVolume));
            }
            set
            {
                if (_soundPlayer == null) return;
                // Inverse mapping: 50 gives MinVolume plus half the range. Values outside 0..100
                // are not clamped and map outside MinVolume..MaxVolume.
                _soundPlayer.Volume = value * (SoundPlayer.MaxVolume - SoundPlayer.MinVolume) / 100f + SoundPlayer.MinVolume;
            }
        }

        public bool Mute
        {
            get { return _soundPlayer?.Mute ?? false; }
            set
            {
                if (_soundPlayer == null) return;
                _soundPlayer.Mute = value;
            }
        }

        /// <summary>
        /// The archive audio plays whenever the tile plays, so the permanent-on setting is only kept.
        /// </summary>
        public bool AudioPermanentOn { get; set; } = true;


        public float Speed
        {
            get { return MediaAgent.PlaybackSpeed; }
            set { MediaAgent.SetPlaybackSpeed(value); }
        }

        /// <summary>
        /// Reads 0 when there is no agent, for example for a placeholder entity with ID 0.
        /// </summary>
        public long StreamTime => MediaAgent == null ? 0 : _audioActualTime;

        public long FrameTime => MediaAgent == null ? 0 : _audioActualTime;

        bool IsPaused => !IsPlaying;

        public bool IsOfflineViewerObject => false;
        #endregion

        #region IMedia3DObject implementation
        #pragma warning disable 67
        public event Action<long> TargetTimeChanged;
        // ReSharper disable once EventNeverSubscribedTo.Global
        // ReSharper disable once EventNeverInvoked.Global
        public event Action<long> FrameTimeChanged;
        #pragma warning restore 67

        public bool IsPlaying => _soundPlayer.Playing;
        #endregion

        #region IArchiveGridObject implementation
        public bool IsArchiveMode { get; set; }

        /// <summary>
        /// Only records the time and raises TargetTimeChanged; neither the player nor the agent
        /// seeks here, and mode and precision are not used.
        /// </summary>
        public Error Goto(GotoMode mode, long time, long precision = 1)
        {
            _audioActualTime = time;
            TargetTimeChanged?.Invoke(time);
            return Error.OK;
        }

        public Error Play(long time)
        {
            if(_soundPlayer == null) return Error.Unknown;            
            if(MediaAgent == null) return Error.Unknown;          
            // Playback starts only when Speed equals 1 according to Equals4DigitPrecision; other
            // speeds return Unknown.
            if(!Speed.Equals4DigitPrecision(1)) return Error.Unknown; 
            if(IsPlaying) return Error.OK;

            // Requests one frame just after the given time. The audio actually starts in
            // OnNewAudioFrame, which calls RunAt with FrameTime, which is the stored
            // _audioActualTime rather than the time passed here.
            MediaAgent.ReadFrame(GotoMode.AbsoluteDirectionForward, time + 1, 1);
        
            return Error.OK;
        }

        public void Stop()
        {
            // Stopping only pauses, so the player keeps its position and content.
            Pause();
        }

        public void Pause()
        {
            if(_soundPlayer == null) return;
            _soundPlayer.Pause();
        }

        public Error Init(Guid installationID, long entityID)
        {
            // Releases any earlier agent and closes the player, so calling Init again replaces the
            // previous source.
            Dispose();
            _soundPlayer?.Close();

            if (entityID <= 0)
            {
                // For an entity ID of zero or less, a placeholder entity with ID 0 is used, and
                // the method returns OK without creating an agent.
                _audioSourceEntity = new AudioSourceEntity {ID = 0, Name = ""};
            }
            else
            {
                MethodResult<AudioSourceEntity> result =
                    InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent
                        .GetHeavyweightEntityByID<AudioSourceEntity>(entityID);
                // A failed lookup returns its error and leaves no agent.
                if (result.Result != Error.OK) return result.Result;
                _audioSourceEntity = result.ReturnValue;
            }

            if (_audioSourceEntity.ID == 0) return Error.OK;

            _mediaAgent = MediaAgentFactory.CreateMediaAgentInstance(_audioSourceEntity);
            // Without an agent, MediaAgent stays null, so Play returns Unknown and both times read
            // 0.
            if (_mediaAgent == null) return Error.OK;

            try
            {
                _mediaAgent.NewMediaFrameEvent += OnNewAudioFrame;
                Error result = _mediaAgent.Init(StreamMode.Replay);
                if (result != Error.OK) return result;
            }
            catch (Exception exception)
            {
                // Any exception from subscribing or from agent initialisation becomes Unknown, and
                // the room tone step is skipped.
                return Error.Unknown;
            }


            _audioStartTime = 0;
            // Loads a one-byte room tone at time 0 into the player as its initial content.
            byte[] roomToneArray = new byte[1];
            _soundPlayer?.LoadByteArray(roomToneArray, AudioHeader.AUDIO_FRAME_SUB_TYPE.RoomTone, _audioStartTime);

            return Error.OK;
        }

        private void OnNewAudioFrame(MediaFrame frame)
        {
            if (_soundPlayer == null)
                return;

            // Frames with an error result are ignored entirely and do not move _audioStartTime.
            if (frame.Result != Error.OK)
                return;

            // The timestamp is taken before the type check, so non-audio frames also update it.
            _audioStartTime = frame.TimeStamp;
            if (frame.FrameType != FrameType.Audio) return;

            var data = (byte[])frame.FrameData;
            // The payload is laid out as a 4-byte signature, a 4-byte header length, the header,
            // and then the audio bytes, so fewer than 8 bytes cannot hold a frame.
            if (data == null || data.Length < 8) return;

            int signature = ByteArraySerializer.ReadInt4(data, 0);
            // Frames without the expected signature are dropped silently.
            if (signature != -1599029040) return;

            int headerSize = ByteArraySerializer.ReadInt4(data, 4);
            // The header must fit after the 8-byte prefix. For example, with 100 bytes of data a
            // header size of 92 passes and leaves 0 audio bytes, while 93 is rejected.
            if (headerSize < 0 || headerSize > data.Length - 8) return;
            byte[] headerData = new byte[headerSize];
            Array.Copy(data, 8, headerData, 0, headerSize);

            AudioHeader audioHeader = AudioHeader.LoadFromByteArray(headerData);
            if (audioHeader.Initialized == false) return ;

            // For example, a header size of 24 puts the audio at offset 32, so 1032 bytes of data
            // leave 1000 audio bytes.
            int audioOffset = 8 + headerSize;
            int audioSize = data.Length - audioOffset;
            byte[] audioData = new byte[audioSize];
            Array.Copy(data, audioOffset, audioData, 0, audioSize);

            // Only the Audio sub type is loaded with isPcm set; the other listed types are loaded
            // unchanged. An unlisted type is not loaded, but still reaches RunAt and signals the
            // event.
            switch (audioHeader.AudioType)
            {
                case AudioHeader.AUDIO_FRAME_SUB_TYPE.RoomTone:
                    _soundPlayer.LoadByteArray(audioData, audioHeader.AudioType, _audioStartTime);
                    break;
                case AudioHeader.AUDIO_FRAME_SUB_TYPE.Audio:
                    _soundPlayer.LoadByteArray(audioData, audioHeader.AudioType, _audioStartTime, isPcm: true);
                    break;
                case AudioHeader.AUDIO_FRAME_SUB_TYPE.AudioStart:
                case AudioHeader.AUDIO_FRAME_SUB_TYPE.AudioEnd:
                    _soundPlayer.LoadByteArray(audioData, audioHeader.AudioType, _audioStartTime);
                    break;
            }

            // Playback is not started while SaveAs is collecting its frame.
            if (!_readFrameFromExport) // only used by callback (export)
                _soundPlayer.RunAt(FrameTime);

            _imageEvent.Set();
        }


        public Error SaveAs(string fileName)
        {
            Error exportResult = Error.Unknown;

            if (_soundPlayer != null)
            {
                try
                {
                    // The flag is set before the event is reset and the read is issued, so the
                    // frame callback already skips RunAt.
                    _readFrameFromExport = true;
                    _imageEvent.Reset();
                    // A null agent throws here, and the catch below turns that into Exportfailure.
                    _mediaAgent.ReadFrame(GotoMode.AbsoluteDirectionForward, FrameTime + 1, 1);
                    // Waits up to 30 seconds. The wait result is not checked, so on a timeout the
                    // player's current content is saved.
                    _imageEvent.WaitOne(System.TimeSpan.FromSeconds(30));
                    _readFrameFromExport = false;

                    exportResult = _soundPlayer.SaveAs(fileName);
                }
                catch
                {
                    // Any exception during the read or the save becomes Exportfailure.
                    exportResult = new Error(ErrorCode.Exportfailure);
                }
            }

            // Returns Unknown when there is no sound player.
            return exportResult;
        }
        #endregion
        #region dispose
        /// <summary>
        /// IDispose implementation.
        /// </summary>
        public void Dispose()
        {
            // Only the agent is released; the sound player and its event handlers stay attached,
            // so Init can reuse this object.
            MediaAgent?.Dispose();
            _mediaAgent = null;
        }


        #endregion
    }
}
