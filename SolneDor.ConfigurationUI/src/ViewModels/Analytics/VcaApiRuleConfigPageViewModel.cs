using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;
using SolneDor.Media;
using SolneDor.TextResources;
using SolneDor.Media.GridObjects;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// View model for editing VCA rules.
    /// </summary>
    public class VcaApiRuleConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// A dependency property for the Name property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(VcaApiRuleConfigPageViewModel), new UIPropertyMetadata(""));
        /// <summary>
        /// The name of the rule.
        /// </summary>
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        /// <summary>
        /// A dependency property for the RuleType property.
        /// </summary>
        public static readonly DependencyProperty RuleTypeNameProperty = DependencyProperty.Register("RuleTypeName", typeof(string), typeof(VcaApiRuleConfigPageViewModel), new UIPropertyMetadata(""));

        /// <summary>
        /// The type of the rule as string.
        /// </summary>
        public string RuleTypeName
        {
            get
            {
                return (string)GetValue(RuleTypeNameProperty);
            }
            set
            {
                SetValue(RuleTypeNameProperty, value);
            }
        }

        /// <summary>
        /// A dependency property for the ShowActualDisplayCount property.
        /// </summary>
        public static readonly DependencyProperty ShowActualDisplayCountProperty = DependencyProperty.Register("ShowActualDisplayCount", typeof(bool), typeof(VcaApiRuleConfigPageViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Indicates whether actual influences of the rule should be displayed.
        /// </summary>
        public bool ShowActualDisplayCount
        {
            get
            {
                return (bool)GetValue(ShowActualDisplayCountProperty);
            }
            set
            {
                SetValue(ShowActualDisplayCountProperty, value);
            }
        }

        /// <summary>
        /// A dependency property for the GridObjectVM property.
        /// </summary>
        public static readonly DependencyProperty GridObjectVMProperty = DependencyProperty.Register("GridObjectVM", typeof(GridObjectViewModel), typeof(VcaApiRuleConfigPageViewModel));

        /// <summary>
        /// GridObjectViewModel of the cameragridobject.
        /// To be able to draw shapes above camera's videostream.
        /// </summary>
        public GridObjectViewModel GridObjectVM
        {
            get
            {
                return (GridObjectViewModel)GetValue(GridObjectVMProperty);
            }
            set
            {
                SetValue(GridObjectVMProperty, value);
            }
        }

        /// <summary>
        /// A dependency property for the ShapeDrawingOverlayControl property.
        /// </summary>
        public static readonly DependencyProperty ShapeDrawingOverlayControlProperty = DependencyProperty.Register("ShapeDrawingOverlayControl", typeof(UserControl), typeof(VcaApiRuleConfigPageViewModel));

        /// <summary>
        /// The control containing the drawing surface.
        /// </summary>
        public UserControl ShapeDrawingOverlayControl
        {
            get
            {
                return (UserControl)GetValue(ShapeDrawingOverlayControlProperty);
            }
            set
            {
                SetValue(ShapeDrawingOverlayControlProperty, value);
            }
        }

        /// <summary>
        /// A dependency property for the EventOccurred property.
        /// </summary>
        public static readonly DependencyProperty EventOccurredProperty = DependencyProperty.Register("EventOccurred", typeof(bool), typeof(VcaApiRuleConfigPageViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Indicates whether an VMS Event that has been configured in the current VCA rule has been received.
        /// </summary>
        public bool EventOccurred
        {
            get
            {
                return (bool)GetValue(EventOccurredProperty);
            }
            set
            {
                SetValue(EventOccurredProperty, value);
            }
        }

        /// <summary>
        /// A dependency property for the SelectedLiveModeAccumulationType property.
        /// </summary>
        public static readonly DependencyProperty SelectedLiveModeAccumulationTypeProperty = DependencyProperty.Register("SelectedLiveModeAccumulationType", typeof(VcaTypeOfAccumulation), typeof(VcaApiRuleConfigPageViewModel), new UIPropertyMetadata(VcaTypeOfAccumulation.None, OnPagePropertyChanged));


        /// <summary>
        /// The selected type of accumulation in live mode.
        /// </summary>
        public VcaTypeOfAccumulation SelectedLiveModeAccumulationType
        {
            get
            {
                return (VcaTypeOfAccumulation)GetValue(SelectedLiveModeAccumulationTypeProperty);
            }

            set
            {
                SetValue(SelectedLiveModeAccumulationTypeProperty, value);
            }
        }

        /// <summary>
        /// The view model for the shape drawing control.
        /// </summary>
        public ShapeDrawingControlViewModel ShapeDrawingViewModel { get; protected set; }

        /// <summary>
        /// The configured Rule.
        /// </summary>
        public VideoAnalysisRuleGeneric Rule { get; protected set; }

        /// <summary>
        /// A collection of valid types of accumulation. (Input binding for the the type of accumulation ui control)
        /// </summary>
        public ObservableCollection<VcaTypeOfAccumulation> AccumulationTypes { get; protected set; }

        /// <summary>
        /// Constructor for the view model.
        /// </summary>
        /// <param name="rule">the to be configured rule.</param>
        /// <param name="isCounting">indicates whether it's a counting rule.</param>
        public VcaApiRuleConfigPageViewModel(VideoAnalysisRuleGeneric rule, bool isCounting)
        {
            // The rule is kept by reference, so UpdateEntity writes Enabled and the live-mode
            // accumulation straight back into this object.
            Rule = rule;
            ShowActualDisplayCount = isCounting;
            ShapeDrawingViewModel = new ShapeDrawingControlViewModel();
            AccumulationTypes = new ObservableCollection<VcaTypeOfAccumulation>();
            // The overlay binds to this view model, so the drawing surface sees Rule and
            // ShapeDrawingViewModel without a separate context.
            ShapeDrawingOverlayControl = new ShapeDrawingControl();
            ShapeDrawingOverlayControl.DataContext = this;
        }

        /// <summary>
        /// Initializes the accumulation types and the page caption.
        /// </summary>
        /// <param name="entityAgent">The entity agent to use.</param>
        /// <param name="error">returns error codes.</param>
        /// <returns>awaitable Task.</returns>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // Suppresses the modified flag while base init and the accumulation list fill in, so
            // loading does not mark the page dirty.
            IgnoreModified = true;

            var task = base.Init(entityAgent, out error);
            if (error != Error.OK)
            {
                // On failure IgnoreModified stays true and the accumulation list and caption are
                // left unset.
                return task;
            }

            InitAccumulationTypes();
            PageCaption = Rule.RuleName;

            error = Error.OK;

            IgnoreModified = false;
            return task;
        }

        private void InitAccumulationTypes()
        {
            // Cleared first so a repeated Init does not list each accumulation type twice.
            AccumulationTypes.Clear();
            AccumulationTypes.Add(VcaTypeOfAccumulation.None);
            AccumulationTypes.Add(VcaTypeOfAccumulation.Start);
            AccumulationTypes.Add(VcaTypeOfAccumulation.Stop);
            AccumulationTypes.Add(VcaTypeOfAccumulation.Reset);
            AccumulationTypes.Add(VcaTypeOfAccumulation.Increment);
            AccumulationTypes.Add(VcaTypeOfAccumulation.Decrement);
        }

        /// <summary>
        /// Updates the properties for the corresponding entity.
        /// Complex objects (e.g. TriggerID) have to be retrieved using the entityAgent.
        /// </summary>
        /// <param name="entityAgent">the entity agent.</param>
        /// <param name="ignoreModified">indicates whether the page view model should be in the ignore modified mode or not.</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Property writes below come from the rule, not the user; ignoreModified keeps them
            // from marking the page changed.
            IgnoreModified = ignoreModified;

            PageCaption = Rule.RuleName;
            Name = Rule.RuleName;
            IsEnabled = Rule.Enabled;

            // Only AOI, tripwire and misc have a caption; any other base type, such as scene
            // change, leaves RuleTypeName at its previous value.
            switch (Rule.RuleDescription.RuleBaseType)
            {
                case VcaRuleBaseType.ABASETYPE_AOI:
                    {
                        RuleTypeName = Resource1.Vca_RuleType_Aoi;
                        break;
                    }
                case VcaRuleBaseType.ABASETYPE_TRIP:
                    {
                        RuleTypeName = Resource1.Vca_RuleType_Tripwire;
                        break;
                    }
                case VcaRuleBaseType.ABASETYPE_MISC:
                    {
                        RuleTypeName = Resource1.Vca_RuleType_Misc;
                        break;
                    }
            }

            // This setter runs OnPagePropertyChanged, which is why IgnoreModified is only released
            // after it.
            SelectedLiveModeAccumulationType = Rule.TypeOfCountingAccumulationForLiveMode;

            IgnoreModified = false;
        }

        /// <summary>
        /// Writes the properties from the viewmodel into the corresponding entity.
        /// </summary>
        /// <param name="entityAgent">The entity agent to use.</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Only the enabled flag and live-mode accumulation are written back; Name and the rule
            // type are display only on this page.
            Rule.Enabled = IsEnabled;
            Rule.TypeOfCountingAccumulationForLiveMode = SelectedLiveModeAccumulationType;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public override void Dispose()
        {
            // The grid object is created by this page in PageShow, so it is disposed here before
            // the base cleanup.
            GridObjectVM?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// handler for page show event
        /// Is the GridObject already bound? Then continue
        /// With no GridObject, initialize
        /// Is the new camera object a different one?
        /// Use case: The current rule is already bound as a DataContext to the ShapeDrawingControl
        /// The rule keeps a reference to the GridObject which was selected.
        /// Changing between the parent revision view and the camera and back will lead to a dispose,
        /// setting the detection mode to 'none' and disabling the track overlay as they are also a children of a system revision view.
        /// So re-enter the view, the references might be still valid, the detection mode and overlay settings might be lost!
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();

            if (LayerHeavyweightEntity is AnalyticsDevice analyticsDevice)
            {
                var cameraGridObjectViewModel = GridObjectVM as CameraGridObjectViewModel;

                // A grid object left over from a different camera is dropped so the overlay is
                // never drawn on the wrong video.
                if (cameraGridObjectViewModel != null && cameraGridObjectViewModel.CameraID != analyticsDevice.CameraID)
                {
                    GridObjectVM.Dispose();
                    GridObjectVM = null;
                }

                if (GridObjectVM == null)
                {
                    // Builds a fresh grid object for the device's camera; if the lookup fails
                    // GridObjectVM stays null and no overlay is shown.
                    var methodResult = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(((AnalyticsDevice)LayerHeavyweightEntity).CameraID);
                    if (methodResult.Result == Error.OK)
                    {
                        GridObjectVM = GridObjectViewModel.GetInstance(methodResult.ReturnValue, null, true);
                        // The drawing overlay is placed in the on-screen display so rule shapes
                        // sit over the live picture.
                        GridObjectVM.AddControlToOSD(ShapeDrawingOverlayControl);
                        GridObjectVM.IsSelected = true;

                        cameraGridObjectViewModel = GridObjectVM as CameraGridObjectViewModel;

                        var cameraGridObject = (cameraGridObjectViewModel?.GridObject as CameraGridObjectImpl);
                        ApplyVideoSettings(cameraGridObject, analyticsDevice);
                    }
                }
                else
                {
                    // A reused grid object may have lost its classification, framerate and overlay
                    // settings after leaving the view, so they are applied again on every show.
                    var cameraGridObject = (cameraGridObjectViewModel?.GridObject as CameraGridObjectImpl);
                    ApplyVideoSettings(cameraGridObject, analyticsDevice);

                }

                GridObjectVM?.OnGridObjectShow();

                // Subscribes on every show; PageHide must remove the handler or events would be
                // handled once per earlier show.
                InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
            }
        }

        private void ApplyVideoSettings(CameraGridObjectImpl cameraGridObject, AnalyticsDevice analyticsDevice)
        {
            if (cameraGridObject != null && analyticsDevice != null)
            {
                // Display everything (rules, rule states) from the camera regardless of their current state in the VA
                // service, and in regardless of the VA detection mode setting. We are drawing over the video anyway.
                // If we don't set the classification mask, only real time rules are displayed.
                int videoClassification = analyticsDevice.VideoClassification;

                // Without this mask only real time rules are drawn, not every rule and rule state
                // from the camera.
                cameraGridObject.SetAlternativeVideoClassification(videoClassification);

                // The framerate needs to be set appropriately. Otherwise the rule states (i.e. number of detected objects) will
                // be updated with a lag corresponding the same relation of the actual stream framerate (presumably set in the belt)
                // over the stream's set framerate.
                var frameRate = analyticsDevice.CameraFPS;
                // The same rate goes into all three settings slots, e.g. a CameraFPS of 12.5
                // becomes 12 in each after the int cast.
                CamSettings<int> frameRates = new CamSettings<int>((int)frameRate, (int)frameRate, (int)frameRate);
                CamSettings<StreamingMode> frameRateModes = new CamSettings<StreamingMode>(StreamingMode.SOLNEDOR_STREAM_STANDARD, StreamingMode.SOLNEDOR_STREAM_STANDARD, StreamingMode.SOLNEDOR_STREAM_STANDARD);
                cameraGridObject.SetFramerate(frameRates, frameRateModes);

                // Both are switched on because leaving and re-entering the view can turn tracking
                // and rule overlays off.
                cameraGridObject.ShowTrackingData = true;
                cameraGridObject.ShowRules = true;
            }
        }

        /// <summary>
        /// handler for page hide event.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();

            GridObjectVM?.OnGridObjectHide();

            DeregisterFromEventAgent();
        }

        /// <summary>
        /// Stops receiving events from the heavyWeightEvent agent.
        /// </summary>
        public void DeregisterFromEventAgent()
        {
            InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
        }

        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent evt)
        {
            // Events arrive on another thread; the handler re-runs itself on the UI thread because
            // dependency properties may only be set there.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<HeavyweightEvent>(EventAgent_HeavyweightEventReceived), evt);
                return;
            }

            // Only VCA trigger events are considered, and only those whose source is this rule set
            // EventOccurred.
            if (evt.Type == EventType.EVT_VCA_TRIGGER)
            {
                if (evt.SourceID == Rule.TriggerID)
                {
                    EventOccurred = true;
                }

                EventOccurred = false;
            }
        }
    }
}
