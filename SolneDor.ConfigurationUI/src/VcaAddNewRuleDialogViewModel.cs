/*
 * Backs the dialog that names a new video analysis rule and picks its type. The constructor stores
 * the channel and starts a background task that builds the rule-type list, then creates the OK and
 * Cancel commands. The list is filled on the UI thread and its first entry selected. Each change
 * of RuleName recomputes DataIsValid, which the OK command's can-execute reads, and raises
 * CanExecuteChanged so the button follows. OK builds a VideoAnalysisRule from the entered name and
 * the selected type.
 */
using DevExpress.Xpf.Grid;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// View model of the dialog that adds a new video analysis rule.
    /// </summary>
    public class VcaAddNewRuleDialogViewModel : DependencyObject
    {

        #region Variables

        /// <summary>
        /// The channel whose camera type decides whether scene-change rules are offered.
        /// </summary>
        VideoAnalysis _videoAnalysisChannel;

        #endregion

        #region Dependency properties
        /// <summary>
        /// Registered with a change callback, so every value change, from binding or from code,
        /// runs CheckNameValidity. The default is the empty string, which leaves OK disabled.
        /// </summary>
        public static readonly DependencyProperty RuleNameProperty = DependencyProperty.Register(
            "RuleName", typeof(String), typeof(VcaAddNewRuleDialogViewModel),
            new UIPropertyMetadata("", OnPropertyChanged));
        public static readonly DependencyProperty SelectedRuleTypeProperty = DependencyProperty.Register(
            "SelectedRuleType", typeof(VcaRuleTypeItem), typeof(VcaAddNewRuleDialogViewModel));
        public static readonly DependencyProperty DataIsValidProperty = DependencyProperty.Register(
            "DataIsValid", typeof(bool), typeof(VcaAddNewRuleDialogViewModel), new UIPropertyMetadata(false));
        #endregion

        #region Dependency property wrappers

        public String RuleName
        {
            get { return (String)GetValue(RuleNameProperty); }
            set { SetValue(RuleNameProperty, value); }
        }

        /// <summary>
        /// Filled asynchronously after construction, so it stays empty until the background task
        /// hands its items to the UI thread.
        /// </summary>
        public ObservableCollection<VcaRuleTypeItem> RuleTypesBinding
        {
            get;
            private set;
        }

        public VcaRuleTypeItem SelectedRuleType
        {
            get { return (VcaRuleTypeItem)GetValue(SelectedRuleTypeProperty); }
            set { SetValue(SelectedRuleTypeProperty, value); }
        }

        #endregion

        #region Commands
        public System.Windows.Input.ICommand OkCommand { get; private set; }
        public System.Windows.Input.ICommand CancelCommand { get; private set; }
        #endregion

        #region Execution state
        /// <summary>
        /// CheckNameValidity writes this flag and the OK command's can-execute reads it.
        /// </summary>
        public bool DataIsValid { get; set; }
        #endregion

        #region Constructors

        public VcaAddNewRuleDialogViewModel(VideoAnalysis videoAnalysisChannel)
        {
            RuleTypesBinding = new ObservableCollection<VcaRuleTypeItem>();
            _videoAnalysisChannel = videoAnalysisChannel;
            Init();
        }

        #endregion

        #region Init stuff

        private void Init()
        {
            InitRuleTypesAsync();
            InitCommands();
        }

        /// <summary>
        /// Task.Start queues InitRuleTypes on the default task scheduler, so the list is built off
        /// the calling thread and the constructor returns without waiting.
        /// </summary>
        private void InitRuleTypesAsync()
        {
            Task init = new Task(InitRuleTypes);
            init.Start();
        }

        private void InitRuleTypes()
        {
            Collection<VcaRuleTypeItem> list = new Collection<VcaRuleTypeItem>();

            // Tripwire and area of interest are always offered, so the list has at least two
            // entries and the [0] index in UpdateRuleTypes always finds one.
            VcaRuleTypeItem tripwire = new VcaRuleTypeItem(Resource1.Vca_RuleType_Tripwire, VcaRuleBaseType.Tripwire);
            list.Add(tripwire);

            VcaRuleTypeItem aoi = new VcaRuleTypeItem(Resource1.Vca_RuleType_Aoi, VcaRuleBaseType.AreaOfInterest);
            list.Add(aoi);

            // analog mega pixel and analog motorzoom cameras do not support scene change
            if (_videoAnalysisChannel.Type != CamType.AnalogMegaPixelCam && _videoAnalysisChannel.Type != CamType.AnalogMotorZoomCam)
            {
                VcaRuleTypeItem scene = new VcaRuleTypeItem(Resource1.Vca_RuleType_SceneChange, VcaRuleBaseType.SceneChange);
                list.Add(scene);
            }

            UpdateRuleTypes(list);
        }

        private void UpdateRuleTypes(Collection<VcaRuleTypeItem> items)
        {
            // The collection is bound to the UI. When called from the background task, this method
            // re-invokes itself synchronously through the Dispatcher and returns, and the second
            // call, on the UI thread, does the update.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Collection<VcaRuleTypeItem>>(UpdateRuleTypes), items);
                return;
            }
            // Clearing first makes the collection hold exactly the new items even if it already
            // had entries.
            RuleTypesBinding.Clear();

            RuleTypesBinding.AddRange(items);
            // The first entry, tripwire, becomes the default selection.
            SelectedRuleType = RuleTypesBinding[0];
        }

        private void InitCommands()
        {
            // OK can execute only while DataIsValid is true; CanExecute is asked again whenever
            // CheckNameValidity fires CanExecuteChanged.
            OkCommand = new RelayCommand(param => OkCommandHandler(), param => { return DataIsValid; });
            CancelCommand = new RelayCommand(param => CancelCommandHandler());
        }

        #endregion

        #region Command handling

        private void OkCommandHandler()
        {
            // The new rule gets the entered name, and its rule description gets the base type of
            // the selected item.
            VideoAnalysisRule newRule = new VideoAnalysisRule() { RuleName = RuleName };
            VcaRuleBase ruleBase = newRule.RuleDescription;
            ruleBase.RuleBaseType = SelectedRuleType.RuleType;
        }

        private void CancelCommandHandler()
        {
        }

        #endregion

        #region Special property handling stuff
        /// <summary>
        /// The callback is static, as dependency-property callbacks are, so the source is cast back
        /// to the instance; the null check skips sources of any other type.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            VcaAddNewRuleDialogViewModel viewModel = source as VcaAddNewRuleDialogViewModel;

            if (viewModel != null)
            {
                viewModel.CheckNameValidity();
            }
        }

        private void CheckNameValidity()
        {
            // Only the exact empty string counts as invalid: typing "Door" enables OK, and
            // clearing the field back to "" disables it again.
            if (RuleName != "")
                DataIsValid = true;
            else
                DataIsValid = false;


            ((RelayCommand)OkCommand).FireCanExecuteChanged();
        }
        #endregion
    }
}
