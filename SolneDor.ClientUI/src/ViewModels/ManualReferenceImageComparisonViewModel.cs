/*
 * Runs a reference image comparison driven by a camera tree. Selecting a tree node loads its video
 * source and attaches a CameraPositionReportObject to the node if it has none. The base is then
 * initialized with that object's camera. While the camera is being switched, the
 * waitForCameraChange flag makes IsReadyForNextFrame refuse frames. Reference creation locks the
 * UI with a wait cursor through LockUi until FinishReferenceImageCreation unlocks it. Deleting a
 * reference also clears it from the node's report object.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Media;
using SolneDor.Media.ServerBasedMotionDetection;
using System;


namespace SolneDor.ClientUI.ViewModels
{
	/// <summary>
	///   ViewModel for reference image comparison using camera list
	/// </summary>
	public class ManualReferenceImageComparisonViewModel : ReferenceImageComparisonViewModel
	{
		#region Fields

		private bool enableAllProperty = true;

		private ManualReferenceImageComparisonTreeNodeViewModel manualReferenceImageComparisonTreeNodeViewModel;
		private string cameraNameLabelProperty;
	    /// <summary>
	    /// Set to true during InitializeCamera so that IsReadyForNextFrame refuses frames while the
	    /// camera is being switched.
	    /// </summary>
	    private bool waitForCameraChange = false;

	    #endregion

		#region Properties

		private bool EnableAll
		{
			get => this.enableAllProperty;
			set => this.enableAllProperty = value;
		}

		private String CameraNameLabel
		{
			get => this.cameraNameLabelProperty;
			set => this.cameraNameLabelProperty = value;
		}

		#endregion

		#region Constructors

		public ManualReferenceImageComparisonViewModel(Guid installationID)
			: base(installationID)
		{
            // public empty constructor for designer
        }

		#endregion

		#region Methods
		
		public void InitializeCamera(ManualReferenceImageComparisonTreeNodeViewModel cameraObject)
		{
			this.waitForCameraChange = true; 

			this.manualReferenceImageComparisonTreeNodeViewModel = cameraObject;

			LightweightEntity camera = cameraObject.EntityModel;

			// Entities that are not video sources only update the name label.
			if (camera.IsEqualOrSubtypeOf(EntityType.VideoSource))
			{
				VideoSourceEntity videoSource = (VideoSourceEntity)InstallationManager.GetInstance().GetInstallation(camera.InstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(camera.ID).ReturnValue;

				// The report object is created once per tree node and then reused, so the node
				// keeps the same report object across later selections.
				if (cameraObject.CameraPositionReportObject == null)
				{
					cameraObject.CameraPositionReportObject =
						new CameraPositionReportObject(videoSource);
				}

				if (cameraObject.CameraPositionReportObject != null)
				{
					videoSource = cameraObject.CameraPositionReportObject.Cam;

					base.InitializeCamera(videoSource, null);
				}
			}

			// set the camera name in text box
			this.CameraNameLabel = this.manualReferenceImageComparisonTreeNodeViewModel.Text;

		    this.waitForCameraChange = false; 
		}

		#region ReferenceImageComparisonViewModel overrides

		protected override void SetWarningImagesHaveDifferentSize()
		{
			// no warnings in this version of RefImageComp!
		}

        protected override void DoCreateNewReferenceImage(object obj)
		{
			if (this.ReferenceImage == null || this.DeleteRefImageConfirmed() == true)
			{
				// The lock is released in FinishReferenceImageCreation. No lock is taken when the
				// user declines the confirmation.
				this.LockUi(true);

				base.DoCreateNewReferenceImage(obj);
			}
		}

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

			this.LockUi(false);

			// Unsubscribing after the first completion stops later Finished events from replacing
			// the reference again.
			this.ReferenceImageCreator.Finished -= this.FinishReferenceImageCreation;
		}

		protected override void DoDeleterefImage(object param)
		{
			if (this.DeleteRefImageConfirmed() == true)
			{
				base.DoDeleterefImage(param);

				// The node's report object also drops its reference view, so it matches the
				// deleted reference.
				this.manualReferenceImageComparisonTreeNodeViewModel.CameraPositionReportObject.ReferenceView = null;
			}
		}

		protected override bool IsReadyForNextFrame()
		{
			return ((this.CallbackBusy == false) && (this.waitForCameraChange == false));
		}

		#endregion

		/// <summary>
		/// Returns the previous lock state, which is true if the UI was already locked. Example:
		/// with the UI unlocked (EnableAll true), LockUi(true) returns false, sets EnableAll to
		/// false and shows the wait cursor.
		/// </summary>
		public bool LockUi(bool enabled)
		{
			bool oldEnableAll = !this.EnableAll;

			this.EnableAll = !enabled;

			if (enabled == true)
			{
                DelegateUtils.SetWaitCursor();
			}
			else
			{
                DelegateUtils.ResetWaitCursor();
			}

			return oldEnableAll;
		}
		
		#endregion
	}
}
