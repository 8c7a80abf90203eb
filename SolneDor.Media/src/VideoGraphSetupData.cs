/*
 * Holds the settings of one video graph for a camera sequence and derives from them which
 * processing stages are needed. UseRgbVideoSampleGrabber turns true when any stage needs decoded
 * RGB frames: non-canvas image processors, a change callback, dewarping, effects, an enabled
 * privacy mask, transcoding, RGB extraction or the forced WPF renderer. UseCanvasSampleGrabber
 * turns true when a processor works on the canvas. Output size swaps width and height for 90 and
 * 270 degree rotation. CreateAdditionalVideoGraphSetupData derives per-sequence children, and
 * GetCameraIdentifierBySequenceId searches them.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Cameras;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.TextResources;


namespace SolneDor.Media
{
  public class VideoGraphSetupData : IUniqueSequence
  {

    /// <summary>
    /// The PrivacyMask setter locks this object around the assignment only; the getter takes no
    /// lock.
    /// </summary>
    public readonly object PrivacyMaskLockStaticMaskByteArray = new object();

    public Guid SequenceId { get; set; }
    public ICameraIdentifier Camera { get; set; }
    public TranscodingStream TranscodingStream { get; set; }
    /// <summary>
    /// Set only when CreateAdditionalVideoGraphSetupData builds a child.
    /// </summary>
    public long TimeOffset { get; private set; }
    public VsDewarping DewarpingOptions { get; set; }

    public VideoSourceEntity CameraEntity { get; set; }
    public DeviceDefinition DeviceDefinition { get; set; }
    public List<IImageProcessor> ImageProcessors { get; } = new List<IImageProcessor>();
    public Action<MediaFrame> NewDecodedImageCallback { get; set; }
    public Func<MediaFrame, MediaFrame, bool, MediaFrame> ChangeDecodedImageCallback { get; set; }
    private SolneDor.Base.VsPrivacyMask _privacyMask;
    public Action<long> UpdateDecodedFrameTime { get; set; }
    public Action<ErrorState> ErrorCallback { get; set; }
    public MediaCodec VideoCodec { get; set; }
    public VideoDestination VideoDestination { get; set; }
    public int SampleWidth { get; set; }
    public int SampleHeight { get; set; }
    /// <summary>
    /// Example: a 1920x1080 sample rotated by 90 degrees gives a 1080x1920 output.
    /// </summary>
    public int OutputWidth => SwitchHeightAndWidthOnOutput ? SampleHeight : SampleWidth;
    public int OutputHeight => SwitchHeightAndWidthOnOutput ? SampleWidth : SampleHeight;

    bool SwitchHeightAndWidthOnOutput =>
      this.ImageRotation == ImageRotation.ROTATE90 || this.ImageRotation == ImageRotation.ROTATE270;

    public bool UseCanvasSampleGrabber => IsUsingImageProcessors(applyOnCanvas: true);

    public bool UseRgbVideoSampleGrabber
    {
      get
      {
        // Reading this needs PrivacyMask to be set, since its Enabled flag is read without a null
        // check.
        bool withErrorCheckIfTimestampIsOutside = IsUsingImageProcessors(applyOnCanvas: false)
          || this.ChangeDecodedImageCallback != null
          || IsUsingDewarping()
          || this.ImageEffectActive()
          || this.PrivacyMask.Enabled
          || IsUsingTranscoding()
          || IsExtractingDecodedRgbImage()
          || IsUsingWPFRenderer();
        return withErrorCheckIfTimestampIsOutside;
      }
    }

    /// <summary>
    /// True when MyImageEffects compares greater than NONE.
    /// </summary>
    private bool ImageEffectActive() => MyImageEffects > ImageEffectsFlags.NONE;

    private static bool IsUsingWPFRenderer()
    {
      return ConfigurationManager.Conf.ForceUseWPFRenderer;
    }

    private bool IsExtractingDecodedRgbImage()
    {
      // True when a decoded-image callback exists and the target frame type is neither of the two
      // uncompressed types. TargetFormat is only read when the callback is set.
      return this.NewDecodedImageCallback != null && TargetFormat.TargetFormatFrameType != FrameType.UncompressedImage && TargetFormat.TargetFormatFrameType != FrameType.UncompressedImageRotate90;
    }

    /// <summary>
    /// A transcoding configuration marked streaming-only does not count.
    /// </summary>
    private bool IsUsingTranscoding() =>
      this.TransCodingConfig != null && !this.TransCodingConfig.StreamingOnlyNoTranscoding;

    private bool IsUsingImageProcessors(bool applyOnCanvas) =>
      this.ImageProcessors != null && this.ImageProcessors.Any(a => a.ApplyOnCanvas == applyOnCanvas);

    private bool IsUsingDewarping() => this.DewarpingOptions != null && this.DewarpingOptions.Enabled;

    internal bool IsShowTrackingData()
    {
      return IsEffectFlagActive(ImageEffectsFlags.TRACKING_DATA) ||
        IsEffectFlagActive(ImageEffectsFlags.SHOW_RULES) ||
        IsEffectFlagActive(ImageEffectsFlags.SHOW_CLASSIFICATION) ||
        IsEffectFlagActive(ImageEffectsFlags.SHOW_PATH);
    }

    /// <summary>
    /// Only readable inside the class, for LogString and for copying into children.
    /// </summary>
    public int GraphInstance { private get; set; }
    public bool IsArchiveVideo { get; set; }

    /// <summary>
    /// Privacymasks of the VideoSource
    /// </summary>
    public VsPrivacyMask PrivacyMask
    {
      get
      {
        return _privacyMask;
      }
      set
      {
        lock (PrivacyMaskLockStaticMaskByteArray)
        {
          _privacyMask = value;
        }
      }
    }

    public Privacy PrivacyApplicator { get; set; }

    public ImageEffectsFlags MyImageEffects { get; set; }

    /// <summary>
    /// Rotation of the Image
    /// </summary>
    public ImageRotation ImageRotation { get; set; }

    /// <summary>
    /// Indicates if the graph is initialized from Service.
    /// </summary>
    public bool InitAsService { get; set; }

    /// <summary>
    /// Transcodingconfiguration
    /// </summary>
    public TransCodingGatewayChannelSolneDorEntity TransCodingConfig => this.TranscodingStream?.TransCodingGatewayChannelData;

    public MediaFrameTargetFormat TargetFormat { get; set; }

    public Action ShowVideoWindow { get; set; }

    public Padding Padding { get; set; }

    /// <summary>
    /// Example: camera "Cam1" in graph instance 2 gives " Cam1(2) ".
    /// </summary>
    public string LogString
    {
      get
      {
        return $" {CamName}({GraphInstance}) ";
      }
    }

    /// <summary>
    /// Returns this when the id matches or no children exist. Otherwise it returns the matching
    /// child, or null when none matches.
    /// </summary>
    public IUniqueSequence GetCameraIdentifierBySequenceId(Guid sequenceId)
    {
      if (SequenceId == sequenceId
        || !AdditionalVideoGraphSetupData.Any())
        return this;
      return AdditionalVideoGraphSetupData.FirstOrDefault(vgsd => vgsd.SequenceId == sequenceId);
    }

    /// <summary>
    /// cameraEntity and deviceDefinition must not be null. Callbacks, transcoding stream, target
    /// format and destination are shared with the parent. UpdateDecodedFrameTime is wrapped so that
    /// the parent's current callback is used at each call. Image processors, effects, the change
    /// callback and the privacy applicator are not copied, so the child starts without them. The
    /// rotation is derived from codec, device capabilities and the entity's setting.
    /// </summary>
    public VideoGraphSetupData CreateAdditionalVideoGraphSetupData(IExportSequence sequence, VideoSourceEntity cameraEntity,
      DeviceDefinition deviceDefinition, MediaCodec mediaCodec, VsPrivacyMask privacyMask, long timeOffset)
    {
      var result = new VideoGraphSetupData
      {
        SequenceId = sequence.SequenceId,
        Camera = sequence.Camera,
        CameraEntity = cameraEntity,
        DewarpingOptions = cameraEntity.Dewarping,
        GraphInstance = GraphInstance,
        InitAsService = InitAsService,
        IsArchiveVideo = IsArchiveVideo,
        NewDecodedImageCallback = NewDecodedImageCallback,
        PrivacyMask = privacyMask,
        TranscodingStream = TranscodingStream,
        SampleHeight = sequence.VideoDefinition.SampleHeight,
        SampleWidth = sequence.VideoDefinition.SampleWidth,
        TargetFormat = TargetFormat,
        VideoCodec = mediaCodec,
        VideoDestination = VideoDestination,
        DeviceDefinition = deviceDefinition,
        TimeOffset = timeOffset,
        UpdateDecodedFrameTime = timestamp => { UpdateDecodedFrameTime?.Invoke(timestamp); },
        Padding = sequence.VideoDefinition.Padding,
        ErrorCallback = ErrorCallback,
        ImageRotation = new ImageRotationHelper().GetImageRotation(mediaCodec, deviceDefinition.ImageRotationCapabilities, cameraEntity.ImageRotation)
      };

      return result;
    }

    public bool IsSameSequence(MediaFrame mediaFrame) => mediaFrame.SequenceId == SequenceId;

    /// <summary>
    /// An archive camera takes the original server type of its archive; otherwise the device
    /// definition's type is used. With neither, the type stays UNKNOWN and the result is false.
    /// </summary>
    public bool IsProblematicBoschCamera()
    {
      EntityType entityType = EntityType.UNKNOWN;
      if (CameraEntity != null && CameraEntity.Archive.IsArchive)
      {
        entityType = CameraEntity.Archive.OriginalVideoServerType;
      }
      else if (DeviceDefinition != null)
      {
        entityType = (EntityType)DeviceDefinition.EntityType;
      }

      return entityType == EntityType.SOLNEDOR_MEDIA_PULL_DEVICE_MPEG4_BOSCH ||
             entityType == EntityType.SOLNEDOR_MEDIA_PULL_DEVICE_H264_BOSCH;
    }

    /// <summary>
    /// True when any bit of flag is set in MyImageEffects.
    /// </summary>
    public bool IsEffectFlagActive(ImageEffectsFlags flag) => (MyImageEffects & flag) > 0;

    /// <summary>
    /// CamName falls back to a resource text. CameraId and InstallationId throw when CameraEntity
    /// is null.
    /// </summary>
    public string CamName => CameraEntity?.Name ?? Resource1.Unknown;
    public long CameraId => CameraEntity.ID;
    public Guid InstallationId => CameraEntity.InstallationID;

    /// <summary>
    /// Starts as an empty array, so Any() in GetCameraIdentifierBySequenceId needs no null check.
    /// </summary>
    public VideoGraphSetupData[] AdditionalVideoGraphSetupData { get; set; } = new VideoGraphSetupData[0];
  }
}
