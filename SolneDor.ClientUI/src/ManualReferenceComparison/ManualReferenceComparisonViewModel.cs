/*
 * Runs a reference image comparison for one camera that is given as a lightweight entity. The
 * constructor or InitializeCamera loads the matching heavyweight video source record and passes it
 * to the base camera initialization. FinishReferenceImageCreation stores a newly created reference
 * image and then unsubscribes itself from the creator's Finished event. Creating a reference over
 * an existing one, or deleting one, first asks the user to confirm. IsAccepted turns the current
 * images and their difference into a pass or fail result.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using SolneDor.Media;

namespace SolneDor.ClientUI.ManualReferenceComparison
{
    public sealed class ManualReferenceComparisonViewModel : ReferenceImageComparisonViewModel
    {
        #region Constructors

        public ManualReferenceComparisonViewModel(Guid installationID)
            : base(installationID)
        {
            // dummy constructor for designer only
        }

		public ManualReferenceComparisonViewModel(Guid installationID, LightweightEntity entity)
			: base(installationID)
		{
			// If the installation's entity agent cannot load the video source, the constructor
			// returns early and no camera is initialized.
			MethodResult<VideoSourceEntity> ret = InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(entity.ID);
			if (ret.Result != Error.OK)
			{
				return;
			}

			VideoSourceEntity video = ret.ReturnValue;
            this.InitializeCamera(video, null);
		}
        #endregion

        #region Methods

        /// <summary>
        /// A null image means no new reference was produced, so the existing reference is shown
        /// again and comparison is not switched on here. In both cases the handler detaches itself,
        /// so only the first completion is used.
        /// </summary>
        protected override void FinishReferenceImageCreation(FilterImage data, long mediaTime)
        {
            if (data != null)
            {
                this.SetReferenceImage(data, mediaTime);
                this.IsComparisonEnabled = true;
            }
            else
            {
                this.ShowReferenceImage();
            }

            this.UpdateIsComparisonEnabled();

            // don't re-create refImage any more!
            this.ReferenceImageCreator.Finished -= this.FinishReferenceImageCreation;
        }


        public void InitializeCamera(LightweightEntity camera)
        {
			MethodResult<VideoSourceEntity> ret = InstallationManager.GetInstance().GetInstallation(camera.InstallationID).EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(camera.ID);
			if (ret.Result != Error.OK)
			{
				return;
			}

			VideoSourceEntity videoSource = ret.ReturnValue;
			this.InitializeCamera(videoSource, null);
        }
		
        /// <summary>
        /// Fails when either image is missing or when the difference is above the threshold.
        /// Equality passes: a difference of 1500 against a threshold of 1500 is accepted.
        /// </summary>
        public bool IsAccepted()
        {
            if (this.ReferenceImage == null ||
                this.LiveImage == null ||
                this.DiffCountMilliPercent > this.ThresholdSliderMilliPercent)
            {
                return false;
            }
            return true;
        }


        #endregion

        #region ReferenceImageComparisonViewModel overrides

        /// <summary>
        /// The next frame is taken only after the previous callback has finished.
        /// </summary>
        protected override bool IsReadyForNextFrame()
        {
            return (this.CallbackBusy == false);
        }

        protected override void SetWarningImagesHaveDifferentSize()
        {
            // no warnings in this version of RefImageComp!
        }

        /// <summary>
        /// Confirmation is asked only when a reference already exists. Without one, creation starts
        /// directly.
        /// </summary>
        protected override void DoCreateNewReferenceImage(object obj)
        {
            if (this.ReferenceImage == null || this.DeleteRefImageConfirmed())
            {
                base.DoCreateNewReferenceImage(obj);
            }
        }

        /// <summary>
        /// Deleting always asks for confirmation. Nothing is removed if the user declines.
        /// </summary>
        protected override void DoDeleterefImage(object param)
        {
            if (this.DeleteRefImageConfirmed() == true)
            {
                base.DoDeleterefImage(param);
            }
        }

        #endregion
    }
}
