using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// The view model of VcaAddNewRuleDialog.
    /// </summary>
    public class VcaAddNewRuleDialogViewModel : DependencyObject
    {
        /// <summary>
        /// A dependency property for the RuleName.
        /// </summary>
        public static readonly DependencyProperty RuleNameProperty = DependencyProperty.Register("RuleName", typeof(string), typeof(VcaAddNewRuleDialogViewModel), new UIPropertyMetadata("", OnPropertyChanged));
        /// <summary>
        /// The name of the new rule.
        /// </summary>
        public string RuleName
        {
            get => (string)GetValue(RuleNameProperty);
            set => SetValue(RuleNameProperty, value);
        }

        /// <summary>
        /// The collection of rule types to display.
        /// </summary>
        public ObservableCollection<VcaRuleTypeItem> RuleTypesBinding { get; private set; }

        /// <summary>
        /// A dependency property for the RuleType.
        /// </summary>
        public static readonly DependencyProperty SelectedRuleTypeProperty = DependencyProperty.Register("SelectedRuleType", typeof(VcaRuleTypeItem), typeof(VcaAddNewRuleDialogViewModel));
        /// <summary>
        /// data of the new rule.
        /// </summary>
        public VcaRuleTypeItem SelectedRuleType
        {
            get => (VcaRuleTypeItem)GetValue(SelectedRuleTypeProperty);
            set => SetValue(SelectedRuleTypeProperty, value);
        }

        /// <summary>
        /// This command will be executed if the ok button is clicked.
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// This command will be executed if the cancel button is clicked.
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// A dependency property for the DataIsValid.
        /// </summary>
        public static readonly DependencyProperty DataIsValidProperty = DependencyProperty.Register("DataIsValid", typeof(bool), typeof(VcaAddNewRuleDialogViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// indicating whether the data is valid.
        /// </summary>
        public bool DataIsValid
        {
            get;
            set;
        }

        /// <summary>
        /// initializes a new instance of this dialog view model.
        /// </summary>
        /// <param name="videoAnalysisChannel">pass the video analysis channel which is the parent to this rule.</param>
        public VcaAddNewRuleDialogViewModel(VideoAnalysis videoAnalysisChannel)
        {
            RuleTypesBinding = new ObservableCollection<VcaRuleTypeItem>();
            _videoAnalysisChannel = videoAnalysisChannel;
            Init();
        }

        /// <summary>
        /// initializes the rule types binding and the commands.
        /// </summary>
        private void Init()
        {
            InitRuleTypesAsync();
            InitCommands();
        }

        /// <summary>
        /// initializes the rule types binding asynchronously via task.
        /// </summary>
        private void InitRuleTypesAsync()
        {
            // The list is built on a worker thread; UpdateRuleTypes marshals the result back to
            // the UI thread.
            var task = new global::System.Threading.Tasks.Task(InitRuleTypes);
            task.Start();
        }

        /// <summary>
        /// fills the rule types bindings depending on the type of parent device channel.
        /// </summary>
        private void InitRuleTypes()
        {
            var ruleTypeItems = new global::System.Collections.ObjectModel.Collection<VcaRuleTypeItem>();

            // Tripwire
            var ruleTypeTripwire = new VcaRuleTypeItem(Resource1.Vca_RuleType_Tripwire, VcaRuleBaseType.ABASETYPE_TRIP);
            ruleTypeItems.Add(ruleTypeTripwire);

            // AreaOfInterest
            var ruleTypeAreaOfInterest = new VcaRuleTypeItem(Resource1.Vca_RuleType_Aoi, VcaRuleBaseType.ABASETYPE_AOI);
            ruleTypeItems.Add(ruleTypeAreaOfInterest);

            // Scene change is offered only when the channel is neither motion detection nor
            // content detection; tripwire and area of interest are always offered.
            if (_videoAnalysisChannel.Type != EntityType.VIDEOANALYTICS_CHANNEL_MOTION_DETECTION
                && _videoAnalysisChannel.Type != EntityType.VIDEOANALYTICS_CHANNEL_CONTENT_DETECTION)
            {
                // RuleTypeSceneChange
                var ruleTypeSceneChange = new VcaRuleTypeItem(Resource1.Vca_RuleType_SceneChange, VcaRuleBaseType.ABASETYPE_SCENECHANGE);
                ruleTypeItems.Add(ruleTypeSceneChange);
            }

            UpdateRuleTypes(ruleTypeItems);
        }

        /// <summary>
        /// dispatches the rule types to the ux via dependency binding.
        /// </summary>
        /// <param name="items">call invariant from different threads.</param>
        private void UpdateRuleTypes(global::System.Collections.ObjectModel.Collection<VcaRuleTypeItem> items)
        {
            // Called from the worker task, so the collection and selection are only changed on the
            // dispatcher thread that owns them.
            if (!Dispatcher.CheckAccess())
            {
                // Send the request to the main thread...
                Dispatcher.Invoke(new Action<global::System.Collections.ObjectModel.Collection<VcaRuleTypeItem>>(UpdateRuleTypes), items);
                return;
            }

            RuleTypesBinding.Clear();
            // Clear then add so the bound list holds exactly the types built in InitRuleTypes.
            RuleTypesBinding.AddRange(items);

            // Set default selection
            SelectedRuleType = RuleTypesBinding[0];
        }

        /// <summary>
        /// initializes the commands for the ui buttons.
        /// </summary>
        private void InitCommands()
        {
            // Command send by pressing "Add" button
            OkCommand = new Base.RelayCommand((param) =>
            {
                OkCommandHandler();
            }, (param) =>
            {
                // The Add button is enabled only while DataIsValid is true, which
                // CheckNameValidity keeps in step with RuleName.
                return DataIsValid;
            });

            // Command triggered by clicking the "Cancel" button
            CancelCommand = new Base.RelayCommand((param) =>
            {
                CancelCommandHandler();
            });
        }

        /// <summary>
        /// create the new rule by its name and type.
        /// </summary>
        private void OkCommandHandler()
        {
            var rule = new VideoAnalysisRule()
            {
                RuleName = RuleName
            };
            VcaRuleBase ruleDescription = rule.RuleDescription;
            ruleDescription.RuleBaseType = SelectedRuleType.RuleType;
        }

        /// <summary>
        /// nothing is to do here.
        /// </summary>
        private void CancelCommandHandler()
        {
        }

        /// <summary>
        /// checks whether the defined name is valid.
        /// </summary>
        private void CheckNameValidity()
        {
            // Any non-empty name counts as valid, including whitespace only; a null name also
            // passes this check.
            if (RuleName != "")
            {
                DataIsValid = true;
            }
            else
            {
                DataIsValid = false;
            }

            ((Base.RelayCommand)OkCommand).FireCanExecuteChanged();
        }

        /// <summary>
        /// Registered only on RuleNameProperty, so validity is rechecked on each name change and
        /// not when the selected type changes.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            VcaAddNewRuleDialogViewModel dvm = source as VcaAddNewRuleDialogViewModel;
            if (dvm != null)
            {
                dvm.CheckNameValidity();
            }
        }

        private VideoAnalysis _videoAnalysisChannel;
    }
}
