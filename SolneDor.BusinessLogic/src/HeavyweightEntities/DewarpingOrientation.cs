namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Used by GrandEye camera, identical values as the PTZ orientation
    /// </summary>
    public enum DewarpingOrientation
    {
        /// <summary>
        /// Vendor values overlap here too: GrandEyeWall and ImmerVisionWall are both 0. The
        /// GrandEye values are angles in degrees (90, -90), and 1000 lies outside that range so it
        /// cannot be taken for an angle.
        /// </summary>
        None = -1,
        /// <summary>
        /// GrandEyeCam installed at the wall 
        /// </summary>
        GrandEyeWall = 0,
        /// <summary>
        /// GrandEyeCam installed at the ceiling 
        /// </summary>
        GrandEyeCeiling = 90,
        /// <summary>
        /// GrandEyeCam installed at a table e.g.
        /// </summary>
        GrandEyeTable = -90,
        /// <summary>
        /// GrandEyeCam is not marked and will check automatically on each image if the image must be rotated
        /// </summary>
        GrandEyeAuto = 1000,

        /// <summary>
        /// image has been taken from a usual wall position / 1.5m height
        /// </summary>
        ImmerVisionWall = 0,
        /// <summary>
        /// image has been taken from the ceiling with 1.5m to 3m distance to the ground
        /// </summary>
        ImmerVisionCeiling = 1,
        /// <summary>
        /// Values from 2 upward are plain codes, not angles, so code must not do arithmetic on them
        /// the way it might with the GrandEye angles.
        /// </summary>
        ImmerVisionGround = 2,

        VivotekWall = 3,
        VivotekCeiling = 4,
        VivotekFloor = 5,

        DLinkWall = 6,
        DLinkCeiling = 7,
        DLinkFloor = 8,

        Sentry360Ceiling = 10,
        Sentry360Floor = 11,

        SamsungCeiling = 12,
        SamsungGround = 13,
        SamsungWall = 14,

        AxisWall = 15,
        AxisCeiling = 16,
        AxisGround = 17,

        // BOSCH Orientations:
        BoschWall = 20,
        BoschCeiling = 21,
        BoschGround = 22,

        // Names that callers use beside the ones above. The mounts of the renderer's Grandeye code point at the GrandEye
        // angles (a table mount is the floor), those of its Vivotek fisheye code at the Vivotek mounts; the others take
        // values that no member had.
        Wall = GrandEyeWall,
        Floor = GrandEyeTable,
        Ceiling = GrandEyeCeiling,
        WallFront = 26,
        WallInvers = 27,
        CeilingMounted = 28,
        CeilingInvers = 29,
        FisheyeWall = VivotekWall,
        FisheyeFloor = VivotekFloor,
        FisheyeCeiling = VivotekCeiling,

        // The mount names of the configuration pages: the same orientation where one stands above, else a value of its own.
        GrandeyeCeiling = GrandEyeCeiling,
        Grandeye_CeilingMount = GrandEyeCeiling,
        Grandeye_WallMount = GrandEyeWall,
        GrandeyeInvite_Desktop = GrandEyeTable,
        Grandeye_WindowCling = 33,
        VivotekCeilingMount = VivotekCeiling,
        VivotekDesktop = VivotekFloor,
        VivotekWallMount = VivotekWall,
        DlinkCeilingMount = DLinkCeiling,
        DlinkOndeskWall = DLinkFloor,
        DlinkWallMount = DLinkWall,
        Sentry360_CeilingMount = Sentry360Ceiling,
        Sentry360_WallMount = 34,
        SamsungCeilingMountNormal = SamsungCeiling,
        SamsungCeilingMountFlipped = 35,
        SamsungWallMountTilted180 = 36,
        AxisCeilingMount = AxisCeiling,
        AxisDesktop = AxisGround,
        AxisWallMount = AxisWall,
        VCSCeilingMount = BoschCeiling,
        VCSDesktop = BoschGround,
        VCSWallMount = BoschWall,
        ImmerVisionCeilingMount = ImmerVisionCeiling,
        ImmerVisionDesktop = ImmerVisionGround,
        ImmerVisionWallMount = ImmerVisionWall
    }
}
