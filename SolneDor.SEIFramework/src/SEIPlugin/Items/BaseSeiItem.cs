/*
 * Item base class that adds a third-party ID, the item's actions and a current state ID to
 * SeiItem, and formats itself for log messages.
 */
using System.Collections.Generic;
using SolneDor.EventInterface;
using SolneDor.SEIFramework.SeiPlugin;

#pragma warning disable 1591

namespace SolneDor.SEIFramework.SEIPlugin.Items
{
    /// <summary>
    /// Base class for the Events Interface Items tructure
    /// </summary>
    public class BaseSeiItem : SeiItem
    {
        public string ThirdPartyId { get;  private set; }

        public int CurrentState { get; set; }

        public List<SeiActionDefinition> Actions { get; set; }

        public BaseSeiItem(int id, string name, int typeId, string thirdPartyId, List<SeiActionDefinition> actions)
            : base(id, name, typeId)
        {
            ThirdPartyId = thirdPartyId;
            Actions = actions;

            // int.MaxValue is the ID GetHighestPriorityStateId returns when nothing matched, so a
            // new item reads as being in the unknown state.
            CurrentState = int.MaxValue;
        }

        public override string ToString()
        {
            return $"({Id}, {ThirdPartyId}) [{Name}]";
        }
    }
}
