using SolneDor.Base;

namespace SolneDor.Media
{
    /// <summary>The privacy mask mode bits of the moving-objects (detect) and the office (person mask) modes.</summary>
    public static class WaveScriptModule
    {
        public const PrivacyMaskMode DV_DETECT = PrivacyMaskMode.MovingObjects;
        public const PrivacyMaskMode DV_PERSMASK = PrivacyMaskMode.OfficeMode;
    }
}
