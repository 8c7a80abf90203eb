/*
 * Turns camera frames into JPEG frames of a requested width. ResizeAndPutTextBelow resizes a live
 * frame and can add a caption strip under it. CreateMediaFrameWithDefaultImage builds a
 * placeholder from the background logo that carries the failure's error, using GetThumbnail for
 * the proportional scaling.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.ImageResources;
using Image = System.Drawing.Image;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage {
  class ImageManipulator {
    private readonly ILogger _log = LoggerFactory.GetLogger(typeof(ImageManipulator));

    internal MediaFrame CreateMediaFrameWithDefaultImage(int imageWidth, Error error) {
      // The logo is fetched at width 640 and then scaled again to the requested width.
      var img = ImageCacheManager.GetImage(Guid.Empty, CameraResources.E11004_SolneDorBackgroundLogo, 640);
      var thumb = GetThumbnail(img, imageWidth, false);
      MediaFrame frame;
      // The logo is drawn onto a white bitmap, so its transparent areas come out white in the BGR
      // and JPEG output.
      using (var bmp = new Bitmap(thumb.Width, thumb.Height)) {
        using (Graphics graph = Graphics.FromImage(bmp)) {
          graph.Clear(Color.White);
          graph.DrawImageUnscaled(thumb, 0, 0);
        }

        // The timestamp is 0, and the passed error becomes the frame's result, so callers can see
        // why the logo was served.
        frame = new MediaFrame(ImageProcessing.ConvertBitmapToBgrByteArray(bmp), 0,
          FrameType.BitmapBgr24, error) {Width = thumb.Width, Height = thumb.Height};

        ImageProcessing.ConvertMediaFrame(ref frame, MediaFrameTargetFormat.JpegTargetFormat);
      }

      return frame;
    }

    internal Image GetThumbnail(Image imgFullSize, int pixelSize, bool portrait = false) {
      try {
        if (imgFullSize != null) {
          var width = imgFullSize.Width;
          var height = imgFullSize.Height;
          int pixel;
          if (portrait) {
            // The scale is truncated to a whole percent before use, so the derived side can come
            // out smaller. For example, landscape 640×480 at 240 gives pixel = (int)37.5 = 37 and
            // height (int)(480 × 0.37) = 177 instead of 180.
            pixel = (int) (pixelSize * 100.0D / height);
            width = (int) (width * (pixel / 100.0D));
            height = pixelSize;
          }
          else {
            pixel = (int) (pixelSize * 100.0D / width);
            height = (int) (height * (pixel / 100.0D));
            width = pixelSize;
          }

          // GetThumbnailImage requires this callback; it returns false, so generation is never
          // cancelled.
          Image.GetThumbnailImageAbort dummyCallBack = AbortThumbnailGeneration;
          return imgFullSize.GetThumbnailImage(width, height, dummyCallBack, IntPtr.Zero);
        }

        // Null input yields null, and so does any exception, after it is logged.
        return null;
      }
      catch (Exception ex) {
        _log.Error(nameof(GetThumbnail), "Exception occurred:" + ex.Message);
        return null;
      }
    }

    bool AbortThumbnailGeneration() {
      return false;
    }

    internal bool ResizeAndPutTextBelow(ref MediaFrame frame, int newWidth, bool putTextBelow, string text) {
      var ret = false;

      if (putTextBelow) {
        var img = ImageProcessing.ConvertBgrbyteArrayToImage(frame.FrameData as byte[], false, frame.Width, frame.Height);
        img = img.PutTextBelowImage(text);

        var imgArray = ImageProcessing.ConvertBitmapToBgrByteArray(img as Bitmap);
        var newFrame= new MediaFrame(imgArray,frame.TimeStamp,FrameType.BitmapBgr24,img.Width,img.Height);

        ImageProcessing.ResizeMediaFrameWithoutCopy(ref newFrame, newWidth);
      
        // The caller's frame is replaced only when the JPEG conversion succeeds; otherwise it
        // stays unchanged and false is returned.
        if (ImageProcessing.ConvertMediaFrame(ref newFrame, MediaFrameTargetFormat.JpegTargetFormat)) {
          frame = newFrame;
          ret = true;
        }
      }
      else {
        // Without a caption the caller's frame is resized and converted in place.
        ImageProcessing.ResizeMediaFrameWithoutCopy(ref frame, newWidth);

        if (ImageProcessing.ConvertMediaFrame(ref frame, MediaFrameTargetFormat.JpegTargetFormat)) {
          ret = true;
        }
      }
      return ret;
    }
  }
}
