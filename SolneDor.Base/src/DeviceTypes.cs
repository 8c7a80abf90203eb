namespace SolneDor.Base
{
    /// <summary>
    /// Device types the video settings check a camera's device definition against (the Basler BIP2-1340 models, whose
    /// streaming codecs limit the profiles, and the generic MJPEG camera, which shows its RTSP URL). Own values, as no
    /// declared entity type stands for them.
    /// </summary>
    public enum DeviceTypes : uint
    {
        AHDBasler_BIP2_1340_AP = 272910,
        AHDBasler_BIP2_1340_ANFP = 272911,
        AHDBasler_BIP2_1340_ANFPR = 272912,
        AHDBasler_BIP2_1340_OP_6mm = 272913,
        AHDBasler_BIP2_1340_OP_4mm = 272914,
        AHDBasler_BIP2_1340_OPR_4mm = 272915,
        AHDBasler_BIP2_1340_OA_2_8_12mm = 272916,
        AHDBasler_BIP2_1340_VP_2_8_12mm = 272917,
        AHDBasler_BIP2_1340_VPR_2_8_12mm = 272918,
        AHDBasler_BIP2_1340_BP_2_8_12mm = 272919,
        AHDBasler_BIP2_1340_BPR_2_8_12mm = 272920,
        GenericCameraMJPEG = 272921
    }

    /// <summary>
    /// The device type whose ONVIF input events the video source settings leave out: an own value, as no declared entity
    /// type stands for it.
    /// </summary>
    public static class DeviceProfile
    {
        public const EntityType VxPie = (EntityType)272922;
    }
}
