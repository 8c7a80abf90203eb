/*
 * Groups the administrative rights by kind and offers lookups on RightType. Each area has a
 * Create, a Configure and a SeeConfiguration right. AdminRights holds all 51 of them, and each one
 * appears in exactly one of the three 17-entry category lists that the Is...AdminRight methods
 * search. Index and String give a right's number and its localized label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
    public static class RightTypeExtensions
    {
        /// <summary>
        /// Must stay in step with the three category lists. A new area needs its three rights here
        /// and one in each list, or the full admin set and the category checks disagree.
        /// </summary>
        public static readonly List<RightType> AdminRights = new List<RightType>
        {
            RightType.SystemCreate, RightType.SystemConfigure,
            RightType.SystemSeeConfiguration, RightType.ServerCreate,
            RightType.ServerConfigure, RightType.ServerSeeConfiguration,
            RightType.UserCreate, RightType.UserConfigure, RightType.UserSeeConfiguration,
            RightType.VideoCreate, RightType.VideoConfigure, RightType.VideoSeeConfiguration,
            RightType.OtherHardwareCreate, RightType.OtherHardwareConfigure,
            RightType.OtherHardwareSeeConfiguration, RightType.EventInterfaceCreate,
            RightType.EventInterfaceConfigure, RightType.EventInterfaceSeeConfiguration,
            RightType.LPRCreate, RightType.LPRConfigure, RightType.LPRSeeConfiguration,
            RightType.TimePatternCreate, RightType.TimePatternConfigure,
            RightType.TimePatternSeeConfiguration, RightType.CompanyCalendarCreate,
            RightType.CompanyCalendarConfigure, RightType.CompanyCalendarSeeConfiguration,
            RightType.MapCreate, RightType.MapConfigure, RightType.MapSeeConfiguration,
            RightType.VideowallCreate, RightType.VideowallConfigure, RightType.VideowallSeeConfiguration,
            RightType.LayerCreate, RightType.LayerConfigure, RightType.LayerSeeConfiguration,
            RightType.ButtonCreate, RightType.ButtonConfigure, RightType.ButtonSeeConfiguration,
            RightType.AlarmCreate, RightType.AlarmConfigure, RightType.AlarmSeeConfiguration,
            RightType.PatrolCreate, RightType.PatrolConfigure, RightType.PatrolSeeConfiguration,
            RightType.SequenceCreate, RightType.SequenceConfigure, RightType.SequenceSeeConfiguration,
            RightType.WebsiteCreate, RightType.WebsiteConfigure, RightType.WebsiteSeeConfiguration
        };

        /// <summary>
        /// Any RightType missing from this list makes IsCreateAdminRight return false.
        /// </summary>
        public static readonly List<RightType> CreationAdminRights = new List<RightType>
        {
            RightType.SystemCreate, RightType.ServerCreate, RightType.UserCreate, RightType.VideoCreate,
            RightType.OtherHardwareCreate, RightType.EventInterfaceCreate, RightType.LPRCreate, RightType.TimePatternCreate,
            RightType.CompanyCalendarCreate, RightType.MapCreate, RightType.VideowallCreate, RightType.LayerCreate,
            RightType.ButtonCreate, RightType.AlarmCreate, RightType.PatrolCreate, RightType.SequenceCreate, RightType.WebsiteCreate
        };

        /// <summary>
        /// Holds the Configure right of each of the same 17 areas, for IsConfigurationAdminRight.
        /// </summary>
        public static readonly List<RightType> ConfigurationAdminRights = new List<RightType>
        {
            RightType.SystemConfigure, RightType.ServerConfigure, RightType.UserConfigure,
            RightType.VideoConfigure, RightType.OtherHardwareConfigure, RightType.EventInterfaceConfigure,
            RightType.LPRConfigure, RightType.TimePatternConfigure, RightType.CompanyCalendarConfigure,
            RightType.MapConfigure, RightType.VideowallConfigure, RightType.LayerConfigure, RightType.ButtonConfigure,
            RightType.AlarmConfigure, RightType.PatrolConfigure, RightType.SequenceConfigure, RightType.WebsiteConfigure
        };

        /// <summary>
        /// Holds the SeeConfiguration right of each of the same 17 areas, for IsViewingAdminRight.
        /// </summary>
        public static readonly List<RightType> ViewingAdminRights = new List<RightType>
        {
            RightType.SystemSeeConfiguration, RightType.ServerSeeConfiguration, RightType.UserSeeConfiguration,
            RightType.VideoSeeConfiguration, RightType.OtherHardwareSeeConfiguration,
            RightType.EventInterfaceSeeConfiguration, RightType.LPRSeeConfiguration,
            RightType.TimePatternSeeConfiguration, RightType.CompanyCalendarSeeConfiguration,
            RightType.MapSeeConfiguration, RightType.VideowallSeeConfiguration, RightType.LayerSeeConfiguration,
            RightType.ButtonSeeConfiguration, RightType.AlarmSeeConfiguration, RightType.PatrolSeeConfiguration,
            RightType.SequenceSeeConfiguration, RightType.WebsiteSeeConfiguration
        };

        /// <summary>
        /// A linear Contains over 17 entries, so the cost is small and fixed.
        /// </summary>
        public static bool IsCreateAdminRight(this RightType type)
        {
            return CreationAdminRights.Contains(type);
        }

        public static bool IsConfigurationAdminRight(this RightType type)
        {
            return ConfigurationAdminRights.Contains(type);
        }

        public static bool IsViewingAdminRight(this RightType type)
        {
            return ViewingAdminRights.Contains(type);
        }

        /// <summary>The right's place when rights are listed: its number.</summary>
        public static int Index(this RightType type)
        {
            // Follows the enum's numeric values, so reordering or renumbering RightType shifts
            // these indexes.
            return (int)type;
        }

        /// <summary>The right's display name (its user-rights text), else its name.</summary>
        public static string String(this RightType type)
        {
            // Looks up "Configuration_UserRights_" plus the member name in the current UI culture,
            // e.g. MapCreate uses "Configuration_UserRights_MapCreate". GetString returns null for
            // a missing key, so a member without a resource shows its raw name.
            return SolneDor.TextResources.Resource1.ResourceManager.GetString("Configuration_UserRights_" + type) ?? type.ToString();
        }
    }
}
