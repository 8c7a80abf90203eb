using GalaSoft.MvvmLight.CommandWpf;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls.Archive
{
    public class ArchiveAudioPanel : LayerImpl
    {
        /// <summary>
        /// Single shared panel created by GetInstance; every caller gets the same layer and sound
        /// player.
        /// </summary>
        private static ArchiveAudioPanel AudioPanel;

        /// <summary>The entities this panel plays: audio sources opened in archive mode come here, not into a grid layer.</summary>
        public const EntityType VirtualAudioID = EntityType.AudioSource;
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(ArchiveAudioPanel));
        private AudioSettings _settings;
        private bool _archivePanelRegistered;
        private bool _archivePanelRegisterSelected;
        private bool _archivePanelNeedsToBeRegisterSelected;

        private ArchiveAudioPanel()
            : base(new GridLayer(new HeavyweightEntity()))
        {
            LayerSelected += ApplicationViewModel.ViewModel.OnLayerSelected;
        }

        /// <summary>
        /// Get instance of ArchiveAudioPanel
        /// </summary>
        /// <param name="lazyInit">True = async init of the sound player; false = synchronized init</param>
        public static ArchiveAudioPanel GetInstance(bool lazyInit)
        {
            // Not locked, so the first call must come from one thread or two panels may be built.
            if (AudioPanel == null)
            {
                AudioPanel = new ArchiveAudioPanel();
                AudioPanel.Init(new HeavyweightEntity());
                // Id 0 takes the empty path in MyInit: nothing is registered and no settings are
                // attached until SetAudio gives a real id.
                AudioPanel.MyInit(Guid.Empty, 0);

                // With lazyInit the panel is returned before the sound player has finished Init,
                // so early volume or mute writes may reach a player that is not ready.
                if (lazyInit)
                {
                    Task.Factory.StartNew(
                        () => SoundPlayer.GetInstance().Init()
                    );
                }
                else
                {
                    SoundPlayer.GetInstance().Init();
                }
            }

            return AudioPanel;
        }

        public override void Dispose()
        {
            // Deselect and deregister before the settings are dropped, so the grid object manager
            // never keeps a reference to this panel's object.
            DisposeAudio();
            if (_settings != null)
            {
                _settings.AudioChangedEvent -= OnAudioSettingsChanged;
            }

            _settings = null;
            LayerSelected -= ApplicationViewModel.ViewModel.OnLayerSelected;
            base.Dispose();
        }

        private void DisposeAudio()
        {
            SetArchivePanelRegisterSelected(false);
            SetArchivePanelRegister(false);
        }

        /// <summary>
        /// Mute is applied before volume on every settings change, including the first call made
        /// directly from MyInit.
        /// </summary>
        private void OnAudioSettingsChanged()
        {
            if (_log.IsDebugEnabled())
            {
                _log.Debug("onAudioSettingsChanged", $"new settings: {_settings.Mute}, {_settings.Volume}");
            }

            SetSoundPlayerMute(_settings.Mute);
            SetSoundPlayerVolume(_settings.Volume);
        }

        /// <summary>
        /// Reentrant: each call first tears down the previous registration and settings
        /// subscription, so calling it twice with the same id leaves exactly one handler.
        /// </summary>
        private Error MyInit(Guid installationId, long id)
        {
            DisposeAudio();
            if (_settings != null)
            {
                _settings.AudioChangedEvent -= OnAudioSettingsChanged;
            }

            // An id of zero or less means no audio: the previous object is stopped and left
            // unregistered, and _settings keeps pointing at the old, now unsubscribed settings.
            if (id <= 0)
            {
                (GridObjectProperty as AudioGridObject)?.Stop();
                SetArchivePanelRegisterSelected(false);
                SetArchivePanelRegister(false);
                return Error.OK;
            }

            GridObjectProperty = new AudioGridObject(installationId, id, SoundPlayer.GetInstance());
            // The handler on any previous grid object is not removed here; only the registration
            // flags are reset.
            GridObjectProperty.IsSelectedChangedEvent += GridObjectIsSelectedChangedEvent;
            _settings = AudioSettings.GetSettings(id);
            _settings.AudioChangedEvent += OnAudioSettingsChanged;
            // Pushes the stored settings to the player at once instead of waiting for the first
            // change event.
            OnAudioSettingsChanged();
            // Register before selecting, so a pending selection set by
            // SetArchivePanelRegisterSelected is applied inside SetArchivePanelRegister.
            SetArchivePanelRegister(true);

            if (GridObjectProperty.IsSelected)
            {
                SetArchivePanelRegisterSelected(true);
            }
            return Error.OK;
        }

        private void GridObjectIsSelectedChangedEvent(IGridObject gridObject, bool isSelected)
        {
            // Keeps the register-selected flag in step with the grid object before the layer
            // events go out.
            SetArchivePanelRegisterSelected(isSelected);
            if (isSelected)
            {
                FireLayerSelected();
                FireGridObjectSelect(GridObjectProperty?.Entity);
            }
            else
            {
                FireLayerDeselected();
                FireGridObjectDeselect(GridObjectProperty?.Entity);
            }
        }

        /// <summary>
        /// Set audio when archive panel is set
        /// </summary>
        public Error SetAudio(Guid installationId, long id)
        {
            return MyInit(installationId, id);
        }

        /// <summary>
        /// Save actual audio sample to a file
        /// </summary>
        public Error SaveAs(string filename)
        {
            return (GridObjectProperty as AudioGridObject)?.SaveAs(filename);
        }

        private void SetSelectedState()
        {
            if (ObjSelect())
            {
                FireLayerSelected();
                FireGridObjectSelect(GridObjectProperty?.Entity);
            }
        }

        public override void LayerDeselect()
        {
            ObjDeselect();
            base.LayerDeselect();
        }

        private bool ObjSelect()
        {
            // Returning false stops SetSelectedState from firing the select events a second time.
            if (GridObjectProperty.IsSelected)
            {
                //if this grid object is selected, nothing needs to be done
                return false;
            }

            GridObjectProperty.IsSelected = true;
            // Runs while IsSelected is already true, so the nested ObjSelect returns false at once
            // and the recursion ends after one level.
            SetSelectedState();

            if (GridObjectProperty?.Entity?.ID > 0)
            {
                SetArchivePanelRegisterSelected(true);
            }

            return true;
        }

        private void ObjDeselect()
        {
            if (!GridObjectProperty.IsSelected)
                //if this grid object is not selected, nothing needs to be done
                return;
            GridObjectProperty.IsSelected = false;

            if (GridObjectProperty?.Entity?.ID > 0)
            {
                SetArchivePanelRegisterSelected(false);
            }
        }

        /// <summary>
        /// Register grid object to grid object manager
        /// </summary>
        /// <param name="mode">true = register, false = deregister</param>
        private void SetArchivePanelRegister(bool mode)
        {
            // Without a manager neither registration nor selection is tracked, and the flags stay
            // unchanged.
            if (GridObjectManager == null)
                return;

            if (mode)
            {
                if (!_archivePanelRegistered)
                {
                    _archivePanelRegistered = true;
                    GridObjectManager.Register(GridObjectProperty);
                    // A selection requested before registration is carried out here, right after
                    // Register.
                    if (_archivePanelNeedsToBeRegisterSelected)
                    {
                        _archivePanelNeedsToBeRegisterSelected = false;
                        SetArchivePanelRegisterSelected(true);
                    }
                }
            }
            else
            {
                if (_archivePanelRegistered)
                {
                    _archivePanelRegistered = false;
                    GridObjectManager.Deregister(GridObjectProperty);
                }
            }
        }

        private void SetArchivePanelRegisterSelected(bool mode)
        {
            if (GridObjectManager == null)
                return;

            if (mode)
            {
                if (!_archivePanelRegisterSelected)
                {
                    // Selecting an unregistered object is deferred rather than dropped;
                    // _archivePanelRegisterSelected stays false until it is applied.
                    if (_archivePanelRegistered)
                    {
                        // Already registered, then directly select.
                        _archivePanelRegisterSelected = true;
                        GridObjectProperty.IsSelected = true;
                    }
                    else
                    {
                        // Will be registered later, so mark for selection.
                        _archivePanelNeedsToBeRegisterSelected = true;
                    }
                }
            }
            else
            {
                if (_archivePanelRegisterSelected)
                {
                    _archivePanelRegisterSelected = false;
                    GridObjectProperty.IsSelected = false;
                }
            }
        }

        private void SetSoundPlayerVolume(int volume)
        {
            var player = SoundPlayer.GetInstance();
            if (player == null)
            {
                return;
            }

            // Maps the 0–100 setting linearly onto the player range; for example with MinVolume 0
            // and MaxVolume 1, 50 gives 0.5. Values outside 0–100 are not clamped.
            player.Volume = (volume) * (SoundPlayer.MaxVolume - SoundPlayer.MinVolume) / 100f + SoundPlayer.MinVolume;
        }

        private void SetSoundPlayerMute(bool mute)
        {
            var player = SoundPlayer.GetInstance();
            if (player == null)
            {
                return;
            }

            player.Mute = mute;
        }
    }
}
