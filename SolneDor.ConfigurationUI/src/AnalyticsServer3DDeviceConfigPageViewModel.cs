/*
 * Backs the configuration page of a 3D analytics server device. Init resolves the entity agent of
 * the device's installation into _entityAgent and sets the state of the setup-tool button and its
 * fallback label. UpdateEntity picks a camera resolution that fits the selected classification,
 * then hands off to the base class with _entityAgent. DataReasonable gathers warnings about the
 * camera, stream profile, resolution, frame rate and module. OpenConfigPageCommand opens the
 * external setup tool through a lazily created opener. _entityAgent is only assigned in Init, so
 * the later calls depend on Init having run without error.
 */
namespace SolneDor.ConfigurationUI
{
    using Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.BusinessLogic.SafeZone;
    using SolneDor.ConfigurationUI.ViewModels.Analytics;
    using SolneDor.Controls;
    using SolneDor.TextResources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    public class AnalyticsServer3DDeviceConfigPageViewModel : AnalyticsGeneralPageViewModel
    {
        #region private members

        private static ILogger Log = LoggerFactory.GetLogger(typeof(AnalyticsServer3DDeviceConfigPageViewModel));
        /// <summary>
        /// Agent of the device's own installation, looked up in Init; the base UpdateEntity and the
        /// camera lookup in DataReasonable use it instead of an agent passed in.
        /// </summary>
        private IEntityAgent _entityAgent;
        /// <summary>
        /// Created on the first command call and reused for every later one.
        /// </summary>
        private SafeZoneSetupToolOpener _editor;

        #endregion

        #region  public members

        /// <summary>
        /// Defaults to true, but Init overwrites it with whether the setup tool exists.
        /// </summary>
        public static readonly DependencyProperty IsConfigPageButtonVisibleProperty = DependencyProperty.Register(
            "IsConfigPageButtonVisible",
            typeof(bool),
            typeof(AnalyticsGeneralPageViewModel),
            new UIPropertyMetadata(true));

        public bool IsConfigPageButtonVisible
        {
            get => (bool)GetValue(IsConfigPageButtonVisibleProperty);
            set => SetValue(IsConfigPageButtonVisibleProperty, value);
        }

        /// <summary>
        /// Init sets this to the inverse of IsConfigPageButtonVisible, so the label takes the
        /// button's place when the tool is missing.
        /// </summary>
        public static readonly DependencyProperty IsConfigPageButtonReplacedLabelVisibleProperty = DependencyProperty.Register(
            "IsConfigPageButtonReplacedLabelVisible",
            typeof(bool),
            typeof(AnalyticsGeneralPageViewModel),
            new UIPropertyMetadata(false));

        public bool IsConfigPageButtonReplacedLabelVisible
        {
            get => (bool)GetValue(IsConfigPageButtonReplacedLabelVisibleProperty);
            set => SetValue(IsConfigPageButtonReplacedLabelVisibleProperty, value);
        }

        #endregion

        #region Commands

        private ICommand _openConfigPageCommand;

        /// <summary>
        /// This notes the opening of the safe zone editor.
        /// </summary>
        public ICommand OpenConfigPageCommand
        {
            get => _openConfigPageCommand;
            protected set
            {
                // Assigning the same command again raises no change notification.
                if (Equals(_openConfigPageCommand, value))
                {
                    return;
                }

                _openConfigPageCommand = value;

                RaisePropertyChanged(nameof(OpenConfigPageCommand));
            }
        }

        #endregion

        #region PageViewModel overloads

        /// <inheritdoc />
        public override EntityType RuntimeEntityType => EntityType.RUNTIME_ANALYTICS_SERVER_3D;

        /// <inheritdoc />
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // The base runs first; on an error its task is returned at once, and commands, agent
            // and button state stay unset.
            var task = base.Init(entityAgent, out error);
            if (error != Error.OK)
            {
                return task;
            }
            IgnoreModified = true;
            InitCommands();
            _entityAgent = InstallationManager.GetInstance().GetInstallation(Device.InstallationID).EntityAgent;

            // The button needs both an enabled layer and a non-blank ThirdPartyID; for example, an
            // enabled layer whose device has ThirdPartyID " " leaves it disabled.
            EnableConfigPageButton = LayerLightweightEntity.Enabled && !string.IsNullOrWhiteSpace(Device.ThirdPartyID);
            IsConfigPageButtonVisible = SafeZoneSetupToolOpener.DoesToolExists();
            IsConfigPageButtonReplacedLabelVisible = !IsConfigPageButtonVisible;

            error = Error.OK;
            return task;
        }

        /// <inheritdoc />
        public override void UpdateEntity(IEntityAgent entityAgent1)
        {
            // Unlike Init, this ties the button only to IsEnabled, without checking ThirdPartyID.
            EnableConfigPageButton = IsEnabled;

            // Only a 3D device with a selected camera gets a resolution; otherwise
            // CameraResolution keeps its earlier value.
            if (Device is AnalyticsServer3DDevice device && SelectedCamera != null)
            {
                // The camera is loaded through the EntityAgent property here, not through
                // _entityAgent.
                var result = EntityRepositoryExtensions.GetHeavyweightEntityByID<VideoSourceEntity>(EntityAgent, SelectedCamera.ID);
                if (result.Result == Error.OK)
                {
                    // The base profile wins when it carries the selected classification; only
                    // otherwise are the other profiles searched.
                    if (result.ReturnValue.BaseProfileClassifications.Contains((int)SelectedClassificationType.ID))
                    {
                        //The highest resolution setting of the camera matches the selected classification setting
                        device.CameraResolution = result.ReturnValue.BaseProfileStandard.ImageSize;
                    }
                    else
                    {
                        // The first profile in list order whose classifications include the
                        // selected ID is used; if none has it, the resolution is left unchanged.
                        VideoProfile fittingProfile = result.ReturnValue.VideoProfiles.FirstOrDefault(p => p.Classifications.Contains((int)SelectedClassificationType.ID));
                        if (fittingProfile != null)
                        {
                            //One of the cameras stream profiles matches the selected classification setting, but a lower profile has been selected
                            device.CameraResolution = fittingProfile.ImageSize;
                        }
                    }
                }
            }

            // The entityAgent1 argument is not passed on; the base receives the installation agent
            // resolved in Init.
            base.UpdateEntity(_entityAgent);
        }

        #endregion

        #region GeneralConfigPageViewModel overrides

        /// <inheritdoc />
        protected override void UpdateLocalDeviceAfterRemoteChange(AnalyticsDevice device)
        {
            base.UpdateLocalDeviceAfterRemoteChange(device);

            if (device is AnalyticsServer3DDevice rhs)
            {
                // Here the button depends only on the remote device's ThirdPartyID, not on the
                // layer being enabled; the casts below require the local Device to be an
                // AnalyticsServer3DDevice too, or they throw InvalidCastException.
                EnableConfigPageButton = !string.IsNullOrWhiteSpace(device.ThirdPartyID);
                ((AnalyticsServer3DDevice)Device).SharedMemoryUri = rhs.SharedMemoryUri;
                ((AnalyticsServer3DDevice)Device).ServerConfiguration = rhs.ServerConfiguration;
                ((AnalyticsServer3DDevice)Device).ServerParameters = rhs.ServerParameters;
            }
        }

        /// <inheritdoc />
        public override List<DataValidResult> DataReasonable()
        {
            // Entries are added in a fixed order: camera change, stream on demand, too low, too
            // high, frame rate, module change.
            List<DataValidResult> returnValue = new List<DataValidResult>();

            //no camera selected = no checks
            if (SelectedCamera == null || SelectedCamera.Entity == null)
            {
                return returnValue;
            }

            //changing camera will reset all settings
            if (SelectedCamera.ID != Device.CameraID && Device.CameraID > 0)
            {
                // Warns only when the device already had a camera (CameraID > 0) and a different
                // one is now selected, so the first assignment gives no warning.
                returnValue.Add(new DataValidResult(true, Resource1.AnalyticsServer3D_Validation_Camera_Changed));
            }

            //resolution check
            LightweightEntity cameraEntity = SelectedCamera.Entity;
            // The result code is not checked; only a null entity ends the checks, returning any
            // warning already collected.
            var result = EntityRepositoryExtensions.GetHeavyweightEntityByID<VideoSourceEntity>(_entityAgent, cameraEntity.ID);
            VideoSourceEntity cameraSource = result.ReturnValue;
            if (cameraSource == null)
            {
                return returnValue;
            }

            //Check for available stream-on-demand profiles
            if (cameraSource.AllowDisabling)
            {
                string sMessage = "";

                bool sodMandatory = false;
                sMessage = Resource1.Configuration_Analytics_Validation_StreamOnDemand;

                // This stream-on-demand entry is the only one built with false; every other entry
                // passes true.
                returnValue.Add(new DataValidResult(sodMandatory, sMessage));
            }

            //Video-Classification
            List<int> videoClassifications = cameraSource.BaseProfileStandard.Classifications;
            VideoProfile fittingProfile = null;
            // The loop stops at the first profile in list order whose classifications contain the
            // selected ID.
            foreach (VideoProfile profile in cameraSource.VideoProfiles)
            {
                if (profile.Classifications.Any(videoClassification =>
                {
                    //at least one profile needs to fulfill the classification
                    return videoClassification == SelectedClassificationType.ID;
                }))
                {
                    fittingProfile = profile;
                }
                if (fittingProfile != null) break;
            }

            //Reset to "Read from Camera", if the camera does not provide any fittingProfile
            if (fittingProfile == null)
            {
                // Falling back to the base profile means the checks below always have a profile to
                // read.
                fittingProfile = cameraSource.BaseProfileStandard;
            }

            //Display warning if the resolution and correspondingly the image quality is too low
            CameraResolution LowRes = new CameraResolution(352, 240);
            CameraResolution HighRes = new CameraResolution(704, 576);
            // The thresholds are 352x240 for too low and 704x576 for too high; each is tested
            // separately, so both checks run on every profile.
            if (fittingProfile.ImageSize.IsLowerThanResolution(LowRes))
            {
                string sMessage = string.Format(Resource1.AnalyticsServer3D_Validation_Resolution_Too_Low, SelectedCamera.DisplayName);
                returnValue.Add(new DataValidResult(true, sMessage));
            }
            //Display warning if the resolution and correspondingly the processing time is too high
            if (fittingProfile.ImageSize.IsHigherThanResolution(HighRes))
            {
                string sMessage = string.Format(Resource1.AnalyticsServer3D_Validation_Resolution_Too_High, SelectedCamera.DisplayName);
                returnValue.Add(new DataValidResult(true, sMessage));
            }

            //Display warning if frame-rate too low
            int fpsInMillis = fittingProfile.Framerate;
            // Framerate is compared in thousandths of a frame per second; for MJPEG the page's
            // FrameRate is scaled instead, e.g. 7.5 becomes 7500, and the int cast truncates
            // 7.9999 to 7999.
            if (fittingProfile.StreamingMode == MediaCodec.MJPEG)
                fpsInMillis = (int)(FrameRate * 1000);
            // 8000 means 8 fps: 7500 warns, 8000 does not.
            if (fpsInMillis < 8000)
            {
                string sMessage = string.Format(Resource1.AnalyticsServer3D_Validation_FPS_Too_Low, SelectedCamera.DisplayName);
                returnValue.Add(new DataValidResult(true, sMessage));
            }

            //module changed
            if (SelectedModule != null && Device.REID != SelectedModule.ID)
            {
                var message = String.Format(Resource1.AnalyticsServer3D_Validation_Module_Changed);
                returnValue.Add(new DataValidResult(true, message));
            }

            return returnValue;
        }

        #endregion

        #region Command Handling

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitCommands()
        {
            // The command parameter is ignored.
            OpenConfigPageCommand = new RelayCommand(param =>
            {
                OpenConfigPageCommandHandler();
            });
        }

        private void OpenConfigPageCommandHandler()
        {
            if (_editor == null)
            {
                _editor = new SafeZoneSetupToolOpener();
            }

            // Only the tool-not-available code shows a dialog; any other result code is passed
            // over without a message.
            var result = _editor.OpenSetupWithEntities(Device, Device.InstallationID);
            if (result.Code == (int)ErrorCode.CONFIGURATION_TOOL_NOT_AVAILABLE)
            {
                VmsDialogs.ShowError(Resource1.AnalyticsServer3D_SetupTool_Not_Available, "", null);
            }
        }

        #endregion
    }
}
