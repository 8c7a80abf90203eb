/*
 * Takes plate reads from recognition and buffers them until one text leads, either by reaching a
 * hit count or at the end of an image burst. It then matches that text against per-lane cached
 * lists and all master data using simple wildcard patterns, and picks a trigger: list, wrong time,
 * wrong lane or unknown. LPfound suppresses repeats of the same plate within the lane's dead time.
 * Otherwise it announces a trigger, sends event data (holding failed sends for retry), and
 * optionally writes SQL, mail and XML exports. The list cache is rebuilt on load and on relevant
 * heavyweight events, and incoming camera frames are cropped and either ring-buffered or queued up
 * to five deep.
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
using SolneDor.VersatileApplicationBase.VaCommon;
using SolneDor.TextResources;


namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
    {
    /// <summary>
    /// LPR lane device: it expects DeviceConfig to be an LPRLane, and most paths log and skip work
    /// when it is not.
    /// </summary>
    public class ExtensionDeviceLPR : ExtensionDevice
        {
        public delegate void SendMailEventHandler(object sender, SendMailEventArgs e);

        /// <summary>
        /// Written to the GroupName column of an XML export when the matched master data belongs to
        /// more than one group.
        /// </summary>
        private const string MASTER_DATA_MULTIPLE_GROUPS_NAME = "Multiple";
        /// <summary>
        /// SQL target for detected plates; HandelSql writes only when its Server string is
        /// non-empty.
        /// </summary>
        public readonly SQLConnector Sql = new SQLConnector();
        /// <summary>
        /// Reads collected for one vehicle; after Calculate, Most is the index of the leading
        /// entry, which is what gets checked.
        /// </summary>
        private readonly LPObjectCollection _lPBuffer = new LPObjectCollection();
        /// <summary>
        /// History of reported plates; only the last entry is consulted, for dead-time duplicate
        /// suppression in CheckForNotValidLaneOrLicensePlate.
        /// </summary>
        private readonly LpFoundCollection _myLPFound = new LpFoundCollection();
        /// <summary>
        /// Shared by LPfound and its helpers so their debug logs show elapsed time since the
        /// current detection started.
        /// </summary>
        private readonly Stopwatch _lpFoundWatch = new Stopwatch();
        /// <summary>
        /// Events the recognition agent rejected; resent before every new event and capped at 100
        /// entries, oldest dropped first.
        /// </summary>
        private readonly List<LprEventData> _lprEventDataSendBuffer = new List<LprEventData>();
        private long _framesDroppedAfterDecoder;
        private long _framesUsedAfterDecoder;
        /// <summary>
        /// Loaded from the recognition agent in CacheLists; when false, plates without master data
        /// get no XML export.
        /// </summary>
        private bool _xml4UnknownLp;
        /// <summary>
        /// True only after a CacheLists run completes; CheckLists and HandleEventData rebuild the
        /// cache while it is false.
        /// </summary>
        private bool _atLeastCachedOnce;
        /// <summary>
        /// Filled lazily by HandleModuleNameIsEmpty and kept until it is non-empty, so the entity
        /// lookup is not repeated per plate.
        /// </summary>
        private string _moduleName = "";
        /// <summary>
        /// Incremented at image 0 of each burst in the three-argument BufferLicensePlates and used
        /// only in its log line.
        /// </summary>
        private long _triggerCounter;
        public bool XmlExportImage;
        public string XmlExportPath = "c:";
        /// <summary>
        /// Frames from OnRequestedImageSingleFrames when the lane is not in ring-buffer mode;
        /// enqueuing stops at five entries and further frames are counted as dropped.
        /// </summary>
        public readonly Queue<MediaFrame> ImageInputBufferMedia = new Queue<MediaFrame>();
        private DateTime _lastFramesCheck = DateTime.Now;
        /// <summary>
        /// Created lazily by FillRing from the lane's pre/post trigger times and FPS; EntityChanged
        /// nulls it so new settings take effect on the next frame.
        /// </summary>
        public ImageWithTimeStampCollection RingBuffer;
        /// <summary>
        /// One LprCacheList per lane list, at the same index as lane.Lists.
        /// </summary>
        private readonly List<LprCacheList> _myCache = new List<LprCacheList>();
        /// <summary>
        /// Cache items point into this list by position (InternalMasterDataNumber), so it must be
        /// replaced only together with a rebuild of _myCache.
        /// </summary>
        private List<LprMasterData> _allMasterData = new List<LprMasterData>();
        /// <summary>
        /// Decides which heavyweight events, judged against the license plate group entity type,
        /// require the cache to be rebuilt.
        /// </summary>
        private readonly LprCacheEventCheck _lprCacheEventCheck;
        private IRecognitionAgent _recognitionAgent;

        /// <summary>
        /// Raised by SendMail; if nothing is subscribed, no mail leaves this class.
        /// </summary>
        public event SendMailEventHandler SendAMail;

        /// <summary>
        /// Looks up the recognition agent and subscribes to the event agent before creating the
        /// cache-update filter.
        /// </summary>
        public ExtensionDeviceLPR(Guid installationId, long id) : base(installationId, id, true)
            {
            GetRecognitionAgent(installationId);
            _lprCacheEventCheck = new LprCacheEventCheck(EntityTypeHierarchy.Instance, EntityType.LicensePlateGroup);
            }

        /// <summary>
        /// Takes both the recognition agent and the event subscription from the installation
        /// identified by installationId.
        /// </summary>
        private void GetRecognitionAgent(Guid installationId)
            {
            _recognitionAgent = InstallationManager.GetInstance().GetInstallation(installationId).RecognitionAgent;
            InstallationManager.GetInstance().GetInstallation(installationId).EventAgent.HeavyweightEventReceived +=
                EventAgent_HeavyweightEventReceived;
            }

        /// <summary>
        /// Rebuilds the whole cache rather than patching it, because cache items hold positions in
        /// _allMasterData.
        /// </summary>
        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
            {
            if (_lprCacheEventCheck.IsCacheUpdateNeeded(obj))
                {
                CacheLists();
                }
            }

        /// <summary>
        /// Base loading runs first so DeviceConfig is current when the lists are cached from it.
        /// </summary>
        protected override Error LoadEntity()
            {
            Error error = base.LoadEntity();
            CacheLists();
            return error;
            }

        /// <summary>
        /// When the lane is still enabled, the camera is reinitialised and the ring buffer
        /// discarded so FillRing rebuilds it with the new timings; a disabled lane is disposed.
        /// </summary>
        internal override void EntityChanged()
            {
            base.EntityChanged();
            if (DeviceConfig.Enabled)
                {
                ReInitCam();
                if (RingBuffer != null)
                    {
                    RingBuffer.Clear();
                    RingBuffer = null;
                    }
                }
            else
                {
                Dispose();
                }
            }

        /// <summary>
        /// Clears the cache and the cached-once flag before rebuilding, so a failure part way
        /// leaves the flag false and the next CheckLists or event send retries. The order is: XML
        /// flag, then all master data, then one cache list per lane list built from that master
        /// data.
        /// </summary>
        private void CacheLists()
            {
            // Retries agent lookup in case the constructor could not obtain it.
            if (_recognitionAgent == null && MyInstallationGuid != Guid.Empty)
                {
                GetRecognitionAgent(MyInstallationGuid);
                }

            try
                {
                DeviceLog.Info("CacheLists", "Start Caching LPR Lists");
                _myCache.Clear();
                _atLeastCachedOnce = false;
                if (_recognitionAgent != null)
                    {
                    Stopwatch watch = Stopwatch.StartNew();
                    string moduleGuid = _recognitionAgent.ModuleGuid;
                    MethodResult<bool> result =
                        InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).RecognitionAgent
                            .GetEnableXmlExportUnknown();
                    watch.Stop();
                    DeviceLog.Info("CacheLists", $"{watch.ElapsedMilliseconds}ms for XmlExport");
                    // On failure _xml4UnknownLp keeps whatever value it had before.
                    if (result.Result != Error.OK)
                        {
                        DeviceLog.Error("CacheLists", "Failed to retrieve EnableXMLExport value.");
                        }
                    else
                        {
                        _xml4UnknownLp = result.ReturnValue;
                        }

                    // Replaced before AddToCache runs, because the items it creates store
                    // positions in this new list.
                    _allMasterData = _recognitionAgent.GetAllLprMasterData().ReturnValue;

                    LPRLane lane = DeviceConfig as LPRLane;
                    if (lane != null)
                        {
                        // AddToCache fills _myCache[i] right after appending, which only lines up
                        // because _myCache was cleared above and lists are added in order 0, 1, 2
                        // and so on.
                        for (int i = 0; i < lane.Lists.Count; i++)
                            {
                            AddToCache(i, lane);
                            }
                        }

                    _atLeastCachedOnce = true;
                    }
                else
                    {
                    DeviceLog.Error("CacheLists", "RecognitionAgent is null");
                    }
                }
            catch (Exception ex)
                {
                // Logs which of the objects used above were null, to help explain the exception.
                WriteStatusToDeviceLog();
                DeviceLog.Error($"Cache Lists: {ex}");
                }
            }

        /// <summary>
        /// Diagnostic only: reports null master data, a non-LPRLane config, null lane lists or a
        /// null cache.
        /// </summary>
        private void WriteStatusToDeviceLog()
            {
            if (_allMasterData == null)
                {
                DeviceLog.Error("CacheLists", "AllMasterData is null.");
                }

            LPRLane lane = DeviceConfig as LPRLane;
            if (lane == null)
                {
                DeviceLog.Error("CacheLists", "(this.DeviceConfig as LPRLane) is null.");
                }
            else if (lane.Lists == null)
                {
                DeviceLog.Error("CacheLists", "(this.DeviceConfig as LPRLane).Lists is null.");
                }

            if (_myCache == null)
                {
                DeviceLog.Error("CacheLists", "this.MyCache is null.");
                }

            if (_allMasterData == null)
                {
                DeviceLog.Error("CacheLists", "AllMasterData is null.");
                }
            }

        /// <summary>
        /// Appends a new cache list and then addresses it as _myCache[listNumber], so
        /// _myCache.Count must equal listNumber on entry. For every group of the list it scans all
        /// master data and adds each plate whose GroupIDs contain that group, so a plate in two
        /// groups of the same list is added twice.
        /// </summary>
        private void AddToCache(int listNumber, LPRLane lprLane)
            {
            if (_myCache != null)
                {
                _myCache.Add(new LprCacheList());
                _myCache[listNumber].TriggerID = lprLane.Lists[listNumber].TriggerID;
                _myCache[listNumber].TriggerIDCalibration = lprLane.Lists[listNumber].TriggerIDCalibration;
                _myCache[listNumber].Name = lprLane.Lists[listNumber].Name;
                foreach (long groupID in lprLane.Lists[listNumber].LicensePlateGroups)
                    {
                    LightweightEntity group =
                        InstallationManager.GetLightweightEntity(MyInstallationGuid, groupID);

                    // The group entity is fetched only for the log line; a null group is still
                    // scanned against master data.
                    if (group != null)
                        {
                        DeviceLog.Info("CacheLists",
                            "Add " + group.Name + " group to " + lprLane.Lists[listNumber].Name + " list.");
                        }

                    for (int iMasterDataPos = 0; iMasterDataPos < _allMasterData.Count; iMasterDataPos++)
                        {
                        if (_allMasterData[iMasterDataPos].GroupIDs.Contains(groupID))
                            {
                            // Stores the pattern text, the group IDs and the master data position,
                            // which HandleTicketValidity later uses to read validity fields.
                            _myCache[listNumber].Add(new LprCacheListItem(_allMasterData[iMasterDataPos].LicensePlateText,
                                _allMasterData[iMasterDataPos].GroupIDs, iMasterDataPos));
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Streaming mode: each read is added and the buffer recalculated. Once the leading entry's
        /// Counting reaches the lane's NumberOfHitsNeeded, that entry is checked and the buffer
        /// cleared for the next vehicle. For example, with NumberOfHitsNeeded 3 the check happens
        /// in the call where the leader's Counting first becomes 3.
        /// </summary>
        public void BufferLicensePlates(LPObject lpo)
            {
            Stopwatch watch = new Stopwatch();
            watch.Restart();
            // The "no plate found" marker is matched case-insensitively; such reads and null never
            // enter the buffer.
            if (lpo == null || lpo.Text.ToLower().Contains("no plate found"))
                {
                return;
                }

            if (lpo.Text.Length > 0)
                {
                _lPBuffer.Add(lpo);
                _lPBuffer.Calculate();
                try
                    {
                    // Only LPRLane configs can reach the check; the pattern match makes dc
                    // available for the hit threshold.
                    if (DeviceConfig is LPRLane dc && _lPBuffer[_lPBuffer.Most].Counting >= dc.NumberOfHitsNeeded)
                        {
                        CheckLists(_lPBuffer[_lPBuffer.Most]);
                        DeviceLog.Debug("BufferLicensePlates", $"{watch.ElapsedMilliseconds}ms for check lists");
                        // Clearing after the check means reads of one vehicle never count toward
                        // the next.
                        _lPBuffer.Clear();
                        }
                    }
                catch
                    {
                    DeviceLog.Warn("BufferLicensePlates", "failed to check lists");
                    }
                }

            watch.Stop();
            DeviceLog.Debug("BufferLicensePlates", $"{watch.ElapsedMilliseconds}ms for total buffering");
            }

        /// <summary>
        /// Burst mode: number is the index of the current image among count images of one trigger.
        /// Index 0 starts a new trigger and empties the buffer. At the last index (number &gt;=
        /// count - 1) the leading read is checked, if there is any. For example, with count 3 the
        /// check runs on number 2; if all three images gave no plate, nothing is sent.
        /// </summary>
        public void BufferLicensePlates(LPObject lpo, int count, int number)
            {
            DeviceLog.Debug("BufferLicensePlates", "Read from Image: " + lpo.Text);
            if (number == 0)
                {
                _triggerCounter++;
                _lPBuffer.Clear();
                }

            // Only readable, non-marker texts are buffered; empty reads still advance the burst
            // toward its final image.
            if (!lpo.Text.ToLower().Contains("no plate found") && lpo.Text.Length > 0)
                {
                _lPBuffer.Add(lpo);
                }

            try
                {
                if (number >= count - 1 & _lPBuffer.Count > 0)
                    {
                    _lPBuffer.Calculate();
                    DeviceLog.Info("BufferLicensePlates",
                        $"Trigger Nr. {_triggerCounter} Found:{LpBufferToString(_lPBuffer)}\nSend: {_lPBuffer[_lPBuffer.Most].Text} [{_lPBuffer[_lPBuffer.Most].Country}]");
                    CheckLists(_lPBuffer[_lPBuffer.Most]);
                    _lPBuffer.Clear();
                    }
                }
            catch (Exception e)
                {
                DeviceLog.Error("BufferLicensePlates", e.Message + "Source: " + e.Source);
                }
            }

        /// <summary>
        /// Returns true for a non-positive profile ID, meaning no time restriction, and also when
        /// the auth agent lookup throws, so the plate is then treated as inside the time range.
        /// </summary>
        private bool IsNowInTimeRange(long tpid)
            {
            if (tpid <= 0)
                {
                return true;
                }

            try
                {
                return InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).AuthAgent
                    .IsTimeRangeValid(tpid);
                }
            catch
                {
                return true;
                }
            }

        /// <summary>
        /// Search order decides the trigger: lane lists first (list or wrong-time trigger), then
        /// any master data (wrong lane), otherwise unknown. An exception in the cache search is
        /// logged and the plate then falls through to the master data and unknown checks.
        /// </summary>
        private void CheckLists(LPObject license)
            {
            if (license == null || license.Text.ToLower().Contains("no plate found"))
                {
                return;
                }
            // Covers the case where every earlier CacheLists run failed before completing.
            if (!_atLeastCachedOnce)
                {
                //Try to cache again
                CacheLists();
                }

            LPRLane lane = DeviceConfig as LPRLane;

            DeviceLog.Debug("CheckLists", "Check List with " + license.Text);
            // get modul name //ModulName only changes when this entity (lane) changes - so the same as entityChanged
            // Try to get it only once - unknown - otherwise every LP - more overhead
            if (string.IsNullOrEmpty(_moduleName))
                {
                HandleModuleNameIsEmpty(lane);
                }
            // is license in corresponding lists?
            try
                {
                // Returning on the first list hit keeps one detection from also being reported as
                // wrong lane or unknown.
                if (CheckInCache(license, lane))
                    {
                    return;
                    }
                }
            catch (Exception e)
                {
                DeviceLog.Error("CheckLists",
                    "Is in list and is in database failed because of: " + e.Message + e.StackTrace + e.Source);
                } // end try

            //license isn't in corresponding lists - so check if in database unknown 
            try
                {
                HandleNotInCacheOrDatabase(license, lane);
                }
            catch (Exception e)
                {
                DeviceLog.Error("CheckLists",
                    "Second part of check lists failed because of: " + e.Message + e.StackTrace + e.Source);
                }
            } // end private void CheckLists(LPObject license)

        /// <summary>
        /// Reports the plate as wrong lane if any master data matches, otherwise as unknown with no
        /// master data.
        /// </summary>
        private void HandleNotInCacheOrDatabase(LPObject license, LPRLane lprLane)
            {
            if (CheckInAllMasterData(license, lprLane))
                {
                return;
                }

            // Unknown plates carry list name "unknown", an empty group list and the lane's
            // unknown-plate trigger.
            ListGroupInfo info = new ListGroupInfo()
                {
                    ModuleName = _moduleName,
                    ListName = "unknown",
                    UnknownLicensePlate = true,
                    GroupIDs = new List<long>(),
                    Trigger = lprLane.TriggerIDUnknownLicensePlate
                };

            DeviceLog.Debug("CheckLists", "Didn't found " + license.Text + " in no group or list. It is unknown.");
            LPfound(null, license, lprLane, info);
            }

        /// <summary>
        /// Walks all master data in order and reports only the first match. A plate that is known
        /// but is not on any of this lane's lists gets the wrong-lane trigger and that master
        /// data's group IDs.
        /// </summary>
        private bool CheckInAllMasterData(LPObject license, LPRLane lprLane)
            {
            foreach (LprMasterData masterData in _allMasterData)
                {
                // The stored plate text is the pattern and the read text is the subject, so
                // wildcards belong in master data. For example, "AB*12?" becomes "^AB.*12.$",
                // which matches "ab9912x" because case is ignored.
                Regex wildCardRegex = new Regex(SimpleToRegular(masterData.LicensePlateText), RegexOptions.IgnoreCase);
                if (wildCardRegex.IsMatch(license.Text))
                    {
                    ListGroupInfo info = new ListGroupInfo()
                        {
                            ModuleName = _moduleName,
                            ListName = "",
                            UnknownLicensePlate = false,
                            GroupIDs = masterData.GroupIDs,
                            Trigger = lprLane.TriggerIDWrongLane
                        };

                    DeviceLog.Info("CheckLists", "Found " + license.Text + " in data base but no in a list. Wrong Lane.");
                    LPfound(masterData, license, lprLane, info);
                    return true;
                    }
                }

            return false;
            }

        /// <summary>
        /// Lists are searched in lane order and items in the order they were cached. The first
        /// match anywhere wins, so if a plate is on several lists, the earliest list's trigger is
        /// used.
        /// </summary>
        private bool CheckInCache(LPObject license, LPRLane lprLane)
            {
            //check lists with corresponding license plates (in _myCache) 
            foreach (LprCacheList cacheList in _myCache)
                {
                DeviceLog.Debug("CheckLists", "Check List: " + cacheList.Name);
                foreach (LprCacheListItem licensePlate in cacheList)
                    {
                    Regex wildCardRegex = new Regex(SimpleToRegular(licensePlate.Lp), RegexOptions.IgnoreCase);
                    if (wildCardRegex.IsMatch(license.Text))
                        {
                        HandleTicketValidity(license, licensePlate, cacheList, lprLane);
                        return true;
                        }
                    } // end Foreach LprCacheListItem in LprCacheList
                } // end Foreach LprCacheList in myCache

            return false;
            }

        /// <summary>
        /// Both possible trigger infos are built up front, with an empty list name. If the time
        /// profile is out of range, or the plate is neither always valid nor within its validity
        /// window, the wrong-time trigger is used; otherwise the list's trigger is used.
        /// </summary>
        private void HandleTicketValidity(LPObject license, LprCacheListItem cli, LprCacheList cl, LPRLane lprLane)
            {
            ListGroupInfo infoWrongTime = new ListGroupInfo()
                {
                    ModuleName = _moduleName,
                    ListName = "",
                    UnknownLicensePlate = false,
                    GroupIDs = cli.GroupIDs,
                    Trigger = lprLane.TriggerIDWrongTime
                };

            ListGroupInfo infoListTrigger = new ListGroupInfo()
                {
                    ModuleName = _moduleName,
                    ListName = "",
                    UnknownLicensePlate = false,
                    GroupIDs = cli.GroupIDs,
                    Trigger = cl.TriggerID
                };

            // Reads master data by the stored position, which is valid only while _allMasterData
            // is the list this cache was built from.
            if (IsNowInTimeRange(_allMasterData[cli.InternalMasterDataNumber].TimeID))
                {
                if (_allMasterData[cli.InternalMasterDataNumber] .AlwaysValid)
                    {
                    HandleLicensePlateIsAlwaysValid(license, cli, cl, lprLane, infoListTrigger);
                    }
                else if (_allMasterData[cli.InternalMasterDataNumber].ValidFromAsLong <= TimeConversion.NowAsLong &&
                        _allMasterData[cli.InternalMasterDataNumber].ValidTillAsLong >= TimeConversion.NowAsLong)
                    {
                    HandleLicensePlateIsNowValid(license, cli, cl, lprLane, infoListTrigger);
                    }
                else
                    {
                    HandleLicensePlateIsNotValidAnymore(license, cli, lprLane, cl, infoWrongTime);
                    }
                }
            else
                {
                HandleLicensePlateOutOfTimeRange(license, cli, lprLane, cl, infoWrongTime);
                }
            }

        /// <summary>
        /// Same report as the time-window case; only the log text differs.
        /// </summary>
        private void HandleLicensePlateIsAlwaysValid(LPObject license, LprCacheListItem cli, LprCacheList cl,
            LPRLane lprLane, ListGroupInfo info)
            {
            DeviceLog.Info("CheckLists",
                "Found " + license.Text + " in a group in" + cl.Name + " list.");
            LPfound(_allMasterData[cli.InternalMasterDataNumber], license, lprLane, info);
            }

        /// <summary>
        /// Plate inside its validity window: reported with the list's trigger.
        /// </summary>
        private void HandleLicensePlateIsNowValid(LPObject license, LprCacheListItem cli, LprCacheList cl,
            LPRLane lprLane, ListGroupInfo info)
            {
            DeviceLog.Info("CheckLists",
                "Found " +
                license.Text + " with valid ticket in a group in" + cl.Name + " list.");
            LPfound(_allMasterData[cli.InternalMasterDataNumber], license, lprLane, info);
            }

        /// <summary>
        /// Time profile rejected the current time: reported with the wrong-time trigger.
        /// </summary>
        private void HandleLicensePlateOutOfTimeRange(LPObject license, LprCacheListItem cli, LPRLane lprLane,
            LprCacheList cl, ListGroupInfo info)
            {
            DeviceLog.Info("CheckLists",
                "Found " + license.Text + " not in selected time range in a group in" + cl.Name + " list.");
            LPfound(_allMasterData[cli.InternalMasterDataNumber], license, lprLane, info);
            }

        /// <summary>
        /// Validity window has passed or not yet started: reported with the wrong-time trigger.
        /// </summary>
        private void HandleLicensePlateIsNotValidAnymore(LPObject license, LprCacheListItem cli, LPRLane lprLane,
            LprCacheList cl, ListGroupInfo info)
            {
            DeviceLog.Info("CheckLists", "Found " + license.Text + " with no valid ticket in a group in" + cl.Name +
                                         " list.");

            // ######################################## Trigger - Wenn Ticket gefunden, aber abgelaufen
            LPfound(_allMasterData[cli.InternalMasterDataNumber], license, lprLane, info);
            }

        /// <summary>
        /// Uses the name of the entity identified by the lane's REID. On lookup failure the name
        /// stays empty, so the next CheckLists call tries again.
        /// </summary>
        private void HandleModuleNameIsEmpty(LPRLane lprLane)
            {
            if (lprLane != null)
                {
                var (moduleNameError, moduleNameEntity) = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid)
                    .EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(lprLane.REID);
                {
                if (moduleNameError == Error.OK && moduleNameEntity != null)
                    {
                    _moduleName = moduleNameEntity.Name;
                    }
                }
                }
            }

        /// <summary>
        /// Builds an anchored, whole-text pattern from the stored plate text; characters other than
        /// * and ? are inserted as they are and keep any meaning they have in a regex.
        /// </summary>
        private string SimpleToRegular(string text)
            {
            return "^" + text.Aggregate("", (current, c) => current + TransformAsterisk(c)) + "$";
            }

        /// <summary>
        /// '*' matches any run of characters, including none, and '?' matches exactly one
        /// character.
        /// </summary>
        private string TransformAsterisk(char c)
            {
            switch (c)
                {
                case '*':
                    return ".*";
                case '?':
                    return ".";
                default:
                    return c.ToString();
                }
            }

        /// <summary>
        /// Wraps the mail data in event args; the plate text is used as the subject.
        /// </summary>
        private void SendMail(string addresses, string body, string lp, string base64Img)
            {
            SendMailEventArgs args = new SendMailEventArgs
                {
                Body = body,
                Subject = lp,
                Adresses = addresses,
                AttachmentAsBase64 = base64Img
                };
            SendAMail?.Invoke(this, args);
            }

        /// <summary>
        /// Unpacks a ListGroupInfo into the parameter form.
        /// </summary>
        private void
            LPfound(LprMasterData masterData, LPObject license, LPRLane lprLane, ListGroupInfo info)
            {
            LPfound(masterData, license, lprLane, info.Trigger, info.ModuleName, info.ListName, info.UnknownLicensePlate, info.GroupIDs);
            }

        /// <summary>
        /// Unpacks plate text, confidence, time, country and image from the read, and camera and
        /// lane data from the lane.
        /// </summary>
        private void LPfound(LprMasterData masterData, LPObject license, LPRLane lprLane, long trigger,
            string modulname,
            string listname, bool unknown, List<long> groupIDs)
            {
            LPfound(
                masterData,
                trigger,
                license.Text,
                modulname,
                listname,
                lprLane.CameraID,
                lprLane.CameraName,
                license.Confidence,
                license.TimeAsLong,
                unknown,
                groupIDs,
                license.Country,
                lprLane.ID,
                license.ImageData);
            }

        /// <summary>
        /// Rejects detections with empty text, time 0 or unknown country. A repeat of the last
        /// reported plate within the dead time only refreshes that entry's time. Anything else is
        /// recorded, announced as a trigger, sent as event data, optionally written to SQL, and
        /// then handed to the mail/XML handling for known plates or the unknown-plate export.
        /// </summary>
        private void LPfound(LprMasterData masterData, long trigger, string lp, string modulname, string listname,
            long camID, string cameraname,
            int confidence, long time,
            bool unknown, List<long> groupIDs, CountryCode countryCode, long laneID,
            object imageData)
            {
            if (string.IsNullOrEmpty(lp) || time == 0 || countryCode == CountryCode.UNKNOWN)
                {
                DeviceLog.Error("LPfound", "LPR-found data is invalid");
                return;
                }

            _lpFoundWatch.Restart();

            if (_recognitionAgent == null)
                {
                DeviceLog.Error("LPfound", "RecognitionAgent is null");
                }

            LPRLane lprLane = DeviceConfig as LPRLane;

            // Dead-time example: with DeadTimeLP 5 and a last report of "AB123" at time 1000000, a
            // new "ab123" at 1004000 gives 1004000 - 5000 = 999000 <= 1000000, so it is a
            // duplicate. The stored time then becomes 1004000, so the window keeps sliding while
            // the plate stays in view.
            if (CheckForNotValidLaneOrLicensePlate(time, lp, lprLane))
                {
                _myLPFound[_myLPFound.Count - 1].Time = time;
                }
            else
                {
                LpFoundObject lpFoundObject = new LpFoundObject(trigger, lp, listname, camID, time, modulname, cameraname,
                    confidence, unknown, groupIDs, countryCode);

                _myLPFound.Add(lpFoundObject, TimeConversion.NowAsLong);
                // The trigger is announced before event data and exports, so a slow database or
                // file write does not delay it.
                Alert(trigger, lp, groupIDs);

                LprEventData eventData = new LprEventData(lp, DeviceConfig.CameraID, DeviceConfig.CameraName, laneID,
                    lprLane?.Name ?? "",
                    time)
                    {
                    GroupIds = groupIDs,
                    GroupNames = masterData?.GroupNames ?? new List<string>(),
                    TriggerId = trigger,
                    Confidence = confidence,
                    CountryCode = countryCode,
                    CountryName = CountryCodeUtils.GetAbbreviation(countryCode)
                    };

                // Resends any buffered events before this one, keeping older events ahead of newer
                // ones.
                HandleEventData(eventData);
                HandelSql(lp, time, countryCode);

                if (masterData != null)
                    {
                    HandleMasterDataPresent(masterData, time, countryCode, imageData, eventData);
                    }
                else
                    {
                    HandleNoMasterDataPresent(lp, time, countryCode, imageData);
                    }
                }

            _lpFoundWatch.Stop();
            // Only detections that took more than 2 ms are logged, to limit log volume.
            if (_lpFoundWatch.ElapsedMilliseconds > 2) // 2 milliseconds
                {
                DeviceLog.Info("LPfound", $"{_lpFoundWatch.ElapsedMilliseconds}ms for LPFound in total");
                }
            }

        /// <summary>
        /// The country code is converted to the ARH code before the row is written.
        /// </summary>
        private void HandelSql(string lp, long time, CountryCode countryCode)
            {
            if (Sql.Server.Length > 0)
                {
                Sql.Write(lp, TimeConversion.LongToDateTime(time), countryCode.GetArhCodeFromCountryCode());
                }

            DeviceLog.Debug("LPfound", $"{_lpFoundWatch.ElapsedMilliseconds}ms after sql export.");
            }

        /// <summary>
        /// Retries caching if it never completed, flushes the backlog, then sends the new event.
        /// </summary>
        private void HandleEventData(LprEventData eventData)
            {
            if (!_atLeastCachedOnce)
                {
                CacheLists();
                }

            AddLprEventData();
            SendLprEventData(eventData);
            }

        /// <summary>
        /// Returns true for a missing lane, or when the last reported plate equals lp
        /// (case-insensitive) and lies within DeadTimeLP * 1000 of time.
        /// </summary>
        private bool CheckForNotValidLaneOrLicensePlate(long time, string lp, LPRLane lprLane)
            {
            return lprLane == null ||
                   _myLPFound.Count > 0 &&
                   (_myLPFound.Count > 0 &&
                    time - lprLane.DeadTimeLP * 1000 <= _myLPFound[_myLPFound.Count - 1].Time) &&
                   _myLPFound[_myLPFound.Count - 1].Lp.ToLower().Equals(lp.ToLower());
            }

        /// <summary>
        /// SetGroupNames must run first: it refreshes the group names used by the mail macros and
        /// the export, and decides whether XML export is enabled. Mail goes out whenever
        /// EmailAction is non-empty, independently of the XML export.
        /// </summary>
        private void HandleMasterDataPresent(LprMasterData masterData, long time,
            CountryCode countryCode,
            object imageData, LprEventData lprData)
            {
            bool doOutput = SetGroupNames(masterData);

            if (!masterData.EmailAction.Equals(""))
                {
                SendMail(masterData, imageData, lprData);
                }

            if (doOutput)
                {
                DoXmlExport(masterData, time, countryCode, imageData);
                }
            }

        /// <summary>
        /// Rebuilds the group name list from entity lookups and returns true if any group has
        /// XmlExportEnabled. For example, with groups {4, 7} where only 7 is export-enabled, both
        /// names are added and the result is true. The first failed lookup clears the names and
        /// returns false; an exception keeps the names gathered so far.
        /// </summary>
        private bool SetGroupNames(LprMasterData masterData)
            {
            bool doOutput = false;
            masterData.GroupNames = new List<string>();

            try
                {
                foreach (long idgroup in masterData.GroupIDs)
                    {
                    var (error, entity) = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid)
                        .EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(idgroup);
                    {
                    if (Error.OK == error)
                        {
                        // Casting a null reference does not throw, so the null check after it
                        // still applies; an entity of another type throws here and is caught
                        // below.
                        LicensePlateGroup plateGroup = (LicensePlateGroup) entity;
                        if (entity != null)
                            {
                            masterData.GroupNames.Add(entity.Name);
                            doOutput = doOutput || plateGroup.XmlExportEnabled;
                            }
                        }
                    else
                        {
                        DeviceLog.Error("SetGroupNames", "Could not set all Group Names");
                        masterData.GroupNames = new List<string>();
                        doOutput = false;
                        break;
                        }
                    }
                    }
                }
            catch
                {
                DeviceLog.Error("SetGroupNames",
                    "Error receiving group name from entity for license plate: '" + masterData.LicensePlateText + "'");
                }

            return doOutput;
            }

        /// <summary>
        /// Sends one event. On failure the event goes to the send buffer, and once it holds more
        /// than 100 entries the oldest is removed, so at most 100 are kept: the 101st addition
        /// drops the first.
        /// </summary>
        private void SendLprEventData(LprEventData eventData)
            {
            DeviceLog.Debug("LPfound", $"{_lpFoundWatch.ElapsedMilliseconds}ms before sending eventdata.");
            // The agent takes a list, so the single event is wrapped in one.
            Error lpResult = (Error) _recognitionAgent?.InsertLprEventData(new List<LprEventData> {eventData});
            DeviceLog.Debug("LPfound", $"{_lpFoundWatch.ElapsedMilliseconds}ms after sending eventdata.");
            if (lpResult == Error.OK)
                {
                DeviceLog.Info($"Wrote to buffer: {eventData.Time} : {eventData.LP}");
                }
            else
                {
                DeviceLog.Info($"Can not write to database: {eventData.LP} cause: {lpResult}");
                _lprEventDataSendBuffer.Add(eventData);
                if (_lprEventDataSendBuffer.Count > 100)
                    {
                    _lprEventDataSendBuffer.RemoveAt(0);
                    DeviceLog.Warn("Send Buffer overrun, deleting oldest entry.");
                    }
                }

            DeviceLog.Debug("LPfound", $"{_lpFoundWatch.ElapsedMilliseconds}ms after sending event to core.");
            }

        /// <summary>
        /// Sends a copy of the backlog and clears it only on success; with an empty backlog the
        /// agent is still called with an empty list.
        /// </summary>
        private void AddLprEventData()
            {
            Error lpResult = (Error) _recognitionAgent?.InsertLprEventData(new List<LprEventData>(_lprEventDataSendBuffer));
            if (lpResult == Error.OK)
                {
                _lprEventDataSendBuffer.Clear();
                }
            }

        /// <summary>
        /// The file name is the user tree name (or "SolneDor" if that lookup throws), the device
        /// name and the current time to the second. Two exports of the same lane within one second
        /// therefore target the same file. The row is written with or without an image column
        /// according to XmlExportImage.
        /// </summary>
        private void DoXmlExport(LprMasterData masterData, long time, CountryCode countryCode,
            object imageData)
            {
            string filename = "";
            try
                {
                filename +=
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).GetUserTree().Name;
                }
            catch
                {
                filename += "SolneDor";
                }

            filename += "_" + DeviceConfig.Name;
            filename += "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            DataSet dataSet = CreateLprDataSet();
            try
                {
                // More than one group gives "Multiple"; otherwise the master data's single
                // GroupName is used.
                string groupName = masterData.GroupNames.Count > 1 ? MASTER_DATA_MULTIPLE_GROUPS_NAME : masterData.GroupName;
                if (!XmlExportImage)
                    {
                    dataSet.Tables["LPRTAB"].Rows.Add(masterData.LicensePlateText,
                        TimeConversion.LongToDateTime(time).ToString(System.Globalization.CultureInfo.InvariantCulture),
                        time,
                        DeviceConfig.Name,
                        groupName,
                        countryCode,
                        CountryCodeUtils.GetAbbreviation(countryCode));
                    }
                else
                    {
                    WriteXmlForImageExport(masterData.LicensePlateText, time, groupName, countryCode, imageData, dataSet);
                    }
                }
            catch (Exception e)
                {
                DeviceLog.Error("LPfound", $"2: {e}");
                }

            // If the path is empty, the data set is only logged about and discarded.
            if (!string.IsNullOrEmpty(XmlExportPath))
                {
                WriteXml(filename, dataSet);
                }
            else
                {
                DeviceLog.Error("LPfound",
                    "No path set for XML Export (Can be set in LPR module in config page)");
                }

            dataSet.Dispose();
            }

        /// <summary>
        /// Builds the seven-column LPRTAB table; Rows.Add callers pass values in exactly this
        /// order, and image export appends an eighth column.
        /// </summary>
        private DataSet CreateLprDataSet()
            {
            DataSet dataSet = new DataSet("LPR") { Tables = { "LPRTAB" } };

            dataSet.Tables["LPRTAB"].Columns.Add("LicensePlate");
            dataSet.Tables["LPRTAB"].Columns.Add("DateTime");
            dataSet.Tables["LPRTAB"].Columns.Add("TimeAsLong");
            dataSet.Tables["LPRTAB"].Columns.Add("Lane");
            dataSet.Tables["LPRTAB"].Columns.Add("GroupName");
            dataSet.Tables["LPRTAB"].Columns.Add("CountryCode");
            dataSet.Tables["LPRTAB"].Columns.Add("Country");

            return dataSet;
            }

        /// <summary>
        /// If the mail text contains "[0]", the frame is attached as a base64 JPEG and the text is
        /// wrapped as HTML with line breaks converted. Otherwise, text that has tags but no
        /// &lt;html&gt; is wrapped. EmailText on the shared master data object is modified in
        /// place, and the &lt;html&gt; checks keep a later detection from wrapping it twice.
        /// </summary>
        private void SendMail(LprMasterData masterData, object imageData, LprEventData lprEdata)
            {
            string base64Img = "";
            string sendText;

            if (masterData.EmailText.Contains("[0]"))
                {
                try
                    {
                    MemoryStream ms = new MemoryStream();
                    // The image object must be a MediaFrame holding BGR bytes; anything else
                    // throws and leaves base64Img empty.
                    MediaFrame mf = (MediaFrame) imageData;
                    mf.DataArray.ConvertBgrbyteArrayToImage(false, mf.Width, mf.Height)
                        .Save(ms, ImageFormat.Jpeg);
                    byte[] byteImage = ms.ToArray();
                    ms.Close();
                    base64Img = Convert.ToBase64String(byteImage);
                    ms.Dispose();
                    }
                catch (Exception e)
                    {
                    DeviceLog.Error("LPfound", $"1: {e}");
                    }

                AddHtmlTags(masterData);
                }
            // If the content isn't html transform it into html
            else if (!masterData.EmailText.ToLower().Contains("<html>") && masterData.EmailText.ToLower().Contains("<") &&
                     masterData.EmailText.ToLower().Contains(">"))
                {
                masterData.EmailText = "<html><body>" + masterData.EmailText + "</body></html>";
                }

            // Macros are resolved after the HTML wrapping, on the final text.
            string resolvedMacros = new LprEmailMacro().ResolveMacros(masterData.EmailText, masterData, lprEdata, _moduleName);
            sendText = resolvedMacros;
            SendMail(masterData.EmailAction, sendText, masterData.LicensePlateText, base64Img);
            }

        /// <summary>
        /// Wraps the text in html/body only if &lt;html&gt; is absent, and converts line breaks
        /// only if no &lt;br&gt; is present. Each character is replaced separately, so "a\r\nb"
        /// becomes "a&lt;br&gt;&lt;br&gt;b".
        /// </summary>
        private static void AddHtmlTags(LprMasterData masterData)
            {
            // add html tags
            if (!masterData.EmailText.ToLower().Contains("<html>"))
                {
                masterData.EmailText = "<html><body>" + masterData.EmailText + "</body></html>";
                }

            if (!masterData.EmailText.ToLower().Contains("<br>"))
                {
                masterData.EmailText = masterData.EmailText.Replace("\n", "<br>");
                masterData.EmailText = masterData.EmailText.Replace("\r", "<br>");
                }
            }

        /// <summary>
        /// Trims one trailing backslash from XmlExportPath itself, which persists for later
        /// exports, sanitizes the name and writes to XmlExportPath\LPREXPORT_&lt;name&gt;.xml. For
        /// example, "D:\exp\" becomes "D:\exp". Write errors are logged, not thrown.
        /// </summary>
        private void WriteXml(string filename, DataSet ds)
            {
            if (XmlExportPath.Substring(XmlExportPath.Length - 1, 1).Equals("\\"))
                {
                XmlExportPath = XmlExportPath.Substring(0, XmlExportPath.Length - 1);
                }

            filename = filename.SanitizeFile();
            string path = XmlExportPath + "\\LPREXPORT_" + filename + ".xml";
            try
                {
                ds.WriteXml(path);
                }
            catch (Exception e)
                {
                DeviceLog.Error("LPfound", "Error writing XML " + path + ": " + e.Message);
                }
            }

        /// <summary>
        /// Runs only when the recognition agent enabled XML export for unknown plates. The file
        /// name prefix comes from the root entity name here rather than the user tree. The group
        /// column is empty, or holds the localized unknown-group text when an image is exported.
        /// </summary>
        private void HandleNoMasterDataPresent(string lp, long time,
            CountryCode countryCode,
            object imageData)
            {
            if (!_xml4UnknownLp)
                {
                return;
                }

            string filename = "";
            try
                {
                filename +=
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetRootEntity()
                        .Name;
                }
            catch
                {
                filename += "SolneDor";
                }

            filename += "_" + DeviceConfig.Name;
            filename += "_" + DateTime.Now.ToString("yyyyMMddHHmmss");

            DataSet dataSet = CreateLprDataSet();

            try
                {
                if (!XmlExportImage)
                    {
                    dataSet.Tables["LPRTAB"].Rows.Add(lp,
                        TimeConversion.LongToDateTime(time).ToString(System.Globalization.CultureInfo.InvariantCulture), time,
                        DeviceConfig.Name,
                        "",
                        countryCode,
                        CountryCodeUtils.GetAbbreviation(countryCode));
                    }
                else
                    {
                    WriteXmlForImageExport(lp, time, Resource1.LPR_UnknownGroup, countryCode, imageData, dataSet);
                    }
                }
            catch (Exception exception)
                {
                DeviceLog.Error("Unknown Group Export (Xml with Image):" + exception.Message);
                }

            if (!string.IsNullOrEmpty(XmlExportPath))
                {
                WriteXmlWithValidExportPath(filename, dataSet);
                }
            else
                {
                DeviceLog.Error("LPfound",
                    "No path set for XML Export (Can be set in LPR module in config page)");
                }

            dataSet.Dispose();
            }

        /// <summary>
        /// Adds the ImageData column and then a row whose eighth value is the frame encoded as
        /// base64 JPEG. A non-MediaFrame image throws to the caller's catch before any row is
        /// added.
        /// </summary>
        private void WriteXmlForImageExport(string licensePlateText, long time, string groupName, CountryCode countryCode,
            object imageData, DataSet ds)
            {
            // Add image base64 coded to xml export
            ds.Tables["LPRTAB"].Columns.Add("ImageData");
            MemoryStream ms = new MemoryStream();
            MediaFrame mf = (MediaFrame) imageData;
            mf.DataArray.ConvertBgrbyteArrayToImage(false, mf.Width, mf.Height)
                .Save(ms, ImageFormat.Jpeg);
            byte[] byteImage = ms.ToArray();
            ms.Close();
            string imageDataToWrite = Convert.ToBase64String(byteImage);

            ds.Tables["LPRTAB"].Rows.Add(licensePlateText,
                TimeConversion.LongToDateTime(time).ToString(System.Globalization.CultureInfo.InvariantCulture), time,
                DeviceConfig.Name,
                groupName,
                countryCode,
                CountryCodeUtils.GetAbbreviation(countryCode),
                imageDataToWrite);
            ms.Dispose();
            }

        /// <summary>
        /// Same path handling and write as WriteXml; only the error text differs.
        /// </summary>
        private void WriteXmlWithValidExportPath(string filename, DataSet ds)
            {
            if (XmlExportPath.Substring(XmlExportPath.Length - 1, 1).Equals("\\"))
                {
                XmlExportPath = XmlExportPath.Substring(0, XmlExportPath.Length - 1);
                }

            filename = filename.SanitizeFile();
            string path = XmlExportPath + "\\LPREXPORT_" + filename + ".xml";
            try
                {
                ds.WriteXml(path);
                }
            catch (Exception e)
                {
                DeviceLog.Error("LPfound", "Error writing XML " + path + "  " + e.Message);
                }
            }

        // sends an alert
        private void Alert(long triggerId, string lp, List<long> groupIDs)
            {
            // A trigger ID of -1 means the lane has no usable trigger, so nothing is announced.
            if (triggerId == -1)
                {
                DeviceLog.Error("Plate recognized, but no alerts sent to SolneDor Core");
                DeviceLog.Error("SID unknown, lane configuration possibly corrupted. If so, please delete lane, and create a new one with the same parameters. Do not copy.");
                return; // no connection
                }

            // Each announcement gets a fresh installation-wide ID and carries the plate text and
            // group IDs for the receivers.
            TriggerLpr trigger = new TriggerLpr(InstallationManager.GetNextId(MyInstallationGuid),
                triggerId, -1, DateTime.Now)
                {
                LicensePlate = lp,
                GroupIds = groupIDs
                };

            InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EventAgent.Announce(trigger);
            }

        /// <summary>
        /// Produces entries like "AB123" [abbr], each followed by a comma and space, for the burst
        /// log line.
        /// </summary>
        private string LpBufferToString(LPObjectCollection lpBuffer)
            {
            string text = "";
            for (int i = 0; i < lpBuffer.Count; i++)
                {
                text += "\"" + lpBuffer[i].Text + "\" [" + CountryCodeUtils.GetAbbreviation(lpBuffer[i].Country) + "], ";
                }

            return text;
            }

        /// <summary>
        /// Crops only when the first ROI point list has at least four points, using points 0 and 2
        /// as the two corners. DataArray, Width, Height and FrameData are updated together so they
        /// stay consistent. If cropping throws, the frame is left unchanged and the error is
        /// logged.
        /// </summary>
        private void Crop(ref MediaFrame m, LPRLane lane)
            {
            try
                {
                if (m.DataArray != null && m.DataLength > 0)
                    {
                    if (lane.ROIPointList.Count != 0 && lane.ROIPointList[0].Count >= 4)
                        {
                        var cropping = m.DataArray.CroppingWith2RelativePoints(
                            m.Width, m.Height, 3, lane.ROIPointList[0][0],
                            lane.ROIPointList[0][2]
                        );
                        m.DataArray = cropping.Item1;
                        m.Width = cropping.Item2;
                        m.Height = cropping.Item3;
                        m.FrameData = cropping.Item1; // Sync
                        }
                    }
                }
            catch (Exception ex)
                {
                DeviceLog.Error("CroppingError: " + ex.Message);
                }
            }

        /// <summary>
        /// Compressed frames are ignored. The base class receives the frame before cropping, and
        /// only the cropped frame reaches the ring buffer or queue. The queue accepts at most five
        /// frames; later ones are only counted as dropped.
        /// </summary>
        protected override void OnRequestedImageSingleFrames(MediaFrame mediaFrame)
            {
            if (!mediaFrame.IsUncompressedImage)
                {
                return;
                }

            base.OnRequestedImageSingleFrames(mediaFrame);

            // With a non-LPRLane config, Crop fails on the null lane, logs the error and leaves
            // the frame as is.
            Crop(ref mediaFrame, DeviceConfig as LPRLane);

            LPRLane lane = DeviceConfig as LPRLane;
            if (lane != null && lane.Mode == LPRMode.LiveStreamWithImageTrigger)
                {
                FillRing(mediaFrame);
                }
            else if (ImageInputBufferMedia.Count < 5)
                {
                ImageInputBufferMedia.Enqueue(mediaFrame);
                _framesUsedAfterDecoder++;
                }
            else
                {
                _framesDroppedAfterDecoder++;
                }
            }

        /// <summary>
        /// Re-checks that the lane is enabled and in ring-buffer mode. It creates the buffer on
        /// first use, with pre/post trigger times and FPS fixed until EntityChanged discards it,
        /// and swallows any add failure with a warning.
        /// </summary>
        private void FillRing(MediaFrame img)
            {
            try
                {
                LPRLane lane = DeviceConfig as LPRLane;
                if (lane == null || !lane.Enabled || lane.Mode != LPRMode.LiveStreamWithImageTrigger ||
                    img.DataArray == null)
                    {
                    return;
                    }

                if (RingBuffer == null)
                    {
                    RingBuffer = new ImageWithTimeStampCollection(lane.PreTriggerTime, lane.PostTriggerTime,
                        lane.CameraFPS);
                    }

                RingBuffer.Add(img);
                }
            catch
                {
                DeviceLog.Warn("FillRing", "Failed to put image in ring buffer");
                }
            }

        /// <summary>
        /// Bundles the trigger and descriptive fields chosen by the list, wrong-lane and unknown
        /// paths before they are passed to LPfound.
        /// </summary>
        private sealed class ListGroupInfo
            {
            public long Trigger { get; set; }

            public string ModuleName { get; set; }

            public string ListName { get; set; }

            public bool UnknownLicensePlate { get; set; }

            public List<long> GroupIDs { get; set; }
            }
        }
    }
