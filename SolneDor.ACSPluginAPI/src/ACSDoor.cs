using System;
using System.Collections.Generic;

namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// Represents a device ("door") that allows access to physically 
    /// protected areas by permitting or blocking arriving persons.
    /// </summary>
    public class ACSDoor // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Gets or sets a human-readable name for this door, 
        /// e.g. "Main Entrance".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets a list of possible door states.
        /// </summary>
        public List<ACSDoorState> DoorStates { get; private set; }

        /// <summary>
        /// Gets or sets the unique ID of this door.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Gets a list of possible events that can be triggered by this door.
        /// </summary>
        public List<ACSDoorEvent> DoorEvents { get; private set; }

        /// <summary>
        /// Gets a list of possible control commands that this door accepts.
        /// </summary>
        public List<ACSDoorControl> DoorControls { get; private set; }

        /// <summary>
        /// This dictionary holds the individual event handlers for each event type.
        /// </summary>
        private Dictionary<ACSDoorEvent, Action<long, ACSDoorEvent, string, string, long, long>> DoorEventHandlers;

        /// <summary>
        /// Creates a new door.
        /// </summary>
        /// <param name="id">Unique ID of the door.</param>
        /// <param name="name">Human-readable name of the door.</param>
        public ACSDoor(long id, string name)
        {
            ID = id;
            Name = name;

            DoorStates = new List<ACSDoorState>();
            DoorEvents = new List<ACSDoorEvent>();
            DoorEventHandlers = new Dictionary<ACSDoorEvent, Action<long, ACSDoorEvent, string, string, long, long>>();
            // DoorControls starts empty: a door accepts no commands until a plugin announces them
            // with AddDoorControl.
            DoorControls = new List<ACSDoorControl>();

            // UNKNOWN is 0 in the flags enum, the value of a door with no state bits set.
            AddDoorState(ACSDoorState.UNKNOWN);
        }

        /// <summary>
        /// Adds a new door state to the door.
        /// Duplicate entries are silently ignored.
        /// </summary>
        /// <param name="doorState">The door state to add.</param>
        public void AddDoorState(ACSDoorState doorState)
        {
            // Each value is stored once; combined flag values such as LOCKED | BLOCKED count as
            // their own entry.
            if (!DoorStates.Contains(doorState))
            {
                DoorStates.Add(doorState);
            }
        }

        /// <summary>
        /// Removes an existing door state from the door.
        /// Non-existent entries are silently ignored.
        /// </summary>
        /// <param name="doorState">The door state to remove.</param>
        public void RemoveDoorState(ACSDoorState doorState)
        {
            DoorStates.Remove(doorState);
        }

        /// <summary>
        /// Use this method to announce a new event type that the door can trigger. 
        /// Duplicate entries are silently ignored.
        /// </summary>
        /// <param name="doorEvent">The door event to announce.</param>
        public void AddDoorEvent(ACSDoorEvent doorEvent)
        {
            if (!DoorEvents.Contains(doorEvent))
            {
                // Lock order is DoorEvents first, then DoorEventHandlers, the same in every method
                // that takes both.
                lock (DoorEvents)
                {
                    lock (DoorEventHandlers)
                    {
                        DoorEvents.Add(doorEvent);
                        // The null slot makes += in RegisterForDoorEvents and the indexer in
                        // NotifyDoorEvent work; Dictionary.Add throws on a duplicate key.
                        DoorEventHandlers.Add(doorEvent, null);
                    }
                }
            }
        }

        /// <summary>
        /// Use this method to remove an event type that the door can trigger.
        /// </summary>
        /// <param name="doorEvent">The door event to remove.</param>
        public void RemoveDoorEvent(ACSDoorEvent doorEvent)
        {
            lock (DoorEvents)
            {
                lock (DoorEventHandlers)
                {
                    DoorEvents.Remove(doorEvent);
                    // Drops all callbacks registered for this event type along with it.
                    DoorEventHandlers.Remove(doorEvent);
                }
            }
        }

        /// <summary>
        /// Use this method to register for a certain event, when the event
        /// fires it will be delivered to the delegate method specified in the callback
        /// parameter.
        /// </summary>
        /// <param name="doorEvent">The door event to register for.</param>
        /// <param name="callback">The delegate method to be called when the event fires.</param>
        /// <returns>An error code indicating success or the type of error should
        /// somethat might go wrong, e.g. the door can't inform on the requested event.</returns>
        public ACSError RegisterForDoorEvents(ACSDoorEvent doorEvent, Action<long, ACSDoorEvent, string, string, long, long> callback)
        {
            if (DoorEvents.Contains(doorEvent))
            {
                lock (DoorEvents)
                {
                    lock (DoorEventHandlers)
                    {
                        // Registering the same delegate twice makes it fire twice per event.
                        DoorEventHandlers[doorEvent] += callback;
                        return ACSError.OK;
                    }
                }
            }
            // Returned when the event type was never announced through AddDoorEvent.
            return ACSError.UNKNOWN;
        }

        /// <summary>
        /// Use this method to de-register from an event.
        /// </summary>
        /// <param name="doorEvent">The door event to deregister from.</param>
        /// <param name="callback">The callback to remove from the registry.</param>
        /// <returns>An error code indicating success or the type of error should
        /// somethat might go wrong, e.g. the door can't Inform on the event you wish to register.</returns>
        public ACSError DeregisterForDoorEvents(ACSDoorEvent doorEvent, Action<long, ACSDoorEvent, string, string, long, long> callback)
        {
            if (DoorEvents.Contains(doorEvent))
            {
                lock (DoorEvents)
                {
                    lock (DoorEventHandlers)
                    {
                        // Removing an unregistered delegate changes nothing and still returns OK;
                        // removing the last leaves null.
                        DoorEventHandlers[doorEvent] -= callback;
                        return ACSError.OK;
                    }
                }
            }
            return ACSError.UNKNOWN;
        }

        /// <summary>
        /// Notifies this door that a door event has fired.
        /// </summary>
        /// <param name="doorEvent">The door event that has fired.</param>
        /// <param name="description">A human-readable account of the event.</param>
        /// <param name="personName">A person's name if applicable or null.</param>
        /// <param name="tokenID">A token or card id if applicable or null.</param>
        /// <param name="timestamp">The time when the event took place.</param>
        public void NotifyDoorEvent(ACSDoorEvent doorEvent, string description, string personName, long tokenID, long timestamp)
        {
            Action<long, ACSDoorEvent, string, string, long, long> callback;
            // Throws KeyNotFoundException for an unannounced event type. The local copy keeps the
            // null check and the call on the same delegate.
            if ((callback = DoorEventHandlers[doorEvent]) != null)
            {
                // tokenID is a long, so it cannot carry null; a caller with no token must pick
                // some value itself.
                callback(ID, doorEvent, description, personName, tokenID, timestamp);
            }
        }

        /// <summary>
        /// Allows a plugin to announce an additional door control for this door.
        /// If a plugin doesn't announce a specific door control, you can't
        /// call it on the door. Duplicate entries are silently ignored.
        /// </summary>
        /// <param name="doorControl">The door control to announce.</param>
        public void AddDoorControl(ACSDoorControl doorControl)
        {
            if (!DoorControls.Contains(doorControl))
            {
                // No locking here, unlike the event lists.
                DoorControls.Add(doorControl);
            }
        }

        /// <summary>
        /// Allows a plugin to remove an announced door control for this door.
        /// If a plugin removes a specific door control, you can't
        /// call it on the door anymore. Non-existent entries are 
        /// silently ignored.
        /// </summary>
        /// <param name="doorControl">The door control to remove.</param>
        public void RemoveDoorControl(ACSDoorControl doorControl)
        {
            DoorControls.Remove(doorControl);
        }

        /// <summary>
        /// Returns a String that represents the current ACSDoor.
        /// </summary>
        /// <returns>
        /// A String that represents the current ACSDoor.
        /// </returns>
        public override string ToString()
        {
            return "ACSDoor[" + ID + ";" + Name + "]";
        }
    }
}
