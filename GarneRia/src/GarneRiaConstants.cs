/*
 * Holds the constants, enums and marshaling structs that carry data across the interface in
 * GarneRia.cs. Each struct's field order, sizes and packing must match the native side byte for
 * byte. Sequential structs follow declaration order, Explicit ones follow FieldOffset, and
 * ByValArray or fixed buffers store their elements inline. Several constants size arrays further
 * down, so changing one changes those layouts. Enum values cross as their integers, so renumbering
 * or inserting members changes what native code receives.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace GarneRia
{
    /// <summary>
    /// Four of these constants are used as SizeConst values below: OV_MAX_NUM_OF_SLICES_PER_EVENT,
    /// OV_MAX_NAME_STRING_LENGTH, OV_MAX_TEXT_STRING_LENGTH and OV_MAX_LIBRARY_ID_LENGTH. Editing
    /// them therefore resizes OV_EventOccurrence and OV_LibraryID. OV_MAXIMUM_TARGET_IDS_TO_KEEP
    /// equals the literal 12 in OV_ParentTargetIDContainer but is not linked to it.
    /// </summary>
    public static class OVConstants
    {
        public const int OV_DEFAULT_EXTRA_RULE_ALLOCATION = 2048;
        public const int SIZING_OPTION_MAXIMUM_SETTING = 1;
        public const int MAX_NUM_OF_WEEKLY_TIME_SCHEDULES = 24;
        public const int OV_MAX_NUM_OF_POINTS = 28;
        public const int OV_MAX_NUM_OF_SLICES_PER_EVENT = 4;
        public const int OV_MAX_CUSTOM_RESPONSE_FIELDS = 8;
        public const int OV_CUSTOM_RESPONSE_KEY_LENGTH = 32;
        public const int OV_CUSTOM_RESPONSE_VALUE_LENGTH = 128;
        public const int OV_MAXIMUM_TARGET_IDS_TO_KEEP = 12;
        public const int OV_MAX_WHEEL_SAMPLES = 4;
        /// <summary>
        /// Storing this -1 in a byte snapshotIndex field needs an unchecked cast and yields 255.
        /// </summary>
        public const int OV_CALIBRATION_SNAPSHOT_INDEX_NO_SNAPSHOT = -1;
        public const int OV_MAX_NUMBER_SPECIAL_DETECTIONS = 10;

        public const int OV_MAX_NAME_STRING_LENGTH = 128;
        public const int OV_MAX_TEXT_STRING_LENGTH = 512;
        public const int OV_MAX_LIBRARY_ID_LENGTH = 20;
        /// <summary>
        /// These names must be compared as whole strings. OnBoard100 is a prefix of both
        /// OnBoard1000 and OnBoard100_PlusMetadata, so a StartsWith test on OnBoard100 would match
        /// three license types.
        /// </summary>
        public const string ONBOARD_100MD_LICENSE_TYPE = "OnBoard100_PlusMetadata";
        public const string ONBOARD_100_LICENSE_TYPE = "OnBoard100";
        public const string ONBOARD_200MD_LICENSE_TYPE = "OnBoard200_PlusMetadata";
        public const string ONBOARD_200_LICENSE_TYPE = "OnBoard200";
        public const string ONBOARD_1000MD_LICENSE_TYPE = "OnBoard1000_PlusMetadata";
        public const string ONBOARD_1000_LICENSE_TYPE = "OnBoard1000";
        public const string ONBOARD_ECS_FULL_LICENSE_TYPE = "OnBoardECS_Full";
        public const string ONBOARD_ECS_BASIC_LICENSE_TYPE = "OnBoardECS_Basic";

        public const int OV_PARAMETER_MODEL_NAME_LENGTH = 64;
    }

    /// <summary>
    /// Members take the implicit values 0 and 1 in declaration order.
    /// </summary>
    public enum OV_INPUT_FORMAT
    {
        FRAME_FORMAT_YUV_420,
        FRAME_FORMAT_YUV_422,
    }

    /// <summary>
    /// Fields follow declaration order, so the embedded OV_AOI_ACTION_TYPE comes first. It is six
    /// ints plus two 8-byte sub-structs, 40 bytes in all, and it sets the offset of every later
    /// field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_AOIEventDescription
    {
        public OV_AOI_ACTION_TYPE actionType;
        public OV_VIEW_TYPE viewType;
        public OV_PolygonF_Class polygon;
        public OV_PLANE_TYPE planeType;
    }

    public enum OV_VIEW_OPTION
    {
        SET_ALL_VIEWS = 0,
        SET_CURRENT_VIEW_ONLY = 1,
    }

    /// <summary>
    /// Values start at 1, so a zero-initialized OV_ChangeMonitorAction has a mode that matches
    /// neither member.
    /// </summary>
    public enum OV_CHANGE_MONITOR_MODE
    {
        OV_TRIGGER_MODE = 1,
        OV_EVENT_MODE = 2
    };

    /// <summary>
    /// Values are cumulative bit sets: 3 is 1|2 and 7 is 1|2|4, so each mode contains every bit of
    /// the one before it. The test (mode &amp; 1) != 0 is true for every member except
    /// OV_NO_LEARNING.
    /// </summary>
    public enum OV_CROWD_DENSITY_LEARNING_MODE
    {
        OV_NO_LEARNING = 0,
        OV_USE_LEARNING = 1, // Use sizing information from learningStore
        OV_USE_AND_UPDATE_LEARNING = 3, // Use and update running average in memory
        OV_USE_UPDATE_AND_SAVE_LEARNING = 7, // Use, update, and save to store        
    };

    /// <summary>
    /// The values 0, 4 and 6 are not contiguous, so a loop counter or array index cannot simply be
    /// cast to this enum.
    /// </summary>
    public enum OV_OCCUPANCY_COUNTING_MODE
    {
        OV_OCCUPANCY_COUNTING_MODE_EQUAL = 0,
        OV_OCCUPANCY_COUNTING_MODE_GREATER_OR_EQUAL = 4,
        OV_COUNTER_MODE_LESS_OR_EQUAL = 6
    };


    public enum OV_CALIBRATED_OBJECT_TYPE
    {
        CALIBRATED_OBJECT_TYPE_PERSON,
        CALIBRATED_OBJECT_TYPE_VEHICLE
    }

    /// <summary>
    /// CAMERA_VIEW_TYPE_MAX equals the number of real placements, four, so it serves as an
    /// exclusive upper bound when validating a value.
    /// </summary>
    public enum OV_CAMERA_VIEW_TYPE
    {
        CAMERA_VIEW_TYPE_INDOOR = 0,            //<--- Indoor setting
        CAMERA_VIEW_TYPEINDOOR_HUMANONLY = 1,   //<--- Indoor Human Only
        CAMERA_VIEW_TYPEOUTDOOR = 2,            //<--- Outdoor setting
        CAMERA_VIEW_TYPEOUTDOOR_NONHUMAN = 3,   //<--- Outdoor setting Non-human
        CAMERA_VIEW_TYPE_MAX = 4
    }

    /// <summary>
    /// Numbering matches System.DayOfWeek, with Sunday as 0 and Saturday as 6, so a direct cast
    /// between the two keeps the same day.
    /// </summary>
    public enum OV_DAY_OF_WEEK
    {
        SUNDAY = 0,
        MONDAY = 1,
        TUESDAY = 2,
        WEDNESDAY = 3,
        THURSDAY = 4,
        FRIDAY = 5,
        SATURDAY = 6
    }

    /// <summary>
    /// The levels are powers of two. OV_DensityAction.level is a plain UInt32, so these values must
    /// be cast when stored there.
    /// </summary>
    public enum OV_DENSITY_LEVELS
    {
        OV_DENSITY_LEVEL_LOW = 1,
        OV_DENSITY_LEVEL_MEDIUM = 2,
        OV_DENSITY_LEVEL_HIGH = 4
    }
    public enum OV_DOUBLE_TRIPWIRE_ORDER
    {
        DOUBLE_TRIPWIRE_BEFORE = 1,      //<--- Line one hit before 2
        DOUBLE_TRIPWIRE_BEFORE_OR_AFTER = 2       //<--- Line 1 hit before or after line 2
    }
    /// <summary>
    /// The numeric value is not the snapshot count: ALL_SNAPSHOTS is 3 but stands for four
    /// snapshots, which equals OV_MAX_NUM_OF_SLICES_PER_EVENT.
    /// </summary>
    public enum OV_EVENT_SNAPSHOT_SETTING
    {
        NO_SNAPSHOT = 0, // user does not want a snapshot for this rule
        SINGLE_SNAPSHOT = 1, // a single snapshot will be taken and stored in an event slice
        DOUBLE_SNAPSHOTS = 2, // 2 snapshots will be taken and store in an event slice
        ALL_SNAPSHOTS = 3// 4 snapshots will be taken and stored in an event slice
    }

    public enum OV_EVENT_TYPE
    {
        TRIPWIRE_EVENT = 0,
        AOI_EVENT = 1,
        SCENE_CHANGE_EVENT = 2,
        MULTILINE_TRIPWIRE_EVENT = 3,
        MULTISEGMENT_TRIPWIRE_EVENT = 4,
        MULTISEGMENT_MULTILINE_TRIPWIRE_EVENT = 5,
        OCCUPANCY_EVENT = 6,
        DWELLTIME_EVENT = 7,
        SIMPLE_AOI_EVENT = 8
    }

    /// <summary>
    /// INVALID_DIRECTION is -1, so the underlying int must stay signed when it crosses the
    /// boundary.
    /// </summary>
    public enum OV_LINE_CROSS_DIRECTION
    {
        INVALID_DIRECTION = -1,
        ANY_DIRECTION = 0,
        LEFT_TO_RIGHT = 1,
        RIGHT_TO_LEFT = 2
    }

    /// <summary>
    /// OV_MAX_MEM_RESOURCES takes the implicit value 4, which is the count of memory types above
    /// it.
    /// </summary>
    public enum OV_MEM_TYPE
    {
        INT_RAM_SCRATCH = 0, // Fastest clock cycles to access
        STORAGE = 1, // non-volatile memory for storage        
        EXT_RAM_SCRATCH = 2, // fast clock cycles
        EXT_RAM_PERSIST = 3, // fast clock cycles
        OV_MAX_MEM_RESOURCES
    }

    public enum OV_INFERENCE_ENGINE_MEMORY_PROFILE
    {
        NORMAL,
        LARGE
    }

    /// <summary>
    /// After -1 the members continue implicitly, so OV_NIGHT is 0 and OV_DAY is 1. A zeroed value
    /// therefore reads as night, not as not-confident.
    /// </summary>
    public enum OV_DAY_NIGHT_STATE
    {
        OV_DAY_NIGHT_NOT_CONFIDENT = -1,
        OV_NIGHT,
        OV_DAY
    };

    /// <summary>
    /// Both names have the value 0, so ToString may return either name, and a switch cannot have
    /// separate cases for them.
    /// </summary>
    public enum OV_BINARY_MASK_FORMAT
    {
        OV_BINARY_MASK_FORMAT_BYPP,
        OV_BINARY_MASK_FORMAT_DEFAULT = OV_BINARY_MASK_FORMAT_BYPP
    }

    /// <summary>
    /// Implicit values run from 0 to 9. The failure modes start at NO_INTERESTING_TARGETS_FOUND,
    /// which is 4, so result &gt;= 4 separates failures from outcomes 0 to 3.
    /// </summary>
    public enum OV_CAPTURE_FOR_CALIBRATION_RESULT
    {
        OV_CAPTURE_FOR_CALIBRATION_RESULT_NONE,
        OV_CAPTURE_FOR_CALIBRATION_RESULT_HUMAN_PASSED,   // 一个人已通过视野
        OV_CAPTURE_FOR_CALIBRATION_RESULT_CAR_PASSED,     // 一辆车已经通过视野
        OV_CAPTURE_FOR_CALIBRATION_RESULT_MORE_THAN_ONE_TARGET_IN_FOV,  // 视场中有多个目标

        // Failure modes below here
        OV_CAPTURE_FOR_CALIBRATION_RESULT_NO_INTERESTING_TARGETS_FOUND,  // viewID 中没有感兴趣的目标
        OV_CAPTURE_FOR_CALIBRATION_RESULT_HUMAN_OUTSIDE_OF_VIABLE_SCENE, // 检测到包含人类的目标，但它的大小与预期的人类大小不符
        OV_CAPTURE_FOR_CALIBRATION_RESULT_VEHICLE_OUTSIDE_OF_VIABLE_SCENE,// 检测到包含车辆的目标，但其尺寸与预期的车辆尺寸不符
        OV_CAPTURE_FOR_CALIBRATION_RESULT_HUMAN_OUTSIDE_OF_VIABLE_SCENE_VEHICLE_FOUND,  // 希望人类地面传感器在人类离图像底部太远时看到一个人，而是发现了车辆。
        OV_CAPTURE_FOR_CALIBRATION_RESULT_VEHICLE_OUTSIDE_OF_VIABLE_SCENE_HUMAN_FOUND,  // 期望车辆地面传感器在车辆离图像底部太近时看到车辆，相反却发现有人
        OV_CAPTURE_FOR_CALIBRATION_RESULT_UNSPECIFIED_ERROR // 除上述要求外的其他错误
    }

    /// <summary>
    /// snapshotIndex is pinned at offset 16, which sits directly after boundingBox only if
    /// OV_RectangleF marshals to 16 bytes. A different rectangle size would cause an overlap or
    /// leave a gap.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct OV_BaseCalibrationSample
    {
        [FieldOffset(0)]
        public OV_RectangleF boundingBox;      //边界框坐标（OV_RectangleF）
        [FieldOffset(16)]
        public byte snapshotIndex;          //快照索引
    }
    /// <summary>
    /// calibration is an 80-byte block stored inline after the type enum. The byte[] makes the
    /// struct non-blittable, so the marshaler copies it rather than pinning it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_CalibrationSample
    {
        public OV_CALIBRATED_OBJECT_TYPE type;  //预期的目标类型（OV_CALIBRATED_OBJECT_TYPE）
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
        public byte[] calibration;              //校准数据的数组，人类和车辆的目标不同
    }

    /// <summary>
    /// The five pointers appear in the same order as the delegates passed to RegisterCallbacks.
    /// Each slot holds an unmanaged function pointer, such as one from
    /// Marshal.GetFunctionPointerForDelegate, and its delegate must stay referenced while native
    /// code can call it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_CallbackFxns
    {
        public IntPtr logFxn;
        public IntPtr guidFxn;
        public IntPtr storageWriteFxn;
        public IntPtr storageReadFxn;
        public IntPtr timeFxn;
    }

    /// <summary>
    /// Layout is a bounding box followed by a foot point, in that order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_CrowdData
    {
        private OV_RectangleF boundingBox;
        private OV_PointF footPrint;
    }

    /// <summary>
    /// Enabled flags in these action structs are four-byte ints rather than bool, so each one is as
    /// wide as a C int.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_CrowdThresholdAction
    {
        public int crowdThresholdEnabled;
        public UInt32 crowdCount;
        public UInt32 duration;
        public OV_OCCUPANCY_COUNTING_MODE countingMode;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_DensityAction
    {
        public int densityEnabled;
        public UInt32 level;
        public UInt32 duration;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_EnhancedTrackingData
    {
        private OV_PointF centroidVelocity;
        private float normalizedPixelArea;
        private UInt32 age;
        private OV_TARGET_TRACKING_STATUS trackingStatus;
        private OV_TargetStationaryData stationaryData;
    }

    /// <summary>
    /// Holds one int per filter kind, filled by GetAllAllowedFilterTypes through an out argument,
    /// so the field order must match the native flags.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_FILTERS_ALLOWED
    {
        public int maxFilter;
        public int minFilter;
        public int sizeChangeFilter;
        public int shapeDirectionFilter;
        public int minEventFrequencyFilter;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_MaximumSizeChangeFilter
    {
        public int useFilter;
        public float maxSizeRatio;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_MinEventFrequencyFilter
    {
        public int useFilter;
        public UInt32 duration;
        public UInt32 numOfEvents;
    }

    /// <summary>
    /// useFilter comes before two rectangles, far then near. Swapping their order would swap the
    /// bounds the native side reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_MinMaxFilter
    {
        public int useFilter;
        public OV_RectangleF farRectangle;
        public OV_RectangleF nearRectangle;
    }

    /// <summary>
    /// Has the same two fields as OV_BaseCalibrationSample but uses sequential layout. If the
    /// rectangle is 16 bytes with 4-byte alignment, snapshotIndex also lands at offset 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_PeopleOnlyDensityCalibrationSample
    {
        public OV_RectangleF boundingBox;
        public byte snapshotIndex;
    }

    /// <summary>
    /// Unlike the delegates in GarneRia.cs, this one has no UnmanagedFunctionPointer attribute. If
    /// it is marshaled to a function pointer, it uses the platform default calling convention
    /// rather than Cdecl.
    /// </summary>
    public unsafe delegate OV_CAPTURE_FOR_CALIBRATION_RESULT OV_CAPTURE_FOR_CALIBRATION_FXN_PTR(
        byte[] viewID,
        OV_Target target,
        byte[] snapshot,
        ushort snapshotWidth,
        ushort snapshotHeight,
        OV_CALIBRATED_OBJECT_TYPE whatTypeIsAllowed,
        OV_CalibrationSample pCalibrationSample);

    /// <summary>
    /// The size of 48 is 4 for the order, 2×20 for the two tripwire descriptions and 4 for
    /// duration. Sequential gives the same offsets as explicit ones would, and loads in a 64-bit
    /// process too, where an array reference at offset 4 is refused.
    /// </summary>
    [StructLayout(LayoutKind.Sequential,Size =48)]
    public unsafe struct OV_MultiLineTripWireEventDescription
    {
        [MarshalAs(UnmanagedType.U4)] //---> If not put in gcc compiler will not marshal this correctly
        public OV_DOUBLE_TRIPWIRE_ORDER crossingDirection;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public OV_TripwireEventDescription[] tripwireEventDescription;
        /// <summary>
        /// Offset 44 assumes each OV_TripwireEventDescription marshals to 20 bytes; if that size
        /// changes, Size must change with it.
        /// </summary>
        public UInt32 duration;
    }

    /// <summary>
    /// direction comes first as a four-byte enum, then the polyline. Two copies of this struct are
    /// nested inline in OV_MultiSegmentMultiLineTripWireEventDescription.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]               //和cpp中对齐
    public unsafe struct OV_MultiSegTripwireEventDescription
    {
        public OV_LINE_CROSS_DIRECTION direction;
        public OV_PolygonF_Class tripwirePoints;        //连续绊线多段线指向
    }

    /// <summary>
    /// Pack = 0 selects the platform's default packing, the same as leaving Pack out.
    /// crossingDirection is followed inline by the two segment descriptions and then duration.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    public unsafe struct OV_MultiSegmentMultiLineTripWireEventDescription            //多线绊线屏障
    {   
        public OV_DOUBLE_TRIPWIRE_ORDER crossingDirection;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public OV_MultiSegTripwireEventDescription[] tripwireEventDescription;
        public UInt32 duration;                         //事件现象持续时间属性
    } 

    /// <summary>
    /// Both OV_OccupancyEventDescription and OV_DwellTimeEventDescription embed this struct as
    /// their first field, so a change here moves fields in both.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_OccupancyDwellTimeEventData
    {
        public int isDataEvent;
        public OV_PolygonF_Class areaOfInterest;
        public OV_PLANE_TYPE planeType;
        public OV_OccupancyDwellTimePersonCountData peopleCountData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_OccupancyEventDescription
    {    
        public OV_OccupancyDwellTimeEventData eventData;      //通过人数和时间数据
        public OV_OCCUPANCY_COUNTING_MODE countingMode;     //通过人数相关的计数模式
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_DwellTimeEventDescription
    {
        public OV_OccupancyDwellTimeEventData eventData;
    }

    /// <summary>
    /// Values are implicit from 0 to 8 in declaration order, and these keys go straight to
    /// SetParameter, GetParameter and the named-parameter calls. Inserting a member would renumber
    /// every key after it.
    /// </summary>
    public enum OV_PARAMETER_KEY
    {
        VIEW_SNAPSHOT_UPDATE_FREQUENCY = 0,         //查看快照参数
        VIEW_STORE_UPDATE_FREQUENCY,                //视图存储参数
        VIEW_VERIFY_FREQUENCY_IN_SECONDS,           //验证频率参数,查看验证频率（秒）
        COMPRESS_PRIMITIVE_METADATA,                //压缩原始元数据参数
        COMPRESS_PARAMETER_MODEL,                   //压缩参数模型参数
        ALTERNATE_VIEW_CHECKING_AND_CA_PROCESSING,  //备用视图检查和学习过程参数
        SYMMETRICAL_HUMAN_TARGET_BOUNDINGBOX,
        VIDEO_BUFFER_FRAME_RETRIEVAL_TIME_OFFSET,
        INFERENCE_ENGINE_MEMORY_PROFILE,            //推理引擎内存配置参数
    }

    /// <summary>
    /// Each type name pairs with one field of OV_ParameterValue. Unlike OV_PARAMETER_KEY, the types
    /// carry explicit numbers.
    /// </summary>
    public enum OV_PARAMETER_TYPE
    {
        OV_PARAMETER_TYPE_BOOLEAN = 0,
        OV_PARAMETER_TYPE_S32 = 1,
        OV_PARAMETER_TYPE_U32 = 2,
        OV_PARAMETER_TYPE_FLOAT = 3,
        OV_PARAMETER_TYPE_U8 = 4,
        OV_PARAMETER_TYPE_U16 = 5,
    }

    /// <summary>
    /// All six fields share offset 0, so the struct is four bytes, and writing one field overwrites
    /// the others. For example, setting floatVal to 1.0f makes u32Val read 0x3F800000 (1065353216).
    /// Writing u8Val or u16Val changes only the first one or two bytes, so a wider field read
    /// afterwards keeps whatever the other bytes held.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct OV_ParameterValue
    {
        [FieldOffset(0)]
        public int booleanVal;
        [FieldOffset(0)]
        public Int32 s32Val;
        [FieldOffset(0)]
        public UInt32 u32Val;
        [FieldOffset(0)]
        public float floatVal;
        [FieldOffset(0)]
        public byte u8Val;
        [FieldOffset(0)]
        public UInt16 u16Val;
    }

    /// <summary>
    /// Twelve bytes: the type and number fields, then the four-byte value union.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_Parameter
    {
        public OV_PARAMETER_TYPE type;
        public int number;
        public OV_ParameterValue value;
    }

    /// <summary>
    /// Twenty-eight bytes: the 12-byte OV_Parameter, three 4-byte values for default, minimum and
    /// maximum, then the restartOnChange int.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_ParameterInformation
    {
        public OV_Parameter parameter;
        public OV_ParameterValue defaultValue;
        public OV_ParameterValue minValue;
        public OV_ParameterValue maxValue;
        public int restartOnChange;
    }

    public delegate OV_STATUS OV_SCALE_IMAGE_FXN_PTR(OV_VideoFrame frameIn, OV_VideoFrame frameOut);
    public enum OV_PLANE_TYPE
    {
        GROUND_PLANE = 0,
        IMAGE_PLANE = 1
    }

    /// <summary>
    /// Eight bytes: an unsigned count followed by a float duration.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_OccupancyDwellTimePersonCountData
    {
        public uint peopleCount;//---> 触发事件的峰值人口数量
        public float duration;//---> 触发事件持续时间。
    }

    /// <summary>
    /// The explicit size of 48 holds 4 bytes of count plus five 8-byte direction entries (4
    /// + 9×8 = 76 would not fit), so it holds only as many entries as fit in 44 bytes;
    /// flowDescriptionCount tells how many are valid.
    /// </summary>
    [StructLayout(LayoutKind.Explicit,Size =48)]
    public unsafe struct OV_FlowViolationEventDescription
    {
        [FieldOffset(0)]
        public uint flowDescriptionCount;
        /// <summary>
        /// The five 8-byte entries span bytes 4 to 43, and the last four bytes up to the declared
        /// size carry no field.
        /// </summary>
        [FieldOffset(4)]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public OV_FlowViolationEventDirection[] flowDirection;
    }

    /// <summary>
    /// Eight bytes per entry, a float angle and an int percentage, which is the stride the
    /// flowDirection array relies on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_FlowViolationEventDirection
    {
        public float angle;
        public int percentageViolation;
    }
    /// <summary>
    /// pStorageBase is pointer-sized, so storageSize sits at offset 4 in a 32-bit process and at
    /// offset 8 in a 64-bit one. flashfile is a 128-byte inline buffer, accessed through
    /// fixed-buffer syntax in unsafe code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OVR_StorageConfig
    {
        public IntPtr pStorageBase;
        public UInt32 storageSize;
        public fixed byte flashfile[128];
    }

    /// <summary>
    /// pSnapshot points outside the struct to snapshotLength bytes, which must be copied out, for
    /// example with Marshal.Copy, to keep them. snapshotID is an 8-byte inline array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_EventSlice
    {
        public OV_Target target;                            //触发事件目标
        public Int32 millisOffset;                          //事件开始与目标显示窗口之间的时差
        public UInt32 snapshotLength;                       //快照数据缓冲区大小
        public IntPtr pSnapshot;                            //事件数据快照存储指针
        public UInt32 direction;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] snapshotID;                          
    };

    /// <summary>
    /// A 20-byte ID sized by OV_MAX_LIBRARY_ID_LENGTH, so the constant and the array size always
    /// move together.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_LibraryID                                                                       //库ID                   
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = OVConstants.OV_MAX_LIBRARY_ID_LENGTH)]
        public byte[] libraryId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_ChangeMonitorAction                                                             //更改监视器操作
    {
        public int changeMonitorEnabled;
        public OV_CHANGE_MONITOR_MODE mode;                                                                 //变更监视器模式，指定如何处理任何检测到的变化
    }

    /// <summary>
    /// targetIds always holds 12 inline slots whatever value count has.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_ParentTargetIDContainer                                                         //父级
    {
        public UInt32 count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public UInt32[] targetIds;
    }

    /// <summary>
    /// Sixteen int flags, 64 bytes, in declaration order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_AOI_ACTIONS_ALLOWED                                                                      //AIO图像约束事件类型
    {
        public int enters;
        public int exits;
        public int insides;
        public int appears;
        public int disappears;
        public int taken_Away;
        public int left_Behind;
        public int loiters;
        public int occupancy_Data;
        public int occupancy_Threshold;
        public int dwelltime_Data;
        public int dwelltime_Threshold;
        public int appearsIn;
        public int disappearsIn;
        public int takenAwayFrom;
        public int leftBehindIn;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_LeftBehind
    {
        public int leftBehindEnable;
        public UInt32 duration;
    }

    /// <summary>
    /// Despite its enum-like name this is a struct. It holds six int flags followed by leftBehind
    /// and loiters, each an enable flag plus a UInt32 duration, 40 bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_AOI_ACTION_TYPE
    {
        public int enters;
        public int exits;
        public int inside;
        public int appears;
        public int disappears;
        public int takenAway;
        public OV_LeftBehind leftBehind;
        public OV_Loiters loiters;                                                                          //徘徊行为事件类型
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_Loiters
    {
        public int loitersEnable;
        public UInt32 duration;
    }

    #region Forensics
    /// <summary>
    /// With no StructLayout attribute a C# struct is still Sequential, so the fields keep this
    /// order. timestamp is an 8-byte fixed buffer rather than an Int64, and forensicsDataBuffer is
    /// a raw pointer whose data length is held in forensicsDataBufferLen.
    /// </summary>
    public unsafe struct OV_ForensicsData
    {
        public fixed Byte sensorID[16];
        public OV_View view;
        public int isValidView;
        public fixed Byte timestamp[8];
        public int forensicsDataBufferLen;
        public byte* forensicsDataBuffer;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_FlowViolationAction
    {
        public int flowViolationEnabled;                    //启用OnBoard流量冲突功能
        public UInt32 flowAngleInDegrees;
    }
    #endregion

    /// <summary>
    /// size, alignment and memType take 12 bytes. In a 64-bit process, pMemBase is therefore padded
    /// to offset 16 and the struct is 24 bytes, against 16 bytes in a 32-bit process.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct OV_MemoryResources
    {
        public UInt32 size;
        public UInt32 alignment;
        public OV_MEM_TYPE memType;
        public IntPtr pMemBase;
    }

    /// <summary>
    /// Having no StructLayout attribute, it is Sequential with the default ANSI character set. Each
    /// ByValTStr SizeConst includes the terminator, so ruleName and viewName hold at most 127
    /// characters and eventText at most 511, and longer strings are truncated.
    /// </summary>
    public unsafe struct OV_EventOccurrence
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ruleId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = OVConstants.OV_MAX_NAME_STRING_LENGTH)]
        public string ruleName;                                                     //创建规则的名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] viewId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = OVConstants.OV_MAX_NAME_STRING_LENGTH)]
        public string viewName;                                                     //创建规则视图名称
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = OVConstants.OV_MAX_TEXT_STRING_LENGTH)]
        public string eventText;                                                    //事件文本描述
        public Int64 timestamp;
        public OV_EventDescription eventDescription;                                //关于事件的详细信息，以描述现场有关的信息
        public UInt32 numOfSlices;
        /// <summary>
        /// All four slices are always present inline, and numOfSlices is a separate field next to
        /// them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = OVConstants.OV_MAX_NUM_OF_SLICES_PER_EVENT)]
        public OV_EventSlice[] slices;

        public Int32 isNight;                                                       //表示事件发生在夜间
    };

    /// <summary>
    /// Pack = 0 means default packing. The two UInt32 fields put matchConfidence at offset 8, which
    /// is already aligned for a UInt64, and hitMirroring is sized by a GARNERIA_API_SIZES constant.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack =0)]                                                  //内存预留
    public unsafe struct OV_ReservedMemory
    {
        public UInt32 viewIdsFoundCount;                                            //找到的视图IDS
        public UInt32 numOfPlanesFound;
        public UInt64 matchConfidence;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = GARNERIA_API_SIZES.OV_HIT_MIRRORING_STRUCT_SIZE)]
        public byte[] hitMirroring;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] viewId;
    }

    /// <summary>
    /// Has the same first three fields as OV_ReservedMemory, 16 bytes in all, without the two
    /// trailing arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CVA_ReservedMemory
    {
        public UInt32 viewIdsFoundCount;
        public UInt32 numOfPlanesFound;
        public UInt64 matchConfidence;
    }
}
