/*
 * Decides whether a video frame differs from a grey-scale reference image by at least a threshold.
 * Init seeds the reference from a given image. With a camera entity, AnalyzeEqual reloads the
 * reference from stored blobs whenever the first blob id changes, or when the held image is
 * missing, invalid or a different size; it is resized to the frame and turned grey. The frame is
 * then compared pixel by pixel. The absolute count, a milli-percent share and a per-pixel mask
 * stay readable after each call.
 */
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using System;
using System.Drawing;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.ServerBasedMotionDetection
{
  public class ReferenceImageComparison : IDisposable
  {
    /// <summary>
    /// Passed to ImageProcessing.CompareImages as the per-pixel difference limit.
    /// </summary>
    private const long MAX_DIFFERENCE_VALUE = 20;

    /// <summary>
    /// Null after the parameterless constructor. Then BlobId is -1, nothing is read from storage,
    /// and only an image given to Init can serve as reference.
    /// </summary>
    private readonly LightweightEntity _cameraLightweightEntity;
    private readonly BlobEntityRelationManager _blobEntityRelationManager = new BlobEntityRelationManager(InstallationManager.GetInstance());
    
    /// <summary>
    /// Reference in grey form with three channels per pixel, replaced by Init or
    /// GetGreyReferenceImage.
    /// </summary>
    private FilterImage _greyReferenceImage;
    /// <summary>
    /// Blob id the held reference belongs to, -1 after Init. ReferenceImageChanged compares it with
    /// BlobId to notice a newly stored reference.
    /// </summary>
    private long _currentBlobId;
    /// <summary>
    /// Mask filled by the last CompareImages call; null before the first comparison.
    /// </summary>
    private bool[] _mask;
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ReferenceImageComparison));

    /// <summary>
    /// Property to evaluate count of difference pixel between mediaFrame and reference image in percentage ( * 1000) for more accuracy.
    /// </summary>
    public int ThresholdMilliPercent { get; set; }

    /// <summary>
    /// difference between mediaFrame and refImage in milliPercent
    /// </summary>
    public int DifferenceMilliPercent { get; private set; }

    /// <summary>
    /// Abolute count diff pixels between mediaFrame and refImage.
    /// </summary>
    public int DiffCountAbsolute { get; private set; }

    public bool[] Mask
    {
      get
      {
        return _mask;
      }
    }

    public ReferenceImageComparison()
    {
      ThresholdMilliPercent = 0;
    }
    public ReferenceImageComparison(LightweightEntity cameraEntity)
    {
      ThresholdMilliPercent = 0;
      this._cameraLightweightEntity = cameraEntity;
    }

    /// <summary>
    /// The copy keeps the caller's image from being turned grey. Resetting the blob id to -1 means
    /// that, with a camera entity, the next AnalyzeEqual sees any stored blob id other than -1 as a
    /// change and reloads from storage instead of keeping this image.
    /// </summary>
    public void Init(FilterImage referenceImage)
    {
      FilterImage greyReferenceImage = referenceImage.Copy();
      ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(greyReferenceImage.ImageData, greyReferenceImage.Width, greyReferenceImage.Height);
      _greyReferenceImage = greyReferenceImage;
      _currentBlobId = -1;
    }

    /// <summary>
    /// Only drops the reference; Mask and the last results stay as they were.
    /// </summary>
    public void Dispose()
    {
      _greyReferenceImage = null;
    }

    /// <summary>
    /// Returns true when the difference reaches ThresholdMilliPercent, and also when no reference
    /// exists. Returns false for an empty frame, a reference that cannot be loaded, or a frame type
    /// other than WMV video or uncompressed image.
    /// </summary>
    public bool AnalyzeEqual(MediaFrame mediaFrame)
    {
      if(mediaFrame.DataArray == null || mediaFrame.DataLength < 1 || mediaFrame.Width < 1 || mediaFrame.Height < 1)
      {
        Log.Warn("AnalyzeEqual", "Unable to compare images. Invalid MediaFrame!");
        return false;
      }

      if(!HasReferenceImage())
      {
        Log.Warn("AnalyzeEqual", "Unable to compare images. There is no reference image!");
        return true;
      }

      // ReferenceImageChanged runs first and already records the new blob id. A reload is only
      // attempted when it reports a change.
      if(ReferenceImageChanged(_greyReferenceImage, mediaFrame) && !GetGreyReferenceImage(mediaFrame.Width, mediaFrame.Height))
      {
        Log.Warn("AnalyzeEqual", "Unable to compare images. Invalid reference image!");
        return false;
      }
      // The conversion writes into the frame's own data array, so the caller's frame comes back
      // grey. Uncompressed frames are compared as they arrive.
      if(mediaFrame.FrameType == FrameType.MediaFoundationWmvVideo)
      {
        ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height);
      }
      else if(mediaFrame.FrameType != FrameType.UncompressedImage)
      {
        Log.Info("AnalyzeEqual", "Unsupported FrameType: " + mediaFrame.FrameType);
        return false;
      }

      DiffCountAbsolute = ImageProcessing.CompareImages(mediaFrame.DataArray, _greyReferenceImage.ImageData, MAX_DIFFERENCE_VALUE, true, out _mask);
      // Example: 768 differing pixels in a 320x240 frame give 768*100/320/240 = 1.0 percent,
      // stored as 1000.
      DifferenceMilliPercent = (int)(DiffCountAbsolute * 100.0 / mediaFrame.Width / mediaFrame.Height * 1000);

      if(DifferenceMilliPercent >= ThresholdMilliPercent)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Loads the stored image, converts it to BGR bytes and scales it to the frame size with 3
    /// channels when sizes differ. It then turns the bytes grey in place and replaces the
    /// reference. On any failure the previous reference is kept and false is returned.
    /// </summary>
    private bool GetGreyReferenceImage(int videoWidth, int videoHeight)
    {
      MethodResult<Tuple<System.Drawing.Image, long>> referenceImage = LoadReferenceImage();
      if(referenceImage.Result != Error.OK)
      {
        Log.Info("GetGreyReferenceImage", "Cannot get reference image: " + referenceImage.Result);
        return false;
      }

      System.Drawing.Image refImage = referenceImage.ReturnValue.Item1;
      if(refImage == null)
      {
        Log.Warn("GetGreyReferenceImage", "unable to get the reference image");
        return false;
      }

      byte[] referenceImageData = ImageProcessing.ConvertImageToBgrByteArray(refImage);
      if(videoWidth != refImage.Size.Width || videoHeight != refImage.Size.Height)
      {
        referenceImageData = ImageProcessing.ResizeByteArray(referenceImageData, refImage.Size.Width, refImage.Size.Height, videoWidth, videoHeight, 3);
      }

      ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(referenceImageData, videoWidth, videoHeight);
      _greyReferenceImage = new FilterImage(referenceImageData, videoWidth, videoHeight, 3);

      return true;
    }
    /// <summary>
    /// Virtual, so a subclass can supply the image. Without a camera entity or a stored reference
    /// relation it returns Error.Unknown; otherwise it returns the first image of the camera's
    /// reference relation.
    /// </summary>
    public virtual MethodResult<Tuple<Image, long>> LoadReferenceImage()
    {
      if (_cameraLightweightEntity == null) return new MethodResult<Tuple<System.Drawing.Image, long>>(Error.Unknown);

      if (!_blobEntityRelationManager.HasReference(_cameraLightweightEntity.InstallationID, _cameraLightweightEntity.ID, BlobEntityRelationType.ReferenceImage))
      {
        Log.Warn("LoadReferenceImage", "Camera " + _cameraLightweightEntity.Name + " has no reference image.");
        return new MethodResult<Tuple<System.Drawing.Image, long>>(Error.Unknown);
      }

      return _blobEntityRelationManager.GetFirstImage(_cameraLightweightEntity.InstallationID, _cameraLightweightEntity.ID, BlobEntityRelationType.ReferenceImage);
    }
    /// <summary>
    /// Without a camera entity, an image from Init is needed. With one, only a stored blob counts,
    /// even if Init supplied an image.
    /// </summary>
    internal virtual bool HasReferenceImage()
    {
      return (_cameraLightweightEntity == null && _greyReferenceImage != null) || (BlobId > -1);
    }

    /// <summary>
    /// Asks the relation manager on every read. -1 when there is no camera entity.
    /// </summary>
    public long BlobId
    {
      get
      {
        if (_cameraLightweightEntity == null) return -1;

        return _blobEntityRelationManager.GetFirstBlobID(_cameraLightweightEntity.InstallationID, _cameraLightweightEntity.ID, BlobEntityRelationType.ReferenceImage);
      }
    }

    /// <summary>
    /// Returns true when the held reference is null, invalid or sized unlike the frame, or when the
    /// stored blob id differs from the recorded one; either way the current id is recorded.
    /// Example: after Init the recorded id is -1 and storage reports 42, so the result is true and
    /// 42 is kept; the next frame finds 42 again and gets false.
    /// </summary>
    internal virtual bool ReferenceImageChanged(FilterImage referenceImage, MediaFrame mediaFrame)
    {
      if (referenceImage == null || !referenceImage.IsValid() || referenceImage.Width != mediaFrame.Width || referenceImage.Height != mediaFrame.Height)
      {
        _currentBlobId = BlobId;
        return true;
      }

      if (_currentBlobId == BlobId)
      {
        return false;
      }
      else
      {
        _currentBlobId = BlobId;
        return true;
      }
    }
  }
}
