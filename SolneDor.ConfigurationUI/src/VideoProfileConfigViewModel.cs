/*
 * Presents one MultiVideoProfileConfiguration as WPF-bindable per-setting wrappers, keeps
 * transmission mode and device multicast in step, and writes edits back to the profile.
 * UpdateViewmodel must run first: it stores the profile, creates each MultiConfigViewModel wrapper
 * the first time, refreshes every wrapper from the profile on each call, and assigns their
 * ValueChanged callbacks. An edit in any wrapper reaches OnMultiConfigValueChanged, which raises
 * Modified and then the parent's OnVideoProfileChanged. TransmissionMode and
 * DeviceMulticastEnabled have their own handlers, which adjust each other's value before passing
 * on that notification. DataValid checks the wrappers in a fixed order and returns the first
 * failure, and UpdateVideoprofile copies each wrapper's GetMultiConfig result back onto the stored
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <exclude />
    /// 
    public class VideoProfileConfigViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// A plain delegate field rather than an event, so assigning it replaces any earlier
        /// subscriber. OnMultiConfigValueChanged invokes it after Modified, and only when it is not
        /// null.
        /// </summary>
        public Action OnVideoProfileChanged; //Event handled by parent

        /// <summary>
        /// None of these registrations supplies metadata, so each wrapper property starts out null.
        /// UpdateViewmodel relies on that null to decide whether to build a wrapper, which is why
        /// they stay unset until the first call.
        /// </summary>
        private static readonly DependencyProperty ResolutionsProperty = DependencyProperty.Register("Resolutions", typeof(MultiConfigViewModel<CameraResolution>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty BandwidthControlsProperty = DependencyProperty.Register("BandwidthControls", typeof(MultiConfigViewModel<BandwidthControlMode>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty MPEGProfilesProperty = DependencyProperty.Register("MPEGProfiles", typeof(MultiConfigViewModel<MPEGProfiles>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty FramerateProperty = DependencyProperty.Register("Framerate", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty QualityProperty = DependencyProperty.Register("Quality", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));
        /// <summary>
        /// Backs the CLR property Bandwidth, but it is registered under the name "Bandwith", so
        /// anything that looks the property up by its registered name must use that spelling.
        /// </summary>
        private static readonly DependencyProperty BandwithProperty = DependencyProperty.Register("Bandwith", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty IFrameDistanceProperty = DependencyProperty.Register("IFrameDistance", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty RTSPPortProperty = DependencyProperty.Register("RTSPPort", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty EncodingIntervalProperty = DependencyProperty.Register("EncodingInterval", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty TransmissionModeProperty = DependencyProperty.Register("TransmissionMode", typeof(MultiConfigViewModel<Transmission>), typeof(VideoProfileConfigViewModel));
        /// <summary>
        /// The classification list is one value of the wrapper, so the whole List&lt;int&gt; is
        /// read, compared and written back as a unit.
        /// </summary>
        private static readonly DependencyProperty ClassificationsProperty = DependencyProperty.Register("Classifications", typeof(MultiConfigViewModel<List<Int32>>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty AudioEnabledProperty = DependencyProperty.Register("AudioEnabled", typeof(MultiConfigViewModel<Boolean>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty GenericRTSPURLProperty = DependencyProperty.Register("GenericRTSPURL", typeof(MultiConfigViewModel<String>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(MultiConfigViewModel<String>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty IsStandardProfileProperty = DependencyProperty.Register("IsStandardProfile", typeof(MultiConfigViewModel<Boolean>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty FetchPermanentlyProperty = DependencyProperty.Register("FetchPermanently", typeof(MultiConfigViewModel<Boolean>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty StreamingCodecProperty = DependencyProperty.Register("StreamingCodec", typeof(MultiConfigViewModel<MediaCodec>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty VideoStreamProperty = DependencyProperty.Register("VideoStream", typeof(MultiConfigViewModel<StreamDefinition>), typeof(VideoProfileConfigViewModel));

        private static readonly DependencyProperty MulticastEnabledProperty = DependencyProperty.Register("MulticastEnabled", typeof(MultiConfigViewModel<Boolean>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty MulticastAddressProperty = DependencyProperty.Register("MulticastAddress", typeof(MultiConfigViewModel<String>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty MulticastPortProperty = DependencyProperty.Register("MulticastPort", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty MulticastTTLProperty = DependencyProperty.Register("MulticastTTL", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty DeviceMulticastEnabledProperty = DependencyProperty.Register("DeviceMulticastEnabled", typeof(MultiConfigViewModel<Boolean>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty DeviceMulticastAddressProperty = DependencyProperty.Register("DeviceMulticastAddress", typeof(MultiConfigViewModel<String>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty DeviceMulticastPortProperty = DependencyProperty.Register("DeviceMulticastPort", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));
        private static readonly DependencyProperty DeviceMulticastTTLProperty = DependencyProperty.Register("DeviceMulticastTTL", typeof(MultiConfigViewModel<Int32>), typeof(VideoProfileConfigViewModel));

        private static readonly DependencyProperty StreamAliasProperty = DependencyProperty.Register("StreamAlias", typeof(MultiConfigViewModel<String>), typeof(VideoProfileConfigViewModel));

        /// <summary>
        /// Unlike the other properties, this holds a plain string rather than a wrapper. It serves
        /// both as the framerate label and as the field name in the framerate validation message.
        /// </summary>
        private static readonly DependencyProperty FramerateTextProperty = DependencyProperty.Register("FramerateText", typeof(string), typeof(VideoProfileConfigViewModel));

        public string FramerateText
        {
            // Read through the dependency property so that bindings observe changes made in the
            // constructor and in UpdateViewmodel.
            get { return (string)GetValue(FramerateTextProperty); }
            set { SetValue(FramerateTextProperty, value); }
        }

        /// <summary>
        /// The Multicast* wrappers all use the shared change handler. The only check on their
        /// values beyond each wrapper's own IsDataValid is the IP check in DataValid.
        /// </summary>
        public MultiConfigViewModel<Boolean> MulticastEnabled
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(MulticastEnabledProperty); }
            set { SetValue(MulticastEnabledProperty, value); }
        }

        public MultiConfigViewModel<String> MulticastAddress
        {
            get { return (MultiConfigViewModel<String>)GetValue(MulticastAddressProperty); }
            set { SetValue(MulticastAddressProperty, value); }
        }

        public MultiConfigViewModel<Int32> MulticastPort
        {
            get { return (MultiConfigViewModel<Int32>)GetValue(MulticastPortProperty); }
            set { SetValue(MulticastPortProperty, value); }
        }

        public MultiConfigViewModel<Int32> MulticastTTL
        {
            get { return (MultiConfigViewModel<Int32>)GetValue(MulticastTTLProperty); }
            set { SetValue(MulticastTTLProperty, value); }
        }

        /// <summary>
        /// Of the DeviceMulticast* group, only DeviceMulticastEnabled gets a dedicated handler,
        /// which keeps it in step with TransmissionMode. The address, port and TTL use the shared
        /// handler.
        /// </summary>
        public MultiConfigViewModel<Boolean> DeviceMulticastEnabled
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(DeviceMulticastEnabledProperty); }
            set { SetValue(DeviceMulticastEnabledProperty, value); }
        }

        public MultiConfigViewModel<String> DeviceMulticastAddress
        {
            get { return (MultiConfigViewModel<String>)GetValue(DeviceMulticastAddressProperty); }
            set { SetValue(DeviceMulticastAddressProperty, value); }
        }

        public MultiConfigViewModel<Int32> DeviceMulticastPort
        {
            get { return (MultiConfigViewModel<Int32>)GetValue(DeviceMulticastPortProperty); }
            set { SetValue(DeviceMulticastPortProperty, value); }
        }

        public MultiConfigViewModel<Int32> DeviceMulticastTTL
        {
            get { return (MultiConfigViewModel<Int32>)GetValue(DeviceMulticastTTLProperty); }
            set { SetValue(DeviceMulticastTTLProperty, value); }
        }


        /// <summary>
        /// Like most wrappers here, it has a public setter. A wrapper assigned from outside is not
        /// null, so UpdateViewmodel keeps it instead of building a new one, but it still refreshes
        /// it and hooks its handler.
        /// </summary>
        public MultiConfigViewModel<Boolean> AudioEnabled
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(AudioEnabledProperty); }
            set { SetValue(AudioEnabledProperty, value); }
        }


        public MultiConfigViewModel<String> GenericRTSPURL
        {
            get { return (MultiConfigViewModel<String>)GetValue(GenericRTSPURLProperty); }
            set { SetValue(GenericRTSPURLProperty, value); }
        }


        public MultiConfigViewModel<String> StreamAlias
        {
            get { return (MultiConfigViewModel<String>)GetValue(StreamAliasProperty); }
            set { SetValue(StreamAliasProperty, value); }
        }


        /// <summary>
        /// Name is wrapped and written back like the other settings.
        /// </summary>
        public MultiConfigViewModel<String> Name
        {
            get { return (MultiConfigViewModel<String>)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }


        public MultiConfigViewModel<Boolean> IsStandardProfile
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(IsStandardProfileProperty); }
            set { SetValue(IsStandardProfileProperty, value); }
        }


        public MultiConfigViewModel<Boolean> FetchPermanently
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(FetchPermanentlyProperty); }
            set { SetValue(FetchPermanentlyProperty, value); }
        }


        /// <summary>
        /// The codec wrapper is refreshed, hooked and written back with the rest, using the shared
        /// change handler.
        /// </summary>
        public MultiConfigViewModel<MediaCodec> StreamingCodec
        {
            get { return (MultiConfigViewModel<MediaCodec>)GetValue(StreamingCodecProperty); }
            set { SetValue(StreamingCodecProperty, value); }
        }

        public MultiConfigViewModel<int> Framerate
        {
            get { return (MultiConfigViewModel<int>)GetValue(FramerateProperty); }
            set { SetValue(FramerateProperty, value); }
        }
        public MultiConfigViewModel<int> Quality
        {
            get { return (MultiConfigViewModel<int>)GetValue(QualityProperty); }
            set { SetValue(QualityProperty, value); }
        }

        /// <summary>
        /// Resolutions, MPEGProfiles, BandwidthControls and VideoStream have private setters, so
        /// only UpdateViewmodel can create these wrappers.
        /// </summary>
        public MultiConfigViewModel<CameraResolution> Resolutions
        {
            get { return (MultiConfigViewModel<CameraResolution>)GetValue(ResolutionsProperty); }
            private set { SetValue(ResolutionsProperty, value); }
        }

        public MultiConfigViewModel<Transmission> TransmissionMode
        {
            get { return (MultiConfigViewModel<Transmission>)GetValue(TransmissionModeProperty); }
            set { SetValue(TransmissionModeProperty, value); }
        }

        /// <summary>
        /// Read back as a whole list by UpdateVideoprofile, with no merging of entries.
        /// </summary>
        public MultiConfigViewModel<List<int>> Classifications
        {
            get { return (MultiConfigViewModel<List<int>>)GetValue(ClassificationsProperty); }
            set { SetValue(ClassificationsProperty, value); }
        }

        /// <summary>
        /// Stored under BandwithProperty and mapped to the profile's BandwithControls sibling
        /// settings under their own names.
        /// </summary>
        public MultiConfigViewModel<int> Bandwidth
        {
            get { return (MultiConfigViewModel<int>)GetValue(BandwithProperty); }
            set { SetValue(BandwithProperty, value); }
        }

        public MultiConfigViewModel<int> IFrameDistance
        {
            get { return (MultiConfigViewModel<int>)GetValue(IFrameDistanceProperty); }
            set { SetValue(IFrameDistanceProperty, value); }
        }

        public MultiConfigViewModel<MPEGProfiles> MPEGProfiles
        {
            get { return (MultiConfigViewModel<MPEGProfiles>)GetValue(MPEGProfilesProperty); }
            private set { SetValue(MPEGProfilesProperty, value); }
        }

        public MultiConfigViewModel<int> RTSPPort
        {
            get { return (MultiConfigViewModel<int>)GetValue(RTSPPortProperty); }
            set { SetValue(RTSPPortProperty, value); }
        }

        public MultiConfigViewModel<int> EncodingInterval
        {
            get { return (MultiConfigViewModel<int>)GetValue(EncodingIntervalProperty); }
            set { SetValue(EncodingIntervalProperty, value); }
        }

        public MultiConfigViewModel<BandwidthControlMode> BandwidthControls
        {
            get { return (MultiConfigViewModel<BandwidthControlMode>)GetValue(BandwidthControlsProperty); }
            private set { SetValue(BandwidthControlsProperty, value); }
        }

        public MultiConfigViewModel<StreamDefinition> VideoStream
        {
            get { return (MultiConfigViewModel<StreamDefinition>)GetValue(VideoStreamProperty); }
            private set { SetValue(VideoStreamProperty, value); }
        }

        /// <summary>
        /// The profile last passed to UpdateViewmodel. UpdateVideoprofile writes into this same
        /// object, so calling it before any UpdateViewmodel call dereferences null.
        /// </summary>
        public MultiVideoProfileConfiguration Videoprofile;


        /// <summary>
        /// Only the framerate label gets a value here. Every wrapper remains null until
        /// UpdateViewmodel runs, so DataValid and UpdateVideoprofile need that call first.
        /// </summary>
        public VideoProfileConfigViewModel()
        {
            FramerateText = Resource1.Configuration_FPS;
        }

        /// <summary>
        /// Binds this view model to a profile. On the first call it builds each missing wrapper
        /// from the profile's matching setting, and on every call it refreshes all wrappers from
        /// the new profile. Handlers are assigned with = rather than +=, so repeated calls replace
        /// each callback instead of stacking duplicates that would fire Modified several times per
        /// edit.
        /// </summary>
        public void UpdateViewmodel(MultiVideoProfileConfiguration videoprofile)
        {
            Videoprofile = videoprofile;
            // Creation is guarded per wrapper, so a second call with another profile reuses the
            // existing objects. Bindings therefore keep pointing at the same instances, and only
            // their contents change in the refresh below.
            if(Resolutions == null)
            {
                Resolutions = new MultiConfigViewModel<CameraResolution>(videoprofile.Resolutions);
            }
            if(MulticastEnabled == null)
            {
                MulticastEnabled = new MultiConfigViewModel<Boolean>(Videoprofile.MulticastEnabled);
            }
            if(MulticastAddress == null)
            {
                MulticastAddress = new MultiConfigViewModel<String>(Videoprofile.MulticastAddress);
            }
            if(MulticastPort == null)
            {
                MulticastPort = new MultiConfigViewModel<Int32>(Videoprofile.MulticastPort);
            }
            if(MulticastTTL == null)
            {
                MulticastTTL = new MultiConfigViewModel<Int32>(Videoprofile.MulticastTTL);
            }
            if (DeviceMulticastEnabled == null)
            {
                DeviceMulticastEnabled = new MultiConfigViewModel<Boolean>(Videoprofile.DeviceMulticastEnabled);
            }
            if (DeviceMulticastAddress == null)
            {
                DeviceMulticastAddress = new MultiConfigViewModel<String>(Videoprofile.DeviceMulticastAddress);
            }
            if (DeviceMulticastPort == null)
            {
                DeviceMulticastPort = new MultiConfigViewModel<Int32>(Videoprofile.DeviceMulticastPort);
            }
            if (DeviceMulticastTTL == null)
            {
                DeviceMulticastTTL = new MultiConfigViewModel<Int32>(Videoprofile.DeviceMulticastTTL);
            }
            if (Bandwidth == null)
            {
                Bandwidth = new MultiConfigViewModel<int>(videoprofile.Bandwidth);
            }
            if (IFrameDistance == null)
            {
                IFrameDistance = new MultiConfigViewModel<int>(videoprofile.IFrameDistance);
            }
            if (MPEGProfiles == null)
            {
                MPEGProfiles = new MultiConfigViewModel<MPEGProfiles>(videoprofile.MPEGProfiles);
            }
            if (RTSPPort == null)
            {
                RTSPPort = new MultiConfigViewModel<int>(videoprofile.RTSPPort);
            }
            if(EncodingInterval == null)
            {
                EncodingInterval = new MultiConfigViewModel<int>(videoprofile.EncodingInterval);
            }
            if (BandwidthControls == null)
            {
                BandwidthControls = new MultiConfigViewModel<BandwidthControlMode>(videoprofile.BandwithControls);
            }
            if (TransmissionMode == null)
            {
                TransmissionMode = new MultiConfigViewModel<Transmission>(videoprofile.TransmissionMode);
            }
            if (Classifications == null)
            {
                Classifications = new MultiConfigViewModel<List<int>>(videoprofile.Classifications);
            }
            if (AudioEnabled == null)
            {
                AudioEnabled = new MultiConfigViewModel<Boolean>(videoprofile.AudioEnabled);
            }
            if (GenericRTSPURL == null)
            {
                GenericRTSPURL = new MultiConfigViewModel<String>(videoprofile.GenericRtspurl);
            }
            if (StreamAlias == null)
            {
                StreamAlias = new MultiConfigViewModel<String>(videoprofile.StreamAlias);
            }
            if (Name == null)
            {
                Name = new MultiConfigViewModel<String>(videoprofile.Name);
            }
            if (IsStandardProfile == null)
            {
                IsStandardProfile = new MultiConfigViewModel<bool>(videoprofile.IsStandardProfile);
            }
            if (FetchPermanently == null)
            {
                FetchPermanently = new MultiConfigViewModel<Boolean>(videoprofile.FetchPermanently);
            }

            if (StreamingCodec == null)
            {
                StreamingCodec = new MultiConfigViewModel<MediaCodec>(videoprofile.StreamingCodec);
            }
            if (VideoStream == null)
            {
                VideoStream = new MultiConfigViewModel<StreamDefinition>(videoprofile.VideoStream);
            }
            if (Framerate == null)
            {
                Framerate = new MultiConfigViewModel<int>(videoprofile.Framerate);
            }
            if (Quality == null)
            {
                Quality = new MultiConfigViewModel<int>(videoprofile.Quality);
            }
            // Runs on every call, including the first, when each wrapper was just built from the
            // same value. This makes a later call with a different profile show that profile's
            // data.
            Resolutions.UpdateViewModel(videoprofile.Resolutions);
            Framerate.UpdateViewModel(videoprofile.Framerate);
            Quality.UpdateViewModel(videoprofile.Quality);
            Bandwidth.UpdateViewModel(videoprofile.Bandwidth);
            IFrameDistance.UpdateViewModel(videoprofile.IFrameDistance);
            MPEGProfiles.UpdateViewModel(videoprofile.MPEGProfiles);
            RTSPPort.UpdateViewModel(videoprofile.RTSPPort);
            EncodingInterval.UpdateViewModel(videoprofile.EncodingInterval);
            BandwidthControls.UpdateViewModel(videoprofile.BandwithControls);
            TransmissionMode.UpdateViewModel(videoprofile.TransmissionMode);
            Classifications.UpdateViewModel(videoprofile.Classifications);
            AudioEnabled.UpdateViewModel(videoprofile.AudioEnabled);
            GenericRTSPURL.UpdateViewModel(videoprofile.GenericRtspurl);
            StreamAlias.UpdateViewModel(videoprofile.StreamAlias);
            Name.UpdateViewModel(videoprofile.Name);
            IsStandardProfile.UpdateViewModel(videoprofile.IsStandardProfile);
            FetchPermanently.UpdateViewModel(videoprofile.FetchPermanently);
            StreamingCodec.UpdateViewModel(videoprofile.StreamingCodec);
            VideoStream.UpdateViewModel(videoprofile.VideoStream);
            // For the multicast wrappers, each refresh is followed directly by the assignment of
            // its handler. For the remaining wrappers, all handlers are assigned in one block
            // after their refreshes.
            MulticastEnabled.UpdateViewModel(Videoprofile.MulticastEnabled);
            MulticastEnabled.ValueChanged = OnMultiConfigValueChanged;
            MulticastAddress.UpdateViewModel(Videoprofile.MulticastAddress);
            MulticastAddress.ValueChanged = OnMultiConfigValueChanged;
            MulticastPort.UpdateViewModel(Videoprofile.MulticastPort);
            MulticastPort.ValueChanged = OnMultiConfigValueChanged;
            MulticastTTL.UpdateViewModel(Videoprofile.MulticastTTL);
            MulticastTTL.ValueChanged = OnMultiConfigValueChanged;
            DeviceMulticastEnabled.UpdateViewModel(Videoprofile.DeviceMulticastEnabled);
            // Uses its own handler so that turning device multicast on or off can switch
            // TransmissionMode before the general change notification fires.
            DeviceMulticastEnabled.ValueChanged = OnMultiConfigValueDeviceMulticastEnabledChanged;
            DeviceMulticastAddress.UpdateViewModel(Videoprofile.DeviceMulticastAddress);
            DeviceMulticastAddress.ValueChanged = OnMultiConfigValueChanged;
            DeviceMulticastPort.UpdateViewModel(Videoprofile.DeviceMulticastPort);
            DeviceMulticastPort.ValueChanged = OnMultiConfigValueChanged;
            DeviceMulticastTTL.UpdateViewModel(Videoprofile.DeviceMulticastTTL);
            DeviceMulticastTTL.ValueChanged = OnMultiConfigValueChanged;

            // These assignments come after all the refreshes above, so each wrapper ends up with
            // exactly one callback regardless of how many times UpdateViewmodel has run.
            Resolutions.ValueChanged = OnMultiConfigValueChanged;
            Framerate.ValueChanged = OnMultiConfigValueChanged;
            Quality.ValueChanged = OnMultiConfigValueChanged;
            Bandwidth.ValueChanged = OnMultiConfigValueChanged;
            IFrameDistance.ValueChanged = OnMultiConfigValueChanged;
            MPEGProfiles.ValueChanged = OnMultiConfigValueChanged;
            RTSPPort.ValueChanged = OnMultiConfigValueChanged;
            EncodingInterval.ValueChanged = OnMultiConfigValueChanged;
            BandwidthControls.ValueChanged = OnMultiConfigValueChanged;
            // Gets the dedicated handler so that choosing a transmission type can set
            // DeviceMulticastEnabled before the change notification fires.
            TransmissionMode.ValueChanged = OnMultiConfigValueTransmissionModeChanged;
            Classifications.ValueChanged = OnMultiConfigValueChanged;
            AudioEnabled.ValueChanged = OnMultiConfigValueChanged;
            GenericRTSPURL.ValueChanged = OnMultiConfigValueChanged;
            StreamAlias.ValueChanged = OnMultiConfigValueChanged;
            Name.ValueChanged = OnMultiConfigValueChanged;
            IsStandardProfile.ValueChanged = OnMultiConfigValueChanged;
            FetchPermanently.ValueChanged = OnMultiConfigValueChanged;
            StreamingCodec.ValueChanged = OnMultiConfigValueChanged;
            VideoStream.ValueChanged = OnMultiConfigValueChanged;

            // Picks the label on every call, so switching from a profile with IsBaslerBip2 set to
            // one without it restores the plain FPS label instead of keeping the percent one.
            if (videoprofile.IsBaslerBip2.Value)
            {
                FramerateText = Resource1.Configuration_FPS_Percent;
            }
            else
            {
                FramerateText = Resource1.Configuration_FPS;
            }

        }

        /// <summary>
        /// Called whenever the value of the TransmissionMode is changed. Will enable/disable DeviceMulticastEnabled
        /// ConfigVIewModel
        /// </summary>
        /// <exclude />
        /// 
        private void OnMultiConfigValueTransmissionModeChanged()
        {
            // Device multicast is switched on only when a transmission mode is selected, its type
            // is Multicast, and the device multicast wrapper reports itself available. Any other
            // case forces it off, including no selection or an unavailable wrapper. For example,
            // moving from Multicast to RTP_RTSP sets DeviceMulticastEnabled to false.
            if (TransmissionMode.Value != null && TransmissionMode.Value.TransmissionType == TransmissionType.Multicast && DeviceMulticastEnabled.IsAvailable)
            {
                DeviceMulticastEnabled.Value = true;
            }
            else
            {
                DeviceMulticastEnabled.Value = false;
            }

            // Called after the adjustment, so the parent sees both the transmission change and the
            // derived device multicast value.
            OnMultiConfigValueChanged();
        }


        /// <summary>
        /// Called whenever the value of the DeviceMulticastEnabled is changed. Will enable/disable TransmissionMode
        /// ConfigVIewModel
        /// </summary>
        /// <exclude />
        /// 
        private void OnMultiConfigValueDeviceMulticastEnabledChanged()
        {
            // Contains compares against a newly built Transmission, so this test depends on
            // Transmission's equality. The value assigned is the list's own instance, found by
            // matching TransmissionType.
            if (DeviceMulticastEnabled.Value && TransmissionMode.SupportedValues.Contains(new Transmission(TransmissionType.Multicast)))
            {
                TransmissionMode.Value = TransmissionMode.SupportedValues.Find(v => v.TransmissionType == TransmissionType.Multicast);
            }
            else if (!DeviceMulticastEnabled.Value && TransmissionMode.Value != null && TransmissionMode.Value.TransmissionType == TransmissionType.Multicast && TransmissionMode.SupportedValues.Contains(new Transmission(TransmissionType.RTP_RTSP)))
            {
                // Falls back to RTP_RTSP only when device multicast was turned off while Multicast
                // was selected and RTP_RTSP is supported. In every other case, such as enabling it
                // when Multicast is unsupported, TransmissionMode keeps its value.
                TransmissionMode.Value = TransmissionMode.SupportedValues.Find(v => v.TransmissionType == TransmissionType.RTP_RTSP);
            }

            // Fires whether or not TransmissionMode was changed, because DeviceMulticastEnabled
            // itself has changed.
            OnMultiConfigValueChanged();
        }

        /// <summary>
        /// The single sink for all wrapper callbacks. It raises the base Modified notification
        /// first and then tells the parent through OnVideoProfileChanged.
        /// </summary>
        protected override void OnMultiConfigValueChanged()
        {
            Modified(this, new EventArgs());

            if (OnVideoProfileChanged != null)
            {
                OnVideoProfileChanged();
            }
        }

        /// <summary>
        /// The inverse of UpdateViewmodel: each profile setting is replaced with its wrapper's
        /// GetMultiConfig result. None of the assignments reads another, so their order does not
        /// matter, but both Videoprofile and every wrapper must already exist.
        /// </summary>
        public void UpdateVideoprofile()
        {
            Videoprofile.Framerate = Framerate.GetMultiConfig();
            Videoprofile.Quality = Quality.GetMultiConfig();
            Videoprofile.Resolutions = Resolutions.GetMultiConfig();
            Videoprofile.Bandwidth = Bandwidth.GetMultiConfig();
            Videoprofile.IFrameDistance = IFrameDistance.GetMultiConfig();
            Videoprofile.MPEGProfiles = MPEGProfiles.GetMultiConfig();
            Videoprofile.RTSPPort = RTSPPort.GetMultiConfig();
            Videoprofile.EncodingInterval = EncodingInterval.GetMultiConfig();
            Videoprofile.BandwithControls = BandwidthControls.GetMultiConfig();
            Videoprofile.TransmissionMode = TransmissionMode.GetMultiConfig();
            Videoprofile.Classifications = Classifications.GetMultiConfig();
            Videoprofile.AudioEnabled = AudioEnabled.GetMultiConfig();
            Videoprofile.GenericRtspurl = GenericRTSPURL.GetMultiConfig();
            Videoprofile.StreamAlias = StreamAlias.GetMultiConfig();
            Videoprofile.Name = Name.GetMultiConfig();
            Videoprofile.IsStandardProfile = IsStandardProfile.GetMultiConfig();
            Videoprofile.FetchPermanently = FetchPermanently.GetMultiConfig();
            Videoprofile.StreamingCodec = StreamingCodec.GetMultiConfig();
            Videoprofile.VideoStream = VideoStream.GetMultiConfig();
            Videoprofile.MulticastEnabled = MulticastEnabled.GetMultiConfig();
            Videoprofile.MulticastAddress = MulticastAddress.GetMultiConfig();
            Videoprofile.MulticastPort = MulticastPort.GetMultiConfig();
            Videoprofile.MulticastTTL = MulticastTTL.GetMultiConfig();
            Videoprofile.DeviceMulticastEnabled = DeviceMulticastEnabled.GetMultiConfig();
            Videoprofile.DeviceMulticastAddress = DeviceMulticastAddress.GetMultiConfig();
            Videoprofile.DeviceMulticastPort = DeviceMulticastPort.GetMultiConfig();
            Videoprofile.DeviceMulticastTTL = DeviceMulticastTTL.GetMultiConfig();
        }

        /// <summary>
        /// Returns at the first failing check, so the user sees one message at a time, in this
        /// order: encoding settings first, then stream settings, then multicast and device
        /// multicast. A result of true means every check passed.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (!Framerate.IsDataValid)
            {
                // Uses FramerateText rather than a fixed resource, so the message names the field
                // with the same label the user sees, FPS or percent.
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(FramerateText));
            }

            if (!Quality.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_Quality));
            }

            if (!Resolutions.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_Resolution));
            }

            if (!Bandwidth.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_Bandwidth));
            }

            if (!IFrameDistance.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_IFrameDistance));
            }

            if (!MPEGProfiles.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_MPEGProfile));
            }

            if (!RTSPPort.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_RTSPPort));
            }

            if (!EncodingInterval.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_EncodingInterval));
            }

            if (!BandwidthControls.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_BandwithControl));
            }

            if (!TransmissionMode.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_Transmissiontype));
            }

            if (!Classifications.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.EntityNameVideoClassifications));
            }

            if (!AudioEnabled.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_EnableAudio));
            }

            if (!GenericRTSPURL.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.UrlWithColon));
            }

            if (!StreamAlias.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Common_Alias_Colon));
            }

            // Beyond the wrapper's own validity, an available alias that is being changed across
            // the selection must contain something besides whitespace. For example, "   " trims to
            // length 0 and fails.
            if (StreamAlias.IsAvailable &&
                    StreamAlias.ChangeOnMultiConfig &&
                        StreamAlias.ChangeOnMultiConfig &&
                            StreamAlias.Value.Trim().Length < 1)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Common_Alias_Colon));
            }

            if (!FetchPermanently.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_FetchPermanently));
            }

            if (!VideoStream.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_VideoStream));
            }

            if (!MulticastEnabled.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_Multicast));
            }

            if (!MulticastAddress.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_Multicast + " " + Resource1.Common_Adress_Colon));
            }

            if (!MulticastPort.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_Multicast + " " + Resource1.Common_Port_Colon));
            }

            if (!MulticastTTL.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_Multicast + " " + Resource1.VideoSource_Multicast_TTL));
            }

            // The address must parse as an IP address only when multicast is enabled and either
            // the address is not a multi-config value or it is set to change on multi-config.
            // Otherwise a multi-config address that is left unchanged is not parsed.
            if ((MulticastEnabled.Value && !MulticastAddress.IsMultiConfig)
                 || (MulticastEnabled.Value && MulticastAddress.ChangeOnMultiConfig))
            {
                if (!IsValidIpAddress(MulticastAddress.Value))
                {
                    // This message is built directly from resources rather than through
                    // GetInputNotValidMessage, unlike the per-wrapper failures above.
                    return new DataValidResult(false, Resource1.VideoSource_Multicast + " " + Resource1.InvalidIPAdress);
                }
            }

            // The device multicast group is checked only after the whole Multicast group,
            // including its IP test, has passed.
            if (!DeviceMulticastEnabled.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_DeviceMulticast));
            }

            if (!DeviceMulticastAddress.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_DeviceMulticast + " " + Resource1.Common_Adress_Colon));
            }

            if (!DeviceMulticastPort.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_DeviceMulticast + " " + Resource1.Common_Port_Colon));
            }

            if (!DeviceMulticastTTL.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_DeviceMulticast + " " + Resource1.VideoSource_DeviceMulticast_TTL));
            }

            // The device address is parsed whenever device multicast is enabled, with no
            // multi-config condition like the one applied to MulticastAddress.
            if ((DeviceMulticastEnabled.Value && !IsValidIpAddress(DeviceMulticastAddress.Value)))
            {
                return new DataValidResult(false, Resource1.VideoSource_DeviceMulticast + " " + Resource1.InvalidIPAdress);
            }

            // Reached only when every check above has passed.
            return new DataValidResult(true);
        }

        private bool IsValidIpAddress(string ipAddress)
        {
            // Only the success flag is used, and the parsed address is thrown away.
            return System.Net.IPAddress.TryParse(ipAddress, out System.Net.IPAddress address);
        }
    }
}
