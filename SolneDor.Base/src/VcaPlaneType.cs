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
        // Names that callers use beside the ones above. Another spelling, or the rule page's ground and image planes, points
        // at that member; the others take values that no member had.
        Ceiling = 2,
        eGround = GROUND_PLANE,
        eImage = IMAGE_PLANE,
        Floor = 5,
        Ground = eGround,
        Image = eImage,
        World = 6,
    }
}
