/*
 * View model behind the general settings page of an analytics device, with subclasses supplying
 * the runtime entity type and the hook methods. Init fills the camera and classification lists at
 * once and fills the module list through a task dispatched to the application. UpdateViewModel
 * copies the values of Device into the bound properties, and UpdateEntity writes them back, using
 * -1 for any selection that is missing. Both Init and UpdateViewModel wrap their programmatic
 * property assignments in IgnoreModified = true/false. A subscription to heavyweight events
 * reloads the device when its third-party channel changes remotely.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System.Windows;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// Abstract page model; derived pages provide RuntimeEntityType and may override the hooks
    /// called from the SelectedModule and SelectedCamera setters and from UpdateEntity.
    /// </summary>
    public abstract class AnalyticsGeneralPageViewModel : ConfigPageViewModelNew
    {

        #region Members & Properties
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AnalyticsGeneralPageViewModel));
        private bool _enableConfigPageButton;
        public bool EnableConfigPageButton
        {
            get
            {
                return _enableConfigPageButton;
            }
            set
            {
                if (value != this._enableConfigPageButton)
                {
                    this._enableConfigPageButton = value;
                    this.OnPropertyChanged(true);
                }
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != this._name)
                {
                    this._name = value;
                    this.OnPropertyChanged();
                }
            }
        }

        private QueryPanelItemViewModel _selectedModule;
        public QueryPanelItemViewModel SelectedModule
        {
            get
            {
                return _selectedModule;
            }
            set
            {
                if (value != this._selectedModule)
                {
                    this._selectedModule = value;
                    this.OnPropertyChanged();

                    // Runs after the change notification each time the value really changes,
                    // including assignments made by UpdateViewModel and InitModulesCallback; the
                    // base implementation does nothing.
                    UpdateModuleAsync();
                }
            }
        }

        private QueryPanelItemViewModel _selectedCamera;
        public QueryPanelItemViewModel SelectedCamera
        {
            get
            {
                return _selectedCamera;
            }
            set
            {
                if (value != this._selectedCamera)
                {
                    this._selectedCamera = value;
                    this.OnPropertyChanged();

                    // Hook for derived pages; the base version is empty, and it also fires when
                    // UpdateViewModel restores the saved camera.
                    CameraChanged();
                }
            }
        }

        private QueryPanelItemViewModel _selectedClassificationType;
        public QueryPanelItemViewModel SelectedClassificationType
        {
            get
            {
                return _selectedClassificationType;
            }
            set
            {
                if (value != this._selectedClassificationType)
                {
                    this._selectedClassificationType = value;
                    this.OnPropertyChanged();
                }
            }
        }

        private string _thirdPartyChannel = null;
        public string ThirdPartyChannel
        {
            get { return _thirdPartyChannel; }
            set
            {
                if (_thirdPartyChannel != value)
                {
                    _thirdPartyChannel = value;
                    base.OnPropertyChanged();
                }
            }
        }

        public ObservableCollection<QueryPanelItemViewModel> ModulesBinding { get; }

        public abstract EntityType RuntimeEntityType { get; }

        /// <summary>
        /// Frames per second as shown on the page; Device.CameraFPS holds this value times 1000, so
        /// the default 2 is stored as 2000.
        /// </summary>
        private float _frameRate = 2f;
        public float FrameRate
        {
            get
            {
                return _frameRate;
            }
            set
            {
                if (value != this._frameRate)
                {
                    this._frameRate = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public ObservableCollection<QueryPanelItemViewModel> CamerasBinding { get; }

        public ObservableCollection<QueryPanelItemViewModel> ClassificationTypesBinding { get; }

        /// <summary>
        /// Falls back to a new, unattached AnalyticsDevice when the layer's heavyweight entity is
        /// not an AnalyticsDevice.
        /// </summary>
        public AnalyticsDevice Device => ConfigLayerViewModel.HeavyweightEntity as AnalyticsDevice ?? new AnalyticsDevice();

        private bool _supportsClassifications = true;
        public bool SupportsClassifications
        {
            get { return _supportsClassifications; }
            set
            {
                if (value != _supportsClassifications)
                {
                    _supportsClassifications = value;
                    OnPropertyChanged(true);
                }
            }
        }

        private bool _supportsChannelStates;
        public bool SupportsChannelStates
        {
            get { return _supportsChannelStates; }
            set
            {
                if (value != _supportsChannelStates)
                {
                    _supportsChannelStates = value;
                    OnPropertyChanged(true);
                }
            }
        }
        #endregion

        protected AnalyticsGeneralPageViewModel()
            : base()
        {
            PageCaption = Resource1.Common_General;
            ModulesBinding = new ObservableCollection<QueryPanelItemViewModel>();
            CamerasBinding = new ObservableCollection<QueryPanelItemViewModel>();
            ClassificationTypesBinding = new ObservableCollection<QueryPanelItemViewModel>();
        }

        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // The camera and classification lists are filled synchronously here, but the module
            // list is filled by the dispatched task, which sets IgnoreModified itself in
            // InitModulesCallback.
            IgnoreModified = true;
            Name = LayerLightweightEntity.Name;
            InitCams(entityAgent);
            InitClassifications(entityAgent);
            Task initModulesTask = InitModulesAsync(entityAgent);
            IgnoreModified = false;
            // Removing the handler before adding it keeps a second Init call from subscribing
            // twice.
            InstallationManager.GetInstance().HeavyweightEventReceived -= OnHeavyweightEventReceived;
            InstallationManager.GetInstance().HeavyweightEventReceived += OnHeavyweightEventReceived;

            // Error is always OK; callers that need the module list populated must await the
            // returned task.
            error = Error.OK;
            return initModulesTask;
        }

        public override void Dispose()
        {
            InstallationManager.GetInstance().HeavyweightEventReceived -= OnHeavyweightEventReceived;
            base.Dispose();
        }

        public override DataValidResult DataValid()
        {
            // Checks run in order (name, frame rate, camera) and the first failure is returned, so
            // base.DataValid is reached only when all three pass.
            var dataValid = NameValid(Name);
            if (!dataValid.IsValid)
            {
                // When the name check gives no text, the message falls back to the "name not
                // unique" text formatted with the current Name.
                var isMessageEmptyOrNull = dataValid.Message == null || dataValid.Message.Equals(String.Empty);
                var nameNotUniqueMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                var message = isMessageEmptyOrNull ? nameNotUniqueMessage : dataValid.Message;
                return new DataValidResult(false, message);
            }

            // Invariant culture keeps the decimal separator a dot, whatever culture the UI is
            // using.
            DataValidResult dataValidResult = CheckFloatInputValue(Resource1.LPR_ConfigPage_FrameRate, FrameRate.ToString(CultureInfo.InvariantCulture));
            if (!dataValidResult.IsValid)
            {
                return dataValidResult;
            }

            // A missing camera is rejected only while the device is enabled; a disabled device may
            // be saved without one.
            if (IsEnabled && SelectedCamera == null)
            {
                return new DataValidResult(false, Resource1.LPR_ConfigPage_CameraMissing);
            }

            return base.DataValid();
        }

        /// <summary>
        /// Returns warnings rather than hard errors; the list is empty when no camera is selected
        /// or the camera's video source cannot be resolved.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            var result = new List<DataValidResult>();
            var selectedCam = SelectedCamera?.Entity;
            if (selectedCam != null)
            {
                var instID = selectedCam.InstallationID;
                // The camera may belong to a different installation, so its video source is looked
                // up through that installation's own entity agent.
                var instance = InstallationManager.GetInstance().GetInstallation(instID);
                var entityAgent = instance?.EntityAgent;
                // If the installation or its agent is null, the null-conditional chain yields null
                // and no warning is added.
                var videosource = entityAgent?.GetHeavyweightEntityByID<VideoSourceEntity>(selectedCam.ID).ReturnValue;
                if (videosource != null && videosource.AllowDisabling)
                {
                    result.Add(new DataValidResult(false, Resource1.Configuration_Analytics_Validation_StreamOnDemand));
                } 
            }

            return result;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            Device.Enabled = IsEnabled;
            Device.Name = Name;
            // Converts to the stored unit; for example, 2.5 fps becomes 2500.
            Device.CameraFPS = (long)(1000 * FrameRate);
            if (SelectedCamera != null)
            {
                Device.CameraID = SelectedCamera.ID;
                Device.CameraName = SelectedCamera.DisplayName;
            }
            else
            {
                Device.CameraID = -1;
                Device.CameraName = String.Empty;
            }
            if (SelectedModule != null)
            {
                // The hook runs only when the module ID actually differs from the stored one, so
                // re-saving the same module does not trigger it.
                if (Device.REID != SelectedModule.ID)
                {
                    Device.REID = SelectedModule.ID;
                    ChangedSelectedModuleOnUpdateEntity();
                }
            }
            else
            {
                Device.REID = -1;
            }
            if (SelectedClassificationType != null)
            {
                // The selected item's long ID is narrowed to int; the "no classification" entry
                // carries -1, the same value written when nothing is selected.
                Device.VideoClassification = (int)SelectedClassificationType.ID;
            }
            else
            {
                Device.VideoClassification = -1;
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base update runs first, then every setter below fires with IgnoreModified set,
            // including the hooks behind SelectedCamera and SelectedModule.
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);

            Name = Device.Name;
            IsEnabled = Device.Enabled;
            // Reverses the factor used in UpdateEntity; for example, 2000 gives 2.0 fps.
            FrameRate = Device.CameraFPS / 1000f;
            SelectedCamera = CamerasBinding.Find(c => c.ID == Device.CameraID);
            // During Init this can run before the dispatched module task has filled
            // ModulesBinding; InitModulesCallback reselects the module afterwards.
            SelectedModule = ModulesBinding.Find(i => i.ID == Device.REID);
            SelectedClassificationType = ClassificationTypesBinding.Find(c => c.ID == Device.VideoClassification);
            ThirdPartyChannel = Device.ThirdPartyID;
            IgnoreModified = false;
        }

        #region protected virtual methods
        protected virtual void UpdateModuleAsync()
        {
        }

        protected virtual void CameraChanged()
        {
        }

        protected virtual void ChangedSelectedModuleOnUpdateEntity()
        {
        }
        #endregion

        #region private methods
        private void OnHeavyweightEventReceived(HeavyweightEvent evt)
        {
            // Reacts only to third-party channel changes from the same installation whose source
            // is this page's own heavyweight entity.
            if (evt.Type == EventType.DEVICE_THIRDPARTYCHANNELCHANGED && evt.InstallationID.Equals(Device.InstallationID) && evt.SourceID == LayerHeavyweightEntity.ID)
            {
                // The reload is posted to the application dispatcher, and any exception inside it
                // is logged as a warning instead of propagating.
                Application.Current.InvokeAsync(() =>
                {
                    try
                    {
                        var res = EntityAgent.GetHeavyweightEntityByID<AnalyticsDevice>(Device.ID);
                        OnGetHeavyweightEntityByIDCallback(res);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(nameof(OnGetHeavyweightEntityByIDCallback), ex.GetType().Name + " loading entity: " + ex.Message);
                    }
                });
            }
        }

        private void OnGetHeavyweightEntityByIDCallback(MethodResult<AnalyticsDevice> result)
        {
            // On a failed load Device keeps its current values and only a warning is logged.
            if (result.Result != Error.OK)
            {
                Log.Warn(nameof(OnGetHeavyweightEntityByIDCallback), "Error loading entity: " + result.Result);
                return;
            }
            UpdateLocalDeviceAfterRemoteChange(result.ReturnValue);
        }

        protected virtual void UpdateLocalDeviceAfterRemoteChange(AnalyticsDevice device)
        {
            // The base version copies only ThirdPartyID from the freshly loaded device; derived
            // pages can override this to take over more fields.
            Device.ThirdPartyID = device.ThirdPartyID;
        }

        private void InitModulesCallback(List<RuntimeVersatileApplication> modules)
        {
            IgnoreModified = true;
            // The list is rebuilt from scratch, and the selection is then restored by matching
            // Device.REID against the new items.
            ModulesBinding.Clear();
            ModulesBinding.AddRange(modules.Select(module => new QueryPanelItemViewModel(module.Name, false, module.ID)));
            SelectedModule = ModulesBinding.Find(i => i.ID == Device.REID);
            IgnoreModified = false;
        }

        //not in task, part of config model creation
        private void InitCams(IEntityAgent entityAgent)
        {
            // Walks every video entity in this layer's branch and below, skipping intercams and
            // video servers whose device definition is in the local video hardware group; a server
            // with no definition is kept. Only physical children that are cameras are offered.
            CamerasBinding.Clear();
            var allCameras = entityAgent.GetLightweightEntitiesByTypeInBranchAndBelow(EntityType.Video, LayerLightweightEntity.GetBranchID());

            foreach (var cam in allCameras)
            {
                if (!cam.IsEqualOrSubtypeOf(EntityType.VIDEO_VIDEOSERVER_INTERCAM))
                {
                    var device = new DeviceDefinitionHelper().GetVideoServerDeviceDefinition(cam);
                    if (device == null || !device.IsMemberOfDeviceGroup(DeviceGroups.HW_CLASS_VIDEO_LOCAL))
                    {
                        var physicalChildren = cam.GetPhysicalChildren();
                        foreach (var videoSource in physicalChildren)
                        {
                            if (videoSource.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE_CAMERA))
                            {
                                var item = new QueryPanelItemViewModel(videoSource, false);
                                CamerasBinding.Add(item);
                            }
                        }
                    }
                }
            }
        }

        //not in task, part of config model creation
        private void InitClassifications(IEntityAgent entityAgent)
        {
            ClassificationTypesBinding.Clear();
            // On failure the list stays empty, including the "no classification" entry, and the
            // error is logged.
            var classificationsResult = entityAgent.GetHeavyweightEntityByID<VideoClassifications>(112L, VmsTimeout.Default);
            if (classificationsResult.Result == Error.OK)
            {
                foreach (var classification in classificationsResult.ReturnValue.Classifications)
                {
                    ClassificationTypesBinding.Add(new QueryPanelItemViewModel(classification.ToString(), false, classification.ID));
                }

                // Appended last with ID -1 so that a device storing -1 maps back to this entry.
                ClassificationTypesBinding.Add(new QueryPanelItemViewModel(Resource1.LPR_ConfigPage_NoClassification, false, -1L));
            }
            else
            {
                Log.Error(nameof(InitClassifications), "Failed to retrieve video classifications.");
            }

            // LastOrDefault means that if several items share the stored ID, the later one wins; a
            // stored -1 selects the "no classification" entry.
            SelectedClassificationType = ClassificationTypesBinding.LastOrDefault(classification => Device.VideoClassification == classification.ID);
        }

        private List<RuntimeVersatileApplication> InitModules(IEntityAgent entityAgent)
        {
            var modules = new List<RuntimeVersatileApplication>();
            // Fetches the runtimes of the subclass's RuntimeEntityType; on failure an empty list
            // is returned, which clears the module selection.
            var runtimesResult = entityAgent.GetHeavyweightEntitiesByType<RuntimeVersatileApplication>(RuntimeEntityType, VmsTimeout.Default);
            if (runtimesResult.Result == Error.OK)
            {
                modules = runtimesResult.ReturnValue;
            }
            else
            {
                Log.Error("GetModules", "Failed to retrieve the runtimes from server");
            }

            return modules;
        }

        private Task InitModulesAsync(IEntityAgent entityAgent)
        {
            // Both the server fetch and the list rebuild run inside the dispatched delegate, so
            // the returned task completes only after ModulesBinding and SelectedModule are
            // updated.
            return Application.Current.InvokeAsync(() =>
            {
                var modules = InitModules(entityAgent);
                InitModulesCallback(modules);
            });
        }
        #endregion
    }
}
