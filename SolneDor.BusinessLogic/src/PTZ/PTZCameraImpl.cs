using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.PTZ
{
    /// <summary>
    /// Provides all functionality for PTZ.
    /// </summary>
    public class PTZCameraImpl : IPTZCamera
    {
        #region Members
        /// <summary>
        /// Every check and command below reads ActiveEntity and RegisteredCamera from this manager
        /// at call time, so a camera switch in the manager takes effect on the next call without
        /// rebuilding this object.
        /// </summary>
        private PTZManagerImpl _ptzManager;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(PTZCameraImpl));

        #endregion


        internal PTZCameraImpl(PTZManagerImpl mgr)
        {
            this._ptzManager = mgr;
        }

        /// <summary>
        /// check if the active device could be used
        /// </summary>
        /// <returns></returns>
        private bool CheckEntity()
        {
            // first check if device is present
            if (_ptzManager.ActiveEntity == null)
            {
                // Without an active entity nothing can be checked, so every movement, zoom and
                // preset command that runs this check is refused.
                return false;
            }

            // no PTZ control and no external PTZ - software ptz will be handled by the proxy
            if (false == _ptzManager.ActiveEntity.PTZControlAvailable && _ptzManager.ActiveEntity.ExternalPtzId <= 0)
            {
                // A camera with neither built-in nor external PTZ passes here before Features is
                // read. A null Features does not block it, and neither do the lock and priority
                // flags.
                return true;
            }

            if (null == _ptzManager.ActiveEntity.Features)
            {
                // The capability checks read Features directly, so a null here must stop them
                // before they throw.
                return false;
            }

            // Lock and priority are checked only for cameras with real PTZ. Software PTZ skips
            // both.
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
        /// check PTZ right
        /// </summary>
        /// <returns></returns>
        private bool CheckPTZRight()
        {
            if (!CheckEntity())
            {
                return false;
            }
            // The camera-level right is checked only after the entity passes CheckEntity, so a
            // missing entity returns false instead of throwing on ActiveEntity.ID.
            return GetCameraAgent().UserInformationProvider.CheckUserRights(_ptzManager.ActiveEntity.ID, RightType.CameraPtzControl);
        }

        /// <summary>
        /// check PTZ preset right
        /// </summary>
        /// <returns></returns>
        public bool CheckPresetRight()
        {
            if (!CheckEntity())
            {
                return false;
            }
            // Software PTZ needs no preset right, but CheckEntity has still run, so a missing
            // entity is refused.
            if (!_ptzManager.ActiveEntity.PTZControlAvailable && _ptzManager.ActiveEntity.ExternalPtzId <= 0)
            {
                // software ptz can also executed - velo proxy will handle that!
                // this means PTZ Preset right is not required here
                return true;
            }

            return GetCameraAgent().UserInformationProvider.CheckUserRights(_ptzManager.ActiveEntity.ID, RightType.CameraPresetControl);
        }

        /// <summary>
        /// check feature/function for continuous pan/tilt
        /// </summary>
        /// <returns></returns>
        private bool CheckContinuousPanTilt()
        {
            if (!CheckEntity())
            {
                return false;
            }

            if (!_ptzManager.ActiveEntity.PTZControlAvailable && _ptzManager.ActiveEntity.ExternalPtzId <= 0)
            {
                // software ptz can also executed - velo proxy will handle that!
                return true;
            }

            // check dewarping
            if (_ptzManager.ActiveEntity.Dewarping.Enabled)
            {
                // With dewarping on, the PTZ mode and continuous features are not consulted at
                // all.
                return true;
            }

            if (PTZModeType.Continuous != _ptzManager.ActiveEntity.PTZMode)
            {
                return false;
            }

            // One axis is enough. Pan-only or tilt-only cameras pass. The dewarping part of the
            // test is always false here, because dewarping returned above.
            if (false == _ptzManager.ActiveEntity.Features.CanContinuousPan && false == _ptzManager.ActiveEntity.Features.CanContinuousTilt && false == _ptzManager.ActiveEntity.Dewarping.Enabled)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// check feature/function for continuous zoom
        /// </summary>
        /// <returns></returns>
        private bool CheckContinuousZoom()
        {
            if (!CheckEntity())
            {
                return false;
            }

            if (!_ptzManager.ActiveEntity.PTZControlAvailable && _ptzManager.ActiveEntity.ExternalPtzId <= 0)
            {
                // software ptz can also executed - velo proxy will handle that!
                return true;
            }

            // check dewarping
            if (_ptzManager.ActiveEntity.Dewarping.Enabled)
            {
                return true;
            }

            if (PTZModeType.Continuous != _ptzManager.ActiveEntity.PTZMode)
            {
                return false;
            }

            if (false == _ptzManager.ActiveEntity.Features.CanContinuousZoom)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// check feature/function for absolute pan/tilt
        /// </summary>
        /// <returns></returns>
        private bool CheckAbsolutePanTilt()
        {
            if (!CheckEntity())
            {
                return false;
            }

            // There is no software-PTZ or dewarping bypass for absolute moves. Only a camera in
            // Absolute mode with the matching feature passes.
            if (PTZModeType.Absolute != _ptzManager.ActiveEntity.PTZMode)
            {
                return false;
            }

            if (false == _ptzManager.ActiveEntity.Features.CanAbsolutePan && false == _ptzManager.ActiveEntity.Features.CanAbsoluteTilt)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// check feature/function for absolute zoom
        /// </summary>
        /// <returns></returns>
        private bool CheckAbsoluteZoom()
        {
            if (!CheckEntity())
            {
                return false;
            }

            if (PTZModeType.Absolute != _ptzManager.ActiveEntity.PTZMode)
            {
                return false;
            }

            if (false == _ptzManager.ActiveEntity.Features.CanAbsoluteZoom)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// check if the given preset name could be used
        /// </summary>
        /// <param name="presetName"></param>
        /// <param name="presetEntityToExclude"></param>
        /// <returns>Error.NoError == valid</returns>
        public Error IsPresetNameValid(string presetName, LightweightEntity presetEntityToExclude = null)
        {
            return _ptzManager.RegisteredCamera.IsPresetNameValid(presetName, presetEntityToExclude);
        }

        /// <summary>
        /// add the current position of the camera as a preset
        /// </summary>
        /// <param name="presetName"></param>
        /// <param name="isUserDefined">false == available to all users - true = per user</param>
        /// <returns></returns>
        public Error AddPresetPositionAndEntity(string presetName, bool isUserDefined)
        {
            try
            {
                // Exceptions from the camera agent become Error.Unknown, so callers see an error
                // code and never a throw.
                return _ptzManager.RegisteredCamera.AddPresetPositionAndEntity(presetName, isUserDefined);
            }
            catch (Exception ex)
            {
                Log.Info("AddPresetPositionAndEntity", "Exception: " + ex);
                return Error.Unknown;
            }
        }

        /// <summary>
        /// change the preset name and its entity properties
        /// </summary>
        /// <param name="entityID"></param>
        /// <param name="newName"></param>
        /// <param name="isUserDefined">false == available to all users - true = per user</param>
        /// <returns></returns>
        public Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined)
        {
            try
            {
                return _ptzManager.RegisteredCamera.ChangePresetPositionAndEntity(entityID, newName, isUserDefined);
            }
            catch (Exception ex)
            {
                Log.Info("ChangePresetPositionAndEntity", "Exception: " + ex);
                return Error.Unknown;
            }
        }

        /// <summary>
        /// remove the given preset
        /// </summary>
        /// <param name="presetEntity"></param>
        /// <returns></returns>
        public Error RemovePresetPosition(LightweightEntity presetEntity)
        {
            // Unlike add and change, exceptions here are not caught and reach the caller.
            return _ptzManager.RegisteredCamera.RemovePresetPosition(presetEntity);
        }

        /// <summary>
        /// get all preset related to the current active camera
        /// </summary>
        public IEnumerable<PresetPositionEntity> AllPresets
        {
            get
            {
                var results = new List<PresetPositionEntity>();
                var mediaAgent = _ptzManager.RegisteredCamera;
                // With no registered camera the result is an empty list, never null.
                if (null != mediaAgent)
                {
                    var allPresets = mediaAgent.PreSetPositions;
                    // Copying into a new list stops callers from changing the agent's own
                    // collection.
                    foreach (var preset in allPresets)
                    {
                        results.Add(preset);
                    }
                }
                return results;
            }
        }

        /// <summary>
        /// get the camera agent
        /// </summary>
        /// <returns></returns>
        public IMediaAgent GetCameraAgent()
        {
            return this._ptzManager.RegisteredCamera;
        }

        /// <summary>
        /// get the current absolute pan value
        /// </summary>
        public float CurrentAbsolutePanValue { get; internal set; }

        /// <summary>
        /// get the current absolute tilt value
        /// </summary>
        public float CurrentAbsoluteTiltValue { get; internal set; }

        /// <summary>
        /// get the current absolute zoom value
        /// </summary>
        public float CurrentAbsoluteZoomValue { get; internal set; }

        /// <summary>
        /// execute continuous pan-tilt movement
        /// </summary>
        /// <param name="panSpeed"></param>
        /// <param name="tiltSpeed"></param>
        /// <returns></returns>
        public Error ContinuousPanTilt(float panSpeed, float tiltSpeed)
        {
            // The plain overload never applies the minimum-speed floor.
            return ContinuousPanTilt(panSpeed, tiltSpeed, false);

        }
        public Error ContinuousPanTilt(float panSpeed, float tiltSpeed, bool checkSensitivity)
        {
            // The capability check runs before the rights check. Both failures return the same
            // Error.Unknown, so the caller cannot tell them apart.
            if (!CheckContinuousPanTilt())
            {
                return Error.Unknown;
            }
            if (!CheckPTZRight())
            {
                return Error.Unknown;
            }


            var camFeatures = _ptzManager.ActiveVsFeatures;
            // Sensitivity is a percentage. For example, a speed of 50 at sensitivity 40 becomes 50
            // * 0.4 = 20.
            float adjustedPanSpeed = panSpeed * (_ptzManager.ActiveEntity.PTZSensitivityValue / 100f);
            float adjustedTiltSpeed = tiltSpeed * (_ptzManager.ActiveEntity.PTZSensitivityValue / 100f);
            if (null != camFeatures)
            {
                // The feature levels are stored scaled by 1000. For example, a level of 60000
                // gives a limit of 60.
                var maxPtzSpeed = camFeatures.PTZMaxContinuousLevel / 1000f;
                var minPtzSpeed = camFeatures.PTZMinContinuousLevel / 1000f;

                // A level of 0 means none is set, so the default is 100 for the maximum and 10 for
                // the minimum.
                if (0 == maxPtzSpeed)
                {
                    maxPtzSpeed = 100;
                }

                if (0 == minPtzSpeed)
                {
                    minPtzSpeed = 10;
                }

                // Each axis is clamped on its own to the range from -max to +max, and the sign is
                // kept.
                if (adjustedPanSpeed < -maxPtzSpeed)
                {
                    adjustedPanSpeed = -maxPtzSpeed;
                }
                else if (adjustedPanSpeed > maxPtzSpeed)
                {
                    adjustedPanSpeed = maxPtzSpeed;
                }

                if (adjustedTiltSpeed < -maxPtzSpeed)
                {
                    adjustedTiltSpeed = -maxPtzSpeed;
                }
                else if (adjustedTiltSpeed > maxPtzSpeed)
                {
                    adjustedTiltSpeed = maxPtzSpeed;
                }

                // The floor lifts small non-zero speeds to the minimum so the camera still moves.
                // For example, with a minimum of 10, 3 becomes 10 and -3 becomes -10. Zero stays
                // zero, so a stop is still sent.
                if (checkSensitivity)
                {
                    if (adjustedPanSpeed > 0f && adjustedPanSpeed < minPtzSpeed)
                    {
                        adjustedPanSpeed = minPtzSpeed;
                    }
                    else if (adjustedPanSpeed < 0f && adjustedPanSpeed > -minPtzSpeed)
                    {
                        adjustedPanSpeed = -minPtzSpeed;
                    }

                    if (adjustedTiltSpeed > 0f && adjustedTiltSpeed < minPtzSpeed)
                    {
                        adjustedTiltSpeed = minPtzSpeed;
                    }
                    else if (adjustedTiltSpeed < 0f && adjustedTiltSpeed > -minPtzSpeed)
                    {
                        adjustedTiltSpeed = -minPtzSpeed;
                    }
                }

                // Reversing direction comes last, after clamping and the floor, so both limits are
                // symmetric and unchanged by it.
                if(_ptzManager.ActiveEntity.SwitchArrowButtons)
                {
                    adjustedPanSpeed = -1 * adjustedPanSpeed;
                    adjustedTiltSpeed = -1 * adjustedTiltSpeed;
                }


            }

            // Without camera features, the speeds go out scaled by sensitivity only. They are not
            // clamped, floored or reversed.
            return this._ptzManager.RegisteredCamera.SetContinuousPanTilt(adjustedPanSpeed, adjustedTiltSpeed);
        }

        /// <summary>
        /// start continuous zoom movement
        /// </summary>
        /// <param name="zoom"></param>
        /// <returns></returns>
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

            return this._ptzManager.RegisteredCamera.SetContinuousZoom(zoom);
        }

        /// <summary>
        /// start absolute pan tilt
        /// </summary>
        /// <param name="panSpeed"></param>
        /// <param name="tiltSpeed"></param>
        /// <returns></returns>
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

            return _ptzManager.RegisteredCamera.SetAbsolutePanTilt(panSpeed, tiltSpeed);
        }

        /// <summary>
        /// start absolute zoom
        /// </summary>
        /// <param name="zoom"></param>
        /// <returns></returns>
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
            return _ptzManager.RegisteredCamera.SetAbsoluteZoom(zoom);
        }

        /// <summary>
        /// move to camera to HOME
        /// </summary>
        public void MoveToHomePostion()
        {
            if (!CheckPresetRight())
            {
                return;
            }

            // The home and preset moves fail silently, with no error code, when the right, the
            // camera agent or its proxy is missing.
            if (_ptzManager.RegisteredCamera != null && _ptzManager.RegisteredCamera.GetProxy() != null)
            {
                this._ptzManager.RegisteredCamera.SetHomePosition();
            }
        }

        /// <summary>
        /// move to camera preset postion
        /// </summary>
        /// <param name="presetName"></param>
        public void MoveToPreset(string presetName)
        {
            if (!CheckPresetRight())
            {
                return;
            }

            if (_ptzManager.RegisteredCamera != null && _ptzManager.RegisteredCamera.GetProxy() != null)
            {
                this._ptzManager.RegisteredCamera.SetPresetPosition(presetName);
            }
        }

        /// <summary>
        /// set zero-lux feature for a camera
        /// </summary>
        /// <param name="state"></param>
        public void SetZeroLux(bool state)
        {
            // Unlike the movement commands, the zero-lux, focus and iris commands check neither
            // rights nor capabilities, only that a camera agent exists.
            if (_ptzManager.RegisteredCamera != null)
            {
                this._ptzManager.RegisteredCamera.SetZeroLux(state);
            }
        }

        /// <summary>
        /// set auto-zero-lux feature for a camera
        /// </summary>
        /// <param name="state"></param>
        public void SetAutoZeroLux(bool state)
        {
            if (_ptzManager.RegisteredCamera != null)
            {
                this._ptzManager.RegisteredCamera.SetAutoZeroLux(state);
            }
        }


        public void ContinuousFocusStop()
        {
            // Focus and iris take 0 to stop and +100 or -100 for full speed in either direction.
            // These values are passed through without sensitivity scaling.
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
            if ((null != this._ptzManager.RegisteredCamera))
            {
                this._ptzManager.RegisteredCamera.SetContinuousFocus(focus);
            }
        }

        public void SetAutoFocus(bool state)
        {
            if ((null != this._ptzManager.RegisteredCamera))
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
            if ((null != this._ptzManager.RegisteredCamera))
            {
                this._ptzManager.RegisteredCamera.SetContinuousIris(iris);
            }
        }

        public void SetAutoIris(bool state)
        {
            if ((null != this._ptzManager.RegisteredCamera))
            {
                _ptzManager.RegisteredCamera.SetAutoIris(state);
            }
        }
    }
}
