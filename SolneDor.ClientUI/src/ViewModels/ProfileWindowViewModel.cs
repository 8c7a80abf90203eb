/*
 * Builds the view model behind a profile-selection window: each Profile is wrapped in an entry
 * whose DisplayText is exposed as a WPF dependency property, and the window model gathers these
 * entries and picks an initial selection. The selection is the installation's current user profile
 * when every profile shares one installation ID and that profile is in the list; otherwise it is
 * the first entry.
 */
using GalaSoft.MvvmLight.Threading;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// Class ViewModel for Profile Selection.
    /// </summary> 
    public class ProfileWindowEntryViewModel : DependencyObject
    {
        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register("DisplayText", typeof(string), typeof(ProfileWindowEntryViewModel), new UIPropertyMetadata(string.Empty));

        public Profile Profile { get; private set; }
        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }


        public ProfileWindowEntryViewModel(Profile p)
        {
            Profile = p;
            DisplayText = p.Name;
        }
    }


    /// <summary>
    /// Class ViewModel for Profile Selection.
    /// </summary> 
    public class ProfileWindowViewModel : DependencyObject
    {
        public static readonly DependencyProperty SelectedEntryProperty = DependencyProperty.Register("SelectedEntry", typeof(ProfileWindowEntryViewModel), typeof(ProfileWindowViewModel), new UIPropertyMetadata(null));
        /// <summary>
        /// The default collection in this metadata is one instance shared by every owner that never
        /// sets Entries, so the constructor assigns a fresh collection before adding to it.
        /// </summary>
        public static readonly DependencyProperty EntriesProperty = DependencyProperty.Register("Entries", typeof(ObservableCollection<ProfileWindowEntryViewModel>), typeof(ProfileWindowViewModel), new UIPropertyMetadata(new ObservableCollection<ProfileWindowEntryViewModel>()));

        public ProfileWindowEntryViewModel SelectedEntry
        {
            get { return (ProfileWindowEntryViewModel)GetValue(SelectedEntryProperty); }
            set { SetValue(SelectedEntryProperty, value); }
        }

        public ObservableCollection<ProfileWindowEntryViewModel> Entries
        {
            get { return (ObservableCollection<ProfileWindowEntryViewModel>)GetValue(EntriesProperty); }
            set { SetValue(EntriesProperty, value); }
        }



        public ProfileWindowViewModel(List<Profile> profiles)
        {
            Entries = new ObservableCollection<ProfileWindowEntryViewModel>();
            // Entries keep the order of the input list, which decides the fallback selection
            // below.
            profiles.ForEach(p => 
            {
                Entries.Add(new ProfileWindowEntryViewModel(p));
            });

            var profileInstallationGuids = profiles?.ConvertAll(p => p.InstallationID)?.Distinct()?.ToList() ?? new List<Guid>();

            // Example: profiles from installations A, A and B give two distinct IDs, so
            // installationGuid is Guid.Empty and no current profile is looked up.
            var installationGuid = profileInstallationGuids.Count == 1 ? profileInstallationGuids[0] : Guid.Empty;

            var currentProfileEntity = installationGuid.Equals(Guid.Empty) ? null : InstallationManager.GetInstance().GetInstallation(installationGuid).CurrentUserProfile;

            // Matching is by profile ID, so a current profile absent from the list leaves
            // currentProfileVm null.
            var currentProfileVm = currentProfileEntity == null ? null : Entries.ToList().Find(p => p.Profile.ID == currentProfileEntity.ID);
            if (currentProfileVm != null)
            {
                SelectedEntry = currentProfileVm;
                return;
            }
            

            // With an empty list SelectedEntry stays null.
            if (Entries.Count > 0)
            {
                SelectedEntry = Entries[0];
            }

        }
    }
}
