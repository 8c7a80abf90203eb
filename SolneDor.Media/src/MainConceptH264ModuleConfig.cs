/*
 * Holds decoder parameter identifiers as public static Guid fields, meant to be passed to the
 * decoder module. Several values are the same as fields in MainConceptMPEG4ModuleConfig under the
 * same or different names.
 */
using System;

namespace SolneDor.Media
{
    /// <summary>
    /// The constructor is empty, and every field is static, so no instance is needed.
    /// </summary>
    public class MainConceptH264ModuleConfig
    {
        public MainConceptH264ModuleConfig()
        {
        }
        /// <summary>
        /// These fields are static but not readonly, so any code can reassign them. This value is
        /// the same as MainConceptMPEG4ModuleConfig.EMC_Quality.
        /// </summary>
        public static Guid EMC_Qualitiy = new Guid("9CF1A330-E72B-4a6d-BBE8-199595944546");
        public static Guid EH264VD_ErrorResilience = new Guid("23E71B01-F642-4a66-8C90-9749A5C094A4");
        public static Guid EH264VD_Deblock = new Guid("8DE7DD1D-F577-4531-ABCD-F15BF5F0CCF7");
        /// <summary>
        /// The 9CF1A33x-E72B-4a6d-BBE8-199595944546 values differ only in the last hex digit of
        /// their first group. The same values appear in the MPEG-4 class.
        /// </summary>
        public static Guid EH264VD_Deinterlace = new Guid("9CF1A332-E72B-4a6d-BBE8-199595944546");
        /// <summary>
        /// This value is the same as MainConceptMPEG4ModuleConfig.EM4VD_IDCTPrecision.
        /// </summary>
        public static Guid EH264VD_HQUpsample = new Guid("9CF1A333-E72B-4a6d-BBE8-199595944546");
        public static Guid EH264VD_DoubleRate = new Guid("9CF1A339-E72B-4a6d-BBE8-199595944546");
        public static Guid EH264VD_FieldsReordering = new Guid("9951682E-0F78-4924-92A4-BD7BFBA30063");
        public static Guid EH264VD_FieldsReorderingCondition = new Guid("8AE4A3D8-240B-427d-B845-5474965CBB48");
        /// <summary>
        /// The _Readonly suffix is part of the name only; nothing in this class enforces it.
        /// </summary>
        public static Guid EH264VD_MediaTimeStart_Readonly = new Guid("3903A73E-6A89-4e09-8E9F-95E8A56F614D");
        public static Guid EH264VD_MediaTimeStop_Readonly = new Guid("BCF5D243-B80E-400a-9B60-035A1D3E5C38");
        /// <summary>
        /// This value is the same as MainConceptMPEG4ModuleConfig.EMC_FramesDecoded.
        /// </summary>
        public static Guid EH264VD_FramesDisplayed_Readonly = new Guid("575BA759-6F13-4a84-A126-005A5523D203");
        public static Guid EH264VD_FramesSkipped_Readonly = new Guid("592A9FAB-CBF8-4592-A0B2-21D0C79DACE4");
        public static Guid EH264VD_OSD = new Guid("F5C51906-ED89-4c6e-9C37-A5CCB34F5389");
        public static Guid EH264VD_SYNCHRONIZING = new Guid("24F62768-7740-437f-9651-9ED347C0CAD6");
        public static Guid EH264VD_FormatVideoInfo = new Guid("110272F6-DA17-4162-B6BA-866CC5CB6889");
        /// <summary>
        /// These values are the same as the fields of the same names in the MPEG-4 class.
        /// </summary>
        public static Guid EMC_ErrorConcealment = new Guid("BB8F00E9-655B-47c4-966A-A4B4BBF8D2D2");
        public static Guid EMC_MultiThread = new Guid("0612C1C6-DEF7-4d01-A0DA-90F426F9B312");
        public static Guid EH264VD_RateMode = new Guid("AF65371F-7E7D-40a4-A1BA-AAFD10090ACD");
        public static Guid EH264VD_FrameRate = new Guid("1959B33C-DB92-47ec-B466-6308D9FBC081");
        public static Guid EH264VD_LowLatency = new Guid("4B5E5B27-8D3F-492a-8B28-1265E7E5CE51");
        public static Guid EH264VD_StreamOrder = new Guid("938C1C39-2D34-4ee5-9789-E67C0D1ADD40");
        public static Guid EMC_NumThreads = new Guid("39108716-B2F5-491c-9E9B-C2ABF38475B4");
        public static Guid EH264VD_MotionVectorsPrecision = new Guid("0CDEC584-A8E0-45d2-AA35-72F65837DF29");
        public static Guid EH264VD_IsSVCContent = new Guid("3A8CEAE2-EA5D-4010-B8D6-04ECA01DFBA3");
        public static Guid EH264VD_ReallocationOfOutputBuffer = new Guid("69F3278F-5643-4d25-92E1-92E13980BEE7");
        public static Guid EH264VD_MediaTimeMode = new Guid(" 92B8B412-2FA6-4cda-8153-0F1150CD3AC3");
        /// <summary>
        /// These are set through the same static fields as the rest. The MC_CapturePicture value
        /// matches MainConceptMPEG4ModuleConfig.EMC_CapturePicture.
        /// </summary>
        public static Guid MC_HardwareAcceleration = new Guid("BA6DDF74-5F8A-4bdc-88BB-A2563314BC3E");
        public static Guid MC_HardwareAccelerationState = new Guid("D035CBA4-15C2-490f-B694-C15D77A4B788");
        public static Guid MC_CapturePicture = new Guid("6118A160-0FF0-43c8-94E4-345AC9E9F362");
        public static Guid MC_OutputQueue = new Guid("0C58E5D5-B706-4724-8F00-43C65773F75D");
    }
}
