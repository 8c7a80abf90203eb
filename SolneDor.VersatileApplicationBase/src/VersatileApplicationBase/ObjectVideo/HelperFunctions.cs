/*
 * Maps the application's video-analytics rule model onto the native structs of the on-camera
 * analytics library, and supplies the callbacks that library is given. FromVideoAnalysisRuleOV6
 * reads a stored V6 rule and converts its filters, rectangles and enums through the
 * SolneDorOVExtensions methods. It picks an event type from the rule base type, the trigger type
 * and the polyline counts, then fills the matching member of an event-description union. The
 * chosen type is written both to the union's tag and to the native rule's description type.
 * UpdateInnerRule later packs the union into the native rule's raw description bytes, so it has to
 * run after the union is built or edited.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;
using GarneRia;
using System.Runtime.InteropServices;
using SolneDor.EventInterface;
using SolneDor.VersatileApplicationBase;

namespace SolneDor.VersatileApplicationBase.ObjectVideo
{ 
    /// <summary>
    /// Callbacks handed to the on-camera library. The storage hooks report success without reading
    /// or writing.
    /// </summary>
    internal static class Callbacks
    {
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int vsprintf(IntPtr buf ,string format, IntPtr vaList);

        /// <summary>
        /// _vsnprintf writes at most count bytes, and when the formatted text fills that count it
        /// adds no terminating zero, which is why Log writes one itself.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int _vsnprintf(IntPtr buf, UIntPtr count, string format, IntPtr vaList);

        /// <summary>
        /// Every Log call writes into the same LogBuf. Without this lock, two threads formatting at
        /// once could overwrite each other's text before it is read back.
        /// </summary>
        static readonly object LogLock = new object();

        /// <summary>
        /// One shared 1024-byte native buffer, allocated once and never freed. Longer messages
        /// are truncated, and Log calls take turns using it.
        /// </summary>
        static IntPtr LogBuf = Marshal.AllocHGlobal(1024);

        /// <summary>
        /// args is a native va_list passed through unchanged to the C runtime. fmt is marshalled as
        /// an ANSI string, so the format specifiers in it must match what the native caller pushed.
        /// </summary>
        internal static void Log(int level, string fmt, IntPtr args)
        {
            lock (LogLock)
            {
                // A count of 1023 keeps the last byte of the 1024-byte buffer free for the
                // terminator. For example, a 2000-character message prints only its first 1023
                // characters.
                _vsnprintf(LogBuf, new UIntPtr(1023), fmt, args);
                // The zero goes in unconditionally, so the string read on the next line ends
                // inside the buffer even when _vsnprintf stopped without terminating it.
                Marshal.WriteByte(LogBuf, 1023, 0);
                // PtrToStringAnsi reads up to the first zero byte. The text goes to standard
                // output, not to a log file.
                Console.WriteLine(Marshal.PtrToStringAnsi(LogBuf));
            }
        }

        /// <summary>
        /// The bytes follow Guid.ToByteArray order, in which the first three groups are
        /// little-endian, so the hex text of the same GUID would read differently.
        /// </summary>
        internal static void CreateGuid(byte[] guid)
        {
            // Copies exactly 16 bytes, so guid must be at least 16 long.
            Array.Copy(Guid.NewGuid().ToByteArray(), guid, 16);
        }

        internal static OV_STATUS StorageWrite(IntPtr storageBase, uint storageOffset, IntPtr dataBuffer, uint dataSize)
        {
            return OV_STATUS.SUCCESS;
        }

        internal static OV_STATUS StorageRead(IntPtr storageBase, uint storageOffset, IntPtr dataBuffer, uint dataSize)
        {
            return OV_STATUS.SUCCESS;
        }
    }

    /// <summary>
    /// Pairs an integer number with a double value. The -1 initializer runs first and is then
    /// overwritten by the only constructor, so each instance holds the n it was built with.
    /// </summary>
    public class ComplexParameter
    {
        public int Number = -1;
        public double Value;

        public ComplexParameter(int n, double v)
        {
            this.Number = n;
            this.Value = v;
        }
    }

    /// <summary>
    /// Converters between the application's Vca types and the library's OV types. Most go from
    /// application to library; the OV_VIEW_STATE overload goes the other way.
    /// </summary>
    public static class SolneDorOVExtensions
    {
        /// <summary>
        /// Only HumanSized maps to a specific class; every other target type becomes ALL.
        /// </summary>
        public static OV_TARGET_CLASSIFICATION Convert(this VcaTargetType c)
        {
            switch (c)
            {
                case VcaTargetType.HumanSized:
                    return OV_TARGET_CLASSIFICATION.HUMAN_SIZED;
            }
            return OV_TARGET_CLASSIFICATION.ALL;
        }

        /// <summary>
        /// Both rectangles pass through the Rect overload below. The bool becomes 1 or 0 because
        /// the native struct stores the flag as an integer.
        /// </summary>
        public static OV_MinMaxFilter Convert(this VcaMinMaxFilter f)
        {
            return new OV_MinMaxFilter() { farRectangle = f.FarRectangle.Convert(), nearRectangle = f.NearRectangle.Convert(), useFilter = f.UseFilter ? 1 : 0 };
        }

        /// <summary>
        /// The double fields of the WPF Rect are narrowed to float, so values can lose precision.
        /// Rect.Empty carries infinite X, Y, Width and Height, and these stay infinite as floats.
        /// </summary>
        public static OV_RectangleF Convert(this System.Windows.Rect r)
        {
            return new OV_RectangleF() { height = (float)r.Height, width = (float)r.Width, x = (float)r.X, y = (float)r.Y};
        }

        public static OV_MaximumSizeChangeFilter Convert(this VcaMaximumSizeChangeFilter f)
        {
            // The ratio is copied as is, and the flag becomes 1 or 0 in the same way as for the
            // min/max filter.
            return new OV_MaximumSizeChangeFilter() { maxSizeRatio = f.MaxSizeRatio, useFilter = f.UseFilter ? 1 : 0 };
        }

        public static OV_CAMERA_VIEW_TYPE Convert(this VCACameraViewType v)
        {
            // The five named view types map one to one by name.
            switch (v)
            {
                case VCACameraViewType.Intrusion:
                    return OV_CAMERA_VIEW_TYPE.INTRUSION;
                case VCACameraViewType.TargetsTracked:
                    return OV_CAMERA_VIEW_TYPE.TARGETS_TRACKED;
                case VCACameraViewType.Plain:
                    return OV_CAMERA_VIEW_TYPE.PLAIN;
                case VCACameraViewType.RuleOfThreeAndTwoThirds:
                    return OV_CAMERA_VIEW_TYPE.RULE_OF_THREE_AND_TWO_THIRDS;
                case VCACameraViewType.TargetsAlledSized:
                    return OV_CAMERA_VIEW_TYPE.TARGETS_ALLED_SIZED;
                default:
                    // Unknown view types fall back to the same value as TargetsAlledSized.
                    return OV_CAMERA_VIEW_TYPE.TARGETS_ALLED_SIZED;
            }
        }

        public static VcaViewState Convert(this OV_VIEW_STATE theOvViewState)
        {
            // Five library states have named counterparts; any other value takes the default
            // branch below.
            switch (theOvViewState)
            {

                case OV_VIEW_STATE.IN_LIVE_MODE:
                    return VcaViewState.InLiveMode;
                case OV_VIEW_STATE.INCORRECT_VIEW:
                    return VcaViewState.IncorrectView;
                case OV_VIEW_STATE.LEARNING_IN_PROGRESS:
                    return VcaViewState.LearningInProgress;
                case OV_VIEW_STATE.LEARNING_MODE_READY:
                    return VcaViewState.LearningModeReady;
                case OV_VIEW_STATE.TAMPER_DETECTED:
                    return VcaViewState.TamperDetected;
                default:
                    // Unmapped library states become -1, which matches no named VcaViewState
                    // value.
                    return unchecked((VcaViewState)(-1));
            }
        }
    }

    /// <summary>
    /// Rule wrapper whose properties write through to InnerRule, the library's native rule struct.
    /// DescriptionUnion holds the typed event description that UpdateInnerRule serializes into it.
    /// </summary>
    public class VideoAnalysisRuleOV : VideoAnalysisRule
    {
        /// <summary>
        /// RuleID, RuleNamePublic and RuleDescriptionPublic read and write this object's fields
        /// directly, so setting them changes what InnerRule holds.
        /// </summary>
        public OV_Rule InnerRule = new OV_Rule();

        /// <summary>
        /// Its contents reach InnerRule's raw description only through UpdateInnerRule.
        /// </summary>
        [XmlElement(ElementName = "descriptionUnion")]
        public OV_EventDescritionUnionModificationClass DescriptionUnion = new OV_EventDescritionUnionModificationClass();

        #region fields

        [XmlElement(ElementName = "viewID")]
        public short ViewID;       // ID of the view
        [XmlElement(ElementName = "viewName")]
        public string ViewName = "";     // name of the view

        public OV_GUID RuleID
        {
            get { return InnerRule.ruleId; }
            set { InnerRule.ruleId = value; }
        }

        [XmlElement(ElementName = "ruleName")]
        public string RuleNamePublic      // Description of the rule
        {
            get { return InnerRule.ruleName; }
            set { InnerRule.ruleName = value; }
        }


        [XmlElement(ElementName = "ruleDescription")]
        public OV_EventDescription RuleDescriptionPublic
        {
            get { return InnerRule.ruleDescription; }
            set { InnerRule.ruleDescription = value; }
        }


        public long TimeRangeID;    // Reference to a scheduled time range
        [XmlElement(ElementName = "useShapeDirectionFilter")]
        public bool UseShapeDirectionFilter;  // true if filter is use, false oherwise
        [XmlElement(ElementName = "minimumFilter")]
        public OV_MinMaxFilter MinimumFilter;       // Minimum Size filter for incoming objects
        [XmlElement(ElementName = "maximumFilter")]
        public OV_MinMaxFilter MaximumFilter;       // Maximum Size filter for incoming objects
        [XmlElement(ElementName = "maxSizeChangeFilter")]
        public OV_MaximumSizeChangeFilter MaxSizeChangeFilter;     // Maximum size change filter for incoming objects
        public bool IsCountEvent;
        public string EventText = "";
        public string GuidString = "";
        /// <summary>
        /// Left out of XML, so a deserialized rule starts again from the -1 initializer rather than
        /// from a saved tally.
        /// </summary>
        [XmlIgnore]
        public long CountTally = -1;

        #endregion

        /// <summary>
        /// Builds the library rule from a stored V6 rule. The event type comes from the rule base
        /// type, and for areas also from the trigger type. When the V6 description is not of the
        /// expected subclass, the union keeps its defaults.
        /// </summary>
        public static VideoAnalysisRuleOV FromVideoAnalysisRuleOV6(VideoAnalysisRuleOV6 ruleV6)
        {
            // RuleDescription = { ... } is a nested object initializer. It sets TargetType on the
            // RuleDescription object the base class already created instead of assigning a new
            // one, so that object must exist once construction finishes.
            VideoAnalysisRuleOV innerRule = new VideoAnalysisRuleOV
            {
                RuleNamePublic = ruleV6.RuleName,
                Enabled = ruleV6.Enabled,
                RuleDescription = { TargetType = ruleV6.RuleDescription.TargetType },
            };
            // Target type is stored both on the wrapper and as the raw classification number of
            // the native description.
            innerRule.InnerRule.ruleDescription.targetClassification = (uint)ruleV6.RuleDescription.TargetType;
            // The trigger IDs and UniqueID are copied as is. UniqueID is one of the fields
            // HasChanges compares.
            innerRule.IsCountEvent = ruleV6.IsCountEvent;
            innerRule.TriggerID = ruleV6.TriggerID;
            innerRule.TriggerIDCalibration = ruleV6.TriggerIDCalibration;
            innerRule.UniqueID = ruleV6.UniqueID;

            var ruleMinFilter = ruleV6.MinimumFilter;
            // Resolves to the VcaMinMaxFilter extension, which produces the native near/far
            // rectangles and the 0/1 flag.
            innerRule.MinimumFilter = ruleMinFilter.Convert();

            // The local ruleMinFilter is reused here for the maximum filter.
            ruleMinFilter = ruleV6.MaximumFilter;
            innerRule.MaximumFilter = ruleMinFilter.Convert();

            var ruleMaxSizeChangeFilter = ruleV6.MaxSizeChangeFilter;
            innerRule.MaxSizeChangeFilter = ruleMaxSizeChangeFilter.Convert();
            innerRule.UseShapeDirectionFilter = ruleV6.UseShapeDirectionFilter;

            // Starts with its defaults. Each successful branch sets myType and one description
            // member. Base types with no case here leave the union, and InnerRule's description
            // type, at the values the new objects were given.
            var myUnion = new OV_EventDescritionUnionModificationClass();

            VcaRuleBaseType ruleBaseType = ruleV6.RuleDescription.RuleBaseType;
            // Example: an Area rule with trigger Enter goes through the default trigger branch and
            // ends as AOI_EVENT with the enters flag set. A Tripwire rule with one two-point line
            // ends as TRIPWIRE_EVENT.
            switch (ruleBaseType)
            {
                case VcaRuleBaseType.Area:
                    myUnion.myType = OV_EVENT_TYPE.AOI_EVENT;
                    // Set as the default for areas. The occupancy and dwell branches below
                    // overwrite it when their data casts succeed.
                    innerRule.InnerRule.ruleDescription.type = OV_EVENT_TYPE.AOI_EVENT;

                    // Occupancy and Dwell get their own descriptions. Every other trigger falls to
                    // the default branch and becomes an AOI description.
                    var myType = ruleV6.RuleDescription.TriggerType;

                    switch (myType)
                    {
                        case VcaTriggerType.Occupancy:
                            OV_OccupancyEventDescription myOccupancyEventDesc = new OV_OccupancyEventDescription();
                            // When the cast fails, nothing occupancy-specific is written. The
                            // union then keeps the AOI_EVENT tag set above with no AOI description
                            // filled in, and ruleDescription.type stays AOI_EVENT.
                            var ruleOccupancyData = (ruleV6.RuleDescription as VcaRuleBaseOccupies);
                            if (ruleOccupancyData != null)
                            {
                                // OccupancyType values other than these three leave countingMode
                                // at its default.
                                switch (ruleOccupancyData.OccupancyType)
                                {
                                    case VcaCountingOccupancyType.Arrival:
                                        myOccupancyEventDesc.countingMode = OV_OCCUPANCY_COUNTING_MODE.ARRIVAL;
                                        break;
                                    case VcaCountingOccupancyType.Departure:
                                        myOccupancyEventDesc.countingMode = OV_OCCUPANCY_COUNTING_MODE.DEPARTURE;
                                        break;
                                    case VcaCountingOccupancyType.Occupancy:
                                        myOccupancyEventDesc.countingMode = OV_OCCUPANCY_COUNTING_MODE.OCCUPATION;
                                        break;
                                }

                                // The casts to uint wrap negative values in an unchecked context.
                                // For example, NumberOfPeople -1 would become 4294967295.
                                myOccupancyEventDesc.eventData = new OV_OccupancyDwellTimeEventData()
                                {
                                    peopleCountData = new OV_OccupancyDwellTimePersonCountData()
                                    {
                                        peopleCount = (uint)ruleOccupancyData.NumberOfPeople,
                                        duration = (uint)ruleOccupancyData.OccupancyTime
                                    }
                                };

                                VcaPlaneType polyLineType = ruleOccupancyData.PlaneType;
                                // Plane types other than Image and World leave planeType at its
                                // default.
                                switch (polyLineType)
                                {
                                    case VcaPlaneType.Image:
                                        myOccupancyEventDesc.eventData.planeType = OV_PLANE_TYPE.IMAGE;
                                        break;
                                    case VcaPlaneType.World:
                                        myOccupancyEventDesc.eventData.planeType = OV_PLANE_TYPE.WORLD;
                                        break;
                                }

                                // Only the first polyline is used as the area. A rule with no
                                // polylines throws here.
                                myOccupancyEventDesc.eventData.areaOfInterest = GetOVPolygon(ruleV6.RuleDescription.PolyLines[0]);

                                // The union member, its tag and ruleDescription.type are set
                                // together here, so the three agree for an occupancy rule.
                                myUnion.occupancyEventDescription = myOccupancyEventDesc;
                                myUnion.myType = OV_EVENT_TYPE.OCCUPANCY_EVENT;
                                innerRule.InnerRule.ruleDescription.type = OV_EVENT_TYPE.OCCUPANCY_EVENT;
                            }
                            break;
                        case VcaTriggerType.Dwell:
                            // Follows the occupancy pattern. The duration comes from
                            // DwellDuration, and the plane type is read from the rule description
                            // rather than from the cast object.
                            var ruleDwellsData = ruleV6.RuleDescription as VcaRuleBaseDwells;
                            if (ruleDwellsData != null)
                            {
                                OV_DwellTimeEventDescription myDwellEventDesc = new OV_DwellTimeEventDescription();

                                myDwellEventDesc.eventData = new OV_OccupancyDwellTimeEventData()
                                {
                                    peopleCountData = new OV_OccupancyDwellTimePersonCountData()
                                    {
                                        peopleCount = (uint)ruleDwellsData.NumberOfPeople,
                                        duration = (uint)ruleDwellsData.DwellDuration
                                    }
                                };

                                VcaPlaneType planeType = ruleV6.RuleDescription.PlaneType;
                                switch (planeType)
                                {
                                    case VcaPlaneType.Image:
                                        myDwellEventDesc.eventData.planeType = OV_PLANE_TYPE.IMAGE;
                                        break;
                                    case VcaPlaneType.World:
                                        myDwellEventDesc.eventData.planeType = OV_PLANE_TYPE.WORLD;
                                        break;
                                }
                                myDwellEventDesc.eventData.areaOfInterest = GetOVPolygon(ruleV6.RuleDescription.PolyLines[0]);

                                myUnion.dwellTimeEventDescription = myDwellEventDesc;
                                myUnion.myType = OV_EVENT_TYPE.DWELL_TIME_EVENT;
                                innerRule.InnerRule.ruleDescription.type = OV_EVENT_TYPE.DWELL_TIME_EVENT;
                            }
                            break;
                        default:
                            // Handles every trigger other than Occupancy and Dwell. The polygon is
                            // built from the first polyline before any trigger-specific cast, so
                            // an empty PolyLines list throws here too.
                            OV_AOIEventDescription myDesc = new OV_AOIEventDescription();
                            var myPolygone = GetOVPolygon(ruleV6.RuleDescription.PolyLines[0]);
                            myDesc.polygon = myPolygone;
                            VcaPlaneType polyLineType = ruleV6.RuleDescription.PlaneType;
                            switch (polyLineType)
                            {
                                case VcaPlaneType.Image:
                                    myDesc.planeType = OV_PLANE_TYPE.IMAGE;
                                    break;
                                case VcaPlaneType.World:
                                    myDesc.planeType = OV_PLANE_TYPE.WORLD;
                                    break;
                            }

                            // View types other than Camera and TopView leave viewType at its
                            // default.
                            var viewType = ruleV6.RuleDescription.ViewType;
                                switch (viewType)
                                {
                                    case VcaViewType.Camera:
                                        myDesc.viewType = OV_VIEW_TYPE.CAMERA;
                                        break;
                                    case VcaViewType.TopView:
                                        myDesc.viewType = OV_VIEW_TYPE.TOP_VIEW;
                                        break;
                                }

                            // A fresh action type, so flags for triggers not chosen keep their
                            // default values. For example, trigger Enter on an enabled rule sets
                            // enters to 1 and writes no other flag.
                            myDesc.actionType = new OV_AOI_ACTION_TYPE();
                            var triggerType = ruleV6.RuleDescription.TriggerType;
                            // Only the flag for the selected trigger is set, and it carries the
                            // Enabled state, so a disabled rule sets a 0 flag.
                            switch (triggerType)
                            {
                                case VcaTriggerType.Appears:
                                    myDesc.actionType.appears = ruleV6.Enabled ? 1 : 0;
                                    break;
                                case VcaTriggerType.Disappears:
                                    myDesc.actionType.disappears = ruleV6.Enabled ? 1 : 0;
                                    break;
                                case VcaTriggerType.Enter:
                                    myDesc.actionType.enters = ruleV6.Enabled ? 1 : 0;
                                    break;
                                case VcaTriggerType.Exit:
                                    myDesc.actionType.exits = ruleV6.Enabled ? 1 : 0;
                                    break;
                                case VcaTriggerType.Inside:
                                    myDesc.actionType.inside = ruleV6.Enabled ? 1 : 0;
                                    break;
                                case VcaTriggerType.LeftBehind:
                                    // If the description is not a VcaRuleBaseLeftBehind,
                                    // leftBehind is not assigned and stays as the new action type
                                    // left it.
                                    var ruleLeftBehindData = ruleV6.RuleDescription as VcaRuleBaseLeftBehind;
                                    if (ruleLeftBehindData != null)
                                    {
                                        myDesc.actionType.leftBehind = new OV_LeftBehind();
                                        myDesc.actionType.leftBehind.leftBehindEnable = ruleV6.Enabled ? 1 : 0;
                                        // The StartTime of the left-behind data is used as the
                                        // duration.
                                        myDesc.actionType.leftBehind.duration = (uint)ruleLeftBehindData.StartTime;
                                    }
                                    break;
                                case VcaTriggerType.Loitering:
                                    // Mirrors the left-behind case: StartTime again becomes the
                                    // duration, and a failed cast leaves loiters unassigned.
                                    var ruleLoiteringData = ruleV6.RuleDescription as VcaRuleBaseLoitering;
                                    if (ruleLoiteringData != null)
                                    {
                                        myDesc.actionType.loiters = new OV_Loiters();
                                        myDesc.actionType.loiters.loitersEnable = ruleV6.Enabled ? 1 : 0;
                                        myDesc.actionType.loiters.duration = (uint)ruleLoiteringData.StartTime;

                                    }
                                    break;
                                case VcaTriggerType.TakenAway:
                                    myDesc.actionType.takenAway = ruleV6.Enabled ? 1 : 0;
                                    break;
                            }
                            // The tag and ruleDescription.type were already set to AOI_EVENT when
                            // the Area case began, so only the description member is stored here.
                            myUnion.aoiEventDescription = myDesc;
                            break;
                    }
                    break;
                case VcaRuleBaseType.Tripwire:
                    // One polyline with two points gives a simple tripwire. With more than two
                    // points it gives a multi-segment tripwire. Two polylines give a double
                    // tripwire. Any other count leaves the union at its defaults.
                    if (ruleV6.RuleDescription.PolyLines.Count == 1)
                    {
                        // Example: points (10,20) and (300,20) give startPoint (10,20) and
                        // endPoint (300,20), narrowed to float. When the cast fails, the union
                        // stays at its defaults even though the line has two points.
                        if (ruleV6.RuleDescription.PolyLines[0].Count == 2)
                        {
                            VcaRuleBaseTripWire ruleBaseTripWire = ruleV6.RuleDescription as VcaRuleBaseTripWire;
                            OV_TripwireEventDescription myTripWire = new OV_TripwireEventDescription();
                            if (ruleBaseTripWire != null)
                            {
                                // Direction values other than these three leave direction at its
                                // default.
                                if (ruleBaseTripWire.FirstDirection == VcaTripwireDirection.FromLeftToRight)
                                    myTripWire.direction = OV_LINE_CROSS_DIRECTION.LEFT_TO_RIGHT;
                                else if (ruleBaseTripWire.FirstDirection == VcaTripwireDirection.FromRightToLeft)
                                    myTripWire.direction = OV_LINE_CROSS_DIRECTION.RIGHT_TO_LEFT;
                                else if (ruleBaseTripWire.FirstDirection == VcaTripwireDirection.BothDirections)
                                    myTripWire.direction = OV_LINE_CROSS_DIRECTION.BOTH_DIRECTIONS;

                                var lines = ruleV6.RuleDescription.PolyLines[0];
                                OV_PointF start = new OV_PointF((float)lines[0].X, (float)lines[0].Y);
                                myTripWire.startPoint = start;
                                OV_PointF end = new OV_PointF((float)lines[1].X, (float)lines[1].Y);
                                myTripWire.endPoint = end;

                                // This branch sets both the union type and ruleDescription.type.
                                myUnion.myType = OV_EVENT_TYPE.TRIPWIRE_EVENT;
                                innerRule.InnerRule.ruleDescription.type = OV_EVENT_TYPE.TRIPWIRE_EVENT;
                                myUnion.tripwireEventDescription = myTripWire;
                            }
                        }
                        else if (ruleV6.RuleDescription.PolyLines[0].Count > 2)
                        {
                            // Every point of the line goes into the polygon in order. For example,
                            // a four-point line gives numPoints 4.
                            OV_MultiSegTripwireEventDescription myMultiSegTripWire = new OV_MultiSegTripwireEventDescription();

                            VcaRuleBaseTripWire ruleBaseTripWire = ruleV6.RuleDescription as VcaRuleBaseTripWire;
                            if (ruleBaseTripWire != null)
                            {
                                switch (ruleBaseTripWire.FirstDirection)
                                {
                                case VcaTripwireDirection.FromLeftToRight:
                                    myMultiSegTripWire.direction = OV_LINE_CROSS_DIRECTION.LEFT_TO_RIGHT;
                                    break;
                                case VcaTripwireDirection.FromRightToLeft:
                                    myMultiSegTripWire.direction = OV_LINE_CROSS_DIRECTION.RIGHT_TO_LEFT;
                                    break;
                                case VcaTripwireDirection.BothDirections:
                                    myMultiSegTripWire.direction = OV_LINE_CROSS_DIRECTION.BOTH_DIRECTIONS;
                                    break;
                                }

                                OV_PolygonF_Class myPolygon = GetOVPolygon(ruleV6.RuleDescription.PolyLines[0]);
                                myMultiSegTripWire.tripwirePoints = myPolygon;

                                myUnion.myType = OV_EVENT_TYPE.MULTI_SEG_TRIPWIRE_EVENT;
                                innerRule.InnerRule.ruleDescription.type = OV_EVENT_TYPE.MULTI_SEG_TRIPWIRE_EVENT;
                                myUnion.multiSegTripwireEventDescription = myMultiSegTripWire;
                            }
                        }
                    }
                    else if (ruleV6.RuleDescription.PolyLines.Count == 2)
                    {
                        // Example: CrossingOrder AToB means the first polyline must be crossed
                        // before the second, within Duration.
                        var myDoubleTripWire = new OV_MultiSegmentMultiLineTripWireEventDescription();

                        var ruleBaseTripWire = ruleV6.RuleDescription as VcaRuleBaseTripWire;
                        if (ruleBaseTripWire != null)
                        {
                            switch (ruleBaseTripWire.CrossingOrder)
                            {
                            case VcaTripwireOrder.AToB:
                                myDoubleTripWire.crossingDirection = OV_DOUBLE_TRIPWIRE_ORDER.FIRST_TRIPWIRE_THEN_SECOND_TRIPWIRE;
                                break;
                            case VcaTripwireOrder.BToA:
                                myDoubleTripWire.crossingDirection = OV_DOUBLE_TRIPWIRE_ORDER.SECOND_TRIPWIRE_THEN_FIRST_TRIPWIRE;
                                break;
                            }

                            // The cast to uint wraps a negative Duration in the same way as the
                            // people counts above.
                            myDoubleTripWire.duration = (uint)ruleBaseTripWire.Duration;
                            // Sized for exactly two lines; PolyLines is iterated again here. A
                            // third line would overflow the array.
                            myDoubleTripWire.tripwireEventDescription = new OV_MultiSegTripwireEventDescription[2];

                            // The index follows PolyLines order, so PolyLines[0] becomes entry 0,
                            // which takes FirstDirection below, and PolyLines[1] becomes entry 1,
                            // which takes SecondDirection. The loop reads
                            // ruleBaseTripWire.PolyLines, the same list as
                            // ruleV6.RuleDescription.PolyLines, because the cast returns the same
                            // object.
                            int pointsIndex = 0;
                            foreach (var polyLine in ruleBaseTripWire.PolyLines)
                            {
                                // A new description for each line, holding only its points; its
                                // direction is assigned after the loop.
                                var polyDesc = new OV_MultiSegTripwireEventDescription();
                                var myPolygon = GetOVPolygon(polyLine);
                                
                                polyDesc.tripwirePoints = myPolygon;
                                myDoubleTripWire.tripwireEventDescription[pointsIndex] = polyDesc;
                                pointsIndex++;
                            }

                            // Directions are set after the loop because the entries only exist
                            // once the loop has created them.
                            switch (ruleBaseTripWire.FirstDirection)
                            {
                            case VcaTripwireDirection.FromLeftToRight:
                                myDoubleTripWire.tripwireEventDescription[0].direction = OV_LINE_CROSS_DIRECTION.LEFT_TO_RIGHT;
                                break;
                            case VcaTripwireDirection.FromRightToLeft:
                                myDoubleTripWire.tripwireEventDescription[0].direction = OV_LINE_CROSS_DIRECTION.RIGHT_TO_LEFT;
                                break;
                            case VcaTripwireDirection.BothDirections:
                                myDoubleTripWire.tripwireEventDescription[0].direction = OV_LINE_CROSS_DIRECTION.BOTH_DIRECTIONS;
                                break;
                            }

                            switch (ruleBaseTripWire.SecondDirection)
                            {
                            case VcaTripwireDirection.FromLeftToRight:
                                myDoubleTripWire.tripwireEventDescription[1].direction = OV_LINE_CROSS_DIRECTION.LEFT_TO_RIGHT;
                                break;
                            case VcaTripwireDirection.FromRightToLeft:
                                myDoubleTripWire.tripwireEventDescription[1].direction = OV_LINE_CROSS_DIRECTION.RIGHT_TO_LEFT;
                                break;
                            case VcaTripwireDirection.BothDirections:
                                myDoubleTripWire.tripwireEventDescription[1].direction = OV_LINE_CROSS_DIRECTION.BOTH_DIRECTIONS;
                                break;
                            }

                            // The union member, its tag and ruleDescription.type are set together
                            // only when the cast succeeds. Otherwise a two-line rule keeps the
                            // defaults.
                            myUnion.multiSegMultiLineTripwireEventDescription = myDoubleTripWire;
                            myUnion.myType = OV_EVENT_TYPE.MULTI_SEG_MULTI_LINE_TRIPWIRE_EVENT;
                            innerRule.InnerRule.ruleDescription.type = OV_EVENT_TYPE.MULTI_SEG_MULTI_LINE_TRIPWIRE_EVENT;
                        }
   
                    }

                    break;
                case VcaRuleBaseType.SceneChange:
                    // The tag is set before the cast and does not depend on whether it succeeds.
                    // The braces limit desc to this block.
                    myUnion.myType = OV_EVENT_TYPE.SCENE_CHANGE_EVENT;
                    {
                        VcaRuleBaseSceneChange sceneChangeData = ruleV6.RuleDescription as VcaRuleBaseSceneChange;
                        // The scene-change description is built but never stored in the union, so
                        // only the type is carried over.
                        OV_SceneChangeEventDescription desc = new OV_SceneChangeEventDescription();
                        if (sceneChangeData != null)
                            desc.sceneChangeType = (uint)sceneChangeData.SceneChangeType;
                    }
                    // Unlike the tripwire cases, the type is written even when the description is
                    // not a VcaRuleBaseSceneChange.
                    innerRule.InnerRule.ruleDescription.type = OV_EVENT_TYPE.SCENE_CHANGE_EVENT;
                    break;
            }
            // The union is stored even when no branch filled it. InnerRule's raw description is
            // not produced here and keeps the value of the new OV_Rule until UpdateInnerRule runs
            // on the result.
            innerRule.DescriptionUnion = myUnion;
            return innerRule;
        }

        /// <summary>
        /// Converts WPF points to float library points, keeping their order. The points array of
        /// the target must already be at least polygon.Count long.
        /// </summary>
        private static OV_PolygonF_Class GetOVPolygon(System.Collections.Generic.List<System.Windows.Point> polygon)
        {
            // numPoints comes from the list count, and the same count bounds the loop. For
            // example, a three-point list gives numPoints 3 and fills points[0] to points[2], with
            // each double narrowed to float.
            var myPolygon = new OV_PolygonF_Class() { numPoints = (uint)polygon.Count};
            for (int i = 0; i < polygon.Count; i++)
            {
                var currentPoint = polygon[i];
                var myPoint = new OV_PointF((float)currentPoint.X, (float)currentPoint.Y);
                myPolygon.points[i] = myPoint;
            }
            return myPolygon;
        }

        /// <summary>
        /// Must be called after editing DescriptionUnion. Until then, InnerRule keeps the previous
        /// raw description bytes.
        /// </summary>
        public void UpdateInnerRule()
        {
            // Replaces the whole raw description with the union's packed bytes, so changes to the
            // union become visible to InnerRule only at this point.
            InnerRule.ruleDescription.description = DescriptionUnion.ToRawByte();
        }

        /// <summary>
        /// Compares only the listed fields; filter and union changes are not detected. Null names
        /// or GUID strings on the argument throw.
        /// </summary>
        public bool HasChanges(VideoAnalysisRuleOV rule)
        {
            // The checks return at the first difference found. String Equals is ordinal and
            // case-sensitive, so renaming "Gate" to "gate" counts as a change.
            if (!rule.RuleNamePublic.Equals(this.RuleNamePublic))
                return true;
            if (rule.Enabled != this.Enabled)
                return true;
            if (!rule.GuidString.Equals(this.GuidString))
                return true;
            if (rule.IsCountEvent != this.IsCountEvent)
                return true;
            // Compares the native description header through its Equals. That header holds the
            // type and target classification but not the union contents.
            if (!rule.RuleDescriptionPublic.Equals(this.RuleDescriptionPublic))
                return true;
            if (rule.TimeRangeID != this.TimeRangeID)
                return true;
            if (rule.UniqueID != this.UniqueID)
                return true;
            if (rule.UseShapeDirectionFilter != this.UseShapeDirectionFilter)
                return true;
            if (rule.ViewID != this.ViewID)
                return true;
            if (!rule.ViewName.Equals(this.ViewName))
                return true;

            // Reached only when every listed field matched.
            return false;
        }
    }
}
