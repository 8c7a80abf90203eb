/*
 * Fetches one archived frame of a camera relative to a timestamp and returns it as an image of the
 * requested width. A step forward or backward becomes an archive request one unit past the given
 * time. The archive object's removal timer is then restarted, and a successful frame gets the
 * camera name and recording time written on it. When the camera returns an error, the background
 * logo is sent instead as a JPEG, scaled to the width and drawn on white, and it still carries the
 * camera's error code.
 */
using System.Threading;
using SolneDor.Base;
using SolneDor.DataAccess.Cameras;
using SolneDor.GatewayService;
using SolneDor.Media;
using StepDirection = SolneDor.GatewayService.StepDirection;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using SolneDor.ImageResources;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage
{
    internal class ArchiveImageHandler
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof (ArchiveImageHandler));

        private readonly ImageManipulator _imageManipulator = new ImageManipulator();

        /// <summary>
        /// Returns the initial Cameras_NoCameraRetrieved frame when resizing and labelling a
        /// successful frame reports failure.
        /// </summary>
        internal MediaFrame GetArchiveImage(ArchiveObject archive, int imageWidth, long timestamp,
            StepDirection direction, bool timestampBelow)
        {
            var result = new MediaFrame(Error.Cameras_NoCameraRetrieved);
            MediaFrame archiveImage;
            switch (direction)
            {
                // Shifting by one unit keeps the frame at the given time from being asked for
                // again. For example, stepping forward from 1000 requests 1001 in FORWARD mode,
                // and stepping backward requests 999 in BEFORE mode.
                case StepDirection.FORWARD:
                    //timestamp in function parameter will be the base time in which the next image will be returned
                    archiveImage = archive.Cam.RequestArchiveFrame(GotoMode.FORWARD, timestamp + 1,
                        MediaFrameTargetFormat.ByteArrayTargetFormat);
                    break;

                case StepDirection.BACKWARD:
                    //timestamp in function parameter will be the base time in which the next image will be returned
                    archiveImage = archive.Cam.RequestArchiveFrame(GotoMode.BEFORE, timestamp - 1,
                        MediaFrameTargetFormat.ByteArrayTargetFormat);
                    break;

                // Any other direction asks in BEFORE mode at the exact timestamp, without the
                // one-unit shift.
                default:
                    archiveImage = archive.Cam.RequestArchiveFrame(GotoMode.BEFORE, timestamp,
                        MediaFrameTargetFormat.ByteArrayTargetFormat);

                    break;
            }
            //set the timer to 30s after last GetImage()
            archive.Timer.Stop();
            // Stopping first makes Start begin a new full interval rather than continue the
            // running one.
            archive.Timer.Start();

            if (archiveImage.Result != Error.OK)
            {
                _log.Info("GetArchiveImage",
                    "No image retrieved from the camera management, taking the SolneDor background logo.");
                // The logo is fetched at width 640 and then thumbnailed to imageWidth.
                var backgroundLogo = ImageCacheManager.GetImage(Guid.Empty, (long) VsdkImages.SolneDorBackground, 640);
                var resizedLogo = _imageManipulator.GetThumbnail(backgroundLogo, imageWidth);

                using (Bitmap b = new Bitmap(resizedLogo.Width, resizedLogo.Height))
                {
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        g.Clear(Color.White);
                        g.DrawImageUnscaled(resizedLogo, 0, 0);
                    }
                    // Passes archiveImage.Result on, so the caller still sees the camera's error
                    // along with the logo pixels. The bitmap goes to BGR bytes first and is then
                    // converted to JPEG.
                    archiveImage = new MediaFrame(ImageProcessing.ConvertBitmapToBgrByteArray(b), 0, FrameType.Image, archiveImage.Result)
                    {
                        Width = resizedLogo.Width,
                        Height = resizedLogo.Height
                    };
                    result = archiveImage;
                    ImageProcessing.ConvertMediaFrame(ref result, MediaFrameTargetFormat.JpegTargetFormat);
                }
            }
            else
            {
                // The overlay text is the camera name, then the short date and long time of the
                // frame's own timestamp, both formatted in the current culture.
                DateTime realTime = archiveImage.TimeStamp.LongToDateTime();
                var overlayInformation = archive.Cam.Entity.Name + " " + realTime.ToShortDateString() + " " +
                                         realTime.ToLongTimeString();

                if (_imageManipulator.ResizeAndPutTextBelow(ref archiveImage, imageWidth, timestampBelow,
                    overlayInformation))
                {
                    result = archiveImage;
                }
            }
            return result;
        }
    }
}
