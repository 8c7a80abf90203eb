using System;
using System.Collections.Generic;

namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// Represents a physical detection zone within an area, 
    /// with states that reflect the current status of the zone and a set of 
    /// events that can be triggered by the zone.
    /// </summary>
    public class ACSZone // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Gets or sets the unique ID of the area 
        /// that contains this zone.
        /// </summary>
        public long AreaID { get; set; }

        /// <summary>
        /// Gets or sets a human-readable name for this zone, 
        /// e.g. "South-East corner" for a 3-zone passive infrared detector, or "Main 
        /// entrance" for a microwave zone.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets a list of possible zone states.
        /// </summary>
        public List<ACSZoneState> ZoneStates { get; private set; }

        /// <summary>
        /// Gets or sets the unique ID of this zone.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Gets a list of possible events that can be triggered by this zone.
        /// </summary>
        public List<ACSZoneEvent> ZoneEvents { get; private set; }

        /// <summary>
        /// This dictionary holds the individual event handlers for each event type.
        /// </summary>
        private Dictionary<ACSZoneEvent, Action<long, ACSZoneEvent, string, long>> ZoneEventHandlers;

        /// <summary>
        /// Creates a new zone.
        /// </summary>
        /// <param name="id">Unique ID of the zone.</param>
        /// <param name="name">Human-readable name of the zone.</param>
        /// <param name="areaId">Unique ID of the area that contains the zone.</param>
        public ACSZone(long id, string name, long areaId)
        {
            ID = id;
            Name = name;
            AreaID = areaId;
            ZoneStates = new List<ACSZoneState>();
            ZoneEvents = new List<ACSZoneEvent>();
            ZoneEventHandlers = new Dictionary<ACSZoneEvent, Action<long, ACSZoneEvent, string, long>>();
            // Every new zone starts with UNKNOWN in its state list, so ZoneStates is never empty
            // after construction unless a caller removes it.
            AddZoneState(ACSZoneState.UNKNOWN);
        }

        /// <summary>
        /// Adds a new zone state to the zone.
        /// Duplicate entries are silently ignored.
        /// </summary>
        /// <param name="zoneState">The zone state to add.</param>
        public void AddZoneState(ACSZoneState zoneState)
        {
            // List.Contains is a linear scan; the check keeps each state at most once, so
            // RemoveZoneState's single Remove drops it completely.
            if (!ZoneStates.Contains(zoneState))
            {
                ZoneStates.Add(zoneState);
            }
        }

        /// <summary>
        /// Removes an existing zone state from the zone.
        /// Non-existent entries are silently ignored.
        /// </summary>
        /// <param name="zoneState">The zone state to remove.</param>
        public void RemoveZoneState(ACSZoneState zoneState)
        {
            ZoneStates.Remove(zoneState);
        }

        /// <summary>
        /// Use this method to announce a new event type that the zone can trigger. 
        /// Duplicate entries are silently ignored.
        /// </summary>
        /// <param name="zoneEvent">The zone event to announce.</param>
        public void AddZoneEvent(ACSZoneEvent zoneEvent)
        {
            if (!ZoneEvents.Contains(zoneEvent))
            {
                // Lock order is ZoneEvents first, then ZoneEventHandlers; every method that takes
                // both uses this order, and keeping it avoids two threads waiting on each other.
                lock (ZoneEvents)
                {
                    lock (ZoneEventHandlers)
                    {
                        ZoneEvents.Add(zoneEvent);
                        // The null slot is what lets RegisterForZoneEvents use += and
                        // NotifyZoneEvent index the dictionary without a missing-key exception.
                        // Dictionary.Add throws on a duplicate key, so the list and dictionary
                        // must stay in step.
                        ZoneEventHandlers.Add(zoneEvent, null);
                    }
                }
            }
        }

        /// <summary>
        /// Use this method to remove an event type that the zone can trigger.
        /// </summary>
        /// <param name="zoneEvent">The zone event to remove.</param>
        public void RemoveZoneEvent(ACSZoneEvent zoneEvent)
        {
            lock (ZoneEvents)
            {
                lock (ZoneEventHandlers)
                {
                    // Removing the event type also drops every callback registered for it;
                    // re-adding it later starts again from a null slot.
                    ZoneEvents.Remove(zoneEvent);
                    ZoneEventHandlers.Remove(zoneEvent);
                }
            }
        }

        /// <summary>
        /// Use this method to register for a certain event, when the event
        /// fires it will be delivered to the delegate method specified in the callback
        /// parameter.
        /// </summary>
        /// <param name="zoneEvent">The zone event to register for.</param>
        /// <param name="callback">The delegate method to be called when the event fires.</param>
        /// <returns>An error code indicating success or the type of error should
        /// somethat might go wrong, e.g. the zone can't inform on the requested event.</returns>
        public ACSError RegisterForZoneEvents(ACSZoneEvent zoneEvent, Action<long, ACSZoneEvent, string, long> callback)
        {
            if (ZoneEvents.Contains(zoneEvent))
            {
                lock (ZoneEvents)
                {
                    lock (ZoneEventHandlers)
                    {
                        // Combining onto the null slot yields just the callback. Registering the
                        // same delegate twice adds it twice, so it fires twice per event.
                        ZoneEventHandlers[zoneEvent] += callback;
                        return ACSError.OK;
                    }
                }
            }
            // Event types never announced through AddZoneEvent report UNKNOWN and no callback is
            // stored.
            return ACSError.UNKNOWN;
        }

        /// <summary>
        /// Use this method to de-register from an event.
        /// </summary>
        /// <param name="zoneEvent">The zone event to deregister from.</param>
        /// <param name="callback">The callback to remove from the registry.</param>
        /// <returns>An error code indicating success or the type of error should
        /// somethat might go wrong.</returns>
        public ACSError DeregisterForZoneEvents(ACSZoneEvent zoneEvent, Action<long, ACSZoneEvent, string, long> callback)
        {
            if (ZoneEvents.Contains(zoneEvent))
            {
                lock (ZoneEvents)
                {
                    lock (ZoneEventHandlers)
                    {
                        // Subtracting a delegate that was never registered leaves the chain
                        // unchanged and still returns OK; removing the last one sets the slot back
                        // to null.
                        ZoneEventHandlers[zoneEvent] -= callback;
                        return ACSError.OK;
                    }
                }
            }
            return ACSError.UNKNOWN;
        }

        /// <summary>
        /// Notifies this zone that a zone event has fired.
        /// </summary>
        /// <param name="zoneEvent">The zone event that has fired.</param>
        /// <param name="description">A human-readable account of the event.</param>
        /// <param name="timestamp">The time when the event took place.</param>
        public void NotifyZoneEvent(ACSZoneEvent zoneEvent, string description, long timestamp)
        {
            Action<long, ACSZoneEvent, string, long> callback;
            // The indexer throws KeyNotFoundException for an event type that was never announced.
            // Copying the delegate into a local first means a concurrent deregistration cannot
            // null it between the check and the call.
            if ((callback = ZoneEventHandlers[zoneEvent]) != null)
            {
                // The zone's own ID is passed first so one callback can serve several zones.
                callback(ID, zoneEvent, description, timestamp);
            }
        }

        /// <summary>
        /// Returns a String that represents the current ACSZone.
        /// </summary>
        /// <returns>
        /// A String that represents the current ACSZone.
        /// </returns>
        public override string ToString()
        {
            return "ACSZone[" + ID + ";" + Name + "]";
        }
    }
}
