using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Config page that lists the SiPass triggers of the device and adds or deletes them.
    /// </summary>
    class SiPassTriggerConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        ///     The EventGroupSupplier-instance.
        /// </summary>
        private readonly SiPassEventGroupSupplier _groupSupplier;

        /// <summary>
        ///     Collection of SiPass triggers.
        /// </summary>
        public ObservableCollection<SiPassTriggerViewModel> Triggers { get; private set; }

        /// <summary>
        ///     Command to add a new Trigger.
        /// </summary>
        public RelayCommand AddCommand { get; private set; }

        /// <summary>
        ///     Command to add 10 new Triggers.
        /// </summary>
        public RelayCommand Add10Command { get; private set; }

        /// <summary>
        ///     Command to delete Triggers.
        /// </summary>
        public RelayCommand DeleteCommand { get; private set; }

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="groupSupplier"></param>
        public SiPassTriggerConfigPageViewModel(SiPassEventGroupSupplier groupSupplier)
        {
            // IgnoreModified is held true while the page is set up and reset afterwards.
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_SiPass_Rules;
            Triggers = new ObservableCollection<SiPassTriggerViewModel>();
            _groupSupplier = groupSupplier;
            AddCommand = new RelayCommand(obj => Add(1));
            Add10Command = new RelayCommand(obj => Add(10));
            DeleteCommand = new RelayCommand(Delete);
            IgnoreModified = false;
        }

        /// <summary>
        ///     Gets the HeavyweightEntity and builds the corresponding viewmodel structure.
        /// </summary>
        /// <param name="entityAgent"></param>
        /// <param name="ignoreModified"></param>
        /// <remarks>
        ///     Events are subscribed to after initializing the structure, so the
        ///     Modified-event will not trigger during the creation of the viewmodels.
        /// </remarks>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base runs first. The cast below needs LayerHeavyweightEntity to be a
            // SiPassDevice, or it throws InvalidCastException.
            base.UpdateViewModel(entityAgent, false);
            IgnoreModified = true;
            // Only SiPassTrigger children are taken, in their stored order.
            var triggers = ((SiPassDevice)LayerHeavyweightEntity).Children.FindAll(e => e is SiPassTrigger).ConvertAll(e => (SiPassTrigger)e);
            foreach (var trigger in triggers)
            {
                var triggerViewModel = new SiPassTriggerViewModel(_groupSupplier, GetTree);
                triggerViewModel.SetModel(trigger);
                triggerViewModel.Changed += OnTriggerChanged;
                Triggers.Add(triggerViewModel);
            }
            IgnoreModified = false;
        }

        /// <summary>
        ///     Update all Triggers based on the core entities.
        /// </summary>
        internal void UpdateTriggers()
        {
            IgnoreModified = true;
            foreach (var triggerViewModel in Triggers)
            {
                triggerViewModel.Update();
            }
            IgnoreModified = false;
        }

        /// <summary>
        ///     Delete all Triggers which are selected.
        /// </summary>
        /// <param name="obj"></param>
        private void Delete(object obj)
        {
            // Marked items are collected first. Removing from Triggers while enumerating it would
            // throw InvalidOperationException.
            var deleteItems = new List<SiPassTriggerViewModel>();
            foreach (var triggerViewModel in Triggers)
            {
                if (triggerViewModel.Delete)
                {
                    deleteItems.Add(triggerViewModel);
                }
            }
            deleteItems.ForEach(t => Triggers.Remove(t));
            // Nothing marked means no Modified event.
            if (deleteItems.Count > 0)
            {
                Modified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     Add new Trigger.
        /// </summary>
        /// <param name="count"></param>
        private void Add(int count)
        {
            for (var i = 0; i < count; i++)
            {
                var triggerViewModel = new SiPassTriggerViewModel(_groupSupplier, GetTree);
                // Each new trigger takes a fresh id from EntityAgent.NextId.
                triggerViewModel.TriggerEntityID = EntityAgent.NextId;
                triggerViewModel.Enabled = true;
                // Numbering follows the current count. With 3 triggers, Add10 names them 4 to 13.
                // After deletions a number can repeat.
                triggerViewModel.Name = Resource1.SiPass_NewTrigger + " " + (Triggers.Count + 1);
                triggerViewModel.Changed += OnTriggerChanged;
                Triggers.Add(triggerViewModel);
            }
            // Raised once per call, also when ten triggers are added.
            Modified(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Trigger has changed.
        /// </summary>
        private void OnTriggerChanged()
        {
            Modified(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Helper method used to provide the Tree to the SiPassTriggerViewModel.
        /// </summary>
        /// <returns></returns>
        private SiPassTree GetTree()
        {
            // Called through a delegate, so each trigger reads the tree when needed. It assumes
            // the layer is a SiPassConfigLayerViewModel.
            return ((SiPassConfigLayerViewModel)ConfigLayerViewModel).SiPassTree;
        }

        /// <summary>
        ///     UpdateEntity
        /// </summary>
        /// <param name="entityAgent"></param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }
    }
}
