/*
 * Bridges one external video-analytics channel into the host's device model. Init initialises the
 * channel and subscribes to its alert, state, error, change, metadata and LPR events, then mirrors
 * the channel's rules and LPR lanes into the stored channel entity. Tracking metadata becomes a
 * TrackingDataContainer that is sent on. For passive non-LPR channels, a 200 ms timer sends
 * rule-only containers whenever no real metadata arrives. LPR reads are checked against per-lane
 * caches keyed by third-party lane ID, stored, optionally exported as XML and emailed, and
 * announced as triggers. Active channels receive camera frames through a queue of at most five
 * frames that a worker thread drains.
 */
using Lanratra.Analytics.Adapter;
using Lanratra.Analytics.Contract.DataClasses;
using Lanratra.Analytics.Contract.Enums;
using Lanratra.Analytics.Contract.Interfaces;
using RestSharp;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.VersatileApplicationBase.GenericAnalytics.LocalizedStrings;
using SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition;
using SolneDor.VersatileApplicationBase.LprExport;
using SolneDor.VersatileApplicationBase.VaCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace SolneDor.VersatileApplicationBase.GenericAnalytics
{
    public class ExtensionDeviceGeneric : ExtensionDevice
    {
        /// <summary>
        /// The wrapped external channel. Its runtime type controls behaviour: ActiveChannel is fed
        /// frames by this device, PassiveChannel analyses on its own, and an ExtendedActiveChannel
        /// asking for original frames receives converted MediaFrames instead of raw bytes.
        /// </summary>
        private readonly Channel _externalChannel;
        /// <summary>
        /// Created in Init only for passive channels that are not LPR channels, and null otherwise.
        /// This is why the start and stop helpers check for null before touching it.
        /// </summary>
        private Timer _sendEmptyMetaDataTimer;
        /// <summary>
        /// Created next to the empty-metadata timer with a 5000 ms interval. Its handler restarts
        /// that timer's countdown. Dispose stops and disposes it.
        /// </summary>
        private Timer _restartEmptyMetaSendingTimer;
        /// <summary>
        /// Computed once in the constructor with the same test that is passed to the base
        /// constructor, so it cannot drift from the base class's view of the channel kind.
        /// </summary>
        private readonly bool _isActiveChannel;
        /// <summary>
        /// Assigned only in InitLPRSpecificStuff. ReloadCaches and ProcessLPRMetaData rely on it,
        /// so they depend on Init having run for an LPR channel.
        /// </summary>
        private IRecognitionAgent _recognitionAgent;
        /// <summary>
        /// Name of the entity found at DeviceConfig.REID. It is handed to email macro resolution
        /// and stays null if that lookup fails.
        /// </summary>
        private string _moduleName;
        private readonly ITimeService _timeService;
        /// <summary>
        /// Decides, per heavyweight event, whether the lane caches must be rebuilt and whether a
        /// lane change must be pushed to the external channel.
        /// </summary>
        private readonly LprCacheEventCheck _lprCacheEventCheck;
        /// <summary>
        /// Maps each lane's third-party ID to its cache. It is created in InitLPRSpecificStuff, and
        /// existing entries are refilled in place on reload rather than replaced.
        /// </summary>
        private Dictionary<string, LprCache> _lprCaches;
        private readonly GenericAnalyticsRuntime _runtime;
        /// <summary>
        /// Last state reported by the channel, returned as text by GetViewState. Offline until the
        /// first state change arrives.
        /// </summary>
        private ChannelState _myChannelState = ChannelState.Offline;
        /// <summary>
        /// -1 means the bad-signal trigger has not been resolved. It is looked up on the first
        /// announcement, and the lookup repeats on each announcement while no matching child
        /// exists.
        /// </summary>
        private long _triggerIdBadSignal = -1;
        /// <summary>
        /// Same lazy rule as the bad-signal trigger ID, but resolved from the lightweight entity's
        /// physical children.
        /// </summary>
        private long _triggerIdUnknownView = -1;
        /// <summary>
        /// Most recent target that broke no rule. SendMetadata adds it in place of an alert target
        /// whose bounding box is all zero.
        /// </summary>
        private TrackingDataTarget _lastTrackingDataTarget = new TrackingDataTarget();
        /// <summary>
        /// Serialises CheckForChannelChanges runs started by ChannelChanged events, so two syncs
        /// cannot edit the same rule lists at once.
        /// </summary>
        private readonly object _externalChannelChannelChangedLock = new object();

        /// <summary>
        /// True only for an ExtendedActiveChannel that requests original frames.
        /// OnRequestedImageSingleFrames then lets compressed video frames through instead of
        /// dropping them.
        /// </summary>
        protected override bool OriginalFormat => _externalChannel is ExtendedActiveChannel { IsOriginalFrameNeeded: true };

        /// <summary>
        /// Only settable from outside. SendEmail calls it without a null check, so it must be
        /// assigned before an LPR read whose master data has an email action arrives.
        /// </summary>
        public IGenericEmailHandler EmailHandler { private get; set; }

        /// <summary>
        /// Subscribes to five channel events here. The LPR metadata event is subscribed only in
        /// Init, after InitLPRSpecificStuff has built the lane caches that its handler reads.
        /// </summary>
        public ExtensionDeviceGeneric(IEntityAgent entityAgent, long id, Channel channel, GenericAnalyticsRuntime runtime) : base(entityAgent, id, (channel is ActiveChannel))
        {
            _externalChannel = channel;
            _isActiveChannel = (channel is ActiveChannel);
            _runtime = runtime;

            _externalChannel.AlertOccurred += ExternalChannel_AlertOccurred;
            _externalChannel.ChannelStateChanged += ExternalChannel_ChannelStateChanged;
            _externalChannel.ErrorOccured += ExternalChannel_ErrorOccurred;
            _externalChannel.ChannelChanged += ExternalChannel_ChannelChanged;
            _externalChannel.MetaDataAvailable += ExternalChannel_MetaDataAvailable;

            _timeService = new DefaultTimeService();
            _lprCacheEventCheck = new LprCacheEventCheck(EntityTypeHierarchy.Instance, (EntityType)EntityTypeEnum.LprVcaRuntimeEnvironment);
        }

        /// <summary>
        /// Copies an external lane's edits onto the internal lane with the matching ThirdPartyID. A
        /// name already used by another lane entity (the lane's own ID is excluded from the check)
        /// is rejected with a log entry. The entity is written only when EqualsLprLane reports a
        /// difference. A lane with no internal counterpart is ignored.
        /// </summary>
        private void LaneOnChanged(object sender, EventArgs eventArgs)
        {
            var lane = (LprLane)sender;
            var laneToChange = DeviceConfig.Children.FindAll(a => a.Type == (EntityType)EntityTypeEnum.LprVcaLane).Cast<LprVcaLane>().FirstOrDefault(l => l.ThirdPartyID == lane.Id);
            if (laneToChange is not null)
            {
                if (!EntityAgent.CheckNameIsUniqueForEntityType(lane.Name, (EntityType)EntityTypeEnum.LprVcaLane, laneToChange.ID))
                {
                    DeviceLog.Error("LaneOnChanged", $"LPR VCA Api Lane with Name {lane.Name} already exists in this Installation. Please choose another name");
                }
                else
                {
                    if (!laneToChange.EqualsLprLane(lane))
                    {
                        laneToChange.Name = lane.Name;
                        laneToChange.Area = lane.Area;
                        laneToChange.Enabled = lane.Enabled;
                        EntityAgent.SetEntity(laneToChange);
                    }
                }
            }
        }

        private void TryStopEmptyMetaDataTimer()
        {
            if (_sendEmptyMetaDataTimer != null)
            {
                _sendEmptyMetaDataTimer.Enabled = false;
            }
        }

        private void TryStartEmptyMetaDataTimer()
        {
            if (_sendEmptyMetaDataTimer != null)
            {
                _sendEmptyMetaDataTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Stopping and restarting the empty-metadata timer around each real send restarts its 200
        /// ms countdown. Rule-only containers therefore go out only after 200 ms without real
        /// metadata. Failures are logged and not rethrown to the channel.
        /// </summary>
        private void ExternalChannel_MetaDataAvailable(object sender, MetaData<ObjectTrackingData> metaData)
        {
            try
            {
                TryStopEmptyMetaDataTimer();
                SendMetadata(metaData);
                TryStartEmptyMetaDataTimer();
            }
            catch (Exception ex)
            {
                DeviceLog.Error("ExternalChannel_MetaDataAvailable", ex.Message);
            }
        }

        /// <summary>
        /// A disabled entity drops LPR reads. If Entity is null, the null-conditional comparison is
        /// false and the data is still processed. Errors are logged with the channel name and ID.
        /// </summary>
        private void ExternalChannel_LPRMetaDataAvailable(object sender, MetaData<LprData> metaData)
        {
            try
            {
                if (Entity?.Enabled == false)
                {
                    return;
                }

                ProcessLPRMetaData(metaData);
            }
            catch (Exception ex)
            {
                DeviceLog.Error("ExternalChannel_LPRMetaDataAvailable", $"In channel {_externalChannel.Name}({_externalChannel.Id}) occured an error: {ex}");
            }
        }

        /// <summary>
        /// Pushes an internal lane's Enabled, Name and Area to the external lane with the same
        /// third-party ID. This is the reverse direction of LaneOnChanged. It stops after logging
        /// if the entity cannot be read or no external lane matches.
        /// </summary>
        private void UpdateExternalLane(long laneID)
        {
            var (getError, lprLane) = EntityAgent.GetHeavyweightEntityByID<LprVcaLane>(laneID);
            if (getError != Error.OK)
            {
                DeviceLog.Error(getError.ToString());
                return;
            }

            var changedLane = _externalChannel.GetLprLanes().FirstOrDefault(l => l.Id == lprLane.ThirdPartyID);
            DeviceLog.Debug("UpdateExternalLane", "Reading Lanes from externalChannel to find lane with ThirdpartyID: " + lprLane.ThirdPartyID);
            if (changedLane is null)
            {
                DeviceLog.Warn("UpdateExternalLane", "Did not find lane with ThirdpartyID: " + lprLane.ThirdPartyID);
                return;
            }
            if (!lprLane.EqualsLprLane(changedLane))
            {
                changedLane.Enabled = lprLane.Enabled;
                changedLane.Name = lprLane.Name;
                changedLane.Area = lprLane.Area;
            }
        }

        /// <summary>
        /// The two checks are independent, so a single event can both rebuild the caches and push a
        /// lane update.
        /// </summary>
        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            if (_lprCacheEventCheck.IsCacheUpdateNeeded(obj))
            {
                ReloadCaches();
            }

            if (_lprCacheEventCheck.IsLaneUpdateNeeded(obj))
            {
                this.UpdateExternalLane(obj.SourceID);
            }
        }

        /// <summary>
        /// Rebuilds every lane's cache from the full master-data list. If the fetch fails or
        /// returns null, the existing caches are kept untouched. LoadEntity runs before
        /// DeviceConfig's children are read.
        /// </summary>
        private void ReloadCaches()
        {
            var (getLprMasterDataError, licensePlates) = _recognitionAgent.GetAllLprMasterData();
            if (getLprMasterDataError != Error.OK || licensePlates == null)
            {
                DeviceLog.Warn("ReloadCaches", $"Cannot load master data: {getLprMasterDataError}");
                return;
            }

            this.LoadEntity();
            foreach (var lane in DeviceConfig.Children.FindAll(a => a.Type == (EntityType)EntityTypeEnum.LprVcaLane).Cast<LprVcaLane>())
            {
                // A lane with an existing cache reuses that instance, so the dictionary entry
                // keeps the same object and only its lists are refilled.
                if (!_lprCaches.TryGetValue(lane.ThirdPartyID, out var lprCache))
                {
                    lprCache = new LprCache();
                }

                // Cast to LprVcaChannel, so this is only valid while DeviceConfig is an LPR
                // channel. Both callers guarantee that.
                lane.Channel = (LprVcaChannel)DeviceConfig;
                lprCache.CacheLists(licensePlates, lane);
                _lprCaches[lane.ThirdPartyID] = lprCache;
            }
        }

        /// <summary>
        /// Order matters. LPR agents and caches come first, then either the image worker (active
        /// channels) or the camera ID (passive), then channel initialisation, timers and event
        /// hookups, and finally the first rule and lane sync. Any exception after the external init
        /// starts is logged and reported as Error.Unknown.
        /// </summary>
        public override Error Init()
        {
            var result = base.Init();
            if (result != Error.OK)
            {
                return result;
            }

            if (DeviceConfig.Type == (EntityType)EntityTypeEnum.LprVcaChannel)
            {
                InitLPRSpecificStuff();
            }

            // The worker starts before the channel is initialised. The active channel is
            // re-initialised with real frame dimensions on the first frame WorkWithImage handles.
            if (_isActiveChannel)
            {
                StartImageWorker();
            }
            else
            {
                InitCamSpecificProperties();
            }

            try
            {
                var initResult = InitExternalChannel();
                if (initResult != Error.OK)
                {
                    return initResult;
                }

                // Rule-only metadata is sent only for passive channels that are not LPR channels.
                // Active channels and LPR channels never get these timers.
                if (!_isActiveChannel && DeviceConfig.Type != (EntityType)EntityTypeEnum.LprVcaChannel)
                {
                    this._sendEmptyMetaDataTimer = new Timer(200)
                    {
                        AutoReset = true,
                    };
                    this._sendEmptyMetaDataTimer.Elapsed += new ElapsedEventHandler(this.SendEmptyMetaDataTimer_Elapsed);
                    this._sendEmptyMetaDataTimer.Start();
                    // The five-second timer is created here but is not started in this method.
                    this._restartEmptyMetaSendingTimer = new Timer(5000);
                    this._restartEmptyMetaSendingTimer.Elapsed += new ElapsedEventHandler(this.RestartEmptyMetaSendingTimer_Elapsed);
                }

                _externalChannel.LprMetaDataAvailable += ExternalChannel_LPRMetaDataAvailable;

                DeviceLog.Info("Init", string.Format("Read lanes from externalChannel after init to register changed handler, found {0} lanes", this._externalChannel.GetLprLanes().Count()));
                foreach (var lane in this._externalChannel.GetLprLanes())
                {
                    // Removing before adding keeps each lane at one LaneOnChanged subscription
                    // even if Init runs again on the same channel.
                    lane.PropertyChanged -= this.LaneOnChanged;
                    lane.PropertyChanged += this.LaneOnChanged;
                }

                // This initial sync is not taken under the ChannelChanged lock.
                CheckForChannelChanges();
            }
            catch (Exception ex)
            {
                LogException(ex);
                return Error.Unknown;
            }

            return Error.OK;
        }

        /// <summary>
        /// Fetches the recognition agent and module name, builds the lane caches, and subscribes to
        /// heavyweight events. Removing the handler first prevents a second subscription on
        /// re-initialisation.
        /// </summary>
        private void InitLPRSpecificStuff()
        {
            this._recognitionAgent = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).RecognitionAgent;

            var (entityGetError, installationConfig) = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(DeviceConfig.REID);
            if (entityGetError == Error.OK && installationConfig != null)
            {
                this._moduleName = installationConfig.Name;
            }

            _lprCaches = new Dictionary<string, LprCache>();
            this.ReloadCaches();

            var eventAgent = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EventAgent;

            eventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
            eventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
        }

        /// <summary>
        /// Active channels are initialised with zero width, zero height and 0. WorkWithImage
        /// re-initialises them with the first frame's size and 3. Only a negative return counts as
        /// failure here, and a channel of any other type leaves the result at 0, which is reported
        /// as OK.
        /// </summary>
        private Error InitExternalChannel()
        {
            var result = 0;
            switch (_externalChannel)
            {
                case ActiveChannel activeChannel:
                    result = activeChannel.Init(0, 0, 0);
                    break;
                case PassiveChannel passiveChannel:
                    result = passiveChannel.Init();
                    break;
            }

            if (result < 0)
            {
                DeviceLog.Error("InitExternalChannel", string.Format("Error Initializing Channel. Error: {0}", result));
                return new Error(ErrorCode.Unknown);
            }

            return Error.OK;
        }

        /// <summary>
        /// Disabling and re-enabling restarts the empty-metadata timer's 200 ms countdown from
        /// zero.
        /// </summary>
        private void RestartEmptyMetaSendingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.TryStopEmptyMetaDataTimer();
            this.TryStartEmptyMetaDataTimer();
        }

        /// <summary>
        /// Passing null makes SendMetadata build a container stamped with the current time that
        /// holds only the channel's rules.
        /// </summary>
        private void SendEmptyMetaDataTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!this._isActiveChannel)
            {
                this.SendMetadata(null);
            }
        }

        /// <summary>
        /// Any previous worker is aborted before a new one takes over the ImageWorker slot. The new
        /// thread runs ImageWorkingLoop until WorkingWithImages becomes false.
        /// </summary>
        private void StartImageWorker()
        {
            if (ImageWorker != null)
            {
                ImageWorker.Abort();
            }
            ImageWorker = new Thread(ImageWorkingLoop);
            ImageWorker.Start();
            DeviceLog.Info("StartImageWorker", "Image worker started!");
        }

        /// <summary>
        /// Channel events may arrive on other threads. The lock keeps overlapping change
        /// notifications from interleaving their edits to the entity.
        /// </summary>
        private void ExternalChannel_ChannelChanged(object sender, EventArgs e)
        {
            DeviceLog.Info(nameof(ExternalChannel_ChannelChanged));
            lock (_externalChannelChannelChangedLock)
            {
                CheckForChannelChanges();
            }
        }

        protected void ExternalChannel_ErrorOccurred(object sender, int error)
        {
            try
            {
                DeviceLog.Error(nameof(ExternalChannel_ErrorOccurred), _externalChannel.GetErrorDescription(error));
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Every new state is stored for GetViewState, but only BadSignal and UnknownView send a
        /// notification and announce a trigger.
        /// </summary>
        protected void ExternalChannel_ChannelStateChanged(object sender, ChannelState newState)
        {
            try
            {
                _myChannelState = newState;

                switch (_myChannelState)
                {
                    case ChannelState.BadSignal:
                        AnnounceBadSignal();
                        break;
                    case ChannelState.UnknownView:
                        AnnounceUnknownView();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Resolves an alert in two steps. First it finds the external rule by third-party rule ID,
        /// then the internal rule with the same ThirdPartyID, and finally announces that internal
        /// rule's trigger at the alert's own timestamp. When DeviceConfig is not a
        /// VcaApiChannelEntity, nothing is announced or logged.
        /// </summary>
        protected void ExternalChannel_AlertOccurred(object sender, Alert alert)
        {
            try
            {
                var causingRule = _externalChannel.GetRules().FirstOrDefault(r => r.ThirdPartyId == alert.ThirdPartyRuleId);
                if (causingRule == null)
                {
                    DeviceLog.Warn(nameof(ExternalChannel_AlertOccurred), "No fitting rule found in external system for alert with third party ID " + alert.ThirdPartyRuleId + ".");
                    return;
                }

                if (DeviceConfig is VcaApiChannelEntity vcaApiChannelEntity)
                {
                    var internalRuleGeneric = vcaApiChannelEntity.Rules.Find(item => item.ThirdPartyID.Equals(causingRule.ThirdPartyId));

                    if (internalRuleGeneric != null)
                    {
                        DeviceLog.Info(nameof(ExternalChannel_AlertOccurred), "Alert for internal rule with name " + internalRuleGeneric.RuleName + " occurred");
                        AnnounceTrigger(internalRuleGeneric.TriggerID, alert.TimeStamp);
                    }
                    else
                    {
                        DeviceLog.Warn(nameof(ExternalChannel_AlertOccurred), "External rule " + causingRule.ThirdPartyId + " has no internal rule to trigger alerts");
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling method's name, so the log entry names where the
        /// exception was caught.
        /// </summary>
        private void LogException(Exception ex, [CallerMemberName] string memberName = "")
        {
            DeviceLog.Error(memberName, $"{ex.GetType().Name}: {ex.Message}");
        }

        /// <summary>
        /// Sends the bad-signal message first, then announces a trigger stamped with the local
        /// time. If no bad-signal child exists, the announced trigger ID is -1.
        /// </summary>
        protected void AnnounceBadSignal()
        {
            try
            {
                ErrorHelper.SendErrorMessage(Id, string.Format("[{0}] {1}", Id,
                    string.Format(SolneDor.TextResources.Resource1.VcaBadSignalMessageBody, DeviceConfig.Name)),
                    SolneDor.TextResources.Resource1.VcaBadSignalMessageSubject,
                    (EventType)EventTypeEnum.VcaBadSignal, ErrorCode.VcaBadSignal, MyInstallationGuid);

                if (_triggerIdBadSignal == -1)
                {
                    var (getDeviceError, device) = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(this.DeviceConfig.ID);
                    var badSignalEntities = device.Children.Where(ent => ent.Type == (EntityType)EntityTypeEnum.VcaBadSignalTrigger);
                    // When several children match, the ID of the last one in enumeration order is
                    // kept.
                    foreach (var t in badSignalEntities)
                    {
                        _triggerIdBadSignal = t.ID;
                    }
                }

                TriggerForClient tfc = new TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), _triggerIdBadSignal, -1, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(tfc);
            }
            catch (Exception ex)
            {
                DeviceLog.Error("AnnounceBadSignal", ex.Message);
            }
        }

        /// <summary>
        /// Same flow as AnnounceBadSignal, but the trigger is found among the lightweight entity's
        /// physical children. The message is sent with the bad-signal error code and the
        /// unknown-view event type.
        /// </summary>
        protected void AnnounceUnknownView()
        {
            try
            {
                ErrorHelper.SendErrorMessage(Id, "[" + Id.ToString() + "] " +
                    string.Format(SolneDor.TextResources.Resource1.VcaUnknownViewMessageBody, DeviceConfig.Name),
                    SolneDor.TextResources.Resource1.VcaUnknownViewMessageSubject,
                    (EventType)EventTypeEnum.VcaViewUnknown, ErrorCode.VcaBadSignal, MyInstallationGuid);

                if (_triggerIdUnknownView == -1)
                {
                    var cameraLiveContainer = InstallationManager.GetLightweightEntity(MyInstallationGuid, this.DeviceConfig.ID);
                    var unknownViewEntities =
                        cameraLiveContainer.GetPhysicalChildren()
                            .Where(ent => ent.Type == (EntityType)EntityTypeEnum.VcaUnknownViewTrigger);
                    foreach (var t in unknownViewEntities)
                    {
                        _triggerIdUnknownView = t.ID;
                    }
                }

                TriggerForClient tfc = new TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), _triggerIdUnknownView, -1, DateTime.Now);
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(tfc);
            }
            catch (Exception ex)
            {
                DeviceLog.Error("AnnounceUnknownView", ex.Message);
            }
        }

        /// <summary>
        /// Sends only the view-restored message and announces no trigger.
        /// </summary>
        protected void AnnounceViewRestored()
        {
            try
            {
                ErrorHelper.SendErrorMessage(Id, string.Format("[{0}] {1}", Id,
                    string.Format(SolneDor.TextResources.Resource1.VcaViewRestoredMessageBody, DeviceConfig.Name)),
                    SolneDor.TextResources.Resource1.VcaViewRestoredMessageSubject,
                    (EventType)EventTypeEnum.VcaViewRestored, ErrorCode.VcaBadSignal, MyInstallationGuid);
            }
            catch (Exception ex)
            {
                DeviceLog.Error("AnnounceViewRestored", ex.Message);
            }
        }

        /// <summary>
        /// Announces a client trigger under a fresh installation-wide ID. Failures are logged and
        /// swallowed, so callers never see an exception.
        /// </summary>
        public void AnnounceTrigger(long triggerID, DateTime alertTime)
        {
            try
            {
                var tfc = new TriggerForClient(InstallationManager.GetNextId(MyInstallationGuid), triggerID, -1, alertTime);
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).Announce(tfc);
            }
            catch (Exception ex)
            {
                DeviceLog.Error(nameof(AnnounceTrigger), ex.Message);
            }
        }

        /// <summary>
        /// Returns the enum member name, for example "BadSignal" or "Offline".
        /// </summary>
        public override string GetViewState()
        {
            try
            {
                return _myChannelState.ToString();
            }
            catch (Exception ex)
            {
                DeviceLog.Error(nameof(GetViewState), ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Drops non-video frames, and drops compressed frames unless original frames are wanted.
        /// Example: a compressed video frame passes only for an ExtendedActiveChannel with
        /// IsOriginalFrameNeeded. When the queue had to be trimmed, the producing thread sleeps 50
        /// ms to slow the incoming frames.
        /// </summary>
        protected override void OnRequestedImageSingleFrames(MediaFrame mediaFrame)
        {
            if ((!mediaFrame.IsUncompressedImage && !OriginalFormat) || !mediaFrame.IsVideoFrame)
            {
                return;
            }

            base.OnRequestedImageSingleFrames(mediaFrame);

            AddFrameToImageWorkerList(mediaFrame);

            if (TryReduceImageWorkerListSize())
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(50));
            }
        }

        private void AddFrameToImageWorkerList(MediaFrame mediaFrame)
        {
            lock (ImageWorkerListLock)
            {
                ImageWorkerList.Add(mediaFrame);
            }
        }

        /// <summary>
        /// Reads the count without the lock as a fast path, then checks again under the lock before
        /// trimming. Removing index 0 discards the oldest frames and keeps the newest five.
        /// Example: with 8 queued frames, 3 are removed and the method returns true.
        /// </summary>
        private bool TryReduceImageWorkerListSize()
        {
            if (ImageWorkerList.Count <= 5)
            {
                return false;
            }

            lock (ImageWorkerListLock)
            {
                if (ImageWorkerList.Count <= 5)
                {
                    return false;
                }

                while (ImageWorkerList.Count > 5)
                {
                    ImageWorkerList.RemoveAt(0);
                }

                return true;
            }
        }

        /// <summary>
        /// Polls the queue and sleeps 10 ms when it is empty. The try block wraps the whole loop,
        /// so an exception from any frame ends the worker after it is logged.
        /// </summary>
        protected void ImageWorkingLoop()
        {
            try
            {
                while (WorkingWithImages)
                {
                    if (TryGetFrameFromImageWorkerList(out var mediaFrame))
                    {
                        WorkWithImage(mediaFrame);
                    }
                    else
                    {
                        Thread.Sleep(TimeSpan.FromMilliseconds(10));
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            DeviceLog.Info("Image Worker stopped...");
        }

        /// <summary>
        /// Takes frames first in, first out from the head of the list under the shared lock. When
        /// the list is empty, the out value is a frame built from Error.Unknown and the method
        /// returns false.
        /// </summary>
        private bool TryGetFrameFromImageWorkerList(out MediaFrame mediaFrame)
        {
            mediaFrame = new MediaFrame(Error.Unknown);

            lock (ImageWorkerListLock)
            {
                if (ImageWorkerList.Count == 0)
                {
                    return false;
                }

                mediaFrame = ImageWorkerList[0];
                ImageWorkerList.RemoveAt(0);
                return true;
            }
        }

        /// <summary>
        /// Each read is handled in its own try block, so one bad plate does not stop the rest. A
        /// LaneId missing from the cache dictionary throws and is logged for that record only. Per
        /// read, the order is: check lists, export XML, compute the offset timestamp, insert the
        /// event, send email, then announce.
        /// </summary>
        private void ProcessLPRMetaData(MetaData<LprData> lprMetaData)
        {
            DeviceLog.Info(nameof(ExternalChannel_LPRMetaDataAvailable), $"Metadata were sent at: {lprMetaData.TimeStamp} on {this._externalChannel.Name}");
            foreach (var lprData in lprMetaData.Data)
            {
                try
                {
                    var lprCache = this._lprCaches[lprData.LaneId];

                    lprCache.CheckLists(lprData.LicensePlate, InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).AuthAgent, out bool unknownLicensePlate, out var groupIds, out var triggerId, out var masterData);

                    ExportXml(masterData, lprData, unknownLicensePlate);

                    DeviceLog.Info(nameof(ProcessLPRMetaData), $"Time before: {lprData.TimeStamp.DateTimeToLong()} " +
                                                    $"readable {lprData.TimeStamp}");

                    // The lane offset is subtracted in the same long time units that
                    // DateTimeToLong produces. Example: a read at 1000 on a lane with offset 200
                    // is stored as 800.
                    long timestampWithOffsetThumbnail = lprData.TimeStamp.DateTimeToLong() - lprCache.Lane.Offset;

                    DeviceLog.Info(nameof(ProcessLPRMetaData), $"Time before: {timestampWithOffsetThumbnail} " +
                                                    $"readable {timestampWithOffsetThumbnail.LongToDateTime()}");

                    // GroupNames falls back to an empty list when no master data matched. The
                    // country code is cast numerically between the two enum types.
                    var lprEventData = new LprEventData(lprData.LicensePlate, DeviceConfig.CameraID, DeviceConfig.CameraName, lprCache.Lane.ID, lprCache.Lane.Name
                        , timestampWithOffsetThumbnail)
                    {
                        GroupIds = groupIds,
                        GroupNames = masterData?.GroupNames ?? new List<string>(),
                        TriggerId = triggerId,
                        Confidence = lprData.Confidence,
                        CountryCode = (SolneDor.Base.CountryCode)lprData.CountryCode,
                        CountryName = CountryCodeUtils.GetAbbreviation((SolneDor.Base.CountryCode)lprData.CountryCode)
                    };

                    var insertError = _recognitionAgent.InsertLprEventData(new List<LprEventData> { lprEventData });
                    if (insertError != Error.OK)
                    {
                        DeviceLog.Error("ProcessLPRMetaData", insertError.ToString());
                    }

                    SendEmail(masterData, lprData, lprEventData);
                    this.Alert(triggerId, lprData.LicensePlate, groupIds, MyInstallationGuid);
                }
                catch (Exception e)
                {
                    this.LogException(e);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the master data has a non-empty EmailAction, which holds the
        /// recipients. The body is rewritten into masterData.EmailText before the email is built
        /// from it.
        /// </summary>
        public void SendEmail(LprMasterData masterData, LprData lprData, LprEventData lprEventData)
        {
            if (!string.IsNullOrEmpty(masterData?.EmailAction))
            {
                var attachments = this.BuildAttachmentList(masterData.EmailText, lprData);
                masterData.EmailText = this.ReplaceEMailBody(masterData.EmailText, attachments.Count > 0);
                var email = this.CreateNewEmail(masterData, lprEventData, attachments);
                this.EmailHandler.SendMail(email);
            }
        }

        /// <summary>
        /// With an attachment, the body is always wrapped in html and body tags unless it already
        /// contains &lt;html&gt;, and line breaks become &lt;br&gt; unless a &lt;br&gt; is already
        /// present. Example: "A\r\nB" becomes "A&lt;br&gt;&lt;br&gt;B", because \n is replaced
        /// first and then \r. Without an attachment, the body is wrapped only if it contains both
        /// '&lt;' and '&gt;'. All checks ignore case.
        /// </summary>
        private string ReplaceEMailBody(string text, bool hasAttachment)
        {
            var returnText = text;
            if (hasAttachment)
            {
                if (!returnText.ToLower().Contains("<html>"))
                {
                    returnText = "<html><body>" + returnText + "</body></html>";
                }
                if (!returnText.ToLower().Contains("<br>"))
                {
                    returnText = returnText.Replace("\n", "<br>");
                    returnText = returnText.Replace("\r", "<br>");
                }
            }
            else
            {
                if (!returnText.ToLower().Contains("<html>") && returnText.ToLower().Contains("<") &&
                    returnText.ToLower().Contains(">"))
                {
                    returnText = "<html><body>" + returnText + "</body></html>";
                }
            }

            return returnText;
        }

        /// <summary>
        /// The plate image is attached only when the text contains the "[0]" marker and the image
        /// data is non-empty. Otherwise an empty list is returned, which later selects the
        /// plain-text branch of ReplaceEMailBody.
        /// </summary>
        private List<byte[]> BuildAttachmentList(string text, LprData lprData)
        {
            var attachments = new List<byte[]>();
            if (text.Contains("[0]"))
            {
                if (lprData?.ImageData != null && lprData.ImageData.Length > 0)
                {
                    attachments.Add(lprData.ImageData);
                }
            }

            return attachments;
        }

        /// <summary>
        /// Splits on ';' and trims each entry. Empty segments are kept: "a@x; b@y;" gives "a@x",
        /// "b@y" and "".
        /// </summary>
        private List<string> BuildReceiverList(string receivers)
        {
            return receivers.Split(';').Select(x => x.Trim()).ToList();
        }

        /// <summary>
        /// The subject is the plate text. The body is the text after macro resolution, which uses
        /// the module name from InitLPRSpecificStuff.
        /// </summary>
        private EMail CreateNewEmail(LprMasterData masterData, LprEventData lprEventData, List<byte[]> attachments)
        {
            var macroMapper = new LprEmailMacro();
            var resolveMacros = macroMapper.ResolveMacros(masterData.EmailText, masterData, lprEventData, this._moduleName);

            var receiverList = BuildReceiverList(masterData.EmailAction);

            return new EMail(masterData.LicensePlateText, resolveMacros, receiverList)
            {
                Attachments = attachments
            };
        }

        /// <summary>
        /// Builds the file name from the current time (yyyyMMddHHmmss), the LPREXPORT prefix and
        /// the lane ID, and creates the target directory if needed. Any failure is logged together
        /// with the plate text and not rethrown.
        /// </summary>
        private void ExportXml(LprMasterData masterData, LprData lprData, bool unknownLicensePlate)
        {
            if (!CanStartXmlExport(unknownLicensePlate, masterData))
            {
                return;
            }

            try
            {
                var path = this.GetXmlFullExportPath(InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent, DateTime.Now, "yyyyMMddHHmmss", "LPREXPORT", lprData.LaneId, "xml");
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }

                LprXmlExporter.Export(masterData, lprData, new StreamWriter(path), this._runtime.XmlExportWithImages, InstallationManager.GetInstance().GetInstallation(MyInstallationGuid));

            }
            catch (Exception ex)
            {
                DeviceLog.Error(nameof(ExportXml), $"Error during xml export of licence plate: {lprData.LicensePlate}: {ex}");
            }
        }

        /// <summary>
        /// Export requires a configured path. Unknown plates also need the recognition agent's
        /// global unknown-plate flag. Known plates are blocked only when their group explicitly has
        /// XML export turned off, so a group that cannot be loaded still allows export.
        /// </summary>
        private bool CanStartXmlExport(bool unknownLicensePlate, LprMasterData masterData)
        {
            if (!IsXmlExportPathConfigured())
            {
                return false;
            }

            if (unknownLicensePlate)
            {
                var (getError, result) = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).RecognitionAgent.GetEnableXmlExportUnknown();

                if (getError != Error.OK)
                {
                    DeviceLog.Error(nameof(CanStartXmlExport), "Failed to retrieve EnableXMLExport value.");
                    return false;
                }

                if (!result)
                {
                    return false;
                }
            }
            else
            {
                var licencePlateGroup = this.GetDefinedLicensePlateGroup(masterData.GroupID);

                if (licencePlateGroup?.XmlExportEnabled == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The root entity's name goes into the path. If reading it throws, defaultRootName is used
        /// instead. The parts are joined by FileUtils.CreateFullPath using the separator.
        /// </summary>
        private string GetXmlFullExportPath(IEntityAgent entityAgent, DateTime date, string dateFormat, string fileNamePrefix, string deviceConfigName, string extension, string defaultRootName = "SolneDor", string fileNameSeparator = "_")
        {
            string rootName;
            try
            {
                rootName = entityAgent.GetRootEntity().Name;
            }
            catch
            {
                rootName = defaultRootName;
            }
            return FileUtils.CreateFullPath(fileNameSeparator, this._runtime.XmlExportPath, extension
                , fileNamePrefix, rootName, deviceConfigName, date.ToString(dateFormat));
        }

        /// <summary>
        /// A null or empty export path turns XML export off. The info message is logged on every
        /// read that reaches this check.
        /// </summary>
        private bool IsXmlExportPathConfigured()
        {
            var result = !string.IsNullOrEmpty(this._runtime.XmlExportPath);
            if (!result)
            {
                DeviceLog.Info(nameof(IsXmlExportPathConfigured), "No path set for XML Export (Can be set in LPR module in config page)");
            }

            return result;
        }

        /// <summary>
        /// Returns null when the entity cannot be read or is not a LicensePlateGroup.
        /// </summary>
        private LicensePlateGroup GetDefinedLicensePlateGroup(long groupId)
        {
            var (getError, licencePlateGroup) = EntityAgent.GetHeavyweightEntityByID<LicensePlateGroup>(groupId);
            if (getError != Error.OK)
            {
                DeviceLog.Warn(nameof(GetDefinedLicensePlateGroup), $"Error while getting the license plate group with id: {groupId}");
                return null;
            }

            return licencePlateGroup as LicensePlateGroup;
        }

        /// <summary>
        /// -1 means CheckLists found no trigger for the read, so only errors are logged. Otherwise
        /// a TriggerLpr carrying the plate and group IDs is announced through the event agent,
        /// stamped with the local time.
        /// </summary>
        private void Alert(long triggerId, string lp, List<long> groupIds, Guid installationId)
        {
            if (triggerId == -1)
            {
                DeviceLog.Error("Alert", "Plate recognized, but no alerts sent to SolneDor Core");
                DeviceLog.Error("Alert", "SID unknown, lane configuration possibly corrupted. If so, please delete lane, and create a new one with the same parameters. Do not copy.");
                return;
            }

            var lprTrigger = new TriggerLpr(InstallationManager.GetNextId(installationId), triggerId, -1, DateTime.Now)
            {
                LicensePlate = lp,
                GroupIds = groupIds
            };

            InstallationManager.GetInstance().GetInstallation(installationId).EventAgent.Announce(lprTrigger);
        }

        /// <summary>
        /// Targets that break a rule (BreakingRule other than -1) go to AlertTargets. When such a
        /// target's box is Rect(0,0,0,0), the last rule-free target is added to Targets instead.
        /// Rule-free targets are added and remembered. The channel's rules are always appended, and
        /// a failure to cap the container at 128 is only logged as a warning.
        /// </summary>
        protected void SendMetadata(MetaData<ObjectTrackingData> metaData)
        {
            try
            {
                var trackingDataContainer = new TrackingDataContainer((metaData != null) ? metaData.TimeStamp.DateTimeToLong() : DateTime.Now.DateTimeToLong());

                if (metaData != null)
                {
                    foreach (var trackingObject in metaData.Data)
                    {
                        var trackingDataTarget = ConvertMetaDataToTrackingDataTarget(trackingObject);

                        if (trackingObject.BreakingRule != -1)
                        {
                            if (!trackingDataTarget.BoundingBox.Equals(new System.Windows.Rect(0, 0, 0, 0)))
                            {
                                trackingDataContainer.AlertTargets.Add(trackingDataTarget);
                            }
                            else
                            {
                                trackingDataContainer.Targets.Add(_lastTrackingDataTarget);
                            }
                        }
                        else
                        {
                            trackingDataContainer.Targets.Add(trackingDataTarget);
                            _lastTrackingDataTarget = trackingDataTarget;
                        }
                    }
                }

                AddRulesToContainer(trackingDataContainer);

                try
                {
                    trackingDataContainer.LimitSize(128);
                }
                catch (Exception e)
                {
                    DeviceLog.Warn(nameof(SendMetadata), "Limit Size Of Tracking Data: " + e.Message);
                }

                SendTrackingData(trackingDataContainer);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// Maps FixedLine to Box and LineStrip to FinitePolygon. Any other rule type keeps
        /// VcaRuleBase's default type. Each primitive's points become one polyline.
        /// </summary>
        private void AddRulesToContainer(TrackingDataContainer trackingDataContainer)
        {
            foreach (var rule in _externalChannel.GetRules())
            {
                var vcaRuleBase = new SolneDor.Base.VcaRuleBase();
                switch (rule.Type)
                {
                    case RuleType.FixedLine:
                        vcaRuleBase.RuleBaseType = SolneDor.Base.VcaRuleBaseType.Box;
                        break;
                    case RuleType.LineStrip:
                        vcaRuleBase.RuleBaseType = SolneDor.Base.VcaRuleBaseType.FinitePolygon;
                        break;
                }

                foreach (var rulePrimitive in rule.Primitives)
                {
                    vcaRuleBase.PolyLines.Add(rulePrimitive.PolyPoints);
                }

                trackingDataContainer.Rules.Add(vcaRuleBase);
            }
        }

        /// <summary>
        /// Copies geometry and identity fields, fixes Color at 0, and casts the human and vehicle
        /// subtypes numerically. This relies on both enum pairs having matching values.
        /// </summary>
        private TrackingDataTarget ConvertMetaDataToTrackingDataTarget(ObjectTrackingData trackingObject)
        {
            TrackingDataTarget trackingDataTarget = new TrackingDataTarget
            {
                BoundingBox = trackingObject.BoundingBox,
                ClassificationType = this.Convert(trackingObject.Classification),
                FootPrint = trackingObject.CenterOfFeet,
                Centroid = trackingObject.CenterOfMass,
                Color = 0,
                HistoryPath = trackingObject.HistoryPath,
                Id = trackingObject.Id,
                IdInLastFrame = trackingObject.IdInLastFrame
            };

            trackingDataTarget.ParentTargetIds.AddRange(trackingObject.ParentIds);

            trackingDataTarget.SubTypeHuman = (TrackingDataTargetClassificationSubtypeHuman)trackingObject.SubtypeHuman;
            trackingDataTarget.SubTypeVehicle = (TrackingDataTargetClassificationSubtypeVehicle)trackingObject.SubtypeVehicle;
            trackingDataTarget.Age = trackingObject.Age;

            return trackingDataTarget;
        }

        /// <summary>
        /// A numeric enum cast, so each classification value must have the same number in both
        /// enums.
        /// </summary>
        protected SolneDor.Base.TrackingDataTargetClassification Convert(ObjectTrackingClassification c)
        {
            return (SolneDor.Base.TrackingDataTargetClassification)c;
        }

        /// <summary>
        /// Frames are skipped while a restart is in progress. A change in pixel count forces
        /// re-initialisation. Example: a switch from 1920x1080 (2073600) to 1280x720 (921600)
        /// re-inits the channel, but 1080x1920 has the same product and does not. A failed init is
        /// logged as fatal and disposes the device.
        /// </summary>
        protected void WorkWithImage(MediaFrame mediaFrame)
        {
            try
            {
                if (RestartInProgress)
                {
                    return;
                }

                if (Oldsize != mediaFrame.Width * mediaFrame.Height)
                {
                    FirstFrameEver = true;
                    Oldsize = mediaFrame.Width * mediaFrame.Height;
                }

                if (_externalChannel is ActiveChannel activeChannel)
                {
                    if (FirstFrameEver)
                    {
                        FirstFrameEver = false;

                        var result = activeChannel.Init(mediaFrame.Width, mediaFrame.Height, 3);

                        if (result == 0)
                        {
                            DeviceLog.Info("Init Api Channel: " + _externalChannel.GetErrorDescription(0));
                            FirstFrameEver = false;
                        }
                        else
                        {
                            var resultText = _externalChannel.GetErrorDescription(result);
                            DeviceLog.Fatal("Init API Channel failed for " + DeviceConfig.Name + " with error: " + resultText);
                            Dispose();
                        }

                    }
                    else
                    {
                        // Channels that want original frames receive a converted frame. All others
                        // get the raw frame bytes, which assumes FrameData is a byte array.
                        if (activeChannel is ExtendedActiveChannel { IsOriginalFrameNeeded: true } extendedActiveChannel)
                        {
                            var analyticsTransportFrame = new FrameConverter().Convert(mediaFrame);

                            extendedActiveChannel.ProcessOriginalFrame(analyticsTransportFrame);
                        }
                        else
                        {
                            activeChannel.ProcessFrame((byte[])mediaFrame.FrameData, mediaFrame.TimeStamp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Stops the empty-metadata timer while the configuration is re-applied. A disabled entity
        /// disposes the device, and the finally block restarts the timer only while the entity is
        /// enabled, so the timer stays stopped after a disable.
        /// </summary>
        internal override void EntityChanged()
        {
            try
            {
                TryStopEmptyMetaDataTimer();
                var oldConfig = DeviceConfig;
                base.EntityChanged();
                if (DeviceConfig.Enabled)
                {
                    DeviceLog.Info("EntityChanged", "Re init after entity changed: STARTED.");
                    SaiHelper.SetGenericParametersOnExternalApiChannel(_externalChannel, DeviceConfig as VcaApiChannelEntity);

                    if (_isActiveChannel)
                    {
                        ReInitCam();

                        InternalRestart();
                    }

                    // Compares the configuration object held before base.EntityChanged with the
                    // current one. Only a camera or video-classification change resets the
                    // tracking-data writer, and for passive channels it also reloads the camera
                    // ID.
                    if (oldConfig.CameraID != DeviceConfig.CameraID || oldConfig.VideoClassification != DeviceConfig.VideoClassification)
                    {
                        DeviceLog.Info("EntityChanged", "Re init tracking data writer after camera changed.");
                        if (!_isActiveChannel)
                        {
                            InitCamSpecificProperties();
                        }
                        TrackingDataWriter.ResetConnection();
                    }

                    var apiChannelEntity = DeviceConfig as VcaApiChannelEntity;
                    this._runtime.SetCredentialsOnExternalApiChannel(apiChannelEntity, this._externalChannel);

                    SaiHelper.SetExternalApiChannelServiceParameters(apiChannelEntity, this._externalChannel);

                    // Passive channels are initialised again so the new credentials and service
                    // parameters set above take effect.
                    if (this._externalChannel is PassiveChannel passiveChannel)
                    {
                        passiveChannel.Init();
                    }

                    DeviceLog.Info("EntityChanged", "Re init after entity changed: DONE.");
                }
                else
                {
                    Dispose();
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
            finally
            {
                if (DeviceConfig.Enabled)
                {
                    TryStartEmptyMetaDataTimer();
                }
            }
        }

        /// <summary>
        /// Clearing WorkingWithImages ends the image worker at its next loop check. Channel
        /// handlers are cleared after the channel is disposed, and the LPR handler and lane
        /// handlers are removed one by one. Timers are stopped before disposal.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            WorkingWithImages = false;

            if (_externalChannel != null)
            {
                _externalChannel.Dispose();
                _externalChannel.AlertOccurred = null;
                _externalChannel.ChannelStateChanged = null;
                _externalChannel.ErrorOccured = null;
                _externalChannel.ChannelChanged = null;
                _externalChannel.MetaDataAvailable = null;
                _externalChannel.LprMetaDataAvailable -= ExternalChannel_LPRMetaDataAvailable;
                foreach (var lane in this._externalChannel.GetLprLanes())
                {
                    lane.PropertyChanged -= this.LaneOnChanged;
                }
            }

            if (this._sendEmptyMetaDataTimer != null)
            {
                this._sendEmptyMetaDataTimer.Stop();
                this._sendEmptyMetaDataTimer.Dispose();
            }

            if (this._restartEmptyMetaSendingTimer != null)
            {
                this._restartEmptyMetaSendingTimer.Stop();
                this._restartEmptyMetaSendingTimer.Dispose();
            }
        }

        /// <summary>
        /// A CameraID of -1 means no camera is assigned. The method then logs and leaves CameraID
        /// unchanged.
        /// </summary>
        private void InitCamSpecificProperties()
        {
            try
            {
                if (DeviceConfig != null)
                {
                    if (DeviceConfig.CameraID == -1)
                    {
                        DeviceLog.Info(nameof(InitCamSpecificProperties), $"There has no camera been defined for the internal channel " +
                            $"with name {DeviceConfig.Name} and ID {DeviceConfig.ID}.");
                        return;
                    }

                    CameraID = DeviceConfig.CameraID;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// Matches internal lanes to external ones by ThirdPartyID. Unmatched external lanes are
        /// created, matched ones are updated when their name stays unique, and internal lanes never
        /// matched are deleted. The removal list is a separate copy, so dropping entries does not
        /// affect the lookups. Returns whether anything changed.
        /// </summary>
        private bool SynchronizeLPRLanes(LprVcaChannel internalLPRChannel)
        {
            bool lanesModified = false;
            DeviceLog.Info(nameof(SynchronizeLPRLanes), $"Synchronize LPR Lanes");
            var copyOfInternalChildren = DeviceConfig.Children.FindAll(a => a.Type == (EntityType)EntityTypeEnum.LprVcaLane).ConvertAll(t => (LprVcaLane)t);
            var remove = copyOfInternalChildren.ToList();

            DeviceLog.Info(nameof(SynchronizeLPRLanes), $"Found {this._externalChannel.GetLprLanes().Count()} lanes in externalChannel");
            foreach (var lane in this._externalChannel.GetLprLanes())
            {
                var matchingLanes = copyOfInternalChildren.FirstOrDefault(l => l.ThirdPartyID == lane.Id);
                DeviceLog.Info(nameof(SynchronizeLPRLanes), $"Find internal lane with (thirdParty)ID: {lane.Id}");

                if (matchingLanes == null)
                {
                    lanesModified = CreateNewLane(internalLPRChannel, lane, lanesModified);
                }
                else
                {
                    remove.Remove(matchingLanes);

                    if (!EntityAgent.CheckNameIsUniqueForEntityType(lane.Name, (EntityType)EntityTypeEnum.LprVcaLane, matchingLanes.ID))
                    {
                        DeviceLog.Error(nameof(SynchronizeLPRLanes), $"LPR VCA Api Lane with Name {lane.Name} already exists in this Installation. Please choose another name");
                    }
                    else
                    {
                        if (!matchingLanes.EqualsLprLane(lane))
                        {
                            matchingLanes.Name = lane.Name;
                            matchingLanes.Enabled = lane.Enabled;
                            matchingLanes.Area = lane.Area;

                            Error setError = EntityAgent.SetEntity(matchingLanes);
                            if (setError != Error.OK)
                            {
                                DeviceLog.Error(nameof(SynchronizeLPRLanes), $"Lane entity update failed! {setError}");
                            }
                        }
                    }
                }
            }
            lanesModified = RemoveExtraLanes(internalLPRChannel, remove, lanesModified);

            return lanesModified;
        }

        /// <summary>
        /// The new lane gets one default, enabled plate-group list and IDs for the unknown-plate,
        /// wrong-lane and wrong-time triggers. Each trigger is stored as a child under the lane's
        /// ID, and all of them go in with one AddEntities call. An empty name becomes "Lane
        /// &lt;id&gt;". A duplicate name skips creation and passes the incoming flag through.
        /// </summary>
        private bool CreateNewLane(LprVcaChannel internalLPRChannel, LprLane lane, bool lanesModified)
        {
            DeviceLog.Error(nameof(CreateNewLane), "did not find internal lane with (thirdParty)ID: " + lane.Id + ", create new one");
            var tupleList = new List<Tuple<HeavyweightEntity, long, long, long, long>>();

            LprVcaLane newLane = new LprVcaLane
            {
                Channel = internalLPRChannel,
                ID = EntityAgent.NextId,
                Name = lane.Name,
                ThirdPartyID = lane.Id,
                Enabled = lane.Enabled,
                Area = lane.Area
            };

            if (string.IsNullOrWhiteSpace(newLane.Name))
            {
                newLane.Name = "Lane " + lane.Id;
            }

            if (!EntityAgent.CheckNameIsUniqueForEntityType(newLane.Name, (EntityType)EntityTypeEnum.LprVcaLane, -1))
            {
                DeviceLog.Error(nameof(CreateNewLane), $"LPR VCA Api Lane with Name {newLane.Name} already exists in this Installation. Please choose another name");
                return lanesModified;
            }

            var licensePlateGroupList = new LicensePlateGroupList
            {
                Enabled = true,
                Name = LicensePlateGroupList.DefaultName,
                TriggerID = EntityAgent.NextId
            };
            newLane.Lists.Add(licensePlateGroupList);

            internalLPRChannel.AddChildEntity(newLane);
            newLane.TriggerIDUnknownLicensePlate = EntityAgent.NextId;
            newLane.TriggerIDWrongLane = EntityAgent.NextId;
            newLane.TriggerIDWrongTime = EntityAgent.NextId;

            tupleList.Add(new Tuple<HeavyweightEntity, long, long, long, long>(newLane, internalLPRChannel.ID, -1, internalLPRChannel.ID, -1));

            TriggerEntity tfcUnknownLicencePlate = new TriggerEntity(newLane.TriggerIDUnknownLicensePlate, "Trigger", (EntityType)EntityTypeEnum.LprUnknownLicensePlateTrigger, Translation.EVENT_LPR_UNKNOWN);
            newLane.AddChildEntity(tfcUnknownLicencePlate);
            tupleList.Add(new Tuple<HeavyweightEntity, long, long, long, long>(tfcUnknownLicencePlate, newLane.ID, -1, newLane.ID, -1));

            TriggerEntity tfcWrongLane = new TriggerEntity(newLane.TriggerIDWrongLane, "Trigger", (EntityType)EntityTypeEnum.LprWrongLaneTrigger, Translation.EVENT_LPR_WRONG_LANE);
            newLane.AddChildEntity(tfcWrongLane);
            tupleList.Add(new Tuple<HeavyweightEntity, long, long, long, long>(tfcWrongLane, newLane.ID, -1, newLane.ID, -1));

            TriggerEntity tfcWrongTime = new TriggerEntity(newLane.TriggerIDWrongTime, "Trigger", (EntityType)EntityTypeEnum.LprWrongTimeTrigger, Translation.EVENT_LPR_WRONG_TIME);
            newLane.AddChildEntity(tfcWrongTime);
            tupleList.Add(new Tuple<HeavyweightEntity, long, long, long, long>(tfcWrongTime, newLane.ID, -1, newLane.ID, -1));

            // Creates one trigger entity per plate-group list, which is one here, using the list's
            // trigger ID and enabled state.
            foreach (var licensePlateTriggers in newLane.Lists)
            {
                var emptyTriger = new TriggerEntity(licensePlateTriggers.TriggerID, licensePlateTriggers.Name, (EntityType)EntityTypeEnum.LprLicensePlateGroupTrigger, Translation.EVENT_LPR_RECOGNIZED);
                emptyTriger.Enabled = licensePlateTriggers.Enabled;
                newLane.AddChildEntity(emptyTriger);
                tupleList.Add(new Tuple<HeavyweightEntity, long, long, long, long>(emptyTriger, newLane.ID, -1, newLane.ID, -1));
            }

            var (setEntitiesError, result) = EntityAgent.AddEntities(tupleList);
            // Success requires both the call and every per-entity result to be OK. On failure the
            // lane ID is deleted and the flag is returned unchanged.
            if ((setEntitiesError == Error.OK) && (result.GetAnyError() == Error.OK))
            {
                lanesModified = true;
                lane.PropertyChanged += this.LaneOnChanged;
            }
            else
            {
                DeviceLog.Error(nameof(CreateNewLane), $"Lane entity insert failed! {result.GetAnyError()}");
                EntityAgent.DeleteEntity(newLane.ID);
            }
            return lanesModified;
        }

        /// <summary>
        /// For each stale lane, it drops the lane from the channel's in-memory children, deletes
        /// its group triggers and its three fixed triggers, then deletes the lane itself. Any stale
        /// lane sets the flag to true.
        /// </summary>
        private bool RemoveExtraLanes(LprVcaChannel internalLPRChannel, List<LprVcaLane> remove, bool lanesModified)
        {
            foreach (LprVcaLane lane in remove)
            {
                internalLPRChannel.Children.RemoveAll(l => l.ID == lane.ID);
                foreach (var licensePlateTrigger in lane.Lists)
                {
                    EntityAgent.DeleteEntity(licensePlateTrigger.TriggerID);
                }
                EntityAgent.DeleteEntity(lane.TriggerIDUnknownLicensePlate);
                EntityAgent.DeleteEntity(lane.TriggerIDWrongLane);
                EntityAgent.DeleteEntity(lane.TriggerIDWrongTime);


                DeviceLog.Warn($" Removing internal lane with (Thirdparty)ID: {lane.ID}, because the external one no longer exists");
                EntityAgent.DeleteEntity(lane.ID);
                lanesModified = true;
            }

            return lanesModified;
        }

        /// <summary>
        /// Mirrors the external channel into the stored entity. It copies the enabled state,
        /// matches rules by third-party ID (reactivating, creating or updating them), parks
        /// internal rules with no external match, and syncs LPR lanes. The entity is written back
        /// only if something changed. Errors are logged and the DONE message is always written.
        /// </summary>
        private void CheckForChannelChanges()
        {
            DeviceLog.Info(nameof(CheckForChannelChanges), "Checking for channel changes: STARTED");
            try
            {
                VcaApiChannelEntity vcaApiChannelEntity = DeviceConfig as VcaApiChannelEntity;
                if (vcaApiChannelEntity != null)
                {
                    bool modified = false;

                    if (vcaApiChannelEntity.Enabled != _externalChannel.Enabled)
                    {
                        vcaApiChannelEntity.Enabled = _externalChannel.Enabled;
                        modified = true;
                    }

                    var rulesOfExternalChannel = new List<Rule>(_externalChannel.GetRules());
                    foreach (var externalRule in rulesOfExternalChannel)
                    {
                        var internalRule = vcaApiChannelEntity.Rules.Find(item => item.ThirdPartyID == externalRule.ThirdPartyId);

                        if (internalRule == null)
                        {
                            // A rule that reappears is moved back from the unavailable list. It
                            // then goes through the update branch below like any matched rule.
                            internalRule = CheckAndReactivateUnavailableRule(vcaApiChannelEntity, externalRule);
                            modified |= internalRule != null;
                        }

                        if (internalRule == null)
                        {
                            // New rules and their triggers each take a fresh ID from
                            // EntityAgent.NextId. The external rule is then told the internal
                            // unique ID, so later alerts and checks can match it.
                            var newRule = new VideoAnalysisRuleGeneric
                            {
                                UniqueID = EntityAgent.NextId,
                                RuleName = externalRule.Name,
                                ThirdPartyID = externalRule.ThirdPartyId,
                                TriggerID = EntityAgent.NextId,
                            };

                            foreach (var rulePrimitive in externalRule.Primitives)
                            {
                                newRule.RuleDescription.PolyLines.Add(rulePrimitive.PolyPoints);
                            }

                            switch (externalRule.Type)
                            {
                                case RuleType.LineStrip:
                                    newRule.RuleDescription.RuleBaseType = SolneDor.Base.VcaRuleBaseType.FinitePolygon;
                                    break;
                                case RuleType.FixedLine:
                                    newRule.RuleDescription.RuleBaseType = SolneDor.Base.VcaRuleBaseType.Box;
                                    break;
                                case RuleType.AOI:
                                    newRule.RuleDescription.RuleBaseType = SolneDor.Base.VcaRuleBaseType.AreaOfInterest;
                                    break;

                            }

                            vcaApiChannelEntity.Rules.Add(newRule);
                            _externalChannel.SetLanratraRuleId(externalRule.ThirdPartyId, newRule.UniqueID);

                            DeviceLog.Info(nameof(CheckForChannelChanges), $"Rule with name {newRule.RuleName} added to channel with name {vcaApiChannelEntity.Name} and ID {vcaApiChannelEntity.ID}.");

                            var ruleTrigger = new TriggerEntity(newRule.TriggerID, newRule.RuleName, (EntityType)EntityTypeEnum.VcaRuleTrigger, (long)LocalizedStrings.Translation.EVENT_BUSINESSLOGIC_UNKNOWN);
                            var rc = EntityAgent.AddEntityWithoutPhysicalParent(ruleTrigger, vcaApiChannelEntity.ID);
                            if (rc != Error.OK)
                            {
                                DeviceLog.Error(nameof(CheckForChannelChanges), $"Failed to add trigger for rule with name {ruleTrigger.Name} with error: {rc}.");
                            }

                            modified = true;
                        }
                        else
                        {
                            // -1 means the external rule has not been linked yet, so it receives
                            // the internal ID. A different non-matching ID is only logged and left
                            // in place.
                            if (externalRule.Id == -1)
                            {
                                _externalChannel.SetLanratraRuleId(externalRule.ThirdPartyId, internalRule.UniqueID);
                            }
                            else if (externalRule.Id != internalRule.UniqueID)
                            {
                                DeviceLog.Error(nameof(CheckForChannelChanges), $"The Third-Party ID of the externalRule: {externalRule.Name} is the same as in the internalRule: {internalRule.RuleName} but the IDs are not matching.");
                            }

                            modified = CheckForNameChange(externalRule, internalRule, modified);

                            modified = CheckForStatusChange(externalRule, internalRule, modified);

                            // A different polyline count replaces all geometry. Example: 2 stored
                            // polylines against 3 primitives are cleared and refilled with 3. With
                            // equal counts, each polyline is replaced when its point count
                            // differs, and otherwise updated point by point.
                            if (internalRule.RuleDescription.PolyLines.Count != externalRule.Primitives.Count)
                            {
                                internalRule.RuleDescription.PolyLines.Clear();
                                foreach (var rulePrimitive in externalRule.Primitives)
                                {
                                    internalRule.RuleDescription.PolyLines.Add(rulePrimitive.PolyPoints);
                                }

                                modified = true;
                            }
                            else
                            {
                                int primitiveCount = 0;
                                foreach (var rulePrimitive in externalRule.Primitives)
                                {
                                    var polyLine = internalRule.RuleDescription.PolyLines[primitiveCount];

                                    if (polyLine.Count != rulePrimitive.PolyPoints.Count)
                                    {
                                        internalRule.RuleDescription.PolyLines[primitiveCount] = rulePrimitive.PolyPoints;
                                        modified = true;
                                    }
                                    else
                                    {
                                        int point = 0;
                                        foreach (var externalPoint in rulePrimitive.PolyPoints)
                                        {
                                            var internalPoint = polyLine[point];
                                            if (internalPoint.X != externalPoint.X || internalPoint.Y != externalPoint.Y)
                                            {
                                                polyLine[point] = externalPoint;
                                                modified = true;
                                            }

                                            point++;
                                        }
                                    }

                                    primitiveCount++;
                                }
                            }

                            switch (externalRule.Type)
                            {
                                case RuleType.LineStrip:
                                    CheckRuleBaseType(internalRule, SolneDor.Base.VcaRuleBaseType.FinitePolygon, ref modified);
                                    break;
                                case RuleType.FixedLine:
                                    CheckRuleBaseType(internalRule, SolneDor.Base.VcaRuleBaseType.Box, ref modified);
                                    break;
                                case RuleType.AOI:
                                    CheckRuleBaseType(internalRule, SolneDor.Base.VcaRuleBaseType.AreaOfInterest, ref modified);
                                    break;
                            }
                        }
                    }

                    // Internal rules whose ThirdPartyID no longer appears among the external
                    // rules. The external rules are fetched again for each internal rule checked.
                    var extraInternalRules = vcaApiChannelEntity.Rules.Where(internalRule => !_externalChannel.GetRules().Any(item => item.ThirdPartyId == internalRule.ThirdPartyID)).ToList();

                    List<long> triggerIDsToDisable = new List<long>();
                    foreach (var ruleToMove in extraInternalRules)
                    {
                        // Parked rules record when they became unavailable, using the time
                        // service. Their triggers are disabled after the loop, and a failure to
                        // disable is only logged.
                        var vcaUnavailableRule = new VcaUnavailableRule
                        {
                            Rule = ruleToMove,
                            UnavaibleSinceTimeStamp = _timeService.Now.DateTimeToLong()
                        };

                        vcaApiChannelEntity.UnavailableRules.Add(vcaUnavailableRule);
                        vcaApiChannelEntity.Rules.Remove(ruleToMove);

                        triggerIDsToDisable.Add(ruleToMove.TriggerID);

                        DeviceLog.Info(nameof(CheckForChannelChanges), $"Move rule with name {ruleToMove.RuleName} from channel with name {vcaApiChannelEntity.Name} and ID {vcaApiChannelEntity.ID} to list of unavailable rules.");

                        modified = true;
                    }

                    foreach (var triggerIdToDisable in triggerIDsToDisable)
                    {
                        var rc = EntityAgent.SetEnabled(triggerIdToDisable, false);
                        if (rc != Error.OK)
                        {
                            DeviceLog.Error(nameof(CheckForChannelChanges), $"Failed to disable trigger with ID {triggerIdToDisable}.");
                        }
                    }

                    var changedLanes = false;
                    LprVcaChannel lprChannel = vcaApiChannelEntity as LprVcaChannel;
                    if (lprChannel != null)
                    {
                        changedLanes = SynchronizeLPRLanes(lprChannel);

                        if (changedLanes)
                        {
                            modified = true;
                        }
                    }

                    // DeviceConfig is replaced before the write, so it holds the changes even if
                    // SetEntity fails. Caches are rebuilt only when the lane sync changed
                    // something.
                    if (modified)
                    {
                        DeviceConfig = vcaApiChannelEntity;
                        var setError = EntityAgent.SetEntity(vcaApiChannelEntity);
                        if (setError != Error.OK)
                        {
                            DeviceLog.Error(nameof(CheckForChannelChanges), $"Failed to write entity with name {vcaApiChannelEntity.Name} and ID {vcaApiChannelEntity.ID} back to server. Error: {setError}.");
                        }

                        if (changedLanes)
                        {
                            ReloadCaches();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DeviceLog.Error(nameof(CheckForChannelChanges), ex.Message);
            }

            DeviceLog.Info(nameof(CheckForChannelChanges), "Checking for channel changes: DONE");
        }

        /// <summary>
        /// Corrects the rule base type and sets the caller's flag only when it differs from the
        /// expected one.
        /// </summary>
        private static void CheckRuleBaseType(VideoAnalysisRuleGeneric internalRule, Base.VcaRuleBaseType vcaRuleBaseType, ref bool modified)
        {
            if (internalRule.RuleDescription.RuleBaseType != vcaRuleBaseType)
            {
                internalRule.RuleDescription.RuleBaseType = vcaRuleBaseType;
                modified = true;
            }
        }

        /// <summary>
        /// Carries the flag through: returns true if it was already true or if the enabled state
        /// had to be copied.
        /// </summary>
        private static bool CheckForStatusChange(Rule externalRule, VideoAnalysisRuleGeneric internalRule, bool modified)
        {
            if (internalRule.Enabled != externalRule.Enabled)
            {
                internalRule.Enabled = externalRule.Enabled;
                modified = true;
            }

            return modified;
        }

        /// <summary>
        /// The name comparison is case-sensitive. Like the status check, the flag is carried
        /// through and only ever raised.
        /// </summary>
        private static bool CheckForNameChange(Rule externalRule, VideoAnalysisRuleGeneric internalRule, bool modified)
        {
            if (!externalRule.Name.Equals(internalRule.RuleName))
            {
                internalRule.RuleName = externalRule.Name;
                modified = true;
            }

            return modified;
        }

        /// <summary>
        /// Moves a parked rule with the external rule's third-party ID back into Rules and
        /// re-enables its trigger. It returns null when none is parked, and still returns the rule
        /// if re-enabling the trigger fails.
        /// </summary>
        private VideoAnalysisRuleGeneric CheckAndReactivateUnavailableRule(VcaApiChannelEntity vcaApiChannelEntity,
            Rule externalRule)
        {
            var reactivatableRule = vcaApiChannelEntity.UnavailableRules.Find(item => item.Rule.ThirdPartyID == externalRule.ThirdPartyId);
            if (reactivatableRule != null)
            {
                vcaApiChannelEntity.Rules.Add(reactivatableRule.Rule);
                vcaApiChannelEntity.UnavailableRules.Remove(reactivatableRule);

                var rc = EntityAgent.SetEnabled(reactivatableRule.Rule.TriggerID, true);
                if (rc != Error.OK)
                {
                    DeviceLog.Error(nameof(CheckAndReactivateUnavailableRule), $"Failed to enable trigger with ID {reactivatableRule.Rule.TriggerID}.");
                }
            }

            return reactivatableRule?.Rule;
        }

        /// <summary>
        /// Setting FirstFrameEver makes the next frame re-initialise an active channel with that
        /// frame's dimensions.
        /// </summary>
        public override void InternalRestart()
        {
            base.InternalRestart();
            FirstFrameEver = true;
        }
    }
}
