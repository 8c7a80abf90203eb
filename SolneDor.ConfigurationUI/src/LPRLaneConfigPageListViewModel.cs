/*
 * Edits one license plate group list: its name, its enabled flag and which license plate groups it
 * holds. Init builds one checkable item for each license plate group of the installation, checking
 * those whose IDs the list already contains, and then copies the name and enabled flag into the
 * page. UpdateEntity writes the other way, and the checked item IDs replace the list's group IDs.
 * Toggling any item, or removing the page through RemoveListCommand, raises Modified.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ViewModel of List config Page.
    /// </summary>
    public class LPRLaneConfigPageListViewModel : ConfigPageViewModel
    {
        #region Fields

        /// <summary>
        /// Registered with OnPagePropertyChanged as its change callback, so each stored change of
        /// Name also runs through the page's shared change handling.
        /// </summary>
        private static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(LPRLaneConfigPageListViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        private ICommand _removeListCommand;

        private ObservableCollection<QueryPanelItemViewModel> _LPRGroups;

        private LicensePlateGroupList _LPRGroupList;

        #endregion  

        #region Constructors

        /// <summary>
        /// Constructor of LPRLaneConfigPageListViewModel.
        /// </summary>
        /// <param name="list"></param>
        public LPRLaneConfigPageListViewModel(LicensePlateGroupList list)
        {
            // The list is held by reference, so UpdateEntity writes straight into the object the
            // caller passed in.
            this.LPRGroupList = list;
            LPRGroupsBinding = new ObservableCollection<QueryPanelItemViewModel>();
            // The caption is set here so the page shows the list name before Init runs.
            this.PageCaption = list.Name;

            this.RemoveListCommand = new RelayCommand(param => this.RemoveList());
        }

        #endregion 

        #region Properties

        /// <summary>
        /// Command for removing the list.
        /// </summary>
        public ICommand RemoveListCommand
        {
            get { return _removeListCommand; }
            private set
            {
                if (Equals(_removeListCommand, value))
                {
                    return;
                }

                _removeListCommand = value;
                this.RaisePropertyChanged("RemoveListCommand");
            }
        }

        /// <summary>
        /// Get or set the list name.
        /// </summary>
        public string Name
        {
            get
            {
                return (string)this.GetValue(NameProperty);
            }

            set
            {
                // The comparison is ordinal and case-sensitive, so "Gate" to "gate" counts as a
                // change, while an equal value returns before SetValue and PropertyChanged.
                if (string.Equals(this.Name, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.SetValue(NameProperty, value);
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Get or set the LPRGroup.
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> LPRGroupsBinding
        {
            get { return _LPRGroups; }
            private set
            {
                if (Equals(_LPRGroups, value))
                {
                    return;
                }

                _LPRGroups = value;
                this.RaisePropertyChanged("LPRGroupsBinding");
            }
        }

        /// <summary>
        /// Get or set the license plate group list.
        /// </summary>
        public LicensePlateGroupList LPRGroupList
        {
            get { return _LPRGroupList; }
            private set
            {
                if (Equals(_LPRGroupList, value))
                {
                    return;
                }

                _LPRGroupList = value;
                this.RaisePropertyChanged("LPRGroupList");
            }
        }
        #endregion

        #region InitVoids

        /// <summary>
        /// Init the view model.
        /// </summary>
        /// <returns>The error code.</returns>
        public override Error Init()
        {
            // While the page is filled from the entity, setting Name, IsEnabled and the checked
            // states must not count as user edits, so IgnoreModified stays true until all of it is
            // done.
            this.IgnoreModified = true;

            this.InitLPRGroups();
			// This runs after InitLPRGroups because it walks LPRGroupsBinding; with the binding
			// still empty no item could be checked.
			this.UpdateViewModel(this.EntityAgent, false);

            this.IgnoreModified = false;
            return Error.OK;
        }

        /// <summary>
        /// Update relative properties in view model for updating list config page.
        /// </summary>
        /// <param name="entityAgent">Entity agent.</param>
        /// <param name="ignoreModified">True means modify event not need raising.</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            //Update gui
            this.PageCaption = this.LPRGroupList.Name;
            this.Name = this.LPRGroupList.Name;
            this.IsEnabled = this.LPRGroupList.Enabled;

            foreach (var groupItem in this.LPRGroupsBinding)
            {
                // The match is compared with 0, which stands for no match. Items are only ever set
                // to checked here, never cleared.
                var management = LPRGroupList.LicensePlateGroups.Find(i => i.Equals(groupItem.ID));

                if (management != 0) 
                {
                    groupItem.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Method for update the list configuration according to viewModel values.
        /// </summary>
        /// <param name="entityAgent">Entity Agent.</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Name and caption both take the edited name, so the page title follows a rename once
            // the entity is updated.
            this.LPRGroupList.Name = this.Name;
            this.PageCaption = this.Name;
            this.LPRGroupList.Enabled = this.IsEnabled;

            //Clear old data.
            this.LPRGroupList.LicensePlateGroups.Clear();

            // The IDs are rebuilt from the checked items in binding order. For example, with items
            // 5, 7 and 9 and only 5 and 9 checked, the list ends up holding 5 and 9 and nothing
            // else, because it was cleared above.
            foreach (var grounpItem in this.LPRGroupsBinding)
            {
                if (grounpItem.IsChecked)
                {
                    this.LPRGroupList.LicensePlateGroups.Add(grounpItem.ID);
                }
            }
        }

        /// <summary>
        /// Init the license plate groups, marking those contained in the list as selected.
        /// </summary>
        private void InitLPRGroups()
        {
            // The groups are read from the installation that owns this page's layer. A null result
            // leaves the binding empty.
            List<LightweightEntity> QueryPanelItemViewModelItems =
                InstallationManager.GetInstance().GetInstallation(this.LayerLightweightEntity.InstallationID).EntityAgent.
                    GetLightweightEntitiesByType(EntityType.LicensePlateGroup);

            //If all right create the list
            if (QueryPanelItemViewModelItems != null)
            {
                for (int y = 0; y < QueryPanelItemViewModelItems.Count; y++)
                {
                    var newDetail = QueryPanelItemViewModelItems[y];
                    bool selected = false;

                    // For example, if the list holds IDs 5 and 9 and the installation has groups
                    // 5, 7 and 9, items 5 and 9 start checked and item 7 starts unchecked.
                    if (this.LPRGroupList.LicensePlateGroups.Contains(newDetail.ID))
                    {
                        selected = true;
                    }

                    var newGroup = new QueryPanelItemViewModel(newDetail.Name, selected, newDetail.ID);
                    // Each item keeps a handler back to this page. RemoveList detaches it again.
                    newGroup.IsCheckedChanged += this.OnGroupSelectionChanged;
                    this.LPRGroupsBinding.Add(newGroup);
                }
            }
        }

        /// <summary>
        /// ValidData result.
        /// </summary>
        /// <returns>Validdata result.</returns>
        public override DataValidResult DataValid()
        {
            //Check the name
            if (this.Name == null || this.Name.Trim().Equals(string.Empty))
            {
                // A null name, an empty name, or one of only spaces such as "  " is rejected.
                return new DataValidResult(false, Resource1.NameNotEmpty);
            }

            return new DataValidResult(true);
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// This method is for removing a list.
        /// </summary>
        private void RemoveList()
        {
            // Handlers are detached first, so items that outlive the removed page no longer call
            // back into it.
            foreach (var item in this.LPRGroupsBinding)
            {
                item.IsCheckedChanged -= this.OnGroupSelectionChanged;
            }

            this.ConfigLayerViewModel.RemoveConfigPage(this);
            // This selects the first remaining page, so at least one page must be left after
            // removal.
            this.ConfigLayerViewModel.SelectConfigPage(this.ConfigLayerViewModel.ConfigPages[0]);
            // When the second top-level node of the page tree has no child pages left, that node
            // itself is removed as well.
            if (this.ConfigLayerViewModel.ConfigPagesTreeRoot.ChildNodes[1].ChildNodes.Count == 0)
            {
                this.ConfigLayerViewModel.ConfigPagesTreeRoot.ChildNodes.RemoveAt(1);
            }

            // Removal counts as an unsaved change, just as an edit does.
            this.Modified(this, new EventArgs());
        }

        /// <summary>
        /// The id and isChecked arguments are not used; any toggle only marks the page modified.
        /// </summary>
        private void OnGroupSelectionChanged(long id, bool isChecked)
        {
            this.Modified(this, new EventArgs());
        }
        #endregion
    }

}
