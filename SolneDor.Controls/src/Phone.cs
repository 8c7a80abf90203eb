/*
 * Runs a SIP softphone that calls audio servers listed as AudioObject entries, plays ring sounds,
 * records each answered call to a temporary WAV file and then streams that recording over TCP to
 * the camera-management service behind the audio server. InitializePhone must run first: it
 * creates the softphone and the first installation's phone line, picks audio devices, then builds
 * the mixer graph in InitAudio and opens the hook switch in InitEutectics. SIP settings and phone
 * lines are held per installation in two dictionaries, which the connection-state handler and a
 * 15-second retry timer keep in step. FillDestinations rebuilds the callee lists from entity data,
 * and call-state events drive audio attachment, recording, DTMF commands and the upload task.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using Ozeki.Common;
using Ozeki.VoIP;
using Ozeki.Media;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class Phone
    {
        /// <summary>
        /// Raised after the callee lists are rebuilt by FillDestinations or pruned by
        /// CheckDestinations.
        /// </summary>
        public delegate void CallesChanged();
        /// <summary>
        /// Carries a CallState, but several non-call updates (callee selection, registration
        /// changes) also raise it with CallState.Completed, as a plain signal that StatusText
        /// changed.
        /// </summary>
        public delegate void StatusChanged(CallState state);

        /// <summary>
        /// Passes through to the current Speakers device; reads 0 and ignores writes while no
        /// device exists. InitializePhone may replace the device, so a value set earlier applies
        /// only to the default one.
        /// </summary>
        public float SpeakerVolume
        {
            get
            {
                if (Speakers != null)
                {
                    return Speakers.Volume;
                }

                return 0;
            }
            set
            {
                if (Speakers != null)
                {
                    Speakers.Volume = value;
                }
            }
        }
        /// <summary>
        /// Same pass-through as SpeakerVolume, for the microphone: 0 and a no-op setter while Mic
        /// is null.
        /// </summary>
        public float MicrophoneVolume
        {
            get
            {
                if (Mic != null)
                {
                    return Mic.Volume;
                }

                return 0;
            }
            set
            {
                if (Mic != null)
                {
                    Mic.Volume = value;
                }
            }
        }
        /// <summary>
        /// With no microphone this reports true, so a missing device shows as muted; writing then
        /// does nothing.
        /// </summary>
        public bool MicrophoneMuted
        {
            get
            {
                if (Mic != null)
                    return Mic.Muted;

                return true;
            }
            set
            {
                if (Mic != null)
                {
                    Mic.Muted = value;
                }
            }
        }
        /// <summary>
        /// As MicrophoneMuted: a missing speaker device reads as muted and writes are ignored.
        /// </summary>
        public bool SpeakerMuted
        {
            get
            {
                if (Speakers != null)
                    return Speakers.Muted;

                return true;
            }
            set
            {
                if (Speakers != null)
                {
                    Speakers.Muted = value;
                }
            }
        }
        /// <summary>
        /// Returns the live authorized list, not a copy. FillDestinations clears and refills this
        /// same instance, so a holder sees its contents change and should re-read it after
        /// CalleesChanged.
        /// </summary>
        public List<AudioObject> Callees
        {
            get
            {
                return AuthorizedAudioObjects;
            }
        }
        /// <summary>
        /// The setter always stores the value, even during a call, but updates StatusText and
        /// raises StatusChange only when no call is active and the value is non-null.
        /// HookSwitchEvent dials whatever is stored here.
        /// </summary>
        public AudioObject SelectedCallee
        {
            get
            {
                return SelectedCalleeProperty;
            }
            set
            {
                SelectedCalleeProperty = value;
                if (Call == null && value != null)
                {
                    // Reads value.AudioSource.Name, so a selected callee must have an AudioSource.
                    StatusText = Resource1.SIP_CallRequest + " " + value.AudioSource.Name;
                    if (StatusChange != null)
                        StatusChange(CallState.Completed);
                }
            }
        }
        /// <summary>
        /// Written by call and registration handlers and by the device checks in InitAudio;
        /// listeners read it when StatusChange fires.
        /// </summary>
        public string StatusText { private set; get; }

        public event CallesChanged CalleesChanged;
        public event StatusChanged StatusChange;

        /// <summary>
        /// One phone line per installation ID. Lines are only added when non-null, replaced on
        /// reconnect and removed when the installation's connection is lost.
        /// </summary>
        private Dictionary<Guid, IPhoneLine> PhoneLine = new Dictionary<Guid, IPhoneLine>();
        /// <summary>
        /// Default capture device at construction; InitializePhone may swap it for a device matched
        /// by name.
        /// </summary>
        private Microphone Mic = Microphone.GetDefaultDevice();
        private Speaker Speakers = Speaker.GetDefaultDevice();
        /// <summary>
        /// The single connector for every media link in the graph, so the same instance must be
        /// used to disconnect the recorder in StopWavRecording.
        /// </summary>
        private MediaConnector AudioConnector = new MediaConnector();
        /// <summary>
        /// SIP settings captured per installation when its line is set up. The retry timer treats
        /// an enabled entry with no matching PhoneLine entry as an installation that still needs a
        /// line.
        /// </summary>
        private Dictionary<Guid, SipSettings> SipSetting = new Dictionary<Guid, SipSettings>();

        /// <summary>
        /// Together with AuthorizedAudioObjects: FillDestinations puts each found audio source into
        /// exactly one of the two lists, depending on the current user's USE right.
        /// </summary>
        private List<AudioObject> UnauthorizedAudioObjects = new List<AudioObject>();
        private List<AudioObject> AuthorizedAudioObjects = new List<AudioObject>();

        /// <summary>
        /// Milliseconds each digit is held. SendDTMFSequence sleeps this long per digit on the
        /// calling thread, so "1234" blocks for about 1.2 seconds.
        /// </summary>
        private const int DTMF_TONE_DURATION = 300;
        /// <summary>
        /// Written as the EventType element of the XML header sent with each recording upload.
        /// </summary>
        private const int AUDIO_SESSION_END = 554;
        private readonly IButtonHelper ButtonHelperInstance;

        private ISoftPhone SoftPhone;
        /// <summary>
        /// Set by SetActualPhoneLine to the calling installation's line just before an outgoing
        /// call is created.
        /// </summary>
        private IPhoneLine ActualPhoneLine;
        /// <summary>
        /// Last registration state reported by any line; it is one value, not per installation.
        /// Accept refuses to dial unless it equals RegistrationSucceeded.
        /// </summary>
        private RegState PhoneLineInformation;
        /// <summary>
        /// The single active call. While it is non-null, new incoming calls are rejected and Accept
        /// will not dial.
        /// </summary>
        private IPhoneCall Call;
        /// <summary>
        /// Describes the active call for status text, DTMF commands and the recording upload; set
        /// on incoming calls and by Accept, cleared when the call ends.
        /// </summary>
        private AudioObject CallAudioObject;
        private AudioQualityEnhancer EchoCancellation;
        private PhoneCallAudioSender PhoneCallAudioSender;
        private PhoneCallAudioReceiver PhoneCallAudioReceiver;
        private WaveStreamRecorder WavRecorder;
        private WaveStreamPlayback RingtonePlayer;
        private WaveStreamPlayback RingbackPlayer;
        /// <summary>
        /// Path of the current recording. StartWavRecording makes a new temp file whenever no
        /// recorder exists, and the upload deletes it afterwards.
        /// </summary>
        private string TemporaryWavFile;
        private AudioMixerMediaHandler OutgoingDataMixer;
        private AudioMixerMediaHandler SpeakerMixer;
        private AudioMixerMediaHandler RecordDataMixer;
        /// <summary>
        /// True from OnIncomingCall until Accept answers or HangUpCall runs; it decides between
        /// answering and rejecting a ringing call.
        /// </summary>
        private bool InComingCall;
        private HookSwitch Hookswitch;
        private AudioObject SelectedCalleeProperty;
        private bool UseEchoCancellation;
        /// <summary>
        /// Retry timer for line creation and registration. Its handler disables it first and turns
        /// it back on only while some line is still not registered.
        /// </summary>
        private System.Timers.Timer RegisterTimer;

        public Phone(IButtonHelper buttonHelper)
        {
            // Used by SendDTMF to run a button action when a command is not sent as DTMF.
            ButtonHelperInstance = buttonHelper;

            // A LicenseException never leaves the constructor; one with ErrorCode 30000 is ignored
            // silently and all others are only logged.
            try
            {
                LicenseManager.Instance.SetLicense("YOUR_VOIP_LICENSE_ID", "YOUR_VOIP_LICENSE_KEY");
            }
            catch (LicenseException le)
            {
                if (le.ErrorCode != 30000)
                {
                    Log.Info("Phone", "Exception during set license of VoIP module:" + le.Message);
                }
            }

            // A new System.Timers.Timer starts disabled; it is armed only by the registration
            // paths below when creating or registering a line fails.
            RegisterTimer = new System.Timers.Timer();
            RegisterTimer.Interval = 15000;
            RegisterTimer.Elapsed += RegisterTimer_Elapsed;
        }

        /// <summary>
        /// Runs on a timer thread in three passes: recreate missing lines, re-register unregistered
        /// ones, then re-arm the timer if any line is still not registered.
        /// </summary>
        void RegisterTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Disabled first so no further tick fires while this pass runs; the later passes
            // decide whether to re-arm it.
            RegisterTimer.Enabled = false;
            // Keys are copied into a new list because Phone_ConnectionStateChanged removes and
            // re-adds SipSetting entries, which would break an enumerator over the dictionary
            // itself.
            foreach (Guid installationID in new List<Guid>(SipSetting.Keys))
            {
                // An enabled installation without a line is sent through the same path as a new
                // connection, which creates, registers and stores a line for it.
                if (!PhoneLine.ContainsKey(installationID) && SipSetting[installationID].Enabled)
                    Phone_ConnectionStateChanged(installationID, ConnectionState.DataConnected);
            }
            foreach (KeyValuePair<Guid, IPhoneLine> kvp in PhoneLine)
            {
                // Only lines whose state is not RegistrationSucceeded are retried, and only while
                // their installation still has enabled settings.
                if (kvp.Value.RegState != RegState.RegistrationSucceeded)
                {
                    if (SipSetting.ContainsKey(kvp.Key) && SipSetting[kvp.Key].Enabled)
                    {
                        try
                        {
                            if (SoftPhone != null)
                            {
                                SoftPhone.RegisterPhoneLine(kvp.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Info("RegisterTimer_Elapsed", "Exception in SIP Module : " + ex);
                            // A failed registration re-arms the timer here, but the final pass
                            // would also re-arm it for any unregistered line.
                            RegisterTimer.Enabled = true;
                        }
                        // The callee list is rebuilt after each retry, because FillDestinations
                        // skips sources that match a registered line's own account.
                        FillDestinations();
                    }
                }
            }

            // Final pass: one unregistered line is enough to keep the 15-second retries going.
            foreach (KeyValuePair<Guid, IPhoneLine> kvp in PhoneLine)
            {
                if (kvp.Value.RegState != RegState.RegistrationSucceeded)
                {
                    RegisterTimer.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns false at once when there are no installations. Only the first installation ID
        /// gets its line here; others get theirs through Phone_ConnectionStateChanged. True means a
        /// line was created and stored, even if its registration did not succeed.
        /// </summary>
        public bool InitializePhone()
        {
            bool bInitialized = false;
            if (InstallationManager.GetInstance().GetInstallationIDs().Count == 0)
                return bInitialized;

            RegisterTimer.Enabled = false;
            // The settings entry is added only when missing, so an existing entry from an earlier
            // connection event is kept.
            if (!SipSetting.ContainsKey(InstallationManager.GetInstance().GetInstallationIDs()[0]))
            {
                SipSetting.Add(InstallationManager.GetInstance().GetInstallationIDs()[0], ConfigurationManager.Conf.GetInstallationSettings(InstallationManager.GetInstance().GetInstallationIDs()[0]).Sip);
            }
            // Both handlers are added with +=, so each call of this method adds one more
            // subscription.
            InstallationManager.GetInstance().ConnectionStateChanged += new Action<Guid, ConnectionState>(Phone_ConnectionStateChanged);
            InstallationManager.GetInstance().HeavyweightEventReceived += new Action<HeavyweightEvent>(Phone_HeavyweightEventReceived);
            SipSettings sip = ConfigurationManager.Conf.GetInstallationSettings(InstallationManager.GetInstance().GetInstallationIDs()[0]).Sip;
            // The second and third arguments span 20 ports starting at SipListenPort, e.g. 5070
            // and 5090.
            SoftPhone = SoftPhoneFactory.CreateSoftPhone(SoftPhoneFactory.GetLocalIP(), sip.SipListenPort, sip.SipListenPort + 20, null);
            if (SoftPhone != null)
            {
                SoftPhone.IncomingCall += new EventHandler<VoIPEventArgs<IPhoneCall>>(OnIncomingCall);
                if (sip.Enabled)
                {
                    IPhoneLine phoneLine = null;
                    try
                    {
                        // LoginID is passed as both register name and user name, and sip.Proxy on
                        // port 5060 is the domain server; only the proxy variant also passes
                        // OutboundProxy.
                        if (sip.UseProxy)
                        {
                            phoneLine = SoftPhone.CreatePhoneLine(new SIPAccount(true, sip.DisplayName, sip.LoginID, sip.LoginID, sip.Password, sip.Proxy, 5060, sip.OutboundProxy));
                        }
                        else
                        {
                            phoneLine = SoftPhone.CreatePhoneLine(new SIPAccount(true, sip.DisplayName, sip.LoginID, sip.LoginID, sip.Password, sip.Proxy, 5060));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Info("InitializePhone", "Cannot create phone line:" + ex.Message);
                        Log.Info("InitializePhone", "Will try it in 15 seconds again to create the phone line.");
                        Log.Info("InitializePhone", String.Format("User: {0} SIP Server: {1}", sip.LoginID, sip.Proxy));
                        RegisterTimer.Enabled = true;
                    }

                    if (phoneLine != null)
                    {
                        try
                        {
                            SoftPhone.RegisterPhoneLine(phoneLine);
                            // The state is read right after RegisterPhoneLine, and anything other
                            // than success leaves the timer to retry.
                            if (phoneLine.RegState != RegState.RegistrationSucceeded)
                            {
                                RegisterTimer.Enabled = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Info("InitializePhone", "Exception in SIP Module : " + ex);
                            RegisterTimer.Enabled = true;
                        }
                        // Any stored line for this installation is replaced by the new one.
                        if (!PhoneLine.ContainsKey(InstallationManager.GetInstance().GetInstallationIDs()[0]))
                            PhoneLine.Add(InstallationManager.GetInstance().GetInstallationIDs()[0], phoneLine);
                        else
                        {
                            PhoneLine.Remove(InstallationManager.GetInstance().GetInstallationIDs()[0]);
                            PhoneLine.Add(InstallationManager.GetInstance().GetInstallationIDs()[0], phoneLine);
                        }
                        phoneLine.RegistrationStateChanged += new EventHandler<RegistrationStateChangedArgs>(PhoneLineStateChanged);
                        FillDestinations();
                        // Read by InitAudio below, so echo cancellation is used only when a line
                        // was created on this path.
                        UseEchoCancellation = sip.UseEchoNoiceCancellation;
                        bInitialized = true;
                    }
                }
            }

            // Picks the first device whose ProductName contains the configured text, e.g. "USB"
            // matches "USB Headset". A null setting or no match keeps the default device.
            foreach (var device in Microphone.GetDevices())
            {
                if (sip.AudioInputDevice == null)
                    break;

                if (device.ProductName.Contains(sip.AudioInputDevice))
                {
                    Mic = Microphone.GetDevice(device);
                    break;
                }
            }

            foreach (var device in Speaker.GetDevices())
            {
                if (sip.AudioOutputDevice == null)
                    break;

                if (device.ProductName.Contains(sip.AudioOutputDevice))
                {
                    Speakers = Speaker.GetDevice(device);
                    break;
                }
            }

            // InitAudio must follow device selection, because it wires Mic and Speakers into the
            // graph and uses Speakers as the echo reference.
            InitAudio();
            InitEutectics();
            return bInitialized;
        }

        /// <summary>
        /// Unregisters every line before clearing the dictionaries, since the clear drops the only
        /// references to them. With SipSetting empty, the retry timer has nothing left to recreate.
        /// </summary>
        public void UnInitializePhone()
        {
            foreach (IPhoneLine phoneLine in PhoneLine.Values)
            {
                if (SoftPhone != null)
                {
                    SoftPhone.UnregisterPhoneLine(phoneLine);
                }
            }
            SipSetting.Clear();
            PhoneLine.Clear();
            if (SoftPhone != null)
            {
                SoftPhone.Close();
            }

            if (Hookswitch != null)
                Hookswitch.Close();
        }

        /// <summary>
        /// When called off the dispatcher thread this re-invokes itself there through DelegateUtils
        /// and returns, so the hook switch is always created and opened on that thread.
        /// </summary>
        void InitEutectics()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(InitEutectics));
                return;
            }

            Hookswitch = new EutecticsWrapper();
            // After a failed Init, Hookswitch stays non-null but unopened, and UnInitializePhone
            // still calls Close on it. A failed Open adds no handler and logs nothing.
            if (!Hookswitch.Init())
            {
                Log.Info("InitEutectics", "Hookswitch.Init failed, no Eutectics available");
                return;
            }

            if (Hookswitch.Open())
            {
                Hookswitch.HookSwitchEvent += HookSwitchEvent;
            }
        }

        /// <summary>
        /// Builds the audio graph: Mic, optionally through EchoCancellation, feeds
        /// OutgoingDataMixer, which feeds the call sender and RecordDataMixer. The call receiver
        /// feeds SpeakerMixer and RecordDataMixer, and both ring players feed SpeakerMixer, which
        /// drives Speakers. RecordDataMixer therefore mixes both directions of a call.
        /// </summary>
        private void InitAudio()
        {
            OutgoingDataMixer = new AudioMixerMediaHandler();
            SpeakerMixer = new AudioMixerMediaHandler();
            RecordDataMixer = new AudioMixerMediaHandler();
            PhoneCallAudioSender = new PhoneCallAudioSender();
            PhoneCallAudioReceiver = new PhoneCallAudioReceiver();

            if (UseEchoCancellation)
            {
                try
                {
                    // The enhancer uses the speaker output as its echo reference. On any failure
                    // it is set to null, and the microphone is then wired straight to
                    // OutgoingDataMixer below.
                    EchoCancellation = new AudioQualityEnhancer();
                    EchoCancellation.SetEchoSource(Speakers);
                    AudioConnector.Connect(EchoCancellation, OutgoingDataMixer);
                }
                catch (Exception ex)
                {
                    EchoCancellation = null;
                    Log.Warn("InitAudio", ex.GetType().Name + " enabling echo cancellation: " + ex.Message + " at " + ex.Source);
                }
            }

            // The streams come from embedded resources and are null when the resource name is not
            // found.
            Stream ringbackStream = LoadRingbackStream();
            Stream ringtoneStream = LoadRingtoneStream();
            if (ringbackStream != null)
            {
                RingtonePlayer = new WaveStreamPlayback(ringtoneStream, true, false);
            }
            if (ringtoneStream != null)
            {
                RingbackPlayer = new WaveStreamPlayback(ringbackStream, true, false);
            }

            // Establish connections
            AudioConnector.Connect(OutgoingDataMixer, PhoneCallAudioSender);
            // Outgoing audio also goes to the record mixer, so recordings include the local side.
            AudioConnector.Connect(OutgoingDataMixer, RecordDataMixer);

            if (Mic != null)
            {
                if (EchoCancellation != null)
                    AudioConnector.Connect(Mic, EchoCancellation);
                else
                    AudioConnector.Connect(Mic, OutgoingDataMixer);
            }

            AudioConnector.Connect(PhoneCallAudioReceiver, SpeakerMixer);
            AudioConnector.Connect(PhoneCallAudioReceiver, RecordDataMixer);

            AudioConnector.Connect(RingtonePlayer, SpeakerMixer);
            AudioConnector.Connect(RingbackPlayer, SpeakerMixer);

            if (Speakers != null)
            {
                AudioConnector.Connect(SpeakerMixer, Speakers);
            }

            // Devices are started only if Initialized; otherwise StatusText asks the user to check
            // them. The speaker check runs last, so its message replaces the microphone one when
            // both fail.
            if (Mic != null)
            {
                if (Mic.Initialized)
                    Mic.Start();
                else
                    StatusText = Resource1.SIP_CheckMic;
            }
            if (Speakers != null)
            {
                if (Speakers.Initialized)
                    Speakers.Start();
                else
                    StatusText = Resource1.SIP_CheckSpeaker;
            }
        }

        /// <summary>
        /// The resource name must match the manifest name of the embedded ringback WAV exactly.
        /// </summary>
        Stream LoadRingbackStream()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            return asm.GetManifestResourceStream("SolneDor.Controls.SIP.Sound.ringback.wav");
        }

        Stream LoadRingtoneStream()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            return asm.GetManifestResourceStream("SolneDor.Controls.SIP.Sound.ring.wav");
        }

        /// <summary>
        /// Expects CallAudioObject to be set. The first start after a stop creates a new temp file,
        /// a recorder on it and its link from RecordDataMixer; the path goes into AudioFileName so
        /// the upload knows which file to send.
        /// </summary>
        private void StartWavRecording()
        {
            if (WavRecorder == null)
            {
                TemporaryWavFile = System.IO.Path.GetTempFileName();
                WavRecorder = new WaveStreamRecorder(TemporaryWavFile);
                AudioConnector.Connect(RecordDataMixer, WavRecorder);
            }

            CallAudioObject.AudioFileName = TemporaryWavFile;
            WavRecorder.Start();
        }

        /// <summary>
        /// Stops, unlinks and disposes the recorder and clears the field, so the next call records
        /// into a new file. Without an active recorder it does nothing.
        /// </summary>
        private void StopWavRecording()
        {
            if (WavRecorder == null)
                return;

            WavRecorder.Stop();
            AudioConnector.Disconnect(RecordDataMixer, WavRecorder);
            WavRecorder.Dispose();
            WavRecorder = null;
        }

        /// <summary>
        /// Runs on a Task started when a call completes. It waits five seconds, finds the
        /// CameraManagement entity behind the call's audio server and its host through
        /// LocateService, sends two framed headers and the WAV bytes over TCP, then deletes the
        /// file.
        /// </summary>
        void SendAudioDataThread(AudioObject call)
        {
            string logPrefix = "SendAudioDataThread";
            Error error;
            TcpClient client = null;
            FileStream fileStream = null;
            try
            {
                Thread.Sleep(5000);
                int read;
                byte[] messageHeaderBuffer = new byte[12];
                byte[] buffer = new byte[10000];

                // Incoming calls from unknown callers have no audio server, and this returns
                // before doing anything else.
                if (call.AudioServer == null)
                    return;

                MethodResult<CameraManagement> cmResult = InstallationManager.GetInstance().GetInstallation(call.InstallationID).EntityAgent.GetHeavyweightEntityByID<CameraManagement>(call.AudioServer.REID);
                error = cmResult.Result;
                if (error != Error.OK)
                {
                    Log.Error(logPrefix, " Send audio data: could not find CM " + call.AudioServer.Name + " Error: " + error);
                    return;
                }
                if (cmResult.ReturnValue == null)
                {
                    Log.Error(logPrefix, " Send audio data: RE is not a CM");
                    return;
                }
                MethodResult<LocateServiceResult> serviceResult = InstallationManager.GetInstance().GetInstallation(call.InstallationID).EntityAgent.LocateService(cmResult.ReturnValue.ID);
                error = serviceResult.Result;
                if (error != Error.OK)
                {
                    Log.Error(logPrefix, " Send audio data: could not locate CM " + cmResult.ReturnValue.Name + " Error: " + error);
                    return;
                }
                string host = serviceResult.ReturnValue.ServiceHost;
                // The host comes from service location and the port from the entity's
                // SIPMessagePort setting.
                int port = cmResult.ReturnValue.SIPMessagePort;

                AudioHeader header = new AudioHeader();
                header.AudioType = AudioHeader.AUDIO_FRAME_SUB_TYPE.AUDIO_WAV;
                header.Time = TimeConversion.DateTimeToLong(call.StartTime);

                string caller, callee;
                // Outgoing calls make the local login the caller and the audio server's SIP
                // address the callee; incoming calls reverse this. The local display name falls
                // back to LoginID when DisplayName is empty.
                if (call.Outgoing)
                {
                    caller = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    header.CallerID = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    if (ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.DisplayName != string.Empty)
                    {
                        header.CallerDisplayName = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.DisplayName;
                    }
                    else
                    {
                        header.CallerDisplayName = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    }

                    callee = call.AudioServer.SIPAddress;
                    header.CalleeID = call.AudioServer.SIPAddress;
                    header.CalleeDisplayName = call.AudioServer.Name;
                }
                else
                {
                    caller = call.AudioServer.SIPAddress;
                    header.CallerID = call.AudioServer.SIPAddress;
                    header.CallerDisplayName = call.AudioServer.Name;

                    callee = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    header.CalleeID = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    if (ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.DisplayName != string.Empty)
                    {
                        header.CalleeDisplayName = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.DisplayName;
                    }
                    else
                    {
                        header.CalleeDisplayName = ConfigurationManager.Conf.GetInstallationSettings(call.InstallationID).Sip.LoginID;
                    }
                }

                // The XML header carries the same StartTime value as AudioHeader.Time.
                string msg = CreateSipHeader(AUDIO_SESSION_END, caller, callee, TimeConversion.DateTimeToLong(call.StartTime));
                Log.Debug(logPrefix, " SIP Header has following content: " + msg);
                byte[] sipHeader = StringUtils.StringToByteArrayUTF8(msg);
                byte[] audioHeader = header.SaveToByteArray();

                fileStream = new FileStream(call.AudioFileName, FileMode.Open, FileAccess.Read);

                // E.g. an audio header of 100 bytes and a 32000-byte WAV give 8 + 100 + 32000 =
                // 32108.
                int messageLength = 8 + audioHeader.Length + (int)fileStream.Length; // 8 = Two ints in audio header for length and datatype
                client = new TcpClient(host, port);
                NetworkStream stream = client.GetStream();
                Log.Info(logPrefix, " Connected to CM: " + host + ":" + port.ToString());

                // Frame layout: a 12-byte prefix of marker, SIP header length and total length,
                // then the SIP header; next an 8-byte prefix of marker and audio header length,
                // then the audio header; then the raw file bytes. bufferPosition is set explicitly
                // before each PutInt4 to place each int at its offset.
                int bufferPosition = 0;
                ByteArraySerializer.PutInt4(ref messageHeaderBuffer, ref bufferPosition, -1599029040);
                bufferPosition = 4;
                ByteArraySerializer.PutInt4(ref messageHeaderBuffer, ref bufferPosition, sipHeader.Length);
                bufferPosition = 8;
                ByteArraySerializer.PutInt4(ref messageHeaderBuffer, ref bufferPosition, messageLength);
                stream.Write(messageHeaderBuffer, 0, 12);
                stream.Write(sipHeader, 0, sipHeader.Length);

                bufferPosition = 0;
                ByteArraySerializer.PutInt4(ref messageHeaderBuffer, ref bufferPosition, -1599029040);
                bufferPosition = 4;
                ByteArraySerializer.PutInt4(ref messageHeaderBuffer, ref bufferPosition, audioHeader.Length);
                // Only the first 8 bytes are sent, so the stale total-length int still in the
                // buffer is not written again.
                stream.Write(messageHeaderBuffer, 0, 8);
                stream.Write(audioHeader, 0, audioHeader.Length);

                Log.Debug(logPrefix, "SIP: Sent SIP header and audio header CM: " + host + ":" + port.ToString());
                // Reads 10000-byte chunks and stops after the first short read. A 25000-byte file
                // goes out as 10000, 10000 and 5000; a file of exactly 20000 bytes ends with a
                // read of 0 that writes nothing.
                do
                {
                    read = fileStream.Read(buffer, 0, 10000);
                    stream.Write(buffer, 0, read);
                }
                while (read == 10000);
                Log.Info(logPrefix, " Sent audio data CM: " + host + ":" + port.ToString());
                fileStream.Close();
                fileStream = null;
                client.Close();
                client = null;
            }
            catch (Exception ex)
            {
                Log.Error(logPrefix, " " + "Exception sending audioData: " + ex.Message);
            }
            // Closes whatever is still open after an exception; on success both fields were
            // already set to null.
            if (fileStream != null)
                fileStream.Close();
            if (client != null)
                client.Close();

            Log.Info(logPrefix, " Sent audio data to CM finished.");
            // Any error while deleting the file is ignored.
            try
            {
                File.Delete(call.AudioFileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Produces an XML fragment without a declaration: a SIPMessage root with xsi and xsd
        /// namespace declarations and the children EventType, Caller, Callee and Time in that
        /// order. Flush is required before reading the builder, because the writer buffers its
        /// output.
        /// </summary>
        private string CreateSipHeader(int eventType, string caller, string callee, long time)
        {
            XmlWriterSettings xmlSetting = new XmlWriterSettings();
            xmlSetting.OmitXmlDeclaration = true;
            xmlSetting.Encoding = Encoding.UTF8;

            StringBuilder builder = new StringBuilder();
            XmlWriter xmlWriter = XmlWriter.Create(builder, xmlSetting);
            xmlWriter.WriteStartElement("SIPMessage");
            xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            xmlWriter.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
            xmlWriter.WriteElementString("EventType", eventType.ToString());
            xmlWriter.WriteElementString("Caller", caller);
            xmlWriter.WriteElementString("Callee", callee);
            xmlWriter.WriteElementString("Time", time.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            return builder.ToString();
        }

        /// <summary>
        /// On-hook hangs up. Off-hook calls Accept with SelectedCallee in either case; Accept
        /// answers a ringing incoming call whatever the argument is, and otherwise dials the
        /// selected callee if one is set.
        /// </summary>
        private void HookSwitchEvent(bool hookSwitchOn)
        {
            if (hookSwitchOn)
            {
                HangUpCall();
            }
            else
            {
                if (InComingCall)
                    Accept(SelectedCallee);
                else if (SelectedCallee != null)
                    Accept(SelectedCallee);
            }
        }

        /// <summary>
        /// Recreation of an audio-source entity rebuilds the callee lists. A content change does so
        /// only if the source ID matches a known server or source and is an audio-source type. A
        /// heartbeat removes matching entries through CheckDestinations.
        /// </summary>
        private void Phone_HeavyweightEventReceived(HeavyweightEvent heavywheigtEvent)
        {
            if (heavywheigtEvent.Type == EventType.REOBJECT_RECREATION)
            {
                EntityType type = InstallationManager.GetInstance().GetInstallation(heavywheigtEvent.InstallationID).EntityAgent.GetEntityTypeOfEventSource(heavywheigtEvent.SourceID);
                if (InstallationManager.GetInstance().GetInstallation(heavywheigtEvent.InstallationID).EntityAgent.IsEqualOrSubtypeOf(EntityType.RE_AUDIO_SOURCE, type))
                {
                    FillDestinations();
                }
                return;
            }
            if (heavywheigtEvent.Type == EventType.REOBJECT_CONTENT_CHANGED)
            {
                bool find = false;
                // Matching checks both the server ID and the source ID, so a change to either
                // rebuilds the lists.
                if (AuthorizedAudioObjects.FindAll(audio => audio.AudioServer.ID == heavywheigtEvent.SourceID || audio.AudioSource.ID == heavywheigtEvent.SourceID).Count > 0)
                {
                    find = true;
                }
                if (UnauthorizedAudioObjects.FindAll(audio => audio.AudioServer.ID == heavywheigtEvent.SourceID || audio.AudioSource.ID == heavywheigtEvent.SourceID).Count > 0)
                {
                    find = true;
                }

                if (find)
                {
                    EntityType type = InstallationManager.GetInstance().GetInstallation(heavywheigtEvent.InstallationID).EntityAgent.GetEntityTypeOfEventSource(heavywheigtEvent.SourceID);
                    if (InstallationManager.GetInstance().GetInstallation(heavywheigtEvent.InstallationID).EntityAgent.IsEqualOrSubtypeOf(EntityType.RE_AUDIO_SOURCE, type))
                    {
                        FillDestinations();
                    }
                }
                return;
            }
            if (heavywheigtEvent.Type == EventType.OBJECT_HEARTBEAT)
            {
                CheckDestinations(heavywheigtEvent.SourceID);
            }
        }

        /// <summary>
        /// Keeps the latest state in the single shared PhoneLineInformation, shows its name as
        /// status, and raises StatusChange with Completed as a refresh signal.
        /// </summary>
        private void PhoneLineStateChanged(object sender, RegistrationStateChangedArgs e)
        {
            PhoneLineInformation = e.State;

            StatusText = e.State.ToString();
            if (StatusChange != null)
                StatusChange(CallState.Completed);
        }

        private void OnIncomingCall(object sender, VoIPEventArgs<IPhoneCall> e)
        {
            // Only one call at a time: a new incoming call is rejected while Call is set.
            if (Call != null)
            {
                e.Item.Reject();
                return;
            }
            Call = e.Item;
            // StatusChange is raised before StatusText is updated below, so listeners still read
            // the previous text.
            if (StatusChange != null)
                StatusChange(CallState.Ringing);
            AudioServerEntity audioServer = null;
            AudioSourceEntity audioSource = null;
            Guid installationID = Guid.Empty;
            // The caller is looked up only among authorized objects, by audio server SIP address.
            // Without a match the object has null server and source and Guid.Empty, and on
            // completion no upload is started because AudioSource is null.
            foreach (AudioObject audio in AuthorizedAudioObjects)
            {
                if (audio.AudioServer.SIPAddress == Call.DialInfo.CallerID)
                {
                    installationID = audio.InstallationID;
                    audioServer = audio.AudioServer;
                    audioSource = audio.AudioSource;
                    break;
                }
            }
            CallAudioObject = new AudioObject(audioServer, audioSource, installationID);

            StatusText = String.Format(Resource1.SIP_IncommingCall, CallAudioObject);
            WireUpCallEvents(Call);
            InComingCall = true;
        }

        /// <summary>
        /// Each call adds one more subscription, so it must run once per call object.
        /// </summary>
        private void WireUpCallEvents(IPhoneCall call)
        {
            call.CallStateChanged += new EventHandler<CallStateChangedArgs>(Call_CallStateChanged);
        }

        private void WireDownCallEvents(IPhoneCall call)
        {
            if (call != null)
            {
                // A new delegate instance removes the earlier one, because delegate equality
                // compares target and method.
                call.CallStateChanged -= new EventHandler<CallStateChangedArgs>(Call_CallStateChanged);
            }
        }

        /// <summary>
        /// Stops ringback unless an outgoing call is still ringing. Both checks run on every state
        /// change before either player may be started again.
        /// </summary>
        private void CheckStopRingback()
        {
            bool stop = true;
            if (Call != null && !Call.IsIncoming && CallStateEx.IsRinging(Call.CallState))
                stop = false;

            if (stop)
                RingbackPlayer.Stop();
        }

        /// <summary>
        /// The mirror check for the ringtone: it keeps playing only while an incoming call is
        /// ringing.
        /// </summary>
        private void CheckStopRingtone()
        {
            bool stop = true;
            if (Call != null && Call.IsIncoming && CallStateEx.IsRinging(Call.CallState))
                stop = false;

            if (stop)
                RingtonePlayer.Stop();
        }

        /// <summary>
        /// Forwards the raw state first, then handles ringing and returns. Answered attaches audio,
        /// starts the clock and recording and sends the start DTMF. Completed stops recording,
        /// sends the stop DTMF, uploads in the background and resets. Error and NoCallEstablished
        /// only reset state.
        /// </summary>
        private void Call_CallStateChanged(object sender, CallStateChangedArgs e)
        {
            if (StatusChange != null)
                StatusChange(e.State);

            CheckStopRingback();
            CheckStopRingtone();
            if (CallStateEx.IsRinging(e.State))
            {
                if (Call.IsIncoming)
                {
                    if (RingtonePlayer != null)
                    {
                        RingtonePlayer.Start();
                    }
                }
                else
                {
                    if (RingbackPlayer != null)
                    {
                        RingbackPlayer.Start();
                    }
                }

                return;
            }

            switch (e.State)
            {
                case (CallState.BeingTransfered):
                    break;
                // CallFailed sets its text and raises StatusChange again, but leaves Call and
                // CallAudioObject as they are.
                case (CallState.CallFailed):
                    StatusText = Resource1.SIP_ConnectionFailed;
                    if (StatusChange != null)
                        StatusChange(CallState.CallFailed);
                    return;
                case (CallState.JoinAway):
                    break;
                case (CallState.JoiningMainCall):
                    break;
                case (CallState.LineBusy):
                    break;
                case (CallState.Answered):
                    PhoneCallAudioReceiver.AttachToCall(Call);
                    PhoneCallAudioSender.AttachToCall(Call);
                    CallAudioObject.StartTime = DateTime.Now;
                    StatusText = string.Format(Resource1.SIP_ConnectedWith, CallAudioObject);
                    // The start command's DTMF is sent before StartWavRecording, and at 300 ms per
                    // digit those first seconds of the call are not recorded.
                    if (CallAudioObject.Outgoing)
                    {
                        if (CallAudioObject.AudioSource.StartCommand.Enabled)
                            SendDTMFSequence(CallAudioObject.AudioSource.StartCommand.DTMFSequence);
                    }
                    StartWavRecording();
                    if (StatusChange != null)
                        StatusChange(e.State);
                    break;
                case (CallState.Completed):
                    // StopTime is set before the recorder stops, and the upload later reads the
                    // file named in AudioFileName.
                    CallAudioObject.StopTime = DateTime.Now;
                    StopWavRecording();
                    if (CallAudioObject.AudioSource != null)
                    {
                        if (CallAudioObject.AudioSource.StopCommand.Enabled)
                            SendDTMFSequence(CallAudioObject.AudioSource.StopCommand.DTMFSequence);

                        // A separate AudioObject built from CallAudioObject is handed to the task,
                        // because CallAudioObject is set to null a few lines below while the task
                        // waits five seconds.
                        AudioObject call = new AudioObject(CallAudioObject);

                        Task a = new Task(() =>
                        {
                            SendAudioDataThread(call);
                        });
                        a.Start();
                    }

                    PhoneCallAudioReceiver.Detach();
                    PhoneCallAudioSender.Detach();
                    WireDownCallEvents(sender as IPhoneCall);
                    Call = null;
                    CallAudioObject = null;
                    StatusText = Resource1.SIP_Ready;
                    if (StatusChange != null)
                        StatusChange(e.State);
                    break;
                case (CallState.Error):
                    // Unlike Completed, the audio sender and receiver stay attached here, and
                    // StatusText is left unchanged.
                    WireDownCallEvents(sender as IPhoneCall);
                    Call = null;
                    CallAudioObject = null;
                    break;
                case (CallState.NoCallEstablished):
                    Call = null;
                    CallAudioObject = null;
                    StatusText = Resource1.SIP_Ready;
                    if (StatusChange != null)
                        StatusChange(e.State);
                    break;
            }
        }

        /// <summary>
        /// On a lost connection the installation's line is unregistered and dropped. This handler
        /// also unsubscribes from heavyweight events for all installations, not only this one. On a
        /// new or restored connection the subscription is made again, and a fresh line is registered
        /// and replaces any old one, which is unregistered only after the new line exists.
        /// </summary>
        private void Phone_ConnectionStateChanged(Guid installationID, ConnectionState connectionState)
        {
            // Removing the settings entry keeps the retry timer from recreating the line for this
            // installation.
            if (connectionState == ConnectionState.DataConnectError || connectionState == ConnectionState.ConnectionFailed)
            {
                if (SipSetting.ContainsKey(installationID))
                {
                    SipSetting.Remove(installationID);
                }

                IPhoneLine phoneLine;
                if (PhoneLine.ContainsKey(installationID) && PhoneLine.TryGetValue(installationID, out phoneLine))
                {
                    if (phoneLine != null)
                    {
                        if (SoftPhone != null)
                        {
                            SoftPhone.UnregisterPhoneLine(phoneLine);
                        }
                        PhoneLine.Remove(installationID);
                    }
                }

                // The lists are rebuilt so callees that depended on the removed line are
                // re-evaluated.
                FillDestinations();

                InstallationManager.GetInstance().HeavyweightEventReceived -= new Action<HeavyweightEvent>(Phone_HeavyweightEventReceived);
            }
            else if (connectionState == ConnectionState.DataReConnected || connectionState == ConnectionState.DataConnected)
            {
                // Fresh settings are read on every connect. When SIP is disabled, no line is
                // built, but the event subscription and the callee rebuild below still happen.
                SipSettings sip = ConfigurationManager.Conf.GetInstallationSettings(installationID).Sip;

                if (sip.Enabled)
                {
                    if (SipSetting.ContainsKey(installationID))
                    {
                        SipSetting.Remove(installationID);
                    }
                    SipSetting.Add(installationID, sip);
                    IPhoneLine phoneLine = null;

                    if (SoftPhone != null)
                    {
                        try
                        {
                            if (sip.UseProxy)
                            {
                                phoneLine = SoftPhone.CreatePhoneLine(new SIPAccount(true, sip.DisplayName, sip.LoginID, sip.LoginID, sip.Password, sip.Proxy, 5060, sip.OutboundProxy));
                            }
                            else
                            {
                                phoneLine = SoftPhone.CreatePhoneLine(new SIPAccount(true, sip.DisplayName, sip.LoginID, sip.LoginID, sip.Password, sip.Proxy, 5060));

                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Info("Phone_ConnectionStateChanged", "Cannot create phone line:" + ex.Message);
                            Log.Info("Phone_ConnectionStateChanged", "Will try it in 15 seconds again to create the phone line.");
                            Log.Info("Phone_ConnectionStateChanged", String.Format("User: {0} SIP Server: {1}", sip.LoginID, sip.Proxy));
                            RegisterTimer.Enabled = true;
                        }

                        if (phoneLine != null)
                        {
                            // The state handler is attached before registration here, unlike in
                            // InitializePhone where it is attached afterwards.
                            phoneLine.RegistrationStateChanged += new EventHandler<RegistrationStateChangedArgs>(PhoneLineStateChanged);
                            try
                            {
                                SoftPhone.RegisterPhoneLine(phoneLine);
                                if (phoneLine.RegState != RegState.RegistrationSucceeded)
                                {
                                    RegisterTimer.Enabled = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Info("InitiaPhone_ConnectionStateChangedlizePhone", "Exception in SIP Module : " + ex);
                                RegisterTimer.Enabled = true;
                            }

                            IPhoneLine oldPhoneLine;
                            // The old line is unregistered only after the new one has been created
                            // and registered; the new line then takes its key.
                            if (PhoneLine.ContainsKey(installationID) && PhoneLine.TryGetValue(installationID, out oldPhoneLine) && oldPhoneLine != null)
                            {
                                SoftPhone.UnregisterPhoneLine(oldPhoneLine);
                                PhoneLine.Remove(installationID);
                            }
                            PhoneLine.Add(installationID, phoneLine);
                        }
                    }
                }
                // Removing before adding keeps exactly one subscription, however many reconnects
                // occur; removing a handler that is not attached does nothing.
                InstallationManager.GetInstance().HeavyweightEventReceived -= new Action<HeavyweightEvent>(Phone_HeavyweightEventReceived);
                InstallationManager.GetInstance().HeavyweightEventReceived += new Action<HeavyweightEvent>(Phone_HeavyweightEventReceived);
                FillDestinations();
            }
        }

        /// <summary>
        /// Clears both lists and their right-change subscriptions, then walks every installation
        /// with SIP enabled. Audio sources whose parent server is missing, failed or disabled are
        /// skipped. Each remaining source becomes one AudioObject in the authorized or unauthorized
        /// list, and CalleesChanged is raised once at the end.
        /// </summary>
        private void FillDestinations()
        {
            List<Guid> installationIDs = InstallationManager.GetInstance().GetInstallationIDs();
            ClearDestinations();
            foreach (Guid installationID in installationIDs)
            {
                if (ConfigurationManager.Conf.GetInstallationSettings(installationID).Sip.Enabled)
                {
                    IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
                    AuthorizationAgent authAgent = InstallationManager.GetInstance().GetInstallation(installationID).AuthAgent;
                    MethodResult<List<AudioSourceEntity>> result = entityAgent.GetHeavyweightEntitiesByType<AudioSourceEntity>(EntityType.RE_AUDIO_SOURCE);
                    if (result != null && result.Result == Error.OK)
                    {
                        foreach (AudioSourceEntity audioSource in result.ReturnValue)
                        {
                            MethodResult<AudioServerEntity> audioServerResult = audioSource.GetHeavyweightParent<AudioServerEntity>();
                            if (audioServerResult == null || audioServerResult.Result != Error.OK || audioServerResult.ReturnValue == null || !audioServerResult.ReturnValue.Enabled)
                                continue;

                            SipSettings sip = ConfigurationManager.Conf.GetInstallationSettings(installationID).Sip;
                            bool bSkip = false;
                            // Skips a source whose server SIP address equals the user name of this
                            // installation's own line on the same proxy, so the local account
                            // never lists itself as a callee.
                            foreach (KeyValuePair<Guid, IPhoneLine> kvp in PhoneLine)
                            {
                                if (kvp.Key.Equals(installationID) && kvp.Value.SIPAccount.UserName == audioServerResult.ReturnValue.SIPAddress && kvp.Value.SIPAccount.DomainServerHost == sip.Proxy)
                                {
                                    bSkip = true;
                                    break;
                                }
                            }
                            if (!bSkip)
                            {
                                AudioObject audioObject = new AudioObject(audioServerResult.ReturnValue, audioSource, installationID, sip.Proxy, sip.OutboundProxy);

                                // A null result or a false value both put the object in the
                                // unauthorized list.
                                MethodResult<bool> isAuthResult = authAgent.IsUserAuthorizedForAny(authAgent.CurrentUserID, audioSource.ID, new RightType[] { RightType.USE });
                                if (isAuthResult != null && isAuthResult.ReturnValue)
                                {
                                    AuthorizedAudioObjects.Add(audioObject);
                                }
                                else
                                {
                                    UnauthorizedAudioObjects.Add(audioObject);
                                }

                                // Any later right change on the server or the source calls
                                // RightChanged, which rebuilds everything; ClearDestinations
                                // removes these handlers at the start of the next rebuild.
                                InstallationManager.GetLightweightEntity(installationID, audioServerResult.ReturnValue.ID).RightChanged += new Action<Guid, long>(RightChanged);
                                InstallationManager.GetLightweightEntity(installationID, audioSource.ID).RightChanged += new Action<Guid, long>(RightChanged);
                            }
                        }
                    }
                }
            }
            if (CalleesChanged != null)
                CalleesChanged();
        }

        /// <summary>
        /// Removes every entry whose server or source ID equals entityID from both lists, e.g. a
        /// heartbeat from a server with two sources removes both. CalleesChanged fires only if
        /// something was removed.
        /// </summary>
        private void CheckDestinations(long entityID)
        {
            bool changed = false;
            List<AudioObject> audioObjects = AuthorizedAudioObjects.FindAll(audio => audio.AudioServer.ID == entityID || audio.AudioSource.ID == entityID);
            foreach (AudioObject audioObject in audioObjects)
            {
                AuthorizedAudioObjects.Remove(audioObject);
            }
            if (audioObjects.Count > 0)
            {
                changed = true;
            }
            audioObjects = UnauthorizedAudioObjects.FindAll(audio => audio.AudioServer.ID == entityID || audio.AudioSource.ID == entityID);
            foreach (AudioObject audioObject in audioObjects)
            {
                UnauthorizedAudioObjects.Remove(audioObject);
            }
            if (audioObjects.Count > 0)
            {
                changed = true;
            }
            if (changed && CalleesChanged != null)
                CalleesChanged();
        }

        /// <summary>
        /// The arguments are ignored; any right change rebuilds the whole list through
        /// FillDestinations.
        /// </summary>
        private void RightChanged(Guid arg1, long arg2)
        {
            FillDestinations();
        }

        /// <summary>
        /// Detaches RightChanged from the lightweight entities of every listed object in each known
        /// installation before both lists are emptied. Failed lookups are ignored so one missing
        /// entity does not stop the rest.
        /// </summary>
        private void ClearDestinations()
        {
            foreach (Guid instID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                List<AudioObject> audioObjects = AuthorizedAudioObjects.FindAll(audio => audio.InstallationID == instID);
                foreach (AudioObject audioObject in audioObjects)
                {
                    try
                    {
                        InstallationManager.GetLightweightEntity(instID, audioObject.AudioServer.ID).RightChanged -= new Action<Guid, long>(RightChanged);
                        InstallationManager.GetLightweightEntity(instID, audioObject.AudioSource.ID).RightChanged -= new Action<Guid, long>(RightChanged);
                    }
                    catch
                    {
                        //this is ok.
                    }
                }
                audioObjects = UnauthorizedAudioObjects.FindAll(audio => audio.InstallationID == instID);
                foreach (AudioObject audioObject in audioObjects)
                {
                    try
                    {
                        InstallationManager.GetLightweightEntity(instID, audioObject.AudioServer.ID).RightChanged -= new Action<Guid, long>(RightChanged);
                        InstallationManager.GetLightweightEntity(instID, audioObject.AudioSource.ID).RightChanged -= new Action<Guid, long>(RightChanged);
                    }
                    catch
                    {
                        //this is ok.
                    }
                }
            }
            AuthorizedAudioObjects.Clear();
            UnauthorizedAudioObjects.Clear();
        }

        /// <summary>
        /// A ringing incoming call is rejected and anything else is hung up. Call and InComingCall
        /// are cleared at once, without waiting for the Completed event; CallAudioObject is left
        /// for that handler.
        /// </summary>
        public void HangUpCall()
        {
            if (Call != null)
            {
                if (InComingCall && Call.CallState == CallState.Ringing)
                {
                    Call.Reject();
                }
                else
                {
                    Call.HangUp();
                }
                InComingCall = false;
                Call = null;
            }
        }

        /// <summary>
        /// Either answers a ringing incoming call or dials callee. Dialing needs no active call, a
        /// line for the callee's installation, a non-empty server SIP address and a successful last
        /// registration; if any of these fails it returns silently.
        /// </summary>
        public void Accept(AudioObject callee)
        {
            if (Call != null && InComingCall && Call.CallState == CallState.Ringing)
            {
                InComingCall = false;
                Call.Answer();
            }
            else
            {
                if (Call == null && callee != null)
                {
                    if (!SetActualPhoneLine(callee.InstallationID))
                        return;

                    if (string.IsNullOrEmpty(callee.AudioServer.SIPAddress))
                        return;

                    if (this.PhoneLineInformation != RegState.RegistrationSucceeded)
                        return;

                    if (SoftPhone != null)
                    {
                        Call = SoftPhone.CreateCallObject(ActualPhoneLine, callee.AudioServer.SIPAddress);

                        StatusText = string.Format(Resource1.SIP_Calling, callee.AudioServer.SIPAddress);

                        // Set before Start so the state handlers already have the call's details
                        // when the first event arrives.
                        CallAudioObject = callee;

                        WireUpCallEvents(Call);
                        Call.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the active call's object if it has a source, or else the selected callee. Only the
        /// first command is used: DTMF commands need an active call in SendDTMFSequence, while
        /// button commands run through ButtonHelperInstance even without a call.
        /// </summary>
        public void SendDTMF()
        {
            AudioObject callee = null;
            if (CallAudioObject != null && CallAudioObject.AudioSource != null)
                callee = CallAudioObject;
            else if (SelectedCallee != null && SelectedCallee.AudioSource != null)
                callee = SelectedCallee;

            if (callee == null)
                return;

            if (callee.AudioSource.Commands == null ||
                callee.AudioSource.Commands.Count <= 0)
                return;

            AudioCommandButton actCommand = callee.AudioSource.Commands[0] as AudioCommandButton;
            if (actCommand != null)
            {
                if (!actCommand.Enabled)
                    return;

                if (actCommand.UseDTMF)
                {
                    SendDTMFSequence(actCommand.DTMFSequence);
                }
                else
                {
                    MethodResult<Button> buttonResult = InstallationManager.GetInstance().GetInstallation(callee.InstallationID).EntityAgent.GetHeavyweightEntityByID<Button>(actCommand.SolneDorButtonID);
                    if (buttonResult != null && buttonResult.Result == Error.OK)
                    {
                        ButtonHelperInstance.DoButtonAction(buttonResult.ReturnValue);
                    }
                }
            }
        }

        /// <summary>
        /// Each character is parsed alone, and characters that are not digits are skipped, so
        /// "12#3" sends 1, 2 and 3 and blocks for about 900 ms. Each digit is cast to
        /// DtmfNamedEvents by its numeric value.
        /// </summary>
        private void SendDTMFSequence(string dtmf)
        {
            if (string.IsNullOrEmpty(dtmf))
                return;

            if (Call == null)
                return;

            for (int ii = 0; ii < dtmf.Length; ii++)
            {
                int digit;
                if (int.TryParse(dtmf.Substring(ii, 1), out digit))
                {
                    Call.StartDTMFSignal((DtmfNamedEvents)digit, DtmfSignalingMode.Outgoing);
                    Thread.Sleep(DTMF_TONE_DURATION);
                    Call.StopDTMFSignal((DtmfNamedEvents)digit);
                }
            }
        }

        /// <summary>
        /// Returns whether the installation has an entry; ActualPhoneLine is changed only when the
        /// stored line is non-null, and the shown paths store only non-null lines.
        /// </summary>
        private bool SetActualPhoneLine(Guid installationID)
        {
            IPhoneLine phoneLine;
            bool bRet = PhoneLine.TryGetValue(installationID, out phoneLine);
            if (bRet && null != phoneLine)
            {
                ActualPhoneLine = phoneLine;
            }
            return bRet;
        }

        private static Logger Log = LoggerFactory.GetLogger(typeof(Phone));
    }
}
