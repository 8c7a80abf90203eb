/*
 * Implements PTZ camera control for the camera registered with a PTZ manager, passing pan, tilt,
 * zoom, focus, iris and preset requests on to that media agent. All state is read from the manager
 * given at construction: its active entity, lock and priority flags, feature limits and registered
 * camera. Movement requests pass two gates in order, a capability check built on CheckEntity and
 * then a rights check, and return Error.Unknown if either fails. Continuous pan and tilt speeds
 * are also scaled by the entity's sensitivity and clamped to the feature limits. Focus, iris and
 * zero-lux calls only test that a camera is registered.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Collections.Generic;
using System.Reflection;

namespace SolneDor.BusinessLogic
{
  public class PTZCameraImpl : PTZCamera
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// The manager every method reads from; it is assigned only in the constructor.
    /// </summary>
    private PTZManagerImpl _ptzManager;

    internal PTZCameraImpl(PTZManagerImpl mgr)
    {
      _ptzManager = mgr;
    }

    public IMediaAgent GetCameraAgent()
    {
      return _ptzManager.RegisteredCamera;
    }

    /// <summary>
    /// Returns false with no active entity. An entity with neither PTZ control nor an external PTZ
    /// id (ExternalPtzId of 0 or less) passes at once, before the feature, lock and priority tests,
    /// so only controllable entities can be blocked by a missing feature set or by an active PTZ
    /// lock or priority.
    /// </summary>
    private bool CheckEntity()
    {
      if (_ptzManager.ActiveEntity == null)
      {
        return false;
      }
      if (!_ptzManager.ActiveEntity.PTZControlAvailable && _ptzManager.ActiveEntity.ExternalPtzId <= 0)
      {
        return true;
      }
      if (_ptzManager.ActiveEntity.Features == null)
      {
        return false;
      }
      if (_ptzManager.PTZLockActive)
      {
        return false;
      }
      if (_ptzManager.PTZPriorityActive)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Runs CheckEntity first and lets non-controllable entities through without a rights lookup;
    /// otherwise the current user needs the PTZ move right on the lightweight entity found by
    /// installation and entity id, and a failed lookup gives false.
    /// </summary>
    private bool CheckPTZRight()
    {
      if (!CheckEntity())
        return false;

      if (!_ptzManager.ActiveEntity.PTZControlAvailable && _ptzManager.ActiveEntity.ExternalPtzId <= 0)
        return true;

      LightweightEntity entity = InstallationManager.GetLightweightEntity(_ptzManager.ActiveEntity.InstallationID,
                                                                           _ptzManager.ActiveEntity.ID);
      if (entity == null)
        return false;

      return entity.CurrentUserHasRight(RightType.PTZMovePTZMovementRight);
    }

    // B#4488
    public bool CheckPresetRight()
    {
      // Same gating as CheckPTZRight but asks for the set-preset right; MoveToHomePostion and
      // MoveToPreset use this, so going to a preset needs that right rather than the move right.
      if (!CheckEntity())
        return false;

      if (!_ptzManager.ActiveEntity.PTZControlAvailable && _ptzManager.ActiveEntity.ExternalPtzId <= 0)
        return true;

      // As in CheckPTZRight, a missing lightweight entity gives false.
      LightweightEntity entity = InstallationManager.GetLightweightEntity(_ptzManager.ActiveEntity.InstallationID,
                                                                           _ptzManager.ActiveEntity.ID);
      if (entity == null)
        return false;

      return entity.CurrentUserHasRight(RightType.PTZSetPresetRight);
    }

    /// <summary>
    /// After CheckEntity, non-controllable entities and entities with dewarping enabled pass
    /// whatever their PTZ mode; otherwise the mode must be Continuous and the features must allow
    /// continuous pan or tilt.
    /// </summary>
    private bool CheckContinuousPanTilt()
    {
      if (!CheckEntity())
      {
        return false;
      }
      if (!_ptzManager.ActiveEntity.PTZControlAvailable && _ptzManager.ActiveEntity.ExternalPtzId <= 0)
      {
        return true;
      }

      if (_ptzManager.ActiveEntity.Dewarping.Enabled)
        return true;

      if (_ptzManager.ActiveEntity.PTZMode != PTZModeType.Continuous)
      {
        return false;
      }
      if (_ptzManager.ActiveEntity.Features.CanContinuousPan ||
          _ptzManager.ActiveEntity.Features.CanContinuousTilt ||
          _ptzManager.ActiveEntity.Dewarping.Enabled)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Mirrors CheckContinuousPanTilt, but a controllable, non-dewarped entity needs the
    /// continuous-zoom feature.
    /// </summary>
    private bool CheckContinuousZoom()
    {
      if (!CheckEntity())
      {
        return false;
      }
      if (!_ptzManager.ActiveEntity.PTZControlAvailable && _ptzManager.ActiveEntity.ExternalPtzId <= 0)
      {
        return true;
      }

      if (_ptzManager.ActiveEntity.Dewarping.Enabled)
        return true;

      if (_ptzManager.ActiveEntity.PTZMode != PTZModeType.Continuous)
      {
        return false;
      }
      if (_ptzManager.ActiveEntity.Features.CanContinuousZoom)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Unlike the continuous checks there is no early pass for non-controllable or dewarped
    /// entities: after CheckEntity the mode must be Absolute and absolute pan or tilt must be
    /// supported.
    /// </summary>
    private bool CheckAbsolutePanTilt()
    {
      if (!CheckEntity())
      {
        return false;
      }
      if (_ptzManager.ActiveEntity.PTZMode != PTZModeType.Absolute)
      {
        return false;
      }
      if (_ptzManager.ActiveEntity.Features.CanAbsolutePan ||
          _ptzManager.ActiveEntity.Features.CanAbsoluteTilt)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Absolute counterpart for zoom, requiring Absolute mode and the absolute-zoom feature.
    /// </summary>
    private bool CheckAbsoluteZoom()
    {
      if (!CheckEntity())
      {
        return false;
      }
      if (_ptzManager.ActiveEntity.PTZMode != PTZModeType.Absolute)
      {
        return false;
      }
      if (_ptzManager.ActiveEntity.Features.CanAbsoluteZoom)
      {
        return true;
      }
      return false;
    }

    #region interface functions

    /// <summary>
    /// Passed straight to the registered camera; unlike the add and change calls below, exceptions
    /// are not caught here.
    /// </summary>
    public Error IsPresetNameValid(string presetName, LightweightEntity presetEntityToExclude = null)
    {
      return _ptzManager.RegisteredCamera.IsPresetNameValid(presetName, presetEntityToExclude);
    }

    /// <summary>
    /// Any exception from the camera is logged at info level and returned as Error.Unknown, so
    /// callers only ever see an Error value.
    /// </summary>
    public Error AddPresetPositionAndEntity(string presetName, bool isUserDefined)
    {
      try
      {
        return _ptzManager.RegisteredCamera.AddPresetPositionAndEntity(presetName, isUserDefined);
      }
      catch (System.Exception e)
      {
        Log.Info("AddPresetPositionAndEntity", "Exception: " + e);
        return Error.Unknown;
      }
    }

    /// <summary>
    /// Uses the same exception handling as AddPresetPositionAndEntity.
    /// </summary>
    public Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined)
    {
      try
      {
        return _ptzManager.RegisteredCamera.ChangePresetPositionAndEntity(entityID, newName, isUserDefined);
      }
      catch (System.Exception e)
      {
        Log.Info("ChangePresetPositionAndEntity", "Exception: " + e);
        return Error.Unknown;
      }
    }

    public Error RemovePresetPosition(LightweightEntity presetEntity)
    {
      return _ptzManager.RegisteredCamera.RemovePresetPosition(presetEntity);
    }

    /// <summary>
    /// Builds a new list on each get, so callers may keep or change it without touching the
    /// camera's collection; with no registered camera the list is empty.
    /// </summary>
    public IEnumerable<PresetPositionEntity> AllPresets
    {
      get
      {
        List<PresetPositionEntity> list = new List<PresetPositionEntity>();
        IMediaAgent camera = _ptzManager.RegisteredCamera;
        if (camera != null)
        {
          foreach (PresetPositionEntity entity in camera.PreSetPositions)
            list.Add(entity);
        }

        return list;
      }
    }

    /// <summary>
    /// Pan, Tilt and Zoom are only available for cameras with support for absolute ptz.
    /// </summary>
    public float CurrentAbsolutePanValue { get; internal set; }

    public float CurrentAbsoluteTiltValue { get; internal set; }

    public float CurrentAbsoluteZoomValue { get; internal set; }

    /// <summary>
    /// Uses checkSensitivity false, so small non-zero speeds are not raised to the minimum level.
    /// </summary>
    public Error ContinuousPanTilt(float panSpeed, float tiltSpeed)
    {
      return ContinuousPanTilt(panSpeed, tiltSpeed, false);
    }

    /// <summary>
    /// Both checks must pass before any speed is computed. If feature limits are present, speeds
    /// are clamped to the maximum level, optionally raised to the minimum level, and sign-flipped
    /// when arrow buttons are switched.
    /// </summary>
    public Error ContinuousPanTilt(float panSpeed, float tiltSpeed, bool checkSensitivity)
    {
      if (!CheckContinuousPanTilt())
      {
        return Error.Unknown;
      }

      if (!CheckPTZRight())
      {
        return Error.Unknown;
      }

      VsFeatures features = _ptzManager.ActiveVsFeatures;
      // Sensitivity is a percentage: a pan speed of 50 with sensitivity 80 becomes 50 * 0.8 = 40.
      float newPanSpeed = panSpeed * (_ptzManager.ActiveEntity.PTZSensitivityValue / 100f);
      float newTiltSpeed = tiltSpeed * (_ptzManager.ActiveEntity.PTZSensitivityValue / 100f);

      if (features != null)
      {
        // Limits are divided by 1000, so a PTZMaxContinuousLevel of 50000 gives 50; a zero limit
        // falls back to 100 for the maximum and 10 for the minimum.
        float maxLevel = features.PTZMaxContinuousLevel / 1000f;
        float minLevel = features.PTZMinContinuousLevel / 1000f;
        if (maxLevel == 0)
          maxLevel = 100;

        if (minLevel == 0)
          minLevel = 10;

        // Clamps to the range from minus to plus the maximum: with a maximum of 100, a speed of
        // 130 becomes 100 and -130 becomes -100.
        if (newPanSpeed < -maxLevel)
        {
          newPanSpeed = -maxLevel;
        }
        else if (newPanSpeed > maxLevel)
        {
          newPanSpeed = maxLevel;
        }

        if (newTiltSpeed < -maxLevel)
        {
          newTiltSpeed = -maxLevel;
        }
        else if (newTiltSpeed > maxLevel)
        {
          newTiltSpeed = maxLevel;
        }

        // Only non-zero speeds are raised, keeping their sign: with a minimum of 10, 4 becomes 10
        // and -4 becomes -10, while 0 stays 0 so a stop request still stops.
        if (checkSensitivity)
        {
          if (newPanSpeed > 0 && newPanSpeed < minLevel)
          {
            newPanSpeed = minLevel;
          }
          else if (newPanSpeed < 0 && newPanSpeed > -minLevel)
          {
            newPanSpeed = -minLevel;
          }

          if (newTiltSpeed > 0 && newTiltSpeed < minLevel)
          {
            newTiltSpeed = minLevel;
          }
          else if (newTiltSpeed < 0 && newTiltSpeed > -minLevel)
          {
            newTiltSpeed = -minLevel;
          }
        }

        // Inversion comes after clamping, so limits apply the same in both directions; when
        // features are null, neither clamping nor inversion happens and the scaled speeds reach
        // the camera unchanged.
        if (_ptzManager.ActiveEntity.SwitchArrowButtons)
        {
          newPanSpeed = -1 * newPanSpeed;
          newTiltSpeed = -1 * newTiltSpeed;
        }
      }

      return _ptzManager.RegisteredCamera.SetContinuousPT(newPanSpeed, newTiltSpeed);
    }

    /// <summary>
    /// The zoom speed goes to the camera without sensitivity scaling or clamping.
    /// </summary>
    public Error ContinuousZoom(float zoom)
    {
      if (!CheckContinuousZoom())
      {
        return Error.Unknown;
      }

      if (!CheckPTZRight())
      {
        return Error.Unknown;
      }

      return _ptzManager.RegisteredCamera.SetContinuousZ(zoom);
    }

    /// <summary>
    /// The values are passed to SetAbsolutePT unchanged once both checks pass.
    /// </summary>
    public Error AbsolutePanTilt(float panSpeed, float tiltSpeed)
    {
      if (!CheckAbsolutePanTilt())
      {
        return Error.Unknown;
      }

      if (!CheckPTZRight())
      {
        return Error.Unknown;
      }

      return _ptzManager.RegisteredCamera.SetAbsolutePT(panSpeed, tiltSpeed);
    }

    public Error AbsoluteZoom(float zoom)
    {
      if (!CheckAbsoluteZoom())
      {
        return Error.Unknown;
      }

      if (!CheckPTZRight())
      {
        return Error.Unknown;
      }

      return _ptzManager.RegisteredCamera.SetAbsoluteZ(zoom);
    }

    /// <summary>
    /// Needs the preset right, and does nothing when that check fails or when no camera or proxy
    /// exists, so callers get no error either way.
    /// </summary>
    public void MoveToHomePostion()
    {
      if (!CheckPresetRight())
        return;
      
      if (_ptzManager.RegisteredCamera != null && _ptzManager.RegisteredCamera.GetProxy() != null)
      {
        _ptzManager.RegisteredCamera.SetHomePosition();
      }
    }

    /// <summary>
    /// Same gating as MoveToHomePostion; the target preset is chosen by name.
    /// </summary>
    public void MoveToPreset(string presetName)
    {
      if (!CheckPresetRight())
        return;

      if (_ptzManager.RegisteredCamera != null && _ptzManager.RegisteredCamera.GetProxy() != null)
      {
        _ptzManager.RegisteredCamera.SetPresetPosition(presetName);
      }
    }

    /// <summary>
    /// Zero-lux, focus and iris calls skip all entity and rights checks and only require a
    /// registered camera.
    /// </summary>
    public void SetZeroLux(bool state)
    {
      if (_ptzManager.RegisteredCamera != null)
      {
        _ptzManager.RegisteredCamera.SetZeroLux(state);
      }
    }

    public void SetAutoZeroLux(bool state)
    {
      if (_ptzManager.RegisteredCamera != null)
      {
        _ptzManager.RegisteredCamera.SetAutoZeroLux(state);
      }
    }

    /// <summary>
    /// Stop, plus and minus send 0, 100 and -100 to ContinuousFocus; the iris methods below use the
    /// same values.
    /// </summary>
    public void ContinuousFocusStop()
    {
      ContinuousFocus(0);
    }

    public void ContinuousFocusPlus()
    {
      ContinuousFocus(100);
    }

    public void ContinuousFocusMinus()
    {
      ContinuousFocus(-100);
    }

    public void ContinuousFocus(float focus)
    {
      if (_ptzManager.RegisteredCamera != null)
      {
        _ptzManager.RegisteredCamera.SetContinuousFocus(focus);
      }
    }

    public void SetAutoFocus(bool state)
    {
      if (_ptzManager.RegisteredCamera != null)
      {
        _ptzManager.RegisteredCamera.SetAutoFocus(state);
      }
    }

    public void ContinuousIrisStop()
    {
      ContinuousIris(0);
    }

    public void ContinuousIrisPlus()
    {
      ContinuousIris(100);
    }

    public void ContinuousIrisMinus()
    {
      ContinuousIris(-100);
    }

    public void ContinuousIris(float iris)
    {
      if (_ptzManager.RegisteredCamera != null)
      {
        _ptzManager.RegisteredCamera.SetContinuousIris(iris);
      }
    }

    public void SetAutoIris(bool state)
    {
      if (_ptzManager.RegisteredCamera != null)
      {
        _ptzManager.RegisteredCamera.SetAutoIris(state);
      }
    }

    #endregion interface functions
  }
}
