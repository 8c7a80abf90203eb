/*
 * Declares the control surface of a pan-tilt-zoom camera. It covers preset management and
 * continuous and absolute pan, tilt and zoom moves, all of which return an Error. It also reads
 * back the current absolute position. Focus, iris and zero-lux controls return nothing, so callers
 * get no result from them.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.PTZ
{
    public interface IPTZCamera
    {
        /// <summary>
        /// Passing an entity leaves that preset out of the name check; the default is null.
        /// </summary>
        Error IsPresetNameValid(string presetName, LightweightEntity presetEntityToExclude = null);
        Error AddPresetPositionAndEntity(string presetName, bool isUserDefined);
        Error RemovePresetPosition(LightweightEntity presetEntity);
        /// <summary>
        /// Finds the preset by entity ID, while RemovePresetPosition takes the lightweight entity
        /// itself.
        /// </summary>
        Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined);
        IEnumerable<PresetPositionEntity> AllPresets { get; }
        float CurrentAbsolutePanValue { get; }
        float CurrentAbsoluteTiltValue { get; }
        float CurrentAbsoluteZoomValue { get; }
        /// <summary>
        /// This overload takes a checkSensitivity flag; the next one omits it.
        /// </summary>
        Error ContinuousPanTilt(float panSpeed, float tiltSpeed, bool checkSensitivity);
        Error ContinuousPanTilt(float panSpeed, float tiltSpeed);
        Error ContinuousZoom(float zoom);
        Error AbsolutePanTilt(float panSpeed, float tiltSpeed);
        Error AbsoluteZoom(float zoom);
        void MoveToHomePostion();
        void MoveToPreset(string presetName);

        void SetZeroLux(bool state);
        void SetAutoZeroLux(bool state);
        void SetAutoFocus(bool state);
        void ContinuousFocus(float focus);
        void ContinuousFocusPlus();
        void ContinuousFocusMinus();
        void ContinuousFocusStop();
        void SetAutoIris(bool state);
        void ContinuousIris(float iris);
        void ContinuousIrisPlus();
        void ContinuousIrisMinus();
        void ContinuousIrisStop();

        /// <summary>
        /// Returns the same IMediaAgent type that IPTZManager registers as its active camera.
        /// </summary>
        IMediaAgent GetCameraAgent();
    }
}
