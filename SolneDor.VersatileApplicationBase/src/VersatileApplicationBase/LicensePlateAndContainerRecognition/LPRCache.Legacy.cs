using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
	internal class LPRCache
	{
		/// <summary>
		/// Is true, if cache is initialized
		/// </summary>
		public bool IsInitialized { get; private set; }
		/// <summary>
		/// Lane who belongs to this cache
		/// </summary>
		public ILprLane Lane { get; private set; }
		private readonly List<LprCacheList> _myCache = new List<LprCacheList>();
		private List<LPRMasterData> _allMasterData = new List<LPRMasterData>();
		private object _sync = new object();

		/// <summary>
		/// Cache license plate lists
		/// </summary>
		/// <param name="recognitionAgent"></param>
		/// <param name="lprLane"></param>
		public void CacheLists(IRecognitionAgent recognitionAgent, ILprLane lprLane)
		{
			//get All masterdata from database
			if (recognitionAgent == null)
			{
				throw new ArgumentNullException("recognitionAgent");
			}
			CacheLists(recognitionAgent.GetAllLPRMasterData(), lprLane);
		}

		/// <summary>
		/// Cache license plate lists
		/// </summary>
		/// <param name="allMasterData">all license plates which belongs to this license plate list</param>
		/// <param name="lprLane"></param>
		public void CacheLists(List<LPRMasterData> allMasterData, ILprLane lprLane)
		{
			//save license plates to cached variable allMasterData

			if (lprLane == null)
			{
				throw new ArgumentNullException("lprLane");
			}
			if (lprLane.Lists == null)
			{
				// A lane without lists is rejected before the existing cache is cleared, so the
				// old cache stays in use.
				throw new ArgumentNullException("Lists");
			}
			lock (_sync)
			{
				// Clearing and rebuilding happen under the same lock that CheckLists takes, so a
				// check never sees a half-built cache.
				_myCache.Clear();
				IsInitialized = false;
				_allMasterData = allMasterData;
				foreach (var licensePlateGroupList in lprLane.Lists)
				{
					var temp = new LprCacheList()
					{
						TriggerID = licensePlateGroupList.TriggerID,
						TriggerIDCalibration = licensePlateGroupList.TriggerIDCalibration,
						Name = licensePlateGroupList.Name
					};
					foreach (var groupId in licensePlateGroupList.LicensePlateGroups)
					{
						// The loop keeps the index i so cached items can point back to their
						// master data entry.
						for (var i = 0; i < _allMasterData.Count; i++)
						{
							if (_allMasterData[i].GroupID == groupId)
							{
								temp.Add(new LprCacheListItem(_allMasterData[i].LicensePlateText, _allMasterData[i].GroupID, i));
							}
						}
					}
					_myCache.Add(temp);
				}
				Lane = lprLane;
				IsInitialized = true;
			}
		}

		/// <summary>
		/// Transform the simple text to a regular expression
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		private string SimpleToRegular(string text)
		{
			var value = "^";
			var charArray = text;
			foreach (var item in charArray)
			{
				value += TransformAsterix(item);
			}
			value += "$";
			return value;
		}

		/// <summary>
		/// Transforms a wildcard character into its regular expression counterpart
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		private string TransformAsterix(char c)
		{
			switch (c)
			{
				case '*': return ".*";
				case '?': return ".";
				// Other characters are copied unescaped, so regex metacharacters in plate text
				// keep their regex meaning.
				default: return c.ToString();
			}
		}

		/// <summary>
		/// Checks, if there is a valid time schedule.
		/// </summary>
		/// <param name="tpid">ID of time schedule</param>
		/// <param name="authAgent">Instance athe auth agent.</param>
		/// <returns>True, if schedule is valid</returns>
		private bool IsNowInTimeRange(long tpid, IAuthorizationAgent authAgent)
		{
			// A schedule ID of zero or below means no schedule, so the entry counts as in time.
			if (tpid <= 0)
			{
				//no valid time schedule selected.
				return true;
			}
			try
			{
				// A failing schedule check also counts as in time, so the entry is then judged
				// only by its validity dates.
				return authAgent.IsTimeRangeValid(tpid);
			}
			catch
			{
				//this is only thrown when there is a problem with the time schedule id
				return true;
			}
		}

		/// <summary>
		/// Checks some strings against the lists
		/// </summary>
		/// <param name="licensePlate">LicensePlate which should be checked.</param>
		/// <param name="authAgent">The auth agent</param>
		/// <param name="listName">Name of the list where the licensePlate was found</param>
		/// <param name="unknownLicensePlate">True, if LicensePlate is unknown</param>
		/// <param name="groupID">Group ID of licensePlate</param>
		/// <param name="triggerId"></param>
		/// <param name="masterData">Found license plate master data</param>
		public void CheckLists(string licensePlate, IAuthorizationAgent authAgent ,out string listName, out bool unknownLicensePlate, out long groupID, out long triggerId, out LPRMasterData masterData)
		{
			listName = null;
			unknownLicensePlate = true;
			groupID = -1;
			triggerId = -1;
			masterData = null;
			// Empty input and the "no plate found" marker, in any letter case, return the initial
			// values: unknown, group and trigger -1, and no list name.
			if (String.IsNullOrEmpty(licensePlate) || licensePlate.ToLower().Contains("no plate found"))
			{
				return;
			}
			lock (_sync)
			{
				//iterate all configured white list and all entries on the list
				foreach (var lprList in _myCache)
				{
					foreach (var lprMasterData in lprList)
					{
						//license plate text  fromt db  is matched against actual detected license  plate 
						var template = new Regex(SimpleToRegular(lprMasterData.Lp), RegexOptions.IgnoreCase);
						if (template.IsMatch(licensePlate))
						{
							listName = lprList.Name;
							unknownLicensePlate = false;
							groupID = lprMasterData.GroupID;
							// InternalMasterDataNumber is the index into _allMasterData taken when
							// the list was cached, so it stays valid only while that same list
							// object is held.
							masterData = _allMasterData[lprMasterData.InternalMasterDataNumber];
							if (IsNowInTimeRange(_allMasterData[lprMasterData.InternalMasterDataNumber].TimeID, authAgent))
							{
								if (_allMasterData[lprMasterData.InternalMasterDataNumber].AlwaysValid || (_allMasterData[lprMasterData.InternalMasterDataNumber].ValidFromAsLong <= TimeConversion.NowAsLong && _allMasterData[lprMasterData.InternalMasterDataNumber].ValidTillAsLong >= TimeConversion.NowAsLong))
								{
									// A matching entry that is in its time schedule and validity
									// window yields the list's own trigger, or its calibration
									// trigger while loop calibration is enabled.
									triggerId = Lane.LoopCalibration.Enabled ? lprList.TriggerIDCalibration : lprList.TriggerID;
								}
								else
								{
									// The entry is in schedule but outside its
									// ValidFrom..ValidTill window, so the lane's wrong-time
									// trigger is reported instead.
									triggerId = Lane.LoopCalibration.Enabled ? Lane.TriggerIDWrongTimeCalibration : Lane.TriggerIDWrongTime;
								}
							}
							else
							{
								triggerId = Lane.LoopCalibration.Enabled ? Lane.TriggerIDWrongTimeCalibration : Lane.TriggerIDWrongTime;
							}
							// The first match in list order wins, so a plate covered by several
							// lists or entries reports only the earliest one.
							return;
						}
					}
				}
				//Search all master data for a plate of another lane
				foreach (var lprMasterData in _allMasterData)
				{
					// Only reached when no list of this lane matched, so a hit here means the
					// plate is known in master data but not cached for this lane.
					var template = new Regex(SimpleToRegular(lprMasterData.LicensePlateText), RegexOptions.IgnoreCase);
					if (template.IsMatch(licensePlate))
					{
						listName = String.Empty;
						unknownLicensePlate = false;
						groupID = lprMasterData.GroupID;
						triggerId = Lane.LoopCalibration.Enabled
							? Lane.TriggerIDWrongLaneCalibration
							: Lane.TriggerIDWrongLane;
						masterData = lprMasterData;
						return;
					}
				}
				// Unknown plates get the list name "unknown", while a plate from another lane gets
				// an empty name.
				listName = "unknown";
				unknownLicensePlate = true;
				groupID = -1;
				triggerId = Lane.LoopCalibration.Enabled ? Lane.TriggerIDUnknownLicensePlateCalibration : Lane.TriggerIDUnknownLicensePlate;
			}
			masterData = null;
		}

	}


}
