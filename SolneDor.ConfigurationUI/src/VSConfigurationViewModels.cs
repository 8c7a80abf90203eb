/*
 * Three WPF page view models that connect a video source configuration, held in a public field, to
 * dependency properties the configuration UI binds to. Each page follows the same cycle:
 * UpdateViewModel copies settings from the configuration into MultiConfigViewModel wrappers while
 * IgnoreModified is true, DataValid reports the first invalid wrapper, and UpdateEntity writes the
 * wrappers back through GetMultiConfig. The configuration field must be assigned before
 * UpdateViewModel runs. The export and manipulation pages also need UpdateViewModel to run before
 * UpdateEntity or DataValid, because those methods use the wrappers without null checks. The
 * motion detection page also creates missing hardware motion detection trigger entities and keeps
 * one wrapper per motion detection item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Media;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Export settings page: automatic export of standard and alarm recordings, the time range for
    /// automatic export, and image and video export options, each held as one MultiConfigViewModel
    /// wrapper.
    /// </summary>
    public class VSExportConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Registered with OnPagePropertyChanged as its change callback, so the callback runs when
        /// a different wrapper instance is assigned. Edits made inside an existing wrapper are
        /// reported through its ValueChanged delegate, which UpdateViewModel sets.
        /// </summary>
        private static readonly DependencyProperty AutomaticExportStandardRecordingProperty =
          DependencyProperty.Register("AutomaticExportStandardRecording", typeof(MultiConfigViewModel<Boolean>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// If set to true every finished standard recording will be exported.
        /// </summary>
        public MultiConfigViewModel<Boolean> AutomaticExportStandardRecording
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(AutomaticExportStandardRecordingProperty); }
            set { SetValue(AutomaticExportStandardRecordingProperty, value); }
        }

        private static readonly DependencyProperty AutomaticExportAlarmRecordingProperty =
          DependencyProperty.Register("AutomaticExportAlarmRecording", typeof(MultiConfigViewModel<Boolean>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// If set to true every finished alarm recording will be exported.
        /// </summary>
        public MultiConfigViewModel<Boolean> AutomaticExportAlarmRecording
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(AutomaticExportAlarmRecordingProperty); }
            set { SetValue(AutomaticExportAlarmRecordingProperty, value); }
        }

        /// <summary>
        /// The configuration this page reads and writes. It is null until assigned, and
        /// UpdateViewModel and UpdateEntity dereference it directly, so it must be set before
        /// either is called.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource = null;

        /// <summary>
        /// Unlike the other property identifiers on this page, this one is public.
        /// </summary>
        public static readonly DependencyProperty AutomaticExportTimeRangeProperty =
          DependencyProperty.Register(nameof(AutomaticExportTimeRange), typeof(MultiConfigViewModel<LightweightEntity>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Defines the time range in which a recording will be exported. Does not affect manual exports.
        /// </summary>
        public MultiConfigViewModel<LightweightEntity> AutomaticExportTimeRange
        {
            get { return (MultiConfigViewModel<LightweightEntity>)GetValue(AutomaticExportTimeRangeProperty); }
            set { SetValue(AutomaticExportTimeRangeProperty, value); }
        }

        private static readonly DependencyProperty AVExportImagesCreateZIPFileProperty =
          DependencyProperty.Register(nameof(AVExportImagesCreateZIPFile), typeof(MultiConfigViewModel<Boolean>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// If set to true, the exported images will be archived in a ZIP file
        /// </summary>
        public MultiConfigViewModel<Boolean> AVExportImagesCreateZIPFile
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(AVExportImagesCreateZIPFileProperty); }
            set { SetValue(AVExportImagesCreateZIPFileProperty, value); }
        }

        private static readonly DependencyProperty AVExportImagesFramerateProperty =
          DependencyProperty.Register(nameof(AVExportImagesFramerate), typeof(MultiConfigViewModel<Int32>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// The max framerate that should be allowed when exporting images
        /// </summary>
        public MultiConfigViewModel<Int32> AVExportImagesFramerate
        {
            get { return (MultiConfigViewModel<Int32>)GetValue(AVExportImagesFramerateProperty); }
            set { SetValue(AVExportImagesFramerateProperty, value); }
        }

        private static readonly DependencyProperty AVExportImagesReduceFramerateProperty =
          DependencyProperty.Register(nameof(AVExportImagesReduceFramerate), typeof(MultiConfigViewModel<Boolean>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// If this is set to true, the export process will decrease the exported images framerate
        /// </summary>
        public MultiConfigViewModel<Boolean> AVExportImagesReduceFramerate
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(AVExportImagesReduceFramerateProperty); }
            set { SetValue(AVExportImagesReduceFramerateProperty, value); }
        }

        private static readonly DependencyProperty AVExportVideoLimitDurationProperty =
          DependencyProperty.Register(nameof(AVExportVideoLimitDuration), typeof(MultiConfigViewModel<Boolean>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// If set to true, the export process will limit the exported video length to a specific duration
        /// </summary>
        public MultiConfigViewModel<Boolean> AVExportVideoLimitDuration
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(AVExportVideoLimitDurationProperty); }
            set { SetValue(AVExportVideoLimitDurationProperty, value); }
        }

        private static readonly DependencyProperty AVExportVideoMaximumDurationProperty =
          DependencyProperty.Register(nameof(AVExportVideoMaximumDuration), typeof(MultiConfigViewModel<Int64>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// The maximum duration if video limit is enabled
        /// </summary>
        public MultiConfigViewModel<Int64> AVExportVideoMaximumDuration
        {
            get { return (MultiConfigViewModel<Int64>)GetValue(AVExportVideoMaximumDurationProperty); }
            set { SetValue(AVExportVideoMaximumDurationProperty, value); }
        }

        private static readonly DependencyProperty AVExportVideoReduceFramerateProperty =
          DependencyProperty.Register(nameof(AVExportVideoReduceFramerate), typeof(MultiConfigViewModel<Boolean>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// If this is true, the exported videos will have a reduced framerate
        /// </summary>
        public MultiConfigViewModel<Boolean> AVExportVideoReduceFramerate
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(AVExportVideoReduceFramerateProperty); }
            set { SetValue(AVExportVideoReduceFramerateProperty, value); }
        }

        private static readonly DependencyProperty AVExportVideoResolutionProperty =
          DependencyProperty.Register(nameof(AVExportVideoResolution), typeof(MultiConfigViewModel<CameraResolution>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// The maximum exported video resolution
        /// </summary>
        public MultiConfigViewModel<CameraResolution> AVExportVideoResolution
        {
            get { return (MultiConfigViewModel<CameraResolution>)GetValue(AVExportVideoResolutionProperty); }
            set { SetValue(AVExportVideoResolutionProperty, value); }
        }

        private static readonly DependencyProperty AVExportVideoShowTextOverlayProperty =
          DependencyProperty.Register(nameof(AVExportVideoShowTextOverlay), typeof(MultiConfigViewModel<Boolean>),
          typeof(VSExportConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// If this is true, the exported video will show a text overlay
        /// </summary>
        public MultiConfigViewModel<Boolean> AVExportVideoShowTextOverlay
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(AVExportVideoShowTextOverlayProperty); }
            set { SetValue(AVExportVideoShowTextOverlayProperty, value); }
        }

        /// <summary>
        /// The caption is set between IgnoreModified true and false, the same bracketing that
        /// UpdateViewModel uses while it loads values.
        /// </summary>
        public VSExportConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.ConfigurationMenuSec2Con5;
            IgnoreModified = false;
        }

        /// <summary>
        /// Loads every export wrapper from VideoSource. IgnoreModified stays true for the whole
        /// load and is cleared only at the end, so the property assignments and wrapper refreshes
        /// made here are handled as loading rather than as edits.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, Boolean ignoreModified)
        {
            IgnoreModified = true;

            // The base class is updated first; after that, the installation and branch IDs are
            // read, and they are only used to build the time range list.
            base.UpdateViewModel(entityAgent, ignoreModified);
            Guid id = VideoSource.SingleInstallationID;
            long serverId = VideoSource.SingleBranchID;


            // A wrapper is created only on the first call. Later calls keep the same instance and
            // refresh it in place, so UI bindings stay attached to one object. ValueChanged is
            // assigned with = rather than +=, so repeated loads leave a single handler.
            if (AutomaticExportStandardRecording == null)
            {
                AutomaticExportStandardRecording = new MultiConfigViewModel<Boolean>(VideoSource.AutomaticExportStandardRecording);
            }
            AutomaticExportStandardRecording.UpdateViewModel(VideoSource.AutomaticExportStandardRecording);
            AutomaticExportStandardRecording.ValueChanged = OnMultiConfigValueChanged;

            if (AutomaticExportAlarmRecording == null)
            {
                AutomaticExportAlarmRecording = new MultiConfigViewModel<Boolean>(VideoSource.AutomaticExportAlarmRecording);
            }
            AutomaticExportAlarmRecording.UpdateViewModel(VideoSource.AutomaticExportAlarmRecording);
            AutomaticExportAlarmRecording.ValueChanged = OnMultiConfigValueChanged;

            if (AutomaticExportTimeRange == null)
            {
                AutomaticExportTimeRange = new MultiConfigViewModel<LightweightEntity>(VideoSource.AutomaticExportTimeRange);
            }

            // The time range choices depend on the installation, so SupportedValues is given a new
            // empty list on every load before it is filled.
            MultiConfigEx<LightweightEntity> timeRange = VideoSource.AutomaticExportTimeRange;
            timeRange.SupportedValues = new List<LightweightEntity>();
            // When SingleInstallationID is Guid.Empty, no time range list is built and the
            // selectable values stay empty.
            if (id != Guid.Empty)
            {
                EntitySelectionListViewModel ftrList = new TimeRangeListViewModel(id, serverId);
                // Each list element is reduced to its Entity, so SupportedValues holds the same
                // LightweightEntity instances the list view model produced.
                timeRange.SupportedValues.AddRange(ftrList.Elements.ToList().ConvertAll(e => e.Entity));
            }
            // The stored selection is replaced by the entity in SupportedValues with the same ID,
            // so the selected value is one of the offered instances. For example, a stored value
            // with ID 5 becomes the supported entity with ID 5. If no supported entity matches,
            // for instance when the list is empty, Find returns null and the selection becomes
            // null.
            if (timeRange.Value != null)
            {
                LightweightEntity selectRange = timeRange.SupportedValues.Find(a => a.ID == timeRange.Value.ID);
                timeRange.Value = selectRange;//prevent referencing issues
            }

            // The wrapper is refreshed from the prepared configuration, so it sees the rebuilt
            // SupportedValues and the re-pointed Value.
            AutomaticExportTimeRange.UpdateViewModel(timeRange);
            AutomaticExportTimeRange.ValueChanged = OnMultiConfigValueChanged;

            if (AVExportImagesCreateZIPFile == null)
            {
                AVExportImagesCreateZIPFile = new MultiConfigViewModel<Boolean>(VideoSource.AVExportImagesCreateZIPFile);
            }
            AVExportImagesCreateZIPFile.UpdateViewModel(VideoSource.AVExportImagesCreateZIPFile);
            AVExportImagesCreateZIPFile.ValueChanged = OnMultiConfigValueChanged;

            if (AVExportImagesFramerate == null)
            {
                AVExportImagesFramerate = new MultiConfigViewModel<Int32>(VideoSource.AVExportImagesFramerate);
            }
            AVExportImagesFramerate.UpdateViewModel(VideoSource.AVExportImagesFramerate);
            AVExportImagesFramerate.ValueChanged = OnMultiConfigValueChanged;

            if (AVExportImagesReduceFramerate == null)
            {
                AVExportImagesReduceFramerate = new MultiConfigViewModel<Boolean>(VideoSource.AVExportImagesReduceFramerate);
            }
            AVExportImagesReduceFramerate.UpdateViewModel(VideoSource.AVExportImagesReduceFramerate);
            AVExportImagesReduceFramerate.ValueChanged = OnMultiConfigValueChanged;

            if (AVExportVideoLimitDuration == null)
            {
                AVExportVideoLimitDuration = new MultiConfigViewModel<Boolean>(VideoSource.AVExportVideoLimitDuration);
            }
            AVExportVideoLimitDuration.UpdateViewModel(VideoSource.AVExportVideoLimitDuration);
            AVExportVideoLimitDuration.ValueChanged = OnMultiConfigValueChanged;

            if (AVExportVideoMaximumDuration == null)
            {
                AVExportVideoMaximumDuration = new MultiConfigViewModel<Int64>(VideoSource.AVExportVideoMaximumDuration);
            }
            AVExportVideoMaximumDuration.UpdateViewModel(VideoSource.AVExportVideoMaximumDuration);
            AVExportVideoMaximumDuration.ValueChanged = OnMultiConfigValueChanged;

            if (AVExportVideoReduceFramerate == null)
            {
                AVExportVideoReduceFramerate = new MultiConfigViewModel<Boolean>(VideoSource.AVExportVideoReduceFramerate);
            }
            AVExportVideoReduceFramerate.UpdateViewModel(VideoSource.AVExportVideoReduceFramerate);
            AVExportVideoReduceFramerate.ValueChanged = OnMultiConfigValueChanged;

            if (AVExportVideoResolution == null)
            {
                AVExportVideoResolution = new MultiConfigViewModel<CameraResolution>(VideoSource.AVExportVideoResolution);
            }
            AVExportVideoResolution.UpdateViewModel(VideoSource.AVExportVideoResolution);
            AVExportVideoResolution.ValueChanged = OnMultiConfigValueChanged;

            if (AVExportVideoShowTextOverlay == null)
            {
                AVExportVideoShowTextOverlay = new MultiConfigViewModel<Boolean>(VideoSource.AVExportVideoShowTextOverlay);
            }
            AVExportVideoShowTextOverlay.UpdateViewModel(VideoSource.AVExportVideoShowTextOverlay);
            AVExportVideoShowTextOverlay.ValueChanged = OnMultiConfigValueChanged;

            IgnoreModified = false;
        }

        /// <summary>
        /// Writes every wrapper back to VideoSource through GetMultiConfig, replacing each
        /// configuration value with the wrapper's current state.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            VideoSource.AutomaticExportStandardRecording = AutomaticExportStandardRecording.GetMultiConfig();
            VideoSource.AutomaticExportAlarmRecording = AutomaticExportAlarmRecording.GetMultiConfig();
            VideoSource.AutomaticExportTimeRange = AutomaticExportTimeRange.GetMultiConfig();

            VideoSource.AVExportImagesCreateZIPFile = AVExportImagesCreateZIPFile.GetMultiConfig();
            VideoSource.AVExportImagesFramerate = AVExportImagesFramerate.GetMultiConfig();
            VideoSource.AVExportImagesReduceFramerate = AVExportImagesReduceFramerate.GetMultiConfig();

            VideoSource.AVExportVideoLimitDuration = AVExportVideoLimitDuration.GetMultiConfig();

            // The maximum duration is written only while limiting is on. When limiting is off,
            // VideoSource keeps whatever maximum duration it already held, whatever was typed into
            // the wrapper.
            if (AVExportVideoLimitDuration.Value) {
                VideoSource.AVExportVideoMaximumDuration = AVExportVideoMaximumDuration.GetMultiConfig();
            }
            VideoSource.AVExportVideoReduceFramerate = AVExportVideoReduceFramerate.GetMultiConfig();
            VideoSource.AVExportVideoResolution = AVExportVideoResolution.GetMultiConfig();
            VideoSource.AVExportVideoShowTextOverlay = AVExportVideoShowTextOverlay.GetMultiConfig();
        }

        /// <summary>
        /// Checks the wrappers in a fixed order and returns at the first invalid one, with a
        /// message built from that field's resource text, so only one problem is reported at a
        /// time.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (!AutomaticExportStandardRecording.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_Export_AutoExportStandardrecording));
            }
            if (!AutomaticExportAlarmRecording.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_Export_AutoExportAlarmrecording));
            }
            if (!AutomaticExportTimeRange.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Common_Timerange));
            }

            if (!AVExportImagesCreateZIPFile.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.AVExport_CreateZIP));
            }
            if (!AVExportImagesFramerate.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.AVExport_MaxFramerate));
            }
            if (!AVExportImagesReduceFramerate.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.AVExport_ReduceFramerate));
            }

            if (!AVExportVideoLimitDuration.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.AVExport_LimitLength));
            }
            // The maximum duration is validated only when limiting is enabled, which matches
            // UpdateEntity writing it only in that case.
            if (AVExportVideoLimitDuration.Value && !AVExportVideoMaximumDuration.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.AVExport_MaxLength));
            }
            if (!AVExportVideoReduceFramerate.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.AVExport_ReduceFramerate));
            }
            if (!AVExportVideoResolution.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.AVExport_MaxResolution));
            }
            if (!AVExportVideoShowTextOverlay.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.AVExport_ShowNameandTime));
            }

            // Every check passed. This page returns success directly and does not call
            // base.DataValid.
            return new DataValidResult(true);
        }
    }

    public partial class VSManipulationConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Logger for this type, obtained through reflection on the declaring type.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Registered with OnPagePropertyChanged, so assigning a different wrapper instance invokes
        /// the page callback.
        /// </summary>
        private static readonly DependencyProperty EnableTamperingProperty =
                  DependencyProperty.Register("EnableTampering", typeof(MultiConfigViewModel<Boolean>),
                  typeof(VSManipulationConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// If this is set to true, manipulation recordings can be made
        /// </summary>
        public MultiConfigViewModel<Boolean> EnableTampering
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(EnableTamperingProperty); }
            set { SetValue(EnableTamperingProperty, value); }
        }

        private static readonly DependencyProperty EnableVideolossProperty =
                          DependencyProperty.Register("EnableVideoloss", typeof(MultiConfigViewModel<Boolean>),
                          typeof(VSManipulationConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// If this is set to true, videoloss recordings can be made
        /// </summary>
        public MultiConfigViewModel<Boolean> EnableVideoloss
        {
            get { return (MultiConfigViewModel<Boolean>)GetValue(EnableVideolossProperty); }
            set { SetValue(EnableVideolossProperty, value); }
        }

        /// <summary>
        /// The configuration this page reads and writes. It must be assigned before UpdateViewModel
        /// or UpdateEntity, which dereference it without a null check.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource = null;

        public VSManipulationConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_VideoSource_Manipulation;
            IgnoreModified = false;

        }

        /// <summary>
        /// Creates any missing tampering and video loss triggers, then loads the two enable flags.
        /// All of it runs with IgnoreModified set to true.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, Boolean ignoreModified)
        {
            IgnoreModified = true;

            // The trigger generation runs after the base update and before the flags are read,
            // while modification tracking is still suppressed.
            base.UpdateViewModel(entityAgent, ignoreModified);
            GenerateMissingTamperingTriggers();
            GenerateMissingVideoLossTriggers();

            // A wrapper is created once and refreshed on later calls. ValueChanged is reassigned
            // each time rather than added, so handlers do not accumulate.
            if (EnableTampering == null)
            {
                EnableTampering = new MultiConfigViewModel<Boolean>(VideoSource.EnableTampering);
            }
            EnableTampering.UpdateViewModel(VideoSource.EnableTampering);
            EnableTampering.ValueChanged = OnMultiConfigValueChanged;

            if (EnableVideoloss == null)
            {
                EnableVideoloss = new MultiConfigViewModel<Boolean>(VideoSource.EnableVideoloss);
            }
            EnableVideoloss.UpdateViewModel(VideoSource.EnableVideoloss);
            EnableVideoloss.ValueChanged = OnMultiConfigValueChanged;

            IgnoreModified = false;
        }

        /// <summary>
        /// Copies both flags back into VideoSource. Unlike the motion detection page, it does not
        /// call base.UpdateEntity.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            VideoSource.EnableTampering = EnableTampering.GetMultiConfig();
            VideoSource.EnableVideoloss = EnableVideoloss.GetMultiConfig();
        }

        /// <summary>
        /// Validates the two flags in order and returns the first failure. Only when both pass does
        /// the base class validation decide the result.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (!EnableTampering.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_Tampering_Message));
            }
            if (!EnableVideoloss.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_Tampering_VideolossMessage));
            }

            return base.DataValid();
        }
    }

    public partial class VSHDMotionDetectionViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Logger for this type; GenerateMissingMotionDetectionInputs uses it to report failed
        /// entity creation.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds one wrapper per entry of MultiVideoSource.MultiMotionDetectionItems, in the same
        /// order. UpdateViewModel relies on that index pairing, and UpdateEntity writes the items
        /// back in list order.
        /// </summary>
        public ObservableCollection<MultiConfigViewModel<MultiHWMotionDetectionItem>> WindowList { get; set; }

        /// <summary>
        /// The configuration this page edits. UpdateViewModel and UpdateEntity need it to be set,
        /// while DataValid tolerates null.
        /// </summary>
        public IMultiVideoSourceConfiguration MultiVideoSource = null;

        /// <summary>
        /// True if any motion detection item offers ONVIF types
        /// </summary>
        public Boolean ShowOnvif
        {
            // Set by UpdateViewModel to true when at least one motion detection item lists one or
            // more ONVIF types.
            get { return (Boolean)GetValue(ShowOnvifProperty); }
            set { SetValue(ShowOnvifProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so unlike the page settings, changing it does not invoke
        /// OnPagePropertyChanged.
        /// </summary>
        private static readonly DependencyProperty ShowOnvifProperty =
          DependencyProperty.Register(nameof(ShowOnvif), typeof(Boolean), typeof(VSHDMotionDetectionViewModel));

        /// <summary>
        /// Assigned as the PropertyChangedEvent of each motion detection item. It ignores which
        /// item changed and reports the page as changed.
        /// </summary>
        public void OnValuePropertyChanged(MultiHWMotionDetectionItem item) {
            OnMultiConfigValueChanged();
        }

        /// <summary>
        /// Assigned as ValueChanged on each window wrapper, so wrapper-level edits reach the page
        /// change handler.
        /// </summary>
        public void OnItemPropertyChanged()
        {
            OnMultiConfigValueChanged();
        }

        public VSHDMotionDetectionViewModel()
        {
          PageCaption = Resource1.ConfigurationMenuSec2Con8;
        }

        /// <summary>
        /// Makes sure the trigger entities exist, then mirrors the configuration's motion detection
        /// items into WindowList and recomputes ShowOnvif. All of it runs with IgnoreModified set
        /// to true.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, Boolean ignoreModified)
        {
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            // Missing inputs are generated before the items are read, so newly created inputs can
            // appear in the list below.
            GenerateMissingMotionDetectionInputs();
            // Redundant inputs are deleted only when no conversion is in progress; during a
            // conversion, extra inputs are left in place.
            if (!ConversionInProgress)
            {
              VideoConfigLayerViewModel.DeleteRedundantMotionDetectionInputs(MultiVideoSource);
            }
            List<MultiConfigEx<MultiHWMotionDetectionItem>> items = MultiVideoSource.MultiMotionDetectionItems;

            if (WindowList == null)
            {
                WindowList = new ObservableCollection<MultiConfigViewModel<MultiHWMotionDetectionItem>>();
            }
            // WindowList is rebuilt only when its size differs from the item count. For example, 3
            // wrappers and 4 items means clearing the list and adding 4 new wrappers, while 4 and
            // 4 keeps the existing wrappers and refreshes them in the loop below.
            if (WindowList.Count != items.Count)
            {
                WindowList.Clear();
                foreach (MultiConfigEx<MultiHWMotionDetectionItem> item in items)
                {
                    WindowList.Add(new MultiConfigViewModel<MultiHWMotionDetectionItem>(item));
                }
            }
            Boolean onvifSupport = false;
            // This loop indexes WindowList by item position, which is valid because the block
            // above makes the two counts equal.
            for (Int32 i = 0; i < items.Count; i++)
            {
                WindowList[i].UpdateViewModel(items[i]);
                WindowList[i].ValueChanged = OnItemPropertyChanged;
                // Hooking each item's own property change event means edits inside an item also
                // mark the page as changed, not only replacements of the wrapper's value.
                WindowList[i].Value.PropertyChangedEvent = OnValuePropertyChanged;
                // One item with any ONVIF types is enough to show the ONVIF options. With no
                // items, ShowOnvif becomes false.
                if (items[i].Value.OnvifTypes.Count > 0) {
                  onvifSupport = true;
                }
            }
            ShowOnvif = onvifSupport;

            IgnoreModified = false;
        }

        /// <summary>
        /// After the base update, builds a new item list from the wrappers in WindowList order and
        /// replaces MultiMotionDetectionItems with it as a whole.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            List<MultiConfigEx<MultiHWMotionDetectionItem>> items = new List<MultiConfigEx<MultiHWMotionDetectionItem>>();

            foreach (MultiConfigViewModel<MultiHWMotionDetectionItem> window in WindowList)
            {
                items.Add(window.GetMultiConfig());
            }
            MultiVideoSource.MultiMotionDetectionItems = items;
        }

        /// <summary>
        /// For each video source, counts child entities of type EVENTTRIGGER_HWMOTIONDETECTION and
        /// compares the count with NoOfHwmdInputs, which is read from the shared configuration and
        /// is the same for every source. When fewer exist, the missing ones are requested from
        /// number found+1 up to the required count. For example, 4 required and 1 found calls
        /// CreateHDMotionDetectionInputEntities(index, 2, 4).
        /// </summary>
        private void GenerateMissingMotionDetectionInputs()
        {
            int videoSourceIndex = 0;
            foreach (VideoSourceEntity vs in MultiVideoSource.VideoSources)
            {
                int foundHWMotionDetectionInputEntities = 0;
                foreach (HeavyweightEntity child in vs.Children)
                {
                    if (child.Type == EntityType.EVENTTRIGGER_HWMOTIONDETECTION)
                    {
                        foundHWMotionDetectionInputEntities++;
                    }
                }
                int noOfMDInputs = MultiVideoSource.NoOfHwmdInputs;
                if (noOfMDInputs > foundHWMotionDetectionInputEntities)
                {
                    // A failure is only logged; the loop goes on to the next video source, and
                    // UpdateViewModel continues.
                    if (CreateHDMotionDetectionInputEntities(videoSourceIndex, foundHWMotionDetectionInputEntities + 1, noOfMDInputs) != Error.OK)
                    {
                        Log.Warn("UpdateViewModel", "CreateHDMotionDetectionInputEntities failed. ");
                    }
                }
                // The index counts positions in the enumeration order of VideoSources and is
                // passed on as the source index.
                videoSourceIndex++;
            }
        }

        /// <summary>
        /// When the configuration or its server or source lists are null, only the base validation
        /// applies.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (null == MultiVideoSource || null == MultiVideoSource.VideoServers || null == MultiVideoSource.VideoSources)
            {
                return base.DataValid();
            }

            // The motion detection result counts only when the video server is enabled. An invalid
            // motion detection setup on a disabled server does not block validation.
            Boolean isEnabled = VideoConfigLayerViewModel.VideoServerConfiguration.Enabled.Value;

            DataValidResult hdMotionDetectionDataValid = MultiVideoSource.MotionDetectionDataValid();
            if (!hdMotionDetectionDataValid.IsValid && isEnabled)
            {
                // When it counts, the motion detection result is returned as it is, including its
                // own message.
                return hdMotionDetectionDataValid;
            }

            return base.DataValid();
        }
    }
}
