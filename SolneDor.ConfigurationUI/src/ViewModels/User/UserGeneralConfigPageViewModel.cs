/*
 * Backs the general page of a user: activation, name, description and, for Active Directory
 * accounts, the chosen directory user. UpdateViewModel copies the layer entity into the bound
 * properties, UpdateEntity writes them back, and DataValid vets the name first. Picking a
 * directory user sets Name at once but keeps the SID in a field, which UpdateEntity writes only
 * when it is non-empty. Group selection changes arrive through the base page's
 * OnGroupsChangeCallback and are passed on to OnGroupsChange with the current GroupsVM.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ManagedUPnP;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using Tulpep.ActiveDirectoryObjectPicker;
using HeavyweightEntities = SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.User
{
    public class UserGeneralConfigPageViewModel : UserConfigPageViewModel
    {
        #region Constructor

        public UserGeneralConfigPageViewModel(HeavyweightEntities.User model)
            : base(model)
        {
            // While IgnoreModified is true, OnPropertyChanged does not flag the layer as modified,
            // so setting up the page never counts as an edit.
            IgnoreModified = true;

            PageCaption = Resource1.Common_General;

            // The base page calls OnGroupsChangeCallback whenever a group is ticked or unticked;
            // this hooks this class's own GroupsChange into it.
            OnGroupsChangeCallback += GroupsChange;

            ChangeActiveDirectoryUserCommand = new RelayCommand(param => this.ChangeActiveDirectoryUser());

            // Set on the fields directly, so no change notification is raised.
            _isActivatedEnabled = true;
            _isActivated = true;

            IgnoreModified = false;
        }

        #endregion

        #region Binding
        private bool _isNormalUser;
        private bool _isActivated;
        private bool _isActivatedEnabled;
        private string _name;
        /// <summary>
        /// SID string of the directory user last picked; empty until a pick succeeds.
        /// </summary>
        private string _secureId = string.Empty;
        private string _description;

        private string _activeDirectoryTooltip = string.Empty;
        public string ActiveDirectoryTooltip
        {
            get { return _activeDirectoryTooltip; }
            // The setter raises no change notification, unlike the other bound properties.
            set { _activeDirectoryTooltip = value; }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                _isActivated = value;
                OnPropertyChanged(false, "IsActivated");
            }
        }
        public bool IsActivatedEnabled
        {
            get { return _isActivatedEnabled; }
            set
            {
                _isActivatedEnabled = value;
                OnPropertyChanged(false, "IsActivatedEnabled");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(false, "Name");
            }
        }
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged(false, "Description");
            }
        }


        public RelayCommand ChangeActiveDirectoryUserCommand { get; }

        public bool IsActiveDirectoryUser
        {
            get => (!_isNormalUser);
        }

        //Action that is called every time OnGroupsChangeCallback is called with a GroupListViewModel as Param
        public Action<GroupListViewModel> OnGroupsChange;

        /// <summary>
        /// Reports a change of this page, then passes GroupsVM to any OnGroupsChange subscriber.
        /// </summary>
        void GroupsChange()
        {
            ConfigPageViewModel.OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));

            if (OnGroupsChange != null)
            {
                OnGroupsChange(GroupsVM);
            }
        }

        public bool IsNormalUser
        {
            get => _isNormalUser;
            set
            {
                _isNormalUser = value;
                OnPropertyChanged(false, "IsNormalUser");
            }
        }
        #endregion

        #region Actions

        /// <summary>
        /// Activating the GUI to choose the ActiveDirectory User
        /// </summary>
        private void ChangeActiveDirectoryUser()
        {
            // Without a domain this only warns; the picker still opens.
            if (!ActiveDirectoryUtils.IsDomainAvailable())
            {
                VmsDialogs.ShowWarning("", Resource1.NoDomainWarning);
            }

            DirectoryObjectPickerDialog picker = new DirectoryObjectPickerDialog
            {
                AllowedObjectTypes = ObjectTypes.Users,
                DefaultObjectTypes = ObjectTypes.Users,
                AllowedLocations = Locations.All,
                DefaultLocations = Locations.JoinedDomain,
                MultiSelect = false,
                ShowAdvancedView = true,
                AttributesToFetch = new Collection<string> { "objectSid" }
            };

            if (picker.ShowDialog() == DialogResult.OK)
            {
                var sidCache = EntityAgent.GetHeavyweightEntitiesByType<HeavyweightEntities.User>(EntityType.User);

                // objectSid is the only attribute requested, so index 0 holds its binary SID,
                // parsed from offset 0; Value below is its string form, such as S-1-5-...
                SecurityIdentifier securityIdentifier = new SecurityIdentifier((byte[])(picker.SelectedObject.FetchedAttributes[0]), 0);

                // Names are compared case-insensitively against every user of the installation; on
                // a clash the name and SID stay unchanged.
                if (sidCache.ReturnValue.Any(x => x.Name.Equals(picker.SelectedObject.Name, StringComparison.CurrentCultureIgnoreCase)))
                {
                    VmsDialogs.ShowInfo(String.Format(Resource1.AddEntityNameNotUniqueUser, picker.SelectedObject.Name), string.Empty);
                }
                else
                {
                    this.Name = picker.SelectedObject.Name;
                    // Kept only in the field until UpdateEntity; the Name setter above is what
                    // marks the page modified.
                    this._secureId = securityIdentifier.Value;
                }
            }
        }
        #endregion

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Set after the base call returns, since the base clears IgnoreModified on its way
            // out.
            IgnoreModified = true;

            IsActivated = LayerHeavyweightEntity.Enabled;
            // User 1001, the one IsAdministratorUser checks, cannot be deactivated from this page.
            IsActivatedEnabled = !IsAdministratorUser;
            Name = LayerHeavyweightEntity.Name;

            // For a layer entity that is not a User, Description, IsNormalUser and the tooltip
            // keep their earlier values.
            if (LayerHeavyweightEntity is HeavyweightEntities.User user)
            {
                Description = user.Description;

                IsNormalUser = !user.UseActiveDirectorySupport;
                if (!IsNormalUser)
                {
                    ActiveDirectoryTooltip = Resource1.ActiveDirectory_User_Name_Tooltip;
                }
            }

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            // The casts below assume the layer entity is a User.
            LayerHeavyweightEntity.Enabled = IsActivated;
            LayerHeavyweightEntity.Name = Name;
            ((HeavyweightEntities.User)LayerHeavyweightEntity).Description = Description;

            //Optionally: Update SecureID if Active Directory is activated
            if (!string.IsNullOrEmpty(_secureId))
            {
                ((HeavyweightEntities.User)LayerHeavyweightEntity).SecureId = _secureId;
            }
        }

        public override DataValidResult DataValid()
        {
            // The name is checked before the base rules, so a bad name is the only error shown.
            DataValidResult validNameResult = NameValid(this.Name);

            if (!validNameResult.IsValid)
            {
                var nameError = validNameResult.Message;
                bool isNameErrorEmpty = ((nameError == null) || nameError.Equals(string.Empty));

                // When NameValid gives no message, the not-unique text with the name stands in: an
                // empty message for name X shows AddEntityNameNotUniqueUser filled with X.
                var displayNameError = String.Format(Resource1.AddEntityNameNotUniqueUser, Name);

                var errorMessage = isNameErrorEmpty ? displayNameError : nameError;

                return new DataValidResult(false, errorMessage);
            }

            return base.DataValid();
        }
    }
}
