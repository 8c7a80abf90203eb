/*
 * Configuration page that shows and edits the event groups of a TDSIDevice. UpdateViewModel wraps
 * each stored group in a view model, Add and Delete change that list, and UpdateEntity replaces
 * the device's groups with models built from the view models. Each add, delete or group change
 * calls Modified and raises GroupsChanged. GetGroups returns a snapshot of the list for
 * TDSIEventGroupSupplier consumers.
 */
using System;
using System.Collections.Generic;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    internal class TDSIEventGroupsConfigPageViewModel : ConfigPageViewModel, TDSIEventGroupSupplier
    {
        public GenericListViewModel<TDSIEventGroupViewModel> EventGroups
        {
            get;
            private set;
        }

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }

        public event Action GroupsChanged;



        public TDSIEventGroupsConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_SiPass_EventGroups;
            EventGroups = new GenericListViewModel<TDSIEventGroupViewModel>();

            AddCommand = new RelayCommand(Add);
            DeleteCommand = new RelayCommand(Delete);

            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // Set after the base call and cleared again once the list is filled.
            IgnoreModified = true;

            // Requires the layer entity to be a TDSIDevice. Otherwise the cast yields null and the
            // loop throws.
            foreach (TDSIEventGroup group in (LayerHeavyweightEntity as TDSIDevice).EventGroups)
            {
                TDSIEventGroupViewModel groupVM = new TDSIEventGroupViewModel();
                groupVM.Init(group);
                // Subscribed after Init, so loading the stored values does not count as a user
                // change.
                groupVM.Changed += OnGroupChanged;
                EventGroups.Elements.Add(groupVM);
            }

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            TDSIDevice device = LayerHeavyweightEntity as TDSIDevice;
            // Clears and rebuilds the groups, so deleted groups vanish and each group keeps the ID
            // held by its view model.
            device.EventGroups.Clear();
            foreach (TDSIEventGroupViewModel egvm in EventGroups.Elements)
            {
                device.EventGroups.Add(egvm.CreateModel());
            }
        }

        public IEnumerable<TDSIEventGroupViewModel> GetGroups()
        {
            // A copy, so later adds or deletes do not change a list a caller already holds.
            return new List<TDSIEventGroupViewModel>(EventGroups.Elements);
        }

        private void Add(object obj)
        {
            TDSIEventGroupViewModel newGroup = new TDSIEventGroupViewModel();
            newGroup.ID = EntityAgent.NextId;
            // The default name is set before subscribing to Changed, so it fires nothing. Add then
            // reports the change once itself.
            newGroup.Name = Resource1.SiPass_EventGroupDefaultName;
            newGroup.Changed += OnGroupChanged;
            EventGroups.Elements.Add(newGroup);
            // Selecting the new group lets Delete remove it right away.
            EventGroups.SelectedItem = newGroup;
            Modified(this, EventArgs.Empty);
            RaiseGroupsChanged();
        }

        private void Delete(object obj)
        {
            // With nothing selected, Delete does nothing and raises no events.
            if (EventGroups.SelectedItem != null)
            {
                EventGroups.Elements.Remove(EventGroups.SelectedItem);
                Modified(this, EventArgs.Empty);
                RaiseGroupsChanged();
            }
        }

        private void OnGroupChanged()
        {
            Modified(this, EventArgs.Empty);
            RaiseGroupsChanged();
        }

        private void RaiseGroupsChanged()
        {
            if (GroupsChanged != null)
                GroupsChanged();
        }
    }
}
