/*
 * Drives the dialog that converts a configured camera to another device definition. The
 * constructor reads the current manufacturer, model and type from the config layer and preselects
 * them. ConvertCommand is enabled only while the chosen definition's EntityType differs from the
 * current type. A first run of ConvertCommand rewrites the server and source configurations to the
 * new definition, gathers check results from the config layer and, when none of them has invalid
 * entries, relabels the button to Apply; pressing it again with that label commits the change.
 * Window position, size and state are read from and written back to ConfigurationManager.Conf.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Hardware;
using SolneDor.ConfigurationUI.ViewModels.Video;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

#endregion

namespace SolneDor.ConfigurationUI
{
    public class CameraConverterViewModel : AddHardwareViewModel
    {
        /// <summary>
        /// Limits creation of a replacement video server for multi-source setups to the first
        /// convert run. It is cleared before the creation is attempted, so a failed creation is not
        /// tried again.
        /// </summary>
        private bool _firstRun = true;
        /// <summary>
        /// Set when the config layer holds more than one source configuration. It switches on the
        /// extra entity work in both the check phase and the Apply phase.
        /// </summary>
        public bool IsMultiVideoSource;
        /// <summary>
        /// Copy of the first video source, taken before that source is attached to the new server.
        /// The Apply phase adds this copy back, disabled, at the source's previous tree position.
        /// </summary>
        private VideoSourceEntity _oldEntity;
        /// <summary>
        /// Stays -1 unless the server configuration has at least one device definition. It is
        /// compared with the selected definition's EntityType to decide whether conversion is
        /// allowed.
        /// </summary>
        private long _currentTypeValue = -1;

        #region Dependency properties

        public static readonly DependencyProperty CurrentManufacturerProperty = DependencyProperty.Register("CurrentManufacturer", typeof(string), typeof(CameraConverterViewModel), new UIPropertyMetadata(""));
        public string CurrentManufacturer
        {
            get { return (string)GetValue(CurrentManufacturerProperty); }
            set { SetValue(CurrentManufacturerProperty, value); }
        }

        public static readonly DependencyProperty CurrentTypeNameProperty = DependencyProperty.Register("CurrentTypeName", typeof(string), typeof(CameraConverterViewModel), new UIPropertyMetadata(""));
        public string CurrentTypeName
        {
            get { return (string)GetValue(CurrentTypeNameProperty); }
            set { SetValue(CurrentTypeNameProperty, value); }
        }

        public static readonly DependencyProperty WindowTextProperty = DependencyProperty.Register("WindowText", typeof(string), typeof(CameraConverterViewModel), new UIPropertyMetadata(""));
        public string WindowText
        {
            get { return (string)GetValue(WindowTextProperty); }
            set { SetValue(WindowTextProperty, value); }
        }

        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(string), typeof(CameraConverterViewModel), new UIPropertyMetadata(""));
        public string ButtonText

        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public static readonly DependencyProperty ShowConversionResultsProperty = DependencyProperty.Register("ShowConversionResults", typeof(bool), typeof(CameraConverterViewModel), new UIPropertyMetadata(false));
        public bool ShowConversionResults
        {
            get { return (bool)GetValue(ShowConversionResultsProperty); }
            set { SetValue(ShowConversionResultsProperty, value); }
        }

        #endregion



        #region Commands

        public RelayCommand ConvertCommand { get; protected set; }
        public RelayCommand CancelCommand { get; protected set; }

        /// <summary>
        /// Read by ConvertCommand's CanExecute delegate. It starts false, so conversion stays
        /// disabled until the selection handler finds a different type.
        /// </summary>
        private bool CanConvert { get; set; }

        #endregion

        public HeavyweightEntity Entity { get; protected set; }
        public VideoConfigLayerViewModel ConfigLayer { get; set; }
        private IMultiVideoSourceConfiguration VideoSourceConfig { get; set; }
        public ObservableCollection<CameraConverterResultViewModel> ResultItems { get; protected set; }

        public CameraConverterViewModel(VideoConfigLayerViewModel configLayer) : base(HardwareCategory.IpCamera)
        {
            ResultItems = new ObservableCollection<CameraConverterResultViewModel>();
            if (configLayer != null)
            {
                // Assumes at least one original video server; the first one becomes the entity
                // that the multi-source Apply path works from.
                Entity = configLayer.ServerConfiguration.OriginalVideoServers[0];
                ConfigLayer = configLayer;
                CurrentManufacturer = configLayer.ServerConfiguration.VideoServerManufacturer.Value;
                CurrentTypeName = configLayer.ServerConfiguration.VideoServerModelName.Value;

                if (configLayer.ServerConfiguration.DeviceDefinitions != null &&
                    configLayer.ServerConfiguration.DeviceDefinitions.Count > 0)
                {
                    _currentTypeValue = (long)configLayer.ServerConfiguration.DeviceDefinitions[0].Type;
                }

                AvailableHardwareManufacturers.SelectedItem = CurrentManufacturer;
                // Find yields null when no non-null definition has a name equal to
                // CurrentTypeName, which leaves the definition selection empty.
                AvailableHardwareManufacturersDefinitions.SelectedItem = AvailableHardwareManufacturersDefinitions.Elements.Find(item => (item != null) && item.Name.Equals(CurrentTypeName));

                // VideoSourceConfig is set only when the selected page's DataContext is a
                // VSGeneralConfigPageViewModel. The multi-source and 209900 paths below index its
                // VideoSources[0].
                if (ConfigLayer.SelectedConfigPage != null && ConfigLayer.SelectedConfigPage.DataContext != null)
                {
                    VSGeneralConfigPageViewModel vm = ConfigLayer.SelectedConfigPage.DataContext as VSGeneralConfigPageViewModel;
                    if (vm != null)
                    {
                        VideoSourceConfig = vm.VideoSource;
                    }
                }

                if (ConfigLayer.SourceConfigurations.Count > 1)
                {
                    IsMultiVideoSource = true;
                }
            }

            AvailableHardwareManufacturersDefinitions.SelectionChanged += AvailableHardwareManufacturersDefinitions_SelectionChanged;

            WindowText = Resource1.CameraConverter_WindowCaption;
            ButtonText = Resource1.CameraConversionTryButton;
            // Restores the saved geometry and state; the Store overrides at the end of the class
            // write changes back to the same settings.
            WindowPositionLeft = ConfigurationManager.Conf.CameraConverterLocation.Left;
            WindowPositionTop = ConfigurationManager.Conf.CameraConverterLocation.Top;
            WindowHeight = ConfigurationManager.Conf.CameraConverterLocation.Height;
            WindowWidth = ConfigurationManager.Conf.CameraConverterLocation.Width;
            WindowState = (WindowState)ConfigurationManager.Conf.CameraConverterWindowState;
            // Runs for both a null and a non-null configLayer, so the commands exist before any
            // selection change can call ConvertCommand.FireCanExecuteChanged.
            InitCommands();
        }

        private void AvailableHardwareManufacturersDefinitions_SelectionChanged(DeviceDefinition obj)
        {
            // A null selection leaves CanConvert as it was. Example: with a current type of 1000,
            // selecting a definition of type 1000 disables Convert and one of type 2000 enables
            // it.
            if (AvailableHardwareManufacturersDefinitions.SelectedItem != null)
            {
                if (AvailableHardwareManufacturersDefinitions.SelectedItem.EntityType != _currentTypeValue)
                {
                    CanConvert = true;
                    ConvertCommand.FireCanExecuteChanged();
                }
                else
                {
                    CanConvert = false;
                    ConvertCommand.FireCanExecuteChanged();
                }
            }
        }

        private void InitCommands()
        {
            // The CanExecute lambda reads CanConvert on every query, which is why the selection
            // handler raises FireCanExecuteChanged after changing it.
            ConvertCommand = new RelayCommand(param => ConvertCommandHandler(), obj => CanConvert);
            CancelCommand = new RelayCommand(param => CancelCommandHandler());
        }

        private void ConvertCommandHandler()
        {
            // Every return in this method resets the wait cursor before leaving.
            DelegateUtils.SetWaitCursor();
            ConfigLayer.SetConversionFlag(true);

            // The button label marks the phase: it reads Apply only after a check run whose
            // results had no invalid entries, so this branch commits the conversion instead of
            // checking again.
            if (ButtonText.Equals(Resource1.Button_Apply))
            {
                var entityAgent = InstallationManager.GetInstance().GetInstallation(ConfigLayer.InstallationID).EntityAgent;

                if (IsMultiVideoSource)
                {
                    // Multi-source commit: rename the new server with a suffix and add it under
                    // Entity's parents, move the first source logically under the new server and
                    // physically to its old branch, renumber and save it, then re-add the old
                    // copy. Each failure shows an error and returns, and the steps already done
                    // stay in effect.
                    LightweightEntity entity = entityAgent.GetLightweightEntity(Entity.ID);

                    string name = ConfigLayer.VideoServerConfiguration.VideoServers[0].Name + String.Format(" ({0})", Resource1.Camera_Converter_Suffix);

                    ConfigLayer.VideoServerConfiguration.Name = new MultiConfigEx<string>(false, true, name);
                    Error err = entityAgent.AddEntity(ConfigLayer.VideoServerConfiguration.VideoServers[0], entity.PhysicalParentID, -1, entity.LogicalParentID, -1);

                    if (err != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.ErrorMessage_Default, string.Empty, err);
                        DelegateUtils.ResetWaitCursor();
                        return;
                    }

                    ThreadUtils.SleepAfterCreateNewEntity();

                    // Looked up before the source is moved, so its parent IDs and indexes still
                    // describe the old position. They are used for the physical move and for
                    // placing the old copy below.
                    LightweightEntity vssltEntity = entityAgent.GetLightweightEntity(VideoSourceConfig.VideoSources[0].ID);

                    err = entityAgent.SetTreeLocation(TreeType.Logical, VideoSourceConfig.VideoSources[0].ID,
                                                                                 ConfigLayer.VideoServerConfiguration.VideoServers[0].ID, -1);

                    if (err != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.ErrorMessage_Default, string.Empty, err);
                        DelegateUtils.ResetWaitCursor();
                        return;
                    }

                    err = entityAgent.SetTreeLocation(TreeType.Physical, VideoSourceConfig.VideoSources[0].ID, vssltEntity.GetBranchID(), -1);

                    if (err != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.ErrorMessage_Default, string.Empty, err);
                        DelegateUtils.ResetWaitCursor();
                        return;
                    }

                    ThreadUtils.SleepAfterCreateNewEntity();

                    // The moved source becomes entry 1 and video source 1 of its new server.
                    VideoSourceConfig.VideoSources[0].ServerEntryNr = 1;
                    VideoSourceConfig.VideoSources[0].VideoSourceID = 1;

                    err = entityAgent.SetEntity(VideoSourceConfig.VideoSources[0]);

                    if (err != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.ErrorMessage_Default, string.Empty, err);
                        DelegateUtils.ResetWaitCursor();
                        return;
                    }

                    ThreadUtils.SleepAfterCreateNewEntity();
                    // The old copy gets a fresh ID from NextId and is disabled, so it does not
                    // carry the same ID as the source that was moved.
                    _oldEntity.ID = entityAgent.NextId;
                    _oldEntity.Enabled = false;
                    err = entityAgent.AddEntity(_oldEntity, vssltEntity.PhysicalParentID, vssltEntity.PhysicalIndex, vssltEntity.LogicalParentID, vssltEntity.LogicalIndex);

                    if (err != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.ErrorMessage_Default, string.Empty, err);
                        DelegateUtils.ResetWaitCursor();
                        return;
                    }

                    ThreadUtils.SleepAfterCreateNewEntity();
                }

                // Shared finish for both single- and multi-source commits: clear the conversion
                // flag, mark that a conversion happened, then hand over to the config layer's
                // apply handler.
                ConfigLayer.CheckVideoSourceNumber();
                ConfigLayer.SetConversionFlag(false);
                ConfigLayer.SetWasConversionFlag(true);
                ConfigLayer.CameraConverterApplyHandler();
                DelegateUtils.ResetWaitCursor();
                return;
            }

            // On the first multi-source check, a new video server is built from the current host,
            // name, credentials, port and selected type. The first source is then copied into
            // _oldEntity, renumbered to 1/1 and attached as a child of that server, and both are
            // handed to the config layer.
            if (_firstRun && IsMultiVideoSource)
            {
                _firstRun = false;

                CreateDeviceInfo info = new CreateDeviceInfo();
                info.Host = ConfigLayer.VideoServerConfiguration.HardwareHost.Value;
                info.Name = ConfigLayer.VideoServerConfiguration.Name.Value;
                info.Password = ConfigLayer.VideoServerConfiguration.Password.Value;
                info.User = ConfigLayer.VideoServerConfiguration.UserName.Value;
                info.Port = ConfigLayer.VideoServerConfiguration.HttpPort.Value;
                info.UsePassword = ConfigLayer.VideoServerConfiguration.UseAuthentication.Value;
                info.Type = (EntityType)AvailableHardwareManufacturersDefinitions.SelectedItem.EntityType;
                info.ReID = ConfigLayer.VideoServerConfiguration.RE.Value.ID;

                AddHardwareHelper helper = new AddHardwareHelper();

                DeviceEntity dummyDevice;
                IEnumerable<TreeLocation> dummyLocations;
                if (helper.CreateVideoServer(info, out dummyDevice, out dummyLocations, false) == Error.OK)
                {
                    ThreadUtils.SleepAfterCreateNewEntity();
                    VideoServerEntity videoServer = ((VideoServerEntity)dummyDevice);
                    _oldEntity = VideoSourceConfig.VideoSources[0].Copy;
                    VideoSourceConfig.VideoSources[0].ServerEntryNr = 1;
                    VideoSourceConfig.VideoSources[0].VideoSourceID = 1;
                    videoServer.AddChild(VideoSourceConfig.VideoSources[0]);

                    ConfigLayer.SetVideoserverWithVideoSource(
                        new List<VideoServerEntity>() { videoServer },
                        VideoSourceConfig.VideoSources[0]);
                }
            }
            // Clears the previous results so that repeated check runs do not pile up entries.
            ResultItems.Clear();

            EntityType entityType = (EntityType)AvailableHardwareManufacturersDefinitions.SelectedItem.EntityType;

            // Keeps the existing IsMultiConfig flag and Enabled availability; only the type value
            // changes.
            ConfigLayer.ServerConfiguration.VideoServerType = new MultiConfigEx<EntityType>(ConfigLayer.ServerConfiguration.IsMultiConfig, ConfigLayer.ServerConfiguration.Enabled.IsAvailable, entityType);

            VideoCameraDefinition cameraDefinition;
            // For type 209900 the camera definition is fixed to type 219800. Otherwise the
            // servers' cached definitions are cleared and the first supported video source type of
            // the selected definition is used, which requires that list to be non-empty.
            if (entityType == (EntityType)209900)
            {
                cameraDefinition = Definitions.GetVideoCameraDefinition((EntityType)219800);
            }
            else
            {
                foreach (VideoServerEntity deviceEntity in ConfigLayer.ServerConfiguration.VideoServers)
                {
                    deviceEntity.DeviceDefinition = null;
                    deviceEntity.VideoCameraDefinition = null;
                }
                cameraDefinition = Definitions.GetVideoCameraDefinition(AvailableHardwareManufacturersDefinitions.SelectedItem.SupportedVideoSourceTypes.ElementAt(0));
            }

            // Every source configuration gets the new camera type, and every existing entry of its
            // DeviceDefinitions and VideoCameraDefinitions lists is replaced in place, so the list
            // lengths stay the same.
            for (int i = 0; i < ConfigLayer.SourceConfigurations.Count; i++)
            {
                ConfigLayer.SourceConfigurations[i].Type = new MultiConfigEx<EntityType>(false, true, (EntityType)cameraDefinition.EntityType);

                for (int j = 0; j < ConfigLayer.SourceConfigurations[i].DeviceDefinitions.Count; j++)
                {
                    ConfigLayer.SourceConfigurations[i].DeviceDefinitions[j] = AvailableHardwareManufacturersDefinitions.SelectedItem;
                }

                for (int j = 0; j < ConfigLayer.SourceConfigurations[i].VideoCameraDefinitions.Count; j++)
                {
                    ConfigLayer.SourceConfigurations[i].VideoCameraDefinitions[j] = cameraDefinition;
                }
            }
            for (int i = 0; i < ConfigLayer.ServerConfiguration.DeviceDefinitions.Count; i++)
            {
                ConfigLayer.ServerConfiguration.DeviceDefinitions[i] = AvailableHardwareManufacturersDefinitions.SelectedItem;
            }

            // API takes the definition's default version; the credentials come from the Username
            // and Password of the base view model.
            ConfigLayer.ServerConfiguration.API = new MultiConfigEx<string>(false, true, AvailableHardwareManufacturersDefinitions.SelectedItem.DefaultApiVersion);
            ConfigLayer.ServerConfiguration.UserName = new MultiConfigEx<string>(false, true, Username);
            ConfigLayer.ServerConfiguration.Password = new MultiConfigEx<string>(false, true, Password);

            List<CameraConverterResultViewModel> results = new List<CameraConverterResultViewModel>();

            // The 209900 branch adds no check results. It marks the servers and sources as
            // converted archives, saves them directly and finishes.
            if (entityType == (EntityType)209900)
            {
                var entityAgent = InstallationManager.GetInstance().GetInstallation(ConfigLayer.InstallationID).EntityAgent;
                foreach (VideoServerEntity entity in ConfigLayer.ServerConfiguration.VideoServers)
                {
                    // MultiMediaDBID starts as the first source's value. It is replaced when the
                    // entity found by REID has a logical child of type MultiMediaDatabaseV2.
                    entity.Archive.MultiMediaDBID = VideoSourceConfig.VideoSources[0].MultiMediaDBID;
                    LightweightEntity origEntity = entityAgent.GetLightweightEntity(entity.REID);

                    if (origEntity != null)
                    {
                        List<LightweightEntity> children = new List<LightweightEntity>(origEntity.GetLogicalChildren());
                        var mdb = children.Find(mdbEntity => mdbEntity.Type == EntityType.MultiMediaDatabaseV2);
                        if (mdb != null)
                        {
                            entity.Archive.MultiMediaDBID = mdb.ID;
                        }
                    }
                    entity.Archive.IsArchive = true;
                    entity.Archive.IsConvertedCamera = true;
                    entity.MediaID = 10;
                }

                // count walks OriginalVideoSources and OriginalVideoServers in step with
                // VideoSources, so both lists must be at least as long. Each source has recording
                // and data aging turned off and gets the archive name extension appended in square
                // brackets.
                int count = 0;
                foreach (var vs in VideoSourceConfig.VideoSources)
                {
                    vs.AlarmRecording.RecordingEnabled = false;
                    vs.StandardRecording.RecordingEnabled = false;
                    vs.DataAging.StandardEnabled = false;
                    vs.DataAging.AlarmEnabled = false;
                    vs.Archive.IsArchive = true;
                    vs.Archive.IsConvertedCamera = true;
                    vs.Archive.OriginalID = vs.ID;
                    vs.Archive.OriginalType = VideoSourceConfig.OriginalVideoSources[count].Type;
                    vs.Archive.OriginalVideoServerType = VideoSourceConfig.OriginalVideoServers[count].Type;
                    vs.Name = vs.Name + " [" + Resource1.Configuration_Archive_NameExtention + "]";
                    ++count;
                }
                ConfigLayer.SetConversionFlag(false);
                // The server is saved first, and the source is saved only if that succeeds; either
                // failure leads to the same error dialog.
                Error err = entityAgent.SetEntity(ConfigLayer.VideoServerConfiguration.VideoServers[0]);
                if (err == Error.OK)
                {
                    err = entityAgent.SetEntity(VideoSourceConfig.VideoSources[0]);
                }

                if (err != Error.OK)
                {
                    VmsDialogs.ShowError(Resource1.ErrorMessage_Default, string.Empty, err);
                    DelegateUtils.ResetWaitCursor();
                    return;
                }

                ConfigLayer.CameraConverterApplyHandler();
                DelegateUtils.ResetWaitCursor();
                return;
            }

            ConfigLayer.ServerConfiguration.ResetCustomVideoStreamNetworkTimeout();
            // The stream-count check adds a result only when it returns one.
            CameraConverterResultViewModel numStreams = CheckNumberOfStreams();

            if (numStreams != null)
            {
                results.Add(numStreams);
            }

            // This warning is always added. It links to the first video settings page if there is
            // one; otherwise ConfigPage stays null and clicking the entry does nothing.
            CameraConverterResultViewModel videoSettings = new CameraConverterResultViewModel();
            videoSettings.ConfigPage = null;
            List<VSVideoSettingsConfigPageViewModel> pages = ConfigLayer.GetConfigPageViewModelsByType<VSVideoSettingsConfigPageViewModel>();
            if (pages.Count > 0)
            {
                videoSettings.ConfigPage = pages[0];
            }

            videoSettings.ErrorMsg = Resource1.Conversion_Videosettings_Warning;
            results.Add(videoSettings);

            results.AddRange(ConfigLayer.UpdateViewModelsInPagesEx());

            // Check the triggers
            results.AddRange(CheckTriggers());

            // chech PTZ presets
            var tmp = CheckPTZPresets();

            if (tmp != null)
            {
                results.Add(tmp);
            }

            // chech Reference Tampering
            List<CameraConverterResultViewModel> tTempering = CheckReferenceTampering();

            if (tTempering.Count > 0)
            {
                results.AddRange(tTempering);
            }

            // chech privacy mask
            tmp = CheckPrivacyMask();

            if (tmp != null)
            {
                results.Add(tmp);
            }

            // Each result gets the handler that opens its linked config page when the entry is
            // clicked.
            results.ForEach(item => item.HandleOpenConfigPage = OpenConfigPageHandler);

            ResultItems.AddRange(results);

            if (ResultItems.Count == 0)
            {
                ConfigLayer.SetConversionFlag(false);

                // Finish conversion
                ConfigLayer.CameraConverterApplyHandler();
                VmsDialogs.ShowInfo(Resource1.CameraConversionSuccess, string.Empty);
            }

            // A single result with InvalidEntries keeps the old label. Only when there are none
            // does the button become Apply, so the next press takes the commit branch.
            bool hasInvalidEntries = false;
            foreach (var result in ResultItems)
            {
                if (result.InvalidEntries)
                {
                    hasInvalidEntries = true;
                }
            }

            if (!hasInvalidEntries)
            {
                ButtonText = Resource1.Button_Apply;
            }

            ShowConversionResults = true;
            DelegateUtils.ResetWaitCursor();
        }

        private void CancelCommandHandler()
        {
            // Cancel clears the conversion flag before handing over to the config layer's cancel
            // handler.
            ConfigLayer.SetConversionFlag(false);
            ConfigLayer.CameraConverterCancelHandler();
        }

        /// <summary>
        /// This and the following Check helpers forward to ConfigLayer. ConvertCommandHandler skips
        /// the single results when they are null and adds the list results as returned.
        /// </summary>
        private List<CameraConverterResultViewModel> CheckTriggers()
        {
            return ConfigLayer.ConversionCheckForTriggerReferences();
        }

        private CameraConverterResultViewModel CheckNumberOfStreams()
        {
            return ConfigLayer.CheckNumberOfStreams();
        }

        private CameraConverterResultViewModel CheckPTZPresets()
        {
            return ConfigLayer.CheckPTZPresets();
        }

        private List<CameraConverterResultViewModel> CheckReferenceTampering()
        {
            return ConfigLayer.CheckTamperingReferenceImage();
        }

        private CameraConverterResultViewModel CheckPrivacyMask()
        {
            return ConfigLayer.CheckPrivacyMask();
        }

        private void OpenConfigPageHandler(CameraConverterResultViewModel item)
        {
            // Results without a page, such as the video settings warning when no such page exists,
            // are ignored.
            if (item.ConfigPage != null)
            {
                ConfigLayer.SelectConfigPage(item.ConfigPage);
            }
        }

        #region Override Window Handling

        protected override void StoreNewWindowPositionLeft()
        {
            // The cast truncates, so a left position of 120.7 is stored as 120. Unlike the width,
            // height and state overrides, the position overrides do not call the base method.
            ConfigurationManager.Conf.CameraConverterLocation.Left = (int) WindowPositionLeft;
        }

        protected override void StoreNewWindowPositionTop()
        {
            ConfigurationManager.Conf.CameraConverterLocation.Top = (int)WindowPositionTop;
        }

        protected override void StoreNewWindowWidth()
        {
            base.StoreNewWindowWidth();
            ConfigurationManager.Conf.CameraConverterLocation.Width = (int)WindowWidth;
        }

        protected override void StoreNewWindowHeight()
        {
            base.StoreNewWindowHeight();
            ConfigurationManager.Conf.CameraConverterLocation.Height = (int)WindowHeight;
        }

        protected override void StoreNewWindowState()
        {
            base.StoreNewWindowState();
            // WindowState is stored as its integer value, and the constructor casts it back to
            // WindowState.
            ConfigurationManager.Conf.CameraConverterWindowState = (int)WindowState;
        }

        #endregion
    }
}
