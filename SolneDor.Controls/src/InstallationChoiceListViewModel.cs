/*
 * Lists the configured installations as choice entries, using a mode to decide which appear and
 * which can be selected, based on InstallationManager's running IDs. The OK command is enabled
 * only when an entry is selected and the caller's predicate accepts its installation ID. That
 * check is re-raised on entry changes, connection state, authorization and license events. OK and
 * Cancel set DialogResult to true or false, which stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    public class InstallationChoiceListViewModel : AbstractListViewModel<InstallationChoiceViewModel>
    {
        protected InstallationChoiceMode Mode { get; }

        private Predicate<Guid> _okExecuteCheck;

        private bool? _dialogResult = null;
        public bool? DialogResult { set { Set(ref _dialogResult, value); } get { return _dialogResult; } }

        private string _description = string.Empty;
        public string Description { set { Set(ref _description, value); } get { return _description; } }

        public RelayCommand OkCommand { get; }
        private void OkExecute()
        {
            DialogResult = true;
        }
        /// <summary>
        /// No selection gives false; otherwise the caller's predicate decides for the selected
        /// entry's installation ID.
        /// </summary>
        protected virtual bool OkCanExecute()
        {
            if (SelectedEntry == null)
                return false;
            return _okExecuteCheck.Invoke(SelectedEntry.InstallationID);
        }

        public RelayCommand CancelCommand { get; }
        private void CancelExecute()
        {
            DialogResult = false;
        }

        /// <summary>
        /// The running IDs are sampled once here, so each entry's inclusion and IsSelectedEnabled
        /// stay fixed. Later events only refresh OkCommand's can-execute state.
        /// </summary>
        public InstallationChoiceListViewModel(InstallationChoiceMode mode, Predicate<Guid> okCanExecute)
        {
            Mode = mode;

            List<Guid> runningInstallationIDs = InstallationManager.GetInstance().GetInstallationIDs();
            foreach (InstallationSettings installationSettings in ConfigurationManager.Conf.Installations)
            {
                bool createViewModel = false;
                bool selectableViewModel = false;
                // All includes and enables every installation. AllCEDD includes all and enables
                // running ones; AllDECD includes all and enables non-running ones. Connected
                // includes only running and Disconnected only non-running ones, both enabled. Any
                // other value includes nothing.
                switch (mode)
                {
                    case InstallationChoiceMode.All:
                        createViewModel = true;
                        selectableViewModel = true;
                        break;
                    case InstallationChoiceMode.AllCEDD:
                        createViewModel = true;
                        selectableViewModel = runningInstallationIDs.Contains(installationSettings.InstallationID);
                        break;
                    case InstallationChoiceMode.AllDECD:
                        createViewModel = true;
                        selectableViewModel = !runningInstallationIDs.Contains(installationSettings.InstallationID);
                        break;
                    case InstallationChoiceMode.Connected:
                        createViewModel = runningInstallationIDs.Contains(installationSettings.InstallationID);
                        selectableViewModel = true;
                        break;
                    case InstallationChoiceMode.Disconnected:
                        createViewModel = !runningInstallationIDs.Contains(installationSettings.InstallationID);
                        selectableViewModel = true;
                        break;
                }

                if (createViewModel)
                {
                    InstallationChoiceViewModel choice = CreateNew(installationSettings);
                    // Every entry starts unselected.
                    choice.IsSelected = false;
                    choice.IsSelectedEnabled = selectableViewModel;
                    Elements.Add(choice);
                }
            }

            // Adapts the two-argument connection event to InstallationChanged, dropping the new
            // state.
            InstallationManager.GetInstance().ConnectionStateChanged += (Guid installationID, Base.ConnectionState newState) =>
            {
                InstallationChanged(installationID);
            };
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;

            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;

            // OkCommand is assigned after the subscriptions, which is why the handlers use ?. in
            // case an event fires first.
            _okExecuteCheck = okCanExecute;
            OkCommand = new RelayCommand((param) => OkExecute(), (param) => OkCanExecute());
            CancelCommand = new RelayCommand((param) => CancelExecute());
        }

        /// <summary>
        /// Marshals to the UI thread; the ID is unused and only OK's can-execute state is
        /// refreshed.
        /// </summary>
        private void InstallationChanged(Guid installationID)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid>(InstallationChanged), installationID);
                return;
            }

            OkCommand?.FireCanExecuteChanged();
        }

        protected override void OnChange()
        {
            base.OnChange();
            OkCommand?.FireCanExecuteChanged();
        }

        /// <summary>
        /// Passes this list's OnChange as the entry callback, so a change in any entry refreshes
        /// OK.
        /// </summary>
        protected virtual InstallationChoiceViewModel CreateNew(InstallationSettings installationSettings)
        {
            return new InstallationChoiceViewModel(installationSettings, OnChange);
        }
    }

    public class InstallationChoiceViewModel : AbstractViewModel
    {
        private Action _onChangeCallback;

        public InstallationSettings InstallationSettings { get; protected set; }

        public Guid InstallationID { get { return InstallationSettings.InstallationID; } }

        public InstallationChoiceViewModel(InstallationSettings installationSettings, Action onChange)
        {
            InstallationSettings = installationSettings;
            _onChangeCallback = onChange;
            UpdateAll();
        }

        protected virtual void UpdateAll()
        {
            UpdateText();
        }

        /// <summary>
        /// Shows "Name (Host)" when they differ, for example Name "Lobby" with Host "srv1" gives
        /// "Lobby (srv1)". Otherwise it shows the host, or an empty string when the host is null.
        /// </summary>
        private void UpdateText()
        {
            if (!InstallationSettings.Name.Equals(InstallationSettings.EntityMgr.Host))
            {
                Text = $"{InstallationSettings.Name} ({InstallationSettings.EntityMgr.Host})";
            }
            else
            {
                Text = InstallationSettings.EntityMgr.Host ?? "";
            }
        }

        /// <summary>
        /// Forwards an entry change to the owning list, if a callback was given.
        /// </summary>
        protected override void OnChange()
        {
            if (_onChangeCallback != null)
                _onChangeCallback();
        }
    }
}
