using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Singleton containing the entity tree sort index.
    /// </summary>
    public class EntityTreeSortIndex
    {
        /// <summary>
        /// The singleton instance
        /// </summary>
        public static readonly EntityTreeSortIndex Instance = new EntityTreeSortIndex();

        /// <summary>
        /// Entrytypes of higher portance that don't differ between subtypes.
        /// Priority is expressed by the entry index: The lower tzhe index the higher the priority.
        /// </summary>
        private static readonly EntityType[] PriorityList = {
            EntityType.Room,
            EntityType.VideoCamera,
            EntityType.LicensePlateCamera,
            EntityType.PublicAddressInput,
            EntityType.Microphone,
            EntityType.IPSpeaker
        };

        /// <summary>
        /// Entrytypes that are more important than triggers.
        /// </summary>
        private static readonly EntityType[] ActionList = {
            EntityType.Monitor,
            EntityType.MonitorGroup,
            EntityType.Layout,
            EntityType.Pane,
            EntityType.Wall,
            EntityType.Horn,
            EntityType.Light,
            EntityType.GPS,
            EntityType.DigitalOutputLow,
            EntityType.DigitalOutputHigh,
            EntityType.CctvCommand,
            EntityType.ForwardBasedOnAlarmSource_NoActiveConfig,
            EntityType.ForwardBasedOnAlarmSource_ConfigOne,
            EntityType.ForwardBasedOnLogicalTreeLocation_NoActiveConfig,
            EntityType.ForwardBasedOnLogicalTreeLocation_ConfigOne,
            EntityType.EmailSimple,
            EntityType.EmailAlarmAdvisor,
            EntityType.EmailImage,
            EntityType.VideoAnalyticsOutput,
            EntityType.LicensePlateListEntry,
            EntityType.PalmaPopup,
            EntityType.PalmaGuardTourAlarm,
            EntityType.PalmaMaskingSwitch,
            EntityType.PalmaPage,
            EntityType.PalmaBlink,
            EntityType.SwitchPTZPreset,
            EntityType.SwitchViewQuality,
            EntityType.TriggerActionsAlarm,
            EntityType.SNMPTrap,
            EntityType.GetSnapshot,
            EntityType.LicensePlateListActionAdd,
            EntityType.LicensePlateListActionRemove,
            EntityType.RunCommand,
            EntityType.ParticipantAction,
            EntityType.TwilioVoiceCall,
            EntityType.TwilioSmsMms,
            EntityType.AccessControl_ExecuteRule,
            EntityType.PublicAddressGroupAction,
            EntityType.Object,
            EntityType.HttpRequest,
            EntityType.SnapshotToS3,
            EntityType.Workspace_ActiveWindow_Actions,
            EntityType.Workspace_AllWindows_Actions
        };

        /// <summary>
        /// Entrytypes that are of less importance
        /// </summary>
        private static readonly EntityType[] TriggerList = {
            EntityType.ExternalInput,
            EntityType.Schedule,
            EntityType.MotionDetection_Event,
            EntityType.MotionDetection_Timeout,
            EntityType.ManualTrigger,
            EntityType.User,
            EntityType.UserGroup,
            EntityType.HelpPage,
            EntityType.PalmaCrowdCounting,
            EntityType.PalmaStopLost,
            EntityType.FcsLightBarrierTrigger,
            EntityType.ParkingSpaceOccupiedTrigger,
            EntityType.PalmaWrongWay,
            EntityType.FcsBarrierV2,
            EntityType.DomeTriggerPatternDetection,
            EntityType.ServiceFailed,
            EntityType.SupervisionTrigger,
            EntityType.DiskFull,
            EntityType.TimeView,
            EntityType.TimeViewGroup,
            EntityType.FireAlarmTrigger,
            EntityType.Chat,
            EntityType.Loudspeaker,
            EntityType.Microphone_BOSCH_P901,
            EntityType.AlarmKeys,
            EntityType.TwilioPhoneline,
            EntityType.CMS,
            EntityType.HintApp,
            EntityType.FCS_BarrierBuzzer,
            EntityType.FCS_OverheadDetector,
            EntityType.HintMessages,
            EntityType.SendViewerChatMessage,
            EntityType.ExternalMobileController,
            EntityType.LicensePlateListTrigger,
            EntityType.UnusualBehaviourTrigger,
            EntityType.MandatoryTags,
            EntityType.Tag,
            EntityType.BoschAlarmZoneTrigger,
            EntityType.TagCategory,
            EntityType.EventOnDevice,
            EntityType.EventInTime
        };

        /// <summary>
        /// Caches the calculated values for each single entity type.
        /// </summary>
        private readonly Dictionary<EntityType, int> _cache;

        /// <summary>
        /// Lock to control read and write operations to the cache.
        /// </summary>
        private readonly object _cacheLock;

        /// <summary>
        /// Private constructor, because this method is a singleton.
        /// </summary>
        private EntityTreeSortIndex()
        {
            _cache = new Dictionary<EntityType, int>();
            _cacheLock = new object();
        }

        /// <summary>
        /// Returns the entity tree sort index, which can be used to sort the entites.
        /// </summary>
        /// <param name="entity">The lightweight entity.</param>
        /// <returns>The sort index.</returns>
        public int GetTreeSortIndex(ILightweightEntity entity)
        {
            int index;

            lock (_cacheLock)
            {
                // The index is cached per entity type, so the first entity seen of a type fixes
                // the value for every later entity of that type.
                if (_cache.TryGetValue(entity.Type, out index))
                {
                    return index;
                }

                index = CalculateIndex(entity);
                _cache.Add(entity.Type, index);
            }

            return index;
        }

        /// <summary>
        /// calulates the entity tree sort index by searching entity types in different lists.
        /// The index relates to the list and its items.
        /// </summary>
        /// <param name="entity">The lightweight entity.</param>
        /// <returns>The sort index, or -1 if the type is in none of the lists.</returns>
        private int CalculateIndex(ILightweightEntity entity)
        {
            // Priority entries also match subtypes; the action and trigger lists need an exact
            // type match.
            int index = PriorityList.ToList().FindIndex(entity.IsEqualOrSubtypeOf);
            if (index >= 0)
            {
                return index;
            }

            index = ActionList.ToList().FindIndex(e => e == entity.Type);
            if (index >= 0)
            {
                // Indices form one range: priority first, then actions offset by the priority
                // count, then triggers after both. Example: the first action gets 6, the first
                // trigger 6 + 43 = 49.
                return PriorityList.Length + index;
            }

            index = TriggerList.ToList().FindIndex(e => e == entity.Type);
            if (index >= 0)
            {
                return PriorityList.Length + ActionList.Length + index;
            }

            // Unlisted types get -1, which sorts before every listed type when sorting ascending.
            return -1;
        }
    }
}
