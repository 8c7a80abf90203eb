namespace SolneDor.Base
{
    using System;

    /// <summary>The vca trigger type.</summary>
    [Flags]
    public enum VcaTriggerType
    {
        /// <summary>The none.</summary>
        NONE = 0b_00000000_00000000,

        /// <summary>The enters.</summary>
        ENTERS = 0b_00000000_00000001,

        /// <summary>The exits.</summary>
        EXITS = 0b_00000000_00000010,

        /// <summary>The disappears.</summary>
        DISAPPEARS = 0b_00000000_00000100,

        /// <summary>The appears.</summary>
        APPEARS = 0b_00000000_00001000,

        /// <summary>The inside.</summary>
        INSIDE = 0b_00000000_00010000,

        /// <summary>The taken away.</summary>
        TAKEN_AWAY = 0b_00000000_00100000,

        /// <summary>The left behind.</summary>
        LEFT_BEHIND = 0b_00000000_01000000,

        /// <summary>The loitering.</summary>
        LOITERING = 0b_00000000_10000000,

        /// <summary>The occupancy.</summary>
        OCCUPANCY = 0b_00000001_00000000,

        /// <summary>The dwelltime.</summary>
        DWELLTIME = 0b_00000010_00000000
    }
}
