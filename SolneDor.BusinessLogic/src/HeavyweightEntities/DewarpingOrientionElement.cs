/*
 * Wraps a DewarpingOrientation value in a struct whose Name collapses the vendor-specific mount
 * orientations into four localized labels: ceiling, wall, floor and auto. The labels are read from
 * TextResources each time Name is called. ToString returns that label, so a list of these elements
 * prints readable text.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public struct DewarpingOrientionElement
    {
        public DewarpingOrientionElement(DewarpingOrientation dewarpingOrientation)
        {
            DewarpingOrientation = dewarpingOrientation;
        }

        public DewarpingOrientation DewarpingOrientation;

        public string Name
        {
            get
            {
                // Stays empty for any orientation not listed in the switch, so such a value shows
                // as a blank label rather than throwing.
                var result = "";
                switch (DewarpingOrientation)
                {
                    // Each vendor's ceiling value maps to one shared label, so the label alone
                    // does not tell vendors apart.
                    case DewarpingOrientation.GrandEyeCeiling:
                    case DewarpingOrientation.AxisCeiling:
                    case DewarpingOrientation.SamsungCeiling:
                    case DewarpingOrientation.VivotekCeiling:
                    case DewarpingOrientation.ImmerVisionCeiling:
                    case DewarpingOrientation.DLinkCeiling:
                    case DewarpingOrientation.Sentry360Ceiling:
                    case DewarpingOrientation.BoschCeiling:
                        result = TextResources.Resource1.VideoSource_Dewarping_Ceiling;
                        break;
                    case DewarpingOrientation.GrandEyeWall:
                    case DewarpingOrientation.AxisWall:
                    case DewarpingOrientation.SamsungWall:
                    case DewarpingOrientation.VivotekWall:
                    case DewarpingOrientation.DLinkWall:
                    case DewarpingOrientation.BoschWall:
                        result = TextResources.Resource1.VideoSource_Dewarping_Wall;
                        break;
                    // Table and ground mounts share the floor label with the floor mounts; for
                    // example ImmerVisionGround and GrandEyeTable both show the same text.
                    case DewarpingOrientation.GrandEyeTable:
                    case DewarpingOrientation.ImmerVisionGround:
                    case DewarpingOrientation.DLinkFloor:
                    case DewarpingOrientation.AxisGround:
                    case DewarpingOrientation.VivotekFloor:
                    case DewarpingOrientation.SamsungGround:
                    case DewarpingOrientation.Sentry360Floor:
                    case DewarpingOrientation.BoschGround:
                        result = TextResources.Resource1.VideoSource_Dewarping_Floor;
                        break;
                    // Only the GrandEye family has an automatic orientation with its own label.
                    case DewarpingOrientation.GrandEyeAuto:
                        result = TextResources.Resource1.VideoSource_Dewarping_Auto;
                        break;
                }
                return result;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
