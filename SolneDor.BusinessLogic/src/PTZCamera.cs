using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// This interface defines which methods a camera class need to call to
    /// integrate PTZ.
    /// </summary>
    public interface PTZCamera
    {
        /// <summary>
        /// Checks whether a preset name is valid that is to be put on an additional entity.
        /// </summary>
        /// <param name="presetName">The name which is intended for an additional entity</param>
        /// <param name="presetEntityToExclude">An entity that can be excluded for the check process. For example if you rename an instance of that entity</param>
        /// <returns>Success flag</returns>
        Error IsPresetNameValid(string presetName, LightweightEntity presetEntityToExclude = null);

        /// <summary>
        /// Adds a preset position and an entity for an already in place preset position.
        /// </summary>
        /// <param name="presetName">Name of the preset position.</param>
        /// <param name="isUserDefined">Indicates if the entity is a userdefined preset entity.</param>
        Error AddPresetPositionAndEntity(string presetName, bool isUserDefined);


        /// <summary>
        /// Removes a preset position and an entity.
        /// </summary>
        /// <param name="presetEntity">The entity of the preset position.</param>
        Error RemovePresetPosition(LightweightEntity presetEntity);


        /// <summary>
        /// Changes the preset position and the underlying entity.
        /// </summary>
        /// <param name="entityID">The entity ID of the preset position.</param>
        /// <param name="newName">The name to rename the position and the entity to.</param>
        /// <param name="isUserDefined">Indicates if the entity is a user defined entity.</param>
        Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined);

        /// <summary>
        /// Returns an IEnumerable of all preset positions defined for this camera.
        /// </summary>
        IEnumerable<PresetPositionEntity> AllPresets { get; }

        /// <summary>
        /// Returns the absolute pan value the camera currently is at
        /// </summary>
        float CurrentAbsolutePanValue { get; }

        /// <summary>
        /// Returns the absolute tilt value the camera currently is at
        /// </summary>
        float CurrentAbsoluteTiltValue { get; }

        /// <summary>
        /// Returns the absolute zoom value the camera currently is at
        /// </summary>
        float CurrentAbsoluteZoomValue { get; }

        // methods

        /// <summary>
        /// Continuous pan tilt, checks sensitivity
        /// </summary>
        /// <param name="panSpeed"></param>
        /// <param name="tiltSpeed"></param>
        /// <param name="checkSensitivity"></param>
        /// <returns></returns>
        Error ContinuousPanTilt(float panSpeed, float tiltSpeed, bool checkSensitivity);

        /// <summary>
        /// Defines continuous pan/tilt movement of the camera.
        /// </summary>
        /// <param name="panSpeed">The Pan speed</param>
        /// <param name="tiltSpeed">The Tilt speed</param>
        /// <returns>The success flag of the procedure.</returns>
        Error ContinuousPanTilt( float panSpeed, float tiltSpeed );

        /// <summary>
        /// Defines continuous zoom movement of the camera.
        /// </summary>
        /// <param name="zoom">The zoom.</param>
        /// <returns>Success flag of the action.</returns>
        Error ContinuousZoom( float zoom );

        /// <summary>
        /// Defines absolute pan/tilt movement of camera
        /// </summary>
        /// <param name="panSpeed">The pan speed</param>
        /// <param name="tiltSpeed">The tilt speed</param>
        /// <returns>The success flag of the procedure</returns>
        Error AbsolutePanTilt(float panSpeed, float tiltSpeed );

        /// <summary>
        /// Defines absolute zoom of the camera.
        /// </summary>
        /// <param name="zoom">The zoom value.</param>
        /// <returns></returns>
        Error AbsoluteZoom(float zoom);

        /// <summary>
        /// Defines absolute movement of camera to home position.
        /// </summary>
        void MoveToHomePostion();

        /// <summary>
        /// Defines absolute movement of camera to specific preset.
        /// </summary>
        /// <param name="presetName">The preset name</param>
        void MoveToPreset(string presetName);

        /// <summary>
        /// Sets the digital Zero Lux on. It will turn the camera to black & white
        /// </summary>
        /// <param name="state">The new state of the digital zero lux.</param>
        void SetZeroLux( bool state );

        /// <summary>
        /// Sets the digital Zero Lux auto on. 
        /// </summary>
        /// <param name="state">The new state of the auto digital zero lux.</param>
        void SetAutoZeroLux( bool state);

        /// <summary>
        /// Sets the focus to automatic mode.
        /// </summary>
        /// <param name="state">The new state of the automatic focusing.</param>
        void SetAutoFocus( bool state);

        /// <summary>
        /// Continuously moves the focus in the selected direction.
        /// </summary>
        /// <param name="focus">The new "speed" of the focus.</param>
        void ContinuousFocus( float focus);

        /// <summary>
        /// Causes the camera to focus onto a nearer object.
        /// </summary>
        void ContinuousFocusPlus();

        /// <summary>
        /// Causes the camera to focus onto a further away object.
        /// </summary>
        void ContinuousFocusMinus();

        /// <summary>
        /// Stops the actual focusing in whatever direction.
        /// </summary>
        void ContinuousFocusStop();

        /// <summary>
        /// Sets the iris to automatic mode.
        /// </summary>
        /// <param name="state">The new state of the automatic iriing.</param>
        void SetAutoIris( bool state );

        /// <summary>
        /// Continuously moves the iris in the selected direction.
        /// </summary>
        /// <param name="iris">The new "speed" of the iris.</param>
        void ContinuousIris( float iris);

        /// <summary>
        /// Closes the iris.
        /// </summary>
        void ContinuousIrisPlus();

        /// <summary>
        /// Opens the iris.
        /// </summary>
        void ContinuousIrisMinus();

        /// <summary>
        /// Stops the actual cl/op/en/ing of the iris in whatever direction.
        /// </summary>
        void ContinuousIrisStop();

        /// <summary>
        /// Returns the IMediaAgent of the current camera object.
        /// </summary>
        /// <returns></returns>
        IMediaAgent GetCameraAgent();
    }
}
