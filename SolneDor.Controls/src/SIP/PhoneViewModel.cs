/*
 * Dependency-object view model that fronts a softphone. Its bindable volume, mute and callee
 * properties push changes into a Phone instance, and Phone events flow back into its status, call
 * state and callee list. The constructor builds the Phone on a background task, so _phone can be
 * null until the continuation runs on the UI thread, and the change callbacks skip it until then.
 * The continuation copies the phone's initial values, then subscribes to phone, authorization and
 * license events. Each event handler re-invokes itself on the UI thread before it touches
 * properties or collections.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.License;
using SolneDor.TextResources;
using Ozeki.VoIP;

namespace SolneDor.Controls.SIP
{
    /// <summary>
    /// A ViewModel serving as facade for the Phone class
    /// </summary>
    public class PhoneViewModel : DependencyObject
    {
        /// <summary>
        /// Button helper handed to the Phone when it is created on the background thread.
        /// </summary>
        private readonly IButtonHelper _buttonHelperInstance;

        /// <summary>
        /// Created by InitializePhone on a worker task; null until that task finishes.
        /// </summary>
        private Phone _phone;

        /// <summary>
        /// Changes to this property and to the volume and callee properties below run a static
        /// callback that forwards the new value to _phone.
        /// </summary>
        public static readonly DependencyProperty MuteMicrophoneProperty =
        DependencyProperty.Register(
        "MuteMicrophone",
        typeof(bool),
        typeof(PhoneViewModel),
        new UIPropertyMetadata(OnMuteMicrophonePropertyChanged));

        public static readonly DependencyProperty MuteSpeakerProperty =
            DependencyProperty.Register(
            "MuteSpeaker",
            typeof(bool),
            typeof(PhoneViewModel),
            new UIPropertyMetadata(OnMuteSpeakerPropertyChanged));

        public static readonly DependencyProperty MicrophoneVolumeProperty =
            DependencyProperty.Register(
            "MicrophoneVolume",
            typeof(int),
            typeof(PhoneViewModel),
            new UIPropertyMetadata(OnMicrophoneVolumePropertyChanged));

        public static readonly DependencyProperty SpeakerVolumeProperty =
            DependencyProperty.Register(
            "SpeakerVolume",
            typeof(int),
            typeof(PhoneViewModel),
            new UIPropertyMetadata(OnSpeakerVolumePropertyChanged));

        public static readonly DependencyProperty SelectedCalleeProperty =
            DependencyProperty.Register(
            "SelectedCallee",
            typeof(AudioObject),
            typeof(PhoneViewModel),
            new UIPropertyMetadata(OnSelectedCalleePropertyChanged));

        /// <summary>
        /// Says whether the function button for the selected callee can be used; set by
        /// SetFunctionButton and reset to false after initialization.
        /// </summary>
        public static readonly DependencyProperty ActivateFunctionButtonProperty =
            DependencyProperty.Register(
            "ActivateFunctionButton",
            typeof(bool),
            typeof(PhoneViewModel));

        public static readonly DependencyProperty StatusTextProperty =
            DependencyProperty.Register(
            "StatusText",
            typeof(string),
            typeof(PhoneViewModel));

        public static readonly DependencyProperty CallStateProperty =
            DependencyProperty.Register(
            "CallState",
            typeof(Ozeki.VoIP.CallState),
            typeof(PhoneViewModel));

        /// <summary>
        /// Defaults to true until UpdateButtons computes it from the installations' licenses.
        /// </summary>
        public static readonly DependencyProperty ModeVOIPAvailableProperty =
            DependencyProperty.Register(
            nameof(ModeVOIPAvailable),
            typeof(bool),
            typeof(PhoneViewModel),
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ModeVOIPToolTipProperty =
            DependencyProperty.Register(
            nameof(ModeVOIPToolTip),
            typeof(string),
            typeof(PhoneViewModel),
            new UIPropertyMetadata(string.Empty));

        
        
        /// <summary>
        /// Bool value declaring if VOIP mode is available with the current installation licenses.
        /// </summary>
        public bool ModeVOIPAvailable
        {
            get => (bool)GetValue(ModeVOIPAvailableProperty);
            set => SetValue(ModeVOIPAvailableProperty, value);
        }

        public string ModeVOIPToolTip
        {
            get => (string)GetValue(ModeVOIPToolTipProperty);
            set => SetValue(ModeVOIPToolTipProperty, value);
        }

        /// <summary>
        /// Collection bound by the UI; filled after phone initialization and refilled completely
        /// whenever the phone reports changed callees.
        /// </summary>
        public ObservableCollection<AudioObject> Callees { get; set; }

        public RelayCommand MuteSpeakerCommand { get; private set; }

        public RelayCommand MuteMicrophoneCommand { get; private set; }

        public RelayCommand HangupCallCommand { get; private set; }

        public RelayCommand DialCommand { get; private set; }

        public RelayCommand ExecuteButtonCommand { get; private set; }

        public bool ActivateFunctionButton
        {
            get { return (bool)GetValue(ActivateFunctionButtonProperty); }
            set { SetValue(ActivateFunctionButtonProperty, value); }
        }

        /// <summary>
        /// Gets the state of the mute microphone
        /// </summary>
        public bool MuteMicrophone
        {
            get { return (bool)GetValue(MuteMicrophoneProperty); }
            set { SetValue(MuteMicrophoneProperty, value); }
        }

        /// <summary>
        /// Gets the microphone volume
        /// </summary>
        public int MicrophoneVolume
        {
            get { return (int)GetValue(MicrophoneVolumeProperty); }
            set { SetValue(MicrophoneVolumeProperty, value); }
        }

        /// <summary>
        /// Gets the state of the mute speaker
        /// </summary>
        public bool MuteSpeaker
        {
            get { return (bool)GetValue(MuteSpeakerProperty); }
            set { SetValue(MuteSpeakerProperty, value); }
        }

        /// <summary>
        /// Gets the speaker volume
        /// </summary>
        public int SpeakerVolume
        {
            get { return (int)GetValue(SpeakerVolumeProperty); }
            set { SetValue(SpeakerVolumeProperty, value); }
        }

        /// <summary>
        /// Gets the selected callee
        /// </summary>
        public AudioObject SelectedCallee
        {
            get { return (AudioObject)GetValue(SelectedCalleeProperty); }
            set
            {
                SetValue(SelectedCalleeProperty, value);               
            }
        }

        /// <summary>
        /// Gets the status text
        /// </summary>
        public string StatusText
        {
            get { return (string)GetValue(StatusTextProperty); }
            set { SetValue(StatusTextProperty, value); }
        }

        /// <summary>
        /// Gets the state of the call
        /// </summary>
        public Ozeki.VoIP.CallState CallState
        {
            get { return (Ozeki.VoIP.CallState)GetValue(CallStateProperty); }
            set { SetValue(CallStateProperty, value); }
        }

        /// <summary>
        /// Handles the changing event of the MicrophoneMuted property
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="e">Event argument</param>
        private static void OnMuteMicrophonePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PhoneViewModel phoneViewModel = source as PhoneViewModel;
            if (phoneViewModel != null && phoneViewModel._phone != null)
            {
                phoneViewModel._phone.MicrophoneMuted = phoneViewModel.MuteMicrophone;
            }
        }

        /// <summary>
        /// Handles the changing event of the MicrophoneVolume property
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="e">Event argument</param>
        private static void OnMicrophoneVolumePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PhoneViewModel phoneViewModel = source as PhoneViewModel;
            if (phoneViewModel != null && phoneViewModel._phone != null)
            {
                // Converts the integer percentage to the phone's fractional scale, so 75 becomes
                // 0.75f; OnInitializePhoneFinished does the reverse conversion.
                phoneViewModel._phone.MicrophoneVolume = phoneViewModel.MicrophoneVolume / 100.0f;
            }
        }

        /// <summary>
        /// Handles the changing event of the SpeakerMuted property
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="e">Event argument</param>
        private static void OnMuteSpeakerPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PhoneViewModel phoneViewModel = source as PhoneViewModel;
            if (phoneViewModel != null && phoneViewModel._phone != null)
            {
                phoneViewModel._phone.SpeakerMuted = phoneViewModel.MuteSpeaker;
            }
        }

        /// <summary>
        /// Handles the changing event of the SpeakerVolume property
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="e">Event argument</param>
        private static void OnSpeakerVolumePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PhoneViewModel phoneViewModel = source as PhoneViewModel;
            if (phoneViewModel != null && phoneViewModel._phone != null)
            {
                phoneViewModel._phone.SpeakerVolume = phoneViewModel.SpeakerVolume / 100.0f;
            }
        }

        /// <summary>
        /// Handles the changing event of the SelectedCallee property
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="e">Event argument</param>
        private static void OnSelectedCalleePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is PhoneViewModel viewModel)
            {
                // The function button state is computed before the phone receives the new callee.
                viewModel.SetFunctionButton(viewModel.SelectedCallee);
                viewModel._phone.SelectedCallee = viewModel.SelectedCallee;
            }
        }

        /// <summary>
        /// Enables the function button only when the callee has an audio source whose first command
        /// is an enabled AudioCommandButton. A non-DTMF button must also resolve to an entity in
        /// the callee's installation. Each failed check sets false and returns, so a null callee,
        /// an empty Commands list or a disabled button all disable it.
        /// </summary>
        private void SetFunctionButton(AudioObject call)
        {
            if (call == null || call.AudioSource == null)
            {
                ActivateFunctionButton = false;
                return;
            }

            if (call.AudioSource.Commands == null || call.AudioSource.Commands.Count == 0)
            {
                ActivateFunctionButton = false;
                return;
            }

            // Only the first command is checked; any later commands do not affect the button.
            var audioButton = call.AudioSource.Commands[0] as AudioCommandButton;
            if (audioButton == null)
            {
                ActivateFunctionButton = false;
                return;
            }

            if (!audioButton.Enabled)
            {
                ActivateFunctionButton = false;
                return;
            }

            if (!audioButton.UseDTMF)
            {
                // A non-DTMF button refers to a SolneDor button by ID, so its existence is looked
                // up through the installation's entity agent.
                var installation = InstallationManager.GetInstance().GetInstallation(call.InstallationID);
                var button = installation.EntityAgent.GetLightweightEntity(audioButton.SolneDorButtonID);
                if (button == null)
                { 
                    ActivateFunctionButton = false;
                    return;
                }
            }

            // in all other cases
            ActivateFunctionButton = true;
        }

        /// <summary>
        /// Initializes a new instance of the PhoneViewModel class
        /// </summary>
        public PhoneViewModel(IButtonHelper buttonHelper)
        {
            _buttonHelperInstance = buttonHelper; 
            this.Callees = new ObservableCollection<AudioObject>();
            this.MuteSpeakerCommand = new RelayCommand(this.MuteTheSpeaker);
            this.MuteMicrophoneCommand = new RelayCommand(this.MuteTheMicrophone);
            this.HangupCallCommand = new RelayCommand(this.HangupCall);
            this.DialCommand = new RelayCommand(this.Dial);
            this.ExecuteButtonCommand = new RelayCommand(this.ExecuteButton);

            // Phone construction runs off the UI thread; the continuation runs whether the task
            // completes or faults.
            var t = new Task(() => { this.InitializePhone(); });
            t.ContinueWith(this.OnInitializePhoneFinished);
            t.Start();
        }

        private void InitializePhone()
        {
            this._phone = new Phone(new OzekiSoftPhoneFactory(), InstallationManager.GetInstance(), _buttonHelperInstance);
            this._phone.InitializePhone();
        }

        /// <summary>
        /// Releases the phone if it was created; before initialization has finished it does
        /// nothing.
        /// </summary>
        public void Uninitialize()
        {
            if (this._phone != null)
            {
                this._phone.UnInitializePhone();
            }
        }

        /// <summary>
        /// Finish the initialization
        /// </summary>
        private void OnInitializePhoneFinished(Task task)
        {
            // The continuation may run on a non-UI thread, so the handler re-invokes itself
            // synchronously through the Dispatcher before it touches dependency properties.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Task>(this.OnInitializePhoneFinished), task);
                return;
            }

            // If InitializePhone threw, nothing is copied or subscribed, so the properties keep
            // their defaults and no phone events are received.
            if (task.Exception != null)
            {
                return;
            }

            // Scales the phone's fractional volume back to an integer percentage; for example 0.5f
            // becomes 50.
            this.MicrophoneVolume = Convert.ToInt32(this._phone.MicrophoneVolume * 100);
            this.SpeakerVolume = Convert.ToInt32(this._phone.SpeakerVolume * 100);
            this.MuteSpeaker = this._phone.SpeakerMuted;
            this.MuteMicrophone = this._phone.MicrophoneMuted;
            this.Callees.AddRange(this._phone.Callees);
            this._phone.CalleesChanged += new Phone.CallesChanged(this.Phone_OnCalleesChanged);
            this._phone.StatusChange += new Phone.StatusChanged(this.Phone_OnStatusChanged);
            // What the phone said before this listened: its line's registration, a microphone or speaker to check.
            this.StatusText = this._phone.StatusText;
            this.ActivateFunctionButton = false;
            // Authorization changes and license changes both lead to the same recalculation of
            // VOIP availability.
            InstallationManager.GetInstance().AuthorizationChanged += new Action<Guid>(InstallationChanged); 
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;
            UpdateButtons();
        }

        /// <summary>
        /// The installation ID is not used; availability is recomputed over every installation.
        /// </summary>
        private void InstallationChanged(Guid installationID)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Guid>(this.InstallationChanged), installationID);
                return;
            }
            UpdateButtons();
        }

        /// <summary>
        /// VOIP counts as available if any installation's current license exists and enables VOIP.
        /// Because &amp;&amp; binds tighter than ||, a null license just skips that installation.
        /// For example, licenses [null, EnableVOIP=false, EnableVOIP=true] give true, and no
        /// installations give false.
        /// </summary>
        private void UpdateButtons()
        {
            bool vOIPAvailable = false;
            foreach (Guid guid in InstallationManager.GetInstance().GetInstallationIDs())
            {
                License license = InstallationManager.GetInstance().GetInstallation(guid).LicenseAgent.CurrentLicense;
                vOIPAvailable = vOIPAvailable || license != null && license.EnableVOIP;
            }
            ModeVOIPAvailable = vOIPAvailable;
            // The tooltip follows the computed flag, showing either the VOIP text or the
            // not-licensed text.
            ModeVOIPToolTip = ModeVOIPAvailable ? Resource1.TooltipVOIP : Resource1.TooltipNotLicensed;
        }
        /// <summary>
        /// Be informed when the status of the call has changed
        /// </summary>
        /// <param name="state">Status of the call</param>
        private void Phone_OnStatusChanged(Ozeki.VoIP.CallState state)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Ozeki.VoIP.CallState>(this.Phone_OnStatusChanged), state);
                return;
            }

            // Dialing switches the application into SIP control mode before the new state and
            // status are shown.
            if (state == Ozeki.VoIP.CallState.CallDialing)
            {
                ApplicationViewModel.ViewModel.CurrentControlMode = ControlMode.SIP;
            }
            
            this.CallState = state;
            // The status text is read again from the phone rather than derived from the state
            // value.
            this.StatusText = this._phone.StatusText;
        }

        /// <summary>
        /// Mutes or unmutes the speaker
        /// </summary>
        /// <param name="state">Parameter not used</param>
        private void MuteTheSpeaker(object state)
        {
            // Setting the property runs OnMuteSpeakerPropertyChanged, which forwards the new mute
            // state to the phone.
            this.MuteSpeaker = !this.MuteSpeaker;
        }

        /// <summary>
        /// Mutes or unmutes the microphone
        /// </summary>
        /// <param name="state">Parameter not used</param>
        private void MuteTheMicrophone(object state)
        {
            // Setting the property runs OnMuteMicrophonePropertyChanged, which passes the new
            // state on to the phone.
            this.MuteMicrophone = !this.MuteMicrophone;
        }

        /// <summary>
        /// Execute the assigned button
        /// </summary>
        /// <param name="state">Parameter not used</param>
        private void ExecuteButton(object state)
        {
            // DTMF sending runs on a worker task so that the UI thread is not blocked while it
            // runs.
            var t = new Task(() => { this._phone.SendDTMF(); });
            t.Start();
        }

        /// <summary>
        /// Hangup the call
        /// </summary>
        /// <param name="state">Parameter not used</param>
        private void HangupCall(object state)
        {
            // Does nothing until the phone has been created.
            if (this._phone != null)
            {
                this._phone.HangUpCall();
            }
        }

        /// <summary>
        /// Start to dial a callee
        /// </summary>
        /// <param name="state">Parameter not used</param>
        private void Dial(object state)
        {
            if (this._phone != null)
            {
                // Dialing hands the currently selected callee to the phone's Accept method.
                this._phone.Accept(this.SelectedCallee);
            }
        }

        /// <summary>
        /// Callees changed event
        /// </summary>
        private void Phone_OnCalleesChanged()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(this.Phone_OnCalleesChanged));
                return;
            }

            // Clears the bound collection and refills it from the phone's current list instead of
            // applying individual changes.
            this.Callees.ClearAndAddRange(this._phone.Callees);
        }
    }
}
