/*
 * Defines a serializable trigger entity holding a list of trigger IDs. Both constructors set the
 * type to EventInterfaceRuleTrigger and the media ID to 10015.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class EventInterfaceRuleTrigger : TriggerEntity
    {
        public List<long> TriggerIds { get; set; } = new List<long>();

        public EventInterfaceRuleTrigger()
        {
            Type = EntityType.EventInterfaceRuleTrigger;
            MediaID = 10015;
        }

        public EventInterfaceRuleTrigger(long id, string name) 
            : base(id, name, EntityType.EventInterfaceRuleTrigger, 10015)
        {
        }
    }
}
