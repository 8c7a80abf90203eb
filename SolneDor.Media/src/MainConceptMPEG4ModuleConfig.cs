/*
 * Holds MPEG-4 decoder parameter identifiers as public, mutable static Guid fields. Several values
 * match fields in MainConceptH264ModuleConfig.
 */
using System;

namespace SolneDor.Media
{
    public class MainConceptMPEG4ModuleConfig
    {
        public MainConceptMPEG4ModuleConfig()
        {
        }

        /// <summary>
        /// The 9CF1A33x-E72B-4A6D-BBE8-199595944546 values here repeat those in the H.264 class.
        /// Guid parsing ignores hex letter case, so the differing case is irrelevant.
        /// </summary>
        public static Guid EMC_Brightness = new Guid("9CF1A336-E72B-4A6D-BBE8-199595944546");
        public static Guid EMC_Contrast = new Guid("23E2776D-3BB5-4AA5-9563-4DBE5AF9539E");
        public static Guid EMC_ErrorConcealment = new Guid("BB8F00E9-655B-47C4-966A-A4B4BBF8D2D2");
        public static Guid EMC_Quality = new Guid("9CF1A330-E72B-4A6D-BBE8-199595944546");
        public static Guid EMC_PostProcess = new Guid("9CF1A334-E72B-4A6D-BBE8-199595944546");
        public static Guid EM4VD_DeblockStrength = new Guid("6961D126-9D2C-4dcf-978A-35F3DED742EC");
        public static Guid EMC_OSD = new Guid("F5C51906-ED89-4C6E-9C37-A5CCB34F5389");
        public static Guid EMC_Deinterlace = new Guid("9CF1A332-E72B-4A6D-BBE8-199595944546");
        /// <summary>
        /// This value is the same as MainConceptH264ModuleConfig.EH264VD_HQUpsample.
        /// </summary>
        public static Guid EM4VD_IDCTPrecision = new Guid("9CF1A333-E72B-4a6d-BBE8-199595944546");
        public static Guid EMC_FramesDecoded = new Guid("575BA759-6F13-4a84-A126-005A5523D203");
        public static Guid EMC_FramesSkipped = new Guid("592A9FAB-CBF8-4592-A0B2-21D0C79DACE4");
        public static Guid EMC_CapturePicture = new Guid("6118A160-0FF0-43c8-94E4-345AC9E9F362");
        /// <summary>
        /// This is the only value in this class that does not appear in
        /// MainConceptH264ModuleConfig.
        /// </summary>
        public static Guid EMC_WholeFramePerSample = new Guid("2F9C2BA1-39F8-4ae7-BC94-46D26A948FF2");
        public static Guid EMC_StreamOrder = new Guid("938C1C39-2D34-4ee5-9789-E67C0D1ADD40");
    }
}
