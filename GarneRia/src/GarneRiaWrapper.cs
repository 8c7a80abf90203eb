/*
 * Declares the managed mirrors of a native video analytics interface: structs whose byte layout is
 * fixed by StructLayout, FieldOffset and MarshalAs so they can cross the P/Invoke boundary
 * unchanged, enums for status codes, slider kinds, view states and target classes, and three Cdecl
 * delegate types for storage reads, writes and logging. Field order, field widths and every
 * SizeConst are part of the binary contract, so reordering or resizing a member silently shifts
 * every field after it. Arrays marshaled by value must be allocated with exactly their SizeConst
 * length, and the pointer and fixed-buffer members need unsafe compilation.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

namespace GarneRia
{

    /// <summary>
    /// With no StructLayout attribute a C# struct is still sequential by default, so head point,
    /// foot point and box are laid out in the order declared.
    /// </summary>
    public struct OV_PeopleOnlyTrackerCalibrationSample
    {
        public OV_PointF headPoint;
        public OV_PointF footPoint;
        public OV_RectangleF boundingBox;
    }


    /// <summary>
    /// The offsets reserve 20 bytes for baseSample and 8 for headPoint, so they assume an 8-byte
    /// OV_PointF; if either nested struct changes size, both later offsets have to move with it.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct OV_PersonCalibrationSample
    {
        [FieldOffset(0)]
        public OV_BaseCalibrationSample baseSample;

        [FieldOffset(20)]
        public OV_PointF headPoint;

        [FieldOffset(28)]
        public OV_PointF footPoint;
    }

    /// <summary>
    /// Four Int16 values make an 8-byte box, so each coordinate and size is limited to the range
    /// -32768..32767.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_PixelBoundingBox
    {
        public Int16 x;
        public Int16 y;
        public Int16 width;
        public Int16 height;
    }

    /// <summary>
    /// The native side sees a count followed by room for 28 points inline; the managed array must
    /// still be allocated with all 28 elements for marshaling to accept it, whatever numPoints
    /// holds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_PolygonF
    {
        public UInt32 numPoints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
        public OV_PointF[] points;
    }

    /// <summary>
    /// Each flag is a plain Int32, so its width is fixed at four bytes, and the nested structs are
    /// embedded inline in declared order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_RULES_ALLOWED
    {
        public OV_SCENE_CHANGE_ALLOWED sceneChangeAllowed;
        public Int32 tripwireAllowed;
        public OV_AOI_ACTIONS_ALLOWED aoiActionsAllowed;
        public Int32 multiLineTripwireAllowed;
        public Int32 multiSegTripwireAllowed;
        public Int32 occupancyDataAllowed;
        public Int32 occupancyThresholdAllowed;
        public Int32 dwelltimeDataAllowed;
        public Int32 dwelltimeThresholdAllowed;
        public Int32 fullViewAllowed;
        public Int32 partialViewAllowed;
        public OV_SIMPLE_AOI_ACTIONS_ALLOWED simpleAOIActionsAllowed;
    }

    /// <summary>
    /// Four floats with no padding, 16 bytes in all.
    /// </summary>
    public struct OV_RectangleF
    {
        public float x;
        public float y;
        public float width;
        public float height;
    }

    public struct OV_SCENE_CHANGE_ALLOWED
    {
        public Int32 lightsON;
        public Int32 lightsOFF;
        public Int32 anySceneChange;
    }

    /// <summary>
    /// The values are distinct bits, so they combine and test with bitwise AND: LIGHT_ON_OR_OFF is
    /// 1|2 = 3 and ANYTHING is 3|4|8 = 15.
    /// </summary>
    public enum OV_SCENE_CHANGE_TYPE : Int32
    {
        SCENE_CHANGE_LIGHT_ON = 0x1,
        SCENE_CHANGE_LIGHT_OFF = 0x2,
        SCENE_CHANGE_LIGHT_ON_OR_OFF = OV_SCENE_CHANGE_TYPE.SCENE_CHANGE_LIGHT_ON |
                                       OV_SCENE_CHANGE_TYPE.SCENE_CHANGE_LIGHT_OFF,
        SCENE_CHANGE_UNKNOWN = 0x4,
        SCENE_CHANGE_CAMERA_MOTION = 0x8,
        SCENE_CHANGE_ANYTHING = OV_SCENE_CHANGE_TYPE.SCENE_CHANGE_LIGHT_ON_OR_OFF |
                                OV_SCENE_CHANGE_TYPE.SCENE_CHANGE_UNKNOWN |
                                OV_SCENE_CHANGE_TYPE.SCENE_CHANGE_CAMERA_MOTION
    }

    /// <summary>
    /// Its four flags run in the same order as the four actions in OV_SimpleAOIActions, so each
    /// permission lines up with the action of the same name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_SIMPLE_AOI_ACTIONS_ALLOWED
    {
        public Int32 density;
        public Int32 crowdThreshold;
        public Int32 flowViolation;
        public Int32 changeMonitor;
    }

    /// <summary>
    /// MINIMUM aliases POSITION_0 (0) and MAXIMUM is 7 + 1 = 8, one past the last real position, so
    /// valid positions run 0..7; CUSTOMIZED (-1) lies outside that range on purpose of the
    /// numbering.
    /// </summary>
    public enum OV_SLIDER_POSITION
    {
        OV_SLIDER_POSITION_CUSTOMIZED = -1,
        OV_SLIDER_POSITION_MINIMUM = OV_SLIDER_POSITION.OV_SLIDER_POSITION_0,
        OV_SLIDER_POSITION_0 = 0,
        OV_SLIDER_POSITION_1,
        OV_SLIDER_POSITION_2,
        OV_SLIDER_POSITION_3,
        OV_SLIDER_POSITION_4,
        OV_SLIDER_POSITION_5,
        OV_SLIDER_POSITION_6,
        OV_SLIDER_POSITION_7,
        OV_SLIDER_POSITION_MAXIMUM = OV_SLIDER_POSITION.OV_SLIDER_POSITION_7 + 1
    }

    public enum OV_SLIDER_TYPE
    {
        OV_SLIDER_PEOPLE_ONLY_CLASSIFICATION = 0,
        OV_SLIDER_COUNTING_SENSITIVITY,
        OV_SLIDER_STATIONARY_DURATION,
        OV_SLIDER_CONTRAST_SENSITIVITY,
        OV_SLIDER_MINIMUM_OBJECT_DETECTION_SIZE,
        OV_SLIDER_STOPPED_OBJECTS_MONITOR_DURATION,
        OV_SLIDER_VIEW_SENSITIVITY,
        OV_SLIDER_BAD_SIGNAL_SENSITIVITY,
        OV_SLIDER_VIEWS_SUPPORTED,
        OV_SLIDER_REPORT_BAD_SIGNAL,
        OV_SLIDER_IMAGE_STABILIZATION,
        OV_SLIDER_NIGHTTIME_ENHANCEMENT,
        OV_SLIDER_CROWD_DENSITY_LEVELS_IN_DISTANCE,
        OV_SLIDER_CROWD_DENSITY_THRESHOLDS,
        OV_SLIDER_CROWD_DENSITY_BUSY_SCENES,
        OV_SLIDER_CROWD_DENSITY_STATIONARY_DURATION,
        OV_SLIDER_FLOW_VIOLATION_SENSITIVITY,
        OV_SLIDER_FLOW_DEVIATION_RANGE,
        /// <summary>
        /// Sliders run 0..17, so MAXIMUM is 18, one past the last and usable as their count.
        /// </summary>
        OV_SLIDER_MAXIMUM,

        /// <summary>
        /// The sliders of the earlier SDK version, under their own numbers there.
        /// </summary>
        OV_SENSITIVITY_SLIDER = 0,
        /// <summary>
        /// These reuse 0, 1 and 2, so they alias PEOPLE_ONLY_CLASSIFICATION, COUNTING_SENSITIVITY
        /// and STATIONARY_DURATION; a switch cannot list both names of a pair, and ToString on such
        /// a value may give either name.
        /// </summary>
        OV_FALSE_ALARM_FREE_DECLUTTER_SLIDER = 1,
        OV_MINIMUM_FILTER_SLIDER = 2,
    }

    /// <summary>
    /// Zero is success and every other code is negative, grouped in bands: general -1..-37, storage
    /// -100s, rules -200s, video -300s, feature -400, sliders -500s, target -600, calibration
    /// -700s, reference frames -801, warnings -10000 and below. A plain status &lt; 0 test
    /// therefore counts warnings as failures too.
    /// </summary>
    public enum OV_STATUS
    {
        OV_STATUS_SUCCESS = 0,
        OV_STATUS_FAIL = -1,
        OV_STATUS_UNKNOWN = -2,
        OV_STATUS_TIMEOUT = -3,
        OV_NULL_ARGUMENTS = -4,
        OV_BUFFER_FULL = -5,
        OV_STATUS_BUSY = -6,
        OV_RESTART_REQUIRED = -7,
        OV_STATUS_PENDING = -8,
        OV_STATUS_KNOWN_VIEW = -9,
        OV_STATUS_INVALID_VIEW_ID = -10,
        OV_STATUS_INVALID_RULE_ID = -11,
        OV_STATUS_NOT_ACTIVATED = -12,
        OV_STATUS_RULE_NOT_ALLOWED = -13,
        OV_NO_VIDEO_FRAME = -14,
        OV_STATUS_NO_SPACE = -15,
        OV_STATUS_WARMUP = -16,
        OV_STATUS_DUPLICATE_VIEWNAME = -17,
        OV_STATUS_DUPLICATE_VIEWID = -18,
        OV_STATUS_BAD_SIGNAL = -19,
        OV_STATUS_SINGLE_VIEW = -20,
        OV_STATUS_NO_MORE_VIEWS = -21,
        OV_STATUS_INVALID_CONTEXT = -22,
        OV_STATUS_NON_EXIST_VIEW = -23,
        OV_STATUS_BAD_INPUT_SIGNAL = -24,
        OV_STATUS_VIEW_STORE_FAILED = -25,
        OV_STATUS_UNKNOWN_VIEW = -26,
        OV_STATUS_TIME_EXPIRED = -27,
        OV_STATUS_PAR_MODEL_STORAGE_FAILED = -28,
        OV_STATUS_MULTIVIEW_NOT_ALLOWED = -29,
        OV_STATUS_BAD_PARAMETER = -30,
        OV_STATUS_LICENSE_NOT_VALID = -31,
        OV_STATUS_BAD_CALIBRATION_DATA = -32,
        OV_STATUS_HEAP_NOT_AVAILABLE = -33,
        OV_STATUS_HEAP_SIZE_NOT_MATCHING = -34,
        OV_STATUS_PLATFORM_NOT_SUPPORTED = -35,
        OV_STATUS_SCRATCH_NOT_AVAILABLE = -36,
        OV_STATUS_FEATURE_NOT_SUPPORTED = -37,
        OV_STATUS_BAD_STORAGE_TYPE = -100,
        OV_STATUS_STORAGE_WRITE_FAILED = -101,
        OV_STATUS_NO_ROOM_IN_STORAGE = -102,
        OV_STATUS_STORAGE_CHECKSUM_FAILED = -103,
        OV_STATUS_RULE_VIEW_ID_MISMATCH = -200,
        OV_STATUS_RULE_VIEW_NAME_MISMATCH = -201,
        OV_STATUS_RULE_TOO_BIG = -202,
        OV_STATUS_RULE_NOT_FOUND_IN_STORAGE = -203,
        OV_STATUS_INVALID_MAX_RULES = -204,
        OV_STATUS_INVALID_RULE_TYPE = -205,
        OV_STATUS_INVALID_RULE_LOCATION = -206,
        OV_STATUS_RULE_CUSTOM_RESPONSE_MAX_EXCEEDED = -207,
        OV_STATUS_RULE_PRESENT = -208,
        OV_STATUS_INVALID_FILTER_DEFINITION = -209,
        OV_STATUS_UPDATE_RULE_FAILED = -210,
        OV_STATUS_RULE_DISABLED = -211,
        OV_STATUS_JPEG_ENC_FAIL = -300,
        OV_STATUS_VIDEO_FRAME_RETRIEVE_FAIL = -301,
        OV_STATUS_VIDEO_BUFFER_POOL_INSUFFICIENT = -302,
        OV_STATUS_FEATURE_NOT_ALLOWED = -400,
        OV_STATUS_SLIDER_DISABLED = -500,
        OV_STATUS_SLIDER_UPDATE_FAILED = -501,
        OV_STATUS_TARGET_NOT_FOUND = -600,
        OV_STATUS_VIEW_CALIBRATION_FAILED = -700,
        OV_STATUS_VIEW_CALIBRATION_NOT_CALIBRATED = -701,
        OV_STATUS_CALIBRATION_CAMERA_HEIGHT_TOO_LOW = -702,
        OV_STATUS_VIEW_REFERENCE_FRAMES_NOT_SET = -801,
        /// <summary>
        /// Marks the start of the warning band: a code at or below this value, such as -10003, is a
        /// warning rather than a hard error.
        /// </summary>
        OV_STATUS_WARNING_CODES_START = -10000,
        OV_STATUS_WARNING_RESOURCE_LIMIT_MET = -10001,
        OV_STATUS_WARNING_RULE_LOCATION_IN_JITTER_AREA = -10002,
        OV_STATUS_WARNING_RULE_TYPE_NOT_RECOMMENDED = -10003,
        OV_STATUS_WARNING_FRAME_PROCESSING_INCOMPLETE = -10004,
        OV_STATUS_WARNING_CLASSIFICATION_IGNORED = -10005,
        OV_STATUS_WARNING_INSUFFICIENT_BUFFER = -10006,
        OV_STATUS_WARNING_MAX_FRAMERATE_EXCEEDED = -10007,
        OV_STATUS_WARNING_INSUFFICIENT_DATA_IN_QUEUE = -10008
    }

    public enum OV_STORAGE_TYPE
    {
        STORAGE_VIEW = 0,
        STORAGE_RULE
    }

    /// <summary>
    /// The field is UInt32 while OV_SCENE_CHANGE_TYPE is Int32-based, so comparing them needs an
    /// explicit cast; all defined bits fit in the low four, so the cast keeps their value.
    /// </summary>
    public struct OV_SceneChangeEventDescription
    {
        public UInt32 sceneChangeType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_ScheduleWindow
    {
        public OV_Time startTime;
        public OV_Time endTime;
    }

    /// <summary>
    /// Room for 24 windows is reserved inline, and the array must be allocated with exactly 24
    /// entries whatever the count says.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_Schedules
    {
        public UInt32 numberOfScheduleTimeRanges;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public OV_ScheduleWindow[] scheduleTimeRanges;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_SimpleAOIActions
    {
        public OV_DensityAction density;
        public OV_CrowdThresholdAction crowdThreshold;
        public OV_FlowViolationAction flowViolation;
        public OV_ChangeMonitorAction changeMonitor;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_SimpleAOIEventDescription
    {
        public OV_SimpleAOIActions actions;
        public OV_PolygonF_Class areaOfInterest;
    }

    /// <summary>
    /// ByValTStr with CharSet.Ansi makes the name and description inline byte buffers of 128 and
    /// 512 that include the terminating null, so longer managed strings are cut off when marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct OV_SliderDescriptor
    {
        public OV_SLIDER_TYPE sliderType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string sliderName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string sliderDescription;

        public int isEnabled;

        public OV_SLIDER_POSITION maximumPosition;
        public OV_SLIDER_POSITION defaultPosition;
        public OV_SLIDER_POSITION currentPosition;
    }

    /// <summary>
    /// Byte fields sit between UInt32 fields, so sequential layout inserts padding after them under
    /// default packing, and the native struct must use the same alignment. The two byte-sized
    /// settings, desired frame rate and rules per view, cannot exceed 255.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_SystemConfig
    {
        public UInt32 frameWidth;
        public UInt32 frameHeight;
        public byte maxViews;
        public unsafe fixed byte guid[16];
        public OV_INPUT_FORMAT format;
        public UInt32 videoBufferMaxFrameLength;
        public UInt32 videoBufferPoolSize;
        public byte videoBufferDesiredFrameRate;
        public byte maxRulesPerView;
        public UInt32 allowSensorTimeSync;
        public OV_EVENT_SNAPSHOT_SETTING snapshotSettingForEvDescTree;
        public UInt32 numberOfTargets;
        public UInt32 numberOfStationaryTargets;
        public UInt32 extraRuleAllocation;
        public UInt32 numberOfViewSamples;
        public UInt32 allowDayNightDetector;
        public UInt32 maxProcessTimeInMs;
        public UInt32 maxProcessingFramerate;
        public UInt32 numCustomParameterModels;
        public UInt32 maxCalibrationSnapshotsPerView;
        public UInt32 maxCalibrationSamplesPerView;
        public UInt32 numberOfCrowdTargets;
        public UInt32 maxReferenceVideoFramesPerView;
    }

    /// <summary>
    /// Single bits that combine; ANYTHING is 1|2|4 = 7.
    /// </summary>
    [Flags]
    public enum OV_TARGET_CLASSIFICATION : int
    {
        HUMAN = 0x01,
        VEHICLE = 0x02,
        UNKNOWN = 0x04,
        ANYTHING = OV_TARGET_CLASSIFICATION.HUMAN |
                   OV_TARGET_CLASSIFICATION.VEHICLE |
                   OV_TARGET_CLASSIFICATION.UNKNOWN
    }

    public enum OV_TARGET_STATIONARY_STATE
    {
        OV_TARGET_STATIONARY_STATE_INSERTED = 0,  // When it is first inserted
        OV_TARGET_STATIONARY_STATE_REMOVED,       // When it is removed from stationary state
        OV_TARGET_STATIONARY_STATE_STATIONARY
    };

    public enum OV_TARGET_STATIONARY_TYPE
    {
        OV_TARGET_STATIONARY_TYPE_PASSIVE = 0,
        OV_TARGET_STATIONARY_TYPE_ACTIVE
    };

    public enum OV_TARGET_TRACKING_STATUS
    {
        OV_TARGET_TRACKING_STATUS_VISIBLE = 0,
        OV_TARGET_TRACKING_STATUS_STATIONARY,
        OV_TARGET_TRACKING_STATUS_EXPIRED
    };

    /// <summary>
    /// The two private fields are still laid out and marshaled, so the struct size matches the
    /// native one even though outside code cannot read them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_Target
    {
        public OV_RectangleF boundingBox;
        public OV_TARGET_CLASSIFICATION classificationType;
        public UInt32 targetId;
        public OV_ParentTargetIDContainer parentTargetIds;
        public UInt32 equalId;
        public OV_PointF centroid; // This tracks the centroid of the stationary region (if the target is stationary)
        public OV_PointF footPrint; // Footprint of the target
        private Int32 isEnhancedDataAvailable;
        private OV_EnhancedTrackingData enhancedTrackingData;
    }

    /// <summary>
    /// Two enums, a UInt32 and a float, four bytes each, make a 16-byte struct with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_TargetStationaryData
    {
        private OV_TARGET_STATIONARY_STATE state;
        private OV_TARGET_STATIONARY_TYPE type;
        private UInt32 parentId;                         // ID of the target that became stationary and spawned this routine
        private float detectionDelay;                   // Delay in seconds for stationary detection
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_Time
    {
        public OV_DAY_OF_WEEK dayOfWeek;
        public UInt32 hour;
        public UInt32 min;
    }

    /// <summary>
    /// Size = 20 fixes the total: start at 0 and end at 8 assume 8-byte points, and direction fills
    /// the last four bytes from 16.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 20)]
    public struct OV_TripwireEventDescription
    {
        [FieldOffset(0)]
        public OV_PointF startPoint;

        [FieldOffset(8)]
        public OV_PointF endPoint;

        [FieldOffset(16)]
        public OV_LINE_CROSS_DIRECTION direction;
    }

    /// <summary>
    /// Four locations, 0..3, matching the four wheel slots in OV_VehicleCalibrationSample.
    /// </summary>
    public enum OV_VEHICLE_WHEEL_LOCATION
    {
        WHEEL_LOCATION_LEFT_FRONT = 0,
        WHEEL_LOCATION_RIGHT_FRONT,
        WHEEL_LOCATION_LEFT_REAR,
        WHEEL_LOCATION_RIGHT_REAR
    }

    public enum OV_VIEW_STATE
    {
        OV_BAD_SIGNAL,
        OV_UNKNOWN_VIEW,
        OV_GOOD_VIEW,
        OV_INVALID_VIEW,
        OV_SEARCHING_FOR_VIEW,

        /// <summary>
        /// The view states of the earlier SDK version, under their own numbers there.
        /// </summary>
        OV_STATE_VIEW_NOT_KNWON = 0,
        /// <summary>
        /// These reuse 0, 1 and 2, so they alias OV_BAD_SIGNAL, OV_UNKNOWN_VIEW and OV_GOOD_VIEW,
        /// and the same number reads differently depending on which set a caller expects.
        /// </summary>
        OV_STATE_VIEW_LEARNING = 1,
        OV_STATE_VIEW_RECOGNIZED = 2,
    }

    public enum OV_VIEW_TYPE
    {
        FULL_VIEW = 0,
        PARTIAL_VIEW = 1
    }

    /// <summary>
    /// The wheel array is inline with exactly four slots, so it must be allocated with length 4
    /// whatever numWheelSamples holds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_VehicleCalibrationSample
    {
        public OV_BaseCalibrationSample baseSample;
        public OV_PointF topCenterPoint;
        public Int32 numWheelSamples;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public OV_WheelPositionSample[] wheelSamples;
    }

    /// <summary>
    /// A byte* carries no size, so length travels beside it; copying the struct copies only the
    /// pointer, not the bytes it points at.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_VideoBufferFrame
    {
        public unsafe byte* pVideoBufferFrame;
        public UInt32 length;
    }

    /// <summary>
    /// The three plane pointers carry no sizes or strides, so a reader has to know the frame
    /// dimensions from somewhere else before touching them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_VideoFrame
    {
        public unsafe byte* pYBuff;                              // Y Plane
        public unsafe byte* pCbBuff;                             // UV interleaved plane or U plane
        public unsafe byte* pCrBuff;                             // NULL or V
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_WheelPositionSample
    {
        public OV_VEHICLE_WHEEL_LOCATION location;
        public OV_PointF centerPoint;
    }

    /// <summary>
    /// Cdecl must match the native caller's convention. A delegate instance handed to native code
    /// has to stay referenced from managed code for as long as native code may call it, or the
    /// garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate OV_STATUS StorageReadFxn(IntPtr storageBase, UInt32 storageOffset, IntPtr dataBuffer, UInt32 dataSize);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate OV_STATUS StorageWriteFxn(IntPtr storageBase, UInt32 storageOffset, IntPtr dataBuffer, UInt32 dataSize);

    /// <summary>
    /// fmt is converted from an ANSI C string on every call, while args arrives as a raw pointer
    /// that the marshaler passes through without interpreting.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VaLogFxn(Int32 level, [MarshalAs(UnmanagedType.LPStr)] string fmt, IntPtr args);
}
