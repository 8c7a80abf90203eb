/*
 * Edits one license plate group list. Init lists every license plate group entity as a checkable
 * item and marks those already in the list, UpdateEntity writes the name, enabled flag and checked
 * group IDs back, and DataValid only requires a non-blank name. Checking or unchecking any group
 * marks the page modified. RemoveList takes the page out of its layer and tells the list that it
 * was removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.LPR
{
    public class LPRLaneConfigPageListViewModel : ConfigPageViewModel
    {
        public ICommand RemoveListCommand { get; }

        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged(false, nameof(Name));
                }
            }
        }

        /// <summary>
        /// Holds one item per license plate group entity, built once in Init; an item's check state
        /// stands for that group's membership in the list.
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> LPRGroupsBinding { get; }

        public LicensePlateGroupList LPRGroupList { get; }

        /// <summary>
        /// Only stores the list and the caption, because the group items need an entity agent and
        /// are built in Init.
        /// </summary>
        public LPRLaneConfigPageListViewModel(LicensePlateGroupList list)
        {
            LPRGroupList = list;

            LPRGroupsBinding = new ObservableCollection<QueryPanelItemViewModel>();

            PageCaption = list.Name;

            RemoveListCommand = new RelayCommand(param => RemoveList());
        }

        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // IgnoreModified stays raised while the items are built and while the name and enabled
            // flag are set, and it is lowered only afterwards.
            IgnoreModified = true;
            InitLPRGroups(entityAgent);
            UpdateViewModel(entityAgent, false);
            IgnoreModified = false;
            error = Error.OK;
            return Task.CompletedTask;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            
            PageCaption = LPRGroupList.Name;
            Name = LPRGroupList.Name;
            IsEnabled = LPRGroupList.Enabled;

            // check the groups which are part of the list
            foreach (QueryPanelItemViewModel item in LPRGroupsBinding.Where(groupItem => LPRGroupList.LicensePlateGroups.FirstOrDefault(i => i == groupItem.ID) != 0))
            {
                // FirstOrDefault yields 0 for an absent ID, so a non-zero result means membership:
                // a list holding 5 and 9 checks items 5 and 9. This loop sets checks but clears
                // none.
                item.IsChecked = true;
            }
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LPRGroupList.Name = Name;
            PageCaption = Name;
            LPRGroupList.Enabled = IsEnabled;

            // save the checked groups in the list
            LPRGroupList.LicensePlateGroups.Clear();
            // The IDs are replaced, not merged: after the clear, the list holds only the checked
            // items' IDs, in binding order.
            LPRGroupList.LicensePlateGroups.AddRange(LPRGroupsBinding
                .Where(item => item.IsChecked)
                .Select(item => item.ID));
        }

        private void InitLPRGroups(IEntityAgent entityAgent)
        {
            // A null result leaves the binding empty and raises no error.
            List<LightweightEntity> groupEntities = entityAgent.GetLightweightEntitiesByType(EntityType.TYPE_LICENSEPLATEGROUP);
            if (groupEntities != null)
            {
                foreach (LightweightEntity entity in groupEntities)
                {
                    bool isChecked = LPRGroupList.LicensePlateGroups.Contains(entity.ID);
                    QueryPanelItemViewModel item = new QueryPanelItemViewModel(entity.Name, isChecked, entity.ID);
                    item.IsCheckedChanged += OnGroupSelectionChanged;
                    LPRGroupsBinding.Add(item);
                }
            }
        }

        public override DataValidResult DataValid()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return new DataValidResult(false, Resource1.NameNotEmpty);
            }

            return new DataValidResult(true);
        }

        private void RemoveList()
        {
            foreach (QueryPanelItemViewModel item in LPRGroupsBinding)
            {
                item.IsCheckedChanged -= OnGroupSelectionChanged;
            }

            // Selecting ConfigPages[0] needs at least one page left after the removal, and the
            // check below needs the tree root to have a second child node; that node is dropped
            // once it has no children.
            ConfigLayerViewModel.RemoveConfigPage(this);
            ConfigLayerViewModel.SelectConfigPage(ConfigLayerViewModel.ConfigPages[0]);

            if (ConfigLayerViewModel.ConfigPagesTreeRoot.ChildNodes[1].ChildNodes.Count == 0)
            {
                ConfigLayerViewModel.ConfigPagesTreeRoot.ChildNodes.RemoveAt(1);
            }
            
            Modified(this, new EventArgs());
            // The list itself is passed as the sender, which
            // LPRVcaLaneConfigPageViewModel.ListRemovedHandler casts to find the list it drops
            // from its lane.
            LPRGroupList.OnListRemoved(LPRGroupList, EventArgs.Empty);
        }
        
        private void OnGroupSelectionChanged(long id, bool isChecked)
        {
            Modified(this, new EventArgs());
        }
    }
}
