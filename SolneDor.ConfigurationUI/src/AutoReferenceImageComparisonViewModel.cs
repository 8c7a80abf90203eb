using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using SolneDor.Media.GridObjects;
using SolneDor.Media.ServerBasedMotionDetection;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The reference image comparison of the camera page's automatic reference image check: the camera the page shows
    /// (none while the page is hidden), its stored reference image, and the threshold the page saves.
    /// </summary>
    public class AutoReferenceImageComparisonViewModel : ReferenceImageComparisonViewModel
    {
        public AutoReferenceImageComparisonViewModel(Guid installationID)
            : base(installationID)
        {
        }

        /// <summary>
        /// Without a camera the streams of the one shown before are stopped and no frame is compared.
        /// </summary>
        public override void InitializeCamera(HeavyweightEntity cameraEntity, VideoClassification classification = null)
        {
            if (cameraEntity != null)
            {
                base.InitializeCamera(cameraEntity, classification);
                return;
            }
            foreach (var stream in new[] { CameraGridObjectInstance, CameraGridObjectYPlane })
            {
                if (stream != null)
                {
                    stream.DeregisterForDecodedFrames(SingleFrameCallback);
                    stream.Stop();
                    stream.Dispose();
                }
            }
            CameraGridObjectInstance = null;
            CameraGridObjectYPlane = null;
        }

        /// <summary>
        /// A created image replaces the reference image; when none could be created the stored one is shown again.
        /// </summary>
        protected override void FinishReferenceImageCreation(FilterImage data, long mediaTime)
        {
            if (data != null)
            {
                SetReferenceImage(data, mediaTime);
            }
            else
            {
                ShowReferenceImage();
            }
            UpdateIsComparisonEnabled();
            ReferenceImageCreator.Finished -= FinishReferenceImageCreation;
        }

        protected override bool IsReadyForNextFrame()
        {
            return !CallbackBusy && CameraGridObjectYPlane != null;
        }

        /// <summary>
        /// The page itself warns of live and reference images of different sizes when it is saved.
        /// </summary>
        protected override void SetWarningImagesHaveDifferentSize()
        {
        }
    }
}
