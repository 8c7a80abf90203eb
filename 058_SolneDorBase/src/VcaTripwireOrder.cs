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
        FIRST_TW_FIRST
    }
}
