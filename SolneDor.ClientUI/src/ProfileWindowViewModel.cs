/*
 * Wraps a list of Profile objects for a WPF profile-selection window. Each profile becomes an
 * entry view model carrying its name as display text, and the window model keeps these entries in
 * an observable collection together with the selected entry. The constructor preselects the
 * current user profile of the installation when all profiles belong to one installation, and
 * otherwise the first entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;

namespace SolneDor.ClientUI
{
    public class ProfileWindowEntryViewModel : DependencyObject
    {
        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty
                .Register("DisplayText", typeof(string), typeof(ProfileWindowEntryViewModel), new UIPropertyMetadata(string.Empty));
        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public Profile Profile { get; private set; }
        /// <summary>
        /// Keeps the Profile so a selection can be matched back to it by ID, as the window model's
        /// constructor does.
        /// </summary>
        public ProfileWindowEntryViewModel(Profile p)
        {
            Profile = p;
            // The name is shown as is, so braces in a profile name are displayed literally.
            DisplayText = p.Name;
        }
    }

    public class ProfileWindowViewModel : DependencyObject
    {
        public static readonly DependencyProperty SelectedEntryProperty = DependencyProperty
            .Register("SelectedEntry", typeof(ProfileWindowEntryViewModel), typeof(ProfileWindowViewModel), new UIPropertyMetadata());
        public ProfileWindowEntryViewModel SelectedEntry
        {
            get { return (ProfileWindowEntryViewModel)GetValue(SelectedEntryProperty); }
            set { SetValue(SelectedEntryProperty, value); }
        }

        /// <summary>
        /// The default collection in the metadata is one instance shared by every object that never
        /// sets Entries; the constructor assigns its own collection instead.
        /// </summary>
        public static readonly DependencyProperty EntriesProperty = DependencyProperty
              .Register("Entries", typeof(ObservableCollection<ProfileWindowEntryViewModel>), typeof(ProfileWindowViewModel), new UIPropertyMetadata(new ObservableCollection<ProfileWindowEntryViewModel>()));
        public ObservableCollection<ProfileWindowEntryViewModel> Entries
        {
            get { return (ObservableCollection<ProfileWindowEntryViewModel>)GetValue(EntriesProperty); }
            set { SetValue(EntriesProperty, value); }
        }

        public ProfileWindowViewModel(List<Profile> profiles)
        {
            Entries = new ObservableCollection<ProfileWindowEntryViewModel>();

            // Entries keep the order of the profiles list.
            profiles.ForEach(p => Entries.Add(new ProfileWindowEntryViewModel(p)));

            // Profiles from two installations give two distinct IDs and thus Guid.Empty, so no
            // installation is looked up.
            List<Guid> installationIDs = profiles?.ConvertAll(p => p.InstallationID).Distinct().ToList() ?? new List<Guid>();
            Guid installationID = installationIDs.Count == 1 ? installationIDs[0] : Guid.Empty;

            // Looked up only when exactly one installation is involved; the resulting
            // CurrentUserProfile may still be null.
            Profile currentProfileEntity = !installationID.Equals(Guid.Empty) ? InstallationManager.GetInstance().GetInstallation(installationID).CurrentUserProfile : null;

            // Matches by Profile.ID, not by reference, so the current profile is found even when
            // it is a different instance with the same ID.
            var searchProfile = currentProfileEntity != null ? Entries.ToList().Find(p => p.Profile.ID == currentProfileEntity.ID) : null;

            // Falls back to the first entry when nothing matches; with no profiles SelectedEntry
            // stays null.
            if (searchProfile != null)
                SelectedEntry = searchProfile;
            else if (Entries.Count > 0)
                SelectedEntry = Entries[0];
        }
    }
}
