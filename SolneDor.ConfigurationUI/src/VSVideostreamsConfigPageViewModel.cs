/*
 * Backs the page that lists the video streams (profiles) of a multi-profile video source by name,
 * and lets the user add, delete or edit them. Add and delete change VideoSource, then call
 * Modified, reload the list through UpdateViewModel and notify the owner through
 * OnNumberOfVideoProfilesChanged. Editing only hands this page to OnEditVideoProfile. VideoSource
 * must be set before UpdateViewModel runs.
 */
using GalaSoft.MvvmLight.CommandWpf;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class VSVideostreamsConfigPageViewModel : VSConfigPageViewModel
    {
        private static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(VSVideostreamsConfigPageViewModel));
        private static readonly DependencyProperty CanChangeNumberProperty = DependencyProperty.Register("CanChangeNumber", typeof(bool), typeof(VSVideostreamsConfigPageViewModel));

        /// <summary>
        /// Source of the profile list, the add and delete operations, and the flag that says
        /// whether the number of profiles may change.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource;
        public MultiVideoServerConfiguration VideoServer;
        /// <summary>
        /// Created once and then cleared and refilled on each reload, so bindings keep the same
        /// collection instance.
        /// </summary>
        public ObservableCollection<string> Streams { get; private set; }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Optional callbacks supplied by the owner; each is checked for null before it is invoked.
        /// </summary>
        public System.Action<VSVideostreamsConfigPageViewModel> OnNumberOfVideoProfilesChanged;
        public System.Action<VSVideostreamsConfigPageViewModel> OnEditVideoProfile;

        public bool CanChangeNumber
        {
            get { return (bool)GetValue(CanChangeNumberProperty); }
            set { SetValue(CanChangeNumberProperty, value); }
        }

        public VSVideostreamsConfigPageViewModel() : base()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_VideoStreams;
            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            // Names are listed in the order of AllVideoProfiles, so SelectedIndex matches the
            // index passed to DeleteVideoProfile.
            var videoprofiles = VideoSource.AllVideoProfiles;
            if (Streams == null)
            {
                Streams = new ObservableCollection<string>();
            }
            Streams.Clear();
            foreach (var profile in videoprofiles)
            {
                Streams.Add(profile.Name.Value);
            }            
            CanChangeNumber = VideoSource.CanChangeNumberOfVideoProfiles;
            IgnoreModified = false;
        }

        #region "Methoden"

        internal void AddVideoProfile()
        {
            VideoSource.AddVideoProfile();
            Modified(this, new System.EventArgs());
            // Reloads the names at once, so Streams includes the new profile before the owner is
            // notified.
            UpdateViewModel(EntityAgent, false);
            if (OnNumberOfVideoProfilesChanged != null)
            {
                OnNumberOfVideoProfilesChanged.Invoke(this);
            }
        }

        internal void DeleteVideoProfile()
        {
            int selectedIndex = SelectedIndex;
            // After a deletion the previous entry is selected if it still exists. Example: with
            // three streams, deleting index 2 gives newIndex 1, and two streams remain, so index 1
            // is selected. Deleting index 0 gives -1, and the selection is left alone.
            int newIndex = SelectedIndex - 1;
            VideoSource.DeleteVideoProfile(selectedIndex);
            Modified(this, new System.EventArgs());
            UpdateViewModel(EntityAgent, false);
            if (newIndex > -1 && Streams.Count > newIndex)
            {
                SelectedIndex = newIndex;
            }
            if (OnNumberOfVideoProfilesChanged != null)
            {
                OnNumberOfVideoProfilesChanged.Invoke(this);
            }
        }

        internal void EditVideoProfile()
        {
            if (OnEditVideoProfile != null)
            {
                OnEditVideoProfile.Invoke(this);
            }
        }

        #endregion

    }
}
