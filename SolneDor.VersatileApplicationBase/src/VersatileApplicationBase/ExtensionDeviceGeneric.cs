/*
 * Connects an external video-analytics ApiChannel to the extension device. It mirrors the
 * channel's rules into the stored channel entity and turns the channel's alerts and bad-state
 * changes into trigger announcements. It also forwards the channel's tracking metadata, rule
 * shapes and per-rule counts as tracking data. In active mode, requested frames are queued and a
 * worker thread feeds them to the channel. In passive mode, the channel delivers metadata through
 * events, and a 200 ms timer sends a target-less tracking container between deliveries. That timer
 * is paused while real metadata or alert metadata goes out. Counts gathered in
 * RuleCountsForTrackingData are attached to every container that SendMetadata builds.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VcaApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;

namespace SolneDor.VersatileApplicationBase {
    public class ExtensionDeviceGeneric : ExtensionDevice {

        #region "VcaApiWrapper init"

        private readonly ApiChannel ExternalChannel;

        #endregion "VcaApiWrapper init"

        private readonly Timer SendEmptyMetaDataTimer;

        private readonly Timer RestartEmptyMetaSendingTimer;

        /// <summary>
        /// True for both Counting and AlertingAndCounting, so a channel that only alerts skips the
        /// start-count seeding.
        /// </summary>
        private bool IsCounting => ExternalChannel.IsAlertingOrCounting == AlertingType.Counting || ExternalChannel.IsAlertingOrCounting == AlertingType.AlertingAndCounting;

        /// <summary>
        /// Receives every count change that matches an internal rule, together with its change
        /// time, rule ID, channel ID and installation.
        /// </summary>
        private readonly CountingEventWriteCache MyCountingCache = new CountingEventWriteCache();

        /// <summary>
        /// One entry per rule ID. Its running total is copied into every outgoing tracking
        /// container by SendMetadata.
        /// </summary>
        private readonly List<TrackingDataCount> RuleCountsForTrackingData = new List<TrackingDataCount>();

        private readonly bool IsActiveChannel;

        /// <summary>
        /// Looked up afresh from the installation on every access; CheckForChannelChanges uses it
        /// to hand out IDs and to add, delete and write entities.
        /// </summary>
        private IEntityAgent EntAgent => InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent;

        /// <summary>
        /// Holds Busy until the channel first raises ChannelStateChanged; GetViewState reports the
        /// name of this value.
        /// </summary>
        private ChannelState MyChannelState = ChannelState.Busy;
        /// <summary>
        /// -1 means the trigger child has not been found yet. The first bad-signal announcement
        /// searches for it and caches the result. If no child matches, the value stays -1 and the
        /// search runs again next time.
        /// </summary>
        private long TriggerIdBadSignal = -1;
        /// <summary>
        /// Same caching rule as TriggerIdBadSignal, but for the unknown-view trigger child.
        /// </summary>
        private long TriggerIdUnknownView = -1;
        /// <summary>
        /// The last target sent as an ordinary (non-alert) target. SendMetadata substitutes it for
        /// an alert target that has no bounding box.
        /// </summary>
        private TrackingDataTarget lastTrackingDataTarget = new TrackingDataTarget();

        /// <summary>
        /// In active mode only the image worker is started and both timers stay null. In passive
        /// mode the camera ID is read and the empty-metadata heartbeat begins at once.
        /// </summary>
        public ExtensionDeviceGeneric(long id, ApiChannel channel, bool isActiveChannel) : base(id, isActiveChannel, new Guid()) {
            ExternalChannel = channel;
            if (isActiveChannel) {
                StartImageWorker();
            } else {
                InitCamSpecificProperties();
                // Repeats every 200 ms on a thread-pool thread until it is disabled. Each tick
                // sends a container without real targets.
                SendEmptyMetaDataTimer = new Timer(200d) {
                    AutoReset = true
                };
                SendEmptyMetaDataTimer.Elapsed += SendEmptyMetaDataTimer_Elapsed;
                SendEmptyMetaDataTimer.Start();
                // Not started here; an alert with a target starts it, and its handler turns the
                // heartbeat back on after 5000 ms.
                RestartEmptyMetaSendingTimer = new Timer(5000d);
                RestartEmptyMetaSendingTimer.Elapsed += RestartEmptyMetaSendingTimer_Elapsed;
            }
            IsActiveChannel = isActiveChannel;

            // Handlers are attached before the init calls below, so any event the channel raises
            // from this point on reaches them.
            ExternalChannel.AlertOccurred += ExternalChannel_AlertOccurred;
            ExternalChannel.ChannelStateChanged += ExternalChannel_ChannelStateChanged;
            ExternalChannel.CountChanged += ExternalChannel_CountChanged;
            ExternalChannel.ErrorOccured += ExternalChannel_ErrorOccurred;
            ExternalChannel.ChannelChanged += ExternalChannel_ChannelChanged;
            ExternalChannel.MetaDataAvailable += ExternalChannel_MetaDataAvailable;
            try
            {
                // Only these two device types get an init call here; any other type is left
                // uninitialised by the constructor.
                switch (channel.ThirdPartyChannelType)
                {
                    case VcaApi.DeviceType.ActiveTrackerConsumer:
                        // A consumer starts with zero dimensions; WorkWithImage calls
                        // InitActiveChannel again with the real frame size on the first frame.
                        channel.InitActiveChannel(0, 0, 0);
                        break;
                    case VcaApi.DeviceType.PassiveTrackerProvider:
                        channel.InitPassiveChannel();
                        break;
                }
                // Rules are synced into DeviceConfig first, because InitCachedRuleCounts walks
                // DeviceConfig's rules to seed their start counts.
                CheckForChannelChanges();
                InitCachedRuleCounts();
            } catch (Exception ex) {
                // A failure in any of the three steps is only logged, so the device stays
                // constructed with its handlers attached.
                DeviceLog.Error(nameof(ExtensionDeviceGeneric), string.Format("Failed to call init method of channel with name {0} and ID {1} with error: {2}", channel.Name, channel.ID, ex));
            }
        }

        /// <summary>
        /// Seeds one count entry per internal rule from the recognition agent's stored start count.
        /// Nothing happens when the installation has no recognition agent or the channel is not
        /// counting.
        /// </summary>
        private void InitCachedRuleCounts() {
            RecognitionAgent r = InstallationManager.GetInstance().GetInstallation(DeviceConfig.InstallationID).RecognitionAgent;
            if (r != null && IsCounting) {
                // Clearing first makes each seeded entry equal the start count, instead of adding
                // it to a total already held.
                RuleCountsForTrackingData.Clear();
                if (DeviceConfig is VcaApiChannelEntity c) {
                    foreach (VideoAnalysisRuleGeneric have in c.Rules) {
                        long cachedCount = r.GetRuleStartCount(DeviceConfig.ID, have.UniqueID, have.TypeOfCountingAccumulationForLiveMode);
                        // AddCountForTransfer adds to an existing entry, so two rules sharing a
                        // UniqueID would end up with the sum of their start counts.
                        AddCountForTransfer(have.UniqueID, have.RuleName, cachedCount);
                    }
                }
            }
        }

        /// <summary>
        /// Stopping the timer inside its own handler makes it fire only once per Start. It then
        /// lets the 200 ms heartbeat run again.
        /// </summary>
        private void RestartEmptyMetaSendingTimer_Elapsed(object sender, ElapsedEventArgs e) {
            RestartEmptyMetaSendingTimer.Stop();
            SendEmptyMetaDataTimer.Enabled = true;
        }

        /// <summary>
        /// A null metadata makes SendMetadata send one default target along with the current rule
        /// shapes and counts.
        /// </summary>
        private void SendEmptyMetaDataTimer_Elapsed(object sender, ElapsedEventArgs e) {
            if (!IsActiveChannel) {
                SendMetadata(null, TimeConversion.DateTimeToLong(DateTime.Now), false);
            }
        }

        /// <summary>
        /// Any earlier worker thread is aborted before a new one is created. The new thread loops
        /// while WorkingWithImages is true.
        /// </summary>
        private void StartImageWorker() {
            if (ImageWorker != null) {
                ImageWorker.Abort();
            }
            ImageWorker = new System.Threading.Thread(ImageWorkingLoop);
            ImageWorker.Start();
            DeviceLog.Info(nameof(StartImageWorker), "Image worker started!");
        }

        #region "VcaApiWrapper stuff"

        /// <summary>
        /// The channel reports rule or setting changes, and they are synced into the stored entity
        /// through the same routine the constructor uses.
        /// </summary>
        private void ExternalChannel_ChannelChanged(object sender, EventArgs e) {
            CheckForChannelChanges();
        }

        /// <summary>
        /// Each error index the channel reports is turned into its description and logged. A null
        /// list logs nothing.
        /// </summary>
        protected void ExternalChannel_ErrorOccurred(object sender, EventArgs e) {
            try {
                List<int> errorIndexes = ExternalChannel.GetErrorList();
                if (errorIndexes != null) {
                    for (int i = 0; i < errorIndexes.Count; i++) {
                        string errorDescription = ExternalChannel.GetErrorDescription(errorIndexes[i]);
                        DeviceLog.Error(nameof(ExternalChannel_ErrorOccurred), errorDescription);
                    }
                }
            } catch (Exception ex) {
                DeviceLog.Error(nameof(ExternalChannel_ErrorOccurred), "Failed to get error description with error: " + ex.Message);
            }
        }

        /// <summary>
        /// Each reported count is matched to an internal rule by UniqueID equal to CauseId, then
        /// written to the counting cache and added to the transfer totals.
        /// </summary>
        protected void ExternalChannel_CountChanged(object sender, EventArgs e) {
            try {
                List<Count> counts = new List<Count>();
                counts.AddRange(ExternalChannel.GetCountList());
                for (int i = 0; i < counts.Count; i++) {
                    if (DeviceConfig is VcaApiChannelEntity c) {
                        // Counts are ignored without a log entry when DeviceConfig is not a
                        // VcaApiChannelEntity.
                        VideoAnalysisRuleGeneric foundRule = c.Rules.Find(item => item.UniqueID == counts[i].CauseId);
                        if (foundRule != null) {
                            MyCountingCache.Write(counts[i].LastChange, counts[i].Counter, counts[i].CauseId, DeviceConfig.ID, MyInstallationGuid);
                            // The counter is added, not assigned: an entry at 10 that receives a
                            // Counter of 3 becomes 13.
                            AddCountForTransfer(counts[i].CauseId, foundRule.RuleName, counts[i].Counter);
                        } else {
                            DeviceLog.Error(nameof(ExternalChannel_CountChanged), "Cannot find internal rule with ID: " + counts[i].CauseId);
                        }
                    }
                }
            } catch (Exception ex) {
                DeviceLog.Error(nameof(ExternalChannel_CountChanged), ex.Message);
            }
        }

        protected void ExternalChannel_ChannelStateChanged(object sender, EventArgs e) {
            try {
                // The new state is stored before announcing, so GetViewState reflects it even if
                // the announcement fails.
                MyChannelState = ExternalChannel.GetChannelState;
                // Only BadSignal and UnknownView lead to announcements; every other state just
                // updates MyChannelState.
                switch (MyChannelState) {
                    case ChannelState.BadSignal:
                        AnnounceBadSignal();
                        break;

                    case ChannelState.UnknownView:
                        AnnounceUnknownView();
                        break;
                }
            } catch (Exception ex) {
                DeviceLog.Error("ExternalChannel_AnnounceChannelState", ex.Message);
            }
        }

        /// <summary>
        /// Each reported alert is resolved from the channel's rule index to an internal rule
        /// through ThirdPartyID, and that rule's trigger is announced. In passive mode, an alert
        /// carrying a tracked object is also sent as alert metadata.
        /// </summary>
        protected void ExternalChannel_AlertOccurred(object sender, EventArgs e) {
            try {
                List<Alert> foundAlerts = new List<Alert>(ExternalChannel.GetAlerts());
                if (foundAlerts.Count > 0) {
                    for (int j = 0; j < foundAlerts.Count; j++) {
                        Alert CurrAlert = foundAlerts[j];
                        Rule causingRule = null;
                        // Indexes below zero (-1 means no rule) and indexes above the last rule
                        // are rejected here, so such an alert is skipped without aborting the
                        // remaining alerts of this batch.
                        if (CurrAlert.AlertingRuleIndex < 0 || CurrAlert.AlertingRuleIndex > ExternalChannel.Rules.Count - 1) {
                            DeviceLog.Warn(nameof(ExternalChannel_AlertOccurred), "Rule index is too high");
                        } else {
                            // With three external rules, indexes 0 to 2 are accepted and Rules[2]
                            // is the last one. Index 3 or -1 takes the warning branch and leaves
                            // causingRule null.
                            causingRule = ExternalChannel.Rules[CurrAlert.AlertingRuleIndex];
                        }
                        if (causingRule == null) {
                            DeviceLog.Warn(nameof(ExternalChannel_AlertOccurred), string.Format("No fitting rule found in external system for rule with external ID {0}.", CurrAlert.AlertingRuleIndex));
                        } else {
                            if (DeviceConfig is VcaApiChannelEntity channelEntity) {
                                // Internal and external rules are linked only by ThirdPartyID, as
                                // set up in CheckForChannelChanges.
                                VideoAnalysisRuleGeneric rule = channelEntity.Rules.Find(item => item.ThirdPartyID.Equals(causingRule.ThirdPartyID));
                                if (rule != null) {
                                    DeviceLog.Info(nameof(ExternalChannel_AlertOccurred), string.Format("Alert for internal rule with name {0} occurred", rule.RuleName));
                                    AnnounceTrigger(rule.TriggerID);
                                } else {
                                    DeviceLog.Warn(nameof(ExternalChannel_AlertOccurred), "Rule has no SolnedorId to trigger alerts");
                                }
                            }
                            // The target metadata is sent even when no internal rule matched, as
                            // long as an external rule was found.
                            if (CurrAlert.TObject != null) {
                                MetaData metaData = new MetaData(CurrAlert.TimeOfEvent);
                                metaData.Targets.Add(CurrAlert.TObject);
                                // In passive mode the heartbeat is paused, the alert metadata is
                                // sent with isAlert true, and the restart timer turns the
                                // heartbeat back on 5000 ms later.
                                if (!IsActiveChannel) {
                                    SendEmptyMetaDataTimer.Enabled = false;
                                    SendMetadata(metaData, metaData.Time, true);
                                    if (RestartEmptyMetaSendingTimer != null) {
                                        RestartEmptyMetaSendingTimer.Start();
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                DeviceLog.Error("ExternalChannel_AnnounceAlert", ex.Message);
            }
        }

        /// <summary>
        /// Sends each delivered metadata entry as tracking data. It is raised by the channel, and
        /// it is also called directly from the async frame callback in WorkWithImage.
        /// </summary>
        private void ExternalChannel_MetaDataAvailable(object sender, EventArgs e) {
            try {
                // Works only when the sender is an ApiChannel, because the list is read from the
                // sender rather than from ExternalChannel.
                if (sender is ApiChannel extDevice) {
                    List<MetaData> availableMetaData = extDevice.GetMetaDataList();
                    if (availableMetaData.Count > 0) {
                        // The null checks cover active mode, where the heartbeat timer is never
                        // created.
                        if (SendEmptyMetaDataTimer != null) {
                            SendEmptyMetaDataTimer.Enabled = false;
                        }
                        foreach (MetaData CurrData in availableMetaData) {
                            SendMetadata(CurrData, CurrData.Time, false);
                        }
                        if (SendEmptyMetaDataTimer != null) {
                            // The heartbeat is switched on again after the batch, whatever state
                            // it was in before the batch.
                            SendEmptyMetaDataTimer.Enabled = true;
                        }
                    }
                }
            } catch (Exception v) {
                DeviceLog.Error(nameof(ExternalChannel_MetaDataAvailable), v.Message);
            }
        }

        /// <summary>
        /// Linear search by RuleID: the first match gets delta added, otherwise a new entry is
        /// appended. For example, adding 5 to rule 7 twice leaves a single entry with 10.
        /// </summary>
        public void AddCountForTransfer(long id, string name, long delta) {
            for (int i = 0; i < RuleCountsForTrackingData.Count; i++) {
                if (RuleCountsForTrackingData[i].RuleID == id) {
                    RuleCountsForTrackingData[i].Count += delta;
                    return;
                }
            }
            RuleCountsForTrackingData.Add(new TrackingDataCount(id, name, delta));
        }

        #endregion "VcaApiWrapper stuff"

        #region "Announce"

        /// <summary>
        /// Sends the bad-signal error message, then announces the channel's bad-signal trigger as a
        /// TriggerForClient event.
        /// </summary>
        protected void AnnounceBadSignal() {
            try {
                ErrorHelper.SendErrorMessage(ID, "[" + ID + "] " + string.Format(TextResources.Resource1.VcaBadSignalMessageBody, DeviceConfig.Name), TextResources.Resource1.VcaBadSignalMessageSubject, (EventType)EventID.ETVcaBadSignal, ID, (ErrorCode)ErrorCodes.ECVasErrorRule, MyInstallationGuid);
                if (TriggerIdBadSignal == -1) {
                    var entityAgent = EntityAgentExtensions.GetHeavyweightEntityByID<HeavyweightEntity>(InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent, DeviceConfig.ID).ReturnValue;
                    // The last child of type VCABadSignalTrigger wins if several match. The ID is
                    // cached so later calls skip this lookup.
                    foreach (HeavyweightEntity current in entityAgent.Children) {
                        if ((int)current.Type == (int)EntityType.VCABadSignalTrigger) {
                            TriggerIdBadSignal = current.ID;
                        }
                    }
                }
                // The event gets the installation's next ID, and the current time is taken when
                // the event is built.
                var evt = new BusinessLogic.HeavyweightEvents.TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), TriggerIdBadSignal, -1L, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(evt);
            } catch (Exception ex) {
                DeviceLog.Error(nameof(AnnounceBadSignal), ex.Message);
            }
        }

        /// <summary>
        /// Works like AnnounceBadSignal, but finds its trigger among the lightweight entity's
        /// physical children instead of the heavyweight entity's children.
        /// </summary>
        protected void AnnounceUnknownView() {
            try {
                ErrorHelper.SendErrorMessage(ID, "[" + ID + "] " + string.Format(TextResources.Resource1.VcaUnknownViewMessageBody, DeviceConfig.Name), TextResources.Resource1.VcaUnknownViewMessageSubject, (EventType)EventID.ETVcaUnknownView, ID, (ErrorCode)ErrorCodes.ECVasErrorRule, MyInstallationGuid);
                if (TriggerIdUnknownView == -1) {
                    LightweightEntity lEntity = InstallationManager.GetLightweightEntity(MyInstallationGuid, DeviceConfig.ID);
                    var lEntities = lEntity.GetPhysicalChildren();
                    foreach (LightweightEntity current in lEntities) {
                        if ((int)current.Type == (int)EntityType.VCAUnknownViewTrigger) {
                            TriggerIdUnknownView = current.ID;
                        }
                    }
                }
                var evt = new BusinessLogic.HeavyweightEvents.TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), TriggerIdUnknownView, -1L, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(evt);
            } catch (Exception ex) {
                DeviceLog.Error(nameof(AnnounceUnknownView), ex.Message);
            }
        }

        /// <summary>
        /// Sends only the view-restored error message; unlike the other two announcements, no
        /// trigger event is raised.
        /// </summary>
        protected void AnnounceViewRestored() {
            try {
                ErrorHelper.SendErrorMessage(ID, "[" + ID + "] " + string.Format(TextResources.Resource1.VcaViewRestoredMessageBody, DeviceConfig.Name), TextResources.Resource1.VcaViewRestoredMessageSubject, (EventType)EventID.ETVcaRestoredView, ID, (ErrorCode)ErrorCodes.ECVasErrorRule, MyInstallationGuid);
            } catch (Exception ex) {
                DeviceLog.Error(nameof(AnnounceViewRestored), ex.Message);
            }
        }

        /// <summary>
        /// Announces a TriggerForClient for the given trigger ID. Failures are logged and not
        /// thrown, so an alert loop can go on with its next alert.
        /// </summary>
        public void AnnounceTrigger(long triggerID) {
            try {
                var evt = new BusinessLogic.HeavyweightEvents.TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), triggerID, -1L, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(evt);
            } catch (Exception ex) {
                DeviceLog.Error(nameof(AnnounceTrigger), ex.Message);
            }
        }

        #endregion "Announce"

        /// <summary>
        /// Returns the enum member's name, for example "Busy" before the channel has reported any
        /// state.
        /// </summary>
        public override string GetViewState() {
            try {
                return MyChannelState.ToString();
            } catch (Exception ex) {
                DeviceLog.Error(nameof(GetViewState), ex.Message);
                return string.Empty;
            }
        }

        #region "VcaApiWrapper Image working"

        /// <summary>
        /// Frames are queued under the shared lock. When a sixth frame arrives, the oldest is
        /// dropped so at most five wait.
        /// </summary>
        protected override void OnRequestedImageSingleFrames(MediaFrame mediaframe) {
            base.OnRequestedImageSingleFrames(mediaframe);
            lock (ImageWorkerListLock) {
                ImageWorkerList.Add(mediaframe);

                if (ImageWorkerList.Count > 5) {
                    ImageWorkerList.RemoveAt(0);
                    // The 50 ms sleep happens while the lock is held, so the worker cannot dequeue
                    // during it.
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread started by StartImageWorker. It takes the oldest queued frame
        /// and hands it to WorkWithImage, or sleeps 10 ms when the queue is empty.
        /// </summary>
        protected void ImageWorkingLoop() {
            try {
                while (WorkingWithImages) {
                    if (ImageWorkerList.Count > 0) {
                        // WorkWithImage runs inside the lock, so the producer waits until the
                        // current frame has been processed.
                        lock (ImageWorkerListLock) {
                            var mediaframe = ImageWorkerList[0];
                            ImageWorkerList.RemoveAt(0);
                            WorkWithImage(mediaframe.DataArray, mediaframe.Width, mediaframe.Height, mediaframe.TimeStamp);
                        }
                    } else {
                        System.Threading.Thread.Sleep(10);
                    }
                }
            } catch (Exception ex) {
                DeviceLog.Error("Image Worker crashed...");
                DeviceLog.Error(nameof(ImageWorkingLoop), ex.Message);
            }
            DeviceLog.Info("Image Worker stopped...");
        }

        /// <summary>
        /// Builds one tracking container for the given timestamp. It maps the metadata's targets,
        /// then appends every external rule's shape and every count total, trims the container, and
        /// sends it.
        /// </summary>
        protected void SendMetadata(MetaData metaData, long timestamp, bool isAlert) {
            try {
                TrackingDataContainer trackingContainer = new TrackingDataContainer(timestamp);
                //Filling TrackingData
                if (metaData != null) {
                    for (int j = 0; j < metaData.Targets.Count; j++) {
                        TrackingDataTarget trackingDataTarget = new TrackingDataTarget();
                        trackingDataTarget.BoundingBox = metaData.Targets[j].Boundingbox;
                        trackingDataTarget.ClassificationType = Convert(metaData.Targets[j].Classification);
                        trackingDataTarget.FootPrint = metaData.Targets[j].CenterOfFeet;
                        trackingDataTarget.Centroid = metaData.Targets[j].CenterOfMass;
                        trackingDataTarget.Color = 0;
                        trackingDataTarget.HistoryPath = metaData.Targets[j].HistoryPath;
                        trackingDataTarget.Id = metaData.Targets[j].ID;
                        trackingDataTarget.IdInLastFrame = metaData.Targets[j].IdInLastFrame;
                        trackingDataTarget.ParentTargetIds.AddRange(metaData.Targets[j].ParentIds);
                        trackingDataTarget.SubTypeHuman = metaData.Targets[j].SubtypeHuman;
                        trackingDataTarget.SubTypeVehicle = metaData.Targets[j].SubtypeVehicle;
                        trackingDataTarget.Age = metaData.Targets[j].Age;
                        // A BreakingRule above -1 marks a target that breached a rule. Such
                        // targets, and every target of an alert, go to AlertTargets instead of
                        // Targets.
                        if (isAlert || metaData.Targets[j].BreakingRule > -1) {
                            //only if it is an alert or target has breached rule
                            if (!trackingDataTarget.BoundingBox.Equals(new Rect())) {
                                //only if bounding rect is set
                                trackingContainer.AlertTargets.Add(trackingDataTarget);

                            } else {
                                //use data from tracking container (last fitting target)
                                trackingContainer.Targets.Add(lastTrackingDataTarget);
                            }
                        } else {
                            trackingContainer.Targets.Add(trackingDataTarget);
                            // Only ordinary targets update the remembered target, so the
                            // substitute always comes from a non-alert target.
                            lastTrackingDataTarget = trackingDataTarget;
                        }
                    }
                } else {
                    // With no metadata, exactly one default target is sent; this is what the
                    // passive heartbeat produces.
                    TrackingDataTarget trackingDataTarget2 = new TrackingDataTarget();
                    trackingContainer.Targets.Add(trackingDataTarget2);
                }
                //Filling LocalRuleData
                foreach (Rule CurrRule in ExternalChannel.Rules) {
                    VcaRuleBase currVcaRuleBase = new VcaRuleBase();
                    // Rule types other than include and exclude keep VcaRuleBase's default
                    // RuleBaseType.
                    if (CurrRule.Type == RuleType.RuleTypeInclude) {
                        currVcaRuleBase.RuleBaseType = VcaRuleBaseType.Include;
                    } else if (CurrRule.Type == RuleType.RuleTypeExclude) {
                        currVcaRuleBase.RuleBaseType = VcaRuleBaseType.Exclude;
                    }
                    foreach (RulePrimitive currPrimitive in CurrRule.Primitives) {
                        currVcaRuleBase.PolyLines.Add(currPrimitive.PolyPoints);
                    }

                    trackingContainer.Rules.Add(currVcaRuleBase);
                }
                //Filling counting data
                if (RuleCountsForTrackingData != null) {
                    // The entries themselves are added. Since AddCountForTransfer changes Count
                    // through the list indexer, TrackingDataCount is a reference type, and later
                    // count changes also alter these objects.
                    trackingContainer.Counts.AddRange(RuleCountsForTrackingData);
                }
                try {
                    // A failure to limit the size is only logged as a warning, and the container
                    // is still sent.
                    trackingContainer.LimitSize(128);
                } catch (Exception ex) {
                    DeviceLog.Warn(string.Format("Limit Size Of Tracking Data: {0}", ex.Message));
                }
                SendTrackingData(trackingContainer);
            } catch (Exception ex) {
                DeviceLog.Error(nameof(SendMetadata), "Failed to send meta data with error: " + ex.Message);
            }
        }

        /// <summary>
        /// A plain numeric cast. It relies on both enumerations using the same numeric values; a
        /// value with no matching member passes through as a bare number.
        /// </summary>
        protected TrackingDataTargetClassification Convert(TrackingObjectClassification c) {
            return (TrackingDataTargetClassification)c;
        }

        /// <summary>
        /// Processes one frame for an active channel. A frame size change, or a restart, makes the
        /// next frame re-initialise the channel with that frame's width and height instead of
        /// analysing it.
        /// </summary>
        protected void WorkWithImage(byte[] image, int videowidth, int videoheight, long timestamp) {
            try {
                if (RestartInProgress)
                    return;
                // The frame's byte length stands in for its size: a change from, say, 921600 to
                // 2764800 bytes forces re-initialisation on this frame.
                if (Oldsize != image.Length) {
                    FirstFrameEver = true;
                    Oldsize = image.Length;
                }
                if (FirstFrameEver) {
                    //suppress sending metadata when the image has been refreshed...
                    FirstFrameEver = false;
                    int throwOut = ExternalChannel.InitActiveChannel(videowidth, videoheight, 3);
                    // A zero return counts as success. Any other value is logged as fatal with its
                    // description, and the device disposes itself.
                    if (throwOut == 0) {
                        DeviceLog.Info("Init Api Channel: " + ExternalChannel.GetErrorDescription(0));
                        FirstFrameEver = false;
                    } else {
                        string errorDesc = ExternalChannel.GetErrorDescription(throwOut);
                        DeviceLog.Fatal(string.Format("Init API Channel failed for {0} with error: {1}", DeviceConfig.Name, errorDesc));
                        //Self-destruction when an error is comming up, because there's no reason left to be alive...
                        Dispose();
                    }
                } else {
                    if (ExternalChannel != null) {
                        //all events are possible when metadata outputmode is DisabledCallback (2), 
                        //otherwise the metadata will always be returned by thirdparty processor.
                        switch (ExternalChannel.SendingMetaData) {
                            case MetaDataMode.EnabledCallback:
                            case MetaDataMode.DisabledCallback:
                                MetaData returnMeta = ExternalChannel.ProcessFrame(image, timestamp);
                                if (returnMeta != null) {
                                    SendMetadata(returnMeta, timestamp, false);
                                }
                                break;

                            //Performance could be increased if external system uses callback for delivering metadata.
                            //process frame and receive metadata can be done aync, then.
                            case MetaDataMode.EnabledCallbackAsync:
                                // The callback ignores its argument and calls the metadata handler
                                // directly, which reads the delivered list from ExternalChannel.
                                ExternalChannel.ProcessFrameAsync(image, timestamp, ar => {
                                    //async directly execute handler for available meta data in this case!
                                    ExternalChannel_MetaDataAvailable(ExternalChannel, EventArgs.Empty);
                                });
                                break;
                            default:
                                ExternalChannel.ProcessFrame(image, timestamp);
                                break;
                        }
                    }
                }
            } catch (Exception ex) {
                DeviceLog.Error("WorkWithImage", ex.Message);
            }
        }

        #endregion "VcaApiWrapper Image working"

        #region " Reinit / Dispose "

        /// <summary>
        /// Re-applies configuration after the stored entity was edited. The config from before
        /// base.EntityChanged is compared with the one after it, so that only changed camera,
        /// credential and external-service settings are pushed to the channel.
        /// </summary>
        public override void EntityChanged() {
            EntityChangeInProgress = true;

            try {
                // The heartbeat is paused for the whole reconfiguration. The finally block turns
                // it on again only if the device is still enabled.
                if (SendEmptyMetaDataTimer != null) {
                    SendEmptyMetaDataTimer.Enabled = false;
                }
                AnalyticsDevice beforeEntityEdit = DeviceConfig;
                base.EntityChanged();
                if (DeviceConfig.Enabled) {
                    DeviceLog.Info(nameof(EntityChanged), "Reinit after entity changed: STARTED.");
                    //update generic parameters sent with init. camera
                    UpdateExternalGenericParameters();
                    // Active channels restart the camera stream and then do an internal restart,
                    // which makes the next frame re-initialise the channel.
                    if (IsActiveChannel) {
                        //will restart camera stream which will implicitly restart channel and eek..
                        ReInitCam();
                        //internal restart as fallback when camera doesn't support restart...
                        InternalRestart();
                    }
                    // A changed camera or video classification resets the tracking data writer's
                    // connection; passive channels also re-read the camera ID first.
                    if (beforeEntityEdit.CameraID != DeviceConfig.CameraID || beforeEntityEdit.VideoClassification != DeviceConfig.VideoClassification) {
                        DeviceLog.Info(nameof(EntityChanged), "Reinit tracking data writer after camera changed.");
                        if (!IsActiveChannel) {
                            InitCamSpecificProperties();
                        }
                        TrackingDataWriter.ResetConnection();
                    }

                    VcaApiChannelEntity oldConfig = beforeEntityEdit as VcaApiChannelEntity;
                    VcaApiChannelEntity newConfig = DeviceConfig as VcaApiChannelEntity;
                    // Module-wide authentication takes precedence and leaves the credentials
                    // alone. Otherwise the channel's own credentials are pushed when they are new
                    // or changed, and when authentication is off, empty strings are passed
                    // instead.
                    if (newConfig != null && newConfig.UseAuthenticationParametersFromModule) {
                        //Noting to do
                        if (oldConfig != null && oldConfig.UseAuthenticationParametersFromModule != newConfig.UseAuthenticationParametersFromModule) {
                        }
                    }
                    else if (newConfig != null && newConfig.UseAuthentication) {
                        if (oldConfig != null && oldConfig.UseAuthentication) {
                            if (!newConfig.Username.Equals(oldConfig.Username) || !newConfig.Password.Equals(oldConfig.Password)) {
                                ExternalChannel.SetCredentials(newConfig.Username, newConfig.Password);
                            }
                        } else {
                            ExternalChannel.SetCredentials(newConfig.Username, newConfig.Password);
                        }
                    } else {
                        ExternalChannel.SetCredentials("", "");
                    }
                    // Service parameters are pushed when the service is switched on or off, or
                    // when host or port change while it stays on. A switch to off passes an empty
                    // host and port -1.
                    if (newConfig != null && oldConfig != null && oldConfig.UseExternalService != newConfig.UseExternalService) {
                        //use external service changed, so set new values accordingly
                        if (!newConfig.UseExternalService) {
                            ExternalChannel.SetExternalServiceParameters("", -1);
                        } else {
                            ExternalChannel.SetExternalServiceParameters(newConfig.ExternalServiceHostnameOrIP, newConfig.ExternalServicePort);
                        }
                    } else if ((newConfig != null) && (oldConfig != null) && (oldConfig.UseExternalService) && (newConfig.UseExternalService)) {
                        //both are enabled, check for config changes
                        if (!oldConfig.ExternalServiceHostnameOrIP.Equals(newConfig.ExternalServiceHostnameOrIP) || oldConfig.ExternalServicePort != newConfig.ExternalServicePort) {
                            ExternalChannel.SetExternalServiceParameters(newConfig.ExternalServiceHostnameOrIP, newConfig.ExternalServicePort);
                        }
                    }
                    // Passive channels are re-initialised after all settings have been applied, so
                    // that the init sees the new values.
                    if (!IsActiveChannel) {
                        ExternalChannel.InitPassiveChannel();
                    }

                    // Counts are re-seeded from the recognition agent for the edited rules;
                    // InitCachedRuleCounts clears the list again itself.
                    if (IsCounting) {
                        RuleCountsForTrackingData.Clear();
                        InitCachedRuleCounts();
                    }
                    DeviceLog.Info(nameof(EntityChanged), "Reinit after entity changed: DONE.");
                } else {
                    // A device that was disabled by the edit disposes itself instead of
                    // reinitialising.
                    Dispose();
                }
            } catch (Exception ex) {
                DeviceLog.Error(nameof(EntityChanged), ex.Message + ex.StackTrace);
            } finally {
                if (SendEmptyMetaDataTimer != null && DeviceConfig.Enabled) {
                    SendEmptyMetaDataTimer.Enabled = true;
                }
            }
            // The flag is cleared only after the finally block, so it stays set while the
            // heartbeat is being re-enabled.
            EntityChangeInProgress = false;
        }

        /// <summary>
        /// Shuts the device down. The worker loop ends at its next check of WorkingWithImages, the
        /// channel is disposed and its handlers detached, and both timers are stopped and released.
        /// </summary>
        public override void Dispose() {
            base.Dispose();

            WorkingWithImages = false;

            if (ExternalChannel != null) {
                ExternalChannel.Dispose();
                ExternalChannel.AlertOccurred -= ExternalChannel_AlertOccurred;
                ExternalChannel.ChannelStateChanged -= ExternalChannel_ChannelStateChanged;
                ExternalChannel.CountChanged -= ExternalChannel_CountChanged;
                ExternalChannel.ErrorOccured -= ExternalChannel_ErrorOccurred;
                ExternalChannel.ChannelChanged -= ExternalChannel_ChannelChanged;
                ExternalChannel.MetaDataAvailable -= ExternalChannel_MetaDataAvailable;
            }

            if (SendEmptyMetaDataTimer != null) {
                SendEmptyMetaDataTimer.Stop();
                SendEmptyMetaDataTimer.Dispose();
            }

            if (RestartEmptyMetaSendingTimer != null) {
                RestartEmptyMetaSendingTimer.Stop();
                RestartEmptyMetaSendingTimer.Dispose();
            }
        }

        /// <summary>
        /// Copies the configured camera ID into CameraID. A configured -1 means no camera, and then
        /// the current CameraID is left unchanged.
        /// </summary>
        private void InitCamSpecificProperties() {
            try {
               if (DeviceConfig != null) {
                    if (DeviceConfig.CameraID == -1L) {
                        DeviceLog.Info(nameof(InitCamSpecificProperties), string.Format("There has no camera been defined for the internal channel with name {0} and ID {1}.", DeviceConfig.Name, DeviceConfig.ID));
                        return;
                    }
                    CameraID = DeviceConfig.CameraID;
                }
            } catch (Exception ex) {
                DeviceLog.Error(nameof(InitCamSpecificProperties), ex.Message);
            }
        }

        /// <summary>
        /// Makes the stored channel entity follow the external channel. Enabled, configuration URL
        /// and each rule's name, enabled flag, polylines and type are copied from the channel. New
        /// external rules get internal rules and trigger entities, and internal rules missing from
        /// the channel are removed along with their triggers. The entity is written back once, and
        /// only if something changed.
        /// </summary>
        private void CheckForChannelChanges() {
            DeviceLog.Info(nameof(CheckForChannelChanges), "Checking for channel changes: STARTED");
            try {
                if (DeviceConfig is VcaApiChannelEntity) {
                    bool changed = false;
                    VcaApiChannelEntity newEntity = DeviceConfig as VcaApiChannelEntity;
                    if (newEntity.Enabled != ExternalChannel.Enabled) {
                        newEntity.Enabled = ExternalChannel.Enabled;
                        changed = true;
                    }
                    if (!newEntity.ConfigurationUrl.Equals(ExternalChannel.ConfigurationUrl)) {
                        newEntity.ConfigurationUrl = ExternalChannel.ConfigurationUrl;
                        changed = true;
                    }
                    //Check which rules are already existing
                    List<Rule> existingRules = new List<Rule>(ExternalChannel.Rules);
                    foreach (Rule externalRule in existingRules) {
                        //get equivalent internal rule by ExternalID
                        VideoAnalysisRuleGeneric internalRule = newEntity.Rules.Find(item => item.ThirdPartyID == externalRule.ThirdPartyID);
                        if (internalRule == null) {
                            //no rule in SES found...so add it to SES channel config
                            VideoAnalysisRuleGeneric rule = new VideoAnalysisRuleGeneric {
                                UniqueID = EntAgent.NextId,
                                RuleName = externalRule.Name,
                                ThirdPartyID = externalRule.ThirdPartyID,
                                TriggerID = EntAgent.NextId
                            };
                            foreach (RulePrimitive currPrim in externalRule.Primitives) {
                                rule.RuleDescription.PolyLines.Add(currPrim.PolyPoints);
                            }
                            if (externalRule.Type == RuleType.RuleTypeExclude) {
                                rule.RuleDescription.RuleBaseType = VcaRuleBaseType.Exclude;
                            } else if (externalRule.Type == RuleType.RuleTypeInclude) {
                                rule.RuleDescription.RuleBaseType = VcaRuleBaseType.Include;
                            }
                            newEntity.Rules.Add(rule);

                            // The external rule is given the new internal rule's UniqueID as its
                            // ID.
                            externalRule.ID = rule.UniqueID;
                            DeviceLog.Info(nameof(CheckForChannelChanges), string.Format("Rule with name {0} added to channel with name {1} and ID {2}.", rule.RuleName, newEntity.Name, newEntity.ID));

                            TriggerEntity triggerEnt = new TriggerEntity(rule.TriggerID, rule.RuleName, EntityType.VCABreachedRuleTrigger, (int)EventID.ETVcaRuleBreached);
                            // A failed trigger creation is logged, but the rule is still kept and
                            // counts as a change.
                            Error err = EntAgent.AddEntityWithoutPhysicalParent(triggerEnt, newEntity.ID);
                            if (err != Error.OK) {
                                DeviceLog.Error(nameof(CheckForChannelChanges), string.Format("Failed to add trigger for rule with name {0} with error: {1}.", triggerEnt.Name, err));
                            }

                            changed = true;
                        } else {
                            //internal rule loaded;
                            //check properties
                            if (!externalRule.Name.Equals(internalRule.RuleName)) {
                                internalRule.RuleName = externalRule.Name;
                                changed = true;
                            }
                            if (externalRule.Enabled != internalRule.Enabled) {
                                internalRule.Enabled = externalRule.Enabled;
                                changed = true;
                            }
                            // When the number of polylines differs, for example two stored against
                            // three external primitives, all polylines are rebuilt from the
                            // external ones.
                            if (internalRule.RuleDescription.PolyLines.Count != externalRule.Primitives.Count) {
                                internalRule.RuleDescription.PolyLines.Clear();
                                foreach (RulePrimitive currPrim in externalRule.Primitives) {
                                    internalRule.RuleDescription.PolyLines.Add(currPrim.PolyPoints);
                                }
                                changed = true;
                            } else {
                                //PolyPoints
                                int primitiveIndex = 0;
                                foreach (RulePrimitive externalRulePrimitive in externalRule.Primitives) {
                                    var internalPointList = internalRule.RuleDescription.PolyLines[primitiveIndex];
                                    // With equal polyline counts, a polyline whose point count
                                    // differs is replaced as a whole. Otherwise points are
                                    // compared one by one, so a stored point (1,2) facing an
                                    // external (1,3) is overwritten in place.
                                    if (internalPointList.Count != externalRulePrimitive.PolyPoints.Count) {
                                        internalRule.RuleDescription.PolyLines[primitiveIndex].Clear();
                                        internalRule.RuleDescription.PolyLines[primitiveIndex].AddRange(externalRulePrimitive.PolyPoints);
                                        changed = true;
                                    } else {
                                        int pointIndex = 0;
                                        foreach (Point loopPoint in externalRulePrimitive.PolyPoints) {
                                            var internalPoint = internalPointList[pointIndex];
                                            if (internalPoint.X != loopPoint.X || internalPoint.Y != loopPoint.Y) {
                                                internalPointList[pointIndex] = loopPoint;
                                                changed = true;
                                            }
                                            pointIndex++;
                                        }
                                    }
                                    primitiveIndex++;
                                }
                            }
                            if (externalRule.Type == RuleType.RuleTypeExclude) {
                                if (internalRule.RuleDescription.RuleBaseType != VcaRuleBaseType.Exclude) {
                                    //rule type is different
                                    internalRule.RuleDescription.RuleBaseType = VcaRuleBaseType.Exclude;
                                    changed = true;
                                }
                            } else if (externalRule.Type == RuleType.RuleTypeInclude) {
                                if (internalRule.RuleDescription.RuleBaseType != VcaRuleBaseType.Include) {
                                    //rule type is different
                                    internalRule.RuleDescription.RuleBaseType = VcaRuleBaseType.Include;
                                    changed = true;
                                }
                            }
                        }
                    }

                    //now search for internal rules which are not stored in the application anymore...

                    List<VideoAnalysisRuleGeneric> removedRules = new List<VideoAnalysisRuleGeneric>();
                    // Missing rules are collected first and removed afterwards, so that Rules is
                    // not changed while it is being enumerated.
                    foreach (VideoAnalysisRuleGeneric internalRule in newEntity.Rules) {
                        Rule externalRule = ExternalChannel.Rules.Find(item => item.ThirdPartyID == internalRule.ThirdPartyID);
                        if (externalRule == null) {
                            removedRules.Add(internalRule);
                        }
                    }
                    List<long> removedRuleIDs = new List<long>();
                    foreach (VideoAnalysisRuleGeneric removedRule in removedRules) {
                        newEntity.Rules.Remove(removedRule);
                        // The trigger ID is recorded rather than the rule ID, because the rule's
                        // trigger entity is what gets deleted from the entity agent.
                        removedRuleIDs.Add(removedRule.TriggerID);
                        DeviceLog.Info(nameof(CheckForChannelChanges), string.Format("Removed rule with name {0} from channel with name {1} and ID {2}.", removedRule.RuleName, newEntity.Name, newEntity.ID));
                        changed = true;
                    }
                    foreach (long currRemovedId in removedRuleIDs) {
                        Error err = EntAgent.DeleteEntity(currRemovedId);
                        if (err != Error.OK) {
                            DeviceLog.Error(nameof(CheckForChannelChanges), string.Format("Failed to delete trigger with ID {0}.", currRemovedId));
                        }
                    }

                    // DeviceConfig is replaced before the write, so the device uses the updated
                    // rules even if SetEntity reports an error.
                    if (changed) {
                        DeviceConfig = newEntity;
                        Error err = EntAgent.SetEntity(newEntity);
                        if (err != Error.OK) {
                            DeviceLog.Error(nameof(CheckForChannelChanges), string.Format("Failed to write entity with name {0} and ID {1} back to server. Error: {2}.", newEntity.Name, newEntity.ID, err));
                        }
                    }
                }
            } catch (Exception ex) {
                DeviceLog.Error(nameof(CheckForChannelChanges), ex.Message);
            }
            DeviceLog.Info(nameof(CheckForChannelChanges), "Checking for channel changes: DONE");
        }

        /// <summary>
        /// Setting FirstFrameEver makes the next frame in WorkWithImage re-initialise the channel
        /// with that frame's dimensions.
        /// </summary>
        public override void InternalRestart() {
            base.InternalRestart();
            FirstFrameEver = true;
        }

        /// <summary>
        /// Replaces the channel's generic parameters with the pairs from the current config. If the
        /// config is not a VcaApiChannelEntity, the list is left empty.
        /// </summary>
        private void UpdateExternalGenericParameters() {
            VcaApiChannelEntity newConfig = DeviceConfig as VcaApiChannelEntity;
            try {
                // A missing list is created first, so the Clear and Add calls below always have a
                // list to work on.
                if (ExternalChannel.GenericParameters == null) {
                    ExternalChannel.GenericParameters = new List<Tuple<string, string>>();
                }
                ExternalChannel.GenericParameters.Clear();

                if (newConfig != null) {
                    foreach (GenericParameterSet parameterset in newConfig.GenericParameters) {
                        Tuple<string, string> tuple = new Tuple<string, string>(parameterset.Item1, parameterset.Item2);
                        ExternalChannel.GenericParameters.Add(tuple);
                    }
                }
            } catch (Exception ex) {
                // A failure is logged only when the config is a VcaApiChannelEntity; otherwise it
                // passes without a log entry.
                if (newConfig != null) {
                    DeviceLog.Error(nameof(UpdateExternalGenericParameters), string.Format("Failed to set generic parameters for internal channel with name {0} and ID {1} with error {2}!", newConfig.Name, newConfig.ID, ex));
                }
            }
        }

        #endregion " Reinit / Dispose "
    }
}
