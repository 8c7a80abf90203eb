/*
 * Backs a configuration page for the recording and data-aging settings of the selected video
 * sources. UpdateViewModel copies each setting from VideoSource into a MultiConfigViewModel stored
 * in a dependency property the view binds to, and rebuilds the Triggers list from the stored
 * precondition IDs. UpdateEntity writes every setting back to VideoSource. DataValid stops at the
 * first invalid setting, while DataReasonable collects warnings, including when a maximum
 * recording time has dropped below the value captured when the page was shown. Triggers are edited
 * in a modal dialog fed by a trigger tree that is built lazily, cached, and disposed with the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using SolneDor.ImageResources;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System.Windows.Controls;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
	/// <summary>
	/// Page view model that keeps one MultiConfigViewModel per video source setting and the trigger
	/// selection for standard recording, on top of the shared page behaviour of
	/// VSConfigPageViewModel.
	/// </summary>
	public class VSDatabaseConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Maximum alarm recording time captured when its wrapper is first created and again at
        /// every PageShow. DataReasonable compares the current VideoSource value against it to warn
        /// about a reduction.
        /// </summary>
        long _alarmRecordingMaxRecordingTimeOld;
        /// <summary>
        /// Same kind of snapshot as _alarmRecordingMaxRecordingTimeOld, taken for the standard
        /// recording maximum time.
        /// </summary>
        long _standardRecordingMaxRecordingTimeOld;

        // Use a DependencyProperty as the backing store for StandardRecordingEnabled
        private static readonly DependencyProperty StandardRecordingEnabledProperty =
            DependencyProperty.Register("StandardRecordingEnabled", typeof(MultiConfigViewModel<bool>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        /// <summary>
        /// Each setting wrapper here is created on the first UpdateViewModel and reused afterwards,
        /// so it is null until then. Replacing it goes through the dependency property, whose
        /// metadata routes the change to OnPagePropertyChanged.
        /// </summary>
        public MultiConfigViewModel<bool> StandardRecordingEnabled
        {
            get
            {
                return (MultiConfigViewModel<bool>)GetValue(StandardRecordingEnabledProperty);
            }
            set
            {
                SetValue(StandardRecordingEnabledProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for AlarmRecordingEnabled
        private static readonly DependencyProperty AlarmRecordingEnabledProperty =
            DependencyProperty.Register("AlarmRecordingEnabled", typeof(MultiConfigViewModel<bool>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public MultiConfigViewModel<bool> AlarmRecordingEnabled
        {
            get
            {
                return (MultiConfigViewModel<bool>)GetValue(AlarmRecordingEnabledProperty);
            }
            set
            {
                SetValue(AlarmRecordingEnabledProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for DataAgingStandardEnabled
        private static readonly DependencyProperty DataAgingStandardEnabledProperty =
            DependencyProperty.Register("DataAgingStandardEnabled", typeof(MultiConfigViewModel<bool>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public MultiConfigViewModel<bool> DataAgingStandardEnabled
        {
            get
            {
                return (MultiConfigViewModel<bool>)GetValue(DataAgingStandardEnabledProperty);
            }
            set
            {
                SetValue(DataAgingStandardEnabledProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for DataAgingAlarmEnabled
        private static readonly DependencyProperty DataAgingAlarmEnabledProperty =
            DependencyProperty.Register("DataAgingAlarmEnabled", typeof(MultiConfigViewModel<bool>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public MultiConfigViewModel<bool> DataAgingAlarmEnabled
        {
            get
            {
                return (MultiConfigViewModel<bool>)GetValue(DataAgingAlarmEnabledProperty);
            }
            set
            {
                SetValue(DataAgingAlarmEnabledProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for StandardRecordingTimeRange
        private static readonly DependencyProperty StandardRecordingTimeRangeProperty =
            DependencyProperty.Register("StandardRecordingTimeRange", typeof(MultiConfigViewModel<LightweightEntity>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Holds a LightweightEntity rather than a number, so the time range is selected as an
        /// entity, and that entity is what UpdateEntity writes back.
        /// </summary>
        public MultiConfigViewModel<LightweightEntity> StandardRecordingTimeRange
        {
            get
            {
                return (MultiConfigViewModel<LightweightEntity>)GetValue(StandardRecordingTimeRangeProperty);
            }
            set
            {
                SetValue(StandardRecordingTimeRangeProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for StandardRecordingMaxRecordingTime
        private static readonly DependencyProperty StandardRecordingMaxRecordingTimeProperty =
            DependencyProperty.Register("StandardRecordingMaxRecordingTime", typeof(MultiConfigViewModel<long>),
            typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Besides holding the value, this wrapper being non-null is what PageShow uses to tell
        /// whether UpdateViewModel has already run.
        /// </summary>
        public MultiConfigViewModel<long> StandardRecordingMaxRecordingTime
        {
            get
            {
                return (MultiConfigViewModel<long>)GetValue(StandardRecordingMaxRecordingTimeProperty);
            }
            set
            {
                SetValue(StandardRecordingMaxRecordingTimeProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for AlarmRecordingMaxRecordingTime
        private static readonly DependencyProperty AlarmRecordingMaxRecordingTimeProperty =
            DependencyProperty.Register("AlarmRecordingMaxRecordingTime", typeof(MultiConfigViewModel<long>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public MultiConfigViewModel<long> AlarmRecordingMaxRecordingTime
        {
            get
            {
                return (MultiConfigViewModel<long>)GetValue(AlarmRecordingMaxRecordingTimeProperty);
            }
            set
            {
                SetValue(AlarmRecordingMaxRecordingTimeProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for DataAgingFramerate
        private static readonly DependencyProperty DataAgingFramerateProperty =
            DependencyProperty.Register("DataAgingFramerate", typeof(MultiConfigViewModel<int>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Frame rate kept as an int, unlike the long time values around it. DataValid reports it
        /// under the frames-per-second label.
        /// </summary>
        public MultiConfigViewModel<int> DataAgingFramerate
        {
            get
            {
                return (MultiConfigViewModel<int>)GetValue(DataAgingFramerateProperty);
            }
            set
            {
                SetValue(DataAgingFramerateProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for DataAgingThreshold
        private static readonly DependencyProperty DataAgingThresholdProperty =
            DependencyProperty.Register("DataAgingThreshold", typeof(MultiConfigViewModel<long>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// DataValid reports this value under the time limit in days label.
        /// </summary>
        public MultiConfigViewModel<long> DataAgingThreshold
        {
            get
            {
                return (MultiConfigViewModel<long>)GetValue(DataAgingThresholdProperty);
            }
            set
            {
                SetValue(DataAgingThresholdProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for AlarmRecordingPreAlarmTime
        private static readonly DependencyProperty AlarmRecordingPreAlarmTimeProperty =
            DependencyProperty.Register("AlarmRecordingPreAlarmTime", typeof(MultiConfigViewModel<long>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public MultiConfigViewModel<long> AlarmRecordingPreAlarmTime
        {
            get
            {
                return (MultiConfigViewModel<long>)GetValue(AlarmRecordingPreAlarmTimeProperty);
            }
            set
            {
                SetValue(AlarmRecordingPreAlarmTimeProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for AlarmRecordingPostEventTime
        private static readonly DependencyProperty AlarmRecordingPostEventTimeProperty =
            DependencyProperty.Register("AlarmRecordingPostEventTime", typeof(MultiConfigViewModel<long>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public MultiConfigViewModel<long> AlarmRecordingPostEventTime
        {
            get
            {
                return (MultiConfigViewModel<long>)GetValue(AlarmRecordingPostEventTimeProperty);
            }
            set
            {
                SetValue(AlarmRecordingPostEventTimeProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for DatabasePriority
        private static readonly DependencyProperty DatabasePriorityProperty =
            DependencyProperty.Register("DatabasePriority", typeof(MultiConfigViewModel<bool>), typeof(VSDatabaseConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        /// <summary>
        /// Boolean setting that DataValid reports under the alarm priority label.
        /// </summary>
        public MultiConfigViewModel<bool> DatabasePriority
        {
            get
            {
                return (MultiConfigViewModel<bool>)GetValue(DatabasePriorityProperty);
            }
            set
            {
                SetValue(DatabasePriorityProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for StandardRecordingPreconditionIDs
        private static readonly DependencyProperty StandardRecordingPreconditionIDsProperty =
            DependencyProperty.Register("StandardRecordingPreconditionIDs", typeof(MultiConfigViewModel<List<long>>), typeof(VSDatabaseConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Entity IDs of the activities used as standard recording preconditions. UpdateViewModel
        /// turns them into Triggers, UpdateEntity rebuilds them from Triggers, and DataValid
        /// accepts at most one.
        /// </summary>
        public MultiConfigViewModel<List<long>> StandardRecordingPreconditionIDs
        {
            get
            {
                return (MultiConfigViewModel<List<long>>)GetValue(StandardRecordingPreconditionIDsProperty);
            }
            set
            {
                SetValue(StandardRecordingPreconditionIDsProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for AlarmRecordingVideoProfile
        private static readonly DependencyProperty AlarmRecordingVideoProfileProperty =
            DependencyProperty.Register("AlarmRecordingVideoProfile", typeof(MultiConfigViewModel<MultiVideoProfileConfiguration>), typeof(VSDatabaseConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Video profile used for alarm recording. It is wrapped like the scalar settings and
        /// written back through GetMultiConfig.
        /// </summary>
        public MultiConfigViewModel<MultiVideoProfileConfiguration> AlarmRecordingVideoProfile
        {
            get
            {
                return (MultiConfigViewModel<MultiVideoProfileConfiguration>)GetValue(AlarmRecordingVideoProfileProperty);
            }
            set
            {
                SetValue(AlarmRecordingVideoProfileProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for SystemMessageWhenLastFullFrameIsTooOldTime
        public static readonly DependencyProperty SystemMessageWhenLastFullFrameIsTooOldTimeProperty =
            DependencyProperty.Register("SystemMessageWhenLastFullFrameIsTooOldTime", typeof(MultiConfigViewModel<long>), typeof(VSDatabaseConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Unlike the other settings, the dependency property field for this one is public.
        /// </summary>
        public MultiConfigViewModel<long> SystemMessageWhenLastFullFrameIsTooOldTime
        {
            get
            {
                return (MultiConfigViewModel<long>)GetValue(SystemMessageWhenLastFullFrameIsTooOldTimeProperty);
            }
            set
            {
                SetValue(SystemMessageWhenLastFullFrameIsTooOldTimeProperty, value);
            }
        }

        // Use a DependencyProperty as the backing store for SystemMessageWhenLastAlarmFullFrameIsTooOldTime
        public static readonly DependencyProperty SystemMessageWhenLastAlarmFullFrameIsTooOldTimeProperty =
            DependencyProperty.Register("SystemMessageWhenLastAlarmFullFrameIsTooOldTime", typeof(MultiConfigViewModel<long>), typeof(VSDatabaseConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Alarm counterpart of SystemMessageWhenLastFullFrameIsTooOldTime, also with a public
        /// dependency property field.
        /// </summary>
        public MultiConfigViewModel<long> SystemMessageWhenLastAlarmFullFrameIsTooOldTime
        {
            get
            {
                return (MultiConfigViewModel<long>)GetValue(SystemMessageWhenLastAlarmFullFrameIsTooOldTimeProperty);
            }
            set
            {
                SetValue(SystemMessageWhenLastAlarmFullFrameIsTooOldTimeProperty, value);
            }
        }

        /// <summary>
        /// Configuration of the selected video sources that this page reads from and writes to. It
        /// must be assigned before UpdateViewModel, UpdateEntity, AvailableTriggers or
        /// DataReasonable run, because each of them dereferences it without a null check.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource { get; set; }

        /// <summary>
        /// Bound by the view to open the trigger selection dialog via DoSelectTriggers.
        /// </summary>
        public RelayCommand SelectTriggers { get; private set; }

        /// <summary>
        /// True unless at least one selected video source resolves to an entity with a nonzero
        /// branch ID. The loop does not stop early. For example, sources with branch IDs 0 and 7
        /// give false, and an empty source list gives true.
        /// </summary>
        private bool HideSubBranchesInAvailableTriggers
        {
            get
            {
                // for now: check whether any of the available video sources is a child of another video
                bool result = true;

                foreach (VideoSourceEntity videoSource in VideoSource.VideoSources)
                {
                    long videoSourceID = videoSource.ID;
                    // Looks the source up through the page's EntityAgent. A source whose entity
                    // cannot be found is skipped and does not change the result.
                    LightweightEntity videoSourceEntity = EntityAgent.GetLightweightEntity(videoSourceID);
                    if (videoSourceEntity != null && videoSourceEntity.GetBranchID() != 0)
                    {
                        result = false;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Lazily built tree of the triggers that can be chosen. It is built at most once per page
        /// and reused for every later dialog.
        /// </summary>
        public TriggerTreeViewModel AvailableTriggers
        {
            get
            {
                Guid installationID = VideoSource.SingleInstallationID;
                long branchID = VideoSource.SingleBranchID;
                // The tree is built only when the selection resolves to one installation and a
                // branch ID other than -1. Otherwise the getter returns the cached field, which
                // stays null until such a call succeeds.
                if(_availableTriggersProperty == null && installationID != Guid.Empty && branchID != -1L)
                {
                    // The same hide flag and IsValidTrigger filter are passed to both the tree and
                    // its root node, so every level applies the same rules.
                    _availableTriggersProperty = new TriggerTreeViewModel(false, HideSubBranchesInAvailableTriggers, IsValidTrigger);
                    TriggerTreeNodeViewModel rootTrigger = new TriggerTreeNodeViewModel(_availableTriggersProperty, HideSubBranchesInAvailableTriggers, IsValidTrigger);
                    // The branch entity comes from that installation's own entity agent, not from
                    // the page's EntityAgent.
                    LightweightEntity branchEntity = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID);
                    // The root is loaded partially and shows only entities of the exact type, with
                    // the branch itself as the single root, expanded.
                    rootTrigger.SetModel(branchEntity, TreeLoadingLogic.Partially, TreeVisibilityLogic.OnlyExactType);
                    rootTrigger.IsExpanded = true;
                    _availableTriggersProperty.Roots.Add(rootTrigger);
                }
            
                return _availableTriggersProperty;
            }
        }

        /// <summary>
        /// Cache behind AvailableTriggers. It is created lazily, so Dispose checks it for null
        /// before disposing it.
        /// </summary>
        private TriggerTreeViewModel _availableTriggersProperty;

        /// <summary>
        /// Trigger filter for the tree. It accepts exactly the six listed action types, covering
        /// motion, no motion, motion end, video loss, and the two external or internal detection
        /// variants, and rejects every other entity type.
        /// </summary>
        bool IsValidTrigger(EntityType triggerType)
        {
            if(triggerType ==  EntityType.Action_OnMotion ||
                triggerType == EntityType.Action_OnNoMotion ||
                triggerType == EntityType.Action_OnVideoLoss ||
                triggerType == EntityType.Action_OnMotionEnd ||
                triggerType == EntityType.Action_OnTriggerExternalInternalDetection ||
                triggerType == EntityType.Action_OnTriggerExternalInternalDetectionRaw )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Currently chosen triggers, each paired with its logical parent (Item2), which is kept
        /// for display. The collection instance is created once and then cleared and refilled, so
        /// bindings to it stay attached.
        /// </summary>
        public ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> Triggers { get; private set; }

        /// <summary>
        /// Refreshes both maximum-time snapshots from VideoSource each time the page is shown, so
        /// reduction warnings compare against the values the page started from. For example, if the
        /// page is shown with 60 and edited to 45, DataReasonable sees 60 &gt; 45 once UpdateEntity
        /// has written 45.
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();
            // A non-null wrapper means UpdateViewModel has run. Before that, the snapshots are
            // left unchanged.
            if (this.StandardRecordingMaxRecordingTime != null)
            {
                _standardRecordingMaxRecordingTimeOld = VideoSource.StandardRecordingMaxRecordingTime.Value;
                _alarmRecordingMaxRecordingTimeOld = VideoSource.AlarmRecordingMaxRecordingTime.Value;
            }
        }

        /// <summary>
        /// Public entry that marks the page as changed after the trigger list was replaced.
        /// </summary>
        public void TriggersChanged()
        {
            OnMultiConfigValueChanged();
        }

        /// <summary>
        /// The setup between the two IgnoreModified assignments sets the caption and the command.
        /// The setting wrappers are not created here but in UpdateViewModel.
        /// </summary>
        public VSDatabaseConfigPageViewModel()
            : base()
        {
            IgnoreModified = true;
            this.PageCaption = TextResources.Resource1.ConfigurationMenuSec2Con2;

            // The delegate ignores the command parameter.
            this.SelectTriggers = new RelayCommand(delegate (object obj)
            {
                this.DoSelectTriggers();
            });

            IgnoreModified = false;
        }

        /// <summary>
        /// Disposes the cached trigger tree, if it was built, before the base page disposes itself.
        /// </summary>
        public override void Dispose()
        {
            if (_availableTriggersProperty != null)
            {
                _availableTriggersProperty.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Loads every setting from VideoSource into the page. Each wrapper is created once, then
        /// refreshed from VideoSource, and its ValueChanged handler is assigned again on every
        /// call. Because the handler is assigned rather than added, repeated refreshes do not stack
        /// handlers.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified stays true for the whole refresh, including the base call, and is
            // only reset at the end. The ignoreModified argument is passed to the base but does
            // not affect this flag.
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            Guid installationID = VideoSource.SingleInstallationID;
            long branchID = VideoSource.SingleBranchID;

            if (this.AlarmRecordingEnabled == null)
            {
                this.AlarmRecordingEnabled = new MultiConfigViewModel<bool>(VideoSource.AlarmRecordingEnabled);
            }
            this.AlarmRecordingEnabled.UpdateViewModel(VideoSource.AlarmRecordingEnabled);
            this.AlarmRecordingEnabled.ValueChanged = OnMultiConfigValueChanged;

            if (this.AlarmRecordingVideoProfile == null)
            {
                this.AlarmRecordingVideoProfile = new MultiConfigViewModel<MultiVideoProfileConfiguration>(VideoSource.AlarmRecordingVideoProfile);
            }
            this.AlarmRecordingVideoProfile.UpdateViewModel(VideoSource.AlarmRecordingVideoProfile);
            this.AlarmRecordingVideoProfile.ValueChanged = OnMultiConfigValueChanged;

            if (this.StandardRecordingEnabled == null)
            {
                this.StandardRecordingEnabled = new MultiConfigViewModel<bool>(VideoSource.StandardRecordingEnabled);
            }
            this.StandardRecordingEnabled.UpdateViewModel(VideoSource.StandardRecordingEnabled);
            this.StandardRecordingEnabled.ValueChanged = OnMultiConfigValueChanged;

            if (this.DataAgingAlarmEnabled == null)
            {
                this.DataAgingAlarmEnabled = new MultiConfigViewModel<bool>(VideoSource.DataAgingAlarmEnabled);
            }
            this.DataAgingAlarmEnabled.UpdateViewModel(VideoSource.DataAgingAlarmEnabled);
            this.DataAgingAlarmEnabled.ValueChanged = OnMultiConfigValueChanged;

            if (this.DataAgingStandardEnabled == null)
            {
                this.DataAgingStandardEnabled = new MultiConfigViewModel<bool>(VideoSource.DataAgingStandardEnabled);
            }
            this.DataAgingStandardEnabled.UpdateViewModel(VideoSource.DataAgingStandardEnabled);
            this.DataAgingStandardEnabled.ValueChanged = OnMultiConfigValueChanged;

            if (this.DataAgingFramerate == null)
            {
                this.DataAgingFramerate = new MultiConfigViewModel<int>(VideoSource.DataAgingFramerate);
            }
            this.DataAgingFramerate.UpdateViewModel(VideoSource.DataAgingFramerate);
            this.DataAgingFramerate.ValueChanged = OnMultiConfigValueChanged;

            if (this.DataAgingThreshold == null)
            {
                this.DataAgingThreshold = new MultiConfigViewModel<long>(VideoSource.DataAgingThreshold);
            }
            this.DataAgingThreshold.UpdateViewModel(VideoSource.DataAgingThreshold);
            this.DataAgingThreshold.ValueChanged = OnMultiConfigValueChanged;

            if (this.StandardRecordingTimeRange == null)
            {
                this.StandardRecordingTimeRange = new MultiConfigViewModel<LightweightEntity>(VideoSource.StandardRecordingTimeRange);
            }
            this.StandardRecordingTimeRange.UpdateViewModel(VideoSource.StandardRecordingTimeRange);
            this.StandardRecordingTimeRange.ValueChanged = OnMultiConfigValueChanged;

            if (this.StandardRecordingMaxRecordingTime == null)
            {
                this.StandardRecordingMaxRecordingTime = new MultiConfigViewModel<long>(VideoSource.StandardRecordingMaxRecordingTime);
                // The standard snapshot is taken only when the wrapper is first created, from the
                // value the wrapper was constructed with. Later refreshes leave the snapshot to
                // PageShow.
                _standardRecordingMaxRecordingTimeOld = StandardRecordingMaxRecordingTime.Value;
            }
            this.StandardRecordingMaxRecordingTime.UpdateViewModel(VideoSource.StandardRecordingMaxRecordingTime);
            this.StandardRecordingMaxRecordingTime.ValueChanged = OnMultiConfigValueChanged;

            if (this.DatabasePriority == null)
            {
                this.DatabasePriority = new MultiConfigViewModel<bool>(VideoSource.DatabasePriority);
            }
            this.DatabasePriority.UpdateViewModel(VideoSource.DatabasePriority);
            this.DatabasePriority.ValueChanged = OnMultiConfigValueChanged;

            if (this.AlarmRecordingMaxRecordingTime == null)
            {
                this.AlarmRecordingMaxRecordingTime = new MultiConfigViewModel<long>(VideoSource.AlarmRecordingMaxRecordingTime);
                // Same first-creation snapshot, for the alarm maximum time.
                _alarmRecordingMaxRecordingTimeOld = AlarmRecordingMaxRecordingTime.Value;
            }
            this.AlarmRecordingMaxRecordingTime.UpdateViewModel(VideoSource.AlarmRecordingMaxRecordingTime);
            this.AlarmRecordingMaxRecordingTime.ValueChanged = OnMultiConfigValueChanged;

            if (this.AlarmRecordingPreAlarmTime == null)
            {
                this.AlarmRecordingPreAlarmTime = new MultiConfigViewModel<long>(VideoSource.AlarmRecordingPreAlarmTime);
            }
            this.AlarmRecordingPreAlarmTime.UpdateViewModel(VideoSource.AlarmRecordingPreAlarmTime);
            this.AlarmRecordingPreAlarmTime.ValueChanged = OnMultiConfigValueChanged;

            if (this.AlarmRecordingPostEventTime == null)
            {
                this.AlarmRecordingPostEventTime = new MultiConfigViewModel<long>(VideoSource.AlarmRecordingPostEventTime);
            }
            this.AlarmRecordingPostEventTime.UpdateViewModel(VideoSource.AlarmRecordingPostEventTime);
            this.AlarmRecordingPostEventTime.ValueChanged = OnMultiConfigValueChanged;

            // This wrapper gets no ValueChanged assignment. Check changes are reported through
            // StandardRecordingPreconditionIDsCheckedChanged, which is recreated on every refresh.
            if (this.StandardRecordingPreconditionIDs == null)
            {
                this.StandardRecordingPreconditionIDs = new MultiConfigViewModel<List<long>>(VideoSource.StandardRecordingPreconditionIDs);
            }
            this.StandardRecordingPreconditionIDs.UpdateViewModel(VideoSource.StandardRecordingPreconditionIDs);
            this.StandardRecordingPreconditionIDsCheckedChanged = new RelayCommand(delegate (object obj){
                this.DoStandardRecordingPreconditionIDsCheckedChanged();
            });

            // Created only once, so the view keeps binding to the same collection. It is cleared
            // and refilled below.
            if (Triggers == null)
            {
                Triggers = new ObservableCollection<Tuple<LightweightEntity, LightweightEntity>>();
            }

            if (this.SystemMessageWhenLastFullFrameIsTooOldTime == null)
            {
                this.SystemMessageWhenLastFullFrameIsTooOldTime = new MultiConfigViewModel<long>(VideoSource.SystemMessageWhenLastFullFrameIsTooOldTime);
            }
            this.SystemMessageWhenLastFullFrameIsTooOldTime.UpdateViewModel(VideoSource.SystemMessageWhenLastFullFrameIsTooOldTime);
            this.SystemMessageWhenLastFullFrameIsTooOldTime.ValueChanged = OnMultiConfigValueChanged;

            if (this.SystemMessageWhenLastAlarmFullFrameIsTooOldTime == null)
            {
                this.SystemMessageWhenLastAlarmFullFrameIsTooOldTime = new MultiConfigViewModel<long>(VideoSource.SystemMessageWhenLastAlarmFullFrameIsTooOldTime);
            }
            this.SystemMessageWhenLastAlarmFullFrameIsTooOldTime.UpdateViewModel(VideoSource.SystemMessageWhenLastAlarmFullFrameIsTooOldTime);
            this.SystemMessageWhenLastAlarmFullFrameIsTooOldTime.ValueChanged = OnMultiConfigValueChanged;

            // Triggers is always cleared. It is refilled only when one installation and a branch
            // other than -1 are selected, so otherwise it stays empty.
            Triggers.Clear();
            if (installationID != Guid.Empty && branchID != -1L)
            {
                // Searches the branch's logical tree for entities whose ID is in the stored
                // precondition list. If the list is empty, nothing matches. An ID that matches no
                // entity in the tree simply produces no row.
                List<LightweightEntity> allActivities = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID).FindAllEntitiesinLogicalTree(e => StandardRecordingPreconditionIDs.Value.Contains(e.ID), false);
                // Orders the rows by localized name using string.Compare's default
                // culture-sensitive comparison. For example, "Door" comes before "Hall".
                allActivities.Sort(delegate(LightweightEntity entry1, LightweightEntity entry2){
                    return string.Compare(entry1.LocalizedName, entry2.LocalizedName);
                });
                foreach (LightweightEntity activity in allActivities)
                {
                    // Each row pairs the activity with its logical parent.
                    Triggers.Add(new Tuple<LightweightEntity, LightweightEntity>(activity, activity.GetLogicalParent()));
                }
            }
            IgnoreModified = false;
        }

        /// <summary>
        /// Writes every wrapper's value back to VideoSource. It requires that UpdateViewModel has
        /// created all wrappers, because none is checked for null.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            VideoSource.AlarmRecordingEnabled = this.AlarmRecordingEnabled.GetMultiConfig();
            VideoSource.AlarmRecordingVideoProfile = this.AlarmRecordingVideoProfile.GetMultiConfig();
            VideoSource.StandardRecordingEnabled = this.StandardRecordingEnabled.GetMultiConfig();
            VideoSource.DataAgingAlarmEnabled = this.DataAgingAlarmEnabled.GetMultiConfig();
            VideoSource.DataAgingStandardEnabled = this.DataAgingStandardEnabled.GetMultiConfig();
            VideoSource.DataAgingFramerate = this.DataAgingFramerate.GetMultiConfig();
            VideoSource.DataAgingThreshold = this.DataAgingThreshold.GetMultiConfig();
            VideoSource.StandardRecordingTimeRange = this.StandardRecordingTimeRange.GetMultiConfig();
            VideoSource.DatabasePriority = this.DatabasePriority.GetMultiConfig();
            VideoSource.StandardRecordingMaxRecordingTime = this.StandardRecordingMaxRecordingTime.GetMultiConfig();
            VideoSource.AlarmRecordingMaxRecordingTime = this.AlarmRecordingMaxRecordingTime.GetMultiConfig();
            VideoSource.AlarmRecordingPreAlarmTime = this.AlarmRecordingPreAlarmTime.GetMultiConfig();
            VideoSource.AlarmRecordingPostEventTime = this.AlarmRecordingPostEventTime.GetMultiConfig();

            VideoSource.SystemMessageWhenLastFullFrameIsTooOldTime = this.SystemMessageWhenLastFullFrameIsTooOldTime.GetMultiConfig();
            VideoSource.SystemMessageWhenLastAlarmFullFrameIsTooOldTime = this.SystemMessageWhenLastAlarmFullFrameIsTooOldTime.GetMultiConfig();

            // Collects the activity IDs of the current trigger rows, in their displayed order.
            var activityIDs = new List<long>();
            foreach (var tuple in Triggers)
            {
                activityIDs.Add(tuple.Item1.ID);
            }
            // The trigger list replaces the stored IDs only when ChangeOnMultiConfig is set.
            // Otherwise Value keeps what UpdateViewModel loaded.
            if (StandardRecordingPreconditionIDs.ChangeOnMultiConfig)
            {
                StandardRecordingPreconditionIDs.Value = activityIDs;
            }

            // The precondition list is written last, after Value may have been replaced from
            // Triggers.
            VideoSource.StandardRecordingPreconditionIDs = StandardRecordingPreconditionIDs.GetMultiConfig();
        }

        #region check

        /// <summary>
        /// Validates the wrappers in a fixed order and returns only the first failure, with a
        /// message built from that setting's label. It returns success only when all checks pass.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (!AlarmRecordingEnabled.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.AlertRecording_Colon));
            }

            if (!AlarmRecordingVideoProfile.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.AlertAlarmRecordingStream));
            }

            if (!StandardRecordingEnabled.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.StdRecording_Colon));
            }

            if (!DataAgingAlarmEnabled.IsDataValid)
            {
                return new DataValidResult(false, 
                                          CommonStrings.GetInputNotValidMessage(TextResources.Resource1.VsDbConfigPage_DataAgingAlertRecording_Colon));
            }

            if (!DataAgingStandardEnabled.IsDataValid)
            {
                return new DataValidResult(false,
                                            CommonStrings.GetInputNotValidMessage(TextResources.Resource1.VsDbConfigPage_DataAgingStdRecording_Colon));
            }

            if (!DataAgingFramerate.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.FrameRate_Unit_Fps_Colon));
            }

            if (!DataAgingThreshold.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.TimeLimit_Unit_Days_Colon));
            }

            if (!StandardRecordingTimeRange.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.StdRecording_Colon +
                                                                                         TextResources.Resource1.VsDbConfigPage_RecordingTimeRange_Colon));
            }

            if (!DatabasePriority.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.Configuration_Alarm_Priority));
            }

            if (!StandardRecordingMaxRecordingTime.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.StdRecording_Colon +
                                                                                         TextResources.Resource1.StandardRecordingDuration));
            }

            if (!AlarmRecordingMaxRecordingTime.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.StdRecording_Colon +
                                                                                         TextResources.Resource1.AlarmRecordingDuration));
            }

            if (!AlarmRecordingPreAlarmTime.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.PreRecordingDuration_Unit_Colon));
            }

            if (!AlarmRecordingPostEventTime.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.MaxPostAlertDuration_Unit_Colon));
            }

            if (!StandardRecordingPreconditionIDs.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.VsDbConfigPage_RecordingCondition_Colon));
            }

            // Beyond IsDataValid, more than one precondition ID is rejected with an extra message.
            // For example, IDs [5, 9] fail, while an empty list or a single ID passes.
            if (StandardRecordingPreconditionIDs.Value.Count > 1)
            {
                string errorMessage = CommonStrings.GetInputNotValidMessage(TextResources.Resource1.VsDbConfigPage_RecordingCondition_Colon);
                errorMessage += " " + TextResources.Resource1.VsDbConfigPage_RecordingCondition_MultipleValuesNotSupported;
                return new DataValidResult(false, errorMessage);
            }

            return new DataValidResult(true);
        }

        /// <summary>
        /// Collects non-blocking warnings rather than stopping at the first one. This page's own
        /// warnings come first, followed by the base page's.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            var list = new List<DataValidResult>();

            // Reads VideoSource rather than the wrapper, so an edit is seen here only after
            // UpdateEntity has written it back. An unchanged or increased value gives no warning.
            if (_standardRecordingMaxRecordingTimeOld > VideoSource.StandardRecordingMaxRecordingTime.Value)
            {
                list.Add(new DataValidResult(false, TextResources.Resource1.Warning_standardRecordingTime_reduced));
            }

            if (_alarmRecordingMaxRecordingTimeOld > VideoSource.AlarmRecordingMaxRecordingTime.Value)
            {
                list.Add(new DataValidResult(false, TextResources.Resource1.Warning_AlarmRecordingTime_reduced));
            }

            // Warns when alarm recording is disabled on this page while record on motion is
            // enabled on the video source.
            if (!AlarmRecordingEnabled.Value && VideoSource.RecordOnMotionEnabled.Value)
            {
                list.Add(new DataValidResult(false, TextResources.Resource1.RecordOnMotion_AlarmRecordingNotEnabledWarning));
            }

            list.AddRange(base.DataReasonable());

            return list;
        }

        #endregion

        /// <summary>
        /// Recreated on every UpdateViewModel. It only reports the change to the page.
        /// </summary>
        public RelayCommand StandardRecordingPreconditionIDsCheckedChanged { get; private set; }

        private void DoStandardRecordingPreconditionIDsCheckedChanged()
        {
            OnMultiConfigValueChanged();
        }
        

        /// <summary>
        /// Opens the activity choice dialog pre-selected with the current triggers and replaces
        /// Triggers only if the user confirms.
        /// </summary>
        private void DoSelectTriggers()
        {
            List<LightweightEntity> chosenActivities = new List<LightweightEntity>();
            foreach (Tuple<LightweightEntity, LightweightEntity> tuple in this.Triggers)
            {
                chosenActivities.Add(tuple.Item1);
            }
            // AvailableTriggers is passed as it stands, so it is null when the tree could not be
            // built for the current selection.
            ActivityChoiceViewModel vm = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableTriggers);
            vm.SetSelectedActivities(chosenActivities);

            ActivityChoiceWindow window = new ActivityChoiceWindow();
            window.DataContext = vm;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            bool? dialogResult = window.ShowDialog();
            // ShowDialog returns a nullable bool. Only true applies the selection; false or null
            // leave Triggers and the modified state untouched.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // The list is replaced wholesale in the order the dialog returns, not re-sorted by
                // name as in UpdateViewModel.
                Triggers.Clear();
                foreach (Tuple<LightweightEntity, LightweightEntity> tuple in vm.GetSelectedActivities())
                {
                    Triggers.Add(tuple);
                }
                // Marks the page as changed. The stored precondition IDs are only updated from
                // Triggers later, in UpdateEntity.
                this.TriggersChanged();
            }
        }
    }

}
