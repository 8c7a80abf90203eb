/*
 * Backs the settings page for a 3D analytics server device. Init runs the base setup first and
 * continues only on success: it builds the open-setup command, takes the entity agent from the
 * device's installation, and decides whether the setup-tool button is enabled and whether it or a
 * replacement label is shown. UpdateEntity copies the image size of the camera profile matching
 * the selected classification onto the device before the base saves it. Remote changes copy server
 * settings into the local device. DataReasonable collects validation results for the camera,
 * resolution, frame rate and module choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.SafeZone;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public class AnalyticsServer3DDeviceConfigPageViewModel : AnalyticsGeneralPageViewModel
    {
        #region Fields

        /// <summary>
        /// Result code from the setup tool opener that means the module is not available; only this
        /// code leads to an error dialog.
        /// </summary>
        private const int ModuleNotAvailableErrorCode = -39053;

        /// <summary>
        /// Starts true, so the button shows until Init asks whether the setup tool exists; the
        /// label flag starts false.
        /// </summary>
        private bool _isConfigPageButtonVisible = true;

        private bool _isConfigPageButtonReplacedLabelVisible;

        /// <summary>
        /// Installation agent set in Init. UpdateEntity passes it to the base instead of its own
        /// parameter, and DataReasonable loads the camera through it.
        /// </summary>
        private IEntityAgent _entityAgent;

        /// <summary>
        /// Created on first use of the command and reused for later clicks.
        /// </summary>
        private SafeZoneSetupToolOpener _editor;

        private ICommand _openConfigPageCommand;

        #endregion

        #region Properties

        public bool IsConfigPageButtonVisible
        {
            get { return _isConfigPageButtonVisible; }
            set
            {
                if (value != _isConfigPageButtonVisible)
                {
                    _isConfigPageButtonVisible = value;
                    OnPropertyChanged(false);
                }
            }
        }

        public bool IsConfigPageButtonReplacedLabelVisible
        {
            get { return _isConfigPageButtonReplacedLabelVisible; }
            set
            {
                if (value != _isConfigPageButtonReplacedLabelVisible)
                {
                    _isConfigPageButtonReplacedLabelVisible = value;
                    OnPropertyChanged(false);
                }
            }
        }

        public ICommand OpenConfigPageCommand
        {
            get { return _openConfigPageCommand; }
            protected set
            {
                if (Equals(_openConfigPageCommand, value))
                {
                    return;
                }

                _openConfigPageCommand = value;
                RaisePropertyChanged(nameof(OpenConfigPageCommand));
            }
        }

        public override EntityType RuntimeEntityType => EntityType.AnalyticsServer3D;

        #endregion

        #region Methods

        /// <summary>
        /// On a base error the base task and error are returned as they are, so none of the setup
        /// below runs.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            Task initialTask = base.Init(entityAgent, out error);
            if (error != Error.OK)
            {
                return initialTask;
            }
            IgnoreModified = true;

            InitCommands();

            // The installation is used without a null check, so the device must belong to a known
            // installation.
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(Device.InstallationID);
            _entityAgent = installation.EntityAgent;
            // Enabled only when the layer entity is enabled and the device already has a
            // third-party ID; an enabled layer with a blank ID leaves the button disabled.
            EnableConfigPageButton = LayerLightweightEntity.Enabled && !String.IsNullOrWhiteSpace(Device.ThirdPartyID);
            // Exactly one of the button and the replacement label is visible; the label shows when
            // DoesToolExists returns false.
            IsConfigPageButtonVisible = SafeZoneSetupToolOpener.DoesToolExists();
            IsConfigPageButtonReplacedLabelVisible = !IsConfigPageButtonVisible;
            error = Error.OK;
            return initialTask;
        }

        public override void UpdateEntity(IEntityAgent entityAgent1)
        {
            // On each save, button enablement follows the page's current enabled state rather than
            // the third-party ID check used in Init.
            EnableConfigPageButton = IsEnabled;

            // update camera resolution
            if (Device is AnalyticsServer3DDevice analyticsDevice && SelectedCamera != null)
            {
                MethodResult<VideoSourceEntity> cameraResult = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(SelectedCamera.ID);
                if (cameraResult.Result == Error.OK)
                {
                    VideoSourceEntity selectedCamera = cameraResult.ReturnValue;
                    // The base profile wins if it carries the selected classification. Otherwise
                    // the first video profile listing it is used. If neither has it, the device
                    // keeps its previous resolution.
                    if (selectedCamera.BaseProfileClassifications.Contains((int)SelectedClassificationType.ID))
                    {
                        analyticsDevice.CameraResolution = selectedCamera.BaseProfileStandard.ImageSize;
                    }
                    else
                    {
                        VideoProfile profile = selectedCamera.VideoProfiles.FirstOrDefault(p => p.Classifications.Contains((int)SelectedClassificationType.ID));

                        if (profile != null)
                        {
                            analyticsDevice.CameraResolution = profile.ImageSize;
                        }
                    }
                }
            }

            base.UpdateEntity(_entityAgent);
        }

        protected override void UpdateLocalDeviceAfterRemoteChange(AnalyticsDevice device)
        {
            base.UpdateLocalDeviceAfterRemoteChange(device);

            if(device is AnalyticsServer3DDevice analyticsServer3DDevice)
            {
                // Unlike in Init, the layer's enabled flag is not considered here; only the remote
                // device's third-party ID decides.
                EnableConfigPageButton = !String.IsNullOrWhiteSpace(device.ThirdPartyID);

                ((AnalyticsServer3DDevice)Device).SharedMemoryUri = analyticsServer3DDevice.SharedMemoryUri;
                ((AnalyticsServer3DDevice)Device).ServerConfiguration = analyticsServer3DDevice.ServerConfiguration;
                ((AnalyticsServer3DDevice)Device).ServerParameters = analyticsServer3DDevice.ServerParameters;
            }
        }

        /// <summary>
        /// Returns an empty list when no camera entity is selected. The stream-on-demand notice is
        /// the only result added with false; every other result uses true.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            List<DataValidResult> res = new List<DataValidResult>();
            // Check for errors
            if (SelectedCamera?.Entity == null)
            {
                // nothing to check
                return res;
            }

            // A camera change is reported only when the device already has a positive camera ID,
            // so a device with camera ID 0 gets its first camera without a notice.
            if(SelectedCamera.ID != Device.CameraID && Device.CameraID > 0)
            {
                res.Add(new DataValidResult(true, Resource1.AnalyticsServer3D_Validation_Camera_Changed));
            }

            LightweightEntity camera = SelectedCamera.Entity;

            // If the camera cannot be loaded, only the results gathered so far are returned.
            VideoSourceEntity videoSource = _entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(camera.ID).ReturnValue;
            if(videoSource == null)
            {
                return res;
            }

            if(videoSource.AllowDisabling)
            {
                string message = Resource1.Configuration_Analytics_Validation_StreamOnDemand;
                res.Add(new DataValidResult(false, message));
            }

            VideoProfile profileOfCameraForAnalytics = null;
            // The loop stops at the first profile that lists the selected classification; if no
            // profile matches, the base standard profile is checked instead.
            foreach(VideoProfile profile in videoSource.VideoProfiles)
            {
                if (profile.Classifications.Any(videoClassification => videoClassification == SelectedClassificationType.ID))
                {
                    profileOfCameraForAnalytics = profile;
                }

                if(profileOfCameraForAnalytics != null)
                {
                    break;
                }
            }

            if (profileOfCameraForAnalytics == null)
            {
                // Check properties of baseStream
                profileOfCameraForAnalytics = videoSource.BaseProfileStandard;
            }

            // Check resolution, must be between 352x240 and 704x576
            CameraResolution resMinimum = new CameraResolution(352, 240);
            CameraResolution resMaximum = new CameraResolution(704, 576);
            // The two bounds are checked separately, so a size below 352x240 and a size above
            // 704x576 each add their own result; a size inside both bounds adds nothing.
            if (profileOfCameraForAnalytics.ImageSize.IsLowerThanResolution(resMinimum))
            {
                string message = string.Format(Resource1.AnalyticsServer3D_Validation_Resolution_Too_Low, SelectedCamera.DisplayName);
                res.Add(new DataValidResult(true, message));
            }

            if (profileOfCameraForAnalytics.ImageSize.IsHigherThanResolution(resMaximum))
            {
                string message = string.Format(Resource1.AnalyticsServer3D_Validation_Resolution_Too_High, SelectedCamera.DisplayName);
                res.Add(new DataValidResult(true, message));
            }

            // Check framerate, must be >= 8fps
            int framerate = profileOfCameraForAnalytics.Framerate;
            // Frame rates are compared in thousandths, so the limit 1000 * 8 means 8 fps. For
            // MJPEG the page's FrameRate is scaled to that unit and truncated: 7.5 becomes 7500
            // and is reported as too low.
            if(profileOfCameraForAnalytics.StreamingMode == MediaCodec.MJPEG)
            {
                framerate = (int)(FrameRate * 1000);
            }

            if (framerate < 1000 * 8)
            {
                string message = string.Format(Resource1.AnalyticsServer3D_Validation_FPS_Too_Low, SelectedCamera.DisplayName);
                res.Add(new DataValidResult(true, message));
            }

            // A selected module whose ID differs from the device's REID is reported as a change.
            if(SelectedModule != null && Device.REID != SelectedModule.ID)
            {
                string message = string.Format(Resource1.AnalyticsServer3D_Validation_Module_Changed, Array.Empty<object>());
                res.Add(new DataValidResult(true, message));
            }

            return res;
        }

        #endregion

        #region Commands

        private void InitCommands()
        {
            // The command ignores its parameter.
            OpenConfigPageCommand = new RelayCommand(param =>
            {
                OpenConfigPageCommandHandler();
            });
        }

        private void OpenConfigPageCommandHandler()
        {
            if(_editor == null)
            {
                _editor = new SafeZoneSetupToolOpener();
            }

            // The result code is compared as an int. Any other code, success included, shows
            // nothing.
            if((int)_editor.OpenSetupWithEntities(Device, Device.InstallationID).Code == ModuleNotAvailableErrorCode)
            {
                VmsDialogs.ShowError(Resource1.AnalyticsServer3D_SetupTool_Not_Available);
            }
        }

        #endregion
    }
}
