using SolneDor.Base;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    // Values that entities are created with: the media IDs (pictures) of their kinds, and well-known IDs, states and
    // sizes. A media ID chooses the picture of the entity among the installation's media; these take numbers that no
    // entity class gives.

    /// <summary>
    /// Media IDs of runtime functions (maps, patrols, motion detection).
    /// </summary>
    public enum RuntimeFunctions : long
    {
        ICON = 30001,
        PATROL = 30002,
        MOTIONDETECTION = 30003,
    }

    /// <summary>
    /// Media IDs of features.
    /// </summary>
    public enum FeatureID
    {
        Layouts = 30010,
    }

    /// <summary>
    /// Media IDs of built-in pictures.
    /// </summary>
    public static class ResourceID
    {
        public const long VideosourceImageIndex = 30020;
        public const long DefaultVideowallImageImageIndex = 30021;
    }

    /// <summary>
    /// Media IDs of the icons of the skin's object instances.
    /// </summary>
    public static class MIKS
    {
        public static class iCons
        {
            public enum SkinObjIns : long
            {
                iconsKeyBevel = 30030,
                iconsScheduleAlways = 30031,
            }
        }
    }

    /// <summary>
    /// Media IDs of device and state icons.
    /// </summary>
    public enum MediaID : long
    {
        HWIcon_GenericSerialOutput_70x40 = 30040,
        HWIcon_StandardDevice_96x96_3 = 30041,
        HWIcon_clock_138_136 = 30042,
        HWIcon_contrast_138_136 = 30043,
        HWIcon_toh_cool_115_library_office_design_136_136 = 30044,
        HWIcon_videoLossState_136_136 = 30045,
        HWIcon_videolossackn_136_136 = 30046,
    }

    /// <summary>
    /// Media IDs of system objects.
    /// </summary>
    public static class MediaType
    {
        public const long OTHER_SYSTEM = 30050;
        public const long VIDEO_MPEG4_GENERIC_EVENT = 30051;
    }

    /// <summary>
    /// Media IDs of the grid layer layouts.
    /// </summary>
    public enum GridLayerType : long
    {
        GridLayer1x1 = 30060,
    }

    /// <summary>
    /// The entities of which an installation has exactly one, by their fixed IDs.
    /// </summary>
    public enum EntityStaticIDs : long
    {
        SMTPServerEntity = EntityID.Server,
    }

    /// <summary>
    /// The status of a two-state input or output.
    /// </summary>
    public enum OutputState
    {
        OutputStateNotTriggered = 0,
        OutputStateTriggered = 1,
    }

    /// <summary>
    /// The kind of stream a transcoding channel gives: the mobile clients' stream is the proprietary one.
    /// </summary>
    public enum eStreamType
    {
        eMobile = TranscodingStreamType.ProprietaryBase64,
    }

    public static class VideoAnalysisManager
    {
        /// <summary>
        /// How many calibration points a video analysis channel keeps per tracker.
        /// </summary>
        public const int MaxNumberOfCalibrationPoints = 8;
    }
}
