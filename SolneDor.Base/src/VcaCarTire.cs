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
        // Names that callers use beside the ones above. Another spelling, or the calibration drawing's tire positions, points
        // at that member; the others take values that no member had.
        CAR_TIRE_FRONT_LEFT = FRONT_LEFT,
        CAR_TIRE_FRONT_RIGHT = FRONT_RIGHT,
        CAR_TIRE_REAR_LEFT = REAR_LEFT,
        CAR_TIRE_REAR_RIGHT = REAR_RIGHT,
        Front = 8,
        FrontLeft = FRONT_LEFT,
        FrontRight = FRONT_RIGHT,
        Rear = 9,
        RearLeft = REAR_LEFT,
        RearRight = REAR_RIGHT,
        Side = 10,
    }
}
