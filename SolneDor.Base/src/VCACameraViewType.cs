namespace SolneDor.Base
{
    /// <summary>
    /// A enum that represents all available view types for the VCA property DetectType
    /// </summary>
    public enum VCACameraViewType
    {
        /// <summary>
        /// The Indoor type, should be used for all indoor scenarios in which humans can be reliably separated from the environment. No false tracking results are expected if no humans are moving and the environment is stationary. Automatic detection of other targets (e.g. huge, dense crowd formations) can improve the quality of people tracking in these scenes. No false tracking results are expected if no humans are moving and the environment is stationary.
        /// </summary>
        [LocalizedDescription("VcaCameraViewTypeIndoor")]
        Indoor,

        /// <summary>IndoorHuman - Use this type for all indoor scenarios in which humans cannot be separated from the environment. This type is required if people stand still or sit for an extended period. False tracking results of sleeping people and domestic animals are expected.</summary>
        [LocalizedDescription("VcaCameraViewTypeIndoorHumanOnly")]
        IndoorHumanOnly,

        /// <summary>Outdoor - Use this type for outdoor scenarios with moving people e.g. with a moderate to heavy pedestrian traffic at sidewalks, plazas etc. This view type invests as much effort as possible to separate humans from moving objects in the scene. Sporadic false tracking results may occur with different kind of animals (e.g. dogs, cats, birds) and lighting changes or wind or rain.</summary>
        [LocalizedDescription("VcaCameraViewTypeOutdoor")]
        Outdoor,

        /// <summary>Use this type for outdoor scenarios with moving vehicles e.g. streets or parking lots.This view type invests as much effort as possible to separate vehicles from other objects in the scene. Sporadic false tracking results may occur with different kind of animals (e.g. dogs, cats, birds) and lighting changes or wind or rain.</summary>
        [LocalizedDescription("VcaCameraViewTypeOutdoorNoHuman")]
        OutdoorNoHuman,

        /// <summary>All - The views are identified automaticall</summary>
        [LocalizedDescription("VcaCameraViewTypeAny")]
        Any,
        // Names that callers use beside the ones above: another spelling points at that member (the VCA page's calibration
        // check reads PeopleBased and VehicleBased as the human only and the no human view), the others take values that no
        // member had.
        CameraViewType_People_Only = 5,
        CameraViewType_Vehicle_Only = 6,
        Front = 7,
        Intrusion = 8,
        LandscapeCamera = 9,
        Other = 10,
        PeopleBased = IndoorHumanOnly,
        Plain = 12,
        RuleOfThreeAndTwoThirds = 13,
        TargetsAlledSized = 14,
        TargetsTracked = 15,
        Top = 16,
        Top_Regular = 17,
        Top_Wide = 18,
        Unknown = 19,
        VCA_CAMERA_VIEW_OBLIQUE = 20,
        VehicleBased = OutdoorNoHuman,
        VehicleCamera = 22,
        Wide = 23,
    }
}
