using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The general page of the video server (device) of the camera layer: enabled, name, address, ports, login and the
    /// recording engine, each over one or several servers (VideoServer) as the other server pages do it.
    /// </summary>
    public class VSrvGeneralConfigPageViewModel : VSConfigPageViewModel
    {
        private static readonly DependencyProperty EnabledProperty = Register<bool>("Enabled");
        private static readonly DependencyProperty NameProperty = Register<string>("Name");
        private static readonly DependencyProperty HardwareHostProperty = Register<string>("HardwareHost");
        private static readonly DependencyProperty HttpPortProperty = Register<int>("HttpPort");
        private static readonly DependencyProperty HttpsPortProperty = Register<int>("HttpsPort");
        private static readonly DependencyProperty UseHttpsProperty = Register<bool>("UseHttps");
        private static readonly DependencyProperty UseAuthenticationProperty = Register<bool>("UseAuthentication");
        private static readonly DependencyProperty UserNameProperty = Register<string>("UserName");
        private static readonly DependencyProperty PasswordProperty = Register<string>("Password");
        private static readonly DependencyProperty REProperty = Register<LightweightEntity>("RE");

        public MultiVideoServerConfiguration VideoServer;

        public VSrvGeneralConfigPageViewModel()
        {
            PageCaption = Resource1.ConfigurationMenuSec1Con1;
        }

        public MultiConfigViewModel<bool> Enabled => (MultiConfigViewModel<bool>)GetValue(EnabledProperty);

        public MultiConfigViewModel<string> Name => (MultiConfigViewModel<string>)GetValue(NameProperty);

        public MultiConfigViewModel<string> HardwareHost => (MultiConfigViewModel<string>)GetValue(HardwareHostProperty);

        public MultiConfigViewModel<int> HttpPort => (MultiConfigViewModel<int>)GetValue(HttpPortProperty);

        public MultiConfigViewModel<int> HttpsPort => (MultiConfigViewModel<int>)GetValue(HttpsPortProperty);

        public MultiConfigViewModel<bool> UseHttps => (MultiConfigViewModel<bool>)GetValue(UseHttpsProperty);

        public MultiConfigViewModel<bool> UseAuthentication => (MultiConfigViewModel<bool>)GetValue(UseAuthenticationProperty);

        public MultiConfigViewModel<string> UserName => (MultiConfigViewModel<string>)GetValue(UserNameProperty);

        public MultiConfigViewModel<string> Password => (MultiConfigViewModel<string>)GetValue(PasswordProperty);

        public MultiConfigViewModel<LightweightEntity> RE => (MultiConfigViewModel<LightweightEntity>)GetValue(REProperty);

        /// <summary>
        /// Loads the servers' values; values written while loading are no user edits.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            Load(EnabledProperty, VideoServer.Enabled);
            Load(NameProperty, VideoServer.Name);
            Load(HardwareHostProperty, VideoServer.HardwareHost);
            Load(HttpPortProperty, VideoServer.HttpPort);
            Load(HttpsPortProperty, VideoServer.HttpsPort);
            Load(UseHttpsProperty, VideoServer.UseHttps);
            Load(UseAuthenticationProperty, VideoServer.UseAuthentication);
            Load(UserNameProperty, VideoServer.UserName);
            Load(PasswordProperty, VideoServer.Password);
            Load(REProperty, VideoServer.RE);
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);
            VideoServer.Enabled = Enabled.GetMultiConfig();
            VideoServer.Name = Name.GetMultiConfig();
            VideoServer.HardwareHost = HardwareHost.GetMultiConfig();
            VideoServer.HttpPort = HttpPort.GetMultiConfig();
            VideoServer.HttpsPort = HttpsPort.GetMultiConfig();
            VideoServer.UseHttps = UseHttps.GetMultiConfig();
            VideoServer.UseAuthentication = UseAuthentication.GetMultiConfig();
            VideoServer.UserName = UserName.GetMultiConfig();
            VideoServer.Password = Password.GetMultiConfig();
            VideoServer.RE = RE.GetMultiConfig();
        }

        /// <summary>
        /// The first setting that is not valid names the page's error.
        /// </summary>
        public override DataValidResult DataValid()
        {
            var checks = new List<KeyValuePair<bool, string>>
            {
                new KeyValuePair<bool, string>(Enabled.IsDataValid, Resource1.EnabledWithColon),
                new KeyValuePair<bool, string>(Name.IsDataValid && HardwareHost.IsDataValid && HttpPort.IsDataValid
                    && HttpsPort.IsDataValid && UseHttps.IsDataValid && RE.IsDataValid, Resource1.ConfigurationMenuSec1Con1),
                new KeyValuePair<bool, string>(UseAuthentication.IsDataValid && UserName.IsDataValid && Password.IsDataValid,
                    Resource1.ConfigurationMenuSec1Con1),
            };
            foreach (KeyValuePair<bool, string> check in checks)
            {
                if (!check.Key)
                {
                    return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(check.Value));
                }
            }
            return base.DataValid();
        }

        private void Load<T>(DependencyProperty property, MultiConfigEx<T> multiConfig)
        {
            var viewModel = (MultiConfigViewModel<T>)GetValue(property);
            if (viewModel == null)
            {
                viewModel = new MultiConfigViewModel<T>(multiConfig);
                SetValue(property, viewModel);
            }
            viewModel.UpdateViewModel(multiConfig);
            viewModel.ValueChanged = OnMultiConfigValueChanged;
        }

        private static DependencyProperty Register<T>(string name)
        {
            return DependencyProperty.Register(name, typeof(MultiConfigViewModel<T>), typeof(VSrvGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));
        }
    }
}
