/*
 * Runs a single-call SIP softphone for a set of installations. It registers one phone line per
 * installation and builds a list of callable audio sources from each installation's entities and
 * the current user's PlayLive rights. Calls are placed, answered and ended through that list.
 * InitializePhone must run first: it creates the soft phone, the first installation's line, the
 * audio graph and the hook switch, while connection events and a 15-second retry timer later add,
 * replace or re-register lines. Call state changes drive ring sounds, audio attachment, DTMF start
 * and stop commands and WAV recording. A completed call's recording is uploaded over TCP on a
 * background task, after which the next parked incoming call is replayed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Ozeki.Common;
using Ozeki.Media;
using Ozeki.VoIP;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using Timer = System.Timers.Timer;

namespace SolneDor.Controls.SIP
{
    /// <summary>
    /// Holds at most one active call in _call; further incoming calls wait in _callList until the
    /// active one completes.
    /// </summary>
    public class Phone
    {
        /// <summary>
        /// Milliseconds each DTMF digit is held between StartDTMFSignal and StopDTMFSignal;
        /// SendDTMFSequence blocks this long per digit.
        /// </summary>
        private const int DTMF_TONE_DURATION = 300;

        /// <summary>
        /// Code passed as the first argument of SipHeader.CreateSipHeader when building the header
        /// that precedes an uploaded recording.
        /// </summary>
        private const int AUDIO_SESSION_END = 554;
        private readonly ISoftPhoneFactory _softPhoneFactory;

        private readonly IInstallationRepository _installationRepository;

        private readonly IButtonHelper _buttonHelperInstance;

        /// <summary>
        /// Phone line per installation ID. FillDestinations also reads it to keep an installation's
        /// own SIP account out of the callee list.
        /// </summary>
        private Dictionary<Guid, IPhoneLine> _phoneLine = new Dictionary<Guid, IPhoneLine>();

        private MediaConnector _audioConnector = new MediaConnector();

        /// <summary>
        /// Default capture device until InitializePhone finds a device whose product name contains
        /// the configured input name.
        /// </summary>
        private Microphone _mic = Microphone.GetDefaultDevice();

        /// <summary>
        /// Default playback device until InitializePhone finds a device whose product name contains
        /// the configured output name.
        /// </summary>
        private Speaker _speakers = Speaker.GetDefaultDevice();



        /// <summary>
        /// SIP settings per installation. An entry without a matching line in _phoneLine makes
        /// RegisterTimer_Elapsed try to create that line again.
        /// </summary>
        private Dictionary<Guid, SipSettings> _sipSetting = new Dictionary<Guid, SipSettings>();

        private ISoftPhone _softPhone;

        /// <summary>
        /// Line chosen by SetActualPhoneLine for the most recent outgoing call.
        /// </summary>
        private IPhoneLine _actualPhoneLine;

        /// <summary>
        /// Last registration state reported by any line's RegistrationStateChanged event.
        /// </summary>
        private RegState _phoneLineInformation;

        /// <summary>
        /// The one active call, or null when idle. OnIncomingCall parks new calls while it is set,
        /// and Call_CallStateChanged ignores events from any other call.
        /// </summary>
        private IPhoneCall _call;

        /// <summary>
        /// Callee data of the active call. It collects the start time, stop time and recording file
        /// name that the upload after completion needs.
        /// </summary>
        private AudioObject _callAudioObject;

        /// <summary>
        /// Echo and noise processing placed between the microphone and the outgoing mixer; null
        /// when disabled or when setting it up threw.
        /// </summary>
        private AudioQualityEnhancer _echoCancellation;

        private PhoneCallAudioSender _phoneCallAudioSender;

        private PhoneCallAudioReceiver _phoneCallAudioReceiver;

        /// <summary>
        /// Created on the first Connected state and disposed when the call completes, so each call
        /// records into a new temporary file.
        /// </summary>
        private WaveStreamRecorder _wavRecorder;

        private WaveStreamPlayback _ringtonePlayer;

        private WaveStreamPlayback _ringbackPlayer;

        /// <summary>
        /// Path from Path.GetTempFileName for the current recording; SendAudioDataThread deletes
        /// the file once an upload attempt has run.
        /// </summary>
        private string _temporaryWavFile;

        /// <summary>
        /// Mixes microphone audio, after echo processing if present, and feeds both the call sender
        /// and the recording mixer.
        /// </summary>
        private AudioMixerMediaHandler _outgoingDataMixer;

        /// <summary>
        /// Mixes received call audio with ringtone and ringback playback for the speakers.
        /// </summary>
        private AudioMixerMediaHandler _speakerMixer;

        /// <summary>
        /// Collects both directions of the call, so the WAV file holds the whole conversation.
        /// </summary>
        private AudioMixerMediaHandler _recordDataMixer;

        /// <summary>
        /// True from OnIncomingCall until the call is answered, rejected or hung up. Accept and
        /// HangUpCall combine it with the Ringing state to tell a ringing incoming call from other
        /// calls.
        /// </summary>
        private bool _inComingCall;

        private IHookSwitch _hookSwitch;

        /// <summary>
        /// Audio objects the current user lacks the PlayLive right for. They are kept so that
        /// deletion and status events about them can still be matched.
        /// </summary>
        private List<AudioObject> _unauthorizedAudioObjects = new List<AudioObject>();

        /// <summary>
        /// Callable audio objects, rebuilt in place by FillDestinations and exposed by Callees.
        /// </summary>
        private List<AudioObject> _authorizedAudioObjects = new List<AudioObject>();

        /// <summary>
        /// Incoming calls that arrived while another call was active; HandleNextCall replays them.
        /// </summary>
        private CallList _callList = new CallList();

        private AudioObject _selectedCalleeProperty;

        /// <summary>
        /// Copied from the first installation's settings in InitializePhone, but only after its
        /// line was created; InitAudio reads it.
        /// </summary>
        private bool _useEchoCancellation;

        /// <summary>
        /// Reports 0 when no speaker device exists, and writes are ignored in that case.
        /// </summary>
        public float SpeakerVolume
        {
            get => _speakers?.Volume ?? 0f;
            set
            {
                if (_speakers != null)
                {
                    _speakers.Volume = value;
                }
            }
        }

        /// <summary>
        /// Reports 0 when no microphone exists, and writes are ignored in that case.
        /// </summary>
        public float MicrophoneVolume
        {
            get => _mic?.Volume ?? 0f;
            set
            {
                if (_mic != null)
                {
                    _mic.Volume = value;
                }
            }
        }

        /// <summary>
        /// Reports muted when no microphone exists, so a missing device reads as muted; writes are
        /// then ignored.
        /// </summary>
        public bool MicrophoneMuted
        {
            get => _mic?.Muted ?? true;
            set
            {
                if (_mic != null)
                {
                    _mic.Muted = value;
                }
            }
        }

        /// <summary>
        /// Reports muted when no speaker device exists; writes are then ignored.
        /// </summary>
        public bool SpeakerMuted
        {
            get => _speakers?.Muted ?? true;
            set
            {
                if (_speakers != null)
                {
                    _speakers.Muted = value;
                }
            }
        }

        /// <summary>
        /// Returns the live authorized list itself, so its contents change whenever
        /// FillDestinations or CheckDestinations runs.
        /// </summary>
        public List<AudioObject> Callees => _authorizedAudioObjects;

        /// <summary>
        /// Retry timer. Each tick disables it first, and it is turned on again only when a line
        /// creation or registration fails or a line remains unregistered.
        /// </summary>
        private Timer _registerTimer;

        public AudioObject SelectedCallee
        {
            get { return _selectedCalleeProperty; }
            set
            {
                _selectedCalleeProperty = value;
                // The status text changes only while idle, so picking a callee during a call keeps
                // the call's status. StatusChange is raised with CallState.Completed here although
                // no call ended.
                if (_call == null && value != null)
                {
                    StatusText = Resource1.SIP_CallRequest + " " + value.AudioSource.Name;
                    StatusChange?.Invoke(CallState.Completed);
                }
            }
        }

        public string StatusText { get; private set; }

        private static ILogger Log = LoggerFactory.GetLogger(typeof(Phone));


        public delegate void CallesChanged();

        public event CallesChanged CalleesChanged;


        /// <summary>
        /// Raised with the active call's states, and with Completed for status-text changes from
        /// line registration and callee selection.
        /// </summary>
        public delegate void StatusChanged(CallState state);

        public event StatusChanged StatusChange;

        /// <summary>
        /// Sets the VoIP library licence and prepares the retry timer without starting it; no line,
        /// audio or hook switch exists until InitializePhone runs.
        /// </summary>
        public Phone(ISoftPhoneFactory softPhoneFactory, IInstallationRepository installationRepository, IButtonHelper buttonHelper)
        {
            _softPhoneFactory = softPhoneFactory;
            _installationRepository = installationRepository;
            _buttonHelperInstance = buttonHelper;

            try
            {
                _softPhoneFactory.SetLicense("VOIP-LICENSE-USER-PLACEHOLDER", "VOIP-LICENSE-KEY-PLACEHOLDER");
            }
            catch (LicenseException ex)
            {
                // A LicenseException with error code 30000 is not logged. Any other code is
                // logged, and construction continues without rethrowing.
                if (ex.ErrorCode != 30000)
                {
                    Log.Info("Phone", "Exception during set license of VoIP module:" + ex.Message);
                }
            }

            // AutoReset stays at its default, but each tick turns the timer off first and
            // re-enables it only when work remains.
            _registerTimer = new Timer { Interval = 15 * 1000 };
            _registerTimer.Elapsed += RegisterTimer_Elapsed;
        }

        /// <summary>
        /// Retry pass: recreates lines for installations that have settings but no line,
        /// re-registers enabled lines that are not registered, and rearms itself if any line is
        /// still unregistered.
        /// </summary>
        private void RegisterTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabling first keeps a slow pass from overlapping the next tick, since
            // System.Timers.Timer raises Elapsed on thread-pool threads.
            _registerTimer.Enabled = false;

            // ToList takes a snapshot because Phone_ConnectionStateChanged removes and re-adds
            // entries in _sipSetting while this loop runs; enumerating the dictionary directly
            // would throw.
            foreach (var installationID in _sipSetting.Keys.ToList())
            {
                if (!_phoneLine.ContainsKey(installationID))
                {
                    // A synthetic Connected event reuses the connection handler to create and
                    // register the missing line. If creation fails there, that handler rearms the
                    // timer.
                    Phone_ConnectionStateChanged(installationID, ConnectionState.Connected);
                }
            }

            foreach (var keyValuePair in _phoneLine)
            {
                if (keyValuePair.Value.RegState != RegState.RegistrationSucceeded)
                {
                    // Only lines whose settings are still present and enabled are re-registered; a
                    // line whose installation lost its settings is left as is.
                    if (_sipSetting.ContainsKey(keyValuePair.Key) && _sipSetting[keyValuePair.Key].Enabled)
                    {
                        try
                        {
                            _softPhone?.RegisterPhoneLine(keyValuePair.Value);
                        }
                        catch (Exception ex)
                        {
                            Log.Info("RegisterTimer_Elapsed", "Exception in SIP Module : " + ex?.ToString());
                            // A failed registration rearms the timer right away; the loop still
                            // goes on to the remaining lines.
                            _registerTimer.Enabled = true;
                        }
                        // The callee list is rebuilt after each retry attempt, whether or not the
                        // registration succeeded.
                        FillDestinations();
                    }
                }
            }

            // Rearms if any line is still not registered. When all are registered, the timer stays
            // off until a later failure turns it on.
            foreach (var keyValuePair in _phoneLine)
            {
                if (keyValuePair.Value.RegState != RegState.RegistrationSucceeded)
                {
                    _registerTimer.Enabled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets up the phone for the first installation ID only. It returns true only when that
        /// installation has SIP enabled and its line was created; other installations get lines
        /// through Phone_ConnectionStateChanged. Unless there are no installations at all, audio
        /// devices, the audio graph and the hook switch are set up even when it returns false.
        /// </summary>
        public bool InitializePhone()
        {
            bool result = false;
            if (_installationRepository.GetInstallationIDs().Count == 0)
            {
                return false;
            }

            // Stops any pending retry while the line is set up afresh; failures below turn it on
            // again.
            _registerTimer.Enabled = false;

            // Settings are stored even when SIP is disabled, so the retry timer's missing-line
            // check covers this installation too.
            if (!_sipSetting.ContainsKey(_installationRepository.GetInstallationIDs()[0]))
            {
                _sipSetting.Add(_installationRepository.GetInstallationIDs()[0],
                    ConfigurationManager.Conf.GetInstallationSettings(_installationRepository.GetInstallationIDs()[0]).Sip);
            }

            _installationRepository.ConnectionStateChanged += Phone_ConnectionStateChanged;
            _installationRepository.HeavyweightEventReceived += Phone_HeavyweightEventReceived;


            SipSettings sipSettings = ConfigurationManager.Conf.GetInstallationSettings(_installationRepository.GetInstallationIDs()[0]).Sip;
            // The second argument is the listen port plus 20; a SipListenPort of 5070 gives the
            // factory 5070 and 5090.
            _softPhone = _softPhoneFactory.CreateSoftPhone(sipSettings.SipListenPort, sipSettings.SipListenPort + 20);
            if (_softPhone != null)
            {
                // Incoming calls are subscribed on the soft phone itself, so this happens even
                // when SIP is disabled for the first installation.
                _softPhone.IncomingCall += OnIncomingCall;

                if (sipSettings.Enabled)
                {
                    IPhoneLine phoneLine = null;
                    try
                    {
                        // Both account forms use sipSettings.Proxy as the domain host on port
                        // 5060; the proxy form also passes the outbound proxy.
                        if (sipSettings.UseProxy)
                        {
                            phoneLine = _softPhone.CreatePhoneLine(new SIPAccount(
                                                              true,
                                                              sipSettings.DisplayName,
                                                              sipSettings.LoginID,
                                                              sipSettings.LoginID,
                                                              sipSettings.Password,
                                                              sipSettings.Proxy,
                                                              5060,   // Port
                                                              sipSettings.OutboundProxy   // Proxy
                                                              ));
                        }
                        else
                        {
                            phoneLine = _softPhone.CreatePhoneLine(new SIPAccount(
                                                              true,
                                                              sipSettings.DisplayName,
                                                              sipSettings.LoginID,
                                                              sipSettings.LoginID,
                                                              sipSettings.Password,
                                                              sipSettings.Proxy,
                                                              5060   // Port
                                                              ));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Info("InitializePhone", "Cannot create phone line:" + ex.Message);
                        Log.Info("InitializePhone", "Will try it in 15 seconds again to create the phone line.");
                        Log.Info("InitializePhone", "User: " + sipSettings.LoginID + " SIP Server: " + sipSettings.Proxy);
                        // Creation failed. The retry timer will call Phone_ConnectionStateChanged
                        // for this installation, because its settings are stored but no line is.
                        _registerTimer.Enabled = true;
                    }

                    if (phoneLine != null)
                    {

                        try
                        {
                            // Register the phoneline
                            _softPhone.RegisterPhoneLine(phoneLine);

                            // A line not yet reported as registered leaves the retry to the timer,
                            // while PhoneLineStateChanged reports later state changes.
                            if (phoneLine.RegState != RegState.RegistrationSucceeded)
                            {
                                _registerTimer.Enabled = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Info("InitializePhone", "Exception in SIP Module : " + ex?.ToString());
                            _registerTimer.Enabled = true;
                        }

                        // Replaces any earlier line stored for this installation with the new one.
                        if (!_phoneLine.ContainsKey(_installationRepository.GetInstallationIDs()[0]))
                        {
                            _phoneLine.Add(_installationRepository.GetInstallationIDs()[0], phoneLine);
                        }
                        else
                        {
                            _phoneLine.Remove(_installationRepository.GetInstallationIDs()[0]);
                            _phoneLine.Add(_installationRepository.GetInstallationIDs()[0], phoneLine);
                        }

                        phoneLine.RegistrationStateChanged += PhoneLineStateChanged;

                        FillDestinations();

                        // Only set when the line exists; otherwise InitAudio sees the earlier
                        // value, which is false on first use.
                        _useEchoCancellation = sipSettings.UseEchoNoiceCancellation;

                        result = true;
                    }
                }
            }


            // Picks the first capture device whose product name contains the configured name. A
            // null name keeps the default device, and no match keeps the current one.
            foreach (AudioDeviceInfo audioDeviceInfo in Microphone.GetDevices())
            {
                if (sipSettings.AudioInputDevice == null)
                {
                    break;
                }

                if (audioDeviceInfo.ProductName.Contains(sipSettings.AudioInputDevice))
                {
                    _mic = Microphone.GetDevice(audioDeviceInfo);
                    break;
                }
            }

            // Same rule for playback devices and the configured output name.
            foreach (AudioDeviceInfo audioDeviceInfo in Speaker.GetDevices())
            {
                if (sipSettings.AudioOutputDevice == null)
                {
                    break;
                }

                if (audioDeviceInfo.ProductName.Contains(sipSettings.AudioOutputDevice))
                {
                    _speakers = Speaker.GetDevice(audioDeviceInfo);
                    break;
                }
            }


            // Audio is wired after device selection, because InitAudio connects whichever _mic and
            // _speakers are set at this point.
            InitAudio();
            InitEutectics();
            return result;
        }

        /// <summary>
        /// Unregisters every line, forgets all settings and lines, closes the soft phone and
        /// releases the hook switch.
        /// </summary>
        public void UnInitializePhone()
        {
            foreach (var phoneLine in _phoneLine.Values)
            {
                _softPhone?.UnregisterPhoneLine(phoneLine);
            }

            _sipSetting.Clear();
            _phoneLine.Clear();
            _softPhone?.Close();
            _hookSwitch?.Dispose();
        }

        /// <summary>
        /// Initialize Eutectics and open it
        /// </summary>
        private void InitEutectics()
        {
            // When DelegateUtils.CheckAccess is false, the method re-invokes itself through
            // DelegateUtils.Invoke and returns, so the device is only created where CheckAccess
            // holds.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(InitEutectics);
                return;
            }

            _hookSwitch = new EutecticsWrapper();

            // Without the device the phone keeps working; only hook-switch control is absent.
            if (!_hookSwitch.Init())
            {
                Log.Info("InitEutectics", "HookSwitch.Init failed, no Eutectics available");
                return;
            }

            // Hook events are subscribed only if the device also opens.
            if (_hookSwitch.Open())
            {
                _hookSwitch.HookSwitchEvent += HookSwitchEvent;
            }
        }

        /// <summary>
        /// Builds the audio graph. Microphone audio goes through optional echo processing into the
        /// outgoing mixer, then to the call sender and the record mixer. Received audio goes to the
        /// speaker mixer and the record mixer, and the ringtone and ringback players also feed the
        /// speaker mixer, which drives the speakers.
        /// </summary>
        private void InitAudio()
        {
            _outgoingDataMixer = new AudioMixerMediaHandler();
            _speakerMixer = new AudioMixerMediaHandler();
            _recordDataMixer = new AudioMixerMediaHandler();
            _phoneCallAudioSender = new PhoneCallAudioSender();
            _phoneCallAudioReceiver = new PhoneCallAudioReceiver();

            if (_useEchoCancellation)
            {
                try
                {
                    _echoCancellation = new AudioQualityEnhancer();
                    // The speakers are set as the echo source of the processor, which then feeds
                    // the outgoing mixer.
                    _echoCancellation.SetEchoSource(_speakers);

                    _audioConnector.Connect(_echoCancellation, _outgoingDataMixer);
                }
                catch (Exception ex)
                {
                    // On failure the processor is dropped, and the microphone is wired straight to
                    // the outgoing mixer below.
                    _echoCancellation = null;
                    Log.Warn("InitAudio", ex.GetType().Name + " enabling echo cancellation: " + ex.Message + " at " + ex.Source);
                }
            }

            // Both sounds are embedded resources; GetManifestResourceStream returns null for a
            // resource that is not present.
            Stream ringbackStream = LoadRingbackStream();
            Stream ringtoneStream = LoadRingtoneStream();
            if (ringbackStream != null)
            {
                _ringtonePlayer = new WaveStreamPlayback(ringtoneStream, true, false);
            }

            if (ringtoneStream != null)
            {
                _ringbackPlayer = new WaveStreamPlayback(ringbackStream, true, false);
            }

            _audioConnector.Connect(_outgoingDataMixer, _phoneCallAudioSender);
            // The outgoing mixer also feeds the record mixer, so the recording holds the local
            // side.
            _audioConnector.Connect(_outgoingDataMixer, _recordDataMixer);

            if (_mic != null)
            {
                // The microphone goes through the echo processor only when that processor was
                // created successfully.
                if (_echoCancellation != null)
                {
                    _audioConnector.Connect(_mic, _echoCancellation);
                }
                else
                {
                    _audioConnector.Connect(_mic, _outgoingDataMixer);
                }
            }
            
            // Received audio goes to both the speaker mixer and the record mixer, so the recording
            // holds the remote side too.
            _audioConnector.Connect(_phoneCallAudioReceiver, _speakerMixer);
            _audioConnector.Connect(_phoneCallAudioReceiver, _recordDataMixer);

            _audioConnector.Connect(_ringtonePlayer, _speakerMixer);
            _audioConnector.Connect(_ringbackPlayer, _speakerMixer);

            if (_speakers != null)
            {
                _audioConnector.Connect(_speakerMixer, _speakers);
            }



            // Devices start once here. Calls join the graph later, when Call_CallStateChanged
            // attaches the sender and receiver on Connected.
            if (_mic != null)
            {
                if (_mic.Initialized)
                {
                    _mic.Start();
                }
                else
                {
                    // An uninitialized device is reported through StatusText and left stopped; a
                    // speaker problem below overwrites this text.
                    StatusText = Resource1.SIP_CheckMic;
                }
            }



            if (_speakers != null)
            {
                if (_speakers.Initialized)
                {
                    _speakers.Start();
                }
                else
                {
                    StatusText = Resource1.SIP_CheckSpeaker;
                }
            }
        }

        /// <summary>
        /// Returns null if ringback.wav is not embedded in this assembly.
        /// </summary>
        private Stream LoadRingbackStream()
        {
            var assembly = Assembly.GetExecutingAssembly();
            return assembly.GetManifestResourceStream(@"SolneDor.Controls.SIP.Sound.ringback.wav");
        }

        /// <summary>
        /// Returns null if ring.wav is not embedded in this assembly.
        /// </summary>
        private Stream LoadRingtoneStream()
        {
            var assembly = Assembly.GetExecutingAssembly();
            return assembly.GetManifestResourceStream(@"SolneDor.Controls.SIP.Sound.ring.wav");
        }

        /// <summary>
        /// Needs _callAudioObject set, which OnIncomingCall or Accept does before Connected. A
        /// recorder is created only when none exists, and its file path is stored on the audio
        /// object so the upload later finds the file.
        /// </summary>
        private void StartWavRecording()
        {
            if (_wavRecorder == null)
            {
                _temporaryWavFile = Path.GetTempFileName();
                _wavRecorder = new WaveStreamRecorder(_temporaryWavFile);
                _audioConnector.Connect(_recordDataMixer, _wavRecorder);
            }

            _callAudioObject.AudioFileName = _temporaryWavFile;
            _wavRecorder.Start();
        }

        /// <summary>
        /// Does nothing when no recorder exists. Clearing the field after dispose makes the next
        /// call create a new recorder and a new temporary file.
        /// </summary>
        private void StopWavRecording()
        {
            if (_wavRecorder == null)
            {
                return;
            }

            _wavRecorder.Stop();
            _audioConnector.Disconnect(_recordDataMixer, _wavRecorder);
            _wavRecorder.Dispose();
            _wavRecorder = null;
        }

        /// <summary>
        /// Uploads one finished recording. After waiting five seconds, it finds the
        /// CameraManagement entity for the call's audio server and the host serving it. It then
        /// sends a framed SIP header, a framed audio header and the raw WAV bytes over one TCP
        /// connection. It runs on a task started when a call completes.
        /// </summary>
        private void SendAudioDataThread(AudioObject call)
        {
            string methodName = "SendAudioDataThread";
            TcpClient tcpClient = null;
            FileStream fileStream = null;

            try
            {
                Thread.Sleep(5000);
                byte[] sendBuffer = new byte[12];
                byte[] audioData = new byte[10000];
            
                // An audio object without an audio server has no target, so nothing is sent.
                if (call.AudioServer == null)
                {
                    return;
                }

                // The audio server's REID identifies the CameraManagement entity that receives the
                // recording.
                MethodResult<CameraManagement> methodResult = _installationRepository.
                                                            GetInstallationFacade(call.InstallationID).
                                                            EntityAgent.
                                                            GetHeavyweightEntityByID<CameraManagement>(call.AudioServer.REID);

                Error error = methodResult.Result;
                if (error != Error.OK)
                {
                    Log.Error(methodName, " Send audio data: could not find CM " + call.AudioServer.Name + " Error: " + error);
                    return;
                }

                // An OK result with a null value means the ID does not belong to a
                // CameraManagement entity.
                if (methodResult.ReturnValue == null)
                {
                    Log.Error(methodName, " Send audio data: RE is not a CM");
                    return;
                }

                var locateServiceResult = _installationRepository.
                                     GetInstallationFacade(call.InstallationID).
                                     EntityAgent.
                                     LocateService(methodResult.ReturnValue.ID);

                error = locateServiceResult.Result;
                if (error != Error.OK)
                {
                    Log.Error(methodName, " Send audio data: could not locate CM " + methodResult.ReturnValue.Name + " Error: " + error);
                    return;
                }

                // The host comes from service location, while the port is the CameraManagement's
                // SIPMessagePort.
                string ipAdress = locateServiceResult.ReturnValue.ServiceHost;
                int listenPort = methodResult.ReturnValue.SIPMessagePort;


                AudioHeader audioHeader = new AudioHeader
                {
                    AudioType = AudioHeader.AUDIO_FRAME_SUB_TYPE.AUDIO_STREAM,
                    Time = TimeConversion.DateTimeToLong(call.StartTime)
                };


                string caller;
                string callee;
                // Caller and callee follow the call direction. For outgoing calls the local SIP
                // login is the caller and the audio server's SIP address is the callee; incoming
                // calls swap the two.
                if (call.Outgoing)
                {
                    caller = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;

                    audioHeader.CallerID = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    // An empty display name falls back to the login ID.
                    if (ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.DisplayName != String.Empty)
                    {
                        audioHeader.CallerDisplayName = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.DisplayName;
                    }
                    else
                    {
                        audioHeader.CallerDisplayName = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    }

                    callee = call.AudioServer.SIPAddress;

                    audioHeader.CalleeID = call.AudioServer.SIPAddress;
                    audioHeader.CalleeDisplayName = call.AudioServer.Name;
                }
                else
                {
                    caller = call.AudioServer.SIPAddress;

                    audioHeader.CallerID = call.AudioServer.SIPAddress;
                    audioHeader.CallerDisplayName = call.AudioServer.Name;

                    callee = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;

                    audioHeader.CalleeID = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    if (ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.DisplayName != String.Empty)
                    {
                        audioHeader.CalleeDisplayName = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.DisplayName;
                    }
                    else
                    {
                        audioHeader.CalleeDisplayName = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    }
                }

                SipHeader sipHeader = new SipHeader();
                // The SIP header text carries the session-end code, both parties and the call
                // start time, and is sent UTF-8 encoded.
                string sipContent = sipHeader.CreateSipHeader(AUDIO_SESSION_END, caller, callee, TimeConversion.DateTimeToLong(call.StartTime));
                Log.Debug(methodName, " SIP Header has following content: " + sipContent);
                byte[] sipHeaderBuffer = StringUtils.StringToByteArrayUTF8(sipContent);
                byte[] audioHeaderBuffer = audioHeader.SaveToByteArray();

                fileStream = new FileStream(call.AudioFileName, FileMode.Open, FileAccess.Read);
                // Length of everything after the SIP header: the 8-byte audio prefix, the audio
                // header and the file. A 40-byte audio header and a 25,000-byte file give 8 + 40 +
                // 25,000 = 25,048.
                int completeLength = 8 + audioHeaderBuffer.Length + (int)fileStream.Length;


                // The connection opens only after the file is open, so a missing recording fails
                // before any network traffic.
                tcpClient = new TcpClient(ipAdress, listenPort);
                NetworkStream networkStream = tcpClient.GetStream();
                Log.Info(methodName, " Connected to CM: " + ipAdress + ":" + listenPort);

                
                int pos = 0;
                // First prefix, 12 bytes: marker, SIP header length, then completeLength. pos is
                // set explicitly before each field.
                ByteArraySerializer.PutInt4(ref sendBuffer, ref pos, unchecked((int)0xA0B0C0D0));
                pos = 4;
                ByteArraySerializer.PutInt4(ref sendBuffer, ref pos, sipHeaderBuffer.Length);
                pos = 8;
                ByteArraySerializer.PutInt4(ref sendBuffer, ref pos, completeLength);
                networkStream.Write(sendBuffer, 0, 12);
                networkStream.Write(sipHeaderBuffer, 0, sipHeaderBuffer.Length);

                pos = 0;
                // Second prefix, 8 bytes: the same marker and the audio header length, followed by
                // the audio header itself.
                ByteArraySerializer.PutInt4(ref sendBuffer, ref pos, unchecked((int)0xA0B0C0D0));
                pos = 4;
                ByteArraySerializer.PutInt4(ref sendBuffer, ref pos, audioHeaderBuffer.Length);
                networkStream.Write(sendBuffer, 0, 8);
                networkStream.Write(audioHeaderBuffer, 0, audioHeaderBuffer.Length);
                Log.Debug(methodName, "SIP: Sent SIP header and audio header CM: " + ipAdress + ":" + listenPort);

                int retVal;
                // Copies the file in 10,000-byte reads and stops after the first short read. A
                // 25,000-byte file goes out as 10,000, 10,000 and 5,000 bytes; a 20,000-byte file
                // ends with a zero-byte read and write.
                do
                {
                    retVal = fileStream.Read(audioData, 0, 10000);
                    networkStream.Write(audioData, 0, retVal);
                } while (retVal == 10000);

                Log.Info(methodName, " Sent audio data CM: " + ipAdress + ":" + listenPort);

                // Closing and nulling here keeps the cleanup below from closing them twice.
                fileStream.Close();
                fileStream = null;

                tcpClient.Close();
                tcpClient = null;
            }
            catch (Exception ex)
            {
                Log.Error(methodName, " Exception sending audioData: " + ex.Message);
            }

            // Closes whatever is still open when an exception ended the send.
            if (fileStream != null)
            {
                fileStream.Close();
            }

            if (tcpClient != null)
            {
                tcpClient.Close();
            }

            Log.Info(methodName, " Sent audio data to CM finished.");
            try
            {
                // The recording is deleted even after a send that threw; errors from the delete
                // are swallowed.
                File.Delete(call.AudioFileName);
            }
            catch
            {
                // Ignore exceptions
            }
        }

        /// <summary>
        /// Hook switch handler. Going on-hook ends or rejects the call; going off-hook answers a
        /// ringing incoming call or dials the selected callee.
        /// </summary>
        private void HookSwitchEvent(bool hookSwitchOn)
        {
            if (hookSwitchOn)
            {
                HangUpCall();
                return;
            }

            // Both branches call Accept with SelectedCallee. For a ringing incoming call, Accept
            // answers without using that argument; otherwise it dials only when no call exists.
            if (_inComingCall)
            {
                Accept(SelectedCallee);
            }
            else if (SelectedCallee != null)
            {
                Accept(SelectedCallee);
            }
        }

        /// <summary>
        /// Keeps the callee lists in step with entity events. Configuration changes to audio
        /// sources and deletion of listed entities trigger a full rebuild, while a status change
        /// removes the matching entries.
        /// </summary>
        private void Phone_HeavyweightEventReceived(HeavyweightEvent heavyweightEvent)
        {
            if (heavyweightEvent.Type == EventType.Config_Set)
            {
                // Configuration changed -> new Destinations
                EntityType entityType = _installationRepository.
                                    GetInstallationFacade(heavyweightEvent.InstallationID).
                                    EntityAgent.
                                    GetEntityTypeOfEventSource(heavyweightEvent.SourceID);

                // Only sources whose type passes IsEqualOrSubtypeOf against AudioSource cause a
                // rebuild.
                if (_installationRepository.
                    GetInstallationFacade(heavyweightEvent.InstallationID).
                    EntityAgent.
                    IsEqualOrSubtypeOf(EntityType.AudioSource, entityType))
                {
                    FillDestinations();
                }
            }

            if (heavyweightEvent.Type == EventType.Structure_Deleted)
            {
                // Check if already in List  -> new Destinations
                bool checkDestinations = false;

                // Deletions are only considered when the deleted ID is an audio server or audio
                // source already in either list.
                var item = _authorizedAudioObjects.FindAll((audio) => audio.AudioServer.ID == heavyweightEvent.SourceID || audio.AudioSource.ID == heavyweightEvent.SourceID);
                if (item.Count > 0)
                {
                    checkDestinations = true;
                }

                item = _unauthorizedAudioObjects.FindAll((audio) => audio.AudioServer.ID == heavyweightEvent.SourceID || audio.AudioSource.ID == heavyweightEvent.SourceID);
                if (item.Count > 0)
                {
                    checkDestinations = true;
                }

                if (checkDestinations)
                {
                    EntityType entityType = _installationRepository.
                                                    GetInstallationFacade(heavyweightEvent.InstallationID).
                                                    EntityAgent.
                                                    GetEntityTypeOfEventSource(heavyweightEvent.SourceID);

                    if (_installationRepository.
                        GetInstallationFacade(heavyweightEvent.InstallationID).
                        EntityAgent.
                        IsEqualOrSubtypeOf(EntityType.AudioSource, entityType))
                    {
                        FillDestinations();
                    }
                }
            }

            // A status change removes matching entries without re-adding them; they come back on
            // the next FillDestinations.
            if (heavyweightEvent.Type == EventType.Entity_SetStatus)
            {
                CheckDestinations(heavyweightEvent.SourceID);
            }
        }

        /// <summary>
        /// Stores the new registration state, shows its enum name as status text and raises
        /// StatusChange with Completed to report it.
        /// </summary>
        private void PhoneLineStateChanged(object sender, RegistrationStateChangedArgs e)
        {
            _phoneLineInformation = e.State;
            StatusText = e.State.ToString();
            StatusChange?.Invoke(CallState.Completed);
        }

        private void OnIncomingCall(object sender, VoIPEventArgs<IPhoneCall> e)
        {
            // A second incoming call during an active one is parked in _callList, and _call stays
            // on the active call. HandleNextCall later replays the parked calls as new
            // incoming calls once the current one completes.
            if (_call != null)     // If we are in a call and second call waits, second call should be answered/rejected later
            {
                _callList.Add(e.Item);
                return;
            }
            // From here on this call is the active one, and events from other calls are ignored in
            // Call_CallStateChanged.
            _call = e.Item;
            StatusChange?.Invoke(CallState.Ringing);
            AudioServerEntity audioServerEntity = null;
            AudioSourceEntity audioSourceEntity = null;
            Guid installationID = Guid.Empty;
            // The caller is matched to an authorized audio server by exact SIP address. With no
            // match, server, source and installation stay empty. Such a call then gets no DTMF
            // stop command and no upload on completion, since both steps need an AudioSource.
            foreach (var authorizedAudioObject in _authorizedAudioObjects)
            {
                if (authorizedAudioObject.AudioServer.SIPAddress == _call.DialInfo.CallerID)
                {
                    installationID = authorizedAudioObject.InstallationID;
                    audioServerEntity = authorizedAudioObject.AudioServer;
                    audioSourceEntity = authorizedAudioObject.AudioSource;
                    break;
                }
            }

            _callAudioObject = new AudioObject(audioServerEntity, audioSourceEntity, installationID);

            // The audio object is formatted into the status text through its string form.
            StatusText = string.Format(Resource1.SIP_IncommingCall, _callAudioObject);

            WireUpCallEvents(_call);

            // Marks the call as incoming and unanswered for Accept and HangUpCall.
            _inComingCall = true;
        }

        /// <summary>
        /// Paired with WireDownCallEvents, which removes the handler when the call completes or is
        /// cancelled.
        /// </summary>
        private void WireUpCallEvents(IPhoneCall call)
        {
            call.CallStateChanged += Call_CallStateChanged;
        }

        private void WireDownCallEvents(IPhoneCall call)
        {
            if (call != null)
            {
                call.CallStateChanged -= Call_CallStateChanged;
            }
        }

        /// <summary>
        /// Stops the ringback unless the active call is outgoing and still ringing. It runs on
        /// every state change of the active call, before a ringing state starts a player.
        /// </summary>
        private void CheckStopRingback()
        {
            var stopRingback = true;
            if ((_call != null) && (!_call.IsIncoming && CallStateEx.IsRinging(_call.CallState)))
            {
                stopRingback = false;
            }

            if (stopRingback)
            {
                _ringbackPlayer.Stop();
            }
        }

        /// <summary>
        /// Stops the ringtone unless the active call is incoming and still ringing; it runs at the
        /// same point as CheckStopRingback.
        /// </summary>
        private void CheckStopRingtone()
        {
            var stopRingtone = true;
            if ((_call != null) && (_call.IsIncoming && CallStateEx.IsRinging(_call.CallState)))
            {
                stopRingtone = false;
            }

            if (stopRingtone)
            {
                _ringtonePlayer.Stop();
            }
        }

        /// <summary>
        /// Drives the active call's lifecycle. Ringing starts the ringtone or ringback. Connected
        /// attaches audio, starts recording and sends the start command. Completed ends recording,
        /// sends the stop command, queues the upload and moves on to the next parked call.
        /// Cancelled and LineBusy clear the active call.
        /// </summary>
        private void Call_CallStateChanged(object sender, CallStateChangedArgs e)
        {
            // Events from parked or finished calls are dropped; HandleNextCall relies on this
            // check passing once it has made the parked call active.
            if (sender != _call)
            {
                return;
            }

            StatusChange?.Invoke(e.State);

            CheckStopRingback();
            CheckStopRingtone();

            // Ringing states start the matching sound and return, so the switch below only sees
            // non-ringing states.
            if (CallStateEx.IsRinging(e.State))
            {
                if (_call.IsIncoming)
                {
                    if (_ringtonePlayer != null)
                    {
                        _ringtonePlayer.Start();
                    }
                }
                else
                {
                    if (_ringbackPlayer != null)
                    {
                        _ringbackPlayer.Start();
                    }
                }

                return;
            }
            else
            {
                switch (e.State)
                {
                    case CallState.Error:
                        StatusText = Resource1.SIP_ConnectionFailed;
                        break;

                    case CallState.Connected:
                        // Attaching the sender and receiver joins this call's media to the device
                        // graph that InitAudio already started.
                        _phoneCallAudioReceiver.AttachToCall((IOzPhoneCall)_call);
                        _phoneCallAudioSender.AttachToCall((IOzPhoneCall)_call);

                        // The start time is taken at connection, not at dialing or ringing; the
                        // upload's headers use it.
                        _callAudioObject.StartTime = DateTime.Now;

                        StatusText = string.Format(Resource1.SIP_ConnectedWith, _callAudioObject);

                        // The source's start command is sent only on outgoing calls, after audio
                        // is attached; SendDTMFSequence blocks 300 ms per digit inside this
                        // handler.
                        if (_callAudioObject.Outgoing)
                        {
                            if (_callAudioObject.AudioSource.StartCommand.Enabled)
                            {
                                SendDTMFSequence(_callAudioObject.AudioSource.StartCommand.DTMFSequence);
                            }
                        }

                        StartWavRecording();
                        break;

                    case CallState.Completed:
                        // The stop time and the end of recording come first, so the file is
                        // complete before the upload task gets its copy of the object.
                        _callAudioObject.StopTime = DateTime.Now;
                        StopWavRecording();

                        if (_callAudioObject.AudioSource != null)
                        {
                            // The stop command has to go out before _call is cleared below,
                            // because SendDTMFSequence does nothing without a call.
                            if (_callAudioObject.AudioSource.StopCommand.Enabled)
                            {
                                SendDTMFSequence(_callAudioObject.AudioSource.StopCommand.DTMFSequence);
                            }

                            // A copy is handed to the task because _callAudioObject is set to null
                            // a few lines further on, while the task runs later.
                            AudioObject callObject = new AudioObject(_callAudioObject);
                            Task sendAudioDataTask = new Task(() => SendAudioDataThread(callObject));
                            sendAudioDataTask.Start();
                        }

                        // Detaching leaves the microphone and speakers running for the next call.
                        _phoneCallAudioReceiver.Detach();
                        _phoneCallAudioSender.Detach();

                        WireDownCallEvents(sender as IPhoneCall);
                        _call = null;
                        _callAudioObject = null;

                        StatusText = Resource1.SIP_Ready;

                        // Starts the next parked call, if any, once the active one has been
                        // cleared.
                        HandleNextCall();
                        break;

                    case CallState.Cancelled:
                        WireDownCallEvents(sender as IPhoneCall);
                        _call = null;
                        _callAudioObject = null;
                        break;

                    case CallState.LineBusy:
                        _call = null;
                        _callAudioObject = null;
                        StatusText = Resource1.SIP_Ready;
                        break;
                }
            }

            StatusChange?.Invoke(e.State);
        }

        /// <summary>
        /// Takes the next parked call, treats it as a new incoming call and then feeds it a Ringing
        /// event, so the ringtone starts as it would for a fresh call. A null from GetNext means
        /// nothing is parked.
        /// </summary>
        private void HandleNextCall()
        {
            var next = _callList.GetNext();
            if (next != null)
            {
                OnIncomingCall(null, new VoIPEventArgs<IPhoneCall>(next));
                // The synthetic event passes the sender check because OnIncomingCall has just made
                // next the active call.
                Call_CallStateChanged(next, new CallStateChangedArgs(CallState.Ringing, CallState.Ringing, 0, "", CallError.None));
            }
        }

        /// <summary>
        /// Adds, replaces or removes an installation's SIP settings and line as its connection
        /// changes, and rebuilds the callee list in either case.
        /// </summary>
        private void Phone_ConnectionStateChanged(Guid installationID, ConnectionState connectionState)
        {
            // On a lost connection the installation's settings and line are removed and the callee
            // list is rebuilt. The event subscription is dropped for all installations, not just
            // this one, until an installation connects again.
            if (connectionState == ConnectionState.Failed || connectionState == ConnectionState.Disconnected) // connection failed or disconnected
            {
                if (_sipSetting.ContainsKey(installationID))
                {
                    _sipSetting.Remove(installationID);
                }

                if (_phoneLine.ContainsKey(installationID) && _phoneLine.TryGetValue(installationID, out IPhoneLine phoneLine) && phoneLine != null)
                {
                    _softPhone?.UnregisterPhoneLine(phoneLine);
                    _phoneLine.Remove(installationID);
                }

                FillDestinations();

                _installationRepository.HeavyweightEventReceived -= Phone_HeavyweightEventReceived;
            }

            if (connectionState == ConnectionState.Initialized || connectionState == ConnectionState.Connected)  // initialized or connected
            {
                // Removing before adding avoids stacking another subscription when Connected or
                // Initialized arrives repeatedly.
                _installationRepository.HeavyweightEventReceived -= Phone_HeavyweightEventReceived;
                _installationRepository.HeavyweightEventReceived += Phone_HeavyweightEventReceived;
                SipSettings sipSettings = ConfigurationManager.Conf.GetInstallationSettings(installationID).Sip;
                // With SIP disabled, no settings are stored and no line is created, but the list
                // is still rebuilt below.
                if (sipSettings.Enabled)
                {
                    if (_sipSetting.ContainsKey(installationID))
                    {
                        _sipSetting.Remove(installationID);
                    }

                    _sipSetting.Add(installationID, sipSettings);

                    IPhoneLine phoneLine = null;
                    if (_softPhone != null)
                    {
                        try
                        {
                            if (sipSettings.UseProxy)
                            {
                                phoneLine = _softPhone.CreatePhoneLine(new SIPAccount(
                                                                  true,
                                                                  sipSettings.DisplayName,
                                                                  sipSettings.LoginID,
                                                                  sipSettings.LoginID,
                                                                  sipSettings.Password,
                                                                  sipSettings.Proxy,
                                                                  5060, // Port
                                                                  sipSettings.OutboundProxy // Proxy
                                                                  ));
                            }
                            else
                            {
                                phoneLine = _softPhone.CreatePhoneLine(new SIPAccount(
                                                                  true,
                                                                  sipSettings.DisplayName,
                                                                  sipSettings.LoginID,
                                                                  sipSettings.LoginID,
                                                                  sipSettings.Password,
                                                                  sipSettings.Proxy,
                                                                  5060 // Port
                                                                  ));
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Info("Phone_ConnectionStateChanged", "Cannot create phone line:" + ex.Message);
                            Log.Info("Phone_ConnectionStateChanged", "Will try it in 15 seconds again to create the phone line.");
                            Log.Info("Phone_ConnectionStateChanged", "User: " + sipSettings.LoginID + " SIP Server: " + sipSettings.Proxy);
                            // The stored settings with no line make the next timer tick call this
                            // handler again for the installation.
                            _registerTimer.Enabled = true;
                        }

                        if (phoneLine != null)
                        {
                            // The handler is subscribed before registering, so state changes
                            // during this registration reach PhoneLineStateChanged.
                            phoneLine.RegistrationStateChanged += PhoneLineStateChanged;

                            try
                            {
                                // Register the phoneline
                                _softPhone.RegisterPhoneLine(phoneLine);

                                // A line not yet reported as registered leaves the next attempt to
                                // the timer.
                                if (phoneLine.RegState != RegState.RegistrationSucceeded)
                                {
                                    _registerTimer.Enabled = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Info("InitialPhone_ConnectionStateChangedlinePhone", "Exception in SIP Module : " + ex?.ToString());
                                _registerTimer.Enabled = true;
                            }

                            // A previous line for the installation is unregistered and removed
                            // before the new one is stored.
                            if (_phoneLine.ContainsKey(installationID) && _phoneLine.TryGetValue(installationID, out IPhoneLine phoneLine2) && phoneLine2 != null)
                            {
                                _softPhone?.UnregisterPhoneLine(phoneLine2);
                                _phoneLine.Remove(installationID);
                            }

                            _phoneLine.Add(installationID, phoneLine);
                        }
                    }
                }

                FillDestinations();
            }
        }

        /// <summary>
        /// Rebuilds both callee lists from scratch. For every installation with SIP enabled, each
        /// audio source whose parent audio server is enabled becomes an audio object. Each object
        /// is sorted by the current user's PlayLive right, and right-change handlers are attached
        /// to its server and source. CalleesChanged is raised at the end even when nothing changed.
        /// </summary>
        private void FillDestinations()
        {
            var installationKeys = _installationRepository.GetInstallationIDs();

            // Clearing first detaches the right-change handlers of the old entries, so repeated
            // rebuilds do not stack handlers.
            ClearDestinations();


            foreach (var installationKey in installationKeys)
            {
                if (ConfigurationManager.Conf.GetInstallationSettings(installationKey).Sip.Enabled)               // SIP Module activated
                {
                    var entityAgent = _installationRepository.GetInstallationFacade(installationKey).EntityAgent;
                    var authAgent = _installationRepository.GetInstallationFacade(installationKey).AuthAgent;



                    var methodResult = entityAgent.GetHeavyweightEntitiesByType<AudioSourceEntity>(EntityType.AudioSource);
                    if (methodResult != null && methodResult.Result == Error.OK)
                    {

                        foreach (var audioSourceEntity in methodResult.ReturnValue)
                        {
                            MethodResult<AudioServerEntity> methodResult2 = audioSourceEntity.GetHeavyweightParent<AudioServerEntity>();
                            if ((methodResult2 != null) && (methodResult2.Result == Error.OK) && (methodResult2.ReturnValue != null) && methodResult2.ReturnValue.Enabled)
                            {
                                var settings = ConfigurationManager.Conf.GetInstallationSettings(installationKey).Sip;

                                // The server is this phone's own account, and is not offered as a
                                // callee, when its SIP address and the proxy match a line's user
                                // name and domain host in the same installation.
                                bool alreadyExists = false;
                                foreach (var phone in _phoneLine)
                                {
                                    if (phone.Key.Equals(installationKey) &&
                                        phone.Value.SIPAccount.UserName == methodResult2.ReturnValue.SIPAddress &&
                                        phone.Value.SIPAccount.DomainServerHost == settings.Proxy)
                                    {
                                        alreadyExists = true;
                                        break;
                                    }
                                }

                                if (!alreadyExists)
                                {
                                    AudioObject audioObject = new AudioObject(methodResult2.ReturnValue, audioSourceEntity, installationKey, settings.Proxy, settings.OutboundProxy);
                                    // Entries without the right still go into the unauthorized
                                    // list, so later events about them are matched.
                                    MethodResult<bool> methodResult3 = new MethodResult<bool>(
                                        authAgent.IsUserAuthorizedForAny(authAgent.CurrentUserID, audioSourceEntity.ID, RightType.PlayLive));
                                    if (methodResult3 != null && methodResult3.ReturnValue)
                                    {
                                        _authorizedAudioObjects.Add(audioObject);
                                    }
                                    else
                                    {
                                        _unauthorizedAudioObjects.Add(audioObject);
                                    }

                                    // Each listed entry subscribes RightChanged on both its server
                                    // and its source; a change to either rebuilds the whole list.
                                    RegisterRightChanged(installationKey, methodResult2.ReturnValue.ID, audioSourceEntity.ID);
                                }
                            }                            
                        }
                    }
                }
            }

            if (CalleesChanged != null)
            {
                CalleesChanged();
            }
        }

        /// <summary>
        /// GetLightweightEntity returns null when the installation's facade or entity agent is
        /// missing.
        /// </summary>
        private void RegisterRightChanged(Guid installationId, long audioServerId, long audioSourceId)
        {
            GetLightweightEntity(installationId, audioServerId).RightChanged += RightChanged;
            GetLightweightEntity(installationId, audioSourceId).RightChanged += RightChanged;
        }

        /// <summary>
        /// Failures while removing the handlers, including a null from GetLightweightEntity, are
        /// logged at info level and do not stop ClearDestinations.
        /// </summary>
        private void DeregisterRightChanged(AudioObject audioObject)
        {
            try
            {
                GetLightweightEntity(audioObject.InstallationID, audioObject.AudioServer.ID).RightChanged -= RightChanged;
                GetLightweightEntity(audioObject.InstallationID, audioObject.AudioSource.ID).RightChanged -= RightChanged;
            }
            catch (Exception ex)
            {
                Log.Info("DeregisterRightChanged", ex.GetType().Name + " in " + ex.Source + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Returns null when the installation has no facade or the facade has no entity agent;
        /// otherwise returns the agent's lookup result.
        /// </summary>
        private LightweightEntity GetLightweightEntity(Guid installationId, long id)
        {
            IInstallationFacade installationFacade = _installationRepository.GetInstallationFacade(installationId);
            if (installationFacade == null)
            {
                return null;
            }

            IEntityAgent entityAgent = installationFacade.EntityAgent;
            if (entityAgent == null)
            {
                return null;
            }

            return entityAgent.GetLightweightEntity(id);
        }

        /// <summary>
        /// Removes from both lists every entry whose server or source has the given ID, and raises
        /// CalleesChanged only if something was removed.
        /// </summary>
        private void CheckDestinations(long entityID)
        {
            bool check = false;

            var item = _authorizedAudioObjects.FindAll((audio) => audio.AudioServer.ID == entityID || audio.AudioSource.ID == entityID);
            // FindAll returns a separate list, so removing from the source list inside this loop
            // does not disturb the enumeration.
            foreach (var it in item)
            {
                _authorizedAudioObjects.Remove(it);
            }
            if (item.Count > 0)
            {
                check = true;
            }

            item = _unauthorizedAudioObjects.FindAll((audio) => audio.AudioServer.ID == entityID || audio.AudioSource.ID == entityID);
            foreach (var it in item)
            {
                _unauthorizedAudioObjects.Remove(it);
            }
            if (item.Count > 0)
            {
                check = true;
            }

            if (check && CalleesChanged != null)
            {
                CalleesChanged();
            }
        }

        /// <summary>
        /// Any right change on a listed server or source rebuilds all callees; the arguments are
        /// not used.
        /// </summary>
        private void RightChanged(Guid arg1, long arg2)
        {
            FillDestinations();
        }

        /// <summary>
        /// Detaches right-change handlers only for entries whose installation the repository still
        /// returns, then empties both lists.
        /// </summary>
        private void ClearDestinations()
        {
            foreach (var instID in _installationRepository.GetInstallationIDs())
            {
                foreach(var audioObj in _authorizedAudioObjects.FindAll((audio) => audio.InstallationID == instID))
                {
                    DeregisterRightChanged(audioObj);
                }
                foreach (var audioObj in _unauthorizedAudioObjects.FindAll((audio) => audio.InstallationID == instID))
                {
                    DeregisterRightChanged(audioObj);
                }
            }
            _authorizedAudioObjects.Clear();
            _unauthorizedAudioObjects.Clear();
        }

        /// <summary>
        /// HangUp Call
        /// </summary>
        public void HangUpCall()
        {
            if (_call != null)
            {
                // A ringing incoming call is rejected; any other active call, outgoing or already
                // answered, is hung up. The call object itself is cleared later by the
                // state-change handler.
                if (_inComingCall && _call.CallState == CallState.Ringing)
                {
                    _inComingCall = false;
                    _call.Reject();
                }
                else
                {
                    _inComingCall = false;
                    _call.HangUp();
                }
            }
        }

        /// <summary>
        /// Make or accept call
        /// </summary>
        /// <param name="callee"></param>
        public void Accept(AudioObject callee)
        {
            // An incoming call that is still ringing is answered, and callee is not used in that
            // case.
            if ((_call != null) && _inComingCall && (_call.CallState == CallState.Ringing))
            {
                _inComingCall = false;
                _call.Answer();
            }
            else if ((_call == null) && (callee != null))
            {
                // A new outgoing call needs an idle phone, a stored line for the callee's
                // installation, a SIP address on its audio server and a registered line; each
                // missing part returns without a status change.
                if (!SetActualPhoneLine(callee.InstallationID))
                {
                    return;
                }

                if (string.IsNullOrEmpty(callee.AudioServer.SIPAddress))
                {
                    return;
                }

                // The registration state of the line just chosen by SetActualPhoneLine is
                // checked.
                if (_actualPhoneLine.RegState != RegState.RegistrationSucceeded)
                {
                    return;
                }

                if (_softPhone != null)
                {
                    // The callee object itself becomes the active audio object, so start time,
                    // stop time and recording file name are written into the entry from the callee
                    // list.
                    _call = _softPhone.CreateCallObject(_actualPhoneLine, callee.AudioServer.SIPAddress);
                    StatusText = string.Format(Resource1.SIP_Calling, callee.AudioServer.SIPAddress);
                    _callAudioObject = callee;

                    // Events are wired before Start so the first state changes reach
                    // Call_CallStateChanged.
                    WireUpCallEvents(_call);
                    ((IOzPhoneCall)_call).Start();
                }
            }
        }

        /// <summary>
        /// Send DTMF signals to the endpoint
        /// </summary>
        public void SendDTMF()
        {
            AudioObject audioObject = null;

            // The active call's audio object takes precedence over the selected callee, and only
            // the first command of its audio source is used.
            if (_callAudioObject != null && _callAudioObject.AudioSource != null)
            {
                audioObject = _callAudioObject;
            }
            else if (SelectedCallee != null && SelectedCallee.AudioSource != null)
            {
                audioObject = SelectedCallee;    
            }

            if (audioObject == null)
            {
                return;
            }

            if (audioObject.AudioSource.Commands == null || audioObject.AudioSource.Commands.Count <= 0)
            {
                return;
            }

            var item = audioObject.AudioSource.Commands[0] as AudioCommandButton;
            if (item == null)
            {
                return;
            }

            if (!item.Enabled)
            {
                return;
            }

            // With UseDTMF the sequence goes to the active call, and nothing is sent without one.
            // Otherwise the referenced button entity's action runs through the button helper,
            // whether or not a call is active.
            if (item.UseDTMF)
            {
                SendDTMFSequence(item.DTMFSequence);
            }
            else
            {
                var methodResult = _installationRepository.
                     GetInstallationFacade(audioObject.InstallationID).
                     EntityAgent.
                     GetHeavyweightEntityByID<Button>(item.SolneDorButtonID);

                if (methodResult != null && methodResult.Result == Error.OK)
                {
                    _buttonHelperInstance.DoButtonAction(methodResult.ReturnValue);
                }
            }
        }

        /// <summary>
        /// Plays each character that parses as a digit as an out-of-band DTMF event held for 300
        /// ms; others such as * or # are skipped. For example, "1#2" sends 1 and 2 and blocks the
        /// calling thread for about 600 ms.
        /// </summary>
        private void SendDTMFSequence(string dtmf)
        {
            if (string.IsNullOrEmpty(dtmf) || _call == null)
            {
                return;
            }

            for (int i = 0; i < dtmf.Length; i++)
            {
                int dtmfEvent;
                if (int.TryParse(dtmf.Substring(i, 1), out dtmfEvent))
                {
                    // The parsed digit value is cast straight to DtmfNamedEvents.
                    _call.StartDTMFSignal((DtmfNamedEvents)dtmfEvent, DtmfSignalingMode.OutOfBand);
                    Thread.Sleep(DTMF_TONE_DURATION);
                    _call.StopDTMFSignal((DtmfNamedEvents)dtmfEvent);
                }
            }
        }

        /// <summary>
        /// Returns whether a line entry exists for the installation; _actualPhoneLine changes only
        /// when that entry is non-null.
        /// </summary>
        private bool SetActualPhoneLine(Guid installationID)
        {
            var value = _phoneLine.TryGetValue(installationID, out var phoneLine);
            if (value && (phoneLine != null))
            {
                _actualPhoneLine = phoneLine;
            }

            return value;
        }
    }
}
