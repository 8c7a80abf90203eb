/*
 * Backs the general page of a user's configuration. UpdateViewModel loads the activation flag,
 * name and description from the user entity into bound dependency properties, UpdateEntity writes
 * them back, and DataValid checks the name before the base checks run. Edits to IsActivated, Name
 * and Description go to the shared OnPagePropertyChanged handler, and so do group-list changes
 * relayed through the base callback. Loads from the entity raise IgnoreModified around the
 * assignments, so those handlers run while the flag is set.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.User;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Windows;

namespace SolneDor.ConfigurationUI {
    public class UserGeneralConfigPageViewModel : UserConfigPageViewModel {
        #region Callbacks
        /// <summary>
        /// Receives GroupsVM after each group change; it may stay null, in which case GroupsChange
        /// only raises the page notification.
        /// </summary>
        public Action<GroupListViewModel> OnGroupsChange;
        #endregion Callbacks

        #region DependencyProperties
        public bool IsActivated {
            get { return (bool)GetValue(IsActivatedProperty); } // get the value stored in the IsActivatedProperty.
            set { SetValue(IsActivatedProperty, value); } // store the value into the IsActivatedProperty.
        }
        /// <summary>
        /// Defaults to true and uses the shared page handler, so toggling it takes the same path as
        /// the other edited fields.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(UserGeneralConfigPageViewModel), new UIPropertyMetadata(true, ConfigPageViewModel.OnPagePropertyChanged));

        public bool IsActivatedEnabled {
            get { return (bool)GetValue(IsActivatedEnabledProperty); } // get the value stored in the IsActivatedEnabledProperty.
            set { SetValue(IsActivatedEnabledProperty, value); } // store the value into the IsActivatedEnabledProperty.
        }
        /// <summary>
        /// Has no change callback, so setting it never reaches OnPagePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsActivatedEnabledProperty = DependencyProperty.Register("IsActivatedEnabled", typeof(bool), typeof(UserGeneralConfigPageViewModel), new UIPropertyMetadata(true));

        public string Name {
            get { return (string)GetValue(NameProperty); } // get the value stored in the NameProperty.
            set { SetValue(NameProperty, value); } // store the value into the NameProperty.
        }
        /// <summary>
        /// Only a callback is given, so the value is null until UpdateViewModel loads the entity
        /// name.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(UserGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public string Description {
            get { return (string)GetValue(DescriptionProperty); } // get the value stored in the DescriptionProperty.
            set { SetValue(DescriptionProperty, value); } // store the value into the DescriptionProperty.
        }
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(UserGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        #endregion DependencyProperties

        #region Private methods
        /// <summary>
        /// Called through the base OnGroupsChangeCallback. It raises the page handler with default
        /// event args, because no single dependency property changed, and then passes the current
        /// GroupsVM to the subscriber.
        /// </summary>
        private void GroupsChange() {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
            if(OnGroupsChange != null) {
                OnGroupsChange(GroupsVM);
            }
        }
        #endregion Private methods

        #region Constructor
        public UserGeneralConfigPageViewModel(SolneDor.BusinessLogic.HeavyweightEntities.User model) : base(model) {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            OnGroupsChangeCallback = GroupsChange;
            IgnoreModified = false;
        }
        #endregion Constructor

        #region Override ConfigPageViewModel
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified) {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // The flag is raised after the base call and cleared at the end whatever
            // ignoreModified was, so the callbacks fired by these assignments run with it set.
            IgnoreModified = true;
            IsActivated = LayerHeavyweightEntity.Enabled;
            IsActivatedEnabled = !IsAdministratorUser; // admin may not be disabled
            Name = LayerHeavyweightEntity.Name;
            // Description is read through a cast to User; a layer entity of another type would
            // throw InvalidCastException here.
            Description = ((SolneDor.BusinessLogic.HeavyweightEntities.User)LayerHeavyweightEntity).Description;
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent) {
            base.UpdateEntity(entityAgent);
            LayerHeavyweightEntity.Enabled = IsActivated;
            LayerHeavyweightEntity.Name = Name;
            ((SolneDor.BusinessLogic.HeavyweightEntities.User)LayerHeavyweightEntity).Description = Description;
        }

        public override DataValidResult DataValid() {
            // The name check runs first and returns early, so base.DataValid runs only when the
            // name passes.
            DataValidResult baseValidation = NameValid(Name);
            if(!baseValidation.IsValid) {
                // Example: if NameValid fails with Message "" and Name is "bob", the result
                // carries AddEntityNameNotUniqueUser formatted with "bob". A non-empty message
                // from NameValid is passed through unchanged.
                bool errorEmptyMessageFromBase = baseValidation.Message == null || baseValidation.Message.Equals(string.Empty);
                string message = string.Format(Resource1.AddEntityNameNotUniqueUser, Name);
                string errorMessage = errorEmptyMessageFromBase ? message : baseValidation.Message;
                return new DataValidResult(false, errorMessage);
            }
            return base.DataValid();
        }
        #endregion Override ConfigPageViewModel
    }
}
