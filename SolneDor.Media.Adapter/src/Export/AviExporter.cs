/*
 * Starts AVI exports of one camera's recording. BeginAviExport checks the entity, the export right
 * and the user's export path rules, loads the camera entity with its digital presets, builds image
 * processors and export settings, and hands an AviExportHandler to the worker queue. Each early
 * failure calls the settings' OnExportEnded with a matching code and then throws, so callers see
 * both. The queue's end callback passes through OnExportEnded, which can swap a success for the
 * path error the validator tolerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using Lanratra.Export;
using Lanratra.Export.Avi;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media.ImageProcessor;

namespace SolneDor.Media.Adapter.Export
{
    public class AviExporter : IAviExporter
    {
        /// <summary>
        /// One static lock serializes the authorization queries of every AviExporter instance.
        /// </summary>
        private static readonly object RightCacheLock = new object();
        
        private readonly IInstallationRepository _installationRepository;
        private readonly ILogger _logger;
        private readonly IAviExportWorkerQueue _exportQueue;
        private readonly ClientSideExportValidator _clientSideExportValidator;
        
        public AviExporter(IInstallationRepository installationRepository, IAviExportWorkerQueue exportQueue, ILogger logger = null)
        {
            _installationRepository = installationRepository;
            _exportQueue = exportQueue;
            _logger = logger;
            _clientSideExportValidator = new ClientSideExportValidator(installationRepository);
        }
        
        public object BeginAviExport(AviExportSettings aviExportSettings, BusinessLogic.JwtToken.IToken token, ISequenceParser sequenceParser = null)
        {
            // A null repository or facade leaves the entity null, so both end in the not-found
            // branch below.
            var installationFacade = _installationRepository?.GetInstallationFacade(aviExportSettings.InstallationID);
            var lightweightEntity = installationFacade?.EntityAgent.GetLightweightEntity(aviExportSettings.ID);
            if (lightweightEntity == null)
            {
                aviExportSettings.OnExportEnded?.Invoke(ErrorCode.UserInputDataNoSelectionMade);
                throw new Exception($"Entity with id {aviExportSettings.ID} not found.");
            }

            if (!HasRightForAviExport(installationFacade.AuthAgent, lightweightEntity.ID, token))
            {
                aviExportSettings.OnExportEnded?.Invoke(ErrorCode.AuthorizationFailedForUserAction);
                throw new Exception("Not enough rights to start AVI export.");
            }

            // The validator may return an adjusted file path together with an error.
            var (validationError, exportFile) = _clientSideExportValidator.ValidateDefaultSettings(aviExportSettings.InstallationID, token, aviExportSettings.ExportFile);
            // A FilenameMustBeRelative error does not stop the export: it goes on with the path
            // the validator built, and the code is kept for the final callback.
            var isRelativePath = validationError.Code == ErrorCode.MediaExportFilenameMustBeRelative;
            if (validationError != Error.OK && !isRelativePath)
            {
                aviExportSettings.OnExportEnded?.Invoke(validationError.Code);
                // Only these two codes get specific messages; other validation errors still reach
                // the callback and stop the export with a generic message.
                switch (validationError.Code)
                {
                    case ErrorCode.MediaExportDefaultClientSideExportPathNotSet:
                        throw new Exception("Default client side export path is not set.");
                    case ErrorCode.AuthorizationFailedForUserAction:
                        throw new Exception("Avi export is not possible, you are forced to use the default password.");
                    default:
                        throw new Exception($"Export path validation failed: {validationError.Code}");
                }
            }

            var entityResult = installationFacade.EntityAgent.GetHeavyweightEntitiesAsTree(aviExportSettings.ID, new List<int> { (int)EntityType.DigitalPreset }, 1, VmsTimeout.Default);
            if (entityResult.Result != Error.OK)
            {
                aviExportSettings.OnExportEnded?.Invoke(entityResult.Result.Code);
                throw new Exception($"Error getting entity from Core service: {entityResult.Result.Code}");
            }

            // Any exception from here on, including the privacy right exception from
            // ShouldAddPrivacyMask, is logged, reported as MediaExportErrorAviFileWrite and
            // rethrown.
            try
            {
                // load available image processors for the requested sequence.
                var processors = CreateImageProcessors(installationFacade.AuthAgent, aviExportSettings, entityResult.ReturnValue as VideoSourceEntity, token);

                // start export in export queue
                var exportSequences = new List<IExportSequence>
                {
                    // create and configure export sequence
                    new ExportSequence(
                        new CameraIdentifier(entityResult.ReturnValue.ID, entityResult.ReturnValue.Name, aviExportSettings.InstallationID),
                        new ExportRange(
                            TimeConversion.DateTimeToLong(aviExportSettings.Start),
                            TimeConversion.DateTimeToLong(aviExportSettings.Stop)),
                        sequenceParser != null && !aviExportSettings.ExportPrivacyMask)
                };

                // The sequence above suppresses the grid object's own privacy mask only when a
                // sequence parser is given and no mask export was asked for. The settings write
                // the validated file with a zero config window pointer and an ExportFps of 0.
                var exportSetting = new ExportSettings(
                    exportFile,
                    ExportFormat.AVI,
                    exportSequences)
                {
                    Encoder = aviExportSettings.Encoder,
                    OnlyIFrames = aviExportSettings.ExportOnlyIFrames,
                    IncludeAudio = aviExportSettings.ExportAudio,
                    ConfigWindowPointer = new IntPtr(0),
                    ExportFps = 0
                };

                if (aviExportSettings.InsertDateTimeAndTitle)
                {
                    // The time code overlay joins the processors of the whole export, apart from
                    // the per-sequence ones added next.
                    exportSetting.ImageProcessors.Add(new DrawTimeCodeImageProcessor("yyyy'-'MM'-'dd HH:mm:ss.fff"));
                }

                // There is only the one sequence, so index 0 receives the privacy, tracking and
                // rotation processors.
                exportSetting.ExportSequences[0].ImageProcessors.AddRange(processors);
                // The parser runs last and sees the finished settings, processors included.
                sequenceParser?.Parse(exportSetting);

                var handler = new AviExportHandler(
                    new ExportRenderFacadeFactory(),
                    new ExportCameraGridObjectFactory(),
                    new Helper.MediaFrameParserWrapper(),
                    exportSetting,
                    new ExportEventAgent(token));

                var state = _exportQueue.Add(
                    handler,
                    aviExportSettings.OnProgressUpdate,
                    (errorCode) =>
                    {
                        // The validation code is captured so the end callback can report a
                        // tolerated FilenameMustBeRelative instead of success.
                        OnExportEnded(errorCode, aviExportSettings, validationError.Code);
                    }
                );

                return state;
            }
            catch (Exception ex)
            {
                // The callback gets the generic write error whatever the cause, and the exception
                // still propagates.
                _logger?.Error("BeginAviExport", "Export failed: " + ex.Message);
                aviExportSettings.OnExportEnded?.Invoke(ErrorCode.MediaExportErrorAviFileWrite);
                throw;
            }
        }

        private void OnExportEnded(ErrorCode errorCode, AviExportSettings exportSettings, ErrorCode forcedErrorCode)
        {
            // Only a success code is replaced. If the worker reports default(ErrorCode) and
            // validation returned MediaExportFilenameMustBeRelative, the callback receives
            // MediaExportFilenameMustBeRelative; a non-default worker code always passes through
            // unchanged.
            if (errorCode == default(ErrorCode) && errorCode != forcedErrorCode)
            {
                errorCode = forcedErrorCode;
            }
            exportSettings.OnExportEnded?.Invoke(errorCode);
        }

        public void CancelAviExport(object identifier)
        {
            _exportQueue.Cancel(identifier);
        }

        public IEnumerable<AviEncoder> GetAviEncoders()
        {
            // Encoder descriptions from the export graph are mapped back to AviEncoder values, and
            // UncompressedRGB is appended to every list.
            var aviEncoders = ExportGraphAgent.GetEncoderlist().Select(EnumerationWithDescriptionExtensions.GetEnumFromDescription<AviEncoder>).ToList();
            aviEncoders.Add(AviEncoder.UncompressedRGB);
            return aviEncoders;
        }

        private static IEnumerable<IImageProcessor> CreateImageProcessors(BusinessLogic.IAuthorizationAgent authAgent, AviExportSettings aviExportSettings, VideoSourceEntity videoSourceEntity, BusinessLogic.JwtToken.IToken token)
        {
            var processors = new List<IImageProcessor>();

            // The newest mask decides here, while the grid object factory later reads the mask in
            // force at the sequence start time.
            var privacyMask = videoSourceEntity.GetNewestPrivacyMask();

            // ShouldAddPrivacyMask runs only for an enabled mask, so its exception can only occur
            // then.
            if (privacyMask.Enabled && ShouldAddPrivacyMask(authAgent, videoSourceEntity.ID, aviExportSettings.Encoder, aviExportSettings.ExportPrivacyMask, token))
            {
                processors.Add(new PrivacyMaskImageProcessor(privacyMask));
            }
            else
            {
                // A blank mask processor stands in when no mask applies. The grid object factory
                // removes mask processors without an applicator for motion masks and adds one of
                // its own.
                processors.Add(new PrivacyMaskImageProcessor(new VsPrivacyMask()));
            }

            if (HasExportTrackingInformation(aviExportSettings))
            {
                processors.Add(new TrackingDataImageProcessor(aviExportSettings.ExportTrackingClassification, aviExportSettings.ExportTrackingData, aviExportSettings.ExportTrackingPath, aviExportSettings.ExportTrackingRules));
            }

            // ROTATE0 adds no rotation processor.
            if (aviExportSettings.ImageRotation != ImageRotation.ROTATE0)
            {
                processors.Add(new ImageRotationImageProcessor(aviExportSettings.ImageRotation));
            }

            return processors;
        }

        private static bool ShouldAddPrivacyMask(BusinessLogic.IAuthorizationAgent authAgent, long entityId, AviEncoder encoder, bool addPrivacyMask, BusinessLogic.JwtToken.IToken token)
        {
            var hasRightForPrivacyMask = HasRightForPrivacyMask(authAgent, entityId, token);
            // Uncompressed RGB without the right to see behind the mask is refused outright, even
            // when the mask itself was requested.
            if (encoder == AviEncoder.UncompressedRGB && !hasRightForPrivacyMask)
            {
                throw new Exception("User has no right to remove privacy mask");
            }

            // The mask is applied when asked for, or whenever the user lacks the right to see
            // behind it. Only a user with that right who opts out gets video without it.
            return addPrivacyMask || !hasRightForPrivacyMask;
        }

        private static bool HasRightForPrivacyMask(BusinessLogic.IAuthorizationAgent authAgent, long entityId, BusinessLogic.JwtToken.IToken token)
        {
            lock (RightCacheLock)
            {
                return authAgent.IsUserAuthorizedForAny(token, entityId, RightType.CameraSeePrivacyMask);
            }
        }

        private static bool HasRightForAviExport(BusinessLogic.IAuthorizationAgent authAgent, long entityId, BusinessLogic.JwtToken.IToken token)
        {
            lock (RightCacheLock)
            {
                return authAgent.IsUserAuthorizedForAny(token, entityId, RightType.VideoSourceAviExport);
            }
        }

        private static bool HasExportTrackingInformation(AviExportSettings exportSettings)
        {
            return exportSettings.ExportTrackingData ||
                   exportSettings.ExportTrackingClassification ||
                   exportSettings.ExportTrackingPath ||
                   exportSettings.ExportTrackingRules;
        }
    }
}
