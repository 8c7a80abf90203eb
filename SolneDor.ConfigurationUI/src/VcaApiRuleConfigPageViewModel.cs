/*
 * Drives the configuration page of one video analysis rule. It shows the rule's name, base type,
 * enabled flag and live-mode counting accumulation type, plus a live view of the analytics
 * device's camera with a shape-drawing overlay. Init fills the accumulation choices,
 * UpdateViewModel copies values from the rule, and UpdateEntity writes only the enabled flag and
 * accumulation type back. PageShow builds or reuses the camera view and subscribes to the
 * installation's event agent. PageHide hides the view and unsubscribes, so the two go in pairs,
 * and Dispose releases the view.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Media;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class VcaApiRuleConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// The rule object is held and edited directly; isCounting only sets
        /// ShowActualDisplayCount. The overlay control's DataContext is this page, so the overlay
        /// binds to this page's properties, such as ShapeDrawingViewModel.
        /// </summary>
        public VcaApiRuleConfigPageViewModel(VideoAnalysisRuleGeneric rule, bool isCounting) : base()
        {
            Rule = rule;
            ShowActualDisplayCount = isCounting;
            ShapeDrawingViewModel = new ShapeDrawingControlViewModel();
            AccumulationTypes = new ObservableCollection<VcaTypeOfAccumulation>();
            ShapeDrawingOverlayControl = new ShapeDrawingControl();
            ShapeDrawingOverlayControl.DataContext = this;
        }

        #region PROPERTIES
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(VcaApiRuleConfigPageViewModel),
                new UIPropertyMetadata(""));

        public string RuleTypeName
        {
            get { return (string)GetValue(RuleTypeNameProperty); }
            set { SetValue(RuleTypeNameProperty, value); }
        }

        public static readonly DependencyProperty RuleTypeNameProperty =
            DependencyProperty.Register("RuleTypeName", typeof(string), typeof(VcaApiRuleConfigPageViewModel),
                new UIPropertyMetadata(""));

        public bool ShowActualDisplayCount
        {
            get { return (bool)GetValue(ShowActualDisplayCountProperty); }
            set { SetValue(ShowActualDisplayCountProperty, value); }
        }

        public static readonly DependencyProperty ShowActualDisplayCountProperty =
            DependencyProperty.Register("ShowActualDisplayCount", typeof(bool), typeof(VcaApiRuleConfigPageViewModel),
                new UIPropertyMetadata(false));

        public GridObjectViewModel GridObjectVM
        {
            get { return (GridObjectViewModel)GetValue(GridObjectVMProperty); }
            set { SetValue(GridObjectVMProperty, value); }
        }

        public static readonly DependencyProperty GridObjectVMProperty =
            DependencyProperty.Register("GridObjectVM", typeof(GridObjectViewModel), typeof(VcaApiRuleConfigPageViewModel));

        public UserControl ShapeDrawingOverlayControl
        {
            get { return (UserControl)GetValue(ShapeDrawingOverlayControlProperty); }
            set { SetValue(ShapeDrawingOverlayControlProperty, value); }
        }

        public static readonly DependencyProperty ShapeDrawingOverlayControlProperty =
            DependencyProperty.Register("ShapeDrawingOverlayControl", typeof(UserControl), typeof(VcaApiRuleConfigPageViewModel));

        public bool EventOccurred
        {
            get { return (bool)GetValue(EventOccurredProperty); }
            set { SetValue(EventOccurredProperty, value); }
        }

        public static readonly DependencyProperty EventOccurredProperty =
            DependencyProperty.Register("EventOccurred", typeof(bool), typeof(VcaApiRuleConfigPageViewModel),
                new UIPropertyMetadata(false));

        public VcaTypeOfAccumulation SelectedLiveModeAccumulationType
        {
            get { return (VcaTypeOfAccumulation)GetValue(SelectedLiveModeAccumulationTypeProperty); }
            set { SetValue(SelectedLiveModeAccumulationTypeProperty, value); }
        } 

        /// <summary>
        /// Of this page's properties, only the accumulation type is registered with
        /// OnPagePropertyChanged. Its default is None.
        /// </summary>
        public static readonly DependencyProperty SelectedLiveModeAccumulationTypeProperty =
            DependencyProperty.Register("SelectedLiveModeAccumulationType", typeof(VcaTypeOfAccumulation), typeof(VcaApiRuleConfigPageViewModel),
                new UIPropertyMetadata(VcaTypeOfAccumulation.None, OnPagePropertyChanged));
        
        public ShapeDrawingControlViewModel ShapeDrawingViewModel { get; protected set; }

        public VideoAnalysisRuleGeneric Rule { get; protected set; }
        public ObservableCollection<VcaTypeOfAccumulation> AccumulationTypes { get; protected set; }

        #endregion


        /// <summary>
        /// If the base Init reports an error, its task and error are returned before the
        /// accumulation list and caption are set. On success, error is reset to OK and the base
        /// task is returned.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;
            Task async = base.Init(entityAgent, out error);
            if (error != Error.OK)
            {
                return async;
            }
            InitAccumulationTypes();

            PageCaption = Rule.RuleName;

            error = Error.OK;
            IgnoreModified = false;
            return async;
        }


        /// <summary>
        /// The list is cleared first, so repeated Init calls leave exactly these six choices in
        /// this order.
        /// </summary>
        private void InitAccumulationTypes()
        {
            AccumulationTypes.Clear();
            AccumulationTypes.Add(VcaTypeOfAccumulation.None);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ObjectDirectionPos);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ObjectDirectionNeg);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ObjectRemainingIn);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ObjectRemainingOpen);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ObjectRemaining);
        }

        /// <summary>
        /// The base update runs before IgnoreModified is taken from the argument; the flag is
        /// cleared at the end either way.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = ignoreModified;

            PageCaption = Rule.RuleName;
            Name = Rule.RuleName;

            IsEnabled = Rule.Enabled;

            // A base type other than these three leaves RuleTypeName unchanged, which is an empty
            // string if it was never set.
            switch (Rule.RuleDescription.RuleBaseType)
            {
                case VcaRuleBaseType.AreaOfInterest:
                    RuleTypeName = Resource1.Vca_RuleType_Aoi;
                    break;
                case VcaRuleBaseType.Triggerwire:
                    RuleTypeName = Resource1.Vca_RuleType_Tripwire;
                    break;
                case VcaRuleBaseType.Shapewire:
                    RuleTypeName = Resource1.Vca_RuleType_Misc;
                    break;
            }

            SelectedLiveModeAccumulationType = Rule.TypeOfCountingAccumulationForLiveMode;            

            IgnoreModified = false;
        }

        /// <summary>
        /// Only the enabled flag and accumulation type go back to the rule; Name is shown but never
        /// written.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            Rule.Enabled = IsEnabled;
            Rule.TypeOfCountingAccumulationForLiveMode = SelectedLiveModeAccumulationType;
        }
                
        public override void Dispose()
        {
            // GridObjectVM stays null until PageShow has found the camera, hence the null check.
            GridObjectVM?.Dispose();

            base.Dispose();
        }

        public override void PageShow()
        {
            base.PageShow();

            // For a layer entity that is not an AnalyticsDevice, nothing below runs, including the
            // event subscription.
            AnalyticsDevice device = LayerHeavyweightEntity as AnalyticsDevice;

            if (device != null)
            {
                // An existing view is kept only if it shows the device's current camera. Otherwise
                // it is disposed and set to null, so the block below builds a new one.
                CameraGridObjectViewModel vm = GridObjectVM as CameraGridObjectViewModel;
                if (vm != null)
                {
                    if (vm.CameraID != device.CameraID)
                    {
                        GridObjectVM.Dispose();
                        GridObjectVM = null;
                    }
                }

                // The camera is looked up by the device's CameraID. If the lookup fails,
                // GridObjectVM stays null and no video is shown.
                if (GridObjectVM == null)
                {
                    MethodResult<VideoSourceEntity> methodResult = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>((LayerHeavyweightEntity as AnalyticsDevice).CameraID);
                    if (methodResult.Result == Error.OK)
                    {
                        GridObjectVM = GridObjectViewModel.GetInstance(methodResult.ReturnValue, null, true);
                        GridObjectVM.AddControlToOSD(ShapeDrawingOverlayControl);
                        GridObjectVM.IsSelected = true;

                        // Configure the video
                        vm = GridObjectVM as CameraGridObjectViewModel;
                        // vm is null when the new view is not a camera view; ApplyVideoSettings
                        // then returns without doing anything.
                        CameraGridObjectImpl viewingCameraGridObject = vm?.GridObject as CameraGridObjectImpl;
                        ApplyVideoSettings(viewingCameraGridObject, device);
                    }
                }
                else
                {
                    // A reused view has the device's current video settings applied again on each
                    // show.
                    CameraGridObjectImpl viewingCameraGridObject = (GridObjectVM as CameraGridObjectViewModel)?.GridObject as CameraGridObjectImpl;
                    ApplyVideoSettings(viewingCameraGridObject, device);
                }

                if (GridObjectVM != null)
                {
                    GridObjectVM.OnGridObjectShow();
                }

                // Each show adds a handler to the installation's event agent; PageHide removes it
                // through DeregisterFromEventAgent.
                InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
            }
        }

        /// <summary>
        /// Applies the device's video classification, then its CameraFPS cast to int for all three
        /// framerate settings, with Direct streaming for all three. For example, a CameraFPS of 12
        /// gives settings of 12, 12, 12. Tracking data and rules are then drawn on the video.
        /// Returns at once if either argument is null.
        /// </summary>
        private void ApplyVideoSettings(CameraGridObjectImpl cameraGridObject, AnalyticsDevice analyticsDevice)
        {
            if (cameraGridObject == null || analyticsDevice == null)
            {
                return;
            }

            int videoClassificationValue = analyticsDevice.VideoClassification;
            cameraGridObject.SetAlternativeVideoClassification(videoClassificationValue);

            long cameraFPS = analyticsDevice.CameraFPS;
            BusinessLogic.Camera.CamSettings<int> settingFPS =
                new BusinessLogic.Camera.CamSettings<int>((int)cameraFPS, (int)cameraFPS, (int)cameraFPS);
            BusinessLogic.Camera.CamSettings<StreamingMode> settingStreamingMode =
                new BusinessLogic.Camera.CamSettings<StreamingMode>(StreamingMode.Direct,
                    StreamingMode.Direct, StreamingMode.Direct);
            cameraGridObject.SetFramerate(settingFPS, settingStreamingMode);

            cameraGridObject.ShowTrackingData = true;
            cameraGridObject.ShowRules = true;
        }

        public override void PageHide()
        {
            base.PageHide();

            GridObjectVM?.OnGridObjectHide();

            // Removes the handler that PageShow added.
            DeregisterFromEventAgent();
        }

        public void DeregisterFromEventAgent()
        {
            InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
        }

        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent evt)
        {
            // An event raised off the UI thread is re-dispatched synchronously to it, so the
            // dependency property is only set on the dispatcher thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<HeavyweightEvent>(EventAgent_HeavyweightEventReceived), evt);
                return;
            }

            // Only video analysis rule events are handled. An event whose source is this rule's
            // trigger sets EventOccurred to true, and every handled event then sets it to false
            // within the same call.
            if (evt.Type == EventType.VideoAnalysisRuleEvent)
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
