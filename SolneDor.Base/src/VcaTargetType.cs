namespace SolneDor.Base
{
    using System;

    /// <summary>The vca target type.</summary>
    [Flags]
    public enum VcaTargetType
    {
        /// <summary>The none.</summary>
        NONE = 0b_0000_0000,

        /// <summary>Humans only.</summary>
        HUMAN = 0b_0000_0001,

        /// <summary>Vehicles only.</summary>
        VEHICLE = 0b_0000_0010,

        /// <summary>Unknown objects only.</summary>
        UNKNOWN = 0b_0000_0100,

        /// <summary>Everything that the system detects.</summary>
        ANYTHING = HUMAN | VEHICLE | UNKNOWN,
        // Names that callers use beside the ones above. Another spelling, or the rule page's Any, which ticks humans, vehicles
        // and unknown objects together, points at that member; the others take values that no member had.
        All = 8,
        eAny = ANYTHING,
        eHuman = HUMAN,
        eUnknown = UNKNOWN,
        eVehicle = VEHICLE,
        Human = HUMAN,
        HumanSized = 32,
        None = NONE,
        Null = 64,
        Unknown = UNKNOWN,
        Vehicle = VEHICLE,
    }
}
