using System;

namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// Determines the possible states of a door.
    /// Doors can have multiple states at the same time, e.g. UNLOCKED, BLOCKED, ACCESSED. 
    /// </summary>
    [Flags]
    public enum ACSDoorState // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Each named state is a single bit, so states combine with |; UNKNOWN is 0, meaning no
        /// bits set. For example LOCKED | BLOCKED is 0x0009. Test a state with HasFlag or a mask,
        /// not ==.
        /// </summary>
        UNKNOWN = 0x0000,
        LOCKED = 0x0001,
        UNLOCKED = 0x0002,
        ACCESSED = 0x0004,
        BLOCKED = 0x0008,
        LOCKED_DOWN = 0x0010,
        LOCKED_OPEN = 0x0020,
        DOUBLE_LOCKED = 0x0040,
        FORCED_OPEN = 0x0080,
        OPEN_TOO_LONG = 0x0100,
        ALARMED = 0x0200,
        TAMPERED = 0x0400,
        DOOR_FAULT = 0x0800,
        LOCK_FAULT = 0x1000
    }
}
