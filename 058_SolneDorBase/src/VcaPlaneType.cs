namespace SolneDor.Base
{
    using System;

    /// <summary>Defines VcaPlaneType.</summary>
    [Serializable]
    public enum VcaPlaneType
    {
        /// <summary>GROUND_PLANE.</summary>
        GROUND_PLANE,

        /// <summary>IMAGE_PLANE.</summary>
        IMAGE_PLANE,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Ceiling = 2,
        eGround = 3,
        eImage = 4,
        Floor = 5,
        Ground = eGround,
        Image = eImage,
        World = 6,
    }
}
