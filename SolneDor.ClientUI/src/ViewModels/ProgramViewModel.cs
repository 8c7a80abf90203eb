/*
 * Gathers platform, build, user, license and server details for one installation and exposes them
 * as dependency properties for an information dialog. The constructor reads everything once
 * through ShowInformations. The bitness flags, administrator flag, build date and password expiry
 * each have a paired AsString property, which static change callbacks recompute through instance
 * methods. A fixed DateTime stands for "no date" and maps to an empty or unlimited text. The Ok
 * command only sets DialogResult to true.
 */
using System;
using System.Windows;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ClientUI.ViewModels
{
    public class ProgramViewModel : DependencyObject
    {
        /// <summary>
        /// Sentinel for an absent date. It is used as the default of Date and PasswordExpires, for
        /// a build date that cannot be read, and for passwords that never expire. A real date equal
        /// to it would be shown as absent.
        /// </summary>
        static private DateTime dateTimeDefault = new DateTime(1970, 1, 1, 12, 0, 0, 0);
        #region Properties

        #region OperatingSystem64
        /// <summary>
        /// The default is null, and WPF calls the change callback only when the value actually
        /// changes. OperatingSystemAsString therefore stays empty until a non-null value is set;
        /// setting false then gives the 32-bit text.
        /// </summary>
        public static readonly DependencyProperty OperatingSystem64Property = DependencyProperty.Register("OperatingSystem64", typeof(bool?), typeof(ProgramViewModel), new PropertyMetadata(null, OnOperatingSystem64Change));
        public bool? OperatingSystem64
        {
            get { return (bool?)GetValue(OperatingSystem64Property); }
            set { SetValue(OperatingSystem64Property, value); }
        }

        private static void OnOperatingSystem64Change(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ProgramViewModel viewModel)
            {
                viewModel.OnOperatingSystem64Change();
            }
        }

        public static readonly DependencyProperty OperatingSystemAsStringProperty = DependencyProperty.Register("OperatingSystemAsString", typeof(string), typeof(ProgramViewModel), new PropertyMetadata(string.Empty));
        public string OperatingSystemAsString
        {
            get { return (string)GetValue(OperatingSystemAsStringProperty); }
            set { SetValue(OperatingSystemAsStringProperty, value); }
        }
        #endregion

        #region Process64
        /// <summary>
        /// Follows the same pattern as OperatingSystem64 and fills ProcessAsString.
        /// </summary>
        public static readonly DependencyProperty Process64Property = DependencyProperty.Register("Process64", typeof(bool?), typeof(ProgramViewModel), new PropertyMetadata(null, OnProcess64Change));
        public bool? Process64
        {
            get { return (bool?)GetValue(Process64Property); }
            set { SetValue(Process64Property, value); }
        }

        private static void OnProcess64Change(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ProgramViewModel viewModel)
            {
                viewModel.OnProcess64Change();
            }
        }

        public static readonly DependencyProperty ProcessAsStringProperty = DependencyProperty.Register("ProcessAsString", typeof(string), typeof(ProgramViewModel), new PropertyMetadata(string.Empty));
        public string ProcessAsString
        {
            get { return (string)GetValue(ProcessAsStringProperty); }
            set { SetValue(ProcessAsStringProperty, value); }
        }
        #endregion

        #region Version
        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(string), typeof(ProgramViewModel), new PropertyMetadata(string.Empty));
        public string Version
        {
            get { return (string)GetValue(VersionProperty); }
            set { SetValue(VersionProperty, value); }
        }
        #endregion

        #region Date
        /// <summary>
        /// The default is the sentinel, so setting Date to the sentinel raises no change.
        /// DateAsString then keeps its empty default, which matches what OnDateChange would
        /// produce.
        /// </summary>
        public static readonly DependencyProperty DateProperty = DependencyProperty.Register("Date", typeof(DateTime), typeof(ProgramViewModel), new PropertyMetadata(dateTimeDefault, OnDateChange));
        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        private static void OnDateChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ProgramViewModel viewModel)
            {
                viewModel.OnDateChange();
            }
        }

        public static readonly DependencyProperty DateAsStringProperty = DependencyProperty.Register("DateAsString", typeof(string), typeof(ProgramViewModel), new PropertyMetadata(string.Empty));
        public string DateAsString
        {
            get { return (string)GetValue(DateAsStringProperty); }
            set { SetValue(DateAsStringProperty, value); }
        }
        #endregion

        #region UserName
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(ProgramViewModel), new PropertyMetadata(string.Empty));
        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }
        #endregion

        #region Profile
        public static readonly DependencyProperty ProfileProperty = DependencyProperty.Register("Profile", typeof(string), typeof(ProgramViewModel), new PropertyMetadata(string.Empty));
        public string Profile
        {
            get { return (string)GetValue(ProfileProperty); }
            set { SetValue(ProfileProperty, value); }
        }
        #endregion

        #region Administrator
        /// <summary>
        /// Null by default, so AdministratorAsString stays empty until a value arrives; true and
        /// false each produce a resource text.
        /// </summary>
        public static readonly DependencyProperty AdministratorProperty = DependencyProperty.Register("Administrator", typeof(bool?), typeof(ProgramViewModel), new PropertyMetadata(null, OnAdministratorChange));
        public bool? Administrator
        {
            get { return (bool?)GetValue(AdministratorProperty); }
            set { SetValue(AdministratorProperty, value); }
        }

        private static void OnAdministratorChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ProgramViewModel viewModel)
            {
                viewModel.OnAdministratorChange();
            }
        }

        public static readonly DependencyProperty AdministratorAsStringProperty = DependencyProperty.Register("AdministratorAsString", typeof(string), typeof(ProgramViewModel), new PropertyMetadata(string.Empty));
        public string AdministratorAsString
        {
            get { return (string)GetValue(AdministratorAsStringProperty); }
            set { SetValue(AdministratorAsStringProperty, value); }
        }
        #endregion

        #region PasswordExpires
        public static readonly DependencyProperty PasswordExpiresProperty = DependencyProperty.Register("PasswordExpires", typeof(DateTime), typeof(ProgramViewModel), new PropertyMetadata(dateTimeDefault, OnPasswordExpiresChange));
        public DateTime PasswordExpires
        {
            get { return (DateTime)GetValue(PasswordExpiresProperty); }
            set { SetValue(PasswordExpiresProperty, value); }
        }

        private static void OnPasswordExpiresChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ProgramViewModel viewModel)
            {
                viewModel.OnPasswordExpiresChange();
            }
        }

        /// <summary>
        /// The default is the unlimited text, so it already agrees with a PasswordExpires left at
        /// the sentinel, for which no change callback fires.
        /// </summary>
        public static readonly DependencyProperty PasswordExpiresAsStringProperty = DependencyProperty.Register("PasswordExpiresAsString", typeof(string), typeof(ProgramViewModel), new PropertyMetadata(Resource1.Program_PasswordValidity_Unlimited));
        public string PasswordExpiresAsString
        {
            get { return (string)GetValue(PasswordExpiresAsStringProperty); }
            set { SetValue(PasswordExpiresAsStringProperty, value); }
        }
        #endregion

        #region INR
        /// <summary>
        /// Shows "0" until ShowInformations sets the license's installation number.
        /// </summary>
        public static readonly DependencyProperty INRProperty = DependencyProperty.Register("INR", typeof(string), typeof(ProgramViewModel), new PropertyMetadata("0"));
        public string INR
        {
            get { return (string)GetValue(INRProperty); }
            set { SetValue(INRProperty, value); }
        }
        #endregion

        #region Server
        public static readonly DependencyProperty ServerProperty = DependencyProperty.Register("Server", typeof(string), typeof(ProgramViewModel), new PropertyMetadata(string.Empty));
        public string Server
        {
            get { return (string)GetValue(ServerProperty); }
            set { SetValue(ServerProperty, value); }
        }
        #endregion

        #region DialogResult
        /// <summary>
        /// Registered without metadata, so it starts null; OnOk is the only code here that sets it.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(bool?), typeof(ProgramViewModel));
        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        #endregion
        #endregion

        #region Methods

        private void OnOperatingSystem64Change()
        {
            // GetValueOrDefault turns null into false, so resetting to null after a value shows
            // the 32-bit text.
            OperatingSystemAsString = OperatingSystem64.GetValueOrDefault() ? Resource1.Bit64 : Resource1.Bit32;
        }
        private void OnProcess64Change()
        {
            ProcessAsString = Process64.GetValueOrDefault() ? Resource1.Bit64 : Resource1.Bit32;
        }
        private void OnAdministratorChange()
        {
            AdministratorAsString = Administrator.GetValueOrDefault() ? Resource1.Program_Administrator_True : Resource1.Program_Administrator_False;
        }
        private void OnDateChange()
        {
            // Example: a readable build date gives its long date string, while the sentinel gives
            // an empty string.
            DateAsString = Date != dateTimeDefault ? Date.ToLongDateString() : string.Empty;
        }
        private void OnPasswordExpiresChange()
        {
            // Unlike DateAsString, the sentinel here yields the unlimited text rather than an
            // empty one.
            PasswordExpiresAsString = PasswordExpires != dateTimeDefault ? PasswordExpires.ToLongDateString() : Resource1.Program_PasswordValidity_Unlimited;
        }
        #endregion

        #region Commands
        public RelayCommand Ok { get; private set; }
        public void OnOk()
        {
            DialogResult = true;
        }
        #endregion

        #region Constructor

        public ProgramViewModel(Guid installationID)
        {
            // The command ignores its parameter.
            this.Ok = new RelayCommand(param => this.OnOk());

            // Data is loaded synchronously, so creating the view model calls the installation's
            // auth, event, license and entity agents before the constructor returns.
            ShowInformations(installationID);
        }

        private void ShowInformations(Guid installationID)
        {
            InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(installationID);
            // The user record is looked up by the current user's ID and supplies the name, the
            // password expiry period and the last password change.
            var user = installationFacade.AuthAgent.GetUser(installationFacade.AuthAgent.CurrentUserID);
            var userProfile = installationFacade.EventAgent.GetCurrentUserProfile();

            // These flags move from null to a value, so their change callbacks fire and fill both
            // AsString properties.
            OperatingSystem64 = EnvironmentUtils.IsOperatingSystem64();
            Process64 = EnvironmentUtils.IsProcess64();
            // Produces the product name, the version name and, in parentheses, the formatted
            // product version.
            Version = string.Format("{0} {1} ({2})", OemResources.ProductName, OemResources.VersionName, ProductInfo.GetFormattedCurrentProductVersion());
            DateTime time;
            bool flag = EnvironmentUtils.TryGetBuildDate(out time);
            // A build date that cannot be read falls back to the sentinel, which leaves
            // DateAsString empty.
            Date =flag ? time : dateTimeDefault;
            UserName = user.Name;
            Profile = userProfile.Name;
            Administrator = installationFacade.AuthAgent.CurrentUserIsAdmin;
            int passExpireTime = user.PassExpireTime;
            // A PassExpireTime of -1 maps to the sentinel and so to the unlimited text. Any other
            // value is added as days to the converted last password change; for example, 90 gives
            // the date 90 days after that change.
            PasswordExpires = passExpireTime == -1 ? dateTimeDefault : TimeConversion.LongToDateTime(user.LastPassChange).AddDays(passExpireTime);
            INR = installationFacade.LicenseAgent.CurrentLicense.InstallationNumber;
            // Formats as host:port, followed by the server version in parentheses.
            Server = string.Format("{0}:{1} ({2})", installationFacade.LoginInfo.Host, installationFacade.LoginInfo.Port, installationFacade.EntityAgent.ServerVersionAsString);
        }
        #endregion
    }
}
