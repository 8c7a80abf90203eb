/*
 * Pushes pan, tilt, zoom, iris, focus and zero-lux changes to a camera by comparing the handler's
 * required PTZ state with the state last requested. DoAnalogPTZ runs a fixed series of checks;
 * each check that finds a difference first copies the required values into the requested state, so
 * the same difference is not sent twice, then queues the camera call on a background task through
 * UpdatePtzValue. Each check returns whether anything was queued, and the checks chain that flag
 * into one result. Relative moves are simulated as a short continuous move followed by zeroing the
 * relative values and calling the handler's DoTimedPTZ. Continuous and relative moves set absolute
 * fields to int.MinValue so that any later absolute target differs and is sent.
 */
using System;
using System.Threading.Tasks;

namespace SolneDor.BusinessLogic.Camera
{
    internal class PTZEngine : IPTZEngine
    {
        /// <summary>
        /// These return references into the handler, so every assignment through them changes the
        /// handler's own state rather than a copy, and both states are shared with any other code
        /// holding the same handler.
        /// </summary>
        private ref PTZState RequiredPTZState => ref _iTimedPTZHandler.RequiredPTZState;
        private ref PTZState RequestedPTZState => ref _iTimedPTZHandler.RequestedPTZState;
        private SolneDor.DataAccess.Cameras.ICameraProxy CamProxy => _iTimedPTZHandler.CamProxy;

        private string CamName => _iTimedPTZHandler.Entity?.Name;
        private static readonly Base.ILogger Log = Base.LoggerFactory.GetLogger(typeof(PTZEngine));
        private readonly ITimedPTZHandler _iTimedPTZHandler;
        /// <summary>
        /// How long a continuous move runs when it stands in for a relative pan, tilt or zoom step
        /// before the relative values are zeroed again.
        /// </summary>
        private static readonly TimeSpan RelativePTZSimulationDuration = TimeSpan.FromMilliseconds(250);

        internal PTZEngine(ITimedPTZHandler handler)
        {
            _iTimedPTZHandler = handler;
        }

        /// <summary>
        /// Every check runs even when an earlier one queued a command; the flag only accumulates,
        /// so the result is true if any command was queued. The commands run on separate tasks, so
        /// they may reach the camera in a different order from the order they were queued here.
        /// </summary>
        public bool DoAnalogPTZ()
        {
            // Only this check starts the flag; all later checks receive it and can only turn it to
            // true.
            var ptzDone = DoPTZCenter();
            ptzDone = DoPTZAbsolutePanTilt(ptzDone);
            ptzDone = DoPTZAbsoluteZoom(ptzDone);     
            ptzDone = DoPTZRelativePanTilt(ptzDone);
            ptzDone = DoPTZRelativeZoom(ptzDone);
            ptzDone = DoPTZContinuousPanTiltZoom(ptzDone);
            ptzDone = PTZIrisChecks(ptzDone);
            ptzDone = PTZFocusChecks(ptzDone);
            if (RequiredPTZState.ZeroLux != RequestedPTZState.ZeroLux)
            {
                RequestedPTZState.ZeroLux = RequiredPTZState.ZeroLux;
                UpdatePtzValue(ReqSetZeroLux);
                ptzDone = true;
            }
            if (RequiredPTZState.AutoZeroLux != RequestedPTZState.AutoZeroLux)
            {
                // The auto setting is compared as a number and sent as on or off: for example
                // requested 0 and required 1 gives true, while requested 1 and required 0 gives
                // false.
                var newZeroLuxValue = RequiredPTZState.AutoZeroLux > RequestedPTZState.AutoZeroLux;
                RequestedPTZState.AutoZeroLux = RequiredPTZState.AutoZeroLux;
                UpdatePtzValue(state => ReqSetAutoZeroLux(state, newZeroLuxValue));
                ptzDone = true;
            }
            return ptzDone;
        }

        private bool DoPTZCenter()
        {
            var ptzDone = false;
            // A change on either axis sends both coordinates together.
            if (RequiredPTZState.CenterX != RequestedPTZState.CenterX ||
                RequiredPTZState.CenterY != RequestedPTZState.CenterY)
            {
                RequestedPTZState.CenterX = RequiredPTZState.CenterX;
                RequestedPTZState.CenterY = RequiredPTZState.CenterY;
                // The center values are read from the required state when the task runs, not when
                // it is queued, so a newer center set in between is the one sent, while the
                // requested state keeps the older value and the next pass sends the center again.
                UpdatePtzValue(state =>
                {
                    var result = CamProxy.ReqSetCenterPTZ(RequiredPTZState.UserProfile.ID,
                        RequiredPTZState.UserProfile.PTZPriority,
                        RequiredPTZState.UserProfile.PTZPriorityTimeout, RequiredPTZState.CenterX,
                        RequiredPTZState.CenterY);
                    if (result != Base.Error.OK)
                    {
                        Log.Warn(nameof(DoPTZCenter), CamName + " returned [ " + result + " ]");
                    }
                });
                ptzDone = true;
            }
            return ptzDone;
        }

        private bool DoPTZAbsolutePanTilt(bool ptzDone)
        {
            if (RequiredPTZState.AbsPan != RequestedPTZState.AbsPan ||
                RequiredPTZState.AbsTilt != RequestedPTZState.AbsTilt)
            {
                // The values are captured in locals so the command sends exactly what was copied
                // into the requested state, even if the required state changes before the task
                // runs.
                var absPan = RequiredPTZState.AbsPan;
                var absTilt = RequiredPTZState.AbsTilt;
                RequestedPTZState.AbsPan = absPan;
                RequestedPTZState.AbsTilt = absTilt;
                UpdatePtzValue(state =>
                {
                    var result = ReqSetAbsolutePanTilt(RequiredPTZState, absPan, absTilt);
                    if (result != Base.Error.OK)
                    {
                        Log.Warn(nameof(DoPTZAbsolutePanTilt), CamName + " returned [ " + result + " ]");
                    }
                });
                ptzDone = true;
            }
            return ptzDone;
        }

        private bool PTZFocusChecks(bool ptzDone)
        {
            if (RequiredPTZState.AbsFocus != RequestedPTZState.AbsFocus)
            {
                RequestedPTZState.AbsFocus = RequiredPTZState.AbsFocus;
                UpdatePtzValue(ReqSetAbsoluteFocus);
                ptzDone = true;
            }

            if (RequiredPTZState.RelFocus != RequestedPTZState.RelFocus)
            {
                RequestedPTZState.RelFocus = RequiredPTZState.RelFocus;
                UpdatePtzValue(ReqSetRelativeFocus);
                ptzDone = true;
            }

            if (RequiredPTZState.FocusSpeed != RequestedPTZState.FocusSpeed)
            {
                RequestedPTZState.FocusSpeed = RequiredPTZState.FocusSpeed;
                UpdatePtzValue(ReqSetContinuousFocus);
                ptzDone = true;
            }

            if (RequiredPTZState.AutoFocus != RequestedPTZState.AutoFocus)
            {
                // Same on/off rule as for auto zero-lux: a larger required value switches auto
                // focus on, a smaller one switches it off.
                var newFocusValue = RequiredPTZState.AutoFocus > RequestedPTZState.AutoFocus;
                RequestedPTZState.AutoFocus = RequiredPTZState.AutoFocus;
                UpdatePtzValue(state => ReqSetAutoFocus(RequiredPTZState, newFocusValue));
                ptzDone = true;
            }
            return ptzDone;
        }

        private bool PTZIrisChecks(bool ptzDone)
        {
            if (RequiredPTZState.AbsIris != RequestedPTZState.AbsIris)
            {
                RequestedPTZState.AbsIris = RequiredPTZState.AbsIris;
                UpdatePtzValue(ReqSetAbsoluteIris);
                ptzDone = true;
            }

            if (RequiredPTZState.RelIris != RequestedPTZState.RelIris)
            {
                RequestedPTZState.RelIris = RequiredPTZState.RelIris;
                UpdatePtzValue(ReqSetRelativeIris);
                ptzDone = true;
            }

            if (RequiredPTZState.IrisSpeed != RequestedPTZState.IrisSpeed)
            {
                RequestedPTZState.IrisSpeed = RequiredPTZState.IrisSpeed;
                UpdatePtzValue(ReqSetContinuousIris);
                ptzDone = true;
            }

            if (RequiredPTZState.AutoIris != RequestedPTZState.AutoIris)
            {
                // A larger required value switches auto iris on, a smaller one switches it off.
                var newIrisValue = RequiredPTZState.AutoIris > RequestedPTZState.AutoIris;
                RequestedPTZState.AutoIris = RequiredPTZState.AutoIris;
                UpdatePtzValue(state => ReqSetAutoIris(RequiredPTZState, newIrisValue));
                ptzDone = true;
            }

            return ptzDone;
        }

        private bool DoPTZAbsoluteZoom(bool ptzDone)
        {
            if (RequiredPTZState.AbsZoom != RequestedPTZState.AbsZoom)
            {
                var absZoom = RequiredPTZState.AbsZoom;
                RequestedPTZState.AbsZoom = absZoom;
                UpdatePtzValue(state =>
                {
                    var result = CamProxy.ReqSetAbsoluteZ(RequiredPTZState.UserProfile.ID,
                        RequiredPTZState.UserProfile.PTZPriority,
                        RequiredPTZState.UserProfile.PTZPriorityTimeout, absZoom);
                    if (result != Base.Error.OK)
                    {
                        Log.Warn(nameof(DoPTZAbsoluteZoom), CamName + " returned [ " + result + " ]");
                    }
                });
                ptzDone = true;
            }

            return ptzDone;
        }

        private bool DoPTZRelativePanTilt(bool ptzDone)
        {
            // Relative pan and tilt are sent as speeds of a continuous move; the task blocks its
            // thread for the simulation duration, zeroes the required relative values and calls
            // DoTimedPTZ. If that pass reaches this check again, the zeroed required values now
            // differ from the requested ones, so a continuous move with zero pan and tilt is
            // queued; after that second pass both states hold zero and nothing more is sent.
            if (RequiredPTZState.RelPan != RequestedPTZState.RelPan ||
                RequiredPTZState.RelTilt != RequestedPTZState.RelTilt)
            {
                RequestedPTZState.RelPan = RequiredPTZState.RelPan;
                RequestedPTZState.RelTilt = RequiredPTZState.RelTilt;
                UpdatePtzValue(state =>
                {
                    ReqSetContinuousPTZ(RequiredPTZState, RequiredPTZState.RelPan,
                        RequiredPTZState.RelTilt, RequiredPTZState.RelZoom);
                    System.Threading.Thread.Sleep(RelativePTZSimulationDuration);
                    ResetRequiredRelativePanTiltZoomValues();
                    _iTimedPTZHandler.DoTimedPTZ();
                });
                // After a relative move the camera position no longer matches any stored absolute
                // value, so both states are set to int.MinValue: they match each other now, and
                // any real absolute target set later differs and is sent.
                RequestedPTZState.AbsPan = int.MinValue;
                RequestedPTZState.AbsTilt = int.MinValue;
                RequiredPTZState.AbsPan = int.MinValue;
                RequiredPTZState.AbsTilt = int.MinValue;
                ptzDone = true;
            }

            return ptzDone;
        }

        /// <summary>
        /// Zeroing through CameraAgent.FtoI stores zero in the same encoded form used by the other
        /// relative fields, so the comparisons in DoPTZRelativePanTilt and DoPTZRelativeZoom see a
        /// real change after a move.
        /// </summary>
        private void ResetRequiredRelativePanTiltZoomValues()
        {
            RequiredPTZState.RelPan = CameraAgent.FtoI(0);
            RequiredPTZState.RelTilt = CameraAgent.FtoI(0);
            RequiredPTZState.RelZoom = CameraAgent.FtoI(0);
        }

        /// <summary>
        /// Relative zoom sends both the relative zoom request and a continuous move carrying the
        /// current relative pan, tilt and zoom, then runs the same sleep, zero and DoTimedPTZ cycle
        /// as relative pan and tilt.
        /// </summary>
        private bool DoPTZRelativeZoom(bool ptzDone)
        {
            if (RequiredPTZState.RelZoom != RequestedPTZState.RelZoom)
            {
                RequestedPTZState.RelZoom = RequiredPTZState.RelZoom;
                UpdatePtzValue(state =>
                {
                    ReqSetRelativeZ(RequiredPTZState);
                    ReqSetContinuousPTZ(RequiredPTZState, RequiredPTZState.RelPan,
                        RequiredPTZState.RelTilt, RequiredPTZState.RelZoom);
                    System.Threading.Thread.Sleep(RelativePTZSimulationDuration);
                    ResetRequiredRelativePanTiltZoomValues();
                    _iTimedPTZHandler.DoTimedPTZ();
                });
                // Only the absolute zoom is invalidated here; absolute pan and tilt keep their
                // values.
                RequestedPTZState.AbsZoom = int.MinValue;
                RequiredPTZState.AbsZoom = int.MinValue;
                ptzDone = true;
            }

            return ptzDone;
        }

        private bool DoPTZContinuousPanTiltZoom(bool ptzDone)
        {
            // A change in any one speed sends all three speeds together, taken from locals
            // captured at queue time.
            if (RequiredPTZState.PanSpeed != RequestedPTZState.PanSpeed ||
                RequiredPTZState.TiltSpeed != RequestedPTZState.TiltSpeed ||
                RequiredPTZState.ZoomSpeed != RequestedPTZState.ZoomSpeed)
            {
                var pan = RequiredPTZState.PanSpeed;
                var tilt = RequiredPTZState.TiltSpeed;
                var zoom = RequiredPTZState.ZoomSpeed;

                RequestedPTZState.PanSpeed = pan;
                RequestedPTZState.TiltSpeed = tilt;
                RequestedPTZState.ZoomSpeed = zoom;

                UpdatePtzValue(state => ReqSetContinuousPTZ(RequiredPTZState, pan, tilt, zoom));
                // A continuous move leaves the position unknown, so every absolute field in both
                // states is set to int.MinValue, which makes the next absolute pan, tilt or zoom
                // target compare as different.
                RequestedPTZState.AbsPan = int.MinValue;
                RequestedPTZState.AbsTilt = int.MinValue;
                RequestedPTZState.AbsZoom = int.MinValue;
                RequiredPTZState.AbsPan = int.MinValue;
                RequiredPTZState.AbsTilt = int.MinValue;
                RequiredPTZState.AbsZoom = int.MinValue;
                ptzDone = true;
            }

            return ptzDone;
        }

        /// <summary>
        /// This helper returns the camera's error code so DoPTZAbsolutePanTilt can log it; the
        /// iris, focus and zero-lux helpers below discard their results.
        /// </summary>
        private Base.Error ReqSetAbsolutePanTilt(PTZState requiredPTZState, int pan, int tilt)
        {
            return CamProxy.ReqSetAbsolutePanTilt(requiredPTZState.UserProfile.ID,
                requiredPTZState.UserProfile.PTZPriority, requiredPTZState.UserProfile.PTZPriorityTimeout,
                pan, tilt);
        }

        private void ReqSetAutoIris(PTZState requiredPTZState, bool newIrisValue)
        {
            CamProxy.ReqSetAutoIris(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, newIrisValue);
        }

        private void ReqSetAbsoluteFocus(PTZState requiredPTZState)
        {
            CamProxy.ReqSetAbsoluteFocus(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, requiredPTZState.AbsFocus);
        }

        private void ReqSetRelativeFocus(PTZState requiredPTZState)
        {
            CamProxy.ReqSetRelativeFocus(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, requiredPTZState.RelFocus);
        }

        private void ReqSetContinuousFocus(PTZState requiredPTZState)
        {
            CamProxy.ReqSetContinuousFocus(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, requiredPTZState.FocusSpeed);
        }

        private void ReqSetAutoFocus(PTZState requiredPTZState, bool newFocusValue)
        {
            CamProxy.ReqSetAutoFocus(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, newFocusValue);
        }

        private void ReqSetZeroLux(PTZState requiredPTZState)
        {
            CamProxy.ReqSetZeroLux(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, requiredPTZState.ZeroLux);
        }

        private void ReqSetAutoZeroLux(PTZState requiredPTZState, bool newZeroLuxValue)
        {
            CamProxy.ReqSetAutoZeroLux(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, newZeroLuxValue);
        }

        private void ReqSetRelativeZ(PTZState requiredPTZState)
        {
            CamProxy.ReqSetRelativeZ(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, requiredPTZState.RelZoom);
        }

        /// <summary>
        /// Failures are logged as warnings only; callers get no result, and the requested state has
        /// already been updated.
        /// </summary>
        private void ReqSetContinuousPTZ(PTZState requiredPTZState, int pan, int tilt, int zoom)
        {
            var result = CamProxy.ReqSetContinuousPTZ(requiredPTZState.UserProfile.ID,
                requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, pan, tilt, zoom);
            if (result != Base.Error.OK)
            {
                Log.Warn(nameof(ReqSetContinuousPTZ), CamName + " returned [ " + result + " ]");
            }
        }

        private void ReqSetAbsoluteIris(PTZState requiredPTZState)
        {
            CamProxy.ReqSetAbsoluteIris(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, requiredPTZState.AbsIris);
        }

        private void ReqSetRelativeIris(PTZState requiredPTZState)
        {
            CamProxy.ReqSetRelativeIris(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, requiredPTZState.RelIris);
        }

        private void ReqSetContinuousIris(PTZState requiredPTZState)
        {
            CamProxy.ReqSetContinuousIris(requiredPTZState.UserProfile.ID, requiredPTZState.UserProfile.PTZPriority,
                requiredPTZState.UserProfile.PTZPriorityTimeout, requiredPTZState.IrisSpeed);
        }

        /// <summary>
        /// Returns at once and runs the action on a background task. The requested state was
        /// already updated by the caller, so a command that fails or is skipped is not sent again
        /// unless the required value changes once more.
        /// </summary>
        private void UpdatePtzValue(Action<PTZState> action)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The proxy is read when the task runs; if it is null the command is dropped
                    // without a log entry.
                    if (CamProxy == null)
                    {
                        return;
                    }
                    // The action receives the required state as it is when the task runs, not as
                    // it was when the command was queued.
                    action?.Invoke(RequiredPTZState);
                }
                catch (Exception e)
                {
                    // Any exception from the camera call is caught and logged here, so it never
                    // reaches DoAnalogPTZ or the unobserved task.
                    Log.Warn(nameof(UpdatePtzValue), "Exception in DoPTZ: " + e);
                }
            });
        }


    }
}
