namespace SolneDor.Base
{
    using System;

    /// <summary>Defines VcaTripwireOrder.</summary>
    [Serializable]
    public enum VcaTripwireOrder
    {
        /// <summary>ANY.</summary>
        ANY = 0,

        /// <summary>FIRST_TW_FIRST.</summary>
        FIRST_TW_FIRST,
        // Names that callers use beside the ones above. Another spelling, or the rule page's crossing order "tripwire 1
        // first", points at that member; the others take values that no member had.
        Any = ANY,
        AToB = 2,
        BothLinesAnyOrder = 3,
        BothLinesFixedOrder = 4,
        BToA = 5,
        eAny = ANY,
        eFirstLegal = FIRST_TW_FIRST,
        TripwireABFirst = 7,
    }
}
