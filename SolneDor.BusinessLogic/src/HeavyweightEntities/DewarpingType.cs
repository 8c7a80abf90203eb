namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Values are not unique across vendors: GrandEyeVCam and ImmerVisionQuad are both 1,
    /// GrandEyePanorama and ImmerVisionPerimeter are both 2. A value only has meaning together with
    /// the camera vendor, and switching on this enum cannot tell those pairs apart.
    /// </summary>
    public enum DewarpingType
    {
        None = -1,
        GrandEyePanorama = 2,
        GrandEyeFisheye = 3,
        GrandEyePanoramaNarrow = 5,
        GrandEyePanoramaWide = 4,
        GrandEyeVCam = 1,
        ImmerVisionPTZ = 0,
        ImmerVisionQuad = 1,
        ImmerVisionPerimeter = 2,
        Vivotek_Rectlinear = 6,
        Vivotek_FullviewPanorama = 7,
        Vivotek_DualviewPanorama = 8,
        DLink_Fisheye = 9,
        DLink_Fullview = 10,
        DLink_Quadview = 11,
        DLink_DualviewPanorama = 12,
        Sentry360_Fisheye = 14,
        Sentry360_Panorama = 15,
        SamsungView360 = 16,
        SamsungViewSinglePanorama = 17,
        SamsungViewDoublePanorama = 18,
        SamsungViewQuad = 19,
        SamsungViewSingleRectangle = 20,
        SamsungView360Plus3 = 21,
        SamsungViewPanoramaPlus2 = 22,
        Axis_1x1 = 23,
        Bosch_vPTZ = 34,
        Bosch_quad = 35,
        Bosch_panoramic = 36,
        Bosch_doublePanoramic = 37,
        Bosch_ptzOverview = 38,
        // Names that callers use beside the ones above. The Vivotek fisheye views of the renderer point at the Vivotek
        // types, the Bosch dual panorama at the Bosch double panoramic; the others take values that no member had.
        Dewarping4 = 39,
        Dewarping24 = 40,
        FourPerspectives = 41,
        SinglePanorama = 42,
        ImageCorrection = 43,
        ImageCorrectionReal = 44,
        RawImage = 45,
        FisheyeCeilingRectangular = Vivotek_Rectlinear,
        FisheyeCeilingFullViewPanorama = Vivotek_FullviewPanorama,
        FisheyeCeilingDualViewPanorama = Vivotek_DualviewPanorama,
        AXISCARD = 49,
        BOSCHDUAL = Bosch_doublePanoramic,

        // The vendor and mode names of the configuration pages: the same type where one stands above (the Grandeye PTZ mode
        // is the GrandEye virtual camera, the Bosch/VCS panorama the Bosch panoramic), else a value of its own.
        Grandeye = 51,
        GrandeyeOpenMP = 52,
        GrandeyePtz = GrandEyeVCam,
        Vivotek = 54,
        VivotekCenterAndPanorama = 55,
        VivotekDualPanorama = Vivotek_DualviewPanorama,
        DlinkOndeskWallCeiling = 56,
        DlinkCenterAndPanorama = 57,
        DlinkSingleViewMode = 58,
        Sentry360 = 59,
        SentryCeiling = 60,
        Sentry360_Single = 61,
        Sentry360_AllViews = 62,
        Samsung = 63,
        SamsungPanoramaDewarpingMode = 64,
        SamsungQuadViewMode = SamsungViewQuad,
        AxisPanorama = 65,
        Bosch = 66,
        SDKVCSFisheye = 67,
        SDKVCSPanorama = Bosch_panoramic,
        ImmerVisionOpenMP = 69
    }
}
