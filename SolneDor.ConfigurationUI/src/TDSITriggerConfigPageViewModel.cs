using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Page that lists the triggers of a TDSI panel and adds or deletes them; the layer writes them to the server when
    /// it saves.
    /// </summary>
    internal class TDSITriggerConfigPageViewModel : ConfigPageViewModel
    {
        private readonly TDSIEventGroupSupplier _groupSupplier;

        public ObservableCollection<TDSITriggerViewModel> Triggers { get; } = new ObservableCollection<TDSITriggerViewModel>();

        public RelayCommand AddCommand { get; }

        public RelayCommand DeleteCommand { get; }

        public TDSITriggerConfigPageViewModel(TDSIEventGroupSupplier groupSupplier)
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_SiPass_Rules;
            _groupSupplier = groupSupplier;
            AddCommand = new RelayCommand(obj => Add());
            DeleteCommand = new RelayCommand(obj => Delete());
            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;
            Triggers.Clear();
            foreach (HeavyweightEntity child in ((TDSIDevice)LayerHeavyweightEntity).Children.FindAll(e => e is TDSITrigger))
            {
                var trigger = new TDSITriggerViewModel(_groupSupplier);
                trigger.SetModel((TDSITrigger)child);
                trigger.Changed += OnTriggerChanged;
                Triggers.Add(trigger);
            }
            IgnoreModified = false;
        }

        private void Add()
        {
            var trigger = new TDSITriggerViewModel(_groupSupplier)
            {
                ID = EntityAgent.NextId,
                Name = Resource1.SiPass_NewTrigger + " " + (Triggers.Count + 1),
                Enabled = true
            };
            trigger.Changed += OnTriggerChanged;
            Triggers.Add(trigger);
            Modified(this, EventArgs.Empty);
        }

        private void Delete()
        {
            List<TDSITriggerViewModel> deleteItems = new List<TDSITriggerViewModel>(Triggers).FindAll(t => t.Delete);
            deleteItems.ForEach(t => Triggers.Remove(t));
            if (deleteItems.Count > 0)
            {
                Modified(this, EventArgs.Empty);
            }
        }

        private void OnTriggerChanged()
        {
            Modified(this, EventArgs.Empty);
        }

        /// <summary>
        /// The triggers are written by the layer, from Triggers.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }
    }
}
