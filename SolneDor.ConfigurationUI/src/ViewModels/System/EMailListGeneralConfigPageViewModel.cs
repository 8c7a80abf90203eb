/*
 * Page that lists named e-mail lists and edits that list on the owning layer. Add asks for a
 * unique name in a repeating dialog, then creates a list wrapper together with its own config
 * page. Delete removes every entry flagged for deletion along with its page, and renames are
 * forwarded to the layer. Any change to Entries raises the page-property-changed notification. The
 * commands cast ConfigLayerViewModel to EMailListConfigLayerViewModel, so the page must be hosted
 * by that layer type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.System
{
    public class EMailListGeneralConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Every add, remove or replace on this collection triggers OnEntriesChange through the
        /// handler attached in the constructor.
        /// </summary>
        public ObservableCollection<EMailListWrapper> Entries { get; }

        private void OnEntriesChange()
        {
            OnPagePropertyChanged(this);
        }

        /// <summary>
        /// The name comparison uses exact, case-sensitive Equals. A duplicate shows a warning and
        /// returns false. This method is also handed to each new wrapper as its name check.
        /// </summary>
        private bool CheckNameAvailable(string name)
        {
            if (Entries.ToList().Exists(e => e.Name.Equals(name)))
            {
                VmsDialogs.ShowWarning(string.Format(Resource1.Configuration_EMailList_List_NameNotUnique, name));
                return false;
            }
            return true;
        }

        #region Command: Add
        public RelayCommand Add { get; }
        private void DoAdd()
        {
            var msg = Resource1.Configuration_EMailList_List_AddMessage;
            var vm = new GetNameViewModel
            {
                Title = Resource1.Configuration_EMailList_List_Name,
                TitleWithColon = Resource1.Configuration_EMailList_List_NameWithColon,
            };
            // The dialog is set up with the window bounds stored in the configuration before it is
            // first shown.
            vm.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            vm.Message = msg;
            vm.Name = string.Empty;
            bool? result;
            // A fresh view is shown on each pass, and the loop repeats only while the user
            // confirms a name that is already taken. For example, with "A" already listed,
            // entering "A" shows the warning and reopens the dialog. Entering "B" then ends the
            // loop with result true. Cancelling gives false or null and leaves at once.
            do
            {
                var view = new GetNameView
                {
                    DataContext = vm
                };
                if (!vm.Initialized)
                    view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                result = VmsDialogs.ShowDialog(view);
                // This runs after every close of the dialog, including cancel.
                vm.UpdateConfiguration();
            } while (result.HasValue && result.Value && !CheckNameAvailable(vm.Name));

            if (result.HasValue && result.Value)
            {
                // The wrapper receives three callbacks: the name check, the rename forwarding and
                // the change notification. Its layer page is added before it joins Entries, and
                // joining Entries raises the change notification.
                var list = EMailListWrapper.CreateNew(CheckNameAvailable, DoRename, OnEntriesChange);
                list.Name = vm.Name;
                ((EMailListConfigLayerViewModel)ConfigLayerViewModel).AddListConfigPage(list);
                Entries.Add(list);
            }
        }
        #endregion

        #region Command: Delete
        public RelayCommand Delete { get; }
        private void DoDelete()
        {
            // Works on a copy, so page removal and filtering do not touch Entries until the final
            // replace. For example, with A flagged and B not, A's page is removed and Entries
            // becomes [B].
            var newEntriesList = new List<EMailListWrapper>(Entries);
            var delList = newEntriesList.FindAll(e => e.Delete);
            delList.ForEach(e => ((EMailListConfigLayerViewModel)ConfigLayerViewModel).RemoveListConfigPage(e));
            newEntriesList.RemoveAll(e => e.Delete);
            Entries.ClearAndAddRange(newEntriesList);
        }

        #endregion

        private void DoRename(EMailListWrapper list)
        {
            ((EMailListConfigLayerViewModel)ConfigLayerViewModel).RenameListConfigPage(list);
        }

        /// <summary>
        /// IgnoreModified stays true while the collection, its handler and the commands are set up,
        /// and is reset to false at the end.
        /// </summary>
        public EMailListGeneralConfigPageViewModel()
        {
            // initialize before building command objects!!
            IgnoreModified = true;

            // definition of text (e.g. page caption)
            PageCaption = Resource1.Common_General;

            // Entries: changing of entries will change modification state
            Entries = new ObservableCollection<EMailListWrapper>();
            Entries.CollectionChanged += (sender, e) => OnEntriesChange();

            // command source objects
            Add = new RelayCommand(obj => DoAdd());
            Delete = new RelayCommand(obj => DoDelete());

            IgnoreModified = false;
        }

        public void SetIgnoreModified(bool ignoreModified)
        {
            IgnoreModified = ignoreModified;
        }

        /// <summary>
        /// After the base update, IgnoreModified is set true and then false with nothing in
        /// between, so it ends false whatever value was passed in.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // no heavyweight entity to update
        }
    }
}
