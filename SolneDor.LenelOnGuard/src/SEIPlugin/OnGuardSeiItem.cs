/*
 * Holds one OnGuard item with its panel, device, IO and address numbers on top of the base item
 * data, and lets a parent item gather children. The constructor always starts the item with an
 * empty action list, and SetChild grows the child sequence by one entry per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.EventInterface;
using SolneDor.SEIFramework.SEIPlugin.Items;
using SolneDor.SEIFramework.SeiPlugin;

namespace SolneDor.LenelOnGuard.SEIPlugin
{
    public class OnGuardSeiItem : BaseSeiItem
    {
        public int PanelId { get; set; }
        public int IoId { get; set; }
        public int DeviceId { get; set; }
        public int InternalId { get; set; }
        public int IpAddress { get; set; }

        public OnGuardSeiItem(int id, string name, int typeId, string thirdPartyId, int internalId, int deviceId, int panelId, int ipAdress, int ioId) : base(id, name, typeId, thirdPartyId, new List<SeiActionDefinition>())
        {
            InternalId = internalId;
            PanelId = panelId;
            DeviceId = deviceId;
            IpAddress = ipAdress;
            IoId = ioId;
        }

        public void SetChild(OnGuardSeiItem child)
        {
            // The current children are copied into a new list, the child is appended and the new
            // list replaces ChildItems, so the old sequence is not changed in place; adding the
            // same child twice stores it twice.
            var childItems = this.ChildItems.ToList();
            childItems.Add(child);
            ChildItems = childItems;
        }

	    public override string ToString()
	    {
	        return $"{Name} Item with typeID{TypeId}, ID {InternalId}, PanelID {PanelId}, DeviceID {DeviceId}, 3rdID {ThirdPartyId}, ip {IpAddress}, ioId {IoId} Item has {ChildItems.Count()} Children";
	    }
    }
}
