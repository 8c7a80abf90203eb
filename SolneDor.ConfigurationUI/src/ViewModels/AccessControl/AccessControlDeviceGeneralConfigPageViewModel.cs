using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
    /// <summary>
    /// General page of an access control device: enabled flag, name, and the address and log-in it is reached at, as
    /// far as its plug-in lets them be set (CanSetHostOrIP, CanSetPort, CanAuthenticate).
    /// </summary>
    public class AccessControlDeviceGeneralConfigPageViewModel : ConfigPageViewModelNew
    {
        private bool _isActivated;
        private string _name;
        private string _ip;
        private int _port;
        private string _user;
        private string _password;

        private GenericAccessControl Device => LayerHeavyweightEntity as GenericAccessControl;

        public bool IsActivated { get => _isActivated; set => Set(ref _isActivated, value); }

        public string Name { get => _name; set => Set(ref _name, value); }

        public string IP { get => _ip; set => Set(ref _ip, value); }

        public int Port { get => _port; set => Set(ref _port, value); }

        public string User { get => _user; set => Set(ref _user, value); }

        public string Password { get => _password; set => Set(ref _password, value); }

        public bool CanSetHostOrIP => Device?.CanSetHostOrIP ?? false;

        public bool CanSetPort => Device?.CanSetPort ?? false;

        public bool CanAuthenticate => Device?.CanAuthenticate ?? false;

        public AccessControlDeviceGeneralConfigPageViewModel()
        {
            PageCaption = Resource1.Common_General;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;
            IsActivated = Device.Enabled;
            Name = Device.Name;
            IP = Device.IP;
            Port = Device.Port;
            User = Device.User;
            Password = Device.Password;
            RaisePropertyChanged(nameof(CanSetHostOrIP));
            RaisePropertyChanged(nameof(CanSetPort));
            RaisePropertyChanged(nameof(CanAuthenticate));
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            Device.Enabled = IsActivated;
            Device.Name = Name;
            Device.IP = IP;
            Device.Port = Port;
            Device.User = User;
            Device.Password = Password;
        }

        public override DataValidResult DataValid()
        {
            DataValidResult nameValid = NameValid(Name);
            return nameValid.IsValid ? base.DataValid() : nameValid;
        }
    }
}
