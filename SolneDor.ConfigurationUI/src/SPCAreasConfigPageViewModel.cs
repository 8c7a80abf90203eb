/*
 * View model for the page that lists area trigger pairs of the current device. UpdateViewModel
 * takes the area triggers from the device's children, wraps them and publishes the result as
 * Triggers. IgnoreModified is held true while this runs. Edits in any wrapper reach
 * OnTriggersChange, which reports a page property change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class SPCAreasConfigPageViewModel : ConfigPageViewModel
    {
        #region fields & properties

        private ObservableCollection<AreaTriggerWrapper> _triggers;
        public ObservableCollection<AreaTriggerWrapper> Triggers
        {
            get
            {
                return _triggers;
            }
            private set
            {
                // Raises no notification when the same collection instance is assigned again.
                if (Equals(_triggers, value)) return;
                _triggers = value;
                RaisePropertyChanged("Triggers");
            }
        }

        private void OnTriggersChange()
        {
            // No real dependency property changed, so empty default arguments are passed.
            OnPagePropertyChanged(this, default(System.Windows.DependencyPropertyChangedEventArgs));
        }

        #endregion

        #region constructors

        public SPCAreasConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_SPC_Areas;
            IgnoreModified = false;
        }

        #endregion

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            // Throws InvalidCastException if the layer entity is not an SPCDevice.
            List<SPCAreaTrigger> areaTriggers = ((SPCDevice)LayerHeavyweightEntity).Children.FindAll(e => e is SPCAreaTrigger).ConvertAll(e => (SPCAreaTrigger)e);
            List<AreaTriggerWrapper> atws = AreaTriggerWrapper.Convert(areaTriggers, OnTriggersChange);
            Triggers = new ObservableCollection<AreaTriggerWrapper>(atws);

            IgnoreModified = false;
        }

        /// <summary>
        /// Empty override; this page writes nothing back to the entity here.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }
    }
}
