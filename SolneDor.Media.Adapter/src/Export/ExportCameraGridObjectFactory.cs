/*
 * Builds the camera object an export reads frames from. It loads the video source, creates a
 * single-stream SD camera grid object, applies the sequence's privacy and audio choices, and waits
 * until the media connection is up. For continuous-motion or jump-in-motion privacy masks it can
 * replace the mask processors with one tied to the grid object's render facade, priming it with an
 * extra archive frame. Connecting polls every 300 ms and throws ExportException once more than 10
 * s have passed.
 */
using Lanratra.Media.Contract.Exception;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.BusinessLogic;
using SolneDor.Media.GridObjects;
using System;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using SolneDor.Media.ImageProcessor;
using SolneDor.Media.Adapter.Helper;

namespace SolneDor.Media.Adapter.Export
{
    public class ExportCameraGridObjectFactory : IExportCameraGridObjectFactory
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExportCameraGridObjectFactory));
        private const int MAXIMUM_FRAME_WAIT_TIME = 10000; //in ms
        public async Task<IExportCameraGridObject> CreateAsync(IExportSettings exportSettings, IExportSequence exportSequence)
        {
            var videoSourceEntity = EntityHelper.GetVideoSourceEntity(exportSequence.Camera.CameraId, exportSequence.Camera.InstallationId);
            var cameraGridObject = new CameraGridObjectImpl(videoSourceEntity, Base.StreamMode.SinglestreamSD)
            {
                IgnoreUserRights = exportSettings.IgnoreUserRights
            };
            cameraGridObject.Init();

            cameraGridObject.SuppressPrivacyMask = exportSequence.SuppressPrivacyMask;
            CheckPrivacyMask(cameraGridObject, exportSequence);

            cameraGridObject.AudioPermanentOn = exportSettings.IncludeAudio;

            cameraGridObject.IsSelected = true;

            await ConnectAsync(cameraGridObject).ConfigureAwait(false);
            return new ExportCameraGridObject(cameraGridObject);
        }

        private void CheckPrivacyMask(ICameraGridObject cameraGridObject, IExportSequence exportSequence)
        {
            if (exportSequence.SuppressPrivacyMask)
            {
                return;
            }
            // The mask in force at the sequence start time is used, and only continuous-motion or
            // jump-in-motion masks need the extra steps.
            var privacyMask = cameraGridObject.VideoSourceEntity.GetPrivacyMask(exportSequence.StartTime);
            if (privacyMask.Enabled && (
                    privacyMask.Mode.HasFlag(Base.PrivacyMaskMode.ContinousMotion) ||
                    privacyMask.Mode.HasFlag(Base.PrivacyMaskMode.JumpInMotion)))
            {
                var privacyProcessors = exportSequence.ImageProcessors.OfType<PrivacyMaskImageProcessor>().ToList();
                // Only the first mask processor found is checked for an applicator.
                var privacyWasApplied = privacyProcessors.Any() &&
                                        privacyProcessors.First().PrivacyApplicator != null;
                // All mask processors are removed, one archive frame from the next key frame after
                // the start is requested to fill the privacy applicator, and a processor using the
                // render facade's mask and applicator is added at the end of the list.
                if (!privacyWasApplied)
                {
                    //important to remove dummy privacy mask image processor
                    exportSequence.ImageProcessors.RemoveAll((a) => a.GetType() == typeof(PrivacyMaskImageProcessor));
                    //request 1 extra frame to fill privacy applicator
                    cameraGridObject.RequestArchiveFrame(Base.GotoMode.NEXTKEYFRAME, exportSequence.StartTime,
                        MediaFrameTargetFormat.ByteArrayTargetFormat);
                    exportSequence.ImageProcessors.Add(new PrivacyMaskImageProcessor(
                        cameraGridObject.RenderFacade.PrivacyMask, cameraGridObject.RenderFacade.PrivacyApplicator));
                }
            }
        }

        private async Task ConnectAsync(ICameraGridObject cameraGridObject)
        {
            Log.Info($"Waiting for camera initialization. Current State: {cameraGridObject.MediaAgent.State} connected: {cameraGridObject.MediaAgent.Connected}");
            long waitTime = 0;
            // Both a connected media agent and a finished privacy warm-up are required before the
            // export can go on.
            while (!cameraGridObject.MediaAgent.Connected || cameraGridObject.PrivacyWarmupRunning)
            {
                await Task.Delay(300).ConfigureAwait(false);
                waitTime += 300;
                // The check follows each 300 ms delay, so the throw comes on the 34th pass at
                // 10200 ms, because 9900 is not yet over the limit.
                if (waitTime > MAXIMUM_FRAME_WAIT_TIME)
                {
                    throw new ExportException($"Timeout waiting for camera initialization. Current State: {cameraGridObject.MediaAgent?.State} Connected: {cameraGridObject.MediaAgent?.Connected}");
                }
            }

            // Set only after the wait, once the agent is connected.
            cameraGridObject.MediaAgent.RequiredBufferedStreamingMilliFps = -1;
        }
    }
}
