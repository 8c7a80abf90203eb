namespace SolneDor.Base
{
    /// <summary>The available types of a car tire for vca.</summary>
    public enum VcaCarTire
    {
        /// <summary>The front left.</summary>
        FRONT_LEFT, 

        /// <summary>The front right.</summary>
        FRONT_RIGHT, 

        /// <summary>The rear right.</summary>
        REAR_RIGHT, 

        /// <summary>The rear left.</summary>
        REAR_LEFT,
    }
}
