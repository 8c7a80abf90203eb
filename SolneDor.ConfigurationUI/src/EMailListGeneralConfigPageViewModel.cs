using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// View model for the general page of the e-mail list configuration.
    /// it is used by the UI-View to hold and modify the configuration globaly.
    /// </summary>
    public class EMailListGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region Entries
        /// <summary>
        /// A collection of all configured e-mail lists.
        /// </summary>
        public ObservableCollection<EMailListWrapper> Entries { get; private set; }

        /// <summary> Called when list entries changed (clear, add, remove). </summary>
        private void OnEntriesChange()
        {
            // Signals a page change with an empty event argument, so every add, remove or clear of
            // the list counts as a modification of the page.
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }
        #endregion
        #region Add command
        /// <summary>
        /// Names are compared case-sensitively and exactly; on a clash the user is warned and false
        /// is returned. Also handed to each wrapper so a later rename is checked against the same
        /// list.
        /// </summary>
        private bool CheckNameAvailable(string name)
        {
            if (Entries.ToList().Exists(e => e.Name.Equals(name)))
            {
                VmsDialogs.ShowWarning(string.Format(Resource1.Configuration_EMailList_List_NameNotUnique, name), string.Empty, null);
                return false;
            }

            return true;
        }

        /// <summary> User wants to add a new email list. </summary>
        public RelayCommand Add { get; private set; }

        /// <summary>
        /// Manage creation sequence - including the name dialog.
        /// </summary>
        private void DoAdd()
        {
            var addMessage = Resource1.Configuration_EMailList_List_AddMessage;

            GetNameViewModel getNameViewModel = new GetNameViewModel();
            getNameViewModel.Title = Resource1.Configuration_EMailList_List_Name;
            getNameViewModel.TitleWithColon = Resource1.Configuration_EMailList_List_NameWithColon;
            getNameViewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            getNameViewModel.Message = addMessage;
            getNameViewModel.Name = string.Empty;
            bool? dialogResult;
            // The dialog is shown again, keeping the typed name, until the user cancels or enters
            // a name not already in the list.
            do
            {
                GetNameView getNameView = new GetNameView();
                getNameView.DataContext = getNameViewModel;
                // Centers on the owner only until the view model has stored window bounds.
                if (!getNameViewModel.Initialized)
                {
                    getNameView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                }
                dialogResult = VmsDialogs.ShowDialog(getNameView);
                // Runs after every close, including cancel, so the dialog bounds are kept either
                // way.
                getNameViewModel.UpdateConfiguration();
            } while (dialogResult.HasValue && dialogResult.Value == true && !CheckNameAvailable(getNameViewModel.Name));

            // Cancel or closing the window leaves the list unchanged.
            if (dialogResult.HasValue && dialogResult.Value == true)
            {
                EMailListWrapper wrapper = EMailListWrapper.CreateNew(
                    CheckNameAvailable,   // check if the name is available
                    DoRename,             // implementation of real rename action
                    OnEntriesChange);

                // The name is set before the page is added to the layer and before the list
                // changes, so both see the final name.
                wrapper.Name = getNameViewModel.Name;
                ((EMailListConfigLayerViewModel)this.ConfigLayerViewModel).AddListConfigPage(wrapper);
                Entries.Add(wrapper);
            }
        }
        #endregion

        #region Delete command
        /// <summary> User wants to delete one or more email list. </summary>
        public RelayCommand Delete { get; private set; }

        /// <summary> Actually deletes the email lists marked for deletion. </summary>
        private void DoDelete()
        {
            // Works on a copy, so removing pages does not alter the collection being enumerated;
            // the rebuild then raises change notifications on the bound list.
            List<EMailListWrapper> tempList = new List<EMailListWrapper>(Entries);
            // Pages are removed from the layer first, while the marked entries can still be found.
            tempList.FindAll(e => e.Delete).ForEach(e=>((EMailListConfigLayerViewModel)this.ConfigLayerViewModel).RemoveListConfigPage(e));
            tempList.RemoveAll(e => e.Delete);
            Entries.ClearAndAddRange(tempList);
        }
        #endregion

        /// <summary>
        /// Actually rename a emaillist.
        /// </summary>
        /// <param name="list"> The email list to be renamed. </param>
        private void DoRename(EMailListWrapper list)
        {
            ((EMailListConfigLayerViewModel)this.ConfigLayerViewModel).RenameListConfigPage(list);
        }

        #region Constructor
        /// <summary>
        /// Constructor of this configpage view model
        /// </summary>
        public EMailListGeneralConfigPageViewModel()
        {
            // Suppresses modification tracking while the collection and commands are set up.
            IgnoreModified = true;

            PageCaption = Resource1.Common_General;

            Entries = new ObservableCollection<EMailListWrapper>();
            Entries.CollectionChanged += (sender, e) => OnEntriesChange();

            // Entry buttons
            Add = new RelayCommand((obj) => DoAdd());
            Delete = new RelayCommand((obj) => DoDelete());
            IgnoreModified = false;
        }
        #endregion

        #region Ignore modified
        public void SetIgnoreModified(bool ignoreModified)
        {
            IgnoreModified = ignoreModified;
        }
        #endregion

        #region Interface IConfigPageViewModel
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // Nothing is read from the entity here; the lists are held as separate pages of the
            // layer.
            this.IgnoreModified = true;


            this.IgnoreModified = false;
        }

        /// <summary>
        /// Intentionally empty: the general page stores nothing itself.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }
        #endregion
    }
}
