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
        DIRECTION_B
    }
}
