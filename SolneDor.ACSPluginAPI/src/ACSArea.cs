using System;
using System.Collections.Generic;

namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// Represents a logical area of alarm detection zones, 
    /// with states that reflect the current overall security status of the area and a set of 
    /// events that can be triggered by the zones of the area.
    /// </summary>
    public class ACSArea // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Gets or sets a human-readable name for this area, 
        /// e.g. "Main building" or "Garage".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets a list of possible area states.
        /// </summary>
        public List<ACSAreaState> AreaStates { get; private set; }

        /// <summary>
        /// Gets or sets the unique ID of this area.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Gets a list of possible events that can be triggered by this area.
        /// </summary>
        public List<ACSAreaEvent> AreaEvents { get; private set; }

        /// <summary>
        /// This dictionary holds the individual event handlers for each event type.
        /// </summary>
        private Dictionary<ACSAreaEvent, Action<long, ACSAreaEvent, string, long>> AreaEventHandlers;

        /// <summary>
        /// Creates a new area.
        /// </summary>
        /// <param name="id">Unique ID of the area.</param>
        /// <param name="name">Human-readable name of the area.</param>
        public ACSArea(long id, string name)
        {
            ID = id;
            Name = name;

            AreaStates = new List<ACSAreaState>();
            AreaEvents = new List<ACSAreaEvent>();
            AreaEventHandlers = new Dictionary<ACSAreaEvent, Action<long, ACSAreaEvent, string, long>>();

            // Every new area starts with UNKNOWN in its state list.
            AddAreaState(ACSAreaState.UNKNOWN);
        }

        /// <summary>
        /// Adds a new area state to the area.
        /// Duplicate entries are silently ignored.
        /// </summary>
        /// <param name="areaState">The area state to add.</param>
        public void AddAreaState(ACSAreaState areaState)
        {
            // Keeps each state at most once, so a single Remove in RemoveAreaState drops it
            // completely.
            if (!AreaStates.Contains(areaState))
            {
                AreaStates.Add(areaState);
            }
        }

        /// <summary>
        /// Removes an existing area state from the area.
        /// Non-existent entries are silently ignored.
        /// </summary>
        /// <param name="areaState">The area state to remove.</param>
        public void RemoveAreaState(ACSAreaState areaState)
        {
            AreaStates.Remove(areaState);
        }

        /// <summary>
        /// Use this method to announce a new event type that the area can trigger. 
        /// Duplicate entries are silently ignored.
        /// </summary>
        /// <param name="areaEvent">The area event to announce.</param>
        public void AddAreaEvent(ACSAreaEvent areaEvent)
        {
            if (!AreaEvents.Contains(areaEvent))
            {
                // Lock order is AreaEvents first, then AreaEventHandlers, the same in every method
                // that takes both.
                lock (AreaEvents)
                {
                    lock (AreaEventHandlers)
                    {
                        AreaEvents.Add(areaEvent);
                        // The null slot makes += in RegisterForAreaEvents and the indexer in
                        // NotifyAreaEvent work; Dictionary.Add throws on a duplicate key.
                        AreaEventHandlers.Add(areaEvent, null);
                    }
                }
            }
        }

        /// <summary>
        /// Use this method to remove an event type that the area can trigger.
        /// </summary>
        /// <param name="areaEvent">The area event to remove.</param>
        public void RemoveAreaEvent(ACSAreaEvent areaEvent)
        {
            lock (AreaEvents)
            {
                lock (AreaEventHandlers)
                {
                    AreaEvents.Remove(areaEvent);
                    // Drops all callbacks registered for this event type along with it.
                    AreaEventHandlers.Remove(areaEvent);
                }
            }
        }

        /// <summary>
        /// Use this method to register for a certain event, when the event
        /// fires it will be delivered to the delegate method specified in the callback
        /// parameter.
        /// </summary>
        /// <param name="areaEvent">The area event to register for.</param>
        /// <param name="callback">The delegate method to be called when the event fires.</param>
        /// <returns>An error code indicating success or the type of error should
        /// somethat might go wrong, e.g. the area can't inform on the requested event.</returns>
        public ACSError RegisterForAreaEvents(ACSAreaEvent areaEvent, Action<long, ACSAreaEvent, string, long> callback)
        {
            if (AreaEvents.Contains(areaEvent))
            {
                lock (AreaEvents)
                {
                    lock (AreaEventHandlers)
                    {
                        // Registering the same delegate twice makes it fire twice per event.
                        AreaEventHandlers[areaEvent] += callback;
                        return ACSError.OK;
                    }
                }
            }
            // Returned when the event type was never announced through AddAreaEvent.
            return ACSError.UNKNOWN;
        }

        /// <summary>
        /// Use this method to de-register from an event.
        /// </summary>
        /// <param name="areaEvent">The area event to deregister from.</param>
        /// <param name="callback">The callback method to remove from the registry.</param>
        /// <returns>An error code indicating success or the type of error should
        /// somethat might go wrong, e.g. the area can't Inform on the event you wish to register.</returns>
        public ACSError DeregisterForAreaEvents(ACSAreaEvent areaEvent, Action<long, ACSAreaEvent, string, long> callback)
        {
            if (AreaEvents.Contains(areaEvent))
            {
                lock (AreaEvents)
                {
                    lock (AreaEventHandlers)
                    {
                        // Removing an unregistered delegate changes nothing and still returns OK;
                        // removing the last leaves null.
                        AreaEventHandlers[areaEvent] -= callback;
                        return ACSError.OK;
                    }
                }
            }
            return ACSError.UNKNOWN;
        }

        /// <summary>
        /// Notifies this area that an area event has fired.
        /// </summary>
        /// <param name="areaEvent">The area event that fired.</param>
        /// <param name="description">A human-readable account of the event.</param>
        /// <param name="timestamp">The time when the event took place.</param>
        public void NotifyAreaEvent(ACSAreaEvent areaEvent, string description, long timestamp)
        {
            Action<long, ACSAreaEvent, string, long> callback;
            // Throws KeyNotFoundException for an unannounced event type. The local copy keeps the
            // null check and the call on the same delegate.
            if ((callback = AreaEventHandlers[areaEvent]) != null)
            {
                // The area's own ID comes first so a shared callback can tell areas apart.
                callback(ID, areaEvent, description, timestamp);
            }
        }

        /// <summary>
        /// Returns a String that represents the current ACSArea.
        /// </summary>
        /// <returns>
        /// A String that represents the current ACSArea.
        /// </returns>
        public override string ToString()
        {
            return "ACSArea[" + ID + ";" + Name + "]";
        }
    }
}
