/*
 * Connects a view's audio controls to a shared AudioSettings object and to push-to-talk from the
 * local microphone to a camera. Volume and Mute are mirrored both ways: each setter writes changes
 * into the settings, and the settings' change event copies them back. Setting MicrophoneEnabled to
 * true captures the default microphone, picks the selected camera tile in any window as the talk
 * target and closes the SIP panel. Captured buffers are then forwarded to that camera's media
 * agent. Setting it to false stops talking and restores the SIP panel state. Dispose detaches the
 * settings, active-camera and microphone handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Ozeki.Common;
using Ozeki.Media;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.PTZ;
using SolneDor.Controls.ViewModels;
using WaveFormat = Ozeki.Media.WaveFormat;
using SolneDor.Media.GridObjects;
using GalaSoft.MvvmLight;
using Microphone = Ozeki.Media.Microphone;
using SolneDor.Base;
using SolneDor.Base.Statistics;
using SolneDor.TextResources;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls
{
    public class AudioSettingsViewModel : ObservableObject, IDisposable
    {
        private bool _mute;
        private bool _pushToTalkButtonIsEnabled;
        private bool _microphoneEnabled;
        private string _activeCameraName;
        private bool _sipPanelSelected;
        private bool _isAudioEnabled;

        /// <summary>
        /// Capture format applied to the microphone when it is first acquired: 8000 Hz, 16 bits per
        /// sample, one channel.
        /// </summary>
        private const int MICROPHONE_SAMPLE_RATE = 8000;
        private const int MICROPHONE_BIT_RATE = 16;
        private const int MICROPHONE_CHANNELS = 1;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AudioSettingsViewModel));

        /// <summary>
        /// Camera that receives microphone audio while talking. It is null whenever the microphone
        /// is off.
        /// </summary>
        private CameraGridObjectImpl _currentMicrophoneFocusCameraGridObjectProperty;

        public bool IsAudioEnabled
        {
            get { return _isAudioEnabled; }
            set { Set(ref _isAudioEnabled, value); }
        }

        public static void SipPanelSelectedPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Binds to the global audio configuration, turns audio on and restores the last SIP panel
        /// choice from configuration, timing the work under the startup stopwatch category.
        /// </summary>
        public AudioSettingsViewModel()
            : this(ConfigurationManager.Conf.AudioConfiguration)
        {
            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel GlobalAudioSettings");
            IsAudioEnabled = true;
            SipPanelSelected = ConfigurationManager.Conf.SipPanelSelected;
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel GlobalAudioSettings");
        }

        private int _volume = 100;

        /// <summary>
        /// Detaching before attaching keeps the handler attached only once to this settings object.
        /// Volume and Mute are loaded through their setters. Because _volume starts at 100, a
        /// stored volume of 60 counts as a change and writes 60 back into the settings.
        /// </summary>
        protected AudioSettingsViewModel(AudioSettings audioSettings)
        {
            _audioSettings = audioSettings;
            _audioSettings.AudioChangedEvent -= OnAudioSettingsChanged;
            _audioSettings.AudioChangedEvent += OnAudioSettingsChanged;
            Volume = _audioSettings.Volume;
            Mute = _audioSettings.Mute;

            PTZManagerFactory.GetInstance().ActiveCameraChanged += AudioSettingsViewModel_ActiveCameraChanged;
        }

        /// <summary>
        /// Recomputes push-to-talk availability only while no camera holds microphone focus, so
        /// switching cameras during a talk session leaves the button untouched. The button is
        /// enabled only when the active entity exists and has audio output enabled.
        /// </summary>
        private void AudioSettingsViewModel_ActiveCameraChanged()
        {
            if (CurrentMicrophoneFocusCameraGridObject == null)
            {
                VideoSourceEntity entity = PTZManagerFactory.GetInstance().ActiveEntity;
                if (entity != null && entity.AudioOutEnabled)
                {
                    PushToTalkButtonIsEnabled = true;
                    return;
                }
                PushToTalkButtonIsEnabled = false;
            }
        }

        /// <summary>
        /// Handles each captured microphone buffer. The PCM data is wrapped in a frame stamped with
        /// the current time and sent to the focused camera's media agent, which is asked for G.711
        /// µ-law. Buffers that arrive while there is no focus camera or no media agent are dropped.
        /// </summary>
        private void AudioDataMixer_DataSent(object sender, AudioData e)
        {
            if (CurrentMicrophoneFocusCameraGridObject != null)
            {
                if (CurrentMicrophoneFocusCameraGridObject.MediaAgent != null)
                {
                    var data = e.Data;
                    short audioBitRate = 128;
                    var frame = new MediaFrame(data, DateTime.Now.DateTimeToLong(), (FrameType) MICROPHONE_BIT_RATE, Error.OK)
                    {
                        AudioBitrate = audioBitRate,
                        Continue = true,
                        MediaCodec = MediaCodec.PCM
                    };

                    CurrentMicrophoneFocusCameraGridObject.MediaAgent.SendAudioData(frame, MediaCodec.G711µLaw);
                }
            }
        }

        /// <summary>
        /// Searches the main window first, then every other open window, walking layers, grid
        /// layers and grid objects depth-first. It returns the first camera tile marked selected,
        /// or null if none is selected. Null window entries are skipped.
        /// </summary>
        private CameraGridObjectViewModel GetSelectedCameraGridObjectViewModel()
        {
            List<VmsWindowViewModel> windowList = new List<VmsWindowViewModel>();
            windowList.Add((VmsWindowViewModel) ApplicationViewModel.ViewModel.MainWindow);
            windowList.AddRange(ApplicationViewModel.ViewModel.Windows);
            foreach (VmsWindowViewModel window in windowList)
            {
                if (window != null)
                {
                    foreach (GridLayersViewModel layersViewModel in window.GetGridLayersViewModels())
                    {
                        foreach (ViewModels.Layers.GridLayerViewModel layerViewModel in layersViewModel
                            .GridLayerViewModels)
                        {
                            foreach (GridObjectViewModel gridObjectViewModel in layerViewModel.GridObjects)
                            {
                                CameraGridObjectViewModel vm = gridObjectViewModel as CameraGridObjectViewModel;
                                if (vm != null)
                                {
                                    if (vm.IsSelected)
                                    {
                                        return vm;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Repeated calls do nothing after the first. The microphone handler is removed only if a
        /// device was ever acquired.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _audioSettings.AudioChangedEvent -= OnAudioSettingsChanged;
            PTZManagerFactory.GetInstance().ActiveCameraChanged -= AudioSettingsViewModel_ActiveCameraChanged;

            if (DefaultMicrophone != null)
            {
                DefaultMicrophone.MediaDataSent -= AudioDataMixer_DataSent;
            }

            _isDisposed = true;
        }

        public Microphone DefaultMicrophone = null;

        /// <summary>
        /// Setting the focus camera also updates the displayed name: null or a camera without a
        /// light entity gives an empty string, otherwise the entity name.
        /// </summary>
        internal CameraGridObjectImpl CurrentMicrophoneFocusCameraGridObject
        {
            get { return _currentMicrophoneFocusCameraGridObjectProperty; }
            set
            {
                _currentMicrophoneFocusCameraGridObjectProperty = value;
                ActiveCameraName = value?.LightEntity != null ? value.LightEntity.Name : string.Empty;
            }
        }

        /// <summary>
        /// The device is acquired, formatted and hooked to the data handler only on the first
        /// successful call, and it is started on every call. The talk target is the camera selected
        /// at the moment of enabling. If no camera tile is selected, audio is captured but dropped.
        /// </summary>
        private void EnableMicrophone()
        {
            try
            {
                if (DefaultMicrophone == null)
                {
                    // A LicenseException with ErrorCode 30000 is swallowed silently, and any other
                    // code is logged at info level. In both cases acquisition continues.
                    try
                    {
                        LicenseManager.Instance.SetLicense("OZSDK-LICENSE-KEY-PLACEHOLDER", "OZSDK-LICENSE-DATA-PLACEHOLDER");
                    }
                    catch (LicenseException e)
                    {
                        if (e.ErrorCode != 30000)
                        {
                            Log.Info("Phone", "Exception during set license of VoIP module:" + e.Message);
                        }
                    }
                    DefaultMicrophone = Microphone.GetDefaultDevice();
                    if (DefaultMicrophone != null)
                    {
                        DefaultMicrophone.ChangeFormat(new WaveFormat(MICROPHONE_SAMPLE_RATE, MICROPHONE_BIT_RATE,
                            MICROPHONE_CHANNELS));
                        DefaultMicrophone.MediaDataSent += AudioDataMixer_DataSent;
                    }
                }
                if (DefaultMicrophone != null)
                {
                    DefaultMicrophone.Start();
                    CameraGridObjectViewModel cameraGridObjectViewModel = GetSelectedCameraGridObjectViewModel();
                    if (cameraGridObjectViewModel != null)
                    {
                        CurrentMicrophoneFocusCameraGridObject =
                            cameraGridObjectViewModel.CameraGridObject as CameraGridObjectImpl;
                        if (CurrentMicrophoneFocusCameraGridObject?.MediaAgent != null)
                        {
                            CurrentMicrophoneFocusCameraGridObject.MediaAgent.StartTalking(null);
                        }
                    }
                }
                else
                {
                    // With no device, the name field shows the no-microphone text instead of a
                    // camera name.
                    Log.Info("EnableMicrophone", "No microphone available");
                    ActiveCameraName = Resource1.Audio_NoMicrophoneAvailable;
                }

                // Runs even when no microphone was found, so the SIP panel always closes on
                // enable. Its previous state is kept for DisableMicrophone to restore. An
                // exception earlier in the method skips this.
                _sipPanelSelectedCachedState = SipPanelSelected;
                SipPanelSelected = false;
            }
            catch (Exception e)
            {
                // On failure MicrophoneEnabled stays true while the name field reports that no
                // microphone is available.
                ActiveCameraName = Resource1.Audio_NoMicrophoneAvailable;
                Log.Error("EnableMicrophone", "Exception enabling microphone: " + e.Message);
            }
        }

        /// <summary>
        /// The device is stopped but stays acquired and hooked, so the next enable reuses it.
        /// Clearing the focus camera before calling the active-camera handler lets that handler
        /// recompute the push-to-talk button. The SIP panel then returns to the state cached at
        /// enable time.
        /// </summary>
        private void DisableMicrophone()
        {
            try
            {
                if (DefaultMicrophone != null)
                {
                    DefaultMicrophone.Stop();
                }
                if (CurrentMicrophoneFocusCameraGridObject?.MediaAgent != null)
                {
                    CurrentMicrophoneFocusCameraGridObject.MediaAgent.StopTalking(null);
                }
                CurrentMicrophoneFocusCameraGridObject = null;
                AudioSettingsViewModel_ActiveCameraChanged();
                //open SIP panel
                SipPanelSelected = _sipPanelSelectedCachedState;
            }
            catch (Exception e)
            {
                Log.Error("DisableMicrophone", "Exception disabling microphone: " + e.Message);
            }
        }

        private bool _sipPanelSelectedCachedState;
        private AudioSettings _audioSettings;
        private bool _isDisposed;

        /// <summary>
        /// Pulls the current values from the settings. The setters write back only on an actual
        /// change, so an echo of the same value does not loop.
        /// </summary>
        private void OnAudioSettingsChanged()
        {
            Volume = _audioSettings.Volume;
            Mute = _audioSettings.Mute;
        }


        /// <summary>
        /// Set returns false when the value is unchanged, so the settings object is written only on
        /// a real change.
        /// </summary>
        public int Volume
        {
            get { return _volume; }
            set
            {
                if (Set(ref _volume, value))
                {
                    _audioSettings.Volume = Volume;
                }
            }
        }

        public bool Mute
        {
            get { return _mute; }
            set
            {
                if (Set(ref _mute, value))
                {
                    _audioSettings.Mute = Mute;
                }
            }
        }

        /// <summary>
        /// Each real change is persisted to the global configuration. Because of this, the panel
        /// state survives into the next constructor call.
        /// </summary>
        public bool SipPanelSelected
        {
            get { return _sipPanelSelected; }
            set
            {
                if (Set(ref _sipPanelSelected, value))
                {
                    ConfigurationManager.Conf.SipPanelSelected = SipPanelSelected;
                }
            }
        }

        public string ActiveCameraName
        {
            get { return _activeCameraName; }
            set { Set(ref _activeCameraName, value); }
        }

        public bool PushToTalkButtonIsEnabled
        {
            get { return _pushToTalkButtonIsEnabled; }
            set { Set(ref _pushToTalkButtonIsEnabled, value); }
        }

        /// <summary>
        /// Enable or disable runs only when the value actually flips. Assigning true twice starts
        /// the microphone once.
        /// </summary>
        public bool MicrophoneEnabled
        {
            get { return _microphoneEnabled; }
            set
            {
                if (Set(ref _microphoneEnabled, value))
                {
                    if (value)
                    {
                        EnableMicrophone();
                    }
                    else
                    {
                        DisableMicrophone();
                    }
                }
            }
        }
    }
}
