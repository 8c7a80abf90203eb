namespace SolneDor.BusinessLogic.PTZ
{
  using System;
  using SolneDor.Base;
  using SolneDor.BusinessLogic.Camera;
  using SolneDor.BusinessLogic.HeavyweightEntities;

  /// <summary>
  /// Hierarchically orders accessing cameras on a PTZManager instance.
  /// </summary>
  /// <remarks>
  /// Heavy weighted entities can only be accessed by giving the corresponding camera or the PTZCamera object via "RegisterActiveCamera".
  /// Only one active camera for each installation will be accepted.
  /// Active just means, that the "PTZCamera" interface receives and distributes heavy weighted entities.
  /// This allows distinction between several cameras on one installation object and also parallel access for cameras on
  /// different installations.
  /// Other methods, like recording, motion detection, etc. do not need this detour.
  /// </remarks>
  public interface PTZManager : IDisposable
  {
    #region Events

    /// <summary>
    /// An event that notifies if the active camera changes.
    /// </summary>
    event Action ActiveCameraChanged;

    /// <summary>
    /// An event that notifies the current camera's camlock changes.
    /// </summary>
    event Action<CamLock> ActiveCameraCamLockChanged;

    /// <summary>
    /// An event that notifies the current camera's campriority changes.
    /// </summary>
    event Action<CamPriority> ActiveCameraCamPriorityChanged;

    /// <summary>
    /// An event that notifies if the active cameras backup presets change.
    /// </summary>
    event Action ActiveCameraPresetsChanged;

    /// <summary>
    /// An event that notifies if the active cameras absolute PTZ value changes
    /// </summary>
    event Action ActiveCameraAbsolutePTZChanged;

    /// <summary>
    /// An event that receives the current preset list.
    /// </summary>
    event Action<MediaFrame> NewPresetInfoEvent;

    /// <summary>
    /// An event that notifies if the received authentication data changes.
    /// </summary>
    event Action AuthDataChanged;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the PTZ camera proxy.
    /// </summary>
    PTZCamera PTZCameraProxy { get; }

    /// <summary>
    /// Gets the VideoSource entity of the active camera.
    /// </summary>
    /// <value>
    /// The active entity.
    /// </value>
    VideoSourceEntity ActiveEntity { get; }

    /// <summary>
    /// Gets the lightweight entity (view component) of the active camera.
    /// This may be a link entity.
    /// </summary>
    /// <value>
    /// The active lightweight entity, which may be a view component as well.
    /// </value>
    LightweightEntity ActiveLightweightEntity { get; }

    /// <summary>
    /// Gets the Vs facilities of the active camera and profile.
    /// </summary>
    VsFeatures ActiveVsFeatures { get; }

    /// <summary>
    /// Gets the value indicating whether the PTZ cam is enabled.
    /// </summary>
    bool PTZEnabled { get; }

    /// <summary>
    /// Gets a value indicating whether the current ptz camera preview remote control is locked by another user.
    /// </summary>
    bool PTZLockActive { get; }

    /// <summary>
    /// Gets the name of the user locking the current ptz cam remote control.
    /// </summary>
    string PTZLockUserName { get; }

    /// <summary>
    /// Gets the value indicating whether the current ptz camera preview remote control is set to priority 5 and only the current user can move the cam.
    /// </summary>
    bool PTZPriorityActive { get; }

    /// <summary>
    /// Gets the name of the entity with priority 5 overriding the current ptz camera preview remote control.
    /// </summary>
    string PTZPriorityEntityName { get; }

    /// <summary>
    /// Gets the type of the entity with priority 5 overriding the current ptz camera preview remote control.
    /// </summary>
    string PTZPriorityEntityType { get; }
    #endregion

    #region Methods

    /// <summary>
    /// Registers the specified camera for PTZ input management.
    /// </summary>
    /// <param name="cam">The camera.</param>
    void RegisterActiveCamera (IMediaAgent cam);

    /// <summary>
    /// Deregisters the currently active camera for PTZ.
    /// </summary>
    void DeregisterActiveCamera ();

    /// <summary>
    /// Gets the camera MediaAgent which is currently registered for PTZ purposes.
    /// </summary>
    IMediaAgent RegisteredCamera { get; }

    #endregion Methods
  }
}
