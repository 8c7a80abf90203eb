using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.PTZ;

namespace SolneDor.Controls
{
    /// <summary>
    /// The PTZ panel: the trackball moves the active PTZ camera, and the presets of the camera
    /// are added, deleted and made home. With a camera registered for digital zoom, the presets
    /// are digital ones that store the camera tile's zoomed view.
    /// </summary>
    public class PTZViewModel : ObservableObject, IDisposable
    {
        private IPTZManager _ptzManager;
        private CameraGridObjectViewModel _digitalZoomCamera;
        private double _translateX;
        private double _translateY;
        private double _zoom;
        private bool _presetsActivated;
        private bool _userPresetMode = true;
        private string _presetName;
        private PresetPositionEntity _selectedPreset;

        private IPTZManager PTZManager
        {
            get
            {
                if (_ptzManager == null)
                {
                    SetPTZManager(PTZManagerFactory.GetInstance());
                }
                return _ptzManager;
            }
        }

        /// <summary>
        /// The metadata a PTZ camera's metadata frame carries (the CameraMetadata XML, as the sequence information
        /// stores it, with the preset position the camera stands at); null for no data or data that is no metadata.
        /// </summary>
        public static CameraMetadata DeserializeCameraMetadata(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            try
            {
                using (var stream = new System.IO.MemoryStream(data))
                {
                    return (CameraMetadata)new System.Xml.Serialization.XmlSerializer(typeof(CameraMetadata)).Deserialize(stream);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>A configuration page hands in its own manager, whose camera it registered.</summary>
        public void SetPTZManager(IPTZManager ptzManager)
        {
            SubscribePresetsChanged(false);
            _ptzManager = ptzManager;
            SubscribePresetsChanged(true);
        }

        /// <summary>The list of presets follows the active camera and its presets.</summary>
        private void SubscribePresetsChanged(bool subscribe)
        {
            if (_ptzManager == null)
            {
                return;
            }
            _ptzManager.ActiveCameraChanged -= OnPresetsChanged;
            _ptzManager.ActiveCameraPresetsChanged -= OnPresetsChanged;
            if (subscribe)
            {
                _ptzManager.ActiveCameraChanged += OnPresetsChanged;
                _ptzManager.ActiveCameraPresetsChanged += OnPresetsChanged;
            }
        }

        private void OnPresetsChanged()
        {
            RaisePropertyChanged(nameof(Presets));
        }

        /// <summary>The trackball's horizontal deflection, -100 .. 100: the camera pans at that speed.</summary>
        public double TranslateX
        {
            get { return _translateX; }
            set
            {
                if (Set(ref _translateX, value))
                {
                    Move();
                }
            }
        }

        /// <summary>The trackball's vertical deflection, -100 .. 100: the camera tilts at that speed.</summary>
        public double TranslateY
        {
            get { return _translateY; }
            set
            {
                if (Set(ref _translateY, value))
                {
                    Move();
                }
            }
        }

        /// <summary>The zoom slider's deflection, -1 .. 1: the camera zooms out or in at that speed, 0 stops it.</summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                if (Set(ref _zoom, value))
                {
                    PTZManager.PTZCameraProxy?.ContinuousZoom((float)value);
                }
            }
        }

        public bool PresetsActivated
        {
            get { return _presetsActivated; }
            set { Set(ref _presetsActivated, value); }
        }

        /// <summary>Presets added here are the user's own (not the camera's configured ones).</summary>
        public bool UserPresetMode
        {
            get { return _userPresetMode; }
            set { Set(ref _userPresetMode, value); }
        }

        public bool IsDigitalZoomMode => _digitalZoomCamera != null;

        public string PresetName
        {
            get { return _presetName; }
            set { Set(ref _presetName, value); }
        }

        /// <summary>The preset chosen: the camera moves to it (digital: the tile shows its view).</summary>
        public PresetPositionEntity SelectedPreset
        {
            get { return _selectedPreset; }
            set
            {
                if (Set(ref _selectedPreset, value) && value != null)
                {
                    MoveToPreset(value);
                }
            }
        }

        private void MoveToPreset(PresetPositionEntity preset)
        {
            if (IsDigitalZoomMode)
            {
                ZoomToDigitalPreset(preset);
            }
            else
            {
                PTZManager.PTZCameraProxy?.MoveToPreset(preset.Name);
            }
        }

        private void ZoomToDigitalPreset(PresetPositionEntity preset)
        {
            _digitalZoomCamera.ZoomToDigitalPreset((DigitalPresetPositionEntity)preset);
        }

        public IEnumerable<PresetPositionEntity> Presets =>
            IsDigitalZoomMode ? GetDigitalPresets() : PTZManager.PTZCameraProxy?.AllPresets ?? Enumerable.Empty<PresetPositionEntity>();

        public void RegisterDigitalZoomCamera(GridObjectViewModel camera)
        {
            _digitalZoomCamera = camera as CameraGridObjectViewModel;
            RaisePropertyChanged(nameof(IsDigitalZoomMode));
            RaisePropertyChanged(nameof(Presets));
        }

        public void ResetDigitalZoomCamera()
        {
            _digitalZoomCamera = null;
            RaisePropertyChanged(nameof(IsDigitalZoomMode));
            RaisePropertyChanged(nameof(Presets));
        }

        /// <summary>Stores the camera's current position (digital: the tile's view) under PresetName.</summary>
        public void AddPreset()
        {
            if (!PresetsActivated || string.IsNullOrWhiteSpace(PresetName))
            {
                return;
            }
            if (IsDigitalZoomMode)
            {
                var entityAgent = GetEntityAgent();
                var dewarpingPosition = _digitalZoomCamera.GetDewarpingPosition();
                var preset = new DigitalPresetPositionEntity(entityAgent.NextId, PresetName,
                    new DigitalPresetPosition(dewarpingPosition, dewarpingPosition == null ? _digitalZoomCamera.GetZoomInfo() : null));
                entityAgent.AddEntity(preset, _digitalZoomCamera.CameraID, -1, _digitalZoomCamera.CameraID, -1, VmsTimeout.Default);
            }
            else
            {
                PTZManager.PTZCameraProxy?.AddPresetPositionAndEntity(PresetName, UserPresetMode);
            }
            RaisePropertyChanged(nameof(Presets));
        }

        public void DeletePreset()
        {
            if (SelectedPreset == null)
            {
                return;
            }
            if (IsDigitalZoomMode)
            {
                GetEntityAgent().DeleteEntity(SelectedPreset.ID, VmsTimeout.Default);
            }
            else
            {
                var lightweightPreset = InstallationManager.GetLightweightEntity(SelectedPreset.InstallationID, SelectedPreset.ID);
                PTZManager.PTZCameraProxy?.RemovePresetPosition(lightweightPreset);
            }
            SelectedPreset = null;
            RaisePropertyChanged(nameof(Presets));
        }

        /// <summary>The selected digital preset becomes the view the camera tile opens with.</summary>
        public void SetAsHomePosition()
        {
            if (!IsDigitalZoomMode || !(SelectedPreset is DigitalPresetPositionEntity selectedPreset))
            {
                return;
            }
            var entityAgent = GetEntityAgent();
            foreach (var preset in GetDigitalPresets().Where(preset => preset.IsHomePosition != (preset.ID == selectedPreset.ID)))
            {
                preset.IsHomePosition = preset.ID == selectedPreset.ID;
                entityAgent.SetEntity(preset, VmsTimeout.Default);
            }
        }

        private void Move()
        {
            PTZManager.PTZCameraProxy?.ContinuousPanTilt((float)(TranslateX / 100), (float)(TranslateY / 100));
        }

        private IEntityAgent GetEntityAgent()
        {
            return InstallationManager.GetInstance().GetInstallation(_digitalZoomCamera.InstallationID).EntityAgent;
        }

        private IEnumerable<DigitalPresetPositionEntity> GetDigitalPresets()
        {
            return _digitalZoomCamera.GetDigitalPresets();
        }

        public void Dispose()
        {
            SubscribePresetsChanged(false);
            if (TranslateX != 0 || TranslateY != 0)
            {
                _ptzManager?.PTZCameraProxy?.ContinuousPanTilt(0, 0);
            }
            ResetDigitalZoomCamera();
        }
    }
}
