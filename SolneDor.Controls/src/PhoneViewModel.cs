/*
 * A WPF view model that wraps a Phone object and exposes its call state, callee list, mute flags
 * and volumes as dependency properties for binding. The constructor builds the commands and then
 * creates and initializes the Phone on a background task. The continuation moves back to the UI
 * thread, copies the Phone's current settings into the properties and subscribes to Phone,
 * installation and licence events. After that, property change callbacks push edits into the
 * Phone, and event handlers marshal to the dispatcher before they update properties or the Callees
 * collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class PhoneViewModel : DependencyObject
    {
        #region DependencyProperties
        /// <summary>
        /// These callbacks run only when WPF sees the value actually change, so writing the same
        /// value again does not reach the Phone.
        /// </summary>
        public static readonly DependencyProperty MuteMicrophoneProperty = DependencyProperty.Register("MuteMicrophone", typeof(bool), typeof(PhoneViewModel), new UIPropertyMetadata(OnMuteMicrophonePropertyChanged));
        public static readonly DependencyProperty MuteSpeakerProperty = DependencyProperty.Register("MuteSpeaker", typeof(bool), typeof(PhoneViewModel), new UIPropertyMetadata(OnMuteSpeakerPropertyChanged));
        public static readonly DependencyProperty MicrophoneVolumeProperty = DependencyProperty.Register("MicrophoneVolume", typeof(int), typeof(PhoneViewModel), new UIPropertyMetadata(OnMicrophoneVolumePropertyChanged));
        public static readonly DependencyProperty SpeakerVolumeProperty = DependencyProperty.Register("SpeakerVolume", typeof(int), typeof(PhoneViewModel), new UIPropertyMetadata(OnSpeakerVolumePropertyChanged));
        #endregion
        #region Bindable Properties
        /// <summary>
        /// Defaults to true from its metadata until the first UpdateButtons call replaces it with
        /// the licence result.
        /// </summary>
        public bool ModeVOIPAvailable
        {
            get
            {
                return (bool)GetValue(ModeVOIPAvailableProperty);
            }
            set
            {
                SetValue(ModeVOIPAvailableProperty, value);
            }
        }
        public string ModeVOIPToolTip
        {
            get
            {
                return (string)GetValue(ModeVOIPToolTipProperty);
            }
            set
            {
                SetValue(ModeVOIPToolTipProperty, value);
            }
        }

        /// <summary>
        /// Bound collection that is only changed on the UI thread: filled once after initialization
        /// and rebuilt on each callee change event.
        /// </summary>
        public ObservableCollection<AudioObject> Callees { get; set; }

        /// <summary>
        /// Kept only to be handed to the Phone constructor on the background task.
        /// </summary>
        private readonly IButtonHelper ButtonHelperInstance;
   
        public RelayCommand MuteSpeakerCommand { get; private set; }
        public RelayCommand MuteMicrophoneCommand { get; private set; }

        public RelayCommand HangupCallCommand { get; private set; }
        public RelayCommand DialCommand { get; private set; }
        public RelayCommand ExecuteButtonCommand { get; private set; }

        /// <summary>
        /// Set by SetFunctionButton whenever the selected callee changes, and reset to false once
        /// initialization finishes.
        /// </summary>
        public bool ActivateFunctionButton
        {
            get
            {
                return (bool)GetValue(ActivateFunctionButtonProperty);
            }
            set
            {
                SetValue(ActivateFunctionButtonProperty, value);
            }
        }
        public static readonly DependencyProperty ActivateFunctionButtonProperty = DependencyProperty.Register("ActivateFunctionButton", typeof(bool), typeof(PhoneViewModel));

        public bool MuteMicrophone
        {
            get
            {
                return (bool)GetValue(MuteMicrophoneProperty);
            }
            set
            {
                SetValue(MuteMicrophoneProperty, value);
            }
        }

        /// <summary>
        /// Held as a whole percentage, while the Phone uses a fraction; for example, 50 here is
        /// sent as 0.5f, and 0.5 read from the Phone becomes 50.
        /// </summary>
        public int MicrophoneVolume
        {
            get
            {
                return (int)GetValue(MicrophoneVolumeProperty);
            }
            set
            {
                SetValue(MicrophoneVolumeProperty, value);
            }
        }

        /// <summary>
        /// Until the background task has assigned Phone, the value stays only in the view model and
        /// is later overwritten by OnInitializePhoneFinished.
        /// </summary>
        private static void OnMuteMicrophonePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is PhoneViewModel phone && phone.Phone != null)
            {
                phone.Phone.MicrophoneMuted = phone.MuteMicrophone;
            }
        }

        private static void OnMicrophoneVolumePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is PhoneViewModel phone && phone.Phone != null)
            {
                phone.Phone.MicrophoneVolume = phone.MicrophoneVolume / 100f;
            }
        }

        public bool MuteSpeaker
        {
            get
            {
                return (bool)GetValue(MuteSpeakerProperty);
            }
            set
            {
                this.SetValue(MuteSpeakerProperty, value);
            }
        }

        public int SpeakerVolume
        {
            get
            {
                return (int)GetValue(SpeakerVolumeProperty);
            }
            set
            {
                SetValue(SpeakerVolumeProperty, value);
            }
        }

        private static void OnMuteSpeakerPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is PhoneViewModel phone && phone.Phone != null)
            {
                phone.Phone.SpeakerMuted = phone.MuteSpeaker;
            }
        }

        private static void OnSpeakerVolumePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is PhoneViewModel phone && phone.Phone != null)
            {
                phone.Phone.SpeakerVolume = phone.SpeakerVolume / 100f;
            }
        }

        public AudioObject SelectedCallee
        {
            get
            {
                return (AudioObject)GetValue(SelectedCalleeProperty);
            }
            set
            {
                SetValue(SelectedCalleeProperty, value);
            }
        }

        /// <summary>
        /// Runs on every change, including to null, and updates the function button state before
        /// passing the selection to the Phone.
        /// </summary>
        private static void OnSelectedCalleePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is PhoneViewModel phone)
            {
                phone.SetFunctionButton(phone.SelectedCallee);
                phone.Phone.SelectedCallee = phone.SelectedCallee;
            }
        }

        /// <summary>
        /// Turns the button on only if the callee has an audio source whose first command is an
        /// enabled AudioCommandButton, and, when that button does not use DTMF, its
        /// SolneDorButtonID resolves to a lightweight entity in the callee's installation. Any
        /// other commands after the first are ignored.
        /// </summary>
        private void SetFunctionButton(AudioObject call)
        {
            if (call is null || call.AudioSource is null)
            {
                ActivateFunctionButton = false;
                return;
            }
            if (call.AudioSource.Commands is null || call.AudioSource.Commands.Count == 0)
            {
                ActivateFunctionButton = false;
                return;
            }
            if (!(call.AudioSource.Commands[0] is AudioCommandButton button))
            {
                ActivateFunctionButton = false;
                return;
            }
            if (!button.Enabled)            
            {
                ActivateFunctionButton = false;
                return;
            }
            else if (!button.UseDTMF)
            {
                // Only the non-DTMF path looks up the installation, because a DTMF button needs no
                // entity behind it.
                var installation = InstallationManager.GetInstance().GetInstallation(call.InstallationID);
                if (installation.EntityAgent.GetLightweightEntity(button.SolneDorButtonID) is null)
                {
                    ActivateFunctionButton = false;
                    return;
                }
            }
            ActivateFunctionButton = true;
        }

        public static readonly DependencyProperty SelectedCalleeProperty = DependencyProperty.Register("SelectedCallee", typeof(AudioObject), typeof(PhoneViewModel), new UIPropertyMetadata(OnSelectedCalleePropertyChanged));

        public string StatusText
        {
            get
            {
                return (string)GetValue(StatusTextProperty);
            }
            set
            {
                SetValue(StatusTextProperty, value);
            }
        }
        public static readonly DependencyProperty StatusTextProperty = DependencyProperty.Register("StatusText", typeof(string), typeof(PhoneViewModel));

        /// <summary>
        /// Holds the last state reported by the Phone's StatusChange event.
        /// </summary>
        public Ozeki.VoIP.CallState CallState
        {
            get
            {
                return (Ozeki.VoIP.CallState)GetValue(CallStateProperty);
            }
            set
            {
                SetValue(CallStateProperty, value);
            }
        }
        public static readonly DependencyProperty CallStateProperty = DependencyProperty.Register("CallState", typeof(Ozeki.VoIP.CallState), typeof(PhoneViewModel));

        public static readonly DependencyProperty ModeVOIPAvailableProperty = DependencyProperty.Register("ModeVOIPAvailable", typeof(bool), typeof(PhoneViewModel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ModeVOIPToolTipProperty = DependencyProperty.Register("ModeVOIPToolTip", typeof(string), typeof(PhoneViewModel), new UIPropertyMetadata(string.Empty));
        #endregion

        /// <summary>
        /// Null until the background task assigns it, which is why the change callbacks,
        /// Uninitialize, HangupCall and Dial check it first.
        /// </summary>
        private Phone Phone;

        public PhoneViewModel(IButtonHelper buttonHelper)
        {
            ButtonHelperInstance = buttonHelper;
            Callees = new ObservableCollection<AudioObject>();
            MuteSpeakerCommand = new RelayCommand(MuteTheSpeaker);
            MuteMicrophoneCommand = new RelayCommand(MuteTheMicrophone);

            HangupCallCommand = new RelayCommand(HangupCall);
            DialCommand = new RelayCommand(Dial);
            ExecuteButtonCommand = new RelayCommand(ExecuteButton);

            // Phone construction and initialization run off the UI thread. The continuation runs
            // whether the task succeeds or fails, and it runs on a pool thread.
            var task = new Task(() => { InitializePhone(); });
            task.ContinueWith(OnInitializePhoneFinished);
            task.Start();
        }

        private void InitializePhone()
        {
            Phone = new Phone(ButtonHelperInstance);
            Phone.InitializePhone();
        }

        /// <summary>
        /// If initialization threw after the Phone was constructed, Phone is non-null and still
        /// gets UnInitializePhone.
        /// </summary>
        public void Uninitialize()
        {
            if (!(Phone is null))
            {
                Phone.UnInitializePhone();
            }
        }

        private void OnInitializePhoneFinished(Task task)
        {
            // The continuation arrives on a pool thread, so it re-invokes itself synchronously on
            // the dispatcher before touching dependency properties.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task>(OnInitializePhoneFinished), task);
                return;
            }

            // On failure, the properties keep their defaults and no event subscriptions are made.
            if (!(task.Exception is null))
            {
                return;
            }

            // Setting these properties fires their change callbacks, which write the same values
            // back to the Phone (after the percent round trip).
            MicrophoneVolume = Convert.ToInt32(Phone.MicrophoneVolume * 100);
            SpeakerVolume = Convert.ToInt32(Phone.SpeakerVolume * 100);
            MuteSpeaker = Phone.SpeakerMuted;
            MuteMicrophone = Phone.MicrophoneMuted;

            // Takes the Phone's current callees once; later changes arrive through
            // Phone_OnCalleesChanged, which replaces the whole list.
            Callees.AddRange(Phone.Callees);
            Phone.CalleesChanged += new Phone.CallesChanged(Phone_OnCalleesChanged);
            Phone.StatusChange += new Phone.StatusChanged(Phone_OnStatusChanged);
            this.ActivateFunctionButton = false;

            // Authorization and licence changes share one handler. The installation ID it receives
            // is not used, and every installation is re-checked.
            InstallationManager.GetInstance().AuthorizationChanged += new Action<System.Guid>(InstallationChanged);
            LicenseChangeNotification.GetInstance().LicenseChanged += new Action<System.Guid>(InstallationChanged);
            UpdateButtons();
        }

        private void InstallationChanged(System.Guid installationID)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<System.Guid>(InstallationChanged), installationID);
                return;
            }
            UpdateButtons();
        }

        /// <summary>
        /// ORs the EnableVOIP flag over all installations, so one licensed installation is enough.
        /// For example, one installation with a null licence and another with EnableVOIP set gives
        /// true. With no installations, the result is false.
        /// </summary>
        private void UpdateButtons()
        {
            bool enableVoip = false;
            foreach (var id in InstallationManager.GetInstance().GetInstallationIDs())
            {
                License lic = InstallationManager.GetInstance().GetInstallation(id).LicenseAgent.CurrentLicense;
                enableVoip |= lic != null && lic.EnableVOIP;
            }

            ModeVOIPAvailable = enableVoip;
            // The tooltip depends only on whether VoIP is available.
            ModeVOIPToolTip = ModeVOIPAvailable ? Resource1.TooltipVOIP : Resource1.TooltipNotLicensed;
        }


        /// <summary>
        /// Phone events may arrive off the UI thread, so the handler re-runs itself through the
        /// dispatcher first.
        /// </summary>
        private void Phone_OnStatusChanged(Ozeki.VoIP.CallState state)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Ozeki.VoIP.CallState>(Phone_OnStatusChanged), new object[] { state });
                return;
            }

            // A failed call switches the application back to live control mode before the state
            // and status text are recorded.
            if (state == Ozeki.VoIP.CallState.Failed)
            {
                ApplicationViewModel.ViewModel.CurrentControlMode = ControlMode.Live;
            }

            this.CallState = state;
            // The status text is read from the Phone at handling time rather than being carried by
            // the event.
            this.StatusText = Phone.StatusText;
        }

        /// <summary>
        /// Toggling always changes the value, so the change callback reliably forwards the new mute
        /// state to the Phone.
        /// </summary>
        void MuteTheSpeaker(object state)
        {
            MuteSpeaker = !MuteSpeaker;
        }

        void MuteTheMicrophone(object state)
        {
            MuteMicrophone = !MuteMicrophone;
        }

        /// <summary>
        /// Sending DTMF runs on its own task so the UI thread does not wait for it; nothing waits
        /// on the result.
        /// </summary>
        void ExecuteButton(object state)
        {
            var dtmfTask = new Task(() => { Phone.SendDTMF(); });
            dtmfTask.Start();
        }     

        private void HangupCall(object state)
        {
            if (!(Phone is null))
            {
                Phone.HangUpCall();
            }
        }

        /// <summary>
        /// Passes the current SelectedCallee to the Phone's Accept method.
        /// </summary>
        private void Dial(object state)
        {
            if (!(Phone is null))
            {
                Phone.Accept(SelectedCallee);
            }
        }

        /// <summary>
        /// ObservableCollection changes raise binding notifications, so this handler moves to the
        /// UI thread before rebuilding the list from the Phone.
        /// </summary>
        private void Phone_OnCalleesChanged()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(Phone_OnCalleesChanged));
                return;
            }

            Callees.ClearAndAddRange(Phone.Callees);
        }
    }
}
