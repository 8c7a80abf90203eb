/*
 * Serializable trigger made of a list of status preconditions, a Delta value and an indexed list
 * of trigger groups, each holding long values. Groups are added empty and then filled through
 * SetTriggerGroupTriggers, which replaces a group's contents in place.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class ComplexTrigger
    {
        [XmlElement(typeof (StatusPreCondition))]
        public List<StatusPreCondition> PreConditions = new List<StatusPreCondition>();

        public long Delta = 10000;

        [XmlElement(typeof (TriggerGroup))]
        public List<TriggerGroup> TriggerGroups = new List<TriggerGroup>();

        public void AddTriggerGroup()
        {
            TriggerGroups.Add(new TriggerGroup());
        }

        public List<long> GetTriggerGroup(int i)
        {
            // Returns a copy, so changing the returned list leaves the stored group untouched; an
            // index outside TriggerGroups throws.
            return new List<long>(TriggerGroups[i].Triggers);
        }

        public void SetTriggerGroupTriggers(int i, List<long> triggers)
        {
            TriggerGroup tmp = TriggerGroups[i];
            tmp.Triggers.Clear();
            tmp.Triggers.AddRange(triggers);
        }
    }
}
