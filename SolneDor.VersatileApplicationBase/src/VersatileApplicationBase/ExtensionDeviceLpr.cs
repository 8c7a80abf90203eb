/*
 * Turns camera frames and plate readings for one recognition lane into access decisions, events,
 * mails and exports. Incoming frames are cropped to the lane's region of interest. In pretrigger
 * mode they go into a ring buffer; otherwise they are queued, at most five at a time. Plate
 * readings are gathered by one of the two BufferLicensePlates overloads until a result is picked,
 * and CheckLists then matches it against the cached per-list master data and chooses a trigger ID
 * by list, validity and calibration state. The LPfound chain suppresses repeats inside the lane
 * dead time, announces the trigger, sends event data with a retry buffer and runs optional SQL,
 * mail and XML exports. CacheLists rebuilds the shared cache on configuration and plate-entity
 * changes, and CheckLists and LPfound call it again if it has never completed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.TextResources;
using LPRMode = SolneDor.BusinessLogic.HeavyweightEntities.LPRMode;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Almost all work in this class needs DeviceConfig to be an LPRLane: its lists, trigger IDs,
    /// hit count, dead time, region of interest and mode all come from that configuration.
    /// </summary>
    public class ExtensionDeviceLPR : ExtensionDevice
    {
        /// <summary>
        /// The two counters below track frames offered by the decoder outside pretrigger mode: the
        /// first counts frames rejected because the queue already held five, the second counts
        /// frames that were queued.
        /// </summary>
        private long FramesDroppedAfterDecoder;
        private long FramesUsedAfterDecoder;
        /// <summary>
        /// Written to only in LPfound, and only when its Server string is non-empty.
        /// </summary>
        public readonly SQLConnector Sql = new SQLConnector();
        /// <summary>
        /// This class only enqueues into this queue and stops at five frames, so frames are
        /// accepted again only after something outside the class dequeues them.
        /// </summary>
        public readonly Queue<MediaFrame> ImageInputBufferMedia = new Queue<MediaFrame>();
        /// <summary>
        /// Holds the readings for the current vehicle or trigger; it is cleared every time a result
        /// has been passed to CheckLists.
        /// </summary>
        private readonly LPObjectCollection LPbuffer = new LPObjectCollection();
        /// <summary>
        /// Dead-time history used by LPfound; only its last entry is ever compared against a new
        /// reading.
        /// </summary>
        private readonly LpFoundCollection MyLPfound = new LpFoundCollection();
        /// <summary>
        /// Event data that RecognitionAgent did not accept, kept for a retry on the next found
        /// plate and capped at 100 entries.
        /// </summary>
        private readonly List<LPREventData> LprEventDataSendBuffer = new List<LPREventData>();
        private readonly Stopwatch LpFoundWatch = new Stopwatch();
        private string ModuleName = string.Empty;
        /// <summary>
        /// When an export runs, a trailing backslash is removed from this field in place, and the
        /// file name is appended after a single backslash.
        /// </summary>
        public string XmlExportPath = "c:";
        private DateTime LastFramesCheck = DateTime.Now;
        /// <summary>
        /// Incremented for each new trigger series in the counted BufferLicensePlates overload and
        /// used only in its log line.
        /// </summary>
        private long TriggerCounter;

        //for XML Export
        public bool XmlExportImage;

        /// <summary>
        /// Holds one entry per list of the lane, in the same order as LPRLane.Lists, so index i
        /// here and index i there describe the same list.
        /// </summary>
        private List<LprCacheList> MyCache = new List<LprCacheList>();
        /// <summary>
        /// Cache items store their position in this list, so it must not be replaced without
        /// rebuilding MyCache; CacheLists always replaces both together.
        /// </summary>
        private List<LPRMasterData> AllMasterData = new List<LPRMasterData>();
        /// <summary>
        /// Controls the XML export for plates with no master data; it keeps its previous value when
        /// the lookup in CacheLists fails.
        /// </summary>
        private bool Xml4UnknownLp;
        /// <summary>
        /// Reset to false at the start of every CacheLists run and set to true only when a run with
        /// a recognition agent finishes without an exception; while false, CheckLists and LPfound
        /// trigger another rebuild.
        /// </summary>
        private bool AtLeastCachedOnce;
        /// <summary>
        /// Created on the first pretrigger frame from the lane's pre-trigger time, post-trigger
        /// time and frame rate; EntityChanged drops it so that changed timings take effect.
        /// </summary>
        public ImageWithTimeStampCollection RingBuffer = null;
        RecognitionAgent RecognitionAgent;
        /// <summary>
        /// Raised by SendMail with the recipient list, body, subject and base64 image; no mail is
        /// produced when nothing subscribes.
        /// </summary>
        public event SendMailEventHandler SendAMail;

        ///<summary>
        ///Constructor of the Extension
        ///</summary>
        public ExtensionDeviceLPR(long id, Guid installationId) : base(id, true, installationId)
        {
            // GetRecognitionAgent also subscribes to the installation's events, so it is called
            // only while no agent is held, which keeps the handler from being attached twice.
            if (RecognitionAgent == null)
            {
                GetRecognitionAgent(installationId);
            }
        }

        /// <summary>
        /// Besides fetching the agent, this subscription is what later keeps the list cache in step
        /// with plate changes and configuration changes.
        /// </summary>
        private void GetRecognitionAgent(Guid installationId)
        {
            RecognitionAgent = InstallationManager.GetInstance().GetInstallation(installationId).RecognitionAgent;
            InstallationManager.GetInstance().GetInstallation(installationId).EventAgent.HeavyweightEventReceived +=
              EventAgent_HeavyweightEventReceived;
        }

        /// <summary>
        /// Rebuilds the list cache when a license plate entity is changed, deleted or set, and on
        /// any system configuration change; every other event type is ignored. Each rebuild reloads
        /// all master data from the recognition agent.
        /// </summary>
        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            switch (obj.Type)
            {
                case Base.EventType.HEAVYWEIGHT_ENTITY_CHANGED:
                    var entityChanged = obj as EntityChanged;
                    // The type checks and the null checks guard against an event whose Type value
                    // does not match its class; such events are ignored.
                    if (entityChanged != null && entityChanged.EntityType == EntityType.LICENSEPLATE)
                    {
                        CacheLists();
                    }
                    break;
                case Base.EventType.HEAVYWEIGHT_ENTITY_DELETED:
                    var entityDeleted = obj as EntityDeleted;
                    if (entityDeleted != null && entityDeleted.EntityType == EntityType.LICENSEPLATE)
                    {
                        CacheLists();
                    }
                    break;
                case Base.EventType.HEAVYWEIGHT_ENTITY_SET:
                    var entitySet = obj as EntitySet;
                    if (entitySet != null && entitySet.EntityType == EntityType.LICENSEPLATE)
                    {
                        CacheLists();
                    }
                    break;
                case Base.EventType.SYSTEM_CONFIGURATION_CHANGED:
                    CacheLists();
                    break;
            }
        }

        /// <summary>
        /// If this extension device requests extra configuration data, configure it here
        /// </summary>
        protected override Error GetConfig()
        {
            // The base configuration is loaded first so that DeviceConfig already holds the
            // current lists when CacheLists reads them.
            var result = base.GetConfig();
            CacheLists();
            return result;
        }

        /// <summary>
        /// Called when entity configuration has changed and so the device has either to be started or stopped.
        /// </summary>
        public override void EntityChanged()
        {
            base.EntityChanged();
            //if the device is enabled, restart or start it
            if (DeviceConfig.Enabled)
            {
                // After reinitialising the camera, the ring buffer is discarded so that FillRing
                // creates a new one with the current pre-trigger, post-trigger and frame-rate
                // values.
                ReInitCam();
                if (RingBuffer != null)
                {
                    RingBuffer.Clear();
                    RingBuffer = null;
                }
            }
            else // otherwise stop it
            {
                // A disabled lane is shut down completely instead of being restarted.
                Dispose();
            }
        }

        /// <summary>
        /// Builds MyCache from the lane's lists: for each list it copies the trigger IDs and name,
        /// then adds every master data record whose GroupID belongs to one of the list's plate
        /// groups. Failures are only logged and leave AtLeastCachedOnce false.
        /// </summary>
        void CacheLists()
        {
            // The agent may still be unset when the constructor could not obtain it, so a second
            // attempt is made here when an installation ID is known.
            if (RecognitionAgent == null && MyInstallationGuid != Guid.Empty)
                GetRecognitionAgent(MyInstallationGuid);
            try
            {
                DeviceLog.Info("CacheLists", "Start Caching LPR Lists");
                // The old cache is emptied before the rebuild, so lookups made before the rebuild
                // ends see fewer entries or none.
                if (MyCache != null)
                    MyCache.Clear();
                else
                    MyCache = new List<LprCacheList>();

                // Clearing the flag first means any exception below leaves the cache marked as
                // never built, and the next CheckLists or LPfound call tries again.
                AtLeastCachedOnce = false;

                if (RecognitionAgent != null)
                {
                    var stopwatch = new Stopwatch();
                    stopwatch.Restart();
                    // The unknown-plate export flag is read through the installation's agent and
                    // timed; when the result is not OK, only an error is logged and Xml4UnknownLp
                    // keeps its old value.
                    var res = InstallationManager.GetInstance()
                        .GetInstallation(MyInstallationGuid)
                        .RecognitionAgent.GetEnableXMLExportUnknown();
                    stopwatch.Stop();
                    DeviceLog.Info("CacheLists", $"{stopwatch.ElapsedMilliseconds}ms for XmlExport");
                    if (res.Result != Error.OK)
                    {
                        DeviceLog.Error("CacheLists", "Failed to retrieve EnableXMLExport value.");
                    }
                    else
                    {
                        Xml4UnknownLp = res.ReturnValue;
                    }
                    // Replaced before the loops, because the cache items below record indices into
                    // this new list.
                    AllMasterData = RecognitionAgent.GetAllLPRMasterData();
                    var lprDevice = DeviceConfig as LPRLane;

                    if (lprDevice != null)
                    {
                        for (int i = 0; i < lprDevice.Lists.Count; i++)
                        {
                            if (MyCache != null)
                            {
                                // MyCache was emptied above and gets exactly one Add per list, so
                                // MyCache[i] always refers to the entry just added for list i.
                                MyCache.Add(new LprCacheList());
                                MyCache[i].TriggerID = lprDevice.Lists[i].TriggerID;
                                MyCache[i].TriggerIDCalibration = lprDevice.Lists[i].TriggerIDCalibration;
                                MyCache[i].Name = lprDevice.Lists[i].Name;
                                for (int j = 0; j < lprDevice.Lists[i].LicensePlateGroups.Count; j++)
                                {
                                    var entity = InstallationManager.GetLightweightEntity(MyInstallationGuid,
                                        lprDevice.Lists[i].LicensePlateGroups[j]);
                                    // The group entity is looked up only for the log line; master
                                    // data is still matched by group ID when the lookup returns
                                    // null.
                                    if (entity != null)
                                        DeviceLog.Info("CacheLists",
                                            $"Add {entity.Name} group to {lprDevice.Lists[i].Name} list.");
                                    // Example: if AllMasterData[3] has GroupID 7 and list i
                                    // contains group 7, the item stores that plate text, group 7
                                    // and index 3. A plate whose group is assigned to two lists
                                    // appears in both lists' caches.
                                    for (int k = 0; k < AllMasterData.Count; k++)
                                    {
                                        if (AllMasterData[k].GroupID == lprDevice.Lists[i].LicensePlateGroups[j])
                                        {
                                            MyCache[i].Add(new LprCacheListItem(AllMasterData[k].LicensePlateText,
                                                AllMasterData[k].GroupID, k));
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Reached only when the lookups and the loops finished without an exception.
                    AtLeastCachedOnce = true;
                }
                else
                {
                    DeviceLog.Error("CacheLists", "RecognitionAgent is null");
                }
            }
            catch (Exception e)
            {
                // The exception path only logs which of the inputs were null and then the
                // exception itself; the partly built cache stays as it is, and the flag stays
                // false.
                if (AllMasterData == null)
                    DeviceLog.Error("CacheLists", "AllMastaData is null.");

                if (DeviceConfig == null)
                    DeviceLog.Error("CacheLists", "DeviceConfig is null.");
                if (!(DeviceConfig as LPRLane == null))
                {
                    if (((LPRLane)DeviceConfig).Lists == null)
                    {
                        DeviceLog.Error("CacheLists", "(this.DeviceConfig as LPRLane).Lists is null.");
                    }
                }
                else
                    DeviceLog.Error("CacheLists", "(this.DeviceConfig as LPRLane) is null.");

                if (MyCache == null)
                    DeviceLog.Error("CacheLists", "this.MyCache is null.");

                if (AllMasterData == null)
                    DeviceLog.Error("CacheLists", "AllMastaData is null.");

                DeviceLog.Error($"Cache Lists: {e.Message}: {e.StackTrace}");
            }
        }

        /// <summary>
        /// Calculated which license plate appear the most in the last frames and call check List functions
        /// </summary>
        /// <param name="lpo">
        /// The lpo.
        /// </param>
        public void BufferLicensePlates(LPObject lpo)
        {
            // Rolling overload: each valid reading is added and the buffer recalculated. Once the
            // entry at index Most reports a Counting of at least NumberOfHitsNeeded, it goes to
            // CheckLists and the buffer starts over.
            Stopwatch sw = new Stopwatch();
            sw.Restart();

            if (lpo == null)
                return;

            // Readings whose text contains "no plate found", in any letter case, are dropped
            // before they can count as a hit.
            if (lpo.Text.ToLower().Contains("no plate found"))
                return;

            if (lpo != null & lpo.Text.Length > 0)
            {
                LPbuffer.Add(lpo);
                LPbuffer.Calculate();

                //Check if Count is big enough
                try
                {
                    var lprDevice = DeviceConfig as LPRLane;


                    // Example: with NumberOfHitsNeeded 3, the lists are checked on the first call
                    // after which the entry at Most has a Counting of 3 or more. Until then, or
                    // when the lane is not an LPRLane, the buffer keeps growing.
                    if ((lprDevice != null) &&
                        (LPbuffer[LPbuffer.Most].Counting >= lprDevice.NumberOfHitsNeeded))
                    {
                        CheckLists(LPbuffer[LPbuffer.Most]);
                        DeviceLog.Debug("BufferLicensePlates", $"{sw.ElapsedMilliseconds}ms for check lists");
                        // Clearing only after a check means the next vehicle is counted from zero.
                        LPbuffer.Clear();
                    }
                }
                catch
                {
                    // Any exception from reading the buffer or from CheckLists is logged only as a
                    // warning, and the buffer is then left uncleared.
                    DeviceLog.Warn("BufferLicensePlates", "failed to check lists");
                }
            }

            sw.Stop();
            DeviceLog.Debug("BufferLicensePlates", $"{sw.ElapsedMilliseconds}ms for total buffering");
        }

        public void BufferLicensePlates(LPObject lpo, int count, int number)
        {
            // Triggered overload: number is the position of the current image in a series of count
            // images. Number 0 starts a new series and clears the buffer, and the decision is made
            // at the last position. Example: with count 3, calls 0, 1 and 2 are buffered and call
            // 2 checks the lists.
            DeviceLog.Debug("Read from Image: " + lpo?.Text);
            if (number == 0)
            {
                //new trigger so cleat buffer
                TriggerCounter++;
                LPbuffer.Clear();
            }
            // Empty, null and "no plate found" readings still take part in the series position
            // logic; they are just not added to the buffer.
            if (lpo != null && !lpo.Text.ToLower().Contains("no plate found") && lpo.Text.Length > 0)
            {
                LPbuffer.Add(lpo);
            }
            try
            {
                // When no image in the series produced a usable reading, the buffer is empty and
                // nothing is checked, so the series ends without any trigger.
                if ((number >= count - 1) & (LPbuffer.Count > 0))
                {
                    // The log shows every buffered reading with its country before the chosen one,
                    // which helps when comparing recognition results within a series.
                    LPbuffer.Calculate();
                    DeviceLog.Info(
                        string.Format("Trigger Nr. {0} Found:{1}\nSend: {2} [{3}]", TriggerCounter,
                            LpBufferToString(LPbuffer), LPbuffer[LPbuffer.Most].Text,
                            LPbuffer[LPbuffer.Most].Country));
                    CheckLists(LPbuffer[LPbuffer.Most]);
                    LPbuffer.Clear();
                }
            }
            catch (Exception ex)
            {
                DeviceLog.Error("BufferLicensePlates", string.Format("{0}Source: {1}", ex.Message, ex.Source));
            }
        }


        /// <summary>
        /// Determine if a time range (timeWithAccess) is valid or not
        /// </summary>
        /// <param name="tpid"></param>
        /// <returns></returns>
        private bool IsNowInTimeRange(long tpid)
        {
            //if this is 0, then there is no range, so ok.
            if (tpid <= 0)
            {
                // A time profile ID of zero or less means no time restriction, so the plate counts
                // as inside its time range.
                return true;
            }

            try
            {
                return InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).AuthAgent.IsTimeRangeValid(tpid);
            }
            catch
            {
                // A failed lookup also counts as inside the range, so the plate goes on to the
                // validity-date checks instead of the wrong-time outcome.
                return true;
            }
        }
        /// <summary>
        /// Carries the values LPfound needs besides the plate and master data; CheckLists creates
        /// one per outcome with the trigger chosen for that outcome.
        /// </summary>
        private sealed class ListGroupInfo
        {
            public long Trigger;
            public string ModuleName;
            public string ListName;
            public bool UnknownLicensePlate;
            public long GroupID;
        }
        /// <summary>
        /// The outcome is decided in order. A plate in a list and inside its time range gets the
        /// list trigger if it is always valid or its validity dates cover the present, and the
        /// lane's wrong-time trigger otherwise. A plate in a list but outside its time range also
        /// gets the wrong-time trigger. A plate only in master data gets the wrong-lane trigger,
        /// and any other plate gets the unknown-plate trigger. The first match wins.
        /// </summary>
        private void CheckLists(LPObject license)
        {
            if (license == null || license.Text.ToLower().Contains("no plate found"))
                return;

            // If no cache build has completed yet, one is attempted here so that the first plate
            // is not reported as unknown merely because the cache is empty.
            if (!AtLeastCachedOnce)
                CacheLists();

            var lprDevice = DeviceConfig as LPRLane;
            DeviceLog.Debug("CheckLists", "Check List with " + license.Text);
            // The module name is resolved from the lane's REID entity only while it is still
            // empty; if the lookup fails, it stays empty and is tried again on the next call.
            if (ModuleName.Equals(string.Empty))
            {
                if ((lprDevice != null))
                {
                    var eresult = InstallationManager.GetInstance()
                        .GetInstallation(MyInstallationGuid)
                        .EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(lprDevice.REID);
                    var entity = eresult.ReturnValue;
                    if (eresult.Result == Error.OK && entity != null)
                        ModuleName = entity.Name;
                }
            }
            bool found = false, license_in_list = false;
            // When loop calibration is enabled, every outcome uses the matching calibration
            // trigger ID, and the info log lines for known plates are not written.
            bool calibration = DeviceConfig.LoopCalibration.Enabled;
            try
            {

                if ((lprDevice != null))
                {
                    // Lists are searched in MyCache order and items in the order CacheLists added
                    // them, so with overlapping patterns the earlier list and group decide the
                    // trigger.
                    foreach (LprCacheList lists in MyCache)
                    {
                        DeviceLog.Debug("CheckLists", "Check List: " + lists.Name);
                        foreach (LprCacheListItem item in lists)
                        {
                            // A new pattern is built for every item on every call; matching
                            // ignores case, so the item "AB*" matches the reading "ab123".
                            Regex r = new Regex(SimpleToRegular(item.Lp), RegexOptions.IgnoreCase);
                            if (r.IsMatch(license.Text))
                            {

                                license_in_list = true;
                                found = true;
                                // InternalMasterDataNumber is the index that CacheLists stored,
                                // and it points into the AllMasterData list loaded in the same
                                // run.
                                if (IsNowInTimeRange(AllMasterData[item.InternalMasterDataNumber].TimeID))
                                {
                                    // Always-valid records skip the date check and take the list's
                                    // trigger directly.
                                    if (AllMasterData[item.InternalMasterDataNumber].AlwaysValid)
                                    {
                                        ListGroupInfo lgi = new ListGroupInfo() { ModuleName = ModuleName, ListName = "", UnknownLicensePlate = false, GroupID = item.GroupID };
                                        if (calibration)
                                        {
                                            lgi.Trigger = lists.TriggerIDCalibration;
                                        }
                                        else
                                        {
                                            lgi.Trigger = lists.TriggerID;
                                            DeviceLog.Info("CheckLists", string.Format("Found {0} in a group in{1} list.", license.Text, lists.Name));
                                        }
                                        LPfound(AllMasterData[item.InternalMasterDataNumber], license, lprDevice, lgi);
                                        return;
                                    }
                                    // Both bounds are inclusive; a record valid from A to B is
                                    // accepted when A <= now <= B, using NowAsLong on both sides.
                                    if ((AllMasterData[item.InternalMasterDataNumber].ValidFromAsLong <= SolneDor.Base.TimeConversion.NowAsLong) && (AllMasterData[item.InternalMasterDataNumber].ValidTillAsLong >= SolneDor.Base.TimeConversion.NowAsLong))
                                    {
                                        ListGroupInfo lgi = new ListGroupInfo() { ModuleName = ModuleName, ListName = "", UnknownLicensePlate = false, GroupID = item.GroupID };
                                        if (calibration)
                                        {
                                            lgi.Trigger = lists.TriggerIDCalibration;
                                        }
                                        else
                                        {
                                            lgi.Trigger = lists.TriggerID;
                                            DeviceLog.Info("CheckLists", string.Format("Found {0} with valid ticket in a group in{1} list.", license.Text, lists.Name));
                                        }
                                        LPfound(AllMasterData[item.InternalMasterDataNumber], license, lprDevice, lgi);
                                        return;

                                    }
                                    else
                                    {
                                        // The plate is in the list and inside its time profile,
                                        // but its validity dates do not cover the present, so the
                                        // lane-level wrong-time trigger is used rather than a list
                                        // trigger.
                                        ListGroupInfo lgi = new ListGroupInfo() { ModuleName = ModuleName, ListName = "", UnknownLicensePlate = false, GroupID = item.GroupID };
                                        if (calibration)
                                        {
                                            lgi.Trigger = lprDevice.TriggerIDWrongTimeCalibration;
                                        }
                                        else
                                        {
                                            lgi.Trigger = lprDevice.TriggerIDWrongTime;
                                            DeviceLog.Info("CheckLists", string.Format("Found {0} with no valid ticket in a group in{1} list.", license.Text, lists.Name));
                                        }
                                        LPfound(AllMasterData[item.InternalMasterDataNumber], license, lprDevice, lgi);
                                        return;

                                    }
                                }
                                // Reached when the time profile rejects the present time; this
                                // also uses the lane's wrong-time trigger, and the group ID is
                                // still reported.
                                ListGroupInfo lgi2 = new ListGroupInfo() { ModuleName = ModuleName, ListName = "", UnknownLicensePlate = false, GroupID = item.GroupID };
                                if (calibration)
                                {
                                    lgi2.Trigger = lprDevice.TriggerIDWrongTimeCalibration;
                                }
                                else
                                {
                                    lgi2.Trigger = lprDevice.TriggerIDWrongTime;
                                    DeviceLog.Info("CheckLists",
                                        string.Format("Found {0} not in selected time range in a group in{1} list.",
                                            license.Text, lists.Name));
                                }
                                LPfound(AllMasterData[item.InternalMasterDataNumber], license, lprDevice, lgi2);
                                return;


                            }
                        }
                    }


                }
            }
            catch (Exception e)
            {
                DeviceLog.Error("CheckLists", string.Format("Is in list and is in database failed because of: {0}{1}{2}",
                    e.Message, e.StackTrace, e.Source));

            }

            // check if found in the database, but not in any list
            if ((lprDevice != null))
            {
                try
                {
                    if (!license_in_list)
                    {
                        // The second pass runs only when no list matched. It searches all master
                        // data regardless of group, so a known plate whose group is not on this
                        // lane gets the wrong-lane trigger.
                        foreach (LPRMasterData item in AllMasterData)
                        {
                            Regex r = new Regex(SimpleToRegular(item.LicensePlateText), RegexOptions.IgnoreCase);
                            if (r.IsMatch(license.Text))
                            {
                                found = true;
                                ListGroupInfo lgi = new ListGroupInfo() { ModuleName = ModuleName, ListName = "", UnknownLicensePlate = false, GroupID = item.GroupID };
                                if (calibration)
                                {
                                    lgi.Trigger = lprDevice.TriggerIDWrongLaneCalibration;
                                }
                                else
                                {
                                    lgi.Trigger = lprDevice.TriggerIDWrongLane;
                                    DeviceLog.Info("CheckLists",
                                        string.Format("Found {0} in data base but no in a list. Wrong Lane.",
                                            license.Text));
                                }

                                LPfound(item, license, lprDevice, lgi);
                                return;
                            }
                        }
                    }

                    // check if it's still not found and not in the database
                    if (!found)
                    {
                        // Unknown plates are reported with group ID -1, the list name "unknown"
                        // and no master data, which sends LPfound into its unknown-plate export
                        // branch.
                        ListGroupInfo lgi = new ListGroupInfo() { ModuleName = ModuleName, ListName = "unknown", UnknownLicensePlate = true, GroupID = -1 };
                        if (calibration)
                        {
                            lgi.Trigger = lprDevice.TriggerIDUnknownLicensePlateCalibration;
                        }
                        else
                        {
                            lgi.Trigger = lprDevice.TriggerIDUnknownLicensePlate;
                            DeviceLog.Debug("CheckLists",
                                string.Format("Didn't found {0} in no group or list. It is unknown.",
                                    license.Text));
                        }
                        LPfound(null, license, lprDevice, lgi);
                        return;
                    }
                }
                catch (Exception e)
                {
                    DeviceLog.Error("CheckLists", string.Format("Second part of check lists failed because of: {0}{1}{2}",
                        e.Message, e.StackTrace, e.Source));
                }
            }
            // Reached only when the configuration is not an LPRLane or when a pass threw before
            // reporting; with an LPRLane and no exception, one of the returns above is always
            // taken.
            DeviceLog.Warn("CheckLists", "Should not reached this point.");
        }


        /******************************************************\
         * CHANGE THE SIMPLE REGULAR EXPRESSION TO A REAL REGULAR *
        \******************************************************/

        private string SimpleToRegular(string text)
        {
            // Turns a stored plate pattern into an anchored regex: '*' becomes ".*", '?' becomes
            // "." and every other character is kept as is. Example: "AB?12*" becomes "^AB.12.*$".
            // The anchors make "AB1" match only the whole reading, not "AB12".
            string result = "^";

            for (int i = 0; i < text.Length; ++i)
            {
                result += this.TransformAsterix(text[i]);
            }
            result += "$";
            return result;
        }

        /// <summary>
        /// Only '*' and '?' are translated; any other character, including regex metacharacters, is
        /// copied unchanged into the pattern.
        /// </summary>
        private string TransformAsterix(char c)
        {
            switch (c)
            {
                case '*': return ".*";
                case '?': return ".";
                default: return c.ToString();
            }
        }

        private void SendMail(string adresses, string body, string lp, string base64Img)
        {
            // The plate text becomes the subject, the resolved text the body, and the recipient
            // string is passed through unchanged.
            SendMailEventArgs args = new SendMailEventArgs();

            args.Body = body;
            args.Subject = lp;
            args.Adresses = adresses;
            args.AttachmentAsBase64 = base64Img;

            if (SendAMail != null)
                SendAMail(this, args);
        }

        private string ResolveMacros(string text, LPRMasterData data, LPREventData ldata)
        {
            // Replaces the markers [0] through [29] with values from Substitute. Every number is
            // substituted on every call, whether or not it appears in the text, so data and ldata
            // must be non-null and GenericFields must accept indices 0 to 9. Example: "[1] at [5]"
            // becomes the plate text followed by the short event time.
            if (text.Equals(""))
                return "";
            string resultText = text;
            for (int i = 0; i < 30; i++)
            {
                resultText = resultText.Replace(string.Format("[{0}]", i), this.Substitute(i, data, ldata));
            }
            return resultText;
        }

        /// <summary>
        /// Numbers without a case, such as 3, 9 and 20 to 29, become empty strings. The values 10
        /// to 19 map to GenericFields 0 to 9. Value 0 becomes an image tag referencing content ID
        /// image0, and LPfound fills the base64 image only when the mail text contains [0].
        /// </summary>
        private string Substitute(int n, LPRMasterData data, LPREventData ldata)
        {
            switch (n)
            {
                case 0:
                    return "<img src=\"cid:image0\">";
                case 1:
                    return data.LicensePlateText;
                case 2:
                    return data.GroupName;
                case 4:
                    return ldata.Time.ToShortDateString();
                case 5:
                    return ldata.Time.ToShortTimeString();
                case 6:
                    return ldata.LaneName;
                case 7:
                    return ldata.ModulName;
                case 8:
                    return ldata.CString;
                case 10:
                    return data.GenericFields[0];
                case 11:
                    return data.GenericFields[1];
                case 12:
                    return data.GenericFields[2];
                case 13:
                    return data.GenericFields[3];
                case 14:
                    return data.GenericFields[4];
                case 15:
                    return data.GenericFields[5];
                case 16:
                    return data.GenericFields[6];
                case 17:
                    return data.GenericFields[7];
                case 18:
                    return data.GenericFields[8];
                case 19:
                    return data.GenericFields[9];
            }
            return "";
        }

        //License Plate is found
        private void LPfound(LPRMasterData masterData, LPObject license, LPRLane lprLane, ListGroupInfo info)
        {
            // Unpacks ListGroupInfo so that CheckLists can pass one object per outcome.
            LPfound(masterData, license, lprLane, info.Trigger, info.ModuleName, info.ListName, info.UnknownLicensePlate, info.GroupID);
        }
        private void LPfound(LPRMasterData masterData, LPObject license, LPRLane lprLane, long trigger, string modulname,
            string listname, bool unknown, long GroupID)
        {
            // Camera ID, camera name and lane ID come from the lane passed in; text, confidence,
            // time, country and image come from the reading.
            LPfound(masterData, trigger, license.Text, modulname, listname, lprLane.CameraID, lprLane.CameraName,
                license.Confidence, license.TimeAsLong, unknown, GroupID, license.Country, lprLane.ID,
                license.ImageData);
        }

        //License Plate is found
        private void LPfound(LPRMasterData masterData, long trigger, string lp, string modulname, string listname, long CamID,
            string cameraname, int confidence, long time, bool unknown, long GroupID, CountryCode countryCode, long LaneID, object imageData)
        {

            // A reading with an empty plate text, a zero time or country NONE is rejected before
            // the dead-time check, so it neither triggers nor refreshes the dead-time entry.
            if (string.IsNullOrEmpty(lp) || time == 0 || countryCode == CountryCode.NONE)
            {
                DeviceLog.Error("LPFound", "LPR-found data is invalid");
                return;
            }

            LpFoundWatch.Restart();
            if (RecognitionAgent == null)
            {
                DeviceLog.Error("LPFound", "RecognitionAgent is null");
            }
            var lprLane = DeviceConfig as LPRLane;
            //Check LPR-found-Buffer for dead time, to prevent double triggering
            //if found
            if (lprLane != null &&
                ((MyLPfound.Count <= 0) ||
                ((MyLPfound.Count > 0) &&
                (((time - (lprLane).DeadTimeLP * 1000) > MyLPfound[MyLPfound.Count - 1].Time) ||
                !MyLPfound[MyLPfound.Count - 1].LP.ToLower().Equals(lp.ToLower())))))
            {
                    // A reading passes when there is no earlier entry, when the plate differs from
                    // the last one (ignoring case), or when time minus DeadTimeLP*1000 is later
                    // than the last entry's time. Otherwise the last entry's time is set to the
                    // new time. Example: with DeadTimeLP 5 and the same plate at T, T+3000 is
                    // suppressed and moves the entry to T+3000, so a plate seen continuously stays
                    // suppressed.
                    var lpFoundObject = new LpFoundObject(trigger, lp, listname, CamID, time, modulname, cameraname,
                        confidence, unknown, GroupID, countryCode);
                    // Entries are added with the current time; for the dead-time check only the
                    // last entry's Time is read.
                    MyLPfound.Add(lpFoundObject, SolneDor.Base.TimeConversion.NowAsLong);

                    //send a trigger
                    Alert(trigger, lp, GroupID);

                    //put found-plate into event-data

                    var createdLprEventData = new LPREventData("", GroupID,
                        "",
                        LaneID, -1, trigger, lp,
                        listname, CamID, time, modulname, cameraname,
                        confidence, unknown, -1, countryCode)
                    { LaneName = lprLane.Name };

                    // check if CacheLists method has to be called
                    if (!AtLeastCachedOnce)
                        CacheLists();

                    // send the lp found event to the EXT
                    var error = Error.OK;
                    // Older event data that could not be sent is written first and in order,
                    // stopping at the first failure. The buffer is cleared only when every write
                    // succeeded, and an empty buffer leaves error OK.
                    foreach (LPREventData prevLper in LprEventDataSendBuffer)
                    {
                        error = RecognitionAgent.AddLPREventData(prevLper);
                        if (error != Error.OK)
                        {
                            break;
                        }
                        DeviceLog.Info($"Wrote to database from buffer: {prevLper.LP}");
                    }
                    if (error == Error.OK)
                        LprEventDataSendBuffer.Clear();

                    DeviceLog.Debug("LPFound", $"{LpFoundWatch.ElapsedMilliseconds}ms before sending eventdata.");

                    //The event agent sends all events which should be sent but buffers events which can not be sent
                    error = RecognitionAgent.TrySendLPREventData(createdLprEventData);
                    DeviceLog.Debug("LPFound", $"{LpFoundWatch.ElapsedMilliseconds}ms after sending eventdata.");
                    // The new event data goes through TrySendLPREventData; when that fails, it
                    // joins the retry buffer that the next found plate flushes.
                    if (error == Error.OK)
                    {
                        DeviceLog.Info($"Wrote to buffer: {TimeConversion.LongToDateTime(createdLprEventData.FirstTime)} : {createdLprEventData.LP}");
                    }
                    else
                    {
                        DeviceLog.Info(
                            $"Can not write to database: {createdLprEventData.LP} cause: {error}");
                        LprEventDataSendBuffer.Add(createdLprEventData);
                        // Keeps at most 100 buffered entries: adding the 101st drops the oldest
                        // one.
                        if (LprEventDataSendBuffer.Count > 100)
                        {
                            LprEventDataSendBuffer.RemoveAt(0);
                            DeviceLog.Warn("Send Buffer overrun, deleting oldest entry.");
                        }
                    }
                    DeviceLog.Debug("LPFound", $"{LpFoundWatch.ElapsedMilliseconds}ms after sending event to core.");
                    //Check and export Data to a SQL-Database or table
                    if (Sql.Server.Length > 0)
                    {
                        // The SQL export runs for every reading that passes the dead-time check,
                        // known or unknown, with the time converted to a DateTime and the country
                        // as its code string.
                        Sql.Write(lp, TimeConversion.LongToDateTime(time), CountryCodeUtils.GetArhCodeFromCountryCode(countryCode));
                    }
                    DeviceLog.Debug("LPFound", $"{LpFoundWatch.ElapsedMilliseconds}ms after sql export.");
                    //send a mail if required
                    if (masterData != null)
                    {
                        #region get Group Name

                        try
                        {
                            var result =
                                InstallationManager.GetInstance();
                            // masterData is the object held in the cached AllMasterData list, so
                            // the GroupName set here and the EmailText changes below stay on it
                            // until CacheLists reloads the data.
                            var res = result.GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(masterData.GroupID);
                            var entity = res.ReturnValue;
                            if (Error.OK == res.Result && entity != null)
                            {
                                masterData.GroupName = entity.Name;
                            }
                        }
                        catch
                        {
                            DeviceLog.Warn("Getting Name for Group ID failed: " + masterData.GroupID);
                        }
                        #endregion

                        // EmailAction holds the recipients; a mail is sent only when it is
                        // non-empty.
                        if (!masterData.EmailAction.Equals(""))
                        {
                            string imageAsBase64 = "";
                            // The frame is converted to a JPEG only when the text uses the image
                            // macro [0], because only then does the body reference the attachment.
                            if (masterData.EmailText.Contains("[0]"))
                            {
                                try
                                {
                                    MemoryStream ms1 = new MemoryStream();
                                    // imageData must be a MediaFrame with BGR data; if the cast or
                                    // the conversion fails, the error is logged and the mail is
                                    // sent without an image.
                                    var imgframe1 = (MediaFrame)imageData;
                                    ImageProcessing.ConvertBgrbyteArrayToImage(imgframe1.DataArray, false, imgframe1.Width, imgframe1.Height).Save(ms1, ImageFormat.Jpeg);
                                    byte[] mailImage = ms1.ToArray();
                                    ms1.Close();
                                    imageAsBase64 = Convert.ToBase64String(mailImage);
                                    ms1.Dispose();
                                }
                                catch (Exception eee)
                                {
                                    DeviceLog.Error("LPfound", $"1: {eee}");
                                }

                                // Because the wrapped text is stored back on masterData, the
                                // "<html>" check stops it from being wrapped again on later mails
                                // for the same record.
                                if (!masterData.EmailText.ToLower().Contains("<html>"))
                                {
                                    masterData.EmailText = String.Format("<html><body>{0}</body></html>",
                                        masterData.EmailText);
                                }

                                // Newlines become <br> only when the text has no <br> yet.
                                // Example: "Plate [1]\nGroup [2]" becomes "Plate [1]<br>Group
                                // [2]", and a "\r\n" pair yields two <br>.
                                if (!masterData.EmailText.ToLower().Contains("<br>"))
                                {
                                    masterData.EmailText = masterData.EmailText.Replace("\n", "<br>");
                                    masterData.EmailText = masterData.EmailText.Replace("\r", "<br>");
                                }
                            }
                            else
                            {
                                // Without the image macro, text is wrapped as HTML only if it
                                // already contains both '<' and '>', so plain text mails stay
                                // plain.
                                if (!masterData.EmailText.ToLower().Contains("<html>") && masterData.EmailText.ToLower().Contains("<") && masterData.EmailText.ToLower().Contains(">"))
                                {
                                    masterData.EmailText = String.Format("<html><body>{0}</body></html>",
                                        masterData.EmailText);
                                }
                            }


                            SendMail(masterData.EmailAction, ResolveMacros(masterData.EmailText, masterData, createdLprEventData),
                                masterData.LicensePlateText, imageAsBase64);
                        }
                        // The per-group XML export runs only for records with a real group ID and
                        // only when that group entity is a LicensePlateGroup with XML export
                        // enabled.
                        if (masterData.GroupID > -1)
                        {
                            HeavyweightEntity entity =
                                InstallationManager.GetInstance()
                                    .GetInstallation(MyInstallationGuid)
                                    .EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(masterData.GroupID).ReturnValue;
                            if (entity != null)
                            {
                                var group = entity as LicensePlateGroup;
                                if ((group != null) && (group.XmlExportEnabled))
                                {
                                    string sName = "";
                                    try
                                    {
                                        // The file name is the user tree name, or "SolneDor" when
                                        // that lookup throws, followed by the lane name and a
                                        // yyyyMMddHHmmss timestamp. It is sanitized before the
                                        // path is built.
                                        sName += InstallationManager.GetInstance()
                                            .GetInstallation(MyInstallationGuid)
                                            .GetUserTree()
                                            .Name;
                                    }
                                    catch
                                    {
                                        sName += "SolneDor";
                                    }
                                    sName += ("_" + DeviceConfig.Name);
                                    sName += ("_" + DateTime.Now.ToString("yyyyMMddHHmmss"));

                                    // Each export file holds one DataSet named LPR with a single
                                    // LPRTAB table and one row; the ImageData column is added only
                                    // when images are exported.
                                    var ds = new DataSet("LPR");
                                    ds.Tables.Add("LPRTAB");
                                    ds.Tables["LPRTAB"].Columns.Add("LicensePlate");
                                    ds.Tables["LPRTAB"].Columns.Add("DateTime");
                                    ds.Tables["LPRTAB"].Columns.Add("TimeAsLong");
                                    ds.Tables["LPRTAB"].Columns.Add("Lane");
                                    ds.Tables["LPRTAB"].Columns.Add("GroupName");
                                    ds.Tables["LPRTAB"].Columns.Add("CountryCode");
                                    ds.Tables["LPRTAB"].Columns.Add("Country");

                                    try
                                    {
                                        if (!this.XmlExportImage)
                                        {
                                            var group2 = entity as LicensePlateGroup;
                                            if (group2 != null)
                                            {
                                                ds.Tables["LPRTAB"].Rows.Add(masterData.LicensePlateText,
                                                    TimeConversion.LongToDateTime(time).ToString(), time,
                                                    DeviceConfig.Name, group2.Name, countryCode, CountryCodeUtils.GetAbbreviation(countryCode));
                                            }
                                        }
                                        else
                                        {
                                            // With image export, the frame is converted to JPEG
                                            // and stored as base64 in the extra column; a
                                            // conversion failure is logged and leaves the table
                                            // without a row, but the file is still written.
                                            ds.Tables["LPRTAB"].Columns.Add("ImageData");
                                            MemoryStream ms1 = new MemoryStream();
                                            var imgframe = (MediaFrame)imageData;
                                            ImageProcessing.ConvertBgrbyteArrayToImage(imgframe.DataArray, false, imgframe.Width, imgframe.Height).Save(ms1, ImageFormat.Jpeg);
                                            byte[] mailImage = ms1.ToArray();
                                            ms1.Close();
                                            string imageAsBase64 = Convert.ToBase64String(mailImage);
                                            var group2 = entity as LicensePlateGroup;
                                            if (group2 != null)
                                            {
                                                ds.Tables["LPRTAB"].Rows.Add(masterData.LicensePlateText,
                                                    TimeConversion.LongToDateTime(time).ToString(), time,
                                                    DeviceConfig.Name, group2.Name, countryCode, CountryCodeUtils.GetAbbreviation(countryCode), imageAsBase64);
                                            }
                                            ms1.Dispose();
                                        }
                                    }
                                    catch (Exception ecc)
                                    {
                                        DeviceLog.Error("LPfound", $"2: {ecc}");
                                    }
                                    if (!string.IsNullOrEmpty(XmlExportPath))
                                    {
                                        // The trailing backslash is removed from the public field
                                        // itself, so the change stays for later exports.
                                        if ((XmlExportPath.Substring(XmlExportPath.Length - 1, 1)).Equals(@"\"))
                                            XmlExportPath = XmlExportPath.Substring(0, XmlExportPath.Length - 1);
                                        sName = SolneDor.Base.FileUtils.SanitizeFile(sName);
                                        string sPath = $@"{XmlExportPath}\LPREXPORT_{sName}.xml";
                                        try
                                        {
                                            ds.WriteXml(sPath);
                                        }
                                        catch (Exception e)
                                        {
                                            DeviceLog.Error("LPFound",
                                                string.Format("Error writing XML {0}: {1}",
                                                    sPath, e.Message));
                                        }
                                    }
                                    else
                                        DeviceLog.Error("LPFound",
                                            string.Format(
                                                "No path set for XML Export (Can be set in LPR module in config page)"));
                                    ds.Dispose();
                                }

                            }
                        }
                    }
                    //LPR unknown Export 
                    else
                    {
                        // Unknown plates are exported only when the installation enables it. The
                        // name starts with the root entity name instead of the user tree name, and
                        // the group column is empty without an image or LPR_UnknownGroup with one.
                        if (Xml4UnknownLp)
                        {
                            string sName = "";
                            try
                            {
                                sName +=
                                    InstallationManager.GetInstance()
                                        .GetInstallation(MyInstallationGuid)
                                        .EntityAgent.GetRootEntity().Name;
                            }
                            catch
                            {
                                sName += "SolneDor";
                            }
                            sName += ("_" + DeviceConfig.Name);
                            sName += ("_" + DateTime.Now.ToString("yyyyMMddHHmmss"));

                            var ds = new DataSet("LPR");
                            ds.Tables.Add("LPRTAB");
                            ds.Tables["LPRTAB"].Columns.Add("LicensePlate");
                            ds.Tables["LPRTAB"].Columns.Add("DateTime");
                            ds.Tables["LPRTAB"].Columns.Add("TimeAsLong");
                            ds.Tables["LPRTAB"].Columns.Add("Lane");
                            ds.Tables["LPRTAB"].Columns.Add("GroupName");
                            ds.Tables["LPRTAB"].Columns.Add("CountryCode");
                            ds.Tables["LPRTAB"].Columns.Add("Country");

                            try
                            {
                                if (!this.XmlExportImage)
                                {
                                    ds.Tables["LPRTAB"].Rows.Add(lp, TimeConversion.LongToDateTime(time).ToString(), time,
                                        DeviceConfig.Name, "", countryCode, CountryCodeUtils.GetAbbreviation(countryCode));
                                }
                                else
                                {
                                    ds.Tables["LPRTAB"].Columns.Add("ImageData");
                                    MemoryStream ms1 = new MemoryStream();
                                    var imgframe = (MediaFrame)imageData;
                                    ImageProcessing.ConvertBgrbyteArrayToImage(imgframe.DataArray, false, imgframe.Width, imgframe.Height).Save(ms1, ImageFormat.Jpeg);
                                    byte[] mailImage1 = ms1.ToArray();
                                    ms1.Close();
                                    string filedataField = Convert.ToBase64String(mailImage1);
                                    ds.Tables["LPRTAB"].Rows.Add(lp,
                                        TimeConversion.LongToDateTime(time).ToString(), time,
                                        DeviceConfig.Name, Resource1.LPR_UnknownGroup, countryCode, CountryCodeUtils.GetAbbreviation(countryCode), filedataField);
                                    ms1.Dispose();
                                }
                            }
                            catch (Exception e)
                            {
                                DeviceLog.Error("Unknown Group Export (Xml with Image):" + e.Message);
                            }

                            if (!string.IsNullOrEmpty(XmlExportPath))
                            {
                                if ((XmlExportPath.Substring(XmlExportPath.Length - 1, 1)).Equals(@"\"))
                                    XmlExportPath = XmlExportPath.Substring(0, XmlExportPath.Length - 1);
                                sName = SolneDor.Base.FileUtils.SanitizeFile(sName);
                                string sPath = $@"{XmlExportPath}\LPREXPORT_{sName}.xml";
                                try
                                {
                                    ds.WriteXml(sPath);
                                }
                                catch (Exception e)
                                {
                                    DeviceLog.Error($"LPFound", $"Error writing XML {sPath}  {e.Message}");
                                }
                            }
                            else
                                DeviceLog.Error($"LPFound", $"No path set for XML Export (Can be set in LPR module in config page)");
                            ds.Dispose();
                        }
                    }
            }
            else
            {
                // Update the timestamp if we are not using the buffer.
                MyLPfound[MyLPfound.Count - 1].Time = time;
            }
            LpFoundWatch.Stop();
            // The total time is logged only when LPfound took more than 2 ms.
            if (LpFoundWatch.ElapsedMilliseconds > 2)
            {
                DeviceLog.Info("Lpfound", $"{LpFoundWatch.ElapsedMilliseconds}ms for LPFound in total");
            }
        }

        /// <summary>
        /// A trigger ID of -1 means no trigger is configured for the outcome, so only errors are
        /// logged; otherwise a TriggerLpr with a new ID, the plate and the group is announced to
        /// the installation's event agent.
        /// </summary>
        private void Alert(long triggerId, string lp, long groupID)
        {
            if (triggerId == -1)
            {
                DeviceLog.Error("Plate recognized, but no alerts sent to SolneDor Core");
                DeviceLog.Error("SID unknown, lane configuration possibly corrupted. If so, please delete lane, and create a new one with the same paramters. Do not copy.");
                return;
            }
            var triggerLpr = new TriggerLpr(InstallationManager.GetNextId(MyInstallationGuid), triggerId, -1, DateTime.Now) { LicensePlate = lp, GroupID = groupID };
            InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EventAgent.Announce(triggerLpr);
        }

        /// <summary>
        /// Produces each buffered reading as its quoted text followed by the country abbreviation
        /// in brackets and ", ", for the log line of the counted overload.
        /// </summary>
        string LpBufferToString(LPObjectCollection lpbuffer)
        {
            string r = "";
            for (int i = 0; i < lpbuffer.Count; i++)
                r += String.Format("\"{0}\" [{1}], ", lpbuffer[i].Text,
                    CountryCodeUtils.GetAbbreviation(lpbuffer[i].Country));
            return r;
        }

        /// <summary>
        /// Nothing is done here for this device; readings arrive through the BufferLicensePlates
        /// overloads instead.
        /// </summary>
        public override void HandleTriggerInDevice()
        {

        }

        /// <summary>
        /// Crops the frame to the rectangle spanned by points 0 and 2 of the first ROI polygon,
        /// assuming 3 bytes per pixel. Frames with no data, or lanes without a polygon of at least
        /// four points, are left unchanged. An exception is only logged, and the frame keeps its
        /// previous data.
        /// </summary>
        private void Crop(ref MediaFrame m, LPRLane lane)
        {
            try
            {

                if ((m.DataArray == null) || (m.DataLength <= 0))
                {
                    return;
                }
                if ((lane.ROIPointList.Count == 0) || lane.ROIPointList[0].Count < 4)
                {
                    return;
                }


                Tuple<byte[], int, int> cropped = ImageProcessing.CroppingWith2RelativePoints(m.DataArray, m.Width, m.Height, 3, lane.ROIPointList[0][0], lane.ROIPointList[0][2]);
                m.DataArray = cropped.Item1;
                m.Width = cropped.Item2;
                m.Height = cropped.Item3;
                // FrameData is set to the same cropped array as DataArray so that both views of
                // the frame agree on the new size.
                m.FrameData = cropped.Item1;
            }
            catch (Exception ec)
            {
                DeviceLog.Error("CroppingError: " + ec.Message);
            }
        }

        protected override void OnRequestedImageSingleFrames(MediaFrame mediaframe)
        {
            // Cropping happens before the mode decision, so both the ring buffer and the input
            // queue receive cropped frames.
            base.OnRequestedImageSingleFrames(mediaframe);
            Crop(ref mediaframe, DeviceConfig as LPRLane);

            var lane = DeviceConfig as LPRLane;
            // When the configuration is not an LPRLane, the frame is handled as in continuous
            // mode. Only pretrigger lanes use the ring buffer; all other frames go to the queue
            // while it holds fewer than five.
            if ((lane?.Mode ?? LPRMode.CONTINUOUS) == LPRMode.PRETRIGGER)
                FillRing(mediaframe);
            else if (ImageInputBufferMedia.Count < 5)
            {
                ImageInputBufferMedia.Enqueue(mediaframe);
                FramesUsedAfterDecoder++;
            }
            else
            {
                FramesDroppedAfterDecoder++;
            }
        }

        private void FillRing(MediaFrame img)
        {
            try
            {
                var LprLane = DeviceConfig as LPRLane;
                // Mode and enabled state are checked again here, so frames from a disabled or
                // non-pretrigger lane never create or fill the ring buffer.
                if (LprLane == null || !LprLane.Enabled || LprLane.Mode != LPRMode.PRETRIGGER)
                    return;
                if (img.DataArray == null)
                    return;
                // The ring buffer takes its size parameters only when it is created; later lane
                // changes reach it only after EntityChanged has discarded it.
                if (RingBuffer == null)
                    RingBuffer = new ImageWithTimeStampCollection(LprLane.PreTriggerTime, LprLane.PostTriggerTime,
                        LprLane.CameraFPS);
                RingBuffer.Add(img);

            }
            catch
            {
                DeviceLog.Warn("FillRing", "Failed to put image in ring buffer");
            }
        }

        /// <summary>
        /// Signature for SendAMail, which is raised from SendMail with the mail data in
        /// SendMailEventArgs.
        /// </summary>
        public delegate void SendMailEventHandler(object sender, SendMailEventArgs e);
    }
}
