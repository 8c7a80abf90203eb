namespace SolneDor.BusinessLogic.PTZ
{
  using System.Collections.Generic;
  using SolneDor.Base;
  using SolneDor.BusinessLogic.HeavyweightEntities;

  /// <summary>
  /// The <see cref="PTZCamera"/> interface.
  /// </summary>
  public interface PTZCamera
  {
    /// <summary>
    /// Checks if the preset name specified already exists.
    /// </summary>
    /// <param name="presetName">The name of the preset.</param>
    /// <param name="presetEntityToExclude">additionally specified preset entity to exclude from the check.</param>
    Error IsPresetNameValid(string presetName, LightweightEntity presetEntityToExclude = null);

    /// <summary>
    /// Adds preset position and entity.
    /// </summary>
    /// <param name="presetName">The name of the preset.</param>
    /// <param name="isUserDefined">The value whether the entry is user defined.</param>
    Error AddPresetPositionAndEntity(string presetName, bool isUserDefined);

    /// <summary>
    /// Removes a preset position and its entity.
    /// </summary>
    /// <param name="presetEntity">The entity associated with this preset position.</param>
    Error RemovePresetPosition(LightweightEntity presetEntity);

    /// <summary>
    /// Changes the name and userDefined status of an existing preset position and entity.
    /// </summary>
    /// <param name="entityID">The id of the entity to change.</param>
    /// <param name="newName">The new name of the preset position and the entity.</param>
    /// <param name="isUserDefined">The value whether the entry is user defined.</param>
    Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined);

    /// <summary>
    /// Gets all presets known to the camera instance.
    /// </summary>
    IEnumerable<PresetPositionEntity> AllPresets { get; }

    /// <summary>
    /// Gets the camera's current absolute pan value.
    /// </summary>
    float CurrentAbsolutePanValue { get; }

    /// <summary>
    /// Gets the camera's current absolute tilt value.
    /// </summary>
    float CurrentAbsoluteTiltValue { get; }

    /// <summary>
    /// Gets the camera's current absolute zoom value.
    /// </summary>
    float CurrentAbsoluteZoomValue { get; }

    /// <summary>
    /// Moves the camera in the given pan/tilt direction with the given speed.
    /// </summary>
    /// <param name="panSpeed">The pan speed. Use 0 for STOP, -1 for LEFT, 1 for RIGHT.</param>
    /// <param name="tiltSpeed">The tilt speed. Use 0 for STOP, -1 for DOWN, 1 for UP.</param>
    /// <param name="checkSensitivity">
    ///   <para>Checks speed changes in relation in comparison to current speeds. Speeds with low sensitivity
    ///   will not throw a SensitivityError for repeatedly use.</para>
    /// </param>
    /// <returns>An error, if task is cancelled.</returns>
    Error ContinuousPanTilt(float panSpeed, float tiltSpeed, bool checkSensitivity);

    /// <summary>
    /// Moves the camera in the given pan/tilt direction with the given speed.
    /// </summary>
    /// <param name="panSpeed">The pan speed. Use 0 for STOP, -1 for LEFT, 1 for RIGHT.</param>
    /// <param name="tiltSpeed">The tilt speed. Use 0 for STOP, -1 for DOWN, 1 for UP.</param>
    /// <returns>An error, if task is cancelled.</returns>
    Error ContinuousPanTilt(float panSpeed, float tiltSpeed);

    /// <summary>
    /// Zooms the camera in the given direction with the given speed.
    /// </summary>
    /// <param name="zoom">The zoom speed. Use 0 for STOP, -1 for WIDE, 1 for TELE.</param>
    /// <returns>An error, if task is cancelled.</returns>
    Error ContinuousZoom(float zoom);

    /// <summary>
    /// Move the camera in the given pan/tilt direction with the given speed.
    /// </summary>
    /// <param name="panSpeed">The pan speed. Use 0.0 for LEFT, 0.5 for middle, 1.0 for RIGHT.</param>
    /// <param name="tiltSpeed">The tilt speed. Use 0.0 for BOTTOM, 0.5 for middle, 1.0 for UP.</param>
    /// <returns>An error, if task is cancelled.</returns>
    Error AbsolutePanTilt(float panSpeed, float tiltSpeed);
    
    /// <summary>
    /// Zooms the camera absolutely.
    /// </summary>
    /// <param name="zoom">The zoom position. Use 0.0 for WIDE, 1.0 for TELE.</param>
    /// <returns>An error, if task is cancelled.</returns>
    Error AbsoluteZoom(float zoom);
    
    /// <summary>
    /// Moves to home postion.
    /// </summary>
    void MoveToHomePostion();
    
    /// <summary>
    /// Moves to preset.
    /// </summary>
    /// <param name="presetName">Name of the preset.</param>
    void MoveToPreset(string presetName);
    
    /// <summary>
    /// Switches the zero lux setting of the camera.
    /// </summary>
    /// <param name="state">The new state.</param>
    void SetZeroLux(bool state);
    
    /// <summary>
    /// Switches the auto zero lux setting of the camera.
    /// </summary>
    /// <param name="state">The new state.</param>
    void SetAutoZeroLux(bool state);
    
    /// <summary>
    /// Switches the auto focus setting of the camera.
    /// </summary>
    /// <param name="state">The new state.</param>
    void SetAutoFocus(bool state);
    
    /// <summary>
    /// Sets the camera's focus to a continuous value.
    /// </summary>
    /// <param name="focus">The focus, 0.0 = INF, 1.0 = NEAR.</param>
    void ContinuousFocus(float focus);
    
    /// <summary>
    /// Sets the camera's focus to increase.
    /// </summary>
    void ContinuousFocusPlus();
    
    /// <summary>
    /// Sets the camera's focus to decrease.
    /// </summary>
    void ContinuousFocusMinus();
    
    /// <summary>
    /// Continuous focus stop.
    /// </summary>
    void ContinuousFocusStop();
    
    /// <summary>
    /// Switches the auto iris setting of the camera.
    /// </summary>
    /// <param name="state">The new state</param>
    void SetAutoIris(bool state);
    
    /// <summary>
    /// Sets the camera's iris to a continuous value.
    /// </summary>
    /// <param name="iris">The iris, 0.0 = CLOSED, 1.0 = OPEN.</param>
    void ContinuousIris(float iris);
    
    /// <summary>
    /// Sets the camera's iris to open larger.
    /// </summary>
    void ContinuousIrisPlus();
    
    /// <summary>
    /// Sets the camera's iris to close down.
    /// </summary>
    void ContinuousIrisMinus();
    
    /// <summary>
    /// Continuous iris stop.
    /// </summary>
    void ContinuousIrisStop();

    /// <summary>
    /// Gets the camera agent.
    /// </summary>
    /// <returns>The camera media agent.</returns>
    IMediaAgent GetCameraAgent();
  }
}
