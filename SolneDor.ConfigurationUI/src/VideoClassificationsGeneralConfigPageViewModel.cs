/*
 * Backs the general video classification configuration page, which holds a bindable list of
 * classification wrappers, add and delete commands, and the DefaultSecondStream option.
 * UpdateViewModel loads wrappers from the layer entity, hooks every wrapper edit and every list
 * change to OnPagePropertyChanged, and rebuilds the commands. UpdateEntity writes all wrappers
 * back, assigns IDs to new classifications, and stores DefaultSecondStream both in the entity and
 * in the global configuration. CheckName enforces unique names, and both the add dialog loop and
 * each wrapper's rename use it. The commands are created in UpdateViewModel, so they stay null
 * until it has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Configuration page (general)
    /// </summary>
    public class VideoClassificationsGeneralConfigPageViewModel : ConfigPageViewModel 
	{
        /// <summary>
        /// Default constructor
        /// </summary>
        public VideoClassificationsGeneralConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }

        /// <summary>
        /// Configuration entries
        /// </summary>
        private ObservableCollection<VideoClassificationWrapper> _entries;
        public ObservableCollection<VideoClassificationWrapper> Entries
        {
            get { return this._entries; }
            private set
            {
                if (object.Equals(this._entries, value))
                {
                    return;
                }
                this._entries = value;
                this.RaisePropertyChanged("Entries");
            }
        }

        /// <summary>
        /// Passes empty event arguments. It serves both as the callback handed to each wrapper and
        /// as the handler for the collection's changes.
        /// </summary>
        private void OnEntriesChange()
        {
            OnPagePropertyChanged(this, new System.Windows.DependencyPropertyChangedEventArgs());
        }

        private bool CheckName(string name)
        {
           
            // Compares exactly and case-sensitively against every entry, including ones ticked for
            // deletion but not yet removed, and returns true when the name is free. Entries must
            // already have been set by UpdateViewModel.
            return !Entries.ToList().Exists(e => e.Name.Equals(name));
        }

        /// <summary>
        /// Option to enable second stream by default
        /// </summary>
		private bool _defaultSecondStream;
        public bool DefaultSecondStream
        {
            get { return _defaultSecondStream; }
            set
            {
                if (_defaultSecondStream != value)
                {
                    _defaultSecondStream = value;
                    OnPropertyChanged(false, "DefaultSecondStream");
                    OnPagePropertyChanged(this, new System.Windows.DependencyPropertyChangedEventArgs());
                }
            }
        }

        #region Commands

        /// <summary>
        /// Add command
        /// </summary>
		private SolneDor.Base.RelayCommand _add;
        public SolneDor.Base.RelayCommand Add
        {
            get { return this._add; }
            private set
            {
                if (object.Equals(this._add, value))
                {
                    return;
                }
                this._add = value;
                this.RaisePropertyChanged("Add");
            }
        }

        /// <summary>
        /// Add command
        /// </summary>
        private SolneDor.Base.RelayCommand _add10;
        public SolneDor.Base.RelayCommand Add10
        {
            get { return this._add10; }
            private set
            {
                if (object.Equals(this._add10, value))
                {
                    return;
                }
                this._add10 = value;
                this.RaisePropertyChanged("Add10");
            }
        }

        private void DoAdd(int count)
        {
            // Each iteration is a separate prompt, so Add10 shows up to ten dialogs. Cancelling
            // one skips only that entry and moves on to the next.
            for (int i = 0; i < count; i++)
            {
                var name = Resource1.Configuration_VideoClassifications_AddMessage;

                var uc = new GetNameViewModel();
                uc.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                uc.Message = name;
                uc.Name = string.Empty;

                bool? res;
                do
                {
                    var v = new GetNameView { DataContext = uc };
                    if (!uc.Initialized) v.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    res = VmsDialogs.ShowDialog(v);
                    uc.UpdateConfiguration();
                } while (res == true && !CheckName(uc.Name));

                if (res == true)
                {
                    var entry = VideoClassificationWrapper.CreateNew(CheckName, OnEntriesChange);
                    // Setting Name before the entry is added fires the wrapper's change handler
                    // and marks it changed. Adding it then raises CollectionChanged, which signals
                    // the page again.
                    entry.Name = uc.Name;
                    Entries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Delete command
        /// </summary>
		private SolneDor.Base.RelayCommand _delete;
        public SolneDor.Base.RelayCommand Delete
        {
            get { return this._delete; }
            private set
            {
                if (object.Equals(this._delete, value))
                {
                    return;
                }
                this._delete = value;
                this.RaisePropertyChanged("Delete");
            }
        }

        private void DoDelete()
        {
            var qqq = new List<VideoClassificationWrapper>(Entries);
            // Predefined classifications (IDs 1 to 5) stay even when their Delete box is ticked,
            // because DeleteEnabled is false for them.
            qqq.RemoveAll(e => e.DeleteEnabled && e.Delete);
            // Works on a copy and then refills the same collection instance, so the
            // CollectionChanged handler attached in UpdateViewModel stays in place.
            Entries.ClearAndAddRange(qqq);
        }

        #endregion Commands

        #region ConfigPageViewModel

        /// <summary>
        /// Update this view model from the entity agent
        /// </summary>
        /// <param name="entityAgent">Entity agent</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;


            var videoClassifications = (VideoClassifications)LayerHeavyweightEntity;
            var list = VideoClassificationWrapper.Convert(
                videoClassifications.Classifications, this.CheckName, OnEntriesChange);
            this.Entries = new ObservableCollection<VideoClassificationWrapper>(list);
            // A new collection is built on each load, so the handler is attached to it here.
            // Wrapper edits reach OnEntriesChange through the callback passed to Convert.
            this.Entries.CollectionChanged += (sender, e) => { OnEntriesChange(); };

            Add = new SolneDor.Base.RelayCommand(obj => DoAdd(1));
            Add10 = new SolneDor.Base.RelayCommand(obj => DoAdd(10));
            Delete = new SolneDor.Base.RelayCommand(obj => DoDelete());

            // Loaded from the global configuration rather than from the entity, while
            // IgnoreModified is still true.
            DefaultSecondStream = ConfigurationManager.Conf.DefaultSecondStream;
            IgnoreModified = false;
        }

        /// <summary>
        /// Update the entity agent from this view model
        /// </summary>
        /// <param name="entityAgent">Entity agent</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            
            // Passing false takes every wrapper, including ones with Delete ticked that DoDelete
            // has not yet removed.
            var qqq = VideoClassificationWrapper.Convert(Entries.ToList(), false);
            // New classifications carry ID -1, and each one gets the current NextID, which then
            // increments. With NextID at 7, two new entries become 7 and 8, and NextID ends at 9.
            // The IDs land on the wrapped objects, so a later save does not renumber them.
            qqq.ForEach(e => { if (e.ID < 0) { e.ID = ((VideoClassifications)LayerHeavyweightEntity).NextID++; } });
            ((VideoClassifications)LayerHeavyweightEntity).Classifications.Clear();
            ((VideoClassifications)LayerHeavyweightEntity).Classifications.AddRange(qqq);

            ((VideoClassifications)LayerHeavyweightEntity).DefaultSecondStream = DefaultSecondStream;
            // Also written to the global configuration, which is where UpdateViewModel reads it
            // back on the next load.
            ConfigurationManager.Conf.DefaultSecondStream = DefaultSecondStream;
            
        }
        #endregion ConfigPageViewModel
    }
}
