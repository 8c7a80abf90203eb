namespace SolneDor.Base
{
    using System;

    /// <summary>Defines VcaTripwireDirection.</summary>
    [Serializable]
    public enum VcaTripwireDirection
    {
        /// <summary>In any direction.</summary>
        ANY = 0,

        /// <summary>In the first tripwire's direction.</summary>
        DIRECTION_A,

        /// <summary>In the second tripwire's direction.</summary>
        DIRECTION_B,
        // Names that callers use beside the ones above. Another spelling, or the rule page's directions A and B, points at
        // that member; the others take values that no member had.
        Any = ANY,
        ANY_OPPOSITE = 3,
        BothDirections = 4,
        DirectionAToDirectionB = 5,
        DirectionBToDirectionA = 6,
        eAny = ANY,
        eFirstLegal = DIRECTION_A,
        eSecondLegal = DIRECTION_B,
        FIRST_TO_SECOND = 9,
        FromLeftToRight = 10,
        FromRightToLeft = 11,
        SECOND_TO_FIRST = 12,
    }
}
