namespace SolneDor.Base
{
    /// <summary>The vca rule base type.</summary>
    public enum VcaRuleBaseType
    {
        /// <summary>The none.</summary>
        NONE = 0b_0000_0000,

        /// <summary>The tripwire.</summary>
        TRIPWIRE = 0b_0000_0001,

        /// <summary>The area of interest.</summary>
        AOI = 0b_0000_0010,

        /// <summary>The misc.</summary>
        MISC = 0b_0000_0100,

        /// <summary>The scene change.</summary>
        SCENE_CHANGE = 0b_0000_1000,
        // Names that callers use beside the ones above. Another spelling, or another name for a tripwire (the add-rule
        // dialog's tripwire, an analytics plug-in's line) or an area of interest (a plug-in's area or region of interest, the
        // tracking overlay's area), points at that member; the others take values that no member had.
        ABASETYPE_AOI = AOI,
        ABASETYPE_MISC = MISC,
        ABASETYPE_SCENECHANGE = SCENE_CHANGE,
        ABASETYPE_TRIP = TRIPWIRE,
        Aoi = AOI,
        Area = AOI,
        AreaOfInterest = AOI,
        Box = 128,
        CalibrationHelperValues = 256,
        CountTripwire = 512,
        CountTripwireCalibration = 1024,
        DoubleTripWire = 2048,
        eAoi = AOI,
        eMisc = MISC,
        eSceneChange = SCENE_CHANGE,
        eTripWire = TRIPWIRE,
        Trip = TRIPWIRE,
        eUnknown = 4096,
        Exclude = 8192,
        FinitePolygon = 16384,
        Include = 32768,
        LocalVcaRule = 65536,
        Misc = MISC,
        ResourceId30160 = 131072,
        ResourceId30161 = 262144,
        ResourceId30163 = 524288,
        RULE_BASE_TYPE_LINE = TRIPWIRE,
        RULE_BASE_TYPE_PROCESSING_REGION = 2097152,
        RULE_BASE_TYPE_REGION_OF_INTEREST = AOI,
        SceneChange = SCENE_CHANGE,
        SetPerspectionRatio = 8388608,
        Shapewire = 16777216,
        Triggerwire = 33554432,
        TripWire = TRIPWIRE,
        Tripwire = TRIPWIRE,
        TripwireTrigger = 67108864,
        VCA_RULE_TYPE_AREA = Area,
        VCA_RULE_TYPE_LINE = 134217728,
        RULE_AREA = AOI,
        RULE_LINE = TRIPWIRE,
        RULE_UNDEF = NONE,
    }
}
