/*
 * Moves a profile layer entity's image settings into bindable page properties and writes them
 * back. UpdateViewModel reads LayerHeavyweightEntity into nine video classification IDs (normal,
 * selected and alarm, each at default, medium and large size), three frame rates, three render
 * modes and three streaming modes, converting units and enums on the way in. UpdateEntity does the
 * reverse conversion. Every dependency property registers OnPagePropertyChanged as its change
 * callback, so each edit reaches the base page's change handling. IgnoreModified is raised around
 * bulk loads so that loading does not count as an edit.
 */
using System;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// View model for the Profile image settings configuration page.
    /// </summary>
    public class ProfileImageSettingsConfigPageViewModel : ProfileConfigPageViewModel
    {
        /// <summary>
        /// Backing field for AvailableVideoClassifications; each UpdateViewModel call replaces it
        /// with a new instance.
        /// </summary>
        private VideoClassificationListViewModel _availableVideoClassifications;
        /// <summary>
        /// The classification list offered by the page; its setter is private, so only
        /// UpdateViewModel assigns it.
        /// </summary>
        public VideoClassificationListViewModel AvailableVideoClassifications
        {
            get { return _availableVideoClassifications; }
            private set
            {
                // Skips the assignment and the notification when the new list equals the current
                // one, so rebinding the same instance raises no PropertyChanged.
                if (Equals(_availableVideoClassifications, value))
                    return;
                _availableVideoClassifications = value;
                RaisePropertyChanged("AvailableVideoClassifications");
            }
        }

        /// <summary>
        /// Callback handed to the list and to the added "none" element; it sends any change there
        /// through OnPagePropertyChanged, the same path the dependency properties use.
        /// </summary>
        private void AvailableVideoClassificationsChange()
        {
            // Passes empty event args because the change comes from the list rather than from a
            // dependency property, so there is no property or old and new value to report.
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// First of nine Int32 classification ID properties, one per state and size; each defaults
        /// to 0 until UpdateViewModel loads it, and any change calls OnPagePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty VideoClassificationNormalProperty = DependencyProperty.Register(
            "VideoClassificationNormal", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 VideoClassificationNormal
        {
            get { return (Int32)GetValue(VideoClassificationNormalProperty); }
            set { SetValue(VideoClassificationNormalProperty, value); }
        }

        public static readonly DependencyProperty VideoClassificationSelectedProperty = DependencyProperty.Register(
            "VideoClassificationSelected", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 VideoClassificationSelected
        {
            get { return (Int32)GetValue(VideoClassificationSelectedProperty); }
            set { SetValue(VideoClassificationSelectedProperty, value); }
        }

        public static readonly DependencyProperty VideoClassificationAlarmProperty = DependencyProperty.Register(
            "VideoClassificationAlarm", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 VideoClassificationAlarm
        {
            get { return (Int32)GetValue(VideoClassificationAlarmProperty); }
            set { SetValue(VideoClassificationAlarmProperty, value); }
        }

        /// <summary>
        /// The Medium and Large variants can arrive from the entity as -2; UpdateViewModel replaces
        /// -2 with the ID of the same state at default size.
        /// </summary>
        public static readonly DependencyProperty VideoClassificationNormalMediumProperty = DependencyProperty.Register(
            "VideoClassificationNormalMedium", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 VideoClassificationNormalMedium
        {
            get { return (Int32)GetValue(VideoClassificationNormalMediumProperty); }
            set { SetValue(VideoClassificationNormalMediumProperty, value); }
        }

        public static readonly DependencyProperty VideoClassificationSelectedMediumProperty = DependencyProperty.Register(
            "VideoClassificationSelectedMedium", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 VideoClassificationSelectedMedium
        {
            get { return (Int32)GetValue(VideoClassificationSelectedMediumProperty); }
            set { SetValue(VideoClassificationSelectedMediumProperty, value); }
        }

        public static readonly DependencyProperty VideoClassificationAlarmMediumProperty = DependencyProperty.Register(
            "VideoClassificationAlarmMedium", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 VideoClassificationAlarmMedium
        {
            get { return (Int32)GetValue(VideoClassificationAlarmMediumProperty); }
            set { SetValue(VideoClassificationAlarmMediumProperty, value); }
        }

        public static readonly DependencyProperty VideoClassificationNormalLargeProperty = DependencyProperty.Register(
            "VideoClassificationNormalLarge", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 VideoClassificationNormalLarge
        {
            get { return (Int32)GetValue(VideoClassificationNormalLargeProperty); }
            set { SetValue(VideoClassificationNormalLargeProperty, value); }
        }

        public static readonly DependencyProperty VideoClassificationSelectedLargeProperty = DependencyProperty.Register(
            "VideoClassificationSelectedLarge", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 VideoClassificationSelectedLarge
        {
            get { return (Int32)GetValue(VideoClassificationSelectedLargeProperty); }
            set { SetValue(VideoClassificationSelectedLargeProperty, value); }
        }

        public static readonly DependencyProperty VideoClassificationAlarmLargeProperty = DependencyProperty.Register(
            "VideoClassificationAlarmLarge", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 VideoClassificationAlarmLarge
        {
            get { return (Int32)GetValue(VideoClassificationAlarmLargeProperty); }
            set { SetValue(VideoClassificationAlarmLargeProperty, value); }
        }

        /// <summary>
        /// Frame rates are held here as Double in whole units, while the entity stores Int32
        /// thousandths; UpdateViewModel and UpdateEntity convert between the two by a factor of
        /// 1000.
        /// </summary>
        public static readonly DependencyProperty FPSNormalProperty = DependencyProperty.Register(
            "FPSNormal", typeof (Double), typeof (ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0.0, OnPagePropertyChanged));
        public Double FPSNormal
        {
            get { return (Double)GetValue(FPSNormalProperty); }
            set { SetValue(FPSNormalProperty, value); }
        }

        public static readonly DependencyProperty FPSSelectedProperty = DependencyProperty.Register(
            "FPSSelected", typeof(Double), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0.0, OnPagePropertyChanged));
        public Double FPSSelected
        {
            get { return (Double)GetValue(FPSSelectedProperty); }
            set { SetValue(FPSSelectedProperty, value); }
        }

        public static readonly DependencyProperty FPSAlarmProperty = DependencyProperty.Register(
            "FPSAlarm", typeof(Double), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0.0, OnPagePropertyChanged));
        public Double FPSAlarm
        {
            get { return (Double)GetValue(FPSAlarmProperty); }
            set { SetValue(FPSAlarmProperty, value); }
        }

        /// <summary>
        /// Render mode is held as an integer code, 1 for HardwareControl and 2 for WebControl,
        /// through RenderModeToInteger and IntegerToRenderMode; the default 0 is not a valid code.
        /// </summary>
        public static readonly DependencyProperty RenderModeNormalProperty = DependencyProperty.Register(
            "RenderModeNormal", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 RenderModeNormal
        {
            get { return (Int32)GetValue(RenderModeNormalProperty); }
            set { SetValue(RenderModeNormalProperty, value); }
        }

        public static readonly DependencyProperty RenderModeSelectedProperty = DependencyProperty.Register(
            "RenderModeSelected", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 RenderModeSelected
        {
            get { return (Int32)GetValue(RenderModeSelectedProperty); }
            set { SetValue(RenderModeSelectedProperty, value); }
        }

        public static readonly DependencyProperty RenderModeAlarmProperty = DependencyProperty.Register(
            "RenderModeAlarm", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 RenderModeAlarm
        {
            get { return (Int32)GetValue(RenderModeAlarmProperty); }
            set { SetValue(RenderModeAlarmProperty, value); }
        }

        /// <summary>
        /// Streaming mode is held as an integer code, 1 for ClientCalculatesAndSelects and 2 for
        /// ServerCalculatesClientSelects, through StreamingModeToInteger and
        /// IntegerToStreamingMode; the default 0 is not a valid code.
        /// </summary>
        public static readonly DependencyProperty StreamingModeNormalProperty = DependencyProperty.Register(
            "StreamingModeNormal", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 StreamingModeNormal
        {
            get { return (Int32)GetValue(StreamingModeNormalProperty); }
            set { SetValue(StreamingModeNormalProperty, value); }
        }

        public static readonly DependencyProperty StreamingModeSelectedProperty = DependencyProperty.Register(
            "StreamingModeSelected", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 StreamingModeSelected
        {
            get { return (Int32)GetValue(StreamingModeSelectedProperty); }
            set { SetValue(StreamingModeSelectedProperty, value); }
        }

        public static readonly DependencyProperty StreamingModeAlarmProperty = DependencyProperty.Register(
            "StreamingModeAlarm", typeof(Int32), typeof(ProfileImageSettingsConfigPageViewModel),
            new UIPropertyMetadata(0, OnPagePropertyChanged));
        public Int32 StreamingModeAlarm
        {
            get { return (Int32)GetValue(StreamingModeAlarmProperty); }
            set { SetValue(StreamingModeAlarmProperty, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProfileImageSettingsConfigPageViewModel()
        {
            // Raising IgnoreModified around the caption assignment keeps setting the localized
            // page title from counting as a modification.
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_Profile_ImageSettings;
            IgnoreModified = false;
        }

        /// <summary>
        /// Gets the entity's values and stores them in the view model
        /// </summary>
        /// <param name="entityAgent">Defines the supplying entity agent.</param>
        /// <param name="ignoreModified">Determines whether the Modified property and
        /// the First/SecondView change should be ignored by the method.</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, Boolean ignoreModified)
        {
            // The base call runs before any reads from LayerHeavyweightEntity below.
            base.UpdateViewModel(entityAgent, ignoreModified);
            // Set to true whatever the ignoreModified argument is; that argument goes only to the
            // base call, and every assignment down to the reset is treated as loading.
            IgnoreModified = true;
            // Returns false for every classification; the same predicate goes to the list
            // constructor and is evaluated for the "none" entry, so that entry gets false as well.
            Predicate<VideoClassification> filterFunction = p => false;
            // Builds a new list for the layer's installation on each call, so calling
            // UpdateViewModel again discards the previous list and its elements.
            AvailableVideoClassifications = new VideoClassificationListViewModel(LayerHeavyweightEntity.InstallationID,
                                                                                filterFunction,
                                                                                AvailableVideoClassificationsChange);
            // Synthetic entry with ID -1 and the localized "none" name; it is added to Elements
            // after the constructor has run, so it is not a stored classification.
            VideoClassification vcnone = new VideoClassification();
            vcnone.ID = -1;
            vcnone.Name = Resource1.Configuration_Profile_VideoClassifications_None;
            AvailableVideoClassifications.Elements.Add(new VideoClassificationViewModel(vcnone,
                                                                                        filterFunction(vcnone),
                                                                                        AvailableVideoClassificationsChange));
            // Classification IDs are copied unchanged, including the -1 "none" ID and the -2
            // marker on medium and large sizes.
            VideoClassificationNormal = LayerHeavyweightEntity.VideoClassificationNormal;
            VideoClassificationSelected = LayerHeavyweightEntity.VideoClassificationSelected;
            VideoClassificationAlarm = LayerHeavyweightEntity.VideoClassificationAlarm;
            VideoClassificationNormalMedium = LayerHeavyweightEntity.VideoClassificationNormalMedium;
            VideoClassificationSelectedMedium = LayerHeavyweightEntity.VideoClassificationSelectedMedium;
            VideoClassificationAlarmMedium = LayerHeavyweightEntity.VideoClassificationAlarmMedium;
            VideoClassificationNormalLarge = LayerHeavyweightEntity.VideoClassificationNormalLarge;
            VideoClassificationSelectedLarge = LayerHeavyweightEntity.VideoClassificationSelectedLarge;
            VideoClassificationAlarmLarge = LayerHeavyweightEntity.VideoClassificationAlarmLarge;

            // Dividing by 1000.0 rather than 1000 keeps the fraction; for example, a stored 12500
            // loads as 12.5 and a stored 999 loads as 0.999.
            FPSNormal = LayerHeavyweightEntity.FpsNormal / 1000.0;
            FPSSelected = LayerHeavyweightEntity.FpsSelected / 1000.0;
            FPSAlarm = LayerHeavyweightEntity.FpsAlarm / 1000.0;

            // Any enum value other than the two mapped ones loads as code 1; see
            // RenderModeToInteger.
            RenderModeNormal = RenderModeToInteger(LayerHeavyweightEntity.RmNormal);
            RenderModeSelected = RenderModeToInteger(LayerHeavyweightEntity.RmSelected);
            RenderModeAlarm = RenderModeToInteger(LayerHeavyweightEntity.RmAlarm);

            StreamingModeNormal = StreamingModeToInteger(LayerHeavyweightEntity.StreamingModeNormal);
            StreamingModeSelected = StreamingModeToInteger(LayerHeavyweightEntity.StreamingModeSelected);
            StreamingModeAlarm = StreamingModeToInteger(LayerHeavyweightEntity.StreamingModeAlarm);

            // Cleared before the -2 fallbacks below, so those fallback assignments are not covered
            // by the flag while the loads above are.
            IgnoreModified = false;

            //If the medium and large fields are not set, copy the values of the default size
            if (VideoClassificationNormalMedium == -2)
            {
                // With VideoClassificationNormal 5 and VideoClassificationNormalMedium -2, the
                // medium value becomes 5; a default of -1 ("none") is copied the same way.
                VideoClassificationNormalMedium = VideoClassificationNormal;
            }
            if (VideoClassificationNormalLarge == -2)
            {
                VideoClassificationNormalLarge = VideoClassificationNormal;
            }

            // Same fallback for the selected state; each size reads VideoClassificationSelected,
            // which was loaded above and is never -2-checked itself.
            if (VideoClassificationSelectedMedium == -2)
            {
                VideoClassificationSelectedMedium = VideoClassificationSelected;
            }
            if (VideoClassificationSelectedLarge == -2)
            {
                VideoClassificationSelectedLarge = VideoClassificationSelected;
            }

            // Same fallback for the alarm state; a -2 in the default-size alarm value would be
            // copied here unchanged.
            if (VideoClassificationAlarmMedium == -2)
            {
                VideoClassificationAlarmMedium = VideoClassificationAlarm;
            }
            if (VideoClassificationAlarmLarge == -2)
            {
                VideoClassificationAlarmLarge = VideoClassificationAlarm;
            }
        }

        /// <summary>
        /// Stores the view model in to the respective entity.
        /// </summary>
        /// <param name="entityAgent">Defines the entity agent that should be used for entity modification.</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // The base call runs before any writes here; the classification IDs are written back
            // unchanged, so medium and large values that were filled in on load are saved as the
            // copied IDs instead of -2.
            base.UpdateEntity(entityAgent);
            LayerHeavyweightEntity.VideoClassificationNormal = VideoClassificationNormal;
            LayerHeavyweightEntity.VideoClassificationNormalMedium = VideoClassificationNormalMedium;
            LayerHeavyweightEntity.VideoClassificationNormalLarge = VideoClassificationNormalLarge;
            LayerHeavyweightEntity.VideoClassificationSelected = VideoClassificationSelected;
            LayerHeavyweightEntity.VideoClassificationSelectedMedium = VideoClassificationSelectedMedium;
            LayerHeavyweightEntity.VideoClassificationSelectedLarge = VideoClassificationSelectedLarge;
            LayerHeavyweightEntity.VideoClassificationAlarm = VideoClassificationAlarm;
            LayerHeavyweightEntity.VideoClassificationAlarmMedium = VideoClassificationAlarmMedium;
            LayerHeavyweightEntity.VideoClassificationAlarmLarge = VideoClassificationAlarmLarge;

            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, and does
            // not truncate; 12.5 saves as 12500 and 0.0004 saves as 0. A value above about
            // 2147483.647 throws OverflowException.
            LayerHeavyweightEntity.FpsNormal = Convert.ToInt32(FPSNormal * 1000);
            LayerHeavyweightEntity.FpsSelected = Convert.ToInt32(FPSSelected * 1000);
            LayerHeavyweightEntity.FpsAlarm = Convert.ToInt32(FPSAlarm * 1000);

            // Any code other than 1 or 2 saves as HardwareControl; see IntegerToRenderMode.
            LayerHeavyweightEntity.RmNormal = IntegerToRenderMode(RenderModeNormal);
            LayerHeavyweightEntity.RmSelected = IntegerToRenderMode(RenderModeSelected);
            LayerHeavyweightEntity.RmAlarm = IntegerToRenderMode(RenderModeAlarm);

            // Any code other than 1 or 2 saves as ClientCalculatesAndSelects; see
            // IntegerToStreamingMode.
            LayerHeavyweightEntity.StreamingModeNormal = IntegerToStreamingMode(StreamingModeNormal);
            LayerHeavyweightEntity.StreamingModeSelected = IntegerToStreamingMode(StreamingModeSelected);
            LayerHeavyweightEntity.StreamingModeAlarm = IntegerToStreamingMode(StreamingModeAlarm);
        }

        /// <summary>
        /// Conversion from RenderModeType to corresponding integer
        /// </summary>
        /// <param name="rendermode">RenderModeType to convert</param>
        private Int32 RenderModeToInteger(RenderModeType rendermode)
        {
            // HardwareControl maps to 1 and WebControl to 2; every other RenderModeType value also
            // maps to 1, so after a load and save it comes back as HardwareControl.
            switch (rendermode)
            {
                case RenderModeType.HardwareControl:
                    return 1;
                case RenderModeType.WebControl:
                    return 2;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Conversion from integer to corresponding RenderModeType
        /// </summary>
        /// <param name="rendermode">Integer to convert</param>
        private RenderModeType IntegerToRenderMode(Int32 rendermode)
        {
            // Inverse of RenderModeToInteger for codes 1 and 2; 0, negative numbers and any other
            // code map to HardwareControl.
            switch (rendermode)
            {
                case 1:
                    return RenderModeType.HardwareControl;
                case 2:
                    return RenderModeType.WebControl;
                default:
                    return RenderModeType.HardwareControl;
            }
        }

        /// <summary>
        /// Conversion from StreamingMode to corresponding integer
        /// </summary>
        /// <param name="streamingmode">StreamingMode to convert</param>
        private Int32 StreamingModeToInteger(StreamingMode streamingmode)
        {
            // ClientCalculatesAndSelects maps to 1 and ServerCalculatesClientSelects to 2; every
            // other StreamingMode value also maps to 1, so after a load and save it comes back as
            // ClientCalculatesAndSelects.
            switch (streamingmode)
            {
                case StreamingMode.ClientCalculatesAndSelects:
                    return 1;
                case StreamingMode.ServerCalculatesClientSelects:
                    return 2;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Conversion from integer to corresponding StreamingMode
        /// </summary>
        /// <param name="streamingmode">Integer to convert</param>
        private StreamingMode IntegerToStreamingMode(Int32 streamingmode)
        {
            // Inverse of StreamingModeToInteger for codes 1 and 2; 0, negative numbers and any
            // other code map to ClientCalculatesAndSelects.
            switch (streamingmode)
            {
                case 1:
                    return StreamingMode.ClientCalculatesAndSelects;
                case 2:
                    return StreamingMode.ServerCalculatesClientSelects;
                default:
                    return StreamingMode.ClientCalculatesAndSelects;
            }
        }
    }
}
