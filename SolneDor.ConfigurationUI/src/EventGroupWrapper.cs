/*
 * Turns event groups into simple display items that carry an ID and a name. Convert always puts a
 * placeholder with ID -1 first, labelled from a text resource, and then adds one item per given
 * group in order. ToString returns the name, so list controls show it directly.
 */
using System.Collections.Generic;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class EventGroupWrapper : DependencyObject //class needed as easy to use wrapper to provide dependencyobjects
    {
        #region fields

        public long ID { get; private set; }

        public string GroupName { get; private set; }

        #endregion

        private EventGroupWrapper(long id, string name)
        {
            ID = id;
            GroupName = name;
        }

        public static List<EventGroupWrapper> Convert(List<SPCEventGroup> egs)
        {
            List<EventGroupWrapper> egws = new List<EventGroupWrapper>();

            // The -1 entry is the fallback that RuleTriggerWrapper selects when a trigger has no
            // matching group.
            egws.Add(new EventGroupWrapper(-1, Resource1.Configuration_SPC_Rule_EventGroupEmpty));
            foreach (SPCEventGroup egTemp in egs)
            {
                EventGroupWrapper egwTemp = new EventGroupWrapper(egTemp.ID, egTemp.Name);
                egws.Add(egwTemp);
            }

            return egws;
        }

        public override string ToString()
        {
            return GroupName;
        }
    }
}
