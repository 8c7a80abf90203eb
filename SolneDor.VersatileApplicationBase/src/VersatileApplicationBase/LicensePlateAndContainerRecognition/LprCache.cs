/*
 * Caches a lane's license plate lists and classifies a recognised plate into a trigger ID, all
 * under one lock. CacheLists replaces the master data snapshot and builds one LprCacheList per
 * lane list; it also sets Lane, which CheckLists needs, so CacheLists must run first. CheckLists
 * first searches the lane's lists, where a hit yields the list's trigger or the wrong-time
 * trigger. It then searches all master data, where a hit yields the wrong-lane trigger, and
 * otherwise it yields the unknown-plate trigger. Master data plate texts are wildcard patterns
 * matched case-insensitively against the whole plate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    internal class LprCache
    {
        private readonly List<LprCacheList> _myCache = new List<LprCacheList>();
        private List<LprMasterData> _allMasterData = new List<LprMasterData>();
        /// <summary>
        /// Guards _myCache, _allMasterData, Lane and IsInitialized together, so a check never sees
        /// a half-rebuilt cache.
        /// </summary>
        private object _sync = new object();
        public bool IsInitialized { get; private set; }

        public ILprLane Lane { get; private set; } //only for trigger IDs

        public LprCache()
        {
            // Nothing to do here
        }

        public void CacheLists(IRecognitionAgent recognitionAgent, ILprLane lprLane)
        {
            if (recognitionAgent == null)
            {
                throw new ArgumentNullException("recognitionAgent");
            }

            var results = recognitionAgent.GetAllLprMasterData();
            // On an error result or a null list the existing cache is left untouched.
            if (results.Result == Error.OK && results.ReturnValue != null)
            {
                CacheLists(results.ReturnValue, lprLane);
            }
        }

        public void CacheLists(List<LprMasterData> allMasterData, ILprLane lprLane)
        {
            if (lprLane == null)
            {
                throw new ArgumentNullException("lprLane");
            }

            if (lprLane.Lists == null)
            {
                throw new ArgumentNullException("Lists");
            }

            lock (_sync)
            {
                _myCache.Clear();
                // IsInitialized is false while the rebuild runs and becomes true only after every
                // list has been added.
                IsInitialized = false;
                // The list is kept as given; cache items refer to entries by their index in it, so
                // it must not change while the cache built from it is in use.
                _allMasterData = allMasterData;

                foreach (LicensePlateGroupList list in lprLane.Lists)
                {
                    AddLprCacheList(list);
                }
                Lane = lprLane;
                IsInitialized = true;
            }
        }

        private void AddLprCacheList(LicensePlateGroupList list)
        {
            var myList = new LprCacheList
            {
                TriggerID = list.TriggerID,
                TriggerIDCalibration = list.TriggerIDCalibration,
                Name = list.Name
            };

            // An entry belonging to two groups of the same list is added once per group, so
            // duplicates are possible.
            foreach (long groupId in list.LicensePlateGroups)
            {
                for (int i = 0; i < _allMasterData.Count; i++)
                {
                    if (_allMasterData[i].GroupIDs.Contains(groupId))
                    {
                        // Stores the master data index so that later checks can read the entry's
                        // time and validity fields.
                        myList.Add(new LprCacheListItem(_allMasterData[i].LicensePlateText, _allMasterData[i].GroupIDs, i));
                    }
                }
            }

            _myCache.Add(myList);
        }

        /// <summary>
        /// Turns a wildcard pattern into an anchored regex. For example "AB*12?" becomes
        /// "^AB.*12.$". Other characters pass through unescaped, so a '.' in the pattern also
        /// matches any character.
        /// </summary>
        private string SimpleToRegular(string text)
        {
            string myString = "^";
            foreach (char c in text)
            {
                myString = myString + TransformAsterix(c);
            }
            myString = myString + "$";

            return myString;
        }

        private string TransformAsterix(char c)
        {
            switch (c)
            {
                case '*':
                    return ".*";
                case '?':
                    return ".";
            }
            return c.ToString();
        }

        private bool IsNowInTimeRange(long tpid, IAuthorizationAgent authAgent)
        {
            // A time profile ID of zero or less means no time restriction.
            if (tpid <= 0)
            {
                return true;
            }

            try
            {
                return authAgent.IsTimeRangeValid(tpid);
            }
            catch
            {
                return false;
            }
        }

        public void CheckLists(
            string licensePlate,
            IAuthorizationAgent authAgent,
            out bool unknownLicensePlate,
            out List<long> groupIDs,
            out long triggerId,
            out LprMasterData masterData)
        {
            unknownLicensePlate = true;
            groupIDs = new List<long>();
            triggerId = -1;
            masterData = null;

            // Empty input and the "no plate found" text return early with unknownLicensePlate
            // true, triggerId -1 and no lane trigger.
            if (string.IsNullOrEmpty(licensePlate) || licensePlate.ToLower().Contains("no plate found"))
            {
                return;
            }

            lock (_sync)
            {
                // The first match in the lane's lists wins and ends the search, whatever its time
                // check decides.
                if (CheckMyCache(licensePlate, authAgent, out unknownLicensePlate, out groupIDs, out triggerId,
                    out masterData))
                {
                    return;
                }

                // A plate known in master data but not in this lane's lists gets the wrong-lane
                // trigger.
                if (CheckAllMasterData(licensePlate, out unknownLicensePlate, out groupIDs, out triggerId, out masterData))
                {
                    return;
                }

                // Not in any List
                unknownLicensePlate = true;
                groupIDs = new List<long>();
                triggerId = Lane.TriggerIDUnknownLicensePlate;
            }

            // Only reached on the unknown-plate path, since both successful checks return from
            // inside the lock.
            masterData = null;
        }

        private bool CheckAllMasterData(string licensePlate, out bool unknownLicensePlate, out List<long> groupIDs, out long triggerId, out LprMasterData masterData)
        {
            foreach (LprMasterData lp in _allMasterData)
            {
                // A regex is built for each entry on every call, so the cost grows with the amount
                // of master data.
                Regex r = new Regex(SimpleToRegular(lp.LicensePlateText), RegexOptions.IgnoreCase);
                if (r.IsMatch(licensePlate))
                {
                    unknownLicensePlate = false;
                    groupIDs = lp.GroupIDs;
                    triggerId = Lane.TriggerIDWrongLane;
                    masterData = lp;
                    return true;
                }
            }
            groupIDs = null;
            masterData = null;
            // The out values set on a miss are overwritten by CheckLists, which then reports the
            // plate as unknown.
            unknownLicensePlate = false;
            triggerId = -1;

            return false;
        }

        private bool CheckMyCache(
            string licensePlate,
            IAuthorizationAgent authAgent,
            out bool unknownLicensePlate,
            out List<long> groupIDs,
            out long triggerId,
            out LprMasterData masterData)
        {
            // Lists are searched in lane order and items in insertion order; the first pattern
            // that matches decides the result.
            foreach (LprCacheList lprCacheListItems in _myCache)
            {
                foreach (LprCacheListItem lprCacheListItem in lprCacheListItems)
                {
                    Regex r = new Regex(SimpleToRegular(lprCacheListItem.Lp), RegexOptions.IgnoreCase);
                    if (r.IsMatch(licensePlate))
                    {
                        unknownLicensePlate = false;
                        groupIDs = lprCacheListItem.GroupIDs;
                        // The stored index picks the full master data entry matching this cache
                        // item.
                        masterData = _allMasterData[lprCacheListItem.InternalMasterDataNumber];

                        return CheckCacheListItem(authAgent, out triggerId, lprCacheListItem, lprCacheListItems);
                    }
                }
            }
            unknownLicensePlate = true;
            groupIDs = new List<long>();
            triggerId = 0;
            masterData = null;

            return false;
        }

        /// <summary>
        /// Returns true on every path, so a cache match always stops the search. The list's
        /// TriggerID is chosen only when both the time range and the ticket validity pass.
        /// Otherwise the wrong-time trigger is chosen, for either reason.
        /// </summary>
        private bool CheckCacheListItem(IAuthorizationAgent authAgent, out long triggerId, 
                                        LprCacheListItem lprCacheListItem, LprCacheList lprCacheListItems)
        {
            // if Lp is known: check Time
            if (IsNowInTimeRange(_allMasterData[lprCacheListItem.InternalMasterDataNumber].TimeID, authAgent))
            {
                if (CheckTicketValidity(lprCacheListItem))
                {
                    triggerId = lprCacheListItems.TriggerID;

                    return true;
                }

                triggerId = Lane.TriggerIDWrongTime;

                return true;
            }
            triggerId = Lane.TriggerIDWrongTime;

            return true;
        }

        private bool CheckTicketValidity(LprCacheListItem lprCacheListItem)
        {
            // Valid if flagged always valid, or if now lies within ValidFrom..ValidTill inclusive
            // at both ends, compared as TimeConversion longs.
            return _allMasterData[lprCacheListItem.InternalMasterDataNumber].AlwaysValid ||
                   (_allMasterData[lprCacheListItem.InternalMasterDataNumber].ValidFromAsLong <= TimeConversion.NowAsLong &&
                    _allMasterData[lprCacheListItem.InternalMasterDataNumber].ValidTillAsLong >= TimeConversion.NowAsLong);
        }
    }
}
