/*
 * Produces the JPEG frame for one live object at a requested width. It is the camera's latest
 * frame, optionally captioned with the camera name and frame time. When the object or its image
 * has failed, it is the logo placeholder carrying that error instead.
 */
using System;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage {
  internal class LiveImageHandler {
    private readonly ILogger _log = LoggerFactory.GetLogger(typeof(LiveImageHandler));
    private readonly ImageManipulator _imageManipulator = new ImageManipulator();
    
    internal MediaFrame GetLiveImage(LiveObject live, int imageWidth, bool timestampBelow) {
      // This is returned as is if the resize or JPEG conversion fails, so the caller then gets a
      // GetLiveImageFailed frame rather than a placeholder.
      var frame = new MediaFrame(new Error(ErrorCode.GetLiveImageFailed));
      var mf = new MediaFrame(new Error(ErrorCode.GetLiveImageFailed));
      if (live.Err != Error.OK) {
        frame = _imageManipulator.CreateMediaFrameWithDefaultImage(imageWidth, live.Err);
      }
      else {
        try {
          if (live.Err == Error.OK) {
            mf = live.Image;
          }
        }
        catch (Exception ex) {
          _log.Error(nameof(GetLiveImage), "Exception occured:", ex.Message);
        }

        if (mf.Result == Error.OK) {
          var time = Base.TimeConversion.LongToDateTime(mf.TimeStamp);
          // The caption is the camera entity's name followed by the frame's short date and long
          // time in the current culture.
          var text = live.Cam.Entity.Name + " " + time.ToShortDateString() + " " + time.ToLongTimeString();
          if (_imageManipulator.ResizeAndPutTextBelow(ref mf, imageWidth, timestampBelow, text))
            frame = mf;
        }
        else {
          _log.Info(nameof(GetLiveImage),
            "No image retrieved from the camera management, taking the SolneDor background logo.");
          frame = _imageManipulator.CreateMediaFrameWithDefaultImage(imageWidth, mf.Result);
        }
      }

      return frame;
    }
  }
}
