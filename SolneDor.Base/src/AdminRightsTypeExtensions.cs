/*
 * Links each fine-grained RightType to the admin area it belongs to, and lists the admin areas
 * that count as real areas. The private static dictionary is filled once when the type is
 * initialized and, in this code, is only read afterwards, by TryGetValue.
 * GetCorrespontingAdminRightsType is an extension method, so callers write
 * rightType.GetCorrespontingAdminRightsType(). AllAdminRights does not use the table; it
 * enumerates the AdminRightsType enum itself. No call order is needed between the two members.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
    /// <summary>
    /// Connects fine-grained RightType values to the admin area they belong to.
    /// </summary>
    public static class AdminRightsTypeExtensions
    {
        /// <summary>
        /// Builds a fresh list on every call containing every enum value except BRANCH and NONE, so
        /// callers may change it freely.
        /// </summary>
        public static List<AdminRightsType> AllAdminRights
        {
            get
            {
                // Enum.GetValues returns an Array ordered by the members' underlying values, so
                // Cast is needed before ToList, and the list follows the enum's numeric order
                // rather than the table's order.
                List<AdminRightsType> adminRights = System.Enum.GetValues(typeof(AdminRightsType)).Cast<AdminRightsType>().ToList();
                // List.Remove deletes only the first matching entry; if the member is not present
                // it returns false and the list is left as it was, so these two lines never throw.
                adminRights.Remove(AdminRightsType.BRANCH);
                adminRights.Remove(AdminRightsType.NONE);
                // For example, an enum of 20 distinct members, two of them BRANCH and NONE, gives
                // 18 entries here.
                return adminRights;
            }
        }


        /// <summary>
        /// Each area's Create, Configure and SeeConfiguration rights all map to the same admin
        /// area; a RightType missing from this table resolves to NONE.
        /// </summary>
        private static readonly Dictionary<RightType, AdminRightsType> RightTypeToAdminRightTypeMapping =
            new Dictionary<RightType, AdminRightsType>
            {
                {RightType.VideoCreate, AdminRightsType.CAMERAS},
                {RightType.VideoConfigure, AdminRightsType.CAMERAS},
                {RightType.VideoSeeConfiguration, AdminRightsType.CAMERAS},

                {RightType.TimePatternCreate, AdminRightsType.TIME_MANAGEMENT},
                {RightType.TimePatternConfigure, AdminRightsType.TIME_MANAGEMENT},
                {RightType.TimePatternSeeConfiguration, AdminRightsType.TIME_MANAGEMENT},

                {RightType.CompanyCalendarCreate, AdminRightsType.COMPANY_CALENDAR},
                {RightType.CompanyCalendarConfigure, AdminRightsType.COMPANY_CALENDAR},
                {RightType.CompanyCalendarSeeConfiguration, AdminRightsType.COMPANY_CALENDAR},

                {RightType.MapCreate, AdminRightsType.MAPS},
                {RightType.MapConfigure, AdminRightsType.MAPS},
                {RightType.MapSeeConfiguration, AdminRightsType.MAPS},

                {RightType.VideowallCreate, AdminRightsType.VIDEO_WALLS},
                {RightType.VideowallConfigure, AdminRightsType.VIDEO_WALLS},
                {RightType.VideowallSeeConfiguration, AdminRightsType.VIDEO_WALLS},

                {RightType.LayerCreate, AdminRightsType.LAYERS},
                {RightType.LayerConfigure, AdminRightsType.LAYERS},
                {RightType.LayerSeeConfiguration, AdminRightsType.LAYERS},

                {RightType.WebsiteCreate, AdminRightsType.WEBSITES},
                {RightType.WebsiteConfigure, AdminRightsType.WEBSITES},
                {RightType.WebsiteSeeConfiguration, AdminRightsType.WEBSITES},

                {RightType.OtherHardwareCreate, AdminRightsType.OTHER_HARDWARE},
                {RightType.OtherHardwareConfigure, AdminRightsType.OTHER_HARDWARE},
                {RightType.OtherHardwareSeeConfiguration, AdminRightsType.OTHER_HARDWARE},

                {RightType.LPRCreate, AdminRightsType.LPR},
                {RightType.LPRConfigure, AdminRightsType.LPR},
                {RightType.LPRSeeConfiguration, AdminRightsType.LPR},

                {RightType.ButtonCreate, AdminRightsType.BUTTONS},
                {RightType.ButtonConfigure, AdminRightsType.BUTTONS},
                {RightType.ButtonSeeConfiguration, AdminRightsType.BUTTONS},

                {RightType.AlarmCreate, AdminRightsType.ALARMS},
                {RightType.AlarmConfigure, AdminRightsType.ALARMS},
                {RightType.AlarmSeeConfiguration, AdminRightsType.ALARMS},

                {RightType.PatrolCreate, AdminRightsType.PATROLS},
                {RightType.PatrolConfigure, AdminRightsType.PATROLS},
                {RightType.PatrolSeeConfiguration, AdminRightsType.PATROLS},

                {RightType.SequenceCreate, AdminRightsType.SEQUENCES},
                {RightType.SequenceConfigure, AdminRightsType.SEQUENCES},
                {RightType.SequenceSeeConfiguration, AdminRightsType.SEQUENCES},

                {RightType.UserCreate, AdminRightsType.USERS},
                {RightType.UserConfigure, AdminRightsType.USERS},
                {RightType.UserSeeConfiguration, AdminRightsType.USERS},

                {RightType.SystemCreate,  AdminRightsType.SYSTEM},
                {RightType.SystemConfigure,  AdminRightsType.SYSTEM},
                {RightType.SystemSeeConfiguration,  AdminRightsType.SYSTEM},

                {RightType.ServerCreate, AdminRightsType.SERVER},
                {RightType.ServerConfigure, AdminRightsType.SERVER},
                {RightType.ServerSeeConfiguration, AdminRightsType.SERVER},

                {RightType.EventInterfaceCreate, AdminRightsType.EVENT_INTERFACES},
                {RightType.EventInterfaceConfigure, AdminRightsType.EVENT_INTERFACES},
                {RightType.EventInterfaceSeeConfiguration, AdminRightsType.EVENT_INTERFACES},
            };

        /// <summary>
        /// Unmapped rights return AdminRightsType.NONE rather than throwing, so a new RightType
        /// must be added above to be tied to an area.
        /// </summary>
        public static AdminRightsType GetCorrespontingAdminRightsType(this RightType rightType)
        {
            // One hash lookup does both the existence check and the fetch; the out value is only
            // used when TryGetValue returns true, for example RightType.MapConfigure yields MAPS.
            if (RightTypeToAdminRightTypeMapping.TryGetValue(rightType, out AdminRightsType adminRightsType))
            {
                return adminRightsType;
            }
            // NONE is also removed from AllAdminRights, so an unmapped right resolves to a value
            // that never appears in that list, and a check against that list treats the right as
            // belonging to no area.
            return AdminRightsType.NONE;
        }
    }
}
