/*
 * Orders entities for display through a fixed cascade of comparison rules, each returning only
 * when it can tell the two apart. Heavyweight entities are first resolved to their lightweight
 * form through their installation's entity agent, so every path ends in the static lightweight
 * Compare. The cascade checks nulls and identity, then enabled state when a media-source trigger
 * is involved, then branch groups, branches, several type priority lists, event media IDs and
 * action and trigger priorities. It falls back to logical index and natural name order, swapping
 * those two when sorting flat or when both types are name-sorted. The static priority lists are
 * filled once by the static constructor and then only read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.Controls
{
	/// <summary>
	/// Holds the requesting entity and the flat flag so one instance can be handed to any sort API
	/// that takes an IComparer for either entity form.
	/// </summary>
	public class EntityComparer : IComparer<HeavyweightEntity>, IComparer<ILightweightEntity>
	{
		/// <summary>
		/// When sortRequestingEntity equals this ID, channel groups keep their own logical index
		/// instead of taking the smallest index of their video source children.
		/// </summary>
		private const long VideoStorageEntityId = 101;

		/// <summary>
		/// ID of the entity whose children are being ordered; only the logical-index rule reads it,
		/// and -1 means no particular requester.
		/// </summary>
		public long SortRequestingEntity { get; private set; }
		public bool IsFlat { get; private set; }

		public EntityComparer(long sortRequestingEntity, bool isFlat)
		{
			SortRequestingEntity = sortRequestingEntity;
			IsFlat = isFlat;
		}

		/// <summary>
		/// Both instance overloads forward to the static versions with the stored requester and
		/// flat flag.
		/// </summary>
		public int Compare(HeavyweightEntity entity1H, HeavyweightEntity entity2H)
		{
			return Compare(entity1H, entity2H, SortRequestingEntity, IsFlat);
		}

		public int Compare(ILightweightEntity entity1L, ILightweightEntity entity2L)
		{
			return Compare(entity1L, entity2L, SortRequestingEntity, IsFlat);
		}

		/// <summary>
		/// Costs two repository lookups per comparison, one per entity, each through the
		/// installation named by that entity's InstallationID; a null lookup result is then ordered
		/// by the null rules of the lightweight overload.
		/// </summary>
		public static int Compare(HeavyweightEntity entity1H, HeavyweightEntity entity2H, long sortRequestingEntity, bool isFlat = false)
		{
			var entity1L = ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(entity1H.InstallationID).EntityAgent).GetLightweightEntity(entity1H.ID);
			var entity2L = ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(entity2H.InstallationID).EntityAgent).GetLightweightEntity(entity2H.ID);
			return Compare((ILightweightEntity)entity1L, (ILightweightEntity)entity2L, sortRequestingEntity, isFlat);
		}

		/// <summary>
		/// Passes -1 as the requester, so channel groups use all their video source children and no
		/// sibling video sources are compared by ID.
		/// </summary>
		public static int Compare(ILightweightEntity entity1L, ILightweightEntity entity2L, bool isFlat)
		{
			return Compare(entity1L, entity2L, -1, isFlat);
		}

		/// <summary>
		/// Each rule returns 0 when it cannot separate the pair, and only then is the next rule
		/// consulted, so the order of the steps below is itself the sort specification.
		/// </summary>
		public static int Compare(ILightweightEntity entity1L, ILightweightEntity entity2L, long sortRequestingEntity, bool isFlat = false)
		{
			// Null sorts before any entity; two nulls are equal.
			if ((entity1L == null) && (entity2L == null)) { return 0; }
			if (entity1L == null) { return -1; }
			if (entity2L == null) { return 1; }

			//has to be first, so that the MediaSourceTrigger
			//enabled sorting works
			if (entity1L.InstallationID.Equals(entity2L.InstallationID) && (entity1L.ID == entity2L.ID)) { return 0; }

			// Only when at least one side is a media-source trigger, enabled entities come before
			// disabled ones ahead of every type rule.
			if ((entity1L.Type == EntityType.TRIGGER_MEDIASOURCE) || (entity2L.Type == EntityType.TRIGGER_MEDIASOURCE))
			{
				int comparedEnabled = CompareEnabled(entity1L, entity2L);
				if (comparedEnabled != 0) { return comparedEnabled; }
			}

			// Entities of exactly the branch-group type come before all others, then those of
			// exactly the branch type.
			int comparedBranchGroups = CompareBranchGroups(entity1L, entity2L);
			if (comparedBranchGroups != 0) { return comparedBranchGroups; }

			int comparedBranches = CompareBranches(entity1L, entity2L);
			if (comparedBranches != 0) { return comparedBranches; }

			//has to be before priority lists, because root folders are in priority list
			int comparedSpecialFolders = CompareByPriorityList(EntityTypeLists.SpecialFolders, entity1L, entity2L);
			if (comparedSpecialFolders != 0) { return comparedSpecialFolders; }

			// Each list is checked only when the types differ; an entity matching an earlier entry
			// of the list precedes one matching a later entry or none at all.
			int comparedSystem = CompareByPriorityList(EntityTypeLists.System, entity1L, entity2L);
			if (comparedSystem != 0) { return comparedSystem; }

			int comparedServer = CompareByPriorityList(EntityTypeLists.Server, entity1L, entity2L);
			if (comparedServer != 0) { return comparedServer; }

			int comparedProfile = CompareByPriorityList(EntityTypeLists.Profile, entity1L, entity2L);
			if (comparedProfile != 0) { return comparedProfile; }

			int comparedOtherHardware = CompareByPriorityList(EntityTypeLists.OtherHardware, entity1L, entity2L);
			if (comparedOtherHardware != 0) { return comparedOtherHardware; }
			
			// Compare the alarms by media id. The countdown sorting model will display the smaller alarms
			// prior to the larger alarms' actions and videosources.
			// The mediaID corresponds to the storing order of the events. 
			// We are also allowed to compare the mediaID of the events across all installations, as long as only one installation is concerned
			// (technically the problem doesn't exist, but be aware of it).
			int comparedAlarms = CompareAlarms(entity1L, entity2L);
			// Only non-zero when both are events, so mixed pairs fall through to the action and
			// trigger rules.
			if (comparedAlarms != 0) { return comparedAlarms; }
			
			int comparedAction = CompareActions(entity1L, entity2L);
			if (comparedAction != 0) { return comparedAction; }

			int comparedTrigger = CompareTriggers(entity1L, entity2L);
			if (comparedTrigger != 0) { return comparedTrigger; }

			// The last two rules are kept as delegates so their order can be swapped without
			// duplicating the code.
			Func<ILightweightEntity, ILightweightEntity, int> compareByName = CompareByName;
			Func<ILightweightEntity, ILightweightEntity, int> compareByLogicalIndex = (entity1, entity2) => CompareByLogicalIndex(sortRequestingEntity, entity1, entity2);

			Func<ILightweightEntity, ILightweightEntity, int> firstCompareFunc = compareByLogicalIndex;
			Func<ILightweightEntity, ILightweightEntity, int> secondCompareFunc = compareByName;
			// Flat sorting, or both types being listed in SortByNamesPriorityList, puts the name
			// first and the logical index second; otherwise the logical index decides first.
			if (isFlat || (SortByNamesPriorityList.Contains(entity1L.Type) && SortByNamesPriorityList.Contains(entity2L.Type)))
			{
				firstCompareFunc = compareByName;
				secondCompareFunc = compareByLogicalIndex;
			}

			int comparedFirstCompare = firstCompareFunc(entity1L, entity2L);
			if (comparedFirstCompare != 0) { return comparedFirstCompare; }

			int comparedSecondCompare = secondCompareFunc(entity1L, entity2L);
			if (comparedSecondCompare != 0) { return comparedSecondCompare; }

			// Reached only when every rule ties, for example two entities of the same type with
			// the same logical index and the same localized name.
			return 0;

		}

		/// <summary>
		/// Uses NatCompare on the localized names, so order follows the displayed text.
		/// </summary>
		private static int CompareByName(ILightweightEntity entity1, ILightweightEntity entity2)
		{
			return NatCompare.Compare(entity1.LocalizedName, entity2.LocalizedName);
		}

		/// <summary>
		/// Negative result puts entity1 first: logical indices 3 and 7 give 3 - 7 = -4.
		/// </summary>
		private static int CompareByLogicalIndex(long sortRequestingEntity, ILightweightEntity entity1, ILightweightEntity entity2)
		{
			long entity1Index = entity1.LogicalIndex;
			long entity2Index = entity2.LogicalIndex;
			// A channel group is positioned by the smallest logical index among its video source
			// children, unless the requester is VideoStorageEntityId.
			if (entity1.IsEqualOrSubtypeOf(EntityType.CHANNEL_GROUP) && sortRequestingEntity != VideoStorageEntityId)
			{
				entity1Index = GetMinVideoSourceLogicalIndexOfVideoServer(sortRequestingEntity, entity1);
			}
			if (entity2.IsEqualOrSubtypeOf(EntityType.CHANNEL_GROUP) && sortRequestingEntity != VideoStorageEntityId)
			{
				entity2Index = GetMinVideoSourceLogicalIndexOfVideoServer(sortRequestingEntity, entity2);
			}

			// Two distinct video sources that sit physically directly under the requesting entity
			// are ordered by their IDs instead of their logical indices.
			if (entity1.IsEqualOrSubtypeOf(EntityType.VIDEOSOURCE) && 
				entity2.IsEqualOrSubtypeOf(EntityType.VIDEOSOURCE) && 
				entity1.ID != entity2.ID &&
				entity1.PhysicalParentID == entity2.PhysicalParentID &&
				entity1.PhysicalParentID == sortRequestingEntity &&
				entity2.PhysicalParentID == sortRequestingEntity)
			{
				entity1Index = entity1.ID;
				entity2Index = entity2.ID;
			}

			return (int)(entity1Index - entity2Index);
		}

		/// <summary>
		/// Returns the smallest LogicalIndex among the physical children that are video sources,
		/// and with a requester other than -1 only those whose logical parent is the requester;
		/// with none it falls back to the entity's own LogicalIndex. Children with indices 4, 2 and
		/// 9 give 2.
		/// </summary>
		private static int GetMinVideoSourceLogicalIndexOfVideoServer(long sortRequestingEntity, ILightweightEntity entity)
		{
			IEnumerable<ILightweightEntity> children = entity.GetPhysicalChildrenInterfaces();
            // Reuses the result if it is already an array, otherwise materialises it once so Any
            // and ToList do not enumerate the children twice.
            IEnumerable<ILightweightEntity> collection = children as ILightweightEntity[] ?? children.ToArray();
            if (!collection.Any())
			{
				return entity.LogicalIndex;
			}

			// Matches by subtype, so anything deriving from VIDEOSOURCE counts.
			List<ILightweightEntity> videoSourceChildren = collection.ToList().FindAll(e => e.IsEqualOrSubtypeOf(EntityType.VIDEOSOURCE) && (sortRequestingEntity == -1 || e.LogicalParentID == sortRequestingEntity));
			if (videoSourceChildren.Count == 0)
			{
				return entity.LogicalIndex;
			}

			List<int> videoSourceChildIndices = videoSourceChildren.ConvertAll(e => e.LogicalIndex);
			if (videoSourceChildIndices.Count == 0)
			{
				return entity.LogicalIndex;
			}

			return videoSourceChildIndices.Min();
		}

		/// <summary>
		/// The first list entry that either entity matches (including by subtype) decides: both
		/// matching it ties, otherwise the matching one comes first. Same types, or neither
		/// matching any entry, return 0.
		/// </summary>
		private static int CompareByPriorityList(IEnumerable<EntityType> priorityList, ILightweightEntity entity1, ILightweightEntity entity2)
		{
			if (entity1.Type != entity2.Type)
			{
				List<EntityType> validPriorityList = priorityList.ToList();
				for (int priorityIndex = 0; priorityIndex < validPriorityList.Count(); priorityIndex++)
				{
					bool isEntity1EqualOrSubtypeOfPriority = entity1.IsEqualOrSubtypeOf(validPriorityList.ElementAt(priorityIndex));
					bool isEntity2EqualOrSubtypeOfPriority = entity2.IsEqualOrSubtypeOf(validPriorityList.ElementAt(priorityIndex));
					if (isEntity1EqualOrSubtypeOfPriority && isEntity2EqualOrSubtypeOfPriority) { return 0; }
					if (isEntity1EqualOrSubtypeOfPriority) { return -1; }
					if (isEntity2EqualOrSubtypeOfPriority) { return 1; }
				}
			}
			return 0;
		}

		
		/// <summary>
		/// Enabled sorts before disabled; equal states tie.
		/// </summary>
		private static int CompareEnabled(ILightweightEntity entity1, ILightweightEntity entity2)
		{
			if (entity1.Enabled && !entity2.Enabled) { return -1; }
			if (!entity1.Enabled && entity2.Enabled) { return 1; }
			return 0;
		}

		private static int CompareBranchGroups(ILightweightEntity entity1, ILightweightEntity entity2)
		{
			return Compare(EntityType.BRANCH_GROUP, entity1, entity2);
		}

		private static int CompareBranches(ILightweightEntity entity1, ILightweightEntity entity2)
		{
			return Compare(EntityType.BRANCH, entity1, entity2);
		}

		/// <summary>
		/// Uses exact type equality, not subtypes: the entity of the given type comes first, and a
		/// pair where both or neither have it ties.
		/// </summary>
		private static int Compare(EntityType type, ILightweightEntity entity1, ILightweightEntity entity2)
		{
			if (entity1.Type == type && entity2.Type != type) { return -1; }
			if (entity1.Type != type && entity2.Type == type) { return 1; }
			return 0;
		}
		
		/// <summary>
		/// Events order by ascending MediaID: IDs 10 and 12 give -2, putting the first ahead.
		/// </summary>
		private static int CompareAlarms(ILightweightEntity entity1, ILightweightEntity entity2)
		{
			if ( entity1.IsEqualOrSubtypeOf(EntityType.EVENT) && entity2.IsEqualOrSubtypeOf(EntityType.EVENT) )
			{
			    return (int)(entity1.MediaID - entity2.MediaID);
			}
            return 0; 
		}

		/// <summary>
		/// Only when both exact types appear in ActionPriorityList does their position decide;
		/// ACTION (position 0) against ACTION_EVENT (position 16) gives -16. If either is absent,
		/// later rules decide.
		/// </summary>
		private static int CompareActions(ILightweightEntity entity1, ILightweightEntity entity2)
		{
			int prio1 = GetPriority(ActionPriorityList, entity1.Type);
			int prio2 = GetPriority(ActionPriorityList, entity2.Type);
			if (prio1 >= 0 && prio2 >= 0) { return prio1 - prio2; }
			return 0;
		}

		/// <summary>
		/// Same scheme with TriggerPriorityList: TRIGGER_ALARM (2) against TRIGGER_MEDIASOURCE (8)
		/// gives -6. Runs after CompareActions, so pairs of the FILTERTRIGGER_ALARM types listed in
		/// both are already decided by the action order.
		/// </summary>
		private static int CompareTriggers(ILightweightEntity entity1, ILightweightEntity entity2)
		{
			int prio1 = GetPriority(TriggerPriorityList, entity1.Type);
			int prio2 = GetPriority(TriggerPriorityList, entity2.Type);
			if (prio1 >= 0 && prio2 >= 0) { return prio1 - prio2; }
			return 0;
		}

		/// <summary>
		/// Linear search returning the first position of an exact match, or -1 when the type is
		/// absent; a duplicated entry would report its first position.
		/// </summary>
		private static int GetPriority(List<EntityType> priorityList, EntityType type)
		{
			for (int c = 0; c < priorityList.Count; c++)
			{
				if (priorityList[c] == type)
				{
					return c;
				}
			}
			return -1;
		}

		/// <summary>
		/// Shared by every instance and call; filled in the static constructor before first use and
		/// only read afterwards.
		/// </summary>
		private static List<EntityType> SortByNamesPriorityList = new List<EntityType>();
		private static List<EntityType> ActionPriorityList = new List<EntityType>();
		private static List<EntityType> TriggerPriorityList = new List<EntityType>();

		/// <summary>
		/// Static field initializers run before this body, so the lists exist when the builders
		/// append to them.
		/// </summary>
		static EntityComparer()
		{
			BuildSortByNamesPriorityList();
			BuildActionPriorityList();
			BuildTriggerPriorityList();
		}

		/// <summary>
		/// Only Contains is used on this list, so the order of appends is irrelevant; membership is
		/// by exact type.
		/// </summary>
		private static void BuildSortByNamesPriorityList()
		{
			SortByNamesPriorityList.AddRange(EntityTypeLists.System);
			SortByNamesPriorityList.AddRange(EntityTypeLists.Server);
			SortByNamesPriorityList.AddRange(EntityTypeLists.User);
			SortByNamesPriorityList.AddRange(EntityTypeLists.Group);
			SortByNamesPriorityList.AddRange(EntityTypeLists.Profile);
			SortByNamesPriorityList.AddRange(EntityTypeLists.TimeRange);
			SortByNamesPriorityList.AddRange(EntityTypeLists.CompanyCalendar);
			SortByNamesPriorityList.AddRange(EntityTypeLists.OtherHardware);
			SortByNamesPriorityList.AddRange(EntityTypeLists.Alarm);
			SortByNamesPriorityList.AddRange(EntityTypeLists.Patrol);
			SortByNamesPriorityList.AddRange(EntityTypeLists.Sequence);
			SortByNamesPriorityList.Add(EntityType.TRIGGER_MEDIASOURCE);
		}

		/// <summary>
		/// Position is priority, so inserting an entry shifts the rank of every type after it.
		/// </summary>
		private static void BuildActionPriorityList()
		{
			ActionPriorityList.Add(EntityType.ACTION);
			ActionPriorityList.Add(EntityType.ACTION_TEXTMESSAGE);
			ActionPriorityList.Add(EntityType.GROUPMESSAGE);
			ActionPriorityList.Add(EntityType.GROUPMESSAGE_BRANCH);
			ActionPriorityList.Add(EntityType.GROUPMESSAGE_SERVER);
			ActionPriorityList.Add(EntityType.GROUPMESSAGE_MAJOR_BRANCH);
			ActionPriorityList.Add(EntityType.FILTERMESSAGE_ALERT);
			ActionPriorityList.Add(EntityType.FILTERMESSAGE_NOTIFY);
			ActionPriorityList.Add(EntityType.FILTERMESSAGE_ALERT_OPERATOR);
			ActionPriorityList.Add(EntityType.FILTERMESSAGE_NOTIFY_OPERATOR);
			ActionPriorityList.Add(EntityType.FILTERMESSAGE_ALERT_OWN);
			ActionPriorityList.Add(EntityType.FILTERMESSAGE_NOTIFY_OWN);
			ActionPriorityList.Add(EntityType.ACTION_ALERT);
			ActionPriorityList.Add(EntityType.ACTION_ALERT_OPERATOR);
			ActionPriorityList.Add(EntityType.ACTION_NOTIFY);
			ActionPriorityList.Add(EntityType.ACTION_NOTIFY_OPERATOR);
			ActionPriorityList.Add(EntityType.ACTION_EVENT);
			ActionPriorityList.Add(EntityType.ACTION_EVENT_OPERATOR);
			ActionPriorityList.Add(EntityType.ACTION_VIDEOSOURCESESSION_STARTRECORDING);
			ActionPriorityList.Add(EntityType.ACTION_CONFIRMATION);
			ActionPriorityList.Add(EntityType.ACTION_CONFIRMATION_OPERATOR);
			ActionPriorityList.Add(EntityType.ACTION_SHOW_LIVE_VIEW);
            ActionPriorityList.Add(EntityType.ACTION_SHOW_LAST_IMAGE);
			ActionPriorityList.Add(EntityType.ACTION_POPUP);
			ActionPriorityList.Add(EntityType.ACTION_POPUP_OPERATOR);
			ActionPriorityList.Add(EntityType.FILTERTRIGGER_ALARM_OWN);
			ActionPriorityList.Add(EntityType.FILTERTRIGGER_ALARM);
			ActionPriorityList.Add(EntityType.FILTERTRIGGER_ALARM_OPERATOR);
			ActionPriorityList.Add(EntityType.ACTION_POPUP_BRANCH);
			ActionPriorityList.Add(EntityType.ACTION_SENDMAIL);
			ActionPriorityList.Add(EntityType.ACTION_SENDMAIL_OPERATOR);
			ActionPriorityList.Add(EntityType.ACTION_SENDMAIL_BRANCH);
			ActionPriorityList.Add(EntityType.ACTION_EXECUTECOMMANDLINE);
			ActionPriorityList.Add(EntityType.ACTION_EXECUTECOMMANDLINE_BRANCH);
			ActionPriorityList.Add(EntityType.ACTION_EXECUTECOMMANDLINE_OPERATOR);
			ActionPriorityList.Add(EntityType.ACTION_AUDIOMESSAGE);
			ActionPriorityList.Add(EntityType.ACTION_AUDIOMESSAGE_OPERATOR);
			ActionPriorityList.Add(EntityType.ACTION_MESSAGE);
			ActionPriorityList.Add(EntityType.ACTION_MESSAGE_OPERATOR);
            ActionPriorityList.Add(EntityType.ACTION_APPTAB);
        }

		/// <summary>
		/// Earlier entries sort first; like the action list, membership is by exact type, not
		/// subtype.
		/// </summary>
		private static void BuildTriggerPriorityList()
		{
			TriggerPriorityList.Add(EntityType.TRIGGER);
			TriggerPriorityList.Add(EntityType.TRIGGER_CAMERA_EVENT);
			TriggerPriorityList.Add(EntityType.TRIGGER_ALARM);
			TriggerPriorityList.Add(EntityType.TRIGGER_ALARM_MEDIA);
			TriggerPriorityList.Add(EntityType.TRIGGER_ALARM_EVENT);
			TriggerPriorityList.Add(EntityType.TRIGGER_ALARM_ONLINE);
			TriggerPriorityList.Add(EntityType.TRIGGER_ALARM_OFFLINE);
			TriggerPriorityList.Add(EntityType.TRIGGER_ALARM_MOTION);
			TriggerPriorityList.Add(EntityType.TRIGGER_MEDIASOURCE);
			TriggerPriorityList.Add(EntityType.TRIGGER_ALARM_CALLBUTTON);
			TriggerPriorityList.Add(EntityType.TRIGGER_MEDIASOURCE_SCHEDULE);
			TriggerPriorityList.Add(EntityType.TRIGGER_ALERT_ANALYTICS);
			TriggerPriorityList.Add(EntityType.TRIGGER_CALLERRGB);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_SOURCE);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_USERNAMEPASSWORD);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_IPADDRESS);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_SIPUSERNAMEPASSWORD);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_SIPIPADDRESS);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_SIPCALLNUMBER);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2SCHAN);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_BASICRESTRICTION);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2SSPEED);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2SUSERNAMEPASSWORD);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2SIPADDRESS);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2STIME);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2STIMECODE);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2SSOURCE);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2SMEDIA);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2SPRIORITY);
			TriggerPriorityList.Add(EntityType.TRIGGER_FIXED_GD2SRESTRICTION);
			TriggerPriorityList.Add(EntityType.TRIGGER_TIMER);
			TriggerPriorityList.Add(EntityType.TRIGGER_TIMER_DAY);
			TriggerPriorityList.Add(EntityType.TRIGGER_TIMER_WEEK);
			TriggerPriorityList.Add(EntityType.TRIGGER_TIMER_MONTH);
			TriggerPriorityList.Add(EntityType.TRIGGER_TIMER_YEAR);
			TriggerPriorityList.Add(EntityType.TRIGGER_TIMER_PERIODICAL);
			TriggerPriorityList.Add(EntityType.TRIGGER_SYSTEM);
			TriggerPriorityList.Add(EntityType.TRIGGER_EXTERNAL);
			TriggerPriorityList.Add(EntityType.FILTERTRIGGER_ALARM);
			TriggerPriorityList.Add(EntityType.FILTERTRIGGER_ALARM_OPERATOR);
			TriggerPriorityList.Add(EntityType.FILTERTRIGGER_ALARM_OWN);
			TriggerPriorityList.Add(EntityType.FILTERTRIGGER_ALARM_LOCAL);
		}
	}
}
