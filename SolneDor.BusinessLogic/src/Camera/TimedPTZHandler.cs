/*
 * Holds the pan, tilt, zoom, iris, focus and low-light values of one PTZ request in a mutable
 * struct. It also declares a handler that exposes a requested and a required state by reference,
 * next to a camera proxy, an entity and a DoTimedPTZ step.
 */
using SolneDor.DataAccess;
using SolneDor.DataAccess.Cameras;
using SolneDor.BusinessLogic.HeavyweightEntities;
namespace SolneDor.BusinessLogic.Camera
{
    //for ptz-generation
    public struct PTZState
    {
        public int CenterX;
        public int CenterY;
        public int AbsPan;
        public int AbsTilt;
        public int AbsZoom;
        public int RelPan;
        public int RelTilt;
        public int RelZoom;
        public int PanSpeed;
        public int TiltSpeed;
        public int ZoomSpeed;
        public int AbsIris;
        public int RelIris;
        public int IrisSpeed;
        public int AutoIris;
        public int AbsFocus;
        public int RelFocus;
        public int FocusSpeed;
        public int AutoFocus;
        public bool ZeroLux;
        public int AutoZeroLux;
        public Profile UserProfile;

        /// <summary>
        /// Sets the position, movement and speed values; Int32.MinValue for each marks a state that no request has set.
        /// </summary>
        public PTZState(int centerX, int centerY, int absPan, int absTilt, int absZoom, int relPan, int relTilt, int relZoom,
                        int panSpeed, int tiltSpeed, int zoomSpeed) : this()
        {
            // The iris, focus, zero-lux and profile fields are not set here, so the chained this()
            // leaves them at zero, false and null.
            CenterX = centerX;
            CenterY = centerY;
            AbsPan = absPan;
            AbsTilt = absTilt;
            AbsZoom = absZoom;
            RelPan = relPan;
            RelTilt = relTilt;
            RelZoom = relZoom;
            PanSpeed = panSpeed;
            TiltSpeed = tiltSpeed;
            ZoomSpeed = zoomSpeed;
        }
    }

    //for ptz-generation
    internal interface ITimedPTZHandler
    {        
        /// <summary>
        /// Returned by ref, so callers change the handler's stored struct in place rather than a
        /// copy.
        /// </summary>
        ref PTZState RequestedPTZState { get; }

        ref PTZState RequiredPTZState { get; }                
        ICameraProxy CamProxy { get; }
        HeavyweightEntity Entity { get; }
        void DoTimedPTZ();
    }
}
