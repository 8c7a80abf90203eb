/*
 * Turns an entity into a display name by trying five sources in order: a fixed table keyed by
 * entity id, a text resource found from the EntityID member name, a format table keyed by entity
 * type, a text resource found from the EntityType member name with a leading "Path" removed, and
 * finally the name passed in. The two tables are built per instance from resource strings. Only
 * the first hit is used, so an id entry overrides anything chosen by type.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.TextResources;
using System;

namespace SolneDor.BusinessLogic.LightweightEntities
{
    /// <summary>
    /// Gets and translate the external name (RecordingStream01 -> eg. german Aufnahmestrom01)
    /// </summary>
	public class LightweightEntityNameMapper
	{
        // ---------------------------------------------------------------------
        #region private members
        private const string ENTITY_NAME_PREFIX = "EntityName";

        /// <summary>
        /// Ids with a fixed resource text. A match here wins over every other rule and ignores
        /// entityName.
        /// </summary>
        private readonly Dictionary<long, string> _idMapper = 
            new Dictionary<long, string>
            {
                {(long) EntityID.EID_VERSION, OemResources.VersionName},
                {(long) EntityID.EID_PATH_USER, Resource1.EntityNameUsers},
                {(long) EntityID.EID_PATH_ALARMS, Resource1.EntityNameAlarms },
                {(long) EntityID.EID_PATH_EVENTS, Resource1.EntityNameEvents },
                {(long) EntityID.EID_PATH_EBUES, Resource1.EntityNameEbues },
                {(long) EntityID.EID_PATH_EMAILS, Resource1.EntityNameEmails },
                {(long) EntityID.EID_PATH_AUTH, Resource1.EntityNameAuth},
                {(long) EntityID.EID_PATH_LPR, Resource1.EntityNameExtensionsLPR},
                {(long) EntityID.EID_PATH_ENTITYNUMBER, Resource1.EntityNameEntityNumber },
                {(long) EntityID.EID_PATH_ENTITYLABELLIST, Resource1.EntityNameEntityLabelList },                
            };

        /// <summary>
        /// Values are format strings for String.Format, with entityName as {0}.
        /// VT_ENTITY_OBJECT_NAME passes the name through, the email action appends it after a
        /// space, and entries without {0} return the resource text alone. The blacklist and
        /// whitelist triggers share one text.
        /// </summary>
        private readonly Dictionary<EntityType, string> _typeMapper = 
            new Dictionary<EntityType, string>
            {
                {EntityType.VT_ENTITY_NUMBER, Resource1.EntityNameTimes},
                {EntityType.VT_ENTITY_OBJECT_NAME, "{0}"},
                {EntityType.VT_ALARM_CALENDAR_NAME, Resource1.EntityNameCalendar},
                {EntityType.VT_SYSTEM_NAME, Resource1.EntityNameSystem },
                {EntityType.VT_ACTION_STARTRECORDING_NAME, Resource1.EntityNameActionRecStart},
                {EntityType.VT_ACTION_STOPRECORDING_NAME, Resource1.EntityNameActionRecStop},
                {EntityType.VT_ACTION_STARTALERTREC_NAME, Resource1.EntityNameActionAlertRecStart},
                {EntityType.VT_ACTION_STOPALERTREC_NAME, Resource1.EntityNameActionAlertRecStop},
                {EntityType.VT_ACTION_EXPORTFTP_NAME, Resource1.EntityNameActionExportFtp},
                {EntityType.VT_ACTION_EBUESENDTCPMESSAGE_NAME, Resource1.EntityNameActionEbuesTcp},
                {EntityType.VT_ACTION_EMAILSENDTRIGGERED_NAME, Resource1.EntityNameActionEmail + " {0}"},
                {EntityType.VT_ACTION_LPRSTART_NAME, Resource1.EntityNameActionLPRStart},
                {EntityType.VT_TRIGGER_VA_BADSIGNAL_NAME, Resource1.EntityNameTriggerVABadSignal},
                {EntityType.VT_TRIGGER_VA_UNKNOWNVIEW_NAME, Resource1.EntityNameTriggerVAUnknownView},
                {EntityType.VT_TRIGGER_LPR_UNKNOWN_NAME, Resource1.EntityNameTriggerLicensePlateUnknown},
                {EntityType.VT_TRIGGER_LPR_WRONGLANE_NAME, Resource1.EntityNameTriggerLicensePlateWrongLane},
                {EntityType.VT_TRIGGER_LPR_WRONGTIME_NAME, Resource1.EntityNameTriggerLicensePlateWrongTime},
                {EntityType.VT_TRIGGER_LPR_BLACKLIST_NAME, Resource1.EntityNameTriggerLicensePlateList},
                {EntityType.VT_TRIGGER_LPR_WHITELIST_NAME, Resource1.EntityNameTriggerLicensePlateList},
                {EntityType.VT_ACTION_XYZE_TOUR_START_NAME, Resource1.EntityNameActionTourStart},
                {EntityType.VT_ACTION_XYZE_TOUR_STOP_NAME, Resource1.EntityNameActionTourStop},
                {EntityType.VT_ACTION_SPC_AREA_RESET_ALL_ALARMS_NAME, Resource1.SPC_Area_ResetAllAlarms},
                {EntityType.VT_ACTION_SPC_AREA_SET_NAME, Resource1.SPC_Area_Set}, 
                {EntityType.VT_ACTION_SPC_AREA_FORCE_SET_NAME, Resource1.SPC_Area_ForceSet }, 
                {EntityType.VT_ACTION_SPC_AREA_UNSET_NAME, Resource1.SPC_Area_Unset},
                {EntityType.VT_ACTION_SPC_RULE_INHIBIT_NAME, Resource1.SPC_Rule_Inhibit}, 
                {EntityType.VT_ACTION_SPC_RULE_ISOLATE_NAME, Resource1.SPC_Rule_Isolate},
                {EntityType.VT_ACTION_SPC_RULE_DEINHIBIT_NAME, Resource1.SPC_Rule_Deinhibit}, 
                {EntityType.VT_ACTION_SPC_RULE_DEISOLATE_NAME, Resource1.SPC_Rule_Deisolate}
            };
        #endregion

        //---------------------------------------------------------------------- 
        #region Public methods

        public string GetLocalizedName(EntityType entityType, long entityId, string entityName)
        {
            string value;
            // Example: an entityId equal to EntityID.EID_PATH_USER returns
            // Resource1.EntityNameUsers whatever the type or name.
            if (_idMapper.TryGetValue(entityId, out value))
            {
                return value;
            }

            // Enum.GetName returns null for an id with no EntityID member, and the null check then
            // skips this step.
            var id = Enum.GetName(typeof(EntityID), entityId);
            if ((id != null) && TextResourceHelper.TryGetValueForPrefixWithString(ENTITY_NAME_PREFIX, id, out value))
            {
                return value;
            }
            
            // Example: VT_ACTION_EMAILSENDTRIGGERED_NAME with the name "Ops" gives the email
            // action text followed by " Ops".
            if (_typeMapper.TryGetValue(entityType, out value))
            {
                return String.Format(value, entityName);
            }

            // For a value with no EntityType member, GetName returns null, CleanTypeName passes it
            // through, and the IsNullOrEmpty check skips to the fallback.
            var suffixForType = Enum.GetName(typeof(EntityType), entityType);
            suffixForType = CleanTypeName(suffixForType);
            if (!string.IsNullOrEmpty(suffixForType) && TextResourceHelper.TryGetValueForPrefixWithString(ENTITY_NAME_PREFIX, suffixForType, out value))
            {
                return value;
            }

            // Nothing matched, so the caller's own name is returned untranslated.
            return entityName;
        }

        /// <summary>
        /// Removes one leading "Path", e.g. "PathAlarms" becomes "Alarms". Names without it, null
        /// and empty are returned unchanged. StartsWith is case-sensitive here, so "path" is kept.
        /// </summary>
        private static string CleanTypeName(string suffixForType)
        {
            if (!string.IsNullOrEmpty(suffixForType))
            {
                if(suffixForType.StartsWith("Path"))
                {
                    suffixForType = suffixForType.Substring("Path".Length);
                }
            }
            return suffixForType;
        }
        #endregion
    }
}
