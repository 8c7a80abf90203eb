/*
 * Per-camera state for live image delivery: it holds two timers, the camera, the latest
 * uncompressed frame and the last error reported through the frame, error and service callbacks.
 */
using SolneDor.Base;
using SolneDor.DataAccess.Cameras;
using SolneDor.Media.GridObjects;
using SolneDor.Media;

namespace SolneDor.GatewayService
{
    public class LiveObject
    {
        public string ID;
        public TimerWithID Timer;
        public TimerWithID PTZTimer;
        private MediaFrame _image;
        public bool NewImage;
        public ICameraGridObject Cam;

        /// <summary>
        /// Reading Image clears NewImage, so each frame counts as new only until its first read;
        /// writing sets the flag.
        /// </summary>
        public MediaFrame Image
        {
            set
            {
                NewImage = true;
                _image = value;
            }
            get
            {
                NewImage = false;
                return _image;
            }
        }

        public Error Err = Error.Unknown;

        public LiveObject(string id, ICameraGridObject cam)
        {
            ID = id;
            Timer = new TimerWithID();
            PTZTimer = new TimerWithID();
            Timer.ID = ID;
            Cam = cam;
        }

        public void SingleFrameReadyCallback(MediaFrame mediaFrame)
        {
            // Frames that are not uncompressed images are ignored and leave both the stored image
            // and Err unchanged.
            if (!mediaFrame.IsUncompressedImage) return;
            Image = mediaFrame;
            Err = mediaFrame.Result;
        }

        public void Camera_OnError(ErrorState args)
        {
            Err = args.Result;
        }

        public void Camera_OnService(Service serviceEventArgs)
        {
            Err = new Error(serviceEventArgs.State);   
        }
    }
}
