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
        IMAGE_PLANE
    }
}
