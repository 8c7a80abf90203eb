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
        DWELLTIME = 0b_00000010_00000000,
        // Names that callers use beside the ones above. Another spelling, or the rule page's occupancy and dwell counting
        // (the rules that the configuration layer gives a trigger as occupancy and dwell rules), points at that member; the
        // others take values that no member had.
        AOI_STATIC_ENTER = 1024,
        Appears = APPEARS,
        CrossedLeftToRight = 2048,
        CrossedRightToLeft = 4096,
        Crossing = 8192,
        Disappears = DISAPPEARS,
        Dwell = 16384,
        Dwells = Dwell,
        eAppear = APPEARS,
        eCountDwells = DWELLTIME,
        eCountOccupancy = OCCUPANCY,
        eDisappear = DISAPPEARS,
        eEnter = ENTERS,
        eExit = EXITS,
        eInside = INSIDE,
        eLeftBehind = LEFT_BEHIND,
        eLoitering = LOITERING,
        Enter = ENTERS,
        Entered = ENTERS,
        Enters = ENTERS,
        eTakenAway = TAKEN_AWAY,
        Exit = EXITS,
        Exits = EXITS,
        Following = 131072,
        Inside = INSIDE,
        IsLeftBehind = 262144,
        Left = 524288,
        LeftBehind = LEFT_BEHIND,
        Loitering = LOITERING,
        Loiters = 1048576,
        Loitery = 2097152,
        Occupancy = OCCUPANCY,
        VcaNotifyOccupy = OCCUPANCY,
        VcaNotifyDwell = DWELLTIME,
        Occupies = 4194304,
        Removed = 8388608,
        ResourceId30193 = 16777216,
        ResourceId30195 = 33554432,
        ResourceId30196 = 67108864,
        ResourceId30197 = 134217728,
        ResourceId30199 = 268435456,
        ResourceId60301 = 536870912,
        ResourceId60302 = 1073741824,
        ResourceId60304 = 1073741825,
        Stationary = 1073741826,
        TakenAway = TAKEN_AWAY,
        Takenaway = TAKEN_AWAY,
        TRIPWIRE_CROSSING = 1073741827,
        TRIPWIRE_NUMBER_OF_OBJECTS_MET = 1073741828,
        TRIPWIRE_TEMPORAL_NOT_MET = 1073741829,
        TRIPWIRE_TEMPORAL_OCC_IN_AREA_MET = 1073741830,
        TRIPWIRE_TEMPORAL_OCC_IN_AREA_NOT_MET = 1073741831,
        TRIPWIRE_TEMPORAL_OCC_NOT_MET = 1073741832,
    }
}
