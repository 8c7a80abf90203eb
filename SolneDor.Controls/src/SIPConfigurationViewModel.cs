/*
 * Edits SIP and audio settings. The constructor copies global values from
 * ConfigurationManager.Conf into dependency properties, fills the input and output device lists
 * from the attached microphones and speakers, and builds one SIPSettingsViewModel per qualifying
 * installation. The view binds to these properties and lists. OnOk then copies the values back
 * into the same configuration object and pushes each account's edits into its installation
 * settings. That configuration object is the state both phases share.
 */
using Ozeki.Media;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace SolneDor.Controls
{
    public class SIPConfigurationViewModel : DependencyObject
    {
        /// <summary>
        /// The 60000 defaults of both ports are overwritten in the constructor with the configured
        /// values.
        /// </summary>
        public static readonly DependencyProperty SipBasisPortProperty =
    DependencyProperty.Register("SipBasisPort", typeof(int), typeof(SIPConfigurationViewModel), new UIPropertyMetadata(60000));
        public int SipBasisPort
        {
            get { return (int)GetValue(SipBasisPortProperty); }
            set { SetValue(SipBasisPortProperty, value); }
        }

        public static readonly DependencyProperty AudioRTPPortProperty =
        DependencyProperty.Register("AudioRTPPort", typeof(int), typeof(SIPConfigurationViewModel), new UIPropertyMetadata(60000));
        public int AudioRTPPort
        {
            get { return (int)GetValue(AudioRTPPortProperty); }
            set { SetValue(AudioRTPPortProperty, value); }
        }

        public static readonly DependencyProperty UseEchoNoiceCancellationProperty =
DependencyProperty.Register("UseEchoNoiceCancellation", typeof(bool), typeof(SIPConfigurationViewModel), new UIPropertyMetadata(false));
        public bool UseEchoNoiceCancellation
        {
            get { return (bool)GetValue(UseEchoNoiceCancellationProperty); }
            set { SetValue(UseEchoNoiceCancellationProperty, value); }
        }

        public static readonly DependencyProperty UseMicBoostProperty =
DependencyProperty.Register("UseMicBoost", typeof(bool), typeof(SIPConfigurationViewModel), new UIPropertyMetadata(false));

        public bool UseMicBoost
        {
            get { return (bool)GetValue(UseMicBoostProperty); }
            set { SetValue(UseMicBoostProperty, value); }
        }

        public static readonly DependencyProperty SelectedSipSettingsProperty =
        DependencyProperty.Register("SelectedSipSettings", typeof(SIPSettingsViewModel), typeof(SIPConfigurationViewModel), new UIPropertyMetadata());

        public SIPSettingsViewModel SelectedSipSettings
        {
            get { return (SIPSettingsViewModel)GetValue(SelectedSipSettingsProperty); }
            set { SetValue(SelectedSipSettingsProperty, value); }
        }

        /// <summary>
        /// The "localhost" defaults of both device selections never survive construction: the
        /// constructor always assigns either the saved device or the default-device entry.
        /// </summary>
        public static readonly DependencyProperty SelectedItemInputDeviceProperty =
        DependencyProperty.Register("SelectedItemInputDevice", typeof(string), typeof(SIPConfigurationViewModel), new UIPropertyMetadata("localhost"));
        public string SelectedItemInputDevice
        {
            get { return (string)GetValue(SelectedItemInputDeviceProperty); }
            set { SetValue(SelectedItemInputDeviceProperty, value); }
        }
        public ObservableCollection<string> OutputDevices { get; set; }

        public ObservableCollection<string> InputDevices { get; set; }

        public static readonly DependencyProperty SelectedItemOutputDeviceProperty =
        DependencyProperty.Register("SelectedItemOutputDevice", typeof(string), typeof(SIPConfigurationViewModel), new UIPropertyMetadata("localhost"));
        public string SelectedItemOutputDevice
        {
            get { return (string)GetValue(SelectedItemOutputDeviceProperty); }
            set { SetValue(SelectedItemOutputDeviceProperty, value); }
        }

        public ObservableCollection<int> KeepAliveInterval { get; set; }

        public ObservableCollection<int> RegistrationInterval { get; set; }

        public ObservableCollection<SIPSettingsViewModel> SipSettings { get; set; }

        public List<int> KeepAliveIntervals { get; set; }

        public List<int> RegistrationIntervals { get; set; }

        public SIPConfigurationViewModel()
        {
            this.InputDevices = new ObservableCollection<string>();
            this.OutputDevices = new ObservableCollection<string>();
            this.SipSettings = new ObservableCollection<SIPSettingsViewModel>();
            var conf = Base.Configuration.ConfigurationManager.Conf;
            this.SipBasisPort = conf.SipListenBasePort;
            this.AudioRTPPort = conf.SipRtpBasePort;
            this.UseMicBoost = conf.SipUseMicBoost;
            this.UseEchoNoiceCancellation = conf.SipUseEchoNoiceCancellation;

            // The default-device entries go in first, at index 0 ahead of the real device names,
            // so they are always present as a fallback selection.
            this.InputDevices.Add(Resource1.SIPDefaultInputDevice);
            this.OutputDevices.Add(Resource1.SIPDefaultOutputDevice);

            // The lists hold product names, so a saved device is matched by name and two devices
            // with the same name cannot be told apart.
            var microphones = Microphone.GetDevices();
            this.InputDevices.AddRange(microphones.ConvertAll(p => p.ProductName));

            var speaker = Speaker.GetDevices();
            this.OutputDevices.AddRange(speaker.ConvertAll(p => p.ProductName));


            // A saved device is kept only when it is non-empty and still among the listed names.
            // For example, a microphone saved earlier but no longer attached falls back to the
            // default entry.
            if (!string.IsNullOrEmpty(conf.SipInputDevice) && InputDevices.Contains(conf.SipInputDevice))
            {
                this.SelectedItemInputDevice = conf.SipInputDevice;
            }
            else
            {
                this.SelectedItemInputDevice = Resource1.SIPDefaultInputDevice;
            }

            if (!string.IsNullOrEmpty(conf.SipOutputDevice) && OutputDevices.Contains(conf.SipOutputDevice))
            {
                this.SelectedItemOutputDevice = conf.SipOutputDevice;
            }
            else
            {
                this.SelectedItemOutputDevice = Resource1.SIPDefaultOutputDevice;
            }

            // Keep-alive choices are offered as a fixed list in ascending order.
            this.KeepAliveIntervals = new List<int>();
            this.KeepAliveIntervals.Add(1);
            this.KeepAliveIntervals.Add(5);
            this.KeepAliveIntervals.Add(10);
            this.KeepAliveIntervals.Add(15);
            this.KeepAliveIntervals.Add(30);
            this.KeepAliveIntervals.Add(60);
            this.KeepAliveIntervals.Add(90);
            this.KeepAliveIntervals.Add(300);

            // Registration choices are also ascending, from 60 up to 7200.
            this.RegistrationIntervals = new List<int>();
            this.RegistrationIntervals.Add(60);
            this.RegistrationIntervals.Add(300);
            this.RegistrationIntervals.Add(600);
            this.RegistrationIntervals.Add(3600);
            this.RegistrationIntervals.Add(7200);

            this.AddInstallations();
        }

        private void AddInstallations()
        {
            // With no installations this returns at once, leaving SipSettings empty and
            // SelectedSipSettings null.
            var installationIDs = InstallationManager.GetInstance().GetInstallationIDs();
            if (installationIDs.Count <= 0)
            {
                return;
            }

            // Cleared so the list holds only the accounts added in this pass.
            SipSettings.Clear();

            foreach (var id in InstallationManager.GetInstance().GetInstallationIDs())
            {
                var installationSettings = ConfigurationManager.Conf.GetInstallationSettings(id);
                var licenseAgent = InstallationManager.GetInstance().GetInstallation(installationIDs[0]).LicenseAgent;
                // An installation is skipped when it has no settings or when the VOIP flag of the
                // license read here is off.
                if (installationSettings != null && licenseAgent.CurrentLicense.EnableVOIP)
                {
                    SipSettings.Add(new SIPSettingsViewModel(installationSettings));
                }
            }

            // Preselects the first account; when none qualified, the selection is left as it was.
            if (SipSettings.Count > 0)
            {
                SelectedSipSettings = SipSettings[0];
            }
        }

        /// <summary>
        /// Saves config and announces a possible restart due to setting modifications
        /// </summary>
        public bool OnOk()
        {
            // Writes into the shared configuration object in place. The device names are the
            // strings shown in the lists, including the default-device entry.
            var conf = ConfigurationManager.Conf;
            conf.SipInputDevice = SelectedItemInputDevice;
            conf.SipOutputDevice = SelectedItemOutputDevice;
            conf.SipListenBasePort = SipBasisPort;
            conf.SipRtpBasePort = AudioRTPPort;
            conf.SipUseEchoNoiceCancellation = UseEchoNoiceCancellation;
            conf.SipUseMicBoost = UseMicBoost;

            bool restartRequired = false;
            foreach (var vmSIPSettings in this.SipSettings)
            {
                InstallationSettings installationSettings = conf.GetInstallationSettings(vmSIPSettings.InstallationID);
                // RebootRequired checks against the stored settings before
                // UpdateInstallationSettings changes them, so the order of these two calls
                // matters.
                if (vmSIPSettings.RebootRequired(installationSettings))
                {
                    // There is no break, so every account is still written back after one needs a
                    // restart.
                    restartRequired = true;                    
                }

                vmSIPSettings.UpdateInstallationSettings(installationSettings);
            }

            // True when at least one account reported that a restart is needed.
            return restartRequired;
        }
    }

}
