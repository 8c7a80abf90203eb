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
        // Names that callers use beside the ones above take values that no member had.
        Dewarping4 = 39,
        Dewarping24 = 40,
        FourPerspectives = 41,
        SinglePanorama = 42,
        ImageCorrection = 43,
        ImageCorrectionReal = 44,
        RawImage = 45,
        FisheyeCeilingRectangular = 46,
        FisheyeCeilingFullViewPanorama = 47,
        FisheyeCeilingDualViewPanorama = 48,
        AXISCARD = 49,
        BOSCHDUAL = 50
    }
}
