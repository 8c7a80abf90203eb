/*
 * Summarises every event interface device found anywhere below a root entity. Get collects all
 * descendants, keeps those of device type and lazily maps each to a summary whose counts come from
 * that device's own full descendant list.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic
{
    internal class EventInterfaceInformation
    {
        internal IEnumerable<EventInterfaceDeviceSummary> Get(ILightweightEntity root)
        {
            // Searching all descendants, not only direct children, finds devices nested at any
            // depth.
            var allDevices = GetAllChildren(root).Where(e => (int)e.Type == (int)EntityType.EventInterfaceDevice);
            return allDevices.Select(CreateDeviceSummary);
        }

        private EventInterfaceDeviceSummary CreateDeviceSummary(ILightweightEntity device)
        {
            var all = GetAllChildren(device);
            var items = all.Count(e => (int)e.Type == (int)EntityType.EventInterfaceItem);
            var accessControlItems = all.Count(e => (int)e.Type == (int)EntityType.EventInterfaceAccessControlItem);
            var actions = all.Count(e => (int)e.Type == (int)EntityType.EventInterfaceAction);
            var events = all.Count(e => (int)e.Type == (int)EntityType.EventInterfaceEvent);
            var states = all.Count(e => (int)e.Type == (int)EntityType.EventInterfaceState);
            // A single access control item is enough to label the device AccessControl, and its
            // access control items are then added to the plain item count.
            var isAccessControlDevice = accessControlItems > 0;
            var deviceType = isAccessControlDevice ? "AccessControl" : "Other";
            return new EventInterfaceDeviceSummary($"{device.Name} [{deviceType}]", accessControlItems + items, actions, events, states);
        }

        /// <summary>
        /// Returns the direct children followed by each child's own descendants, recursing to any
        /// depth; the parent itself is not included.
        /// </summary>
        private List<ILightweightEntity> GetAllChildren(ILightweightEntity parent)
        {
            var children = parent.GetLogicalChildrenInterfaces().ToList();
            var all = new List<ILightweightEntity>(children);
            foreach (var child in children)
            {
                all.AddRange(GetAllChildren(child));
            }
            return all;
        }
    }
}
