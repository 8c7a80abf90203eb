/*
 * Backs a manual check of one camera's live image against a stored reference image. Both
 * constructors that take an entity, and InitializeCamera, reload the full VideoSourceEntity
 * through the installation's EntityAgent and hand it to the base class. When reference-image
 * creation finishes, the handler stores the new image, updates whether comparison is possible, and
 * unsubscribes itself. IsAccepted passes a camera only when both images exist and the measured
 * difference does not exceed the slider threshold. Creating or deleting a reference goes through a
 * confirmation prompt whenever an existing reference would be replaced or removed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using SolneDor.Media;
using SolneDor.Media.ServerBasedMotionDetection;
using SolneDor.TextResources;

namespace SolneDor.ClientUI.ViewModels.ManualReferenceComparison
{
    public sealed class ManualReferenceComparisonViewModel : ReferenceImageComparisonViewModel
    {
        public ManualReferenceComparisonViewModel(Guid installationID)
            : base(installationID)
        {
        }

        /// <summary>
        /// The lightweight entity only identifies the camera, so the full entity is fetched by
        /// InstallationID and ID; on any result other than Error.OK the constructor returns with no
        /// camera initialized.
        /// </summary>
        public ManualReferenceComparisonViewModel(Guid installationID, LightweightEntity entity)
            : base(installationID)
        {
            var entityResult =
                InstallationManager.GetInstance().GetInstallation(entity.InstallationID)
                    .EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(entity.ID, null);
            if (entityResult.Result != Error.OK)
            {
                return;
            }

            var camera = entityResult.ReturnValue;
            InitializeCamera(camera, null);
        }

        /// <summary>
        /// Handler for ReferenceImageCreator.Finished. It detaches itself at the end, so each
        /// subscription is served once. With null data, the current reference is shown again and
        /// IsComparisonEnabled is not set to true here.
        /// </summary>
        protected override void FinishReferenceImageCreation(FilterImage data, long mediaTime)
        {
            if (data != null)
            {
                SetReferenceImage(data, mediaTime);

                IsComparisonEnabled = true;
            }
            else
            {
                ShowReferenceImage();
            }

            UpdateIsComparisonEnabled();

            ReferenceImageCreator.Finished -= FinishReferenceImageCreation;
        }

        /// <summary>
        /// Switches to another camera after construction, using the same reload-then-initialize
        /// path as the entity constructor.
        /// </summary>
        public void InitializeCamera(LightweightEntity camera)
        {
            var entityResult =
                InstallationManager.GetInstance().GetInstallation(camera.InstallationID)
                    .EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(camera.ID, null);
            if (entityResult.Result != Error.OK)
            {
                return;
            }

            var reloadedCamera = entityResult.ReturnValue;
            InitializeCamera(reloadedCamera, null);
        }

        /// <summary>
        /// The threshold is inclusive. A difference of 1500 against a threshold of 2000 is
        /// accepted, and 2000 against 2000 is accepted. A missing reference or live image always
        /// rejects.
        /// </summary>
        public bool IsAccepted()
        {
            if (ReferenceImage == null || LiveImage == null || DiffCountMilliPercent > ThresholdSliderMilliPercent)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A new frame is requested only while no callback is still in progress.
        /// </summary>
        protected override bool IsReadyForNextFrame()
        {
            return !CallbackBusy;
        }

        #region Overrides of ReferenceImageComparisonViewModel

        /// <summary>
        /// An empty override, so this view model does nothing when the images differ in size.
        /// </summary>
        protected override void SetWarningImagesHaveDifferentSize()
        {
        }

        /// <summary>
        /// The user is asked to confirm only when a reference already exists and would be replaced.
        /// </summary>
        protected override void DoCreateNewReferenceImage(object obj)
        {
            if (ReferenceImage == null || DeleteRefImageConfirmed())
            {
                base.DoCreateNewReferenceImage(obj);
            }
        }

        /// <summary>
        /// Deletion always asks for confirmation first.
        /// </summary>
        protected override void DoDeleterefImage(object param)
        {
            if (DeleteRefImageConfirmed())
            {
                base.DoDeleterefImage(param);
            }
        }

        #endregion
    }
}
