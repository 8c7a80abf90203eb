using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.EventInterface
{
    /// <summary>
    /// Finds the trigger and action entities below an event-interface item by the plug-in's state, event or action id.
    /// </summary>
    public class EntityFinder
    {
        public HeavyweightEntity GetStateTrigger(EventInterfaceItem item, EventInterfaceType stateType) =>
            GetAllStateTriggers(item).FirstOrDefault(t => t.StateId == stateType.Id);

        public HeavyweightEntity GetEventTrigger(EventInterfaceItem item, EventInterfaceType eventType) =>
            item.Children.OfType<EventInterfaceEventTrigger>().FirstOrDefault(t => t.EventId == eventType.Id);

        public HeavyweightEntity GetAction(EventInterfaceItem item, EventInterfaceType actionType) =>
            item.Children.OfType<EventInterfaceAction>().FirstOrDefault(a => a.ActionId == actionType.Id);

        public IEnumerable<EventInterfaceStateTrigger> GetAllStateTriggers(EventInterfaceItem item) =>
            item.Children.OfType<EventInterfaceStateTrigger>();
    }
}
