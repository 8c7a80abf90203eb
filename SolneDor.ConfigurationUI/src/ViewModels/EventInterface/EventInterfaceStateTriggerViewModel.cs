/*
 * Wraps an EventInterfaceStateTrigger as a tree item, so it gets the enabled-state propagation and
 * change tracking of the base class.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    internal class EventInterfaceStateTriggerViewModel : EventInterfaceItemBaseViewModel
    {
        private EventInterfaceStateTrigger _stateTrigger;

        #region PROPERTIES

        public EventInterfaceStateTrigger StateTrigger
        {
            get => _stateTrigger;
            set => Set(ref _stateTrigger, value);
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        public EventInterfaceStateTriggerViewModel(EventInterfaceStateTrigger stateTrigger, EventInterfaceItemBaseViewModel parentViewModel) : base(parentViewModel)
        {
            // Assigns the field directly, so the initial trigger raises no PropertyChanged.
            _stateTrigger = stateTrigger;
        }

        #endregion CONSTRUCTORS
    }
}
