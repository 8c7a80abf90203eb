/*
 * Page view model for the edge storage settings of one or more video sources that are edited
 * together. UpdateViewModel copies each setting from VideoSource into a MultiConfigViewModel
 * wrapper, and UpdateEntity writes the wrappers back. Before the wrappers are filled,
 * UpdateViewModel gives edge storage devices any missing edge storage action, then removes
 * redundant ones unless a conversion is running. Sync times are flattened into the Entries
 * collection, which the add, edit and delete commands change and which UpdateEntity rebuilds.
 * UpdateViewModel must run before UpdateEntity, DataValid or the commands, because until then the
 * wrappers, Entries and commands are null.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Sequence;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System;

namespace SolneDor.ConfigurationUI
{
    public class VSEdgeStorageConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Must be assigned before UpdateViewModel runs. The code treats its VideoSources,
        /// DeviceDefinitions, VideoServers and OriginalVideoSources lists as parallel, so the same
        /// index refers to the same source in every list.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource;

        private static readonly SolneDor.Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(VSEdgeStorageConfigPageViewModel));

        #region Dependency properties

        /// <summary>
        /// Each page setting below is a dependency property that calls
        /// ConfigPageViewModel.OnPagePropertyChanged when its value changes. The callback fires
        /// when a new wrapper object is assigned, not when a value inside the wrapper changes.
        /// </summary>
        private static readonly DependencyProperty EdgeStorageTypeProperty = DependencyProperty.Register("EdgeStorageType", typeof(MultiConfigViewModel<EdgeStorageTypeElement>), typeof(VSEdgeStorageConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public MultiConfigViewModel<EdgeStorageTypeElement> EdgeStorageType
        {
            get { return (MultiConfigViewModel<EdgeStorageTypeElement>)GetValue(VSEdgeStorageConfigPageViewModel.EdgeStorageTypeProperty); }
            set { SetValue(VSEdgeStorageConfigPageViewModel.EdgeStorageTypeProperty, value); }
        }

        private static readonly DependencyProperty EdgeStorageSyncTrackProperty = DependencyProperty.Register("EdgeStorageSyncTrack", typeof(MultiConfigViewModel<SolneDor.Base.EdgeStorageSyncTrack>), typeof(VSEdgeStorageConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public MultiConfigViewModel<SolneDor.Base.EdgeStorageSyncTrack> EdgeStorageSyncTrack
        {
            get { return (MultiConfigViewModel<SolneDor.Base.EdgeStorageSyncTrack>)GetValue(VSEdgeStorageConfigPageViewModel.EdgeStorageSyncTrackProperty); }
            set { SetValue(VSEdgeStorageConfigPageViewModel.EdgeStorageSyncTrackProperty, value); }
        }

        private static readonly DependencyProperty EdgeStorageSyncTimesProperty = DependencyProperty.Register("EdgeStorageSyncTimes", typeof(MultiConfigViewModel<List<TourTime>>), typeof(VSEdgeStorageConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public MultiConfigViewModel<List<TourTime>> EdgeStorageSyncTimes
        {
            get { return (MultiConfigViewModel<List<TourTime>>)GetValue(VSEdgeStorageConfigPageViewModel.EdgeStorageSyncTimesProperty); }
            set { SetValue(VSEdgeStorageConfigPageViewModel.EdgeStorageSyncTimesProperty, value); }
        }

        private static readonly DependencyProperty CheckOnDeviceStartProperty = DependencyProperty.Register("CheckOnDeviceStart", typeof(MultiConfigViewModel<bool>), typeof(VSEdgeStorageConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public MultiConfigViewModel<bool> CheckOnDeviceStart
        {
            get { return (MultiConfigViewModel<bool>)GetValue(CheckOnDeviceStartProperty); }
            set { SetValue(CheckOnDeviceStartProperty, value); }
        }

        private static readonly DependencyProperty ActivateEdgeStorageTriggerProperty = DependencyProperty.Register("ActivateEdgeStorageTrigger", typeof(MultiConfigViewModel<bool>), typeof(VSEdgeStorageConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public MultiConfigViewModel<bool> ActivateEdgeStorageTrigger
        {
            get { return (MultiConfigViewModel<bool>)GetValue(ActivateEdgeStorageTriggerProperty); }
            set { SetValue(ActivateEdgeStorageTriggerProperty, value); }
        }

        private static readonly DependencyProperty EnableEdgeStorageSyncTimesProperty = DependencyProperty.Register("EnableEdgeStorageSyncTimes", typeof(bool), typeof(VSEdgeStorageConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public bool EnableEdgeStorageSyncTimes
        {
            get { return (bool)GetValue(VSEdgeStorageConfigPageViewModel.EnableEdgeStorageSyncTimesProperty); }
            set { SetValue(VSEdgeStorageConfigPageViewModel.EnableEdgeStorageSyncTimesProperty, value); }
        }

        private static readonly DependencyProperty UseOptionalTimeRangeProperty = DependencyProperty.Register("UseOptionalTimeRange", typeof(MultiConfigViewModel<bool>), typeof(VSEdgeStorageConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public MultiConfigViewModel<bool> UseOptionalTimeRange
        {
            get { return (MultiConfigViewModel<bool>)GetValue(VSEdgeStorageConfigPageViewModel.UseOptionalTimeRangeProperty); }
            set { SetValue(VSEdgeStorageConfigPageViewModel.UseOptionalTimeRangeProperty, value); }
        }

        private static readonly DependencyProperty OptionalTimeRangeProperty = DependencyProperty.Register("OptionalTimeRange", typeof(MultiConfigViewModel<long>), typeof(VSEdgeStorageConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public MultiConfigViewModel<long> OptionalTimeRange
        {
            get { return (MultiConfigViewModel<long>)GetValue(VSEdgeStorageConfigPageViewModel.OptionalTimeRangeProperty); }
            set { SetValue(VSEdgeStorageConfigPageViewModel.OptionalTimeRangeProperty, value); }
        }

        /// <summary>
        /// A plain CLR property rather than a dependency property, so it raises change notification
        /// itself.
        /// </summary>
        private MultiConfigViewModel<string> _edgeStoragePlaybackSpeed;

        public MultiConfigViewModel<string> EdgeStoragePlaybackSpeed
        {
            get
            {
                return _edgeStoragePlaybackSpeed;
            }

            set
            {
                // A same-reference assignment returns early, so no change notification is raised
                // for it.
                if (value == _edgeStoragePlaybackSpeed)
                {
                    return;
                }

                _edgeStoragePlaybackSpeed = value;
                OnPropertyChanged(false, "EdgeStoragePlaybackSpeed");
            }
        }

        #endregion

        public VSEdgeStorageConfigPageViewModel()
        {
            // The caption is set between IgnoreModified true and false, the same bracketing that
            // UpdateViewModel uses for its loading.
            IgnoreModified = true;

            PageCaption = TextResources.Resource1.EdgeStorageName;

            IgnoreModified = false;
        }

        /// <summary>
        /// Deletes redundant EdgeStorageActions of video sources that are not members of a video server
        /// or whose video server device definition is known. For Sense devices all of them are removed.
        /// </summary>
        private void DeleteRedundantEdgeStorageAction()
        {
            // The foreach is over VideoSources, and index is advanced by hand to read the parallel
            // lists at the same position.
            var index = 0;
            foreach (var videoSourceEntity in VideoSource.VideoSources)
            {
                // The actions are cleaned up when the device is not a video-server device, or when
                // its server already has a device definition. A video-server device whose
                // definition is still null is left alone.
                if (!VideoSource.DeviceDefinitions[index].IsMemberOfDeviceGroup(SolneDor.Base.DeviceGroups.VideoServerDevice) || (VideoSource.VideoServers[index].DeviceDefinition != null))
                {
                    int removeAllEntities = 0;
                    // Any source whose device is in the VideoSenseDevice group passes 1 as the
                    // remove-all flag. Every other device passes 0.
                    if (VideoSource.DeviceDefinitions[index].IsMemberOfDeviceGroup(SolneDor.Base.DeviceGroups.VideoSenseDevice))
                    {
                        removeAllEntities = 1;
                    }

                    DeleteRedundantVideoSourceActions(SolneDor.Base.EntityType.EdgeStorageAction, removeAllEntities, videoSourceEntity, VideoSource.OriginalVideoSources[index]); // 0 is false
                }

                index++;
            }
        }

        /// <summary>
        /// Gives each source of an edge storage device its edge storage action (disabled), where it has none, as the
        /// add-hardware helper creates it.
        /// </summary>
        private void GenerateMissingEdgeStorageAction()
        {
            // Only sources whose device is in the EdgeStorage group are considered. Sources that
            // already have an EdgeStorageAction child are skipped, so calling this more than once
            // adds nothing extra.
            for (int index = 0; index < VideoSource.VideoSources.Count; index++)
            {
                if (VideoSource.DeviceDefinitions[index].IsMemberOfDeviceGroup(SolneDor.Base.DeviceGroups.EdgeStorage)
                    && !VideoSource.VideoSources[index].Children.Exists(c => c.Type == SolneDor.Base.EntityType.EdgeStorageAction))
                {
                    // The factory receives the id from AddMissingChild. The new action is created
                    // disabled and is passed together with the current and the original source.
                    AddMissingChild(id => new ActionEntity(id, "EdgeStorage", SolneDor.Base.EntityType.EdgeStorageAction, 10024L) { Enabled = false },
                        VideoSource.VideoSources[index], VideoSource.OriginalVideoSources[index]);
                }
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified stays true until the last line of this method. An exception thrown
            // before that line leaves it set.
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            // Generation runs before deletion. While a conversion is in progress, missing actions
            // are still added, but nothing is deleted.
            GenerateMissingEdgeStorageAction();

            if (ConversionInProgress == false)
            {
                DeleteRedundantEdgeStorageAction();
            }

            // Each wrapper is created only on the first load. Later loads refresh the existing
            // wrapper with UpdateViewModel, so objects bound to it stay the same.
            if (EdgeStorageType == null)
            {
                EdgeStorageType = new MultiConfigViewModel<EdgeStorageTypeElement>(VideoSource.EdgeStorageType);
            }

            EdgeStorageType.UpdateViewModel(VideoSource.EdgeStorageType);
            // The handler is assigned, not added, so reloading the page never stacks handlers.
            EdgeStorageType.ValueChanged = OnMultiConfigValueChanged;

            if (EdgeStorageSyncTrack == null)
            {
                EdgeStorageSyncTrack = new MultiConfigViewModel<SolneDor.Base.EdgeStorageSyncTrack>(VideoSource.EdgeStorageSyncTrack);
            }

            EdgeStorageSyncTrack.UpdateViewModel(VideoSource.EdgeStorageSyncTrack);
            EdgeStorageSyncTrack.ValueChanged = OnMultiConfigValueChanged;

            if (EdgeStorageSyncTimes == null)
            {
                EdgeStorageSyncTimes = new MultiConfigViewModel<List<TourTime>>(VideoSource.EdgeStorageSyncTimes);
            }

            // No ValueChanged handler is set here. Changes to sync times are reported instead by
            // the add, edit, delete and checked-changed commands, each of which calls
            // OnMultiConfigValueChanged.
            EdgeStorageSyncTimes.UpdateViewModel(VideoSource.EdgeStorageSyncTimes);

            if (CheckOnDeviceStart == null)
            {
                CheckOnDeviceStart = new MultiConfigViewModel<bool>(VideoSource.EdgeStorageCheckOnDeviceStart);
            }

            CheckOnDeviceStart.UpdateViewModel(VideoSource.EdgeStorageCheckOnDeviceStart);
            CheckOnDeviceStart.ValueChanged = OnMultiConfigValueChanged;

            if (ActivateEdgeStorageTrigger == null)
            {
                ActivateEdgeStorageTrigger = new MultiConfigViewModel<bool>(VideoSource.EdgeStorageActivateTrigger);
            }

            ActivateEdgeStorageTrigger.UpdateViewModel(VideoSource.EdgeStorageActivateTrigger);
            ActivateEdgeStorageTrigger.ValueChanged = OnMultiConfigValueChanged;

            if (UseOptionalTimeRange == null)
            {
                UseOptionalTimeRange = new MultiConfigViewModel<bool>(VideoSource.EdgeStorageUseOptionalTimeRange);
            }

            UseOptionalTimeRange.UpdateViewModel(VideoSource.EdgeStorageUseOptionalTimeRange);
            UseOptionalTimeRange.ValueChanged = OnMultiConfigValueChanged;

            if (OptionalTimeRange == null)
            {
                OptionalTimeRange = new MultiConfigViewModel<long>(VideoSource.EdgeStorageOptionalTimeRange);
            }

            OptionalTimeRange.UpdateViewModel(VideoSource.EdgeStorageOptionalTimeRange);
            OptionalTimeRange.ValueChanged = OnMultiConfigValueChanged;

            if (EdgeStoragePlaybackSpeed == null)
            {
                EdgeStoragePlaybackSpeed = new MultiConfigViewModel<string>(VideoSource.EdgeStoragePlaybackSpeed);
            }

            EdgeStoragePlaybackSpeed.UpdateViewModel(VideoSource.EdgeStoragePlaybackSpeed);
            EdgeStoragePlaybackSpeed.ValueChanged = OnMultiConfigValueChanged;

            List<SequenceTimeWrapper> wrappers = new List<SequenceTimeWrapper>();
            // Every TourDaysAndTime of every TourTime is converted and appended into one flat
            // list, in order.
            foreach (var syncTime in VideoSource.EdgeStorageSyncTimes.Value)
            {
                wrappers.AddRange(SequenceTimeWrapper.Convert(syncTime.TourDaysAndTime.Cast<TourDaysAndTime>().ToList(), null));
            }

            if (Entries == null)
            {
                Entries = new ObservableCollection<SequenceTimeWrapper>();
            }

            // Entries is created once and then refilled in place, so a view bound to it keeps the
            // same collection instance.
            Entries.ClearAndAddRange(wrappers);

            // The commands are recreated on every load. AddTime always adds a single time, never a
            // time range.
            AddTime = new RelayCommand(obj => DoAdd(false));
            Edit = new RelayCommand(obj => DoEdit());
            Delete = new RelayCommand(obj => DoDelete());
            EdgeStorageSyncTimesCheckedChanged = new RelayCommand(obj => DoEdgeStorageSyncTimesCheckedChanged());

            EnableEdgeStorageSyncTimes = true; 

            IgnoreModified = false;
        }

        /// <summary>
        /// Writes every wrapper back to VideoSource, so it assumes UpdateViewModel has created them
        /// all.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            VideoSource.EdgeStorageType = EdgeStorageType.GetMultiConfig();

            VideoSource.EdgeStorageSyncTrack = EdgeStorageSyncTrack.GetMultiConfig();
            VideoSource.EdgeStorageCheckOnDeviceStart = CheckOnDeviceStart.GetMultiConfig();
            VideoSource.EdgeStorageActivateTrigger = ActivateEdgeStorageTrigger.GetMultiConfig();

            VideoSource.EdgeStorageUseOptionalTimeRange = UseOptionalTimeRange.GetMultiConfig();
            VideoSource.EdgeStorageOptionalTimeRange = OptionalTimeRange.GetMultiConfig();
            VideoSource.EdgeStoragePlaybackSpeed = EdgeStoragePlaybackSpeed.GetMultiConfig();

            List<TourTime> edgeStorageSyncTimes = new List<TourTime>();
            // Each converted item becomes its own TourTime holding exactly one TourDaysAndTime.
            // For example, one loaded TourTime with three entries is written back as three
            // TourTimes with one entry each.
            foreach (var item in SequenceTimeWrapper.Convert(Entries.ToList()))
            {
                var tourTime = new TourTime();
                tourTime.TourDaysAndTime.Add(item);
                edgeStorageSyncTimes.Add(tourTime);
            }

            // The rebuilt list replaces the value only when ChangeOnMultiConfig is true. Otherwise
            // GetMultiConfig returns the sync times as they were loaded, and the edits made in
            // Entries are dropped.
            if (EdgeStorageSyncTimes.ChangeOnMultiConfig == true)
            {
                EdgeStorageSyncTimes.Value = edgeStorageSyncTimes;
            }

            VideoSource.EdgeStorageSyncTimes = EdgeStorageSyncTimes.GetMultiConfig();
        }

        public override void BeforeSave()
        {
            // The hint is shown only when the page is modified and the storage type is Both. The
            // save goes on to base.BeforeSave in every case.
            if (ConfigLayerViewModel.IsModified && EdgeStorageType != null)
            {
                if (EdgeStorageType.Value.EdgeStorageType == SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.Both)
                {
                    ShowInfo(TextResources.Resource1.EdgeStorageHint, string.Empty);
                }
            }

            base.BeforeSave();
        }

        #region DataValid

        /// <summary>
        /// The checks run in a fixed order and the first failure is returned. None of them checks a
        /// wrapper for null, so UpdateViewModel must run first.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (!EdgeStorageType.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.EdgeStorageType));
            }

            if (!EdgeStorageSyncTimes.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.EdgeStorageSyncTime));
            }

            if (!EdgeStorageSyncTrack.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.EdgeStorageSyncTrack));
            }

            if (!CheckOnDeviceStart.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.CheckOnDeviceStart));
            }

            if (!ActivateEdgeStorageTrigger.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.CheckOnDeviceStart));
            }

            if (!UseOptionalTimeRange.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.VideoSource_EdgeStorage_OptionalTimeRange));
            }

            if (!OptionalTimeRange.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.VideoSource_EdgeStorage_OptionalTimeRange));
            }

            // This cross-field rule applies only when the range is in use. For example,
            // UseOptionalTimeRange true with OptionalTimeRange 0 fails, while UseOptionalTimeRange
            // false with 0 passes.
            if (UseOptionalTimeRange.Value && OptionalTimeRange.Value <= 0)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(TextResources.Resource1.VideoSource_EdgeStorage_OptionalTimeRange));
            }

            return new DataValidResult(true);
        }

        #endregion

        private ObservableCollection<SequenceTimeWrapper> entries;

        public ObservableCollection<SequenceTimeWrapper> Entries
        {
            get { return entries; }
            private set { entries = value; }
        }

        #region AddTime Action

        public RelayCommand AddTime
        {
            get;
            private set;
        }

        private void DoAdd(bool isTimeRange)
        {
            // The new entry is added to Entries only if the dialog returns true.
            var sequenceTimeWrapper = SequenceTimeWrapper.CreateNew(null);
            sequenceTimeWrapper.IsTimeRange = isTimeRange;
            var addWindow = new EdgeStorageTimeDialog();
            var addViewModel = new EdgeStorageTimeViewModel(sequenceTimeWrapper);
            addWindow.DataContext = addViewModel;
            if (addWindow.ShowDialog() == true)
            {
                Entries.Add(sequenceTimeWrapper);
            }

            // The change is signalled even when the dialog is cancelled.
            OnMultiConfigValueChanged();
        }

        #endregion

        #region Edit Action

        public RelayCommand Edit
        {
            get;
            private set;
        }

        private void DoEdit()
        {
            // Entries with Flag set are the ones the user has checked. Each opens its own modal
            // dialog, one after another, and the result of each dialog is not checked.
            var selectedItems = new List<SequenceTimeWrapper>(Entries);
            var checkedItems = selectedItems.FindAll(e => e.Flag);

            foreach (var item in checkedItems)
            {
                var addWindow = new EdgeStorageTimeDialog();
                var addViewModel = new EdgeStorageTimeViewModel(item);
                addWindow.DataContext = addViewModel;
                addWindow.ShowDialog();
            }

            OnMultiConfigValueChanged();
        }

        #endregion

        #region Delete Action

        public RelayCommand Delete
        {
            get;
            private set;
        }

        private void DoDelete()
        {
            // Works on a copy and then refills Entries with the unflagged items. For example, five
            // entries with two flagged leave three entries.
            var selectedItems = new List<SequenceTimeWrapper>(Entries);
            selectedItems.RemoveAll(e => e.Flag);
            Entries.ClearAndAddRange(selectedItems);

            OnMultiConfigValueChanged();
        }

        #endregion

        #region EdgeStorageSyncTimesCheckedChanged

        public RelayCommand EdgeStorageSyncTimesCheckedChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Only raises the change signal. Nothing about the sync times is stored here.
        /// </summary>
        private void DoEdgeStorageSyncTimesCheckedChanged()
        {
            OnMultiConfigValueChanged();
        }
        #endregion
    }
}
