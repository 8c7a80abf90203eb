/*
 * Drives a camera's preset configuration page. It holds the camera entity, a PTZ view model wired
 * to its own PTZ manager, and a grid object that shows live video. PageShow creates the grid
 * object if none exists, registers the camera's media agent with the PTZ manager and subscribes to
 * media frames; PageHide reverses both, and Dispose releases the PTZ objects and the grid object.
 * Preset-info frames update the selected preset name on the UI thread. Import makes the server's
 * preset entities match the camera's list by name, and a digital-preset mode forces presets on and
 * uses digital zoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.PTZ;
using SolneDor.Controls;
using SolneDor.Controls.Archive;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class VSPreSetConfigPageViewModel : VSConfigPageViewModel
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region DependencyProperties

        /// <summary>
        /// Registered privately and with a literal name, unlike the public registrations below, so
        /// only this class can reach the property key.
        /// </summary>
        private static readonly DependencyProperty GridObjectVMProperty = DependencyProperty.Register ("GridObjectVM", typeof (GridObjectViewModel), typeof (VSPreSetConfigPageViewModel));

        public static readonly DependencyProperty SelectedItemPreSetNameProperty = DependencyProperty.Register(nameof(SelectedItemPreSetName), typeof(string), typeof(VSPreSetConfigPageViewModel));

        public static readonly DependencyProperty PTZProperty = DependencyProperty.Register(nameof(PTZ), typeof(PTZViewModel), typeof(VSPreSetConfigPageViewModel));

        /// <summary>
        /// Defaults to false until the constructor, the digital-mode setter or UpdateViewModel
        /// assigns it.
        /// </summary>
        public static readonly DependencyProperty PresetEnabledProperty = DependencyProperty.Register(nameof(PresetEnabled), typeof(bool), typeof(VSPreSetConfigPageViewModel));


        #endregion

        private IPTZManager _ptzManager;
		/// <summary>
		/// May be null; the constructor, the IsDigitalPresetConfigPage setter and UpdateViewModel
		/// then leave PresetEnabled unchanged.
		/// </summary>
		internal VideoSourceEntity CameraEntity;

        public bool PresetEnabled
        {
            get => (bool) GetValue(PresetEnabledProperty);

            set => SetValue(PresetEnabledProperty, value);

        }

        public string SelectedItemPreSetName
        {
            get { return (string)GetValue(SelectedItemPreSetNameProperty);}
            set { SetValue(SelectedItemPreSetNameProperty, value);}
        }

        public GridObjectViewModel GridObjectVM
        {
            get { return (GridObjectViewModel) GetValue (GridObjectVMProperty); }
            set { SetValue (GridObjectVMProperty, value); }
        }
        public PTZViewModel PTZ
        {
            get { return (PTZViewModel)GetValue(PTZProperty); }
            set { SetValue(PTZProperty, value); }
        }
        public ICommand DeleteCommand { get; set; }
        public ICommand NewCommand { get; set; }
        public ICommand MakeHomeCommand { get; private set; }

        public ICommand ImportPresetsCommand { get; }

        private bool _isDigitalPresetConfigPageProperty;
        public bool IsDigitalPresetConfigPage
        {
            get => _isDigitalPresetConfigPageProperty;
            // Digital mode forces PresetEnabled to true whatever the camera flag says; leaving it
            // restores the entity's flag. For example, with PresetPositionsEnabled false, setting
            // true gives true and setting false again gives false. PTZ.PresetsActivated is not
            // touched here and only follows on the next UpdateViewModel.
            set
            {
                _isDigitalPresetConfigPageProperty = value;

                if (value)
                {
                    PageCaption = Resource1.VsDigitalPresets_Caption;
                    PresetEnabled = true;
                }

                else
                {
                    PageCaption = Resource1.ConfigurationMenuSec2Con4;
                    if (CameraEntity != null)
                    {
                        PresetEnabled = CameraEntity.PresetPositionsEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// PresetEnabled is read from the entity before PTZ.PresetsActivated is copied from it, so
        /// the PTZ view model starts with the entity's flag. Each page gets its own PTZ manager
        /// from the factory, released again in Dispose.
        /// </summary>
        public VSPreSetConfigPageViewModel(VideoSourceEntity videoEnt)
        {
            CameraEntity = videoEnt;
            if (CameraEntity != null)
            {
                PresetEnabled = CameraEntity.PresetPositionsEnabled;
            }
            PageCaption = Resource1.ConfigurationMenuSec2Con4;
            PTZ = new PTZViewModel();
            DeleteCommand = new RelayCommand(param => DeletePreSet());
            NewCommand = new RelayCommand(param => NewPreSet());
            MakeHomeCommand = new RelayCommand(param => MakeHomeCommandHandler());
            ImportPresetsCommand = new RelayCommand(param => ImportPresets());

            PTZ.UserPresetMode = false;
            _ptzManager = PTZManagerFactory.GetNewInstance();
            PTZ.SetPTZManager(_ptzManager);
            PTZ.PresetsActivated = PresetEnabled;
        }

        /// <summary>
        /// Releases the PTZ side first, then deregisters the camera and disposes the manager.
        /// GridObjectVM is null-checked because it only exists once PageShow has run.
        /// </summary>
        public override void Dispose()
        {
            PTZ.Dispose();
            PTZ.ResetDigitalZoomCamera();
            _ptzManager.DeregisterActiveCamera();
            _ptzManager.Dispose();
            GridObjectVM?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Returns early if the user cancels or the camera yields a null list. Example: camera
        /// {A,B}, server {B,C} gives C deleted and A added, after which the second camera read is
        /// logged as the imported set.
        /// </summary>
        private async void ImportPresets()
        {
            // Ask the user if this operation can be performed.
            if (VmsDialogs.ShowMessageBox("", Resource1.ImportPresetsMessage, VmsDialogButtons.OkCancel, VmsDialogImage.Question) == VmsDialogResult.Cancel)
            {
                return;
            }

            // Get the presets from camera.
            var cameraPresets = await GridObjectVM.CameraGridObject.MediaAgent.GetExistingPresetsFromCameraAsync();
            if (cameraPresets == null)
            {
                return;
            }

            // Both tasks start before either is awaited. The server-only names to delete and the
            // camera-only names to add are disjoint, so running them concurrently does not change
            // either set.
            var preSetDeletionTask = DeleteSuperfluousCamerasOnCoreAsync(cameraPresets);
            var preSetAdditionTask = UpdateServerWithNewCameras(cameraPresets);

            // Wait for both add and delete to complete.
            await Task.WhenAll(preSetDeletionTask, preSetAdditionTask);

            // Get the presets from camera again.
            var presetsImported = await GridObjectVM.CameraGridObject.MediaAgent.GetExistingPresetsFromCameraAsync();
            if (presetsImported == null)
            {
                return;
            }

            Log.Info(
                nameof(ImportPresets),
                $"Following {presetsImported.Count} presets were imported from camera id {GridObjectVM.EntityID}: {string.Join(";", presetsImported.Select(preset => preset.Name).ToArray())}");
        }

        /// <summary>
        /// Presets are matched by name only; a lookup is used so duplicate names on the server do
        /// not throw. Each camera preset whose name is absent on the server is added in one bulk
        /// call.
        /// </summary>
        private async Task UpdateServerWithNewCameras(List<CameraPreset> cameraPresets)
        {
            // Extract relevant data.
            // Presets existing on the server.
            var userPresetsLookup = EntityAgent.GetLightweightEntity(CameraEntity.ID)
                                               .GetLogicalChildren()
                                               .Where(child => child.Type == EntityType.VS_PRESETPOSITION)
                                               .ToLookup(preset => preset.Name);

            // Presets which do not exist on the server.
            var presetsToAdd = cameraPresets.Where(preset => !userPresetsLookup.Contains(preset.Name))
                                            .ToList();

            // Returns without logging when every camera preset name already exists on the server.
            if (!presetsToAdd.Any())
            {
                // Nothing to do.
                return;
            }

            await GridObjectVM.CameraGridObject.MediaAgent.BulkAddPresetEntityAsync(presetsToAdd);

            Log.Info(nameof(UpdateServerWithNewCameras),
                $"Following {presetsToAdd.Count} presets were added to the server from camera id {GridObjectVM.EntityID}: {string.Join(";", presetsToAdd.Select(preset => preset.Name).ToArray())}");
        }

        /// <summary>
        /// Each server preset whose name is missing from the camera list is deleted. All deletions
        /// are started at once and awaited together; an empty list completes at once and logs a
        /// count of zero.
        /// </summary>
        private async Task DeleteSuperfluousCamerasOnCoreAsync(List<CameraPreset> cameraPresets)
        {
            // Extract data.
            // Presets existing on the camera.
            var cameraPresetsLookup = cameraPresets.ToLookup(preset => preset.Name);

            // Presets existing on the sever.
            var serverPresets = EntityAgent.GetLightweightEntity(CameraEntity.ID)
                                           .GetLogicalChildren()
                                           .Where(child => child.Type == EntityType.VS_PRESETPOSITION);

            // Presets existing only on the server, i.e. not on the camera.
            var presetsToDelete = serverPresets.Where(preset => !cameraPresetsLookup.Contains(preset.Name))
                                         .ToList();

            // Delete the presets.
            var tasks = new List<Task<Error>>();
            foreach (var preset in presetsToDelete)
            {
                tasks.Add(EntityAgent.DeleteEntityAsync(preset.ID));
            }

            await Task.WhenAll(tasks);

            // The log lists every preset selected for deletion, taken from presetsToDelete rather
            // than from the task results.
            Log.Info(nameof(DeleteSuperfluousCamerasOnCoreAsync), $"Following {presetsToDelete.Count} presets were deleted from server for camera id {GridObjectVM.EntityID}: {string.Join(";", presetsToDelete.Select(preset => preset.Name).ToArray())}");
        }

        private void NewPreSet()
        {
            PTZ.AddPreset();
        }

        /// <summary>
        /// On the normal page a preset must be selected before deletion; on the digital page the
        /// call goes to PTZ even with no selection.
        /// </summary>
        private void DeletePreSet()
        {
            if (!IsDigitalPresetConfigPage)
            {
                if (SelectedItemPreSetName == null)
                    return;
            }
            PTZ.DeletePreset();
        }

        private void MakeHomeCommandHandler()
        {
            PTZ.SetAsHomePosition();
        }

        /// <summary>
        /// IgnoreModified is held true while values are reapplied and reset afterwards, independent
        /// of the ignoreModified argument passed to the base.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;

            if (CameraEntity != null && PTZ != null)
            {
                PresetEnabled = CameraEntity.PresetPositionsEnabled;
                PTZ.PresetsActivated = PresetEnabled;

                // Digital mode overrides the entity flag just applied, so presets stay active on
                // that page.
                if (IsDigitalPresetConfigPage)
                {
                    PresetEnabled = true;
                    PTZ.PresetsActivated = PresetEnabled;
                }
            }

            base.UpdateViewModel(entityAgent, ignoreModified);
            // IsPresetImportEnabled is computed and has no dependency property, so its change is
            // announced explicitly after the values it depends on are refreshed.
            OnPropertyChanged(true, nameof(IsPresetImportEnabled));

            IgnoreModified = false;
        }

        public bool IsPresetImportEnabled
        {
            // Evaluated on every read: it builds a new helper and fetches the lightweight entity
            // each time, and all four conditions must hold.
            get {
                // Video server has the capability to import presets.
                // User has the right to import presets.
                // Preset are enabled in config for this camera.
                var deviceDefinition = new DeviceDefinitionHelper().GetVideoServerDeviceDefinition(CameraEntity);
                return !PTZ.IsDigitalZoomMode
                       && EntityAgent.GetLightweightEntity(CameraEntity.ID).CurrentUserHasRight(RightType.VIEW_CAMERA_CAPABILITY_STORED)
                       && PresetEnabled 
                       && deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.VIDEOSERVER_CAPABILITY_PRESET_IS_FROM_CAM);
            }
        }

        /// <summary>
        /// The grid object is created once and reused on later shows. The frame handler is added on
        /// every show and removed in PageHide, so shows and hides must pair to avoid a duplicate
        /// subscription.
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();
            if (GridObjectVM == null)
            {
                GridObjectVM = GridObjectViewModel.GetInstance(CameraEntity, null, true);
            }

            // Show video.
            GridObjectVM.OnGridObjectShow();
            GridObjectVM.CameraGridObject.IsSelected = true;

            // Register as presetviewer to retrieve preset position.
            var camera = GridObjectVM.CameraGridObject;
            _ptzManager.RegisterActiveCamera(camera.MediaAgent);
            camera.MediaAgent.NewMediaFrameEvent += OnPreSetInfoChanged;

            if (IsDigitalPresetConfigPage)
            {
                // Digital zoom is enabled on the grid object before it is handed to PTZ, so PTZ
                // registers a camera that can already zoom digitally.
                if (GridObjectVM.IsDigitalZoomEnabled == false)
                {
                    //GridObject is not yet ready
                    GridObjectVM.EnableDigitalZoom();
                }

                PTZ.RegisterDigitalZoomCamera(GridObjectVM);
            }
        }

        /// <summary>
        /// Does nothing beyond the base when the page was never shown, since GridObjectVM is then
        /// null.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();
            if (GridObjectVM != null)
            {
                // Hide video.
                GridObjectVM.OnGridObjectHide();

                // No longer a presetviewer.
                _ptzManager.DeregisterActiveCamera();
                GridObjectVM.CameraGridObject.MediaAgent.NewMediaFrameEvent -= OnPreSetInfoChanged;

                // Digitalzoom
                if (IsDigitalPresetConfigPage)
                {
                    // Runs the grid object's digital-zoom mode command and deselects the camera
                    // tile before PTZ drops its digital-zoom camera.
                    GridObjectVM.DigitalZoomModeCommand.Execute(null);
                    GridObjectVM.CameraGridObject.IsSelected = false;
                    PTZ.ResetDigitalZoomCamera();
                }
            }
        }

        /// <summary>
        /// Frames without data or of another type are dropped before any thread switch. Off the UI
        /// thread, Invoke re-enters this method synchronously on the dispatcher, where the checks
        /// repeat.
        /// </summary>
        private void OnPreSetInfoChanged(MediaFrame newMediaFrame)
        {
            if (newMediaFrame.FrameData == null ||
                newMediaFrame.FrameType != FrameType.CameraPresetInfo)
            {
                return;
            }

            if (!CheckAccess())
            {
                Dispatcher.Invoke(delegate ()
                                  {
                                      OnPreSetInfoChanged(newMediaFrame);
                                  });
                return;
            }

            var info = PTZViewModel.DeserializeCameraMetadata((byte[])newMediaFrame.FrameData);
            // A null or blank preset name keeps the previous selection rather than clearing it.
            if (info != null && info.CurrentPresetPosition != null && !String.IsNullOrWhiteSpace(info.CurrentPresetPosition))
            {
                SelectedItemPreSetName = info.CurrentPresetPosition;
            }
        }
	}
}
