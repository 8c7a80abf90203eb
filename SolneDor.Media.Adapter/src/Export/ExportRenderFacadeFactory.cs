/*
 * Turns export settings into a render facade that drives an export. The first export sequence sets
 * the camera, device definition, codecs, privacy mask and file name. Every later sequence is
 * chained after it as an additional video graph setup with its own time offset. Create merges the
 * image processors, builds the setup data through CreateExportVideoSetupData and initialises a
 * RenderFacadeImpl in live stream mode. It then copies tracking and rotation flags from the first
 * matching processors. Index 0 of ExportSequences is read throughout, so at least one sequence is
 * needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Cameras;
using SolneDor.Media.Adapter.Helper;
using EntityHelper = SolneDor.Media.Adapter.Helper.EntityHelper;
using SolneDor.Media.GridObjects;
using SolneDor.Media.ImageProcessor;
using log4net;
namespace SolneDor.Media.Adapter.Export
{
  public class ExportRenderFacadeFactory : IExportRenderFacadeFactory
  {
    private readonly DeviceDefinitionHelper _deviceDefinitionHelper = new DeviceDefinitionHelper();
    private static readonly ILog Log = LogManager.GetLogger(typeof(ExportRenderFacadeFactory));

    public IExportRenderFacade Create(IExportSettings exportSettings)
    {
      // Global processors come first and the first sequence's processors are appended after them.
      // Because First is used below, a global tracking or rotation processor takes precedence over
      // one attached to the sequence.
      List<IImageProcessor> imageProcessors = new List<IImageProcessor>(exportSettings.ImageProcessors);
      imageProcessors.AddRange(exportSettings.ExportSequences[0].ImageProcessors);
      VideoSourceEntity videoSourceEntity = EntityHelper.GetVideoSourceEntity(exportSettings.ExportSequences[0].Camera.CameraId, exportSettings.ExportSequences[0].Camera.InstallationId);
      DeviceDefinition videoServerDeviceDefinition = this._deviceDefinitionHelper.GetVideoServerDeviceDefinition(videoSourceEntity);
      ExportVideoSetupData exportVideoSetupData = this.CreateExportVideoSetupData(exportSettings, videoSourceEntity, videoServerDeviceDefinition);
      // The privacy mask passed here is the one SetPrivacyMask already resolved inside the setup
      // data. Status reports are routed through OnRenderFacadeStatusChanged.
      RenderFacadeImpl renderFacadeImpl = new RenderFacadeImpl(exportVideoSetupData.VideoGraphSetupData.PrivacyMask, this.OnRenderFacadeStatusChanged, null, new ResourceCheckerFactory().Create());
      renderFacadeImpl.Init(videoSourceEntity, videoServerDeviceDefinition, StreamMode.Live, exportVideoSetupData);
      renderFacadeImpl.Selected = true;
      List<TrackingDataImageProcessor> trackingProcessors = Enumerable.ToList<TrackingDataImageProcessor>(Enumerable.OfType<TrackingDataImageProcessor>(imageProcessors));
      // Only the first tracking processor found is used. With none, all four overlays are switched
      // off explicitly.
      if (Enumerable.Any<TrackingDataImageProcessor>(trackingProcessors))
      {
        TrackingDataImageProcessor dataImageProcessor = Enumerable.First<TrackingDataImageProcessor>(trackingProcessors);
        renderFacadeImpl.ShowTrackingData = dataImageProcessor.ShowTrackingData;
        renderFacadeImpl.ShowRules = dataImageProcessor.ShowTrackingRules;
        renderFacadeImpl.ShowClassification = dataImageProcessor.ShowTrackingClassification;
        renderFacadeImpl.ShowPath = dataImageProcessor.ShowTrackingPath;
      }
      else
      {
        renderFacadeImpl.ShowTrackingData = false;
        renderFacadeImpl.ShowRules = false;
        renderFacadeImpl.ShowClassification = false;
        renderFacadeImpl.ShowPath = false;
      }
      List<ImageRotationImageProcessor> rotationProcessors = Enumerable.ToList<ImageRotationImageProcessor>(Enumerable.OfType<ImageRotationImageProcessor>(imageProcessors));
      // ManualRotate180 becomes true only when the first rotation processor's ImageRotation casts
      // to 180, so 90 gives false. With no rotation processor the property is left as it is,
      // because there is no else branch.
      if (Enumerable.Any<ImageRotationImageProcessor>(rotationProcessors))
        renderFacadeImpl.ManualRotate180 = (int) Enumerable.First<ImageRotationImageProcessor>(rotationProcessors).ImageRotation == 180;
      return new ExportRenderFacade(renderFacadeImpl);
    }

    /// <summary>
    /// Starts with an empty handler, so raising the event never hits a null delegate even with no
    /// subscribers.
    /// </summary>
    public event EventHandler<RenderFacadeStatus> StatusChanged = (evetntArgs, status) => { };

    private void OnRenderFacadeStatusChanged(ErrorState errorState)
    {
      // Any result other than Error.OK is reported as Terminating.
      StatusChanged(this, errorState.Result == Error.OK ? RenderFacadeStatus.Connected : RenderFacadeStatus.Terminating);
    }

    private ExportVideoSetupData CreateExportVideoSetupData(IExportSettings exportSettings, VideoSourceEntity videoSourceEntity, DeviceDefinition deviceDefinition)
    {
      // The nested VideoGraphSetupData = { ... } has no new, so it sets properties on the instance
      // the object already holds. AudioGraphSetupData, by contrast, gets a fresh instance.
      // ExportFilename set here is overwritten further down.
      ExportVideoSetupData exportVideoSetupData = new ExportVideoSetupData() {
        ExportFilename = exportSettings.ExportFileName,
        ExportFps = exportSettings.ExportFps,
        Encoder = exportSettings.Encoder,
        ExportFormat = exportSettings.ExportFormat,
        OnlyIFrames = exportSettings.OnlyIFrames,
        WithAudio = exportSettings.IncludeAudio,
        ConfigWindow = exportSettings.ConfigWindowPointer,
        ExportAviFile = true,
        CamName = exportSettings.ExportSequences[0].Camera.CameraName,
        VideoGraphSetupData = {
          SequenceId = exportSettings.ExportSequences[0].SequenceId,
          Camera = exportSettings.ExportSequences[0].Camera,
          CameraEntity = videoSourceEntity,
          DeviceDefinition = deviceDefinition,
          IsArchiveVideo = true,
          SampleHeight = exportSettings.ExportSequences[0].VideoDefinition.SampleHeight,
          SampleWidth = exportSettings.ExportSequences[0].VideoDefinition.SampleWidth,
          VideoCodec = MediaCodec.Parse(exportSettings.ExportSequences[0].VideoDefinition.VideoCodec),
          Padding = exportSettings.ExportSequences[0].VideoDefinition.Padding
        },
        AudioGraphSetupData = new AudioGraphSetupData()
        {
          AudioSource = MediaCodec.Parse(exportSettings.ExportSequences[0].AudioDefinition.AudioCodec),
          Bitrate = exportSettings.ExportSequences[0].AudioDefinition.Bitrate,
          SampleRate = exportSettings.ExportSequences[0].AudioDefinition.SampleRate
        }
      };
      // Same order as in Create: global processors first, then the first sequence's own.
      exportVideoSetupData.VideoGraphSetupData.ImageProcessors.AddRange(exportSettings.ImageProcessors);
      exportVideoSetupData.VideoGraphSetupData.ImageProcessors.AddRange(exportSettings.ExportSequences[0].ImageProcessors);
      // The helper picks the rotation from the parsed codec, the device's rotation capabilities
      // and the camera entity's configured rotation. It runs after the initializer has filled in
      // the codec, device definition and camera entity.
      exportVideoSetupData.VideoGraphSetupData.ImageRotation = new ImageRotationHelper().GetImageRotation(exportVideoSetupData.VideoGraphSetupData.VideoCodec, exportVideoSetupData.VideoGraphSetupData.DeviceDefinition.ImageRotationCapabilities, exportVideoSetupData.VideoGraphSetupData.CameraEntity.ImageRotation);
      // NewHeight and NewWidth are only copied when scaling is requested; otherwise they keep
      // their defaults, and those defaults are what the log below prints.
      if (exportSettings.ScaleExport)
      {
        exportVideoSetupData.NewHeight = exportSettings.NewHeight;
        exportVideoSetupData.NewWidth = exportSettings.NewWidth;
      }
      // Replaces the file name taken in the initializer with one whose extension may have been
      // swapped for the camera type and encoder.
      string path = this.ReplaceFileExtensionForMobotix(exportSettings, videoSourceEntity.Type, exportVideoSetupData.Encoder);
      exportVideoSetupData.ExportFilename = path;
      this.SetPrivacyMask(Enumerable.First<IExportSequence>(exportSettings.ExportSequences), videoSourceEntity, exportVideoSetupData.VideoGraphSetupData);
      // Dewarping is read only from the first sequence's processors, not the global ones. Without
      // one, a disabled VsDewarping with no type and no orientation is used.
      List<DewarpingImageProcessor> dewarpingProcessors = Enumerable.ToList<DewarpingImageProcessor>(Enumerable.OfType<DewarpingImageProcessor>(exportSettings.ExportSequences[0].ImageProcessors));
      exportVideoSetupData.VideoGraphSetupData.DewarpingOptions = Enumerable.FirstOrDefault<DewarpingImageProcessor>(dewarpingProcessors)?.DewarpingOptions ?? new VsDewarping(false, DewarpingType.None, DewarpingOrientation.None);
      Log.Info("##################################################");
      Log.Info(string.Format("ExportFormat:  {0}", exportVideoSetupData.ExportFormat));
      Log.Info(string.Format("Encoder:       {0}({1})", exportVideoSetupData.Encoder, exportVideoSetupData.Encoder.ToDescription()));
      Log.Info(string.Format("Draw TimeCode: {0}", Enumerable.ToList<DrawTimeCodeImageProcessor>(Enumerable.OfType<DrawTimeCodeImageProcessor>(exportSettings.ImageProcessors)).Any<DrawTimeCodeImageProcessor>()));
      Log.Info(string.Format("FPS:           {0}", exportVideoSetupData.ExportFps));
      Log.Info(string.Format("Only I-Frames: {0}", exportVideoSetupData.OnlyIFrames));
      Log.Info(string.Format("Scale Export:  {0}", exportVideoSetupData.ScaleExport));
      Log.Info(string.Format("Scale to:      {0}x{1}", exportVideoSetupData.NewWidth, exportVideoSetupData.NewHeight));
      Log.Info(string.Format("Include Audio: {0}", exportVideoSetupData.WithAudio));
      Log.Info("Filename:      " + exportVideoSetupData.ExportFilename);
      Log.Info("##################################################");
      // offset adds up the durations of the sequences already placed. For sequence n, timeOffset =
      // offset + firstStart - seqStart. Example: first start 1000, duration 500, second start 5000
      // gives 500 + 1000 - 5000 = -3500. Adding that to 5000 yields 1500, the end of the first
      // sequence.
      long offset = exportSettings.ExportSequences[0].Duration;
      foreach (IExportSequence exportSequence in Enumerable.Skip<IExportSequence>(exportSettings.ExportSequences, 1))
      {
        VideoSourceEntity sequenceVideoSourceEntity = EntityHelper.GetVideoSourceEntity(exportSequence.Camera.CameraId, exportSequence.Camera.InstallationId);
        DeviceDefinition videoServerDeviceDefinition = this._deviceDefinitionHelper.GetVideoServerDeviceDefinition(sequenceVideoSourceEntity);
        Codec videoCodec = exportSequence.VideoDefinition.VideoCodec;
        long timeOffset = offset + exportSettings.ExportSequences[0].StartTime - exportSequence.StartTime;
        // The mask passed here comes from GetPrivacyMask. SetPrivacyMask below then sets the mask
        // again, taking the sequence's own privacy processor when one exists.
        VideoGraphSetupData videoSetupData = exportVideoSetupData.VideoGraphSetupData.CreateAdditionalVideoGraphSetupData(exportSequence, sequenceVideoSourceEntity, videoServerDeviceDefinition, MediaCodec.Parse(videoCodec), this.GetPrivacyMask(sequenceVideoSourceEntity, exportSequence), timeOffset);
        videoSetupData.ImageProcessors.AddRange(exportSettings.ImageProcessors);
        videoSetupData.ImageProcessors.AddRange(exportSequence.ImageProcessors);
        this.SetPrivacyMask(exportSequence, sequenceVideoSourceEntity, videoSetupData);
        // The array is rebuilt with Concat to append one entry, which keeps the additional setups
        // in sequence order.
        exportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData = Enumerable.ToArray<VideoGraphSetupData>(Enumerable.Concat<VideoGraphSetupData>(exportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData, new VideoGraphSetupData[1]
        {
          videoSetupData
        }));
        // Grows the offset only after this sequence has used it, so the next sequence starts after
        // this one's duration.
        offset += exportSequence.Duration;
      }
      return exportVideoSetupData;
    }

    /// <summary>
    /// Only the sequence's own processors are searched, not the global ones. A privacy processor
    /// supplies both mask and applicator. Without one, only the mask is set, from GetPrivacyMask,
    /// and the applicator is left untouched.
    /// </summary>
    private void SetPrivacyMask(IExportSequence exportSequence, VideoSourceEntity videoSourceEntity, VideoGraphSetupData videoGraphSetupData)
    {
      List<PrivacyMaskImageProcessor> privacyMaskProcessors = Enumerable.ToList<PrivacyMaskImageProcessor>(Enumerable.OfType<PrivacyMaskImageProcessor>(exportSequence.ImageProcessors));
      if (Enumerable.Any<PrivacyMaskImageProcessor>(privacyMaskProcessors))
      {
        videoGraphSetupData.PrivacyMask = Enumerable.First<PrivacyMaskImageProcessor>(privacyMaskProcessors).PrivacyMask;
        videoGraphSetupData.PrivacyApplicator = Enumerable.First<PrivacyMaskImageProcessor>(privacyMaskProcessors).PrivacyApplicator;
      }
      else
        videoGraphSetupData.PrivacyMask = this.GetPrivacyMask(videoSourceEntity, exportSequence);
    }

    private VsPrivacyMask GetPrivacyMask(VideoSourceEntity videoSourceEntity, IExportSequence exportSequence)
    {
      bool suppressPrivacyMask = exportSequence.SuppressPrivacyMask;
      // An empty VsPrivacyMask comes back only when the current user has the SuppressPrivacyMask
      // right and the sequence also asks for suppression. Otherwise the camera's mask in effect at
      // the sequence start time is returned.
      return InstallationManager.GetInstance().GetInstallationFacade(videoSourceEntity.InstallationID).EntityAgent.GetLightweightEntity(videoSourceEntity.ID).CurrentUserHasRight(RightType.SuppressPrivacyMask) && suppressPrivacyMask ? new VsPrivacyMask() : videoSourceEntity.GetPrivacyMask(exportSequence.StartTime);
    }

    private string ReplaceFileExtensionForMobotix(IExportSettings exportSettings, EntityType videoSourceEntityType, AviEncoder encoder)
    {
      string ExportFilename = exportSettings.ExportFileName;
      // Applies only when the camera type equals or derives from EntityMediaServer and the
      // internal encoder is chosen. string.Replace is case-sensitive and replaces every occurrence
      // anywhere in the path, not just the extension.
      if (EntityHelper.IsEqualOrSubtypeOf(exportSettings.ExportSequences[0].Camera.InstallationId, EntityType.EntityMediaServer, videoSourceEntityType) && encoder == AviEncoder.Internal)
      {
        ExportFilename = ExportFilename.Replace(".avi", ".mxg");
        ExportFilename = ExportFilename.Replace(".jpg", ".mxg");
      }
      return ExportFilename;
    }
  }
}
