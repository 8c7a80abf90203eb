/*
 * Converts a camera analysis rule from the V6 model into a rule of the OV model, and keeps the OV
 * form ready for XML serialization and change checks. FromVideoAnalysisRuleOV6 copies the shared
 * settings and then picks one event description from RuleBaseType, TriggerType and the number and
 * length of the polylines. It stores that description in an event union and sets the matching
 * event type on the union and, in most branches, on InnerRule. GetOVPolygon turns V6 point lists
 * into OV polygons for those descriptions. The union stays separate from InnerRule until
 * UpdateInnerRule serializes it into InnerRule's description bytes, and HasChanges compares a
 * fixed set of fields against another rule.
 */
using GarneRia;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;
using ExtensionMethods;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class VideoAnalysisRuleOV: VideoAnalysisRule
    {
        /// <summary>
        /// ViewID and the other members tagged this way are written under the given element names
        /// when the rule is serialized to XML.
        /// </summary>
        [XmlElement(ElementName = "viewID")]
        public short ViewID;

        /// <summary>
        /// RuleID, RuleNamePublic and RuleDescriptionPublic hold no state of their own: they read
        /// and write InnerRule, so callers and XML see the values InnerRule carries.
        /// </summary>
        public OV_GUID RuleID
        {
            get { return InnerRule.ruleId; }
            set { InnerRule.ruleId = value; }
        }

        public long TimeRangeID;

        [XmlElement(ElementName = "ruleName")]
        public string RuleNamePublic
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

        /// <summary>
        /// Holds the typed event description chosen during conversion; InnerRule receives it only
        /// as bytes, through UpdateInnerRule.
        /// </summary>
        [XmlElement(ElementName = "descriptionUnion")]
        public OV_EventDescritionUnionModificationClass DescriptionUnion = new OV_EventDescritionUnionModificationClass();
        [XmlElement(ElementName = "useShapeDirectionFilter")]
        public bool UseShapeDirectionFilter;

        [XmlElement(ElementName = "minimumFilter")]
        public OV_MinMaxFilter MinimumFilter;
        [XmlElement(ElementName = "maximumFilter")]
        public OV_MinMaxFilter MaximumFilter;
        [XmlElement(ElementName = "maxSizeChangeFilter")]
        public OV_MaximumSizeChangeFilter MaxSizeChangeFilter;

        [XmlElement(ElementName = "viewName")]
        public string ViewName = "";
        // text to be put into events
        public string EventText = "";
        /// <summary>
        /// Created with each instance, so the forwarding properties above can be used at once.
        /// </summary>
        public OV_Rule InnerRule = new OV_Rule();

        public string GUIDString = "";
        public bool IsCountEvent = false;
        [XmlIgnore]
        public long CountTally = -1;

        /// <summary>
        /// The plain settings are copied first. TargetType is set on the base description and also,
        /// as a uint, as InnerRule's target classification, so both models carry the same target.
        /// </summary>
        public static VideoAnalysisRuleOV FromVideoAnalysisRuleOV6(VideoAnalysisRuleOV6 ruleV6)
        {
            VideoAnalysisRuleOV retVal = new VideoAnalysisRuleOV();
            retVal.RuleNamePublic = ruleV6.RuleName;
            retVal.Enabled = ruleV6.Enabled;
            retVal.RuleDescription.TargetType = ruleV6.RuleDescription.TargetType;
            retVal.InnerRule.ruleDescription.targetClassification = (uint) ruleV6.RuleDescription.TargetType;
            retVal.IsCountEvent = ruleV6.IsCountEvent;
            retVal.TriggerID = ruleV6.TriggerID;
            retVal.TriggerIDCalibration = ruleV6.TriggerIDCalibration;
            retVal.UniqueID = ruleV6.UniqueID;
            // The three size filters are converted one by one, each with its own Convert method.
            retVal.MinimumFilter = ruleV6.MinimumFilter.Convert();
            retVal.MaximumFilter = ruleV6.MaximumFilter.Convert();
            retVal.MaxSizeChangeFilter = ruleV6.MaxSizeChangeFilter.Convert();
            retVal.UseShapeDirectionFilter = ruleV6.UseShapeDirectionFilter;
            // Starts with default values. Each branch below fills one description slot of this
            // union and sets myType, and the union is assigned to the result at the end whichever
            // branch ran.
            OV_EventDescritionUnionModificationClass eventUnion = new OV_EventDescritionUnionModificationClass();
            switch (ruleV6.RuleDescription.RuleBaseType)
            {
                // A TripwireTrigger rule starts as an area-of-interest event. The Occupancy and
                // Dwell cases overwrite both type fields, and the default case keeps them.
                case VcaRuleBaseType.TripwireTrigger:
                    {
                        eventUnion.myType = OV_EVENT_TYPE.ONBOARD_EVENT_AOI;
                        retVal.InnerRule.ruleDescription.type = OV_EVENT_TYPE.ONBOARD_EVENT_AOI;
                        switch (ruleV6.RuleDescription.TriggerType)
                        {
                            case VcaTriggerType.Occupancy:
                                {
                                    var eventDescription = new OV_OccupancyEventDescription();
                                    // The occupancy fields exist only on VcaRuleBaseOccupies; for
                                    // any other description type this case sets nothing further.
                                    var occupancies = ruleV6.RuleDescription as VcaRuleBaseOccupies;
                                    if (occupancies != null)
                                    {
                                        // An occupancy type outside these three cases leaves
                                        // countingMode at its default.
                                        switch (occupancies.OccupancyType)
                                        {
                                            case VcaCountingOccupancyType.AtLeast:
                                                eventDescription.countingMode = OV_OCCUPANCY_COUNTING_MODE
                                                    .ONBOARD_EVENT_OCCUPANCY_ENOUGH_PEOPLE;
                                                break;
                                            case VcaCountingOccupancyType.LessThan:
                                                eventDescription.countingMode =
                                                    OV_OCCUPANCY_COUNTING_MODE.ONBOARD_EVENT_OCCUPANCY_TOO_FEW;
                                                break;
                                            case VcaCountingOccupancyType.More:
                                                eventDescription.countingMode = OV_OCCUPANCY_COUNTING_MODE
                                                    .ONBOARD_EVENT_OCCUPANCY_TOO_MANY_PEOPLE;
                                                break;
                                        }
                                        // The people count and the duration are cast to uint, and
                                        // the duration passes through uint before float, so only a
                                        // whole number reaches the event data.
                                        eventDescription.eventData = new OV_OccupancyDwellTimeEventData()
                                        {
                                            peopleCountData = new OV_OccupancyDwellTimePersonCountData()
                                            {
                                                peopleCount = (uint) occupancies.NumberOfPeople,
                                                duration = (float) (uint) occupancies.OccupancyTime
                                            }
                                        };
                                        // A plane type other than Floor or Ceiling leaves
                                        // planeType at its default.
                                        switch (occupancies.PlaneType)
                                        {
                                            case VcaPlaneType.Floor:
                                                eventDescription.eventData.planeType = OV_PLANE_TYPE.PLANE_FLOOR;
                                                break;
                                            case VcaPlaneType.Ceiling:
                                                eventDescription.eventData.planeType = OV_PLANE_TYPE.PLANE_CEILING;
                                                break;
                                        }
                                        // Since this is not drawn in the Dom the Area of interest is set manually
                                        eventDescription.eventData.areaOfInterest = GetOVPolygon(ruleV6.RuleDescription.PolyLines[0]);
                                        eventUnion.occupancyEventDescription = eventDescription;
                                        eventUnion.myType = OV_EVENT_TYPE.ONBOARD_EVENT_OCCUPANCY;
                                        retVal.InnerRule.ruleDescription.type = OV_EVENT_TYPE.ONBOARD_EVENT_OCCUPANCY;
                                    }
                                    break;
                                }
                            case VcaTriggerType.Dwell:
                                {
                                    // Builds the same data as Occupancy, but from
                                    // VcaRuleBaseDwells, with DwellDuration as the duration and no
                                    // counting mode.
                                    if (ruleV6.RuleDescription is VcaRuleBaseDwells dwell)
                                    {
                                        OV_DwellTimeEventDescription eventDescription = new OV_DwellTimeEventDescription();
                                        eventDescription.eventData = new OV_OccupancyDwellTimeEventData()
                                        {
                                            peopleCountData = new OV_OccupancyDwellTimePersonCountData()
                                            {
                                                peopleCount = (uint) dwell.NumberOfPeople,
                                                duration = (float) (uint) dwell.DwellDuration
                                            }
                                        };
                                        switch (dwell.PlaneType)
                                        {
                                            case VcaPlaneType.Floor:
                                                eventDescription.eventData.planeType = OV_PLANE_TYPE.PLANE_FLOOR;
                                                break;
                                            case VcaPlaneType.Ceiling:
                                                eventDescription.eventData.planeType = OV_PLANE_TYPE.PLANE_CEILING;
                                                break;
                                        }
                                        // Since this is not drawn in the Dom the Area of interest is set manually
                                        eventDescription.eventData.areaOfInterest = GetOVPolygon(ruleV6.RuleDescription.PolyLines[0]);
                                        eventUnion.dwellTimeEventDescription = eventDescription;
                                        eventUnion.myType = OV_EVENT_TYPE.ONBOARD_EVENT_DWELL_TIME;
                                        retVal.InnerRule.ruleDescription.type = OV_EVENT_TYPE.ONBOARD_EVENT_DWELL_TIME;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // Every other trigger of a TripwireTrigger rule becomes a
                                    // plain AOI description. Only PolyLines[0] is used, so the
                                    // rule must hold at least one polyline.
                                    OV_AOIEventDescription eventDescription = new OV_AOIEventDescription();
                                    OV_PolygonF_Class aoiPolyLines = GetOVPolygon(ruleV6.RuleDescription.PolyLines[0]);
                                    eventDescription.polygon = aoiPolyLines;
                                    switch (ruleV6.RuleDescription.PlaneType)
                                    {
                                        case VcaPlaneType.Floor:
                                            eventDescription.planeType = OV_PLANE_TYPE.PLANE_FLOOR;
                                            break;
                                        case VcaPlaneType.Ceiling:
                                            eventDescription.planeType = OV_PLANE_TYPE.PLANE_CEILING;
                                            break;
                                    }
                                    // A view type other than the two listed leaves viewType at its
                                    // default.
                                    switch (ruleV6.RuleDescription.ViewType)
                                    {
                                        case VcaViewType.PerspectiveView:
                                            eventDescription.viewType = OV_VIEW_TYPE.ONBOARD_VIEW_PERSPECTIVE;
                                            break;
                                        case VcaViewType.TopView:
                                            eventDescription.viewType = OV_VIEW_TYPE.ONBOARD_VIEW_TOP;
                                            break;
                                    }

                                    // The new action set starts with every flag at its default.
                                    // Only the flag for the rule's trigger is written, and it is 1
                                    // only when the rule is enabled, so a disabled rule gives 0
                                    // there too.
                                    eventDescription.actionType = new OV_AOI_ACTION_TYPE();
                                    switch (ruleV6.RuleDescription.TriggerType)
                                    {
                                        case VcaTriggerType.Appears:
                                            eventDescription.actionType.appears = ruleV6.Enabled ? 1 : 0;
                                            break;
                                        case VcaTriggerType.Disappears:
                                            eventDescription.actionType.disappears = ruleV6.Enabled ? 1 : 0;
                                            break;
                                        case VcaTriggerType.Enters:
                                            eventDescription.actionType.enters = ruleV6.Enabled ? 1 : 0;
                                            break;
                                        case VcaTriggerType.Exits:
                                            eventDescription.actionType.exits = ruleV6.Enabled ? 1 : 0;
                                            break;
                                        case VcaTriggerType.Inside:
                                            eventDescription.actionType.inside = ruleV6.Enabled ? 1 : 0;
                                            break;
                                        case VcaTriggerType.LeftBehind:
                                            {
                                                // LeftBehind and Loitery need their subclass to read
                                                // StartTime, which becomes the uint duration; if the
                                                // cast fails, the sub-object stays unset.
                                                var ruleBase = ruleV6.RuleDescription as VcaRuleBaseLeftBehind;
                                                if (ruleBase != null)
                                                {
                                                    eventDescription.actionType.leftBehind = new OV_LeftBehind(); 
                                                    eventDescription.actionType.leftBehind.leftBehindEnable = ruleV6.Enabled ? 1 : 0; 
                                                    eventDescription.actionType.leftBehind.duration = (uint) ruleBase.StartTime;
                                                }
                                                break;
                                            }
                                        case VcaTriggerType.Loitery:
                                            {
                                                var ruleBase = ruleV6.RuleDescription as VcaRuleBaseLoitering;
                                                if (ruleBase != null)
                                                {
                                                    eventDescription.actionType.loiters = new OV_Loiters();
                                                    eventDescription.actionType.loiters.loitersEnable = ruleV6.Enabled ? 1 : 0; 
                                                    eventDescription.actionType.loiters.duration = (uint) ruleBase.StartTime;
                                                }
                                                break;
                                            }
                                        case VcaTriggerType.TakenAway:
                                            eventDescription.actionType.takenAway = ruleV6.Enabled ? 1 : 0;
                                            break;
                                    }
                                    eventUnion.aoiEventDescription = eventDescription;
                                    break;
                                }
                        }
                        break;
                    }
                // Both count variants are chosen by geometry. One line of exactly two points gives
                // a simple tripwire, one line of more points a multi-segment tripwire, and two
                // lines a double tripwire; any other layout fills no description here.
                case VcaRuleBaseType.CountTripwire:
                case VcaRuleBaseType.CountTripwireCalibration:
                    {
                        // Single Line Or test for circle
                        if (ruleV6.RuleDescription.PolyLines.Count == 1)
                        {
                            if (ruleV6.RuleDescription.PolyLines[0].Count == 2)
                            {
                                OV_TripwireEventDescription eventDescription = new OV_TripwireEventDescription();
                                if (ruleV6.RuleDescription is VcaRuleBaseTripWire ruleBase && ruleBase != null)
                                {
                                    // FirstDirection is translated by this if-chain; a value that
                                    // matches none of the three leaves direction at its default.
                                    if (ruleBase.FirstDirection == VcaTripwireDirection.FIRST_TO_SECOND)
                                    {
                                        eventDescription.direction = OV_LINE_CROSS_DIRECTION.CROSS_ANY_DIRECTION;
                                    }
                                    else if (ruleBase.FirstDirection == VcaTripwireDirection.ANY_OPPOSITE)
                                    {
                                        eventDescription.direction = OV_LINE_CROSS_DIRECTION.CROSS_FIRST_TO_SECOND_DIRECTION;
                                    }
                                    else if (ruleBase.FirstDirection == VcaTripwireDirection.SECOND_TO_FIRST)
                                    {
                                        eventDescription.direction = OV_LINE_CROSS_DIRECTION.CROSS_SECOND_TO_FIRST_DIRECTION;
                                    }
                                    var polygons = ruleV6.RuleDescription.PolyLines[0];
                                    // The first two points of the line become start and end in
                                    // list order, with each double coordinate converted to float.
                                    var startPoint = new OV_PointF((float)polygons[0].X, (float)polygons[0].Y);
                                    eventDescription.startPoint = startPoint;
                                    var endPoint = new OV_PointF((float)polygons[1].X, (float)polygons[1].Y);
                                    eventDescription.endPoint = endPoint;

                                    // Like the other branches, this one sets both the union type
                                    // and InnerRule.ruleDescription.type for a simple tripwire.
                                    eventUnion.myType = OV_EVENT_TYPE.ONBOARD_EVENT_TRIPWIRE;
                                    retVal.InnerRule.ruleDescription.type = OV_EVENT_TYPE.ONBOARD_EVENT_TRIPWIRE;
                                    eventUnion.tripwireEventDescription = eventDescription;
                                }
                            }
                            else if (ruleV6.RuleDescription.PolyLines[0].Count > 2)
                            {
                                OV_MultiSegTripwireEventDescription eventDescription = new OV_MultiSegTripwireEventDescription();
                                if (ruleV6.RuleDescription is VcaRuleBaseTripWire ruleBase && ruleBase != null)
                                {
                                    // Uses the same FirstDirection translation as the two-point
                                    // case, with the same default when nothing matches.
                                    if (ruleBase.FirstDirection == VcaTripwireDirection.FIRST_TO_SECOND)
                                    {
                                        eventDescription.direction = OV_LINE_CROSS_DIRECTION.CROSS_ANY_DIRECTION;
                                    }
                                    else if (ruleBase.FirstDirection == VcaTripwireDirection.ANY_OPPOSITE)
                                    {
                                        eventDescription.direction = OV_LINE_CROSS_DIRECTION.CROSS_FIRST_TO_SECOND_DIRECTION;
                                    }
                                    else if (ruleBase.FirstDirection == VcaTripwireDirection.SECOND_TO_FIRST)
                                    {
                                        eventDescription.direction = OV_LINE_CROSS_DIRECTION.CROSS_SECOND_TO_FIRST_DIRECTION;
                                    }
                                    // The whole polyline, however many points it has, becomes one
                                    // polygon of tripwire points.
                                    var polygon = GetOVPolygon(ruleV6.RuleDescription.PolyLines[0]);
                                    eventDescription.tripwirePoints = polygon;
                                    eventUnion.myType = OV_EVENT_TYPE.ONBOARD_EVENT_MULTISEG_TRIPWIRE;
                                    retVal.InnerRule.ruleDescription.type = OV_EVENT_TYPE.ONBOARD_EVENT_MULTISEG_TRIPWIRE;
                                    eventUnion.multiSegTripwireEventDescription = eventDescription;
                                }
                            }
                        }
                        else if (ruleV6.RuleDescription.PolyLines.Count == 2)
                        {
                            OV_MultiSegmentMultiLineTripWireEventDescription eventDescription = new OV_MultiSegmentMultiLineTripWireEventDescription();
                            if (ruleV6.RuleDescription is VcaRuleBaseTripWire ruleBase && ruleBase != null)
                            {
                                // A crossing order other than the two listed leaves
                                // crossingDirection at its default.
                                if (ruleBase.CrossingOrder == VcaTripwireOrder.BothLinesAnyOrder)
                                {
                                    eventDescription.crossingDirection = OV_DOUBLE_TRIPWIRE_ORDER.ANY_ORDER;
                                }
                                else if (ruleBase.CrossingOrder == VcaTripwireOrder.BothLinesFixedOrder)
                                {
                                    eventDescription.crossingDirection = OV_DOUBLE_TRIPWIRE_ORDER.FIXED_ORDER;
                                }
                                // The duration is cast to a whole uint.
                                eventDescription.duration = (uint) ruleBase.Duration;
                                
                                // The array has exactly two slots. PolyLines was checked above to
                                // hold two lines, and ruleBase is the same object as
                                // RuleDescription, so the loop fills indices 0 and 1.
                                eventDescription.tripwireEventDescription = new OV_MultiSegTripwireEventDescription[2];
                                int idx = 0;
                                foreach (var polyline in ruleBase.PolyLines)
                                {
                                    OV_MultiSegTripwireEventDescription singleTripwireEventDescription = new OV_MultiSegTripwireEventDescription();
                                    OV_PolygonF_Class polygon = GetOVPolygon(polyline);
                                    singleTripwireEventDescription.tripwirePoints = polygon;

                                    eventDescription.tripwireEventDescription[idx] = singleTripwireEventDescription;
                                    idx++;
                                }

                                // Directions are set after the loop because the per-line
                                // descriptions exist only once it has run; FirstDirection goes to
                                // the first line and SecondDirection to the second.
                                switch (ruleBase.FirstDirection)
                                {
                                    case VcaTripwireDirection.FIRST_TO_SECOND:
                                        eventDescription.tripwireEventDescription[0].direction = OV_LINE_CROSS_DIRECTION.CROSS_ANY_DIRECTION;
                                        break;
                                    case VcaTripwireDirection.ANY_OPPOSITE:
                                        eventDescription.tripwireEventDescription[0].direction = OV_LINE_CROSS_DIRECTION.CROSS_FIRST_TO_SECOND_DIRECTION;
                                        break;
                                    case VcaTripwireDirection.SECOND_TO_FIRST:
                                        eventDescription.tripwireEventDescription[0].direction = OV_LINE_CROSS_DIRECTION.CROSS_SECOND_TO_FIRST_DIRECTION;
                                        break;
                                }
                                switch (ruleBase.SecondDirection)
                                {
                                    case VcaTripwireDirection.FIRST_TO_SECOND:
                                        eventDescription.tripwireEventDescription[1].direction = OV_LINE_CROSS_DIRECTION.CROSS_ANY_DIRECTION;
                                        break;
                                    case VcaTripwireDirection.ANY_OPPOSITE:
                                        eventDescription.tripwireEventDescription[1].direction = OV_LINE_CROSS_DIRECTION.CROSS_FIRST_TO_SECOND_DIRECTION;
                                        break;
                                    case VcaTripwireDirection.SECOND_TO_FIRST:
                                        eventDescription.tripwireEventDescription[1].direction = OV_LINE_CROSS_DIRECTION.CROSS_SECOND_TO_FIRST_DIRECTION;
                                        break;
                                }

                                eventUnion.multiSegMultiLineTripwireEventDescription = eventDescription;
                                eventUnion.myType = OV_EVENT_TYPE.ONBOARD_EVENT_MULTISEG_MULTILINE_TRIPWIRE;
                                retVal.InnerRule.ruleDescription.type = OV_EVENT_TYPE.ONBOARD_EVENT_MULTISEG_MULTILINE_TRIPWIRE;
                            }
                        }
                        break;
                    }
                case VcaRuleBaseType.SceneChange:
                    {
                        // Scene change sets both type fields; the scene change type is read only
                        // when the description is a VcaRuleBaseSceneChange.
                        eventUnion.myType = OV_EVENT_TYPE.ONBOARD_EVENT_SCENECHANGE;
                        var ruleBase = ruleV6.RuleDescription as VcaRuleBaseSceneChange;
                        OV_SceneChangeEventDescription eventDescription = new OV_SceneChangeEventDescription();
                        if (ruleBase != null)
                        {
                            eventDescription.sceneChangeType = (uint) ruleBase.SceneChangeType;
                        }
                        retVal.InnerRule.ruleDescription.type = OV_EVENT_TYPE.ONBOARD_EVENT_SCENECHANGE;
                        break;
                    }
            }
            // The union is assigned even when no branch filled it, and its bytes are not written
            // into InnerRule here; that is left to UpdateInnerRule.
            retVal.DescriptionUnion = eventUnion;
            return retVal;
        }

        /// <summary>
        /// Copies the points in order, index for index, converting each double coordinate to float
        /// and recording the count in numPoints; for example, three points give numPoints 3 and
        /// entries 0 to 2, and an empty list gives numPoints 0 and writes nothing.
        /// </summary>
        private static OV_PolygonF_Class GetOVPolygon(List<Point> polygon)
        {
            OV_PolygonF_Class aoiPolyLines = new OV_PolygonF_Class() {numPoints = (uint) polygon.Count};
            for (int i = 0; i < polygon.Count; ++i)
            {
                Point point = polygon[i];
                OV_PointF ovPoint = new OV_PointF((float) point.X, (float) point.Y);
                aoiPolyLines.points[i] = ovPoint;
            }
            return aoiPolyLines;
        }

        public void UpdateInnerRule()
        {
            // Serializes the current union into the raw description bytes. Call it after every
            // change to DescriptionUnion, because no setter here does so.
            InnerRule.ruleDescription.description = DescriptionUnion.ToRawByte();
        }

        /// <summary>
        /// Compares name, enabled flag, GUID string, count flag, description, time range, unique
        /// ID, shape filter flag, view ID and view name in that order, and returns true at the
        /// first difference. The union, the size filters and EventText are not compared, so changes
        /// made only there give false.
        /// </summary>
        public bool HasChanges(VideoAnalysisRuleOV rule)
        {
            if (!rule.RuleNamePublic.Equals(RuleNamePublic))
            {
                return true;
            }
            if (rule.Enabled != Enabled)
            {
                return true;
            }
            if (!rule.GUIDString.Equals(GUIDString))
            {
                return true;
            }
            if (rule.IsCountEvent != IsCountEvent)
            {
                return true;
            }
            if (!rule.RuleDescriptionPublic.Equals(this.RuleDescriptionPublic))
            {
                return true;
            }
            if (rule.TimeRangeID != TimeRangeID)
            {
                return true;
            }
            if (rule.UniqueID != UniqueID)
            {
                return true;
            }
            if (rule.UseShapeDirectionFilter != UseShapeDirectionFilter)
            {
                return true;
            }
            if (rule.ViewID != ViewID)
            {
                return true;
            }
            if (!rule.ViewName.Equals(ViewName))
            {
                return true;
            }
            return false;
        }
    }
}
