/*
 * Exposes one video source of an installation to the Ocularis client as a camera, covering stream
 * selection, PTZ control, manual recording, alerts, relays, triggers, video flags, AVI export and
 * timeline data. Load expects SetAdapter and SetEntities to have run, then walks the entity tree
 * to collect relays, recording actions, microphones and speakers. The heavyweight
 * VideoSourceEntity is fetched lazily by Init. Device commands go through a CameraAgent borrowed
 * from the first running live frame provider, or created and owned here when none runs. Timeline
 * queries read a clip list that a background worker rebuilds from a MediaSourceAgent, and Shutdown
 * stops that worker, the recording timer and the owned agents.
 */
using DortaVo;
using Ocularis;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using SolneDor.BusinessLogic.HeavyweightEvents;
using Lanratra.Media.Contract.Enums;
using Lanratra.Export;
using System.Xml;
using Lanratra.Media.Contract.DataClasses;
using SolneDor.Media.ImageProcessor;
using SolneDor.Media;
using System.Windows;
using OcularisSharedTools;
using System.Timers;

using ILogger = DortaVo.Logging.ILogger;

using MediaCodec = SolneDor.Base.MediaCodec;

using ErrorCode = SolneDor.Base.ErrorCode;
using LoggerFactory = DortaVo.LoggerFactory;
namespace CayugaAdapter
{
  /// <summary>
  /// Marked COM-visible, so COM clients can reach it through the listed interfaces. Many capability
  /// queries return fixed answers, while the rest check the current user's rights on the video
  /// entity and the features of the loaded VideoSourceEntity.
  /// </summary>
  [ComVisible( true )]
  public class CayugaCamera : Ocularis.ICamera, Ocularis.IStreamer, Ocularis.IBrowseable, Ocularis.IDevice, Ocularis.IPTZDevice,
    Ocularis.ICamera3, Ocularis.ICamera5, Ocularis.IFrameProviderFactory, Ocularis.IOutputDesc,
    Ocularis.IMultiStreamCamera, Ocularis.IMultiStreamCamera2, Ocularis.IMultiStreamCamera3,
    Ocularis.IMetadataSourceProvider, Ocularis.IDynamicURLProvider, Ocularis.IQueryDefRecordingSettings,
    Ocularis.IStatusProvider, Ocularis.IStatusProvider2, Ocularis.IRotate, Ocularis.IConnectionStatus,
    Ocularis.ITriggerHost, Ocularis.IVideoFlagProvider, Ocularis.ISAIMetadataProvider, Ocularis.IExportableDevice,
    Ocularis.ICameraDetailsProvider, Ocularis.ITimelineProvider, Ocularis.ITimelineInfoProvider, Ocularis.ITimelineProvider2
  {
    #region members and constructors
    #region private - members
    /// <summary>
    /// One-shot timer that ends a manual recording. It is created by the first StartRecording and
    /// disposed only when StopRecording runs for shutdown.
    /// </summary>
    private System.Timers.Timer _recordTimer = null;
    /// <summary>
    /// Taken by StartStream, so choosing the active stream and starting the provider happen as one
    /// step.
    /// </summary>
    private object _syncLock = new object( );
    /// <summary>
    /// Held by both StartRecording and StopRecording, so a timer-driven stop cannot interleave with
    /// a new start.
    /// </summary>
    private object _manualRecordingLock = new object( );
    private ILogger _log;
    /// <summary>
    /// The camera entity's logical children keyed by ID, filled at the start of Load and read by
    /// LoadRelay to find the low side of an output pair. ToDictionary throws if two children share
    /// an ID.
    /// </summary>
    private Dictionary<long, LightweightEntity> _logicalChildren;

    /// <summary>
    /// Resolved on first read and cached, so every later read returns the same logger.
    /// </summary>
    private ILogger Log
    {
      get
      {
        if ( _log == null )
          _log = LoggerFactory.GetOrCreateLogger( "CayugaAdapter" );
        return _log;
      }
    }
    #endregion

    #region internal - members
    /// <summary>
    /// True while the patrol pause timer exists. GetStatusDesc and IsPTZPatrolPaused report it.
    /// </summary>
    internal bool _isPTZPatrolPaused = false;
    /// <summary>
    /// Time of the most recent PTZ command. PTZPauseFunc acts only once this is at least 10 seconds
    /// old.
    /// </summary>
    internal DateTime _lastPTZCommand = DateTime.MinValue;
    internal System.Threading.Timer _ptzPatrolTimer = null;
    /// <summary>
    /// Set by the recording event of the first live provider's agent. IsRecording treats every
    /// value except Unknown as recording.
    /// </summary>
    internal RecordingState _currentRecordingState = RecordingState.Unknown;
    internal CayugaAdapter _adapter = null;
    internal LightweightEntity _lwCameraEntity = null;
    internal LightweightEntity _lwVideoEntity = null;
    internal LightweightEntity _lwAlertsEntity = null;
    /// <summary>
    /// Start and stop recording action entities found by SetRecordingObjects. Manual recording is
    /// offered only when both are present.
    /// </summary>
    internal LightweightEntity _startRecording = null;
    internal LightweightEntity _stopRecording = null;
    internal VideoSourceEntity _vsEntity = null;
    /// <summary>
    /// Relays keyed by the ID of their high-side output entity.
    /// </summary>
    internal Dictionary<long, Ocularis.IRelay> _relays = new Dictionary<long, IRelay>( );
    internal Dictionary<String, Ocularis.ITrigger> _triggers = new Dictionary<String, ITrigger>( );
    internal Dictionary<String, Ocularis.IAlert> _alerts = new Dictionary<String, IAlert>( );
    internal List<Ocularis.IOutputAlert> _outputAlerts = new List<IOutputAlert>( );
    internal Dictionary<String, Ocularis.IMicrophone> _mics = new Dictionary<String, IMicrophone>( );
    internal Dictionary<String, Ocularis.ISpeaker> _speakers = new Dictionary<String, ISpeaker>( );
    /// <summary>
    /// Stream last chosen through StartStream or SelectStream.
    /// </summary>
    internal CayugaMultiStream _activeStream = null;
    internal bool _hasPatrol = false;
    internal int _iRotationAngle = 0;
    internal bool _hasMetadata = false;
    #endregion

    #region private - members
    private System.Diagnostics.Stopwatch _frameTimer = new System.Diagnostics.Stopwatch( );
    private List<CayugaPTZPreset> _ptzPresets = null;
    /// <summary>
    /// Live frame providers that are currently running. While this list is non-empty, its first
    /// member's agent serves every command instead of _ownCameraAgent.
    /// </summary>
    private List<CayugaFrameProvider> _liveFrameProviders = new List<CayugaFrameProvider>( );
    /// <summary>
    /// Agent created by GetCameraAgent when no live provider exists. It is stopped and disposed in
    /// Shutdown or in the finalizer.
    /// </summary>
    internal CameraAgent _ownCameraAgent = null;
    /// <summary>
    /// Stream list built by LoadStreams. It stays null until StreamCount is first read.
    /// </summary>
    private List<Ocularis.IMultistream> _streams = null;
    /// <summary>
    /// Set through UpdateInstallationConnectionState and combined with the entity status in
    /// GetCameraConnectionStatus.
    /// </summary>
    private bool _isInstallConnected = true;

    /// <summary>
    /// AVI export helpers keyed by the ID each export returned, so progress, state and cancel
    /// requests can find their job.
    /// </summary>
    private Dictionary<string, CayugaAVIExportHelper> aviHandlers = new Dictionary<string, CayugaAVIExportHelper>( );
    #endregion
    #endregion

    #region ICamera3
    public IEnumerable<Ocularis.IAlert> Alerts( )
    {
      return _alerts.Values;
    }

    public bool CanAudio( )
    {
      // Audio is offered only when LoadMics found an audio-enabled profile and added a microphone.
      return _mics.Count > 0;
    }

    public bool CanExportBookmarks( )
    {
      return true;
    }

    /// <summary>
    /// Frame export needs both the ExportVideo and the View right on the video entity.
    /// </summary>
    public bool CanExportFrames( )
    {
      if ( !_lwVideoEntity.CurrentUserHasRight( RightType.ExportVideo ) ||
          !_lwVideoEntity.CurrentUserHasRight( RightType.View ) )
        return false;

      return true;
    }

    /// <summary>
    /// Uses the same two rights as CanExportFrames.
    /// </summary>
    public bool CanExportVideo( )
    {
      if ( !_lwVideoEntity.CurrentUserHasRight( RightType.ExportVideo ) ||
          !_lwVideoEntity.CurrentUserHasRight( RightType.View ) )
        return false;

      return true;
    }

    /// <summary>
    /// PTZ is offered only with the ControlPTZ right plus either continuous pan and tilt or at
    /// least one preset.
    /// </summary>
    public bool CanPTZ( )
    {
      if ( !_lwVideoEntity.CurrentUserHasRight( RightType.ControlPTZ ) )
        return false;

      return ( ( HasPanTiltJoystick( ) ) || ( CanPTZPresets( ) ) );
    }

    /// <summary>
    /// Loads presets on the first call. An empty list stays cached, so a camera without presets is
    /// not reloaded on each query.
    /// </summary>
    public bool CanPTZPresets( )
    {
      if ( !_lwVideoEntity.CurrentUserHasRight( RightType.PTZControlSetPresetPosition ) )
        return false;

      if ( _ptzPresets == null )
        GetPTZPresets( );
      return ( _ptzPresets != null && _ptzPresets.Count > 0 );
    }


    /// <summary>
    /// Both recording action entities must have been found during Load.
    /// </summary>
    public bool CanStartRecording( )
    {
      return ( ( _startRecording != null ) && ( _stopRecording != null ) );
    }

    public void ForceTokenUpdate( )
    {

    }

    /// <summary>
    /// Returns the ID of the first microphone in dictionary order, or an empty string when LoadMics
    /// added none.
    /// </summary>
    public string GetMicrophoneGuid( )
    {
      if ( _mics.Count > 0 )
        return _mics.First( ).Value.GetID( );

      return "";
    }

    public IEnumerable<Ocularis.ShutterSpeed> GetShutterSpeeds( )
    {
      return new List<ShutterSpeed>( );
    }

    public string GetSpeakerGuid( )
    {
      if ( _speakers.Count > 0 )
        return _speakers.First( ).Value.GetID( );

      return "";
    }

    /// <summary>
    /// Loads the heavyweight entity on demand and reports no focus control if that load fails.
    /// </summary>
    public bool HasFocusAdjust( )
    {
      if ( !GetHWEntity( ) )
        return false;

      return _vsEntity.Features.CanFocus;
    }

    public bool HasIrisAdjust( )
    {
      return false;
    }

    public bool HasLive( )
    {
      return true;
    }

    public bool HasMulticastEnabled( )
    {
      return false;
    }

    public bool HasShutterAdjust( )
    {
      return false;
    }

    public IEnumerable<Ocularis.IInput> Inputs( )
    {
      return new List<IInput>( );
    }

    public bool IsEnabled( )
    {
      return true;
    }

    public IEnumerable<IMicrophone> Mics( )
    {
      return _mics.Values;
    }

    public event CameraStatusChange OnCameraStatusChanged;

    public IEnumerable<Ocularis.IPTZPreset> PTZPresets( )
    {
      // Same lazy load as CanPTZPresets. The returned list is the cached one, so it reflects a
      // later reload only if the caller asks again.
      if ( _ptzPresets == null )
        GetPTZPresets( );
      return _ptzPresets;
    }

    public int PlaybackLimit( )
    {
      return -1;
    }

    public IEnumerable<IRelay> Relays( )
    {
      // Returns a new list of the relay values, so later changes to _relays do not alter a list
      // already handed out.
      return _relays.Values.ToList( );
    }

    public void SetFocus( int focus )
    {
      throw new NotImplementedException( );
    }

    public void SetIris( int iris )
    {
      throw new NotImplementedException( );
    }

    public void SetShutterSpeed( Ocularis.ShutterSpeed shutterspeed )
    {
      throw new NotImplementedException( );
    }

    public IEnumerable<ISpeaker> Speakers( )
    {
      return _speakers.Values;
    }

    /// <summary>
    /// stop the camera agent from recording an archive entry
    /// </summary>
    /// <param name="isShutdown">True if being called in response to Ocularis terminating and false if the request is genrated from the UI</param>
    private void StopRecording( bool isShutdown )
    {
      // Shares the recording lock with StartRecording. Any exception, including a failed trigger,
      // is swallowed inside.
      lock ( _manualRecordingLock )
      {
        try
        {
          // A stop from the UI is ignored while the timer still runs, so a manual recording lasts
          // its full span. With AutoReset off, the timer is no longer enabled when Elapsed calls
          // in, so the timer path passes this check.
          if ( !isShutdown && _recordTimer.Enabled )
            return;

          if ( null != _recordTimer )
          {
            // Sends the stop action with the current token, then halts the timer. On shutdown the
            // handler is also detached and the timer disposed, so no late Elapsed can call back.
            _adapter.Install.EntityAgent.TriggerAction( _stopRecording.ID, _adapter.Install.TokenAgent.Token );

            _recordTimer.Stop( );
            if ( isShutdown )
            {
              _recordTimer.Elapsed -= _recordTimer_Elapsed;
              _recordTimer.Dispose( );
              _recordTimer = null;
            }
          }
        }
        catch ( Exception )
        {
        }
      }
    }

    /// <summary>
    /// Calling again while recording restarts the countdown with the new span: the running timer is
    /// stopped, the start action is triggered again and the timer restarts. Example: a span of 30
    /// seconds sets Interval to 30000 ms, and when that elapses StopRecording(false) sends the stop
    /// action.
    /// </summary>
    public void StartRecording( TimeSpan ts )
    {
      lock ( _manualRecordingLock )
      {
        try
        {
          // Without both action entities nothing is sent and no timer is created.
          if ( !CanStartRecording( ) )
            return;

          // The timer is built once and reused. AutoReset is off, so each start leads to a single
          // stop.
          if ( null == _recordTimer )
          {
            _recordTimer = new System.Timers.Timer( );
            _recordTimer.AutoReset = false;
            _recordTimer.Elapsed += _recordTimer_Elapsed;
          }

          if ( _recordTimer.Enabled )
            _recordTimer.Stop( );

          _recordTimer.Interval = ts.TotalMilliseconds;

          Error err = _adapter.Install.EntityAgent.TriggerAction( _startRecording.ID, _adapter.Install.TokenAgent.Token );

          // If the start action fails, the timer stays stopped, so no stop action follows a
          // recording that never began.
          if ( err.Code == 0 )
          {
            _recordTimer.Start( );
          }
        }
        catch ( Exception )
        {
        }
      }
    }

    private void _recordTimer_Elapsed( object sender, ElapsedEventArgs e )
    {
      // Runs on a timer thread and passes isShutdown false, so the timer is stopped but kept for
      // the next StartRecording.
      StopRecording( false );
    }

    public void StartRecordingSimple( int seconds )
    {
      // Whole seconds become a TimeSpan. For example, 45 gives an interval of 45000 ms.
      StartRecording( TimeSpan.FromSeconds( seconds ) );
    }

    #region internal - methods

    internal string GetLiveUrl( int classID )
    {
      // classID is the profile's position in VideoProfiles as counted in LoadStreams. For example,
      // position 2 gives the camera URL followed by ?classification=2.
      return "iframeprovider://" + GetID( ) + "?classification=" + classID;
    }

    #endregion
    #endregion

    #region IDynamicURLProvider
    public string GetLiveUrl( )
    {
      // Live, playback and timeline URLs are identical and carry only the camera ID after the
      // frame provider scheme.
      return "iframeprovider://" + GetID( );
    }

    public string GetPlaybackUrl( )
    {
      return "iframeprovider://" + GetID( );
    }

    public string GetTimelineUrl( )
    {
      return "iframeprovider://" + GetID( );
    }
    #endregion

    #region ICamera
    public string GetDisplayName( )
    {
      // Without a video entity the camera entity's name is shown with a marker suffix instead.
      if ( _lwVideoEntity == null )
        return _lwCameraEntity.Name + " no video!";

      return _lwVideoEntity.Name;
    }

    public string GetID( )
    {
      // Needs SetEntities to have run, since both the camera and the video entity IDs feed the
      // adapter's composite ID.
      return _adapter.CreateCameraID( _lwCameraEntity.ID, _lwVideoEntity.ID );
    }

    public int GetFramerate()
    {
      // Reads the base standard profile of the heavyweight entity, so that entity must already be
      // loaded.
      return _vsEntity.BaseProfileStandard.Framerate;
    }

    public int GetPTZPresetCount()
    {
      // Loads presets on first use. The count is that of the cached list.
      if(_ptzPresets == null)
      {
        GetPTZPresets();
      }

      return _ptzPresets.Count;
    }

    public string GetPTZPresetName(int offset)
    {
      // Indexes the cached list directly, so an offset outside 0 to count minus 1 throws
      // ArgumentOutOfRangeException.
      if(_ptzPresets == null){
        GetPTZPresets();
      }

      return _ptzPresets[offset].GetDisplayName();
    }


    public bool HasPTZPatrol()
    {
      return _hasPatrol;
    }
    #endregion

    #region IStreamerHost
    public bool HasPanTiltCenter()
    {
      // Center-on-click needs the ControlPTZ right, a loaded entity, CanCenterPT in its features
      // and PTZ enabled on the source.
      if (!_lwVideoEntity.CurrentUserHasRight(RightType.ControlPTZ))
        return false;

      if (!GetHWEntity())
        return false;

      if (_vsEntity.Features.CanCenterPT)
      {
        if (_vsEntity.PTZEnabled)
        {
          return true;
        }
      }
      return false;
    }

    public bool HasPanTiltDirect()
    {
      return false;
    }

    public bool HasPanTiltJoystick()
    {
      // Joystick control needs the ControlPTZ right, a loaded entity, PTZ enabled and both
      // continuous pan and continuous tilt.
      if ( !_lwVideoEntity.CurrentUserHasRight( RightType.ControlPTZ ) )
        return false;

      if ( !GetHWEntity( ) )
        return false;

      if ( !_vsEntity.PTZEnabled )
      {
        return false;
      }

      return ( _vsEntity.Features.CanContinuousPan && _vsEntity.Features.CanContinuousTilt );
    }

    public bool HasPanTiltRelative( )
    {
      // Relative steps are offered under exactly the same conditions as the joystick.
      return HasPanTiltJoystick( );
    }

    public bool HasPanTiltZoomBox()
    {
      // Zoom box needs the same right and PTZ state, and it is offered only when the device
      // definition belongs to the Camera360 group.
      if (!_lwVideoEntity.CurrentUserHasRight(RightType.ControlPTZ))
        return false;

      if (!GetHWEntity())
        return false;

      if (!_vsEntity.PTZEnabled)
      {
        return false;
      }

      DeviceDefinition def = GetDeviceDefinition();
      if (def == null)
        return false;

      if (def.DeviceGroupMemberships.Contains(DeviceGroups.Camera360))
        return true;

      return false;
    }




    public bool HasZoomDirect()
    {
      // Reads _vsEntity directly, so Init or GetHWEntity must already have loaded it.
      return ( _vsEntity.Features.CanAbsoluteZoom );
    }

    public void InvokePreset( int offset )
    {
      // Does not load presets itself, so nothing happens until a preset query has filled the list.
      // Offsets at or past the end are ignored.
      if ( _ptzPresets == null )
        return;
      if ( offset >= _ptzPresets.Count )
        return;
      _ptzPresets[ offset ].Select( );
    }

    public void SetPanTiltCenter( float x, float y )
    {
      // The command time is stamped even when no agent is available, which still holds off
      // PTZPauseFunc for another 10 seconds.
      _lastPTZCommand = DateTime.Now;

      if ( CamAgent == null )
        return;
      // Marks this camera as the adapter's active PTZ camera before sending the command.
      _adapter.ActivePTZCamera = this;

      // Fractions are sent as whole percentages. For example, (0.5, 0.25) becomes (50, 25); the
      // cast truncates, so 0.999 becomes 99.
      CamAgent.SetCenterPTZ( ( int )( x * 100 ), ( int )( y * 100 ) );
    }

    public void SetPanTiltDirect( int x, int y )
    {
      // Only the command time is updated. No movement is sent.
      _lastPTZCommand = DateTime.Now;
    }

    public void SetPanTiltJoystick( float x, float y, float z )
    {
      _lastPTZCommand = DateTime.Now;

      if ( CamAgent == null )
        return;      
      _adapter.ActivePTZCamera = this;
      const float _CyPTZ_CONTINUOUS_PLAYSPEED_MAXIMUM = 100.0f;

      // SwitchArrowButtons flips the sign of the pan and tilt scale. Zoom uses the absolute value,
      // so zoom is never flipped.
      float m = _CyPTZ_CONTINUOUS_PLAYSPEED_MAXIMUM;      
      if( _vsEntity != null )
      {
        if( _vsEntity.SwitchArrowButtons  )
          m = -_CyPTZ_CONTINUOUS_PLAYSPEED_MAXIMUM;
      }

      // Inputs within 0.01 of zero on all three axes count as a release, and pan, tilt and zoom
      // are stopped together.
      if ( (Math.Abs( x ) < 0.01f ) && (Math.Abs( y ) < 0.01f ) && (Math.Abs( z ) < 0.01f ) )
      {
        CamAgent.SetContinuousPanTilt( 0, 0 );
        CamAgent.SetContinuousZoom( 0 );
      }
      else
      {
        // y is negated before sending. For example, x 0.5 and y 0.25 with the unflipped scale send
        // pan 50 and tilt -25.
        if ( Math.Abs( x ) > 0.01f || Math.Abs( y ) > 0.01f )
        {
          CamAgent.SetContinuousPanTilt( m * x, -m * y );
        }

        // Zoom is sent only when its own axis is active, so a pan-only move sends no zoom command.
        if ( Math.Abs( z ) > 0.01f )
        {
          CamAgent.SetContinuousZoom( ( Math.Abs( m ) * z ) );
        }
      }
    }

    public void SetPanTiltRelative( PTZRelativeDirection dir )
    {
      _lastPTZCommand = DateTime.Now;

      if ( CamAgent == null )
        return;

      _adapter.ActivePTZCamera = this;

      // Each relative step moves a fixed 40 units, negated when SwitchArrowButtons is set.
      // Diagonals combine both axes, and zoom steps use a fixed 100 either way that ignores the
      // flip.
      float speed = 40.0f;
      float m = speed;
      if ( _vsEntity != null )
      {
        if ( _vsEntity.SwitchArrowButtons )
          m = -speed;
      }

      switch ( dir )
      {
        case PTZRelativeDirection.Left: CamAgent.SetRelativePanTilt( -m, 0 ); break;
        case PTZRelativeDirection.Right: CamAgent.SetRelativePanTilt( m, 0 ); break;
        case PTZRelativeDirection.Up: CamAgent.SetRelativePanTilt( 0, m ); break;
        case PTZRelativeDirection.Down: CamAgent.SetRelativePanTilt( 0, -m ); break;

        case PTZRelativeDirection.UpLeft: CamAgent.SetRelativePanTilt( -m, m ); break;
        case PTZRelativeDirection.UpRight: CamAgent.SetRelativePanTilt( m, m ); break;
        case PTZRelativeDirection.DownLeft: CamAgent.SetRelativePanTilt( -m, -m ); break;
        case PTZRelativeDirection.DownRight: CamAgent.SetRelativePanTilt( m, -m ); break;

        case PTZRelativeDirection.ZoomIn: CamAgent.SetRelativeZoom( 100.0f ); break;
        case PTZRelativeDirection.ZoomOut: CamAgent.SetRelativeZoom( -100.0f ); break;
      }
    }

    public void SetPanTiltZoomBox(float x, float y, float x2, float y2)
    {
      _lastPTZCommand = DateTime.Now;

      if (CamAgent == null)
        return;

      _adapter.ActivePTZCamera = this;

      // The box is sent as origin plus size in percent. For example, corners (0.2, 0.3) and (0.6,
      // 0.7) give 20, 30, 40, 40.
      CamAgent.SetZoomArea((int)(x * 100), (int)(y * 100), (int)((x2 - x) * 100), (int)((y2 - y) * 100));
    }

    public void SetZoomDirect(int zoom)
    {
      _adapter.ActivePTZCamera = this;

      //going from 0 to 1000 and we need to convert it to somthing like 1 to 28
      float scale = (float)zoom / 1000.0f;
      float scaleSpan = _vsEntity.Features.MaxAbsoluteZoom - _vsEntity.Features.MinAbsoluteZoom;
      float actualZoom = (scale * scaleSpan) + _vsEntity.Features.MinAbsoluteZoom;

      CamAgent.SetAbsoluteZoom( actualZoom );
    }

    public void TogglePTZPatrol(bool bOnOff)
    {
      // The direction comes from the current paused state, not from bOnOff.
      if(_isPTZPatrolPaused){
        ResumePTZPatrol();
      }
      else{
        PausePTZPatrol();
      }
    }


    #region internal - methods
    internal void PausePTZPatrol()
    {
      // A second pause while already paused changes nothing.
      if ( _isPTZPatrolPaused )
        return;
      
      if ( _ptzPatrolTimer != null )
        ResumePTZPatrol( );

      // The flag is set before the timer starts. The timer then fires at once and every 10 seconds
      // with this camera as its state, until ResumePTZPatrol disposes it.
      _isPTZPatrolPaused = true;

      //check every 10 seconds
      _ptzPatrolTimer = new System.Threading.Timer( PTZPauseFunc, this, 0, 10000 );
    }

    internal void ResumePTZPatrol()
    {
      // Resuming when not paused does nothing, so calls can repeat safely in either order.
      if ( !_isPTZPatrolPaused )
        return;

      _isPTZPatrolPaused = false;

      if ( _ptzPatrolTimer == null )
        return;
      // Disposing the timer does not wait for a callback that is already running, so one
      // PTZPauseFunc may still finish after this returns.
      _ptzPatrolTimer.Dispose( );
      _ptzPatrolTimer = null;
    }

    internal void PTZPauseFunc( Object state )
    {
      // The timer passes this camera as state, so cam is the same object as this.
      CayugaCamera cam = state as CayugaCamera;
      if ( cam.CamAgent == null )
        return;

      // Once 10 seconds pass without a PTZ command, a 0.1 continuous zoom is sent and immediately
      // stopped, and the saved command time is written back. For example, with the last command at
      // t, a tick at t+8 s does nothing and a tick at t+12 s sends the zoom pair.
      if ( ( DateTime.Now - cam._lastPTZCommand ).TotalSeconds < 10 )
        return;

      DateTime dt = cam._lastPTZCommand;
      cam.CamAgent.SetContinuousZoom( 0.1f );
      cam.CamAgent.SetContinuousZoom( 0 );
      cam._lastPTZCommand = dt;
    }

    #endregion
    #endregion

    #region IExtendedCamera
    internal DeviceDefinition GetDeviceDefinition()
    {
      // The adapter looks the definition up by video entity ID and may return null, which the
      // callers check.
      return _adapter.GetDeviceDefinition( _lwVideoEntity.ID );
    }

    public bool GetHWEntity()
    {
      // Returns at once when the entity is cached. Otherwise it tries a fresh load through Init.
      if ( _vsEntity != null )
        return true;

      return Init( );
    }

    public bool Init()
    {
      try
      {
        // Init can also be called directly, so it repeats the cached check.
        if(_vsEntity!=null)
          return true;

        IEntityAgent agent = EntityHelper.GetEntityAgent(_adapter.Install.InstallationID);
        // Queries the installation's entity agent for the heavyweight entity by video entity ID
        // and caches it only on ErrorCode.OK. A failed or throwing lookup returns false and leaves
        // _vsEntity null, so the next call tries again.
        MethodResult<VideoSourceEntity> res = agent.GetHeavyweightEntityByID<VideoSourceEntity>(_lwVideoEntity.ID);
        if(res.Result.Code == ErrorCode.OK)
        {
          _vsEntity = res.ReturnValue;
          return true;
        }
        return false;

      }
      catch(Exception)
      {
        return false;
      }
    }
    #endregion

    #region internal - methods
    void CamAgent_RecordingEvent( RecordingState obj )
    {
      // Called from the subscribed live agent's recording event and stores the state for
      // IsRecording.
      _currentRecordingState = obj;
    }

    internal void LoadAlerts( LightweightEntity en )
    {
      // Gathers alerts from the logical children of the alerts entity's physical parent and from
      // the alerts entity's own logical children.
      _lwAlertsEntity = en;

      List<LightweightEntity> enchildren = new List<LightweightEntity>();
      LightweightEntity parentCamera = _lwAlertsEntity.GetPhysicalParent();
      if(parentCamera != null){
        List<LightweightEntity> pchild = parentCamera.GetLogicalChildren();
        if(pchild != null){
          enchildren = pchild;
        }
      }
      // Union drops repeats as the entity type's equality defines them, so an entity reachable
      // both ways is loaded once.
      enchildren = enchildren.Union(_lwAlertsEntity.GetLogicalChildren()).ToList();

      foreach ( LightweightEntity child in enchildren )
      {
        LoadChildAlerts( child );
      }
    }

    void LoadChildAlerts( LightweightEntity en )
    {
      CayugaAlert alert = new CayugaAlert( );
      alert.Load( en );
      // Add throws ArgumentException when two alerts yield the same ID, which ends the rest of
      // LoadAlerts.
      _alerts.Add( alert.GetID( ), alert );
    }

    internal void SetEntities( LightweightEntity videoEntity, CayugaHardwareDevice hardwareDevice )
    {
      // Must run before Load, GetID or any rights check, since those read the entities set here.
      // The camera entity comes from the hardware device rather than from the video entity.
      _lwVideoEntity = videoEntity;
      _parentDevice = hardwareDevice;
      _lwCameraEntity = _parentDevice.GetLightweightEntity( );
    }

    internal void SetAdapter( CayugaAdapter adapter )
    {
      _adapter = adapter;
    }

    internal void LoadVideoEntityChildren( LightweightEntity en )
    {
      foreach ( LightweightEntity child in en.GetLogicalChildren( ) )
      {
        LoadVideoEntityChildren( child );
      }
    }
    #endregion

    #region CameraAgent
    #region internal - properties
    internal CameraAgent CamAgent
    {
      get
      {
        // Each read runs GetCameraAgent again, and the result is not stored here.
        return GetCameraAgent( );
      }
    }
    #endregion

    #region destructor
    ~CayugaCamera()
    {
      // Covers an owned agent that Shutdown did not release. The finalizer thread stops and
      // disposes it.
      if ( _ownCameraAgent != null )
      {
        _ownCameraAgent.Stop();
        _ownCameraAgent.Dispose();
      }
    }
    #endregion

    #region internal - methods
    internal CameraAgent GetCameraAgent( )
    {
      // While any live provider runs, its first provider's agent is returned and _ownCameraAgent
      // is left as it is.
      if ( _liveFrameProviders.Count == 0 )
      {
        if ( _ownCameraAgent == null )
        {
          Error err;
          _ownCameraAgent = CreateCamAgent( );
          // A failed Init or Start releases the agent, so the next call creates a new one.
          if ( _ownCameraAgent == null )
            return null;

          // The owned agent is opened in Playback mode and started before any command can use it.
          err = _ownCameraAgent.Init( StreamMode.Playback );
          if ( err.Code != ErrorCode.OK )
          {
            _ownCameraAgent.Dispose( );
            _ownCameraAgent = null;
            return null;
          }

          if ( _ownCameraAgent.Start( ).Error != Error.OK )
          {
            _ownCameraAgent.Dispose( );
            _ownCameraAgent = null;
            return null;
          }
        }

        return _ownCameraAgent;
      }
      else
        return _liveFrameProviders.First( )._camAgent;
    }

    internal CameraAgent CreateCamAgent( )
    {
      try
      {
        // Fetches the heavyweight entities for the video entity ID and builds an agent from the
        // first VideoSourceEntity among them. Any failure or exception returns null.
        MethodResult<List<HeavyweightEntity>> entInfo = _adapter.Install.EntityAgent.GetHeavyweightEntitiesByID( new List<long>( ) { CayugaID } );
        if ( entInfo.Result == Error.OK )
        {
          foreach ( HeavyweightEntity h_en in entInfo.ReturnValue )
          {
            if ( h_en is VideoSourceEntity )
            {
              // The factory result is cast with as, so an agent that is not a CameraAgent yields
              // null.
              return MediaAgentFactory.CreateMediaAgentInstance( h_en ) as CameraAgent;
            }
          }
        }

        return null;
      }
      catch ( Exception )
      {
        return null;
      }
    }
    #endregion
    #endregion

    #region Object overrides
    public override string ToString( )
    {
      // Uses the camera entity's name, unlike GetDisplayName, which prefers the video entity.
      return _lwCameraEntity.Name;
    }
    #endregion

    #region IPTZPreset
    internal void GetPTZPresets()
    {
      // Rebuilds the whole list from the video entity's logical children of type Preset, each
      // wrapped with this camera. The result replaces any earlier list.
      IEnumerable<CayugaPTZPreset> presets = _lwVideoEntity.GetLogicalChildren( ).Where( x => x.Type == EntityType.Preset ).
                                             Select( x => new CayugaPTZPreset( x, this ) );
      _ptzPresets = new List<CayugaPTZPreset>( );
      _ptzPresets.AddRange( presets );
    }

    internal bool HasPreset(long SourceID)
    {
      // Matches by the preset's entity ID. It returns false while presets are unloaded rather than
      // loading them.
      if(_ptzPresets != null){
        foreach(CayugaPTZPreset preset in _ptzPresets){
          if(preset.GetLightweightEntity().ID == SourceID){
            return true;
          }
        }
      }
      return false;
    }

    internal void SelectPTZPreset( CayugaPTZPreset preset )
    {
      // Presets are selected on the agent by display name, not by index or ID.
      if ( CamAgent != null )
      {
        CamAgent.SetPresetPosition( preset.GetDisplayName( ) );
      }
    }
    #endregion

    #region IMicrophone & ISpeaker
    internal void LoadMics( )
    {
      // Loads the heavyweight entity first, so a failed load adds no microphone.
      if ( !Init( ) )
        return;

      bool bCameraEnabledIt = false;
      // Audio on the base profile or on any extra video profile is enough to add the microphone.
      if ( _vsEntity.BaseProfileAudioEnabled )
      {
        bCameraEnabledIt = true;
      }
      if ( !bCameraEnabledIt )
      {
        if ( _vsEntity.VideoProfiles.Count > 0 )
        {
          //only one needs to be enabled
          foreach ( VideoProfile profile in _vsEntity.VideoProfiles )
          {
            if ( profile.AudioEnabled )
            {
              bCameraEnabledIt = true;
              break;
            }
          }
        }
      }
      // At most one microphone is added per call. A failure while building or adding it, including
      // a repeated ID on a second call, is swallowed.
      if ( bCameraEnabledIt )
      {
        try
        {
          CayugaMicrophone mic = new CayugaMicrophone( );
          mic._parentCamera = this;
          _mics.Add( mic.GetID( ), mic );
        }
        catch
        {
        }
      }
    }

    internal void LoadSpeakers( )
    {
      // Needs _vsEntity already loaded and returns quietly otherwise. Load therefore calls this
      // after LoadMics, whose Init fills that field.
      if ( _vsEntity == null )
        return;

      bool bCameraEnabledIt = false;

      // Only the entity's audio-out flag decides whether a speaker is added.
      if ( _vsEntity.AudioOutEnabled )
      {
        bCameraEnabledIt = true;
      }

      if ( bCameraEnabledIt )
      {
        try
        {
          CayugaSpeaker speaker = new CayugaSpeaker( );
          speaker._parentCamera = this;
          _speakers.Add( speaker.GetID( ), speaker );
        }
        catch
        {
        }
      }
    }
    #endregion

    #region Load
    internal bool Load( )
    {
      // Filled before the walk because LoadRelay reads it while pairing outputs.
      _logicalChildren = _lwCameraEntity.GetLogicalChildren( ).ToDictionary( c => c.ID, c => c );
      LoadChildren( "        ", _lwCameraEntity );
      // LoadMics must come before LoadSpeakers, since it is the one that loads _vsEntity.
      LoadMics( );
      LoadSpeakers( );
      return true;
    }

    bool LoadChildren( String indent, LightweightEntity en )
    {
      // Relays are taken only from the logical walk. Recording actions are checked on every entity
      // of both walks.
      if ( en.Type == EntityType.DigitalOutputHigh ) //relay
        LoadRelay( en );

      SetRecordingObjects( en );

      foreach ( LightweightEntity child in en.GetLogicalChildren( ) )
        LoadChildren( indent + "  ", child );

      // Physical children switch to LoadChildren2, which follows only physical links from there
      // on.
      foreach ( LightweightEntity child in en.GetPhysicalChildren( ) )
        LoadChildren2( indent + "  ", child );

      return true;
    }

    bool LoadChildren2( String indent, LightweightEntity en )
    {
      SetRecordingObjects( en );

      foreach ( LightweightEntity child in en.GetPhysicalChildren( ) )
        LoadChildren2( indent + "  ", child );

      return true;
    }

    void SetRecordingObjects( LightweightEntity en )
    {
      // Only entities whose physical parent is this camera's video entity count. If several match,
      // the last one visited wins.
      if ( en.PhysicalParentID == _lwVideoEntity.ID )
      {
        if ( en.Type == EntityType.AlertRecordingStart )
          _startRecording = en;
        if ( en.Type == EntityType.AlertRecordingStop )
          _stopRecording = en;
      }
    }

    void LoadRelay( LightweightEntity en )
    {
      if ( en.Enabled )
      {
        // With no output peer map, each enabled high output becomes a relay. It is paired with its
        // corresponding entity only when that entity is a DigitalOutputLow.
        if ( _adapter.GetOutputPeers( ).Count == 0 )
        {
          CayugaOutput relay = null;
          relay = new CayugaOutput( );
          relay._adapter = _adapter;
          relay._high = en;
          MethodResult<LightweightEntity> res = EntityHelper.GetCorrespondingEntity( en );
          if ( res.Result == Error.OK && res.ReturnValue.Type == EntityType.DigitalOutputLow )
            relay._low = res.ReturnValue;

          // Add throws if the same high output is loaded twice.
          _relays.Add( en.ID, relay );
        }
        else
        {
          // With a peer map, a relay is created only when this output has a peer and that peer is
          // one of the camera's logical children. Otherwise the output is skipped.
          if ( _adapter.GetOutputPeers( ).ContainsKey( en.ID ) && _logicalChildren.ContainsKey( _adapter.GetOutputPeers( )[ en.ID ]  ) )
          {
            CayugaOutput rel = new CayugaOutput( );
            rel._adapter = _adapter;
            rel._high = en;
            rel._low = _logicalChildren[ _adapter.GetOutputPeers( )[ en.ID ]];
            _relays.Add( en.ID, rel );
          }
        }
      }
    }
    #endregion

    #region Live
    /// <summary>
    /// The video entity ID, used to create the camera agent and the timeline's MediaSourceAgent.
    /// </summary>
    public long CayugaID { get { return _lwVideoEntity.ID; } }
    int InheritedStatusID { get { return _lwVideoEntity.InheritedStatus; } }
    /// <summary>
    /// Entity status. GetCameraConnectionStatus treats zero and above as connected.
    /// </summary>
    int StatusID { get { return _lwVideoEntity.Status; } }
    CayugaHardwareDevice _parentDevice = null;

    internal void StartLive( CayugaFrameProvider provider )
    {
      _liveFrameProviders.Add( provider );
      // The recording event is subscribed only when the list goes from empty to one provider.
      // Later providers are added without subscribing.
      if ( _liveFrameProviders.Count == 1 )
        provider._camAgent.RecordingEvent += CamAgent_RecordingEvent;
    }

    internal void StopLive( CayugaFrameProvider provider )
    {
      _liveFrameProviders.Remove( provider );
      // Once the list is empty, the handler is removed from the agent of the provider being
      // removed.
      if ( _liveFrameProviders.Count == 0 )
      {
        if ( provider != null && provider._camAgent != null )
          provider._camAgent.RecordingEvent -= CamAgent_RecordingEvent;
      }
    }

    internal void StartLiveAudio( )
    {
      // Audio is started or stopped on every running live provider, not just the first.
      foreach ( CayugaFrameProvider provider in _liveFrameProviders )
      {
        provider.StartLiveAudio( );
      }
    }

    internal void StopLiveAudio( )
    {
      foreach ( CayugaFrameProvider provider in _liveFrameProviders )
      {
        provider.StopLiveAudio( );
      }
    }

    public IFrameProvider GetFrameProvider( )
    {
      // Each call creates a new provider bound to this camera.
      return new CayugaFrameProvider ( this );
    }
    #endregion

    #region Outputs/Triggers
    public IOutputAlert GetAlert( int offset )
    {
      // Offsets follow the order in which LoadTrigger added triggers, and an offset out of range
      // throws.
      return _outputAlerts[ offset ];
    }

    public int OutputCount
    {
      get { return _outputAlerts.Count; }
    }

    internal void LoadTrigger( CayugaTrigger trig )
    {
      // Add throws on a repeated ID before the trigger reaches the output alert list.
      _triggers.Add( trig.GetID( ), trig );
      _outputAlerts.Add( trig );
    }
    #endregion

    #region Stream modes
    // Helper method to convert a SolneDor.Base.MediaCodec to a CodecID. 
    int MediaCodecToCodecID( MediaCodec codec )
    {
      // Each supported codec maps to its own fixed ID. RTSP maps to -1, and any other codec maps
      // to 0.
      if ( codec == MediaCodec.MJPEG )
        return 32769;
      else if ( codec == MediaCodec.H264 )
        return 32770;
      else if ( codec == MediaCodec.MPEG4 )
        return 32771;
      else if ( codec == MediaCodec.MxPEG )
        return 32772;
      else if ( codec == MediaCodec.H263 )
        return 32773;
      else if ( codec == MediaCodec.H265 )
        return 32774;
      else if ( codec == MediaCodec.RTSP )
        return -1;
      else
        return 0;
    }

    CayugaMultiStream GetVideoStream( VideoProfile profile )
    {
      CayugaMultiStream stream = new CayugaMultiStream( );
      // The name joins the names of the profile's classifications with a comma and space. For
      // example, two classifications named High and Low give "High, Low".
      if ( profile.Classifications.Count > 0 )
      {
        bool bFirst = true;
        List<CayugaStreamClassification> matchingLogicals = new List<CayugaStreamClassification>();
        foreach(int pClass in profile.Classifications)
        {
          // Classifications whose name lookup returns an empty string are skipped entirely, so
          // they appear neither in the name nor in the match list.
          String sCName = _adapter.GetStreamName(pClass);
          if(sCName == String.Empty)
            continue;
          if(!bFirst)
            stream.Name+=", ";
          bFirst=false;
          stream.Name+=sCName;
          stream.ClassificationMatches.Add(pClass);
          String csID = _adapter.CreateStreamClassificationID(pClass);

          // Only classifications registered with the adapter are attached as objects, so the
          // integer match list can hold more entries than Classifications.
          if(_adapter._streamClassifications.ContainsKey(csID))
            matchingLogicals.Add(_adapter._streamClassifications[csID] as CayugaStreamClassification);
        }
        stream.Classifications = matchingLogicals;
      }
      else
      {
        //no classifications set
        stream.Name = GetDisplayName();
      }

      if ( stream != null )
      {
        stream.Width = profile.ImageSize.Width;
        stream.Height = profile.ImageSize.Height;
        stream.CodecID = MediaCodecToCodecID( profile.StreamingMode );
      }


      // Covers profiles whose classifications were all skipped, which leaves no name.
      if(stream.Name == null || stream.Name == String.Empty)
        stream.Name = GetDisplayName();

      // ParentCam is set only for profiles with audio enabled.
      if(profile.AudioEnabled)
      {
        stream.ParentCam = this;
      }

      return stream;
    }

    void LoadStreams( )
    {
      // Init's result is not checked here. If the entity cannot be loaded, the reads of _vsEntity
      // below throw, and StreamCount passes the exception on.
      Init( );

      _streams = new List<IMultistream>();
      // The base profile always comes first in the list and is the default stream.
      CayugaMultiStream videoStream = GetVideoStream(_vsEntity.BaseProfileStandard);
      videoStream.LiveUrl = GetLiveUrl();
      videoStream.ID = GetID();
      videoStream.Framerate = GetFramerate();
      videoStream.IsDefault = true;
      videoStream.IsAuto = false;
      _streams.Add( videoStream  );
      // current counts every profile, including ones left out of the list, so IDs and URLs follow
      // the position in VideoProfiles. For example, with three profiles where only the first and
      // third have matches, the list holds the base stream, then :0 and :2.
      int current = 0;
      foreach(VideoProfile profile in _vsEntity.VideoProfiles)
      {
        CayugaMultiStream stream = GetVideoStream(profile);
        stream.IsDefault = false;
        stream.ID = GetID()+":"+current.ToString();
        stream.LiveUrl = GetLiveUrl(current);
        stream.IsAuto = false;
        // Profiles with no named classification are not offered as separate streams.
        if (stream.ClassificationMatches.Count > 0)
        {
          stream.Framerate = profile.Framerate;
          _streams.Add(stream);
        }
        current++;
      }
      // An auto stream is appended whenever any extra profile exists, even if none of them made it
      // into the list.
      if(_vsEntity.VideoProfiles.Count > 0)
      {
        CayugaMultiStream autoStream = new CayugaMultiStream( );
        autoStream.Name = "[Auto]";
        autoStream.LiveUrl = GetLiveUrl();
        autoStream.ID =GetID()+"_autoStream";
        autoStream.Framerate = 0;
        autoStream.Width = _vsEntity.BaseProfileStandard.ImageSize.Width;
        autoStream.Height = _vsEntity.BaseProfileStandard.ImageSize.Height;
        autoStream.CodecID = MediaCodecToCodecID( _vsEntity.BaseProfileStandard.StreamingMode );
        autoStream.IsDefault = false;
        autoStream.IsAuto = true;
        // The adapter's classification map must contain AutoClassificationGUID, or the indexer
        // throws KeyNotFoundException. Int32.MinValue marks the auto entry in
        // ClassificationMatches.
        List<CayugaStreamClassification> empty = new List<CayugaStreamClassification>() {_adapter._streamClassifications[_adapter.AutoClassificationGUID] as CayugaStreamClassification};
        autoStream.Classifications = empty;
        autoStream.ClassificationMatches.Add(Int32.MinValue);
        _streams.Add( autoStream );
      }
    }
    #endregion

    #region ICamera2
    public IMultistream GetStream(int streamID)
    {
      IMultistream ret = null;
      // streamID is a position in _streams, not a profile index. Values past the end return null,
      // and negative values throw.
      if(_streams != null && streamID < _streams.Count)
      {
        ret = _streams[streamID];
      }
      return ret;
    }

    public IMultistream GetStreamByClassification(string classID)
    {
      IMultistream ret = null;
      //this function will ideally return the stream that associated with the classID, which means it matches the classification ID
      //otherwise return null
      foreach ( CayugaMultiStream currentMultiStream in _streams )
      {
        if ( currentMultiStream.Classifications != null )
        {
          foreach ( CayugaStreamClassification currentClassificationItem in currentMultiStream.Classifications )
          {
            if ( currentClassificationItem.GetID().Equals( classID ) )
            {
              ret = currentMultiStream;
              break;
            }
          }
        }
        if ( ret != null )
        {
          break;
        }
      }
      return ret;
    }

    public void StartStream(IFrameProvider provider, IMultistream stream)
    {
      lock ( _syncLock )
      {
        // Any other stream type leaves the active stream unchanged, but the provider still starts.
        if ( stream is CayugaMultiStream )
          _activeStream = stream as CayugaMultiStream;
        if ( provider != null )
          provider.StartLive( );
      }
    }

    public int StreamCount
    {
      get
      {
        try
        {
          // The stream list is built on the first read of the count.
          if ( _streams == null )
            LoadStreams( );
          return _streams.Count;
        }
        catch ( Exception )
        {
          throw;
        }
      }
    }

    public List<IMultistream> Streams
    {
      // Returns null until StreamCount has built the list.
      get { return _streams; }
    }

    public void SelectStream( IMultistream stream )
    {
      if ( stream is CayugaMultiStream )
        _activeStream = stream as CayugaMultiStream;
    }
    #endregion

    #region ICamera4
    public string GetMetadataSoucePlaybackURL( int iChannelID )
    {
      return "";
    }

    public int GetMetadataSourceCount( )
    {
      return 0;
    }

    public string GetMetadataSourceLiveURL( int iChannelID )
    {
      return "";
    }

    public bool HasSAIMetadata( )
    {
      return _hasMetadata;
    }

    public string GetDynamicLiveURL( )
    {
      return GetLiveUrl( );
    }

    public DynamicPlaybackURL GetDynamicPlaybackURL( DateTime dtWhenInUTC, int milliseconds )
    {
      CayugaDynamicPlaybackURL url = new CayugaDynamicPlaybackURL( );
      // Returns the live URL with a range from DateTime.MinValue to the current UTC time. The
      // requested time and duration do not affect the result.
      url.URL = GetLiveUrl( );
      url._start = DateTime.MinValue;
      url._stop = DateTime.UtcNow;

      return url;
    }

    public bool CanBrowseVideo( )
    {
      // Browsing needs only the Browse right on the video entity.
      if ( !_lwVideoEntity.CurrentUserHasRight( RightType.Browse ) )
        return false;

      return true;
    }

    public int GetDefaultRecordingTimeMS( )
    {
      // Post-event time of the entity's alarm recording, cast to int. The entity must already be
      // loaded.
      return (int)_vsEntity.AlarmRecording.PostEventTime;
    }
    #endregion

    #region IStatusProvider
    public string GetStatusDesc( )
    {
      // The text is translated, and null means no status to show.
      if ( _isPTZPatrolPaused )
        return Translator.Instance.Lookup( "PTZ Patrol Paused" );
      return null;
    }

    public bool IsPTZPatrolPaused( )
    {
      return _isPTZPatrolPaused;
    }

    public int GetRotation( )
    {
      return _iRotationAngle;
    }

    public bool HasEvent( )
    {
      return false;
    }

    public bool IsRecording( )
    {
      // Any state other than Unknown counts as recording.
      return ( _currentRecordingState != RecordingState.Unknown );
    }
    #endregion


    #region IConnectionStatus implementation
    internal void UpdateInstallationConnectionState( bool state )
    {
      _isInstallConnected = state;
    }

    public bool GetCameraConnectionStatus()
    {
      // Both the entity status and the installation link must be good. For example, status 0 while
      // connected gives true, and status -1 gives false.
      return ( ( StatusID >= 0 ) && _isInstallConnected );
    }

    public bool CanOnlyStreamAudio( )
    {
      // Audio-only streaming is decided by membership of the device definition in the AudioServer
      // group.
      if ( _lwVideoEntity == null )
        return false;

      DeviceDefinition def = GetDeviceDefinition( );
      if ( def == null )
        return false;

      return def.IsMemberOfDeviceGroup( DeviceGroups.AudioServer );
    }
    #endregion

    #region ITriggerHost
    public IEnumerable<ITrigger> Triggers( )
    {
      return _triggers.Values;
    }

    public int TriggerCount( )
    {
      return _triggers.Count;
    }

    public ITrigger GetTrigger( int offset )
    {
      // ElementAt follows the dictionary's enumeration order and throws for an offset out of
      // range.
      return _triggers.Values.ElementAt( offset );
    }
    #endregion

    #region IVideoFlagProvider
    /// <summary>
    /// Handles the Ocularis request to grab the video flags
    /// </summary>
    /// <returns>All current <see cref="CayugaVideoFlag"/></returns>
    public IVideoFlag[] GetVideoFlags()
    {
      // Flags are looked up by the heavyweight entity ID, so _vsEntity must be loaded.
      return _adapter.GetVideoFlagsByCameraID(_vsEntity.ID).ToArray();
    }

    /// <summary>
    /// Handles the Ocularis request to add a new video flag
    /// </summary>
    /// <param name="name">The name of the new video flag</param>
    /// <param name="description">The description of the new video flag</param>
    /// <param name="time">The video flag's posting time</param>
    /// <returns>The new video flag object</returns>
    public IVideoFlag AddVideoFlag(string name, string description, DateTime time)
    {
      // Each new flag draws a fresh event ID from the installation's entity agent.
      return InsertVideoFlag(_adapter.Install.EntityAgent.NextId, name, description, time);
    }

    /// <summary>
    /// Handles the Ocularis request to delete a video flag
    /// </summary>
    /// <param name="videoFlag">The video flag to be deleted</param>
    public void DeleteVideoFlag(IVideoFlag videoFlag)
    {
      // Null flags and flags of other types are ignored.
      if (videoFlag != null && videoFlag is CayugaVideoFlag)
        _adapter.DeleteVideoFlag(_vsEntity.ID, videoFlag as CayugaVideoFlag);
    }

    /// <summary>
    /// Handles the Ocularis request to update a video flag. Since there is no Edit capability on the sever
    /// we have to Delete and then re-Add it.
    /// </summary>
    /// <param name="videoFlagID">The ID of the flag id to be updated</param>
    /// <param name="videoFlagName">The new name of the video flag</param>
    /// <param name="description">The new description of the video flag</param>
    /// <returns></returns>
    public IVideoFlag UpdateVideoFlag(string videoFlagID, string videoFlagName, string description)
    {
      // Get the video flag to be updated
      IVideoFlag vf = GetVideoFlags().Where(vf1 => vf1.GetID() == videoFlagID).FirstOrDefault();

      // Delete
      DeleteVideoFlag(vf);

      // Add
      return InsertVideoFlag(Convert.ToInt64(videoFlagID), videoFlagName, description, vf.GetTimeStamp());
    }

    /// <summary>
    /// Inserts the flag into the server system
    /// </summary>
    /// <param name="videoFlagID">The ID of the video flag to be inserted</param>
    /// <param name="name">The name of the new video flag</param>
    /// <param name="description">The description of the new video flag</param>
    /// <param name="time">The start time of teh new video flag</param>
    /// <returns></returns>
    private IVideoFlag InsertVideoFlag(long videoFlagID, string name, string description, DateTime time)
    {
      // Builds a user comment event attributed to the current user and this source and announces
      // it to the installation. The flag is then stored through the adapter, whose result is
      // returned. UpdateVideoFlag passes the old ID here.
      UserComment eventNew = new UserComment();
      eventNew.Name = name;
      eventNew.Time = time;
      eventNew.Comment = description;
      eventNew.CauseID = _adapter.Install.CurrentUserProfile.ID;
      eventNew.SourceID = _vsEntity.ID;
      eventNew.EventID = videoFlagID;
      eventNew.InstallationID = _adapter.Install.InstallationID;
      _adapter.Install.Announce(eventNew);

      return _adapter.InsertVideoFlag(eventNew);
    }

    #endregion

    #region IExportableDevice2
    /// <summary>
    /// Builds one AVI export job for this source over the given range. Overlays come from the XML
    /// in otherOptions, and a privacy mask comes from exportMaskPoints. The job's ID is returned
    /// and kept in aviHandlers. Any failure outside option parsing is logged and yields an empty
    /// string instead of an ID.
    /// </summary>
    string DoExport(DateTime startTime, DateTime endTime, string filePath, bool hasAudio, VideoExportCodec videoCodec, string overlay, string otherOptions, string exportMaskPoints )
    {
      try
      {
        // Both ends are converted to local time before becoming the library's long timestamps.
        long exportStart = TimeConversion.DateTimeToLong( startTime.ToLocalTime( ) );
        long exportStop = TimeConversion.DateTimeToLong( endTime.ToLocalTime( ) );

        var exportSequence = new ExportSequence( new SolneDor.Media.CameraIdentifier( _vsEntity.ID, _vsEntity.Name, _vsEntity.InstallationID ), new ExportRange( exportStart, exportStop ) );
        var exportSettings = new ExportSettings( filePath, ExportFormat.AVI, new List<Lanratra.Media.Contract.Interfaces.IExportSequence>( ) {exportSequence});
        exportSettings.Encoder = AviEncoder.PCM_Signed;
        // Audio is encoded as signed PCM and included only when hasAudio is set.
        exportSettings.IncludeAudio = hasAudio;
        List<Lanratra.Media.Contract.Interfaces.IImageProcessor> processors = new List<Lanratra.Media.Contract.Interfaces.IImageProcessor>();
        // An empty option string skips overlay parsing. A parse or attribute error is logged,
        // keeps only the processors added before it and still lets the export go ahead.
        if ( otherOptions != String.Empty )
        {
          try
          {
            XmlDocument exportOptions = new XmlDocument( );
            exportOptions.LoadXml( otherOptions );
            // videoProtection adds a moving text overlay when enabled is "true" in any case and
            // the text is non-empty.
            XmlNode node = exportOptions.SelectSingleNode( "/export/videoProtection" );
            if ( node != null )
            {
              XmlAttribute enabledAttr = node.Attributes[ "enabled" ];
              XmlAttribute textAttr = node.Attributes[ "text" ];
              if ( enabledAttr != null && textAttr != null )
              {
                if ( enabledAttr.Value.ToLowerInvariant( ) == "true" && !String.IsNullOrEmpty( textAttr.Value ) )
                {
                  processors.Add( new OverlayTextImageProcessor( textAttr.Value, false, ImageProcessorPosition.Moving ) );
                }
              }
            }
            node = exportOptions.SelectSingleNode( "/export/watermarkOverlay" );
            if(node != null)
            {
              XmlAttribute enabledAttr = node.Attributes["enabled"];
              XmlAttribute positionAttr = node.Attributes["position"];
              XmlAttribute pathAttr = node.Attributes["path"];
              if(enabledAttr != null && positionAttr != null && pathAttr != null)
              {
                if(enabledAttr.Value.ToLowerInvariant()=="true" && !String.IsNullOrEmpty(pathAttr.Value))
                {
                  // position is parsed as an integer and cast to ImageProcessorPosition. A
                  // non-numeric value throws and ends option parsing.
                  processors.Add(new OverlayImageFileImageProcessor(pathAttr.Value, (ImageProcessorPosition)Convert.ToInt32(positionAttr.Value), 1f));
                }
              }
            }

            // Camera name, timestamp and text overlay settings are only collected here. The
            // branches below combine them so that settings sharing a position share a processor.
            bool bHasCameraName = false;
            ImageProcessorPosition poCameraName = ImageProcessorPosition.TopLeft;
            node = exportOptions.SelectSingleNode( "/export/cameraName" );
            if ( node != null )
            {
              XmlAttribute enabledAttr = node.Attributes["enabled"];
              XmlAttribute positionAttr = node.Attributes["position"];
              if ( enabledAttr != null && positionAttr != null )
              {
                bHasCameraName = enabledAttr.Value.ToLowerInvariant()=="true";
                poCameraName = (ImageProcessorPosition)Convert.ToInt32(positionAttr.Value);
              }
            }

            bool bHasTimestamp = false;
            ImageProcessorPosition poTimestamp = ImageProcessorPosition.TopLeft;
            node = exportOptions.SelectSingleNode("/export/timestamp");
            if(node != null)
            {
              XmlAttribute enabledAttr = node.Attributes["enabled"];
              XmlAttribute positionAttr = node.Attributes["position"];
              if(enabledAttr != null && positionAttr != null)
              {
                bHasTimestamp = enabledAttr.Value.ToLowerInvariant()=="true";
                poTimestamp = (ImageProcessorPosition)Convert.ToInt32(positionAttr.Value);
              }
            }

            bool bHasOverlayText = false;
            ImageProcessorPosition poOverlayText = ImageProcessorPosition.TopLeft;
            string overlayText = string.Empty;
            node = exportOptions.SelectSingleNode("/export/textOverlay");
            if(node != null)
            {
              XmlAttribute enabledAttr = node.Attributes["enabled"];
              XmlAttribute positionAttr = node.Attributes["position"];
              XmlAttribute textAttr = node.Attributes["text"];
              if(enabledAttr != null && positionAttr != null && textAttr != null)
              {
                bHasOverlayText = enabledAttr.Value.ToLowerInvariant()=="true";
                poOverlayText = (ImageProcessorPosition)Convert.ToInt32(positionAttr.Value);
                overlayText = textAttr.Value;
              }
            }

            // overlay text only
            if ( bHasOverlayText && !bHasCameraName )
            {
              // overlay text only and only if a timestamp is present
              if ( bHasTimestamp )
              {
                // same spot
                if ( poTimestamp.Equals( poOverlayText ) )
                {
                  // In every branch the second argument is true only for the processor at the
                  // timestamp position, and a lone timestamp gets empty text. For example, text
                  // and timestamp at one corner give one processor, and at different corners two.
                  processors.Add( new OverlayTextImageProcessor( overlayText, true, poOverlayText ) );
                }
                else
                {
                  // different spot
                  processors.Add( new OverlayTextImageProcessor( overlayText, false, poOverlayText ) );
                  processors.Add( new OverlayTextImageProcessor( String.Empty, true, poTimestamp ) );
                }
              }
              else
              {
                // overlay text only
                processors.Add( new OverlayTextImageProcessor( overlayText, false, poOverlayText ) );
              }
            }
            else if ( bHasCameraName )
            {
              // camera name and overlay text are at the same location
              if ( bHasOverlayText && poCameraName.Equals( poOverlayText ) )
              {
                if ( !bHasTimestamp )
                {
                  // Camera name and text at one position share a processor, with the text first
                  // and the name on the next line.
                  processors.Add( new OverlayTextImageProcessor( overlayText + Environment.NewLine + this.GetDisplayName(), false, poOverlayText ) );
                }
                else
                {
                  // same spot as above
                  if ( poTimestamp.Equals( poOverlayText ) )
                  {
                    processors.Add( new OverlayTextImageProcessor( overlayText + Environment.NewLine + this.GetDisplayName(), true, poOverlayText ) );
                  }
                  else
                  {
                    processors.Add( new OverlayTextImageProcessor( overlayText + Environment.NewLine + this.GetDisplayName(), false, poOverlayText ) );
                    processors.Add( new OverlayTextImageProcessor( String.Empty, true, poTimestamp ) );
                  }
                }
              }
              else
              {
                // overlay text and camera name
                // overlay test and camera name plus time stamp
                if ( bHasOverlayText )
                {
                  if ( bHasTimestamp )
                  {
                    // Timestamp joins whichever of text or camera name shares its position.
                    // Otherwise it gets its own empty-text processor, for three in total.
                    if ( poTimestamp.Equals( poOverlayText ) && !poCameraName.Equals( poOverlayText ) )
                    {
                      processors.Add( new OverlayTextImageProcessor( overlayText, true, poOverlayText ) );
                      processors.Add( new OverlayTextImageProcessor( this.GetDisplayName(), false, poCameraName ) );
                    }
                    else if ( !poTimestamp.Equals( poOverlayText ) && poTimestamp.Equals( poCameraName ) )
                    {
                      processors.Add( new OverlayTextImageProcessor( overlayText, false, poOverlayText ) );
                      processors.Add( new OverlayTextImageProcessor( this.GetDisplayName(), true, poCameraName ) );
                    }
                    else
                    {
                      processors.Add( new OverlayTextImageProcessor( overlayText, false, poOverlayText ) );
                      processors.Add( new OverlayTextImageProcessor( this.GetDisplayName(), false, poCameraName ) );
                      processors.Add( new OverlayTextImageProcessor( String.Empty, true, poTimestamp ) );
                    }
                  }
                  else
                  {
                    processors.Add( new OverlayTextImageProcessor( overlayText, false, poOverlayText ) );
                    processors.Add( new OverlayTextImageProcessor( this.GetDisplayName(), false, poCameraName ) );
                  }
                }
                else
                {
                  // Timestamp needs to be check only
                  // Overlay text does nont exist
                  if ( bHasTimestamp )
                  {
                    // timestamp same location as camera name
                    if ( poTimestamp.Equals( poCameraName ) )
                    {
                      // Camera name and timestamp at one position share a processor.
                      processors.Add( new OverlayTextImageProcessor( this.GetDisplayName(), true, poCameraName ) );
                    }
                    else
                    {
                      processors.Add( new OverlayTextImageProcessor( this.GetDisplayName(), false, poCameraName ) );
                      processors.Add( new OverlayTextImageProcessor( String.Empty, true, poTimestamp ) );
                    }
                  }
                  else
                  {
                    processors.Add( new OverlayTextImageProcessor( this.GetDisplayName(), false, poCameraName ) );
                  }
                }
              }
            }
            else if ( bHasTimestamp )
            {
              // Only the timestamp is enabled, so it is drawn alone with empty text.
              processors.Add( new OverlayTextImageProcessor( String.Empty, true, poTimestamp ) );
            }
          }
          catch ( Exception ex )
          {
            Log.Error( ex );
          }
        }
        // Any is true for any non-empty mask text. Export passes an empty string and so never adds
        // a mask.
        if ( exportMaskPoints.Any() )
          processors.Add( GetPrivacyMackProcessor( exportStart, exportStop, exportMaskPoints ) );
        exportSettings.ImageProcessors = processors;
        var aviHelper = new CayugaAVIExportHelper( this, Log );
        var guid = aviHelper.StartAVIExport( exportSettings );
        // Add throws on a repeated ID, and the outer catch turns that into an empty result.
        aviHandlers.Add( guid, aviHelper );
        return guid;
      }
      catch ( Exception ex )
      {
        Log.Error( ex );
        return String.Empty;
      }
    }

    public string Export(DateTime startTime, DateTime endTime, string filePath, bool hasAudio, VideoExportCodec videoCodec, string overlay, string otherOptions )
    {
      return DoExport( startTime, endTime, filePath, hasAudio, videoCodec, overlay, otherOptions, String.Empty );
    }

    public string ExportWithMask( DateTime startTime, DateTime endTime, string filePath, bool hasAudio, VideoExportCodec videoCodec, string overlay, string otherOptions, string exportMaskPoints )
    {
      return DoExport( startTime, endTime, filePath, hasAudio, videoCodec, overlay, otherOptions, exportMaskPoints );
    }

    PrivacyMaskImageProcessor GetPrivacyMackProcessor( long startStamp, long stopStamp, string maskStr )
    {
      // Each polygon from the mask text becomes a static filled area. The area is valid from
      // long.MinValue to long.MaxValue, so it covers the whole exported range.
      var universalShapeCollection = new UniversalShapeCollection();
      foreach ( Point[] point in GetMaskPoints( maskStr ) )
      {
        var shape = new UniversalShape(ShapeType.Polygon, point);
        universalShapeCollection.Add(shape);
      }
      var privacyMask = new VsPrivacyMask
      {
        Enabled = true,
        Mode = PrivacyMaskMode.ImageAreaFilled,
        ValidFrom = long.MinValue,
        ValidTill = long.MaxValue,
        StaticAreas = universalShapeCollection
      };
      return new PrivacyMaskImageProcessor(privacyMask, null);
    }

    List<Point[]> GetMaskPoints( string maskStr )
    {
      List<Point[]> pointsList = new List<Point[]>( );
      // Polygons are separated by "polygondef_begin:" and points by newlines. Only lines starting
      // with "v: " are read, as "x, y"; for example, "v: -0.5, 0.5" becomes the point (0.25,
      // 0.25).
      List<string> items = maskStr.Split( new string[] { "polygondef_begin:" }, StringSplitOptions.RemoveEmptyEntries ).ToList();
      foreach ( string item in items )
      {
        string[] pointsDef = item.Split( new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries );
        List<Point> points = new List<Point>( );
        foreach ( string pointDef in pointsDef )
        {
          try
          {
            if ( pointDef.StartsWith( "v: " ) )
            {
              string def = pointDef.Replace( "v: ", string.Empty );
              List<string> cordinates = def.Split( new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries ).ToList();
              double x;
              // TryParse leaves 0 on a bad number, which convertDimension maps to 0.5. A line with
              // only one coordinate throws and is skipped by the catch.
              double.TryParse( cordinates[ 0 ], out x ) ;
              double y;
              double.TryParse( cordinates[ 1 ], out y );
              points.Add( convertDimension( x, y ) );
            }
          }
          catch { }
        }
        // A polygon with no readable points is still added, as an empty array.
        pointsList.Add( points.ToArray( ) );
      }
      return pointsList;
    }

    Point convertDimension( double x, double y )
    {
      // get x ratio
      if ( x < 0 )
      {
        x *= -1;
        x = ( 1 - x ) / 2;
      }
      else if ( x > 0 )
      {
        x = 0.5 + ( x / 2 );
      }
      else
      {
        x = 0.5;
      }
      // get y ratio
      if ( y == 1 )
      {
        y = 0;
      }
      else if ( y > 0 )
      {
        y = ( 1 - y ) / 2;
      }
      else if ( y < 0 )
      {
        y *= -1;
        y = 0.5 + ( y / 2 );
      }
      else
      {
        y = 0.5;
      }
      return new Point( x, y );
    }

    public bool IsExportable()
    {
      return true;
    }

    public bool HasPreamble()
    {
      return false;
    }

    public int GetExportCompletionPercentage( string guid )
    {
      // Unknown IDs report 0 percent.
      if(aviHandlers.ContainsKey(guid))
        return aviHandlers[guid].GetProgress();
      return 0;
    }

    public ExportState GetExportState( string guid )
    {
      // Unknown IDs report esInvalid.
      if ( aviHandlers.ContainsKey( guid ) )
        return aviHandlers[ guid ].GetExportState( );

      return Ocularis.ExportState.esInvalid;
    }

    public void CancelExport( string guid )
    {
      if(aviHandlers.ContainsKey(guid))
        aviHandlers[guid].Cancel();
    }
    #endregion

    #region ICameraDetailsProvider implementation
    public string GetHostAddress()
    {
      // Returns an empty string when the parent device has no heavyweight server entity.
      VideoServerEntity vEnt = _parentDevice.GetHeavyweightVideoServerEntity();
      if(vEnt != null)
      {
        return vEnt.HardwareHost;
      }
      return string.Empty;
    }

    public string GetCameraFirmware()
    {
      VideoServerEntity vEnt = _parentDevice.GetHeavyweightVideoServerEntity();
      if(vEnt != null)
      {
        // Prefers the definition attached to the server entity and falls back to a lookup by its
        // type. GetCameraType and GetCameraManufacturer use the same order.
        if(vEnt.DeviceDefinition != null)
          return vEnt.DeviceDefinition.Signature;
        DeviceDefinition def = Definitions.GetDeviceDefinition(vEnt.Type);
        if(def!=null)
          return def.Signature;
      }
      return string.Empty;
    }

    public string GetCameraType()
    {
      VideoServerEntity vEnt = _parentDevice.GetHeavyweightVideoServerEntity();
      if(vEnt != null)
      {
        if(vEnt.DeviceDefinition != null)
          return vEnt.DeviceDefinition.Name;
        DeviceDefinition def = Definitions.GetDeviceDefinition(vEnt.Type);
        if(def!=null)
          return def.Name;
      }
      return string.Empty;
    }

    public string GetCameraManufacturer()
    {
      VideoServerEntity vEnt = _parentDevice.GetHeavyweightVideoServerEntity();
      if(vEnt != null)
      {
        if(vEnt.DeviceDefinition != null)
          return vEnt.DeviceDefinition.Manufacturer;
        DeviceDefinition def = Definitions.GetDeviceDefinition(vEnt.Type);
        if(def!=null)
          return def.Manufacturer;
      }
      return string.Empty;
    }

    public string GetParentDeviceManagerName()
    {
      VideoServerEntity vEnt = _parentDevice.GetHeavyweightVideoServerEntity();
      if(vEnt != null)
      {
        // The device manager is found by the server entity's REID, and its name is used if it
        // exists.
        LightweightEntity dmEnt = _adapter.GetDeviceManagerEntity(vEnt.REID);
        if(dmEnt != null)
          return dmEnt.Name;
      }
      return string.Empty;
    }

    #endregion

    #region ITimelineProvider
    public Ocularis.TimelineBlock[] GetTimeline(DateTime dtStart, DateTime dtStop)
    {
      // Returns the block list once a rebuild has set _hasBlocks. Until then it schedules a pickup
      // and returns null. The requested range does not filter the result.
      if ( _hasBlocks )
        return _blocks.ToArray( );

      SchedulePickup( );
      return null;
    }

    private void grabTimeline()
    {
      // Each signal runs one UpdateRanges on the current agent and rebuilds the clip list on
      // success. The stop flag set by Shutdown ends the loop on its next wake.
      while ( _runpickupCycle.WaitOne( ) )
      {
        if ( _bStopGrabingTimeline )
          return;

        // With no agent the cycle only clears the scheduled flag and waits again.
        if ( _msa == null )
        {
          _pickupScheduled = false;
          continue;
        }

        Error err = _msa.UpdateRanges( );
        if ( err.Code == ErrorCode.OK )
        {
          msa_OnRangesUpdated( _msa );
        }
        // Cleared even when UpdateRanges fails, so the next query can schedule again.
        _pickupScheduled = false;
      }
    }

    private void SchedulePickup( )
    {
      // watchdog timer just in case nothing happens
      if ( ( DateTimeOffset.UtcNow - _pickupStartTime ).TotalSeconds > 30 )
        _pickupScheduled = false;
      
      // Only one pickup is outstanding at a time, and the watchdog above clears a flag older than
      // 30 seconds. For example, a pickup scheduled at t that never finished is retried by a call
      // at t+31 s.
      if ( !_pickupScheduled )
      {
        _pickupScheduled = true;
        _pickupStartTime = DateTimeOffset.UtcNow;

        // A null _msa means a new agent is needed; a worker thread is only started when none is
        // still running, so a worker left after the range handler drops the agent is reused.
        if ( _msa == null )
        {
          _bStopGrabingTimeline = false;
          _msa = new MediaSourceAgent( _adapter.Install.InstallationID, CayugaID );
          if ( _pickupThread == null || !_pickupThread.IsAlive )
          {
            _pickupThread = new Thread( new ThreadStart(grabTimeline) );
            _pickupThread.Start();
          }
        }
        // Wakes the worker. An AutoResetEvent lets one wait through per Set, so signals sent
        // before the worker waits again collapse into one cycle.
        _runpickupCycle.Set( );
      }
    }

    private void msa_OnRangesUpdated( IArchiveMediaInfo obj )
    {
      lock ( _blocks2 )
      {
        try
        {
          // The list is rebuilt from scratch under its own lock, so readers wait for the finished
          // list.
          _blocks2.Clear();
          List<Range> ranges = obj.GetNormalRanges();
          foreach ( Range r in ranges )
          {
            // Range bounds are read as UTC and stored as file times. Normal ranges get mode 1 and
            // alarm ranges mode 2, which GetAlarmTimeSpans filters on.
            DateTime t1 = TimeConversion.LongToDateTime( r.Start, TimeZoneInfo.Utc );
            DateTime t2 = TimeConversion.LongToDateTime( r.Stop, TimeZoneInfo.Utc );
            CayugaTimelineClip cayugaItem = new CayugaTimelineClip();
            cayugaItem._start = t1.ToFileTime();
            cayugaItem._stop = t2.ToFileTime();
            cayugaItem._metadata ="";
            cayugaItem._mode = 1;
            // _indexID holds the position before sorting.
            cayugaItem._indexID = _blocks2.Count;
            _blocks2.Add(cayugaItem);
          }

          ranges = obj.GetAlarmRanges();
          foreach(Range r in ranges)
          {
            DateTime t1 = TimeConversion.LongToDateTime(r.Start, TimeZoneInfo.Utc);
            DateTime t2 = TimeConversion.LongToDateTime(r.Stop, TimeZoneInfo.Utc);
            CayugaTimelineClip cayugaItem = new CayugaTimelineClip();
            cayugaItem._start = t1.ToFileTime();
            cayugaItem._stop = t2.ToFileTime();
            cayugaItem._metadata = "";
            cayugaItem._mode = 2;
            cayugaItem._indexID = _blocks2.Count;
            _blocks2.Add(cayugaItem);
          }

          // Sorting uses the clip type's own comparison. The navigation methods below walk the
          // list in that order.
          _blocks2.Sort();

          _hasBlocks = true;
        }
        catch ( Exception )
        {
          // On failure the agent is dropped, so the next SchedulePickup creates a new one.
          // _hasBlocks keeps its previous value.
          if(_msa != null)
            _msa.Dispose( );
          _msa = null;
        }
        finally
        {
          _pickupScheduled = false;
          // Stamped after both successful and failed attempts. GetTimelineInfo clamps windows to
          // this time and uses it to decide on refreshes.
          _lastPickupTime = DateTimeOffset.UtcNow;
        }
      }
    }

    public List<AlarmTimeSpan> GetAlarmTimeSpans(long startTime, long endTime)
    {
      List<AlarmTimeSpan> alarmTimes = new List<AlarmTimeSpan>();
      // This loop holds the _blocks2 lock like the other readers, so it never overlaps a rebuild.
      lock ( _blocks2 )
      foreach(CayugaTimelineClip i in _blocks2)
      {
        // Keeps alarm clips that touch the requested file-time range, with both ends included. For
        // example, for 150..300 a clip 100..200 is kept and a clip 50..99 is not.
        if(i.Mode() == 2)
        {
          if(i._stop >= startTime && i._start <= endTime )
          {
            AlarmTimeSpan timeSpan;
            timeSpan._dtStartTime = DateTime.FromFileTimeUtc(i._start);
            timeSpan._dtEndTime = DateTime.FromFileTimeUtc(i._stop);
            alarmTimes.Add(timeSpan);
          }
        }
      }
      return alarmTimes;
    }

    private void onStopAll(SolneDor.Base.Error err)
    {
    }

    private void stopAgent()
    {
      if ( _ownCameraAgent != null )
        _ownCameraAgent.StopAllControlCommands( new Action<Error>( onStopAll ) ) ;
    }
    public void Shutdown()
    {
      //shut this down cleanly
      if(_recordTimer != null)
      {
        // Passing true makes the stop action fire even if the timer is still running, and then
        // disposes the timer.
        StopRecording(true);
      }

      // The flag is set before the signal, so the worker sees it on wake and exits instead of
      // running another cycle.
      _bStopGrabingTimeline = true;
      _runpickupCycle.Set( );

      stopAgent( );

      if ( _ownCameraAgent != null )
      {
        try
        {
          // Any exception while stopping or disposing the owned agent is swallowed, so shutdown
          // continues to the timeline agent.
          _ownCameraAgent.Stop( );
          _ownCameraAgent.Dispose( );
          _ownCameraAgent = null;
        }
        catch ( Exception )
        {
        }
      }

      if ( _msa != null )
      {
        _msa.Dispose( );
        _msa = null;
      }
    }
    #endregion

    #region ITimelineInfo interface
    /// <summary>
    /// Returned by GetTimeline once _hasBlocks is set.
    /// </summary>
    private List<TimelineBlock> _blocks = new List<Ocularis.TimelineBlock>( );
    /// <summary>
    /// Sorted clip list shared by the worker and all timeline readers, always accessed under its
    /// own lock.
    /// </summary>
    private List<CayugaTimelineClip> _blocks2 = new List<CayugaTimelineClip>( );
    private MediaSourceAgent _msa = null;
    /// <summary>
    /// Becomes true after the first successful rebuild and is never cleared, so timeline queries
    /// stop returning null from then on.
    /// </summary>
    private bool _hasBlocks = false;
    /// <summary>
    /// True while a pickup is pending, so repeated queries do not queue more cycles.
    /// </summary>
    private bool _pickupScheduled = false;
    /// <summary>
    /// Time at which the current pickup was scheduled. The watchdog in SchedulePickup compares
    /// against it.
    /// </summary>
    private DateTimeOffset _pickupStartTime = DateTimeOffset.UtcNow;
    /// <summary>
    /// Time of the last finished rebuild attempt, MinValue until the first one.
    /// </summary>
    private DateTimeOffset _lastPickupTime = DateTimeOffset.MinValue;
    Thread _pickupThread = null;
    /// <summary>
    /// Starts unsignaled, so the worker blocks until the first SchedulePickup.
    /// </summary>
    AutoResetEvent _runpickupCycle = new AutoResetEvent(false);
    bool _bStopGrabingTimeline = false;


    public long GetNewestFrameAsFileTime()
    {
      lock ( _blocks2 )
      {
        if ( _blocks2.Count == 0 )
          return 0;

        // Returns the stop of the last clip in sorted order, or 0 with no clips.
        return _blocks2.Last()._stop;
      }
    }

    public long GetNextSeqAsFileTime( long ReferenceUTCfiletime)
    {
      lock ( _blocks2 )
      {
        if ( _blocks2.Count == 0 )
          return 0;

        // Returns the start of the clip after the one containing the reference, or of the first
        // clip starting later. A reference inside or past the last clip returns that clip's own
        // start. For example, with clips 10–20, 30–40 and 50–60, references 15 and 25 give 30, and
        // 55 and 70 give 50.
        int iIndex = -1;
        foreach(CayugaTimelineClip clip in _blocks2)
        {
          iIndex++;
          if(clip._start < ReferenceUTCfiletime && clip._stop > ReferenceUTCfiletime)
          {
            iIndex++;
            break;
          }
          if(clip._start > ReferenceUTCfiletime)
          {
            break;
          }
        }
        if ( iIndex < _blocks2.Count )
          return _blocks2[ iIndex ]._start;
        else if ( iIndex == _blocks2.Count )
          return _blocks2.Last()._start;

        return 0;
      }
    }

    public long GetOldestFrameAsFileTime()
    {
      lock ( _blocks2 )
      {
        if ( _blocks2.Count == 0 )
          return 0;

        // Returns the start of the first clip in sorted order, or 0 with no clips.
        return _blocks2.First()._start;
      }
    }

    public long GetPrevSeqAsFileTime( long ReferenceUTCfiletime )
    {
      lock ( _blocks2 )
      {
        if ( _blocks2.Count == 0 )
          return 0;

        // Returns the start of the clip containing the reference, or else of the last clip
        // starting at or before it. The result is 0 when none does. For example, with clips 10–20,
        // 30–40 and 50–60, reference 35 gives 30, 25 gives 10 and 5 gives 0.
        int iIndex = -1;
        foreach ( CayugaTimelineClip clip in _blocks2 )
        {
          if ( clip._start > ReferenceUTCfiletime )
          {
            break;
          }
          iIndex++;
          if ( clip._start < ReferenceUTCfiletime && clip._stop > ReferenceUTCfiletime )
          {
            break;
          }
        }
        if ( iIndex > 0 )
          return _blocks2[ iIndex ]._start;
        if ( iIndex == 0 )
          return _blocks2[ 0 ]._start;
        return 0;
      }
    }

    public ITimelineInfo GetTimelineInfo(long hourID)
    {
      // An hour ID converts to a one-hour file-time window from its own start to the start of the
      // next ID.
      long start = HourIDConversion.HourIDToFileTime(hourID);
      long end = HourIDConversion.HourIDToFileTime(hourID + 1); 

      DateTimeOffset current = DateTimeOffset.UtcNow;
      // Hours starting in the future return null. Until the first rebuild, a pickup is scheduled
      // and null returned.
      if (start > current.ToFileTime())
        return null;

      if ( !_hasBlocks )
      {// havn't get server info yet
        SchedulePickup();
        return null;
      }

      if ( start > current.ToFileTime() )
        return null;

      CayugaTimelineInfo info = new CayugaTimelineInfo( );
      info._validStart = start;
      info._validEnd = end;
      // The window end is clamped to the last pickup time. For example, for a 10:00–11:00 hour
      // with the last pickup at 10:40, the window ends at 10:40.
      if ( info._validEnd > _lastPickupTime.ToFileTime( ) )
      {
        info._validEnd = _lastPickupTime.ToFileTime( );
      }

      long requested_stamp_start = info._validStart;
      long requested_stamp_stop = info._validEnd;

      lock ( _blocks2 )
      {
        // unoptimized
        foreach ( CayugaTimelineClip clip in _blocks2 )
        {
          if ( clip._stop < requested_stamp_start )
            continue;
          if ( clip._start > requested_stamp_stop )
            continue;

          // Each overlapping clip is trimmed to the window. For example, a clip from 9:50 to 10:20
          // in a 10:00 hour becomes 10:00–10:20.
          long stamp_start = Math.Max( clip._start, requested_stamp_start );
          long stamp_stop = Math.Min( clip._stop, requested_stamp_stop );

          DateTime startDate = DateTime.FromFileTime( stamp_start );
          DateTime endDate = DateTime.FromFileTime(stamp_stop);

          info.AddClip( new CayugaTimelineClip() { _start = stamp_start, _stop = stamp_stop, _metadata = clip._metadata, _mode = clip._mode } );
        }
      }

      DateTimeOffset requestedEnd = DateTimeOffset.FromFileTime(end);
      // If the hour reaches past the last pickup and that pickup is more than 30 seconds old, a
      // refresh is scheduled so that later calls see newer clips.
      if ( requestedEnd > _lastPickupTime )
      {
        if ( ( DateTimeOffset.UtcNow - _lastPickupTime ).TotalSeconds > 30 )
          SchedulePickup( );
      }

      return info;
    }
    #endregion
  }
}
