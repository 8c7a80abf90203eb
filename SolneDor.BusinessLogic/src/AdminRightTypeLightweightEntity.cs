/*
 * Builds lightweight entities that stand for admin-right categories in configuration. Create maps
 * each AdminRightsType to a localized resource name and a media id. It wraps them in an entity of
 * type Bookmark that is enabled, has status 0 and an empty last base argument, and records the
 * category in AdminRightCategory.
 */
using SolneDor.Base;
using SolneDor.TextResources;


namespace SolneDor.BusinessLogic
{
    public class AdminRightTypeLightweightEntity : LightweightEntity
    {
        /// <summary>
        /// Create sets this to the type it was given.
        /// </summary>
        public AdminRightsType AdminRightCategory;
        /// <summary>
        /// Create does not set this, so it stays 0 unless a caller assigns it.
        /// </summary>
        public int SortIndex;

        public static AdminRightTypeLightweightEntity Create(System.Guid installationID, long id, AdminRightsType type)
        {
            // A type that no case handles keeps these defaults: an empty name and media id -1.
            var name = string.Empty;
            var mediaId = -1L;

            switch (type)
            {
                case AdminRightsType.System:
                    name = Resource1.Configuration_AdminRights_System;
                    mediaId = 105;
                    break;
                case AdminRightsType.Server:
                    name = Resource1.Configuration_AdminRights_Server;
                    mediaId = 108;
                    break;
                case AdminRightsType.Users:
                    name = Resource1.Configuration_AdminRights_Users;
                    mediaId = 18;
                    break;
                case AdminRightsType.Cameras:
                    name = Resource1.Configuration_AdminRights_Cameras;
                    mediaId = 54;
                    break;
                case AdminRightsType.OtherHardware:
                    name = Resource1.Configuration_AdminRights_OtherHardware;
                    mediaId = 101;
                    break;
                case AdminRightsType.EventInterface:
                    name = Resource1.Configuration_AdminRights_EventInterface;
                    mediaId = 10028;
                    break;
                case AdminRightsType.LPR:
                    name = Resource1.Configuration_AdminRights_LPR;
                    mediaId = 10005;
                    break;
                case AdminRightsType.TimeManagement:
                    name = Resource1.Configuration_AdminRights_TimeManagement;
                    mediaId = 19;
                    break;
                case AdminRightsType.CompanyCalendar:
                    name = Resource1.Configuration_AdminRights_CompanyCalendar;
                    mediaId = 1051;
                    break;
                case AdminRightsType.Maps:
                    name = Resource1.Configuration_AdminRights_Maps;
                    mediaId = 28;
                    break;
                case AdminRightsType.VideoWalls:
                    name = Resource1.Configuration_AdminRights_VideoWalls;
                    mediaId = 10043;
                    break;
                case AdminRightsType.Layers:
                    name = Resource1.Configuration_AdminRights_Layers;
                    mediaId = 36;
                    break;
                case AdminRightsType.Buttons:
                    // This is the only case whose name depends on a runtime setting: when
                    // OemResources.IsOnSSIVersion is true, the Triggers text is used instead of
                    // the Buttons text.
                    name = OemResources.IsOnSSIVersion ? Resource1.Configuration_AdminRights_Triggers : Resource1.Configuration_AdminRights_Buttons;
                    mediaId = 30;
                    break;
                case AdminRightsType.Alarms:
                    name = Resource1.Configuration_AdminRights_Alarms;
                    mediaId = 5;
                    break;
                case AdminRightsType.Patrols:
                    name = Resource1.Configuration_AdminRights_Patrols;
                    mediaId = 31;
                    break;
                case AdminRightsType.Sequences:
                    name = Resource1.Configuration_AdminRights_Sequences;
                    mediaId = 10037;
                    break;
                case AdminRightsType.Websites:
                    name = Resource1.Configuration_AdminRights_Websites;
                    mediaId = 112;
                    break;
            }

            // Every category gets EntityType.Bookmark whatever its right type. The category itself
            // lives only in AdminRightCategory.
            return new AdminRightTypeLightweightEntity(installationID, id, name, EntityType.Bookmark, mediaId, true, 0)
            {
                AdminRightCategory = type
            };
        }

        public AdminRightTypeLightweightEntity(System.Guid installationID, long id, string name, EntityType type, long mediaID, bool enabled, int status)
            : base(installationID, id, name, type, mediaID, enabled, status, "")
        {
        }
    }
}
