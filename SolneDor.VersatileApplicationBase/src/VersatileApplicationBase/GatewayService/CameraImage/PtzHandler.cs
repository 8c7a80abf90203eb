using System;
using System.Timers;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage
{
    /// <summary>
    /// Sends a client's pan/tilt/zoom and day-night/iris/focus commands to a camera's live object. Each command moves
    /// the camera only for a short while: the live object's PTZ timer then sets all speeds back to 0, so a client
    /// repeats its command to keep the camera moving.
    /// </summary>
    internal class PtzHandler
    {
        private const int PtzCleanTimeout = 250;

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(PtzHandler));
        private readonly LiveObjectRepository _liveObjectRepository;

        internal PtzHandler(LiveObjectRepository liveObjectRepository)
        {
            _liveObjectRepository = liveObjectRepository;
        }

        /// <summary>
        /// The longer the zoom (its magnitude above 33 or 66), the longer the movement lasts (4 or 8 times 250 ms).
        /// </summary>
        internal Error SetPanTiltZoom(LiveObject live, long id, float panSpeed, float tiltSpeed, float zoomSpeed, Profile userProfile)
        {
            if (live == null)
            {
                return Error.Unknown;
            }

            var zoom = Math.Abs(zoomSpeed);
            var error = Send(live, id, zoom > 66 ? PtzCleanTimeout * 8 : zoom > 33 ? PtzCleanTimeout * 4 : PtzCleanTimeout, () =>
            {
                live.Cam.MediaAgent.SetAlternateUserProfile(userProfile);
                live.Cam.MediaAgent.SetContinuousPanTilt(panSpeed, tiltSpeed);
                return live.Cam.MediaAgent.SetContinuousZoom(zoomSpeed);
            });
            return error;
        }

        /// <summary>PLUS and MINUS move focus or iris at full speed (or switch night mode on and off), AUTO hands them to the camera.</summary>
        internal Error SetDayNightIrisFocus(LiveObject live, long id, DNIFMode mode, DNIFCommand command, Profile userProfile)
        {
            if (live == null)
            {
                return Error.Unknown;
            }

            float speed = command == DNIFCommand.PLUS ? 100 : command == DNIFCommand.MINUS ? -100 : 0;
            return Send(live, id, PtzCleanTimeout, () =>
            {
                live.Cam.MediaAgent.SetAlternateUserProfile(userProfile);
                switch (mode)
                {
                    case DNIFMode.DAYNIGHT:
                        return command == DNIFCommand.AUTO ? live.Cam.MediaAgent.SetAutoZeroLux(true) : live.Cam.MediaAgent.SetZeroLux(command == DNIFCommand.PLUS);
                    case DNIFMode.IRIS:
                        return command == DNIFCommand.AUTO ? live.Cam.MediaAgent.SetAutoIris(true) : live.Cam.MediaAgent.SetContinuousIris(speed);
                    case DNIFMode.FOCUS:
                        return command == DNIFCommand.AUTO ? live.Cam.MediaAgent.SetAutoFocus(true) : live.Cam.MediaAgent.SetContinuousFocus(speed);
                    default:
                        return Error.Unknown;
                }
            });
        }

        /// <summary>Sends the command unless the camera reported an error, and starts the timer that stops it.</summary>
        private Error Send(LiveObject live, long id, double stopAfter, Func<Error> command)
        {
            live.PTZTimer.Stop();
            live.PTZTimer.Elapsed -= PTZTimer_Elapsed;
            live.PTZTimer.Elapsed += PTZTimer_Elapsed;
            live.PTZTimer.AutoReset = false;
            live.PTZTimer.ID = id.ToString();
            live.PTZTimer.Interval = stopAfter;
            var error = live.Err != Error.OK ? live.Err : command();
            live.PTZTimer.Start();
            return error;
        }

        /// <summary>Stops all continuous motion: pan/tilt, zoom, focus and iris are set to 0.</summary>
        private void PTZTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (sender is TimerWithID timer && _liveObjectRepository.TryGet(timer.ID, out var live) && live != null)
            {
                try
                {
                    live.Cam.MediaAgent.SetContinuousPanTilt(0, 0);
                    live.Cam.MediaAgent.SetContinuousZoom(0);
                    live.Cam.MediaAgent.SetContinuousFocus(0);
                    live.Cam.MediaAgent.SetContinuousIris(0);
                }
                catch (Exception ex)
                {
                    _log.Error(nameof(PTZTimer_Elapsed), "Exception occured:", ex.Message);
                }
            }
        }
    }
}
