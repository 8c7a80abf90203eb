/*
 * Keeps one registered camera agent as the active camera and connects it to the rest of the
 * client. Init builds a PTZCameraImpl front over this manager and subscribes to the joystick
 * manager and the installation manager. Joystick buttons and axes become calls on that front,
 * which applies entity, mode and right checks before reaching the agent. RegisterActiveCamera and
 * DeregisterActiveCamera swap the agent under _cameraLock, unhooking the old agent's lock,
 * priority, preset, media frame and absolute PTZ events and hooking the new one's. Those agent
 * events are relayed as this manager's own events, and losing an installation's connection drops
 * its camera.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Cameras;
using SolneDor.BusinessLogic.Joystick;
using SolneDor.BusinessLogic.PTZ;

namespace SolneDor.BusinessLogic
{
  public class PTZManagerImpl : IPTZManager, IDisposable
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Stays null until Init runs. The joystick and agent handlers dereference it without a check,
    /// so Init must come before any camera is registered or any event can arrive.
    /// </summary>
    private PTZCameraImpl _ptzCamera;
    /// <summary>
    /// Only RegisterActiveCamera and DeregisterActiveCamera take this lock. The property getters
    /// read RegisteredCamera without it.
    /// </summary>
    private Object _cameraLock = new Object();

    /// <summary>
    /// Creates the camera front before subscribing, so joystick events always find _ptzCamera set.
    /// </summary>
    internal void Init()
    {
      _ptzCamera = new PTZCameraImpl(this);

      IJoystickManager manager = JoystickManagerFactory.GetInstance();
      manager.JoystickMove += OnJoystickMove;
      manager.ButtonAction += OnJoystickButton;

      InstallationManager installationManager = InstallationManager.GetInstance();
      installationManager.ConnectionStateChanged += OnConnectionStateChanged;
    }

    /// <summary>
    /// Unhooks the global event sources. Otherwise those singletons keep this manager alive and
    /// keep calling it.
    /// </summary>
    public void Dispose()
    {
      IJoystickManager manager = JoystickManagerFactory.GetInstance();
      manager.JoystickMove -= OnJoystickMove;
      manager.ButtonAction -= OnJoystickButton;

      InstallationManager installationManager = InstallationManager.GetInstance();
      installationManager.ConnectionStateChanged -= OnConnectionStateChanged;
    }

    /// <summary>
    /// Removes only the joystick handlers and keeps the connection-state handler. A later Dispose
    /// still works, because removing a handler that is not subscribed leaves a C# event unchanged.
    /// </summary>
    public void ClearJoystickHandler()
    {
      IJoystickManager manager = JoystickManagerFactory.GetInstance();
      manager.JoystickMove -= OnJoystickMove;
      manager.ButtonAction -= OnJoystickButton;      
    }

    /// <summary>
    /// Losing the connection to the active camera's installation drops that camera.
    /// </summary>
    private void OnConnectionStateChanged(Guid guid, ConnectionState state)
    {
      if (state == ConnectionState.NotConnected)
      {
        OnInstallationRemoved(guid);
      }
    }

    private void OnInstallationRemoved(Guid installationId)
    {
      // Installations are matched by Guid. With no active camera, or a camera from another
      // installation, nothing happens and no ActiveCameraChanged is raised.
      if (ActiveEntity != null && ActiveEntity.InstallationID.Equals(installationId))
      {
        DeregisterActiveCamera();
      }
    }

    #region NotifyAgent

    public IMediaAgent RegisteredCamera { get; private set; }
    /// <summary>
    /// Hands out the same front that Init created, so it is null before Init.
    /// </summary>
    public IPTZCamera PTZCameraProxy { get { return _ptzCamera; } }

    private void OnAbsolutePTZ(AbsolutePTZ args)
    {
      // The values are stored before the event fires, so handlers can read the new position from
      // the camera front's properties.
      _ptzCamera.CurrentAbsolutePanValue = args.Pan;
      _ptzCamera.CurrentAbsoluteTiltValue = args.Tilt;
      _ptzCamera.CurrentAbsoluteZoomValue = args.Zoom;
      FireActiveCameraAbsolutePtzChanged();
    }

    private void OnCamLock(CamLock camLock)
    {
      if (ActiveCameraCamLockChanged != null)
      {
        ActiveCameraCamLockChanged(camLock);
      }
    }

    private void OnCamPriority(CamPriority camPriority)
    {
      if (ActiveCameraCamPriorityChanged != null)
      {
        ActiveCameraCamPriorityChanged(camPriority);
      }
    }

    /// <summary>
    /// The positions in args are not passed on. Listeners get only the notice and have to read the
    /// presets from the camera, for example through AllPresets.
    /// </summary>
    private void OnPresetsChanged(PreSetPositions args)
    {
      if (ActiveCameraPresetsChanged != null)
      {
        ActiveCameraPresetsChanged();
      }
    }

    private void OnPresetInfoChanged(MediaFrame newMediaFrame)
    {
      if (NewPresetInfoEvent != null)
      {
        NewPresetInfoEvent(newMediaFrame);
      }
    }

    /// <summary>
    /// Only the installation's entity id is compared with the active entity; installationID is not
    /// checked.
    /// </summary>
    private void OnAuthDataChanged(Guid installationID, long entityID)
    {
      HeavyweightEntity ent = ActiveEntity;

      if (ent != null && ent.ID == entityID)
      {
        // If this client holds the lock and the user has lost rights, the lock is released so
        // others can take control.
        if (RegisteredCamera.PTZLockGetLockingClientID() == RegisteredCamera.PTZLockGetMyClientID() &&
          !PTZHelper.IsAuthorizedForActiveCamera(this))
        {
          RegisteredCamera.Unlock();
        }
        // Fired for every rights change on the active entity, whether or not the lock was released
        // above.
        FireAuthDataChanged();
      }
    }

    private void OnJoystickButton(long id, JoystickButtonAction action)
    {
      // Home acts only on button down, and its release is ignored. Home also goes through
      // CheckPresetRight, so it needs the preset right, not the move right.
      if (action.Type == JoystickButtonActionType.Home)
      {
        if (action.ButtonDown)
          _ptzCamera.MoveToHomePostion();
      }
      else if (action.Type == JoystickButtonActionType.ZoomOut)
      {
        // Zoom runs at half speed while the button is held. Release sends 0 to stop it.
        if (action.ButtonDown)
          _ptzCamera.ContinuousZoom(-50);
        else
          _ptzCamera.ContinuousZoom(0);
      }
      else if (action.Type == JoystickButtonActionType.ZoomIn)
      {
        if (action.ButtonDown)
          _ptzCamera.ContinuousZoom(50);
        else
          _ptzCamera.ContinuousZoom(0);
      }
      else if (action.Type == JoystickButtonActionType.ZeroLuxOn)
      {
        // Zero lux, auto focus and auto iris act only on press. They skip all checks and reach the
        // agent directly.
        if (action.ButtonDown)
          _ptzCamera.SetZeroLux(true);
      }
      else if (action.Type == JoystickButtonActionType.ZeroLuxOff)
      {
        if (action.ButtonDown)
          _ptzCamera.SetZeroLux(false);
      }
      else if (action.Type == JoystickButtonActionType.FocusPlus)
      {
        // Focus and iris follow the zoom pattern. A press sends +100 or -100 and the release sends
        // 0.
        if (action.ButtonDown)
          _ptzCamera.ContinuousFocusPlus();
        else
          _ptzCamera.ContinuousFocusStop();
      }
      else if (action.Type == JoystickButtonActionType.FocusMinus)
      {
        if (action.ButtonDown)
          _ptzCamera.ContinuousFocusMinus();
        else
          _ptzCamera.ContinuousFocusStop();
      }
      else if (action.Type == JoystickButtonActionType.AutoFocus)
      {
        // Only turns auto focus on. No button here turns it off, and AutoIris below works the same
        // way.
        if (action.ButtonDown)
          _ptzCamera.SetAutoFocus(true);
      }
      else if (action.Type == JoystickButtonActionType.IrisPlus)
      {
        if (action.ButtonDown)
          _ptzCamera.ContinuousIrisPlus();
        else
          _ptzCamera.ContinuousIrisStop();
      }
      else if (action.Type == JoystickButtonActionType.IrisMinus)
      {
        if (action.ButtonDown)
          _ptzCamera.ContinuousIrisMinus();
        else
          _ptzCamera.ContinuousIrisStop();
      }
      else if (action.Type == JoystickButtonActionType.AutoIris)
      {
        if (action.ButtonDown)
          _ptzCamera.SetAutoIris(true);
      }
      else if (action.Type == JoystickButtonActionType.PreSet)
      {
        if (action.ButtonDown)
        {
          // The preset index counts only non-home presets. The home digital preset is removed
          // first, and an index out of range is ignored.
          int index = ((PreSetAction)action).PresetIndex;
          // B#4488

          List<PresetPositionEntity> list = new List<PresetPositionEntity>(_ptzCamera.AllPresets);
          list.RemoveAll(p => p.IsDigitalPresetHome()); // B#5032 
          // Example: presets [Home, A, B] become [A, B] after the removal. Index 1 moves to B, and
          // index 2 or -1 does nothing.
          if (index >= 0 && index < list.Count)
            _ptzCamera.MoveToPreset(list[index].Name);
          // ende B#4488
        }
      }
    }

    /// <summary>
    /// Each axis is mapped from the joystick range to -100..100. Every move resends pan, tilt and
    /// zoom, so a centred stick stops the camera.
    /// </summary>
    private void OnJoystickMove(long id, long x, long y, long z)
    {
      // With no active camera the move is dropped before any axis is mapped.
      if (ActiveEntity == null)
      {
        return;
      }
      // The axis range is read again on every move, so a change in the joystick manager's range
      // applies at once.
      IJoystickManager manager = JoystickManagerFactory.GetInstance();
      float min = manager.AxisMinValue;
      float max = manager.AxisMaxValue;
      float xvalue = JoystickHelper.Transform(x, min, max, -100.0F, 100.0F);
      float yvalue = JoystickHelper.Transform(y, min, max, -100.0F, 100.0F);
      float zvalue = JoystickHelper.Transform(z, min, max, -100.0F, 100.0F);

      // The two-argument overload passes checkSensitivity as false. Joystick speeds are scaled and
      // clamped, but small nonzero values are not raised to the minimum.
      _ptzCamera.ContinuousPanTilt(xvalue, yvalue);
      // Zoom goes out without sensitivity scaling or clamping, because ContinuousZoom passes the
      // value straight to the agent.
      _ptzCamera.ContinuousZoom(zvalue);
    }

    private void FireActiveCameraChanged()
    {
      if (ActiveCameraChanged != null)
      {
        ActiveCameraChanged();
      }
    }

    private void FireAuthDataChanged()
    {
      if (AuthDataChanged != null)
      {
        AuthDataChanged();
      }
    }

    private void FireActiveCameraPresetsChanged()
    {
      if (ActiveCameraPresetsChanged != null)
      {
        ActiveCameraPresetsChanged();
      }
    }

    private void FireActiveCameraAbsolutePtzChanged()
    {
      if (ActiveCameraAbsolutePTZChanged != null)
      {
        ActiveCameraAbsolutePTZChanged();
      }
    }

    #endregion notifyAgent

    #region Interface functions

    public VideoSourceEntity ActiveEntity
    {
      get
      {
        // Returns null when no camera is registered, and also when the agent's entity is not a
        // VideoSourceEntity, because of the as cast.
        if (RegisteredCamera != null)
          return RegisteredCamera.Ent as VideoSourceEntity;

        return null;
      }
    }

    /// <summary>
    /// Set during registration and cleared on deregistration. It can still be null with a camera
    /// registered when the installation has no such lightweight entity.
    /// </summary>
    public LightweightEntity ActiveLightweightEntity { get; private set; }

    /// <summary>
    /// Dewarping fakes continuous PTZ features. A camera with an external PTZ back reference gets
    /// null, which skips speed clamping.
    /// </summary>
    public VsFeatures ActiveVsFeatures
    {
      get
      {
        // A new features object is built on each read, so changes made to it are not kept.
        if (ActiveEntity != null && ActiveEntity.Dewarping.Enabled)
          return new VsFeatures() { CanContinuousPan = true, CanContinuousTilt = true, CanContinuousZoom = true };
        else
          return (ActiveEntity != null && ActiveEntity.ExternalPTZBackReference == 0) ?
            ActiveEntity.Features :
            null;
      }
    }

    public void RegisterActiveCamera(IMediaAgent cam)
    {
      try
      {
        // Deregisters first so the old camera is stopped and unhooked before the new one is
        // hooked. This raises ActiveCameraChanged an extra time.
        DeregisterActiveCamera();
        lock (_cameraLock)
        {
          // Set before the lookups below, because GetCameraAgent returns this property and must
          // see the new camera.
          RegisteredCamera = cam;
          // B#4488
          ActiveLightweightEntity = InstallationManager.GetLightweightEntity(cam.Ent.InstallationID, cam.Ent.ID);
          if (ActiveLightweightEntity == null)
          {
            if (cam != null)
            {
              Log.Info("RegisterActiveCamera( " + cam.CamName + ")", "this.ActiveLightweightEntity is null");
            }
            else
            {
              Log.Info("RegisterActiveCamera( CameraAgent)", "this.ActiveLightweightEntity is null, CameraAgent is null");
            }
          }
          else
          {
            // Every handler is removed before it is added, so registering the same camera twice
            // never subscribes it twice.
            ActiveLightweightEntity.RightChanged -= OnAuthDataChanged;
            ActiveLightweightEntity.RightChanged += OnAuthDataChanged;
          }
          // ende B#4488
          if (RegisteredCamera != null)
          {
            RegisteredCamera.CamLockEvent -= OnCamLock;
            RegisteredCamera.CamPriorityEvent -= OnCamPriority;
            RegisteredCamera.NewPresetPositionsEvent -= OnPresetsChanged;
            RegisteredCamera.CamLockEvent += OnCamLock;
            RegisteredCamera.CamPriorityEvent += OnCamPriority;
            RegisteredCamera.NewPresetPositionsEvent += OnPresetsChanged;

            // Absolute position updates come only from the proxy. An agent without a proxy never
            // raises OnAbsolutePTZ.
            CameraProxy proxy = RegisteredCamera.GetProxy();
            if (proxy != null)
            {
              proxy.AbsolutePTZEvent += OnAbsolutePTZ;
            }
          }

          // GetCameraAgent returns RegisteredCamera, so this is the new camera.
          if (_ptzCamera.GetCameraAgent() != null)
          {
            _ptzCamera.GetCameraAgent().NewMediaFrameEvent -= OnPresetInfoChanged;
            _ptzCamera.GetCameraAgent().NewMediaFrameEvent += OnPresetInfoChanged;
          }
        }
        // Raised outside the lock, after all hooks are in place, so handlers can call back into
        // this manager.
        FireActiveCameraChanged();
      }
      catch (Exception e)
      {
        // Any failure is logged at Info and swallowed. The caller gets no result and cannot tell
        // whether registration succeeded.
        Log.Info("RegisterActiveCamera", "Exception: " + e);
      }
    }

    public void DeregisterActiveCamera()
    {
      lock (_cameraLock)
      {
        // Before Init, _ptzCamera is null, so nothing is unhooked or cleared even if a camera were
        // set.
        if (RegisteredCamera != null && _ptzCamera != null)
        {
          // Stops any running motion before the camera is dropped, so it does not keep moving.
          if (RegisteredCamera.VideoSourceEntity.PTZControlAvailable)
          {
            // These stop calls pass through the camera front's checks. If a lock or priority is
            // held, or the user lacks the move right, the zero speeds are not sent.
            _ptzCamera.ContinuousPanTilt(0.0f, 0.0f);
            _ptzCamera.ContinuousZoom(0.0f);
          }
          RegisteredCamera.CamLockEvent -= OnCamLock;
          RegisteredCamera.CamPriorityEvent -= OnCamPriority;
          RegisteredCamera.NewPresetPositionsEvent -= OnPresetsChanged;

          if (_ptzCamera.GetCameraAgent() != null)
          {
            _ptzCamera.GetCameraAgent().NewMediaFrameEvent -= OnPresetInfoChanged;
          }

          // Unhooked only if the agent still returns a proxy here.
          if (RegisteredCamera.GetProxy() != null)
            RegisteredCamera.GetProxy().AbsolutePTZEvent -= OnAbsolutePTZ;
          
          // B#4488
          if (ActiveLightweightEntity != null)
          {
            ActiveLightweightEntity.RightChanged -= OnAuthDataChanged;
          }
          // RegisteredCamera is cleared last so the stop commands and unhooking above still reach
          // the old agent.
          ActiveLightweightEntity = null;
          // ende B#4488
          RegisteredCamera = null;
        }
      }
      // Raised even when nothing was registered.
      FireActiveCameraChanged();
    }

    public bool PTZEnabled
    {
      get
      {
        var videoSource = ActiveEntity;
        if (videoSource == null) return false;

        if (videoSource.Dewarping.Enabled)
          return true;

        // A camera without control of its own relies only on its external PTZ id. Rights are
        // checked only for cameras with direct control.
        if (!videoSource.PTZControlAvailable &&
          videoSource.ExternalPtzId == 0)
        {
          return false;
        }
        if (!videoSource.PTZControlAvailable &&
          videoSource.ExternalPtzId != 0)
        {
          return true;
        }

        // Uses the control-available right, not the move right that PTZCameraImpl checks before
        // each move.
        LightweightEntity lightweightEntity = InstallationManager.GetLightweightEntity(videoSource.InstallationID, videoSource.ID);
        return lightweightEntity != null && lightweightEntity.CurrentUserHasRight(RightType.PTZControlAvailableRight);
      }
    }

    /// <summary>
    /// These lock properties throw when no camera is registered.
    /// </summary>
    public bool PTZLockActive
    {
      get
      {
        return RegisteredCamera.PTZLockIsLocked();
      }
    }

    /// <summary>
    /// Locks the registered camera's PTZ for this client for the given time.
    /// </summary>
    public Error PTZLock(long timeout)
    {
      // Without a camera this returns an ObjectNotFound error instead of throwing as the lock
      // getters do. PTZUnlock below does the same.
      return RegisteredCamera != null ? RegisteredCamera.Lock(timeout) : new Error(ErrorCode.ObjectNotFound);
    }

    public Error PTZUnlock()
    {
      return RegisteredCamera != null ? RegisteredCamera.Unlock() : new Error(ErrorCode.ObjectNotFound);
    }

    public string PTZLockUserName
    {
      get
      {
        return RegisteredCamera.PTZLockGetLockingUserName();
      }
    }

    public bool PTZPriorityActive
    {
      get
      {
        return RegisteredCamera.PTZPriorityIsLocked();
      }
    }

    public string PTZPriorityEntityName
    {
      get
      {
        return RegisteredCamera.PTZPriorityGetLockingEntityName();
      }
    }

    public string PTZPriorityEntityType
    {
      get
      {
        return RegisteredCamera.PTZPriorityGetLockingEntityType();
      }
    }

    #endregion Interface functions

    #region Events

    /// <summary>
    /// Every event is raised on whatever thread raised the source event, whether that is the agent,
    /// the proxy, the joystick manager or a rights change.
    /// </summary>
    public event Action ActiveCameraChanged;
    public event Action<CamLock> ActiveCameraCamLockChanged;
    public event Action<CamPriority> ActiveCameraCamPriorityChanged;
    public event Action ActiveCameraPresetsChanged;
    public event Action AuthDataChanged;
    public event Action ActiveCameraAbsolutePTZChanged;
    /// <summary>
    /// Every media frame from the agent's NewMediaFrameEvent is passed on unfiltered.
    /// </summary>
    public event Action<MediaFrame> NewPresetInfoEvent;

    #endregion Events
  }
}
