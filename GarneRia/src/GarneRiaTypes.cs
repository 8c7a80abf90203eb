using System;
using System.Runtime.InteropServices;

namespace GarneRia
{
    /// <summary>
    /// Sizes the marshalled layouts rely on.
    /// </summary>
    public static class GARNERIA_API_SIZES
    {
        /// <summary>
        /// The event description union: its largest member, the multi-segment multi-line tripwire
        /// (4 + 2 x (4 + 4 + 28 x 8) + 4 bytes), fills it exactly.
        /// </summary>
        public const int OV_EVENT_DESCRIPTION_UNION_SIZE = 472;

        /// <summary>
        /// Read only by OV_ReservedMemory, which no call passes to the engine.
        /// </summary>
        public const int OV_HIT_MIRRORING_STRUCT_SIZE = 16;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_GUID
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_PointF
    {
        public float x;
        public float y;

        public OV_PointF(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// A class, so that views kept in a list can be changed in place; as a field of a struct it is
    /// marshalled inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class OV_View
    {
        public OV_GUID viewId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = OVConstants.OV_MAX_NAME_STRING_LENGTH)]
        public string viewName;
    }

    /// <summary>
    /// OV_PolygonF as a class, so that it can be filled where it is embedded; it comes with all 28
    /// points allocated, as the marshaller needs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class OV_PolygonF_Class
    {
        public UInt32 numPoints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = OVConstants.OV_MAX_NUM_OF_POINTS)]
        public OV_PointF[] points = new OV_PointF[OVConstants.OV_MAX_NUM_OF_POINTS];
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OV_CustomResponseField
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = OVConstants.OV_CUSTOM_RESPONSE_KEY_LENGTH)]
        public byte[] key;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = OVConstants.OV_CUSTOM_RESPONSE_VALUE_LENGTH)]
        public byte[] value;

        /// <summary>
        /// Allocates both buffers at their marshalled sizes; the argument only selects this
        /// constructor.
        /// </summary>
        public OV_CustomResponseField(int allocate)
        {
            key = new byte[OVConstants.OV_CUSTOM_RESPONSE_KEY_LENGTH];
            value = new byte[OVConstants.OV_CUSTOM_RESPONSE_VALUE_LENGTH];
        }
    }

    /// <summary>
    /// description holds the raw union that OV_EventDescritionUnionModificationClass.ToRawByte
    /// builds for the given type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_EventDescription
    {
        public OV_EVENT_TYPE type;
        public UInt32 targetClassification;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = GARNERIA_API_SIZES.OV_EVENT_DESCRIPTION_UNION_SIZE)]
        public byte[] description;
        public UInt32 numResponseFields;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = OVConstants.OV_MAX_CUSTOM_RESPONSE_FIELDS)]
        public OV_CustomResponseField[] responseFieldArray;

        /// <summary>
        /// Allocates the union and the response fields at their marshalled sizes; the argument
        /// only selects this constructor.
        /// </summary>
        public OV_EventDescription(bool allocate)
        {
            type = OV_EVENT_TYPE.TRIPWIRE_EVENT;
            targetClassification = 0;
            description = new byte[GARNERIA_API_SIZES.OV_EVENT_DESCRIPTION_UNION_SIZE];
            numResponseFields = 0;
            responseFieldArray = new OV_CustomResponseField[OVConstants.OV_MAX_CUSTOM_RESPONSE_FIELDS];
            for (int i = 0; i < responseFieldArray.Length; i++)
            {
                responseFieldArray[i] = new OV_CustomResponseField(1);
            }
        }
    }

    /// <summary>
    /// Starts with the rule ID, as the wrapper reads a rule's GUID from its first 16 bytes, and
    /// names and text in the order of OV_EventOccurrence.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OV_Rule
    {
        public OV_GUID ruleId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = OVConstants.OV_MAX_NAME_STRING_LENGTH)]
        public string ruleName;
        public OV_GUID viewId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = OVConstants.OV_MAX_NAME_STRING_LENGTH)]
        public string viewName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = OVConstants.OV_MAX_TEXT_STRING_LENGTH)]
        public string eventText;
        public OV_EventDescription ruleDescription;
        public OV_Schedules schedule;
        public Int32 isEnabled;
        public Int32 isCountEvent;
        public Int32 useShapeDirectionFilter;
        public OV_MinMaxFilter minimumFilter;
        public OV_MinMaxFilter maximumFilter;
        public OV_MaximumSizeChangeFilter maxSizeChangeFilter;
    }

    /// <summary>
    /// Holds one typed member of the event description union, chosen by myType, and lays it out
    /// as the raw bytes of OV_EventDescription.description.
    /// </summary>
    public class OV_EventDescritionUnionModificationClass
    {
        public OV_EVENT_TYPE myType;
        public OV_TripwireEventDescription tripwireEventDescription;
        public OV_AOIEventDescription aoiEventDescription;
        public OV_MultiLineTripWireEventDescription multiLineTripWireEventDescription;
        public OV_MultiSegTripwireEventDescription multiSegTripwireEventDescription;
        public OV_MultiSegmentMultiLineTripWireEventDescription multiSegMultiLineTripwireEventDescription;
        public OV_OccupancyEventDescription occupancyEventDescription;
        public OV_DwellTimeEventDescription dwellTimeEventDescription;

        /// <summary>
        /// The member for myType at offset 0, zero-filled to the union size. A type with no member
        /// here gives zeros only.
        /// </summary>
        public byte[] ToRawByte()
        {
            object member;
            switch (myType)
            {
                case OV_EVENT_TYPE.TRIPWIRE_EVENT: member = tripwireEventDescription; break;
                case OV_EVENT_TYPE.AOI_EVENT: member = aoiEventDescription; break;
                case OV_EVENT_TYPE.MULTILINE_TRIPWIRE_EVENT: member = multiLineTripWireEventDescription; break;
                case OV_EVENT_TYPE.MULTISEGMENT_TRIPWIRE_EVENT: member = multiSegTripwireEventDescription; break;
                case OV_EVENT_TYPE.MULTISEGMENT_MULTILINE_TRIPWIRE_EVENT: member = multiSegMultiLineTripwireEventDescription; break;
                case OV_EVENT_TYPE.OCCUPANCY_EVENT: member = occupancyEventDescription; break;
                case OV_EVENT_TYPE.DWELLTIME_EVENT: member = dwellTimeEventDescription; break;
                default: member = null; break;
            }

            byte[] raw = new byte[GARNERIA_API_SIZES.OV_EVENT_DESCRIPTION_UNION_SIZE];
            if (member == null)
                return raw;

            IntPtr buffer = Marshal.AllocHGlobal(raw.Length);
            try
            {
                Marshal.Copy(raw, 0, buffer, raw.Length);
                Marshal.StructureToPtr(member, buffer, false);
                Marshal.Copy(buffer, raw, 0, raw.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return raw;
        }
    }
}
