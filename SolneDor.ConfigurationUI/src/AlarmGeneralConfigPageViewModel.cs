/*
 * Loads an alarm's general settings from the layer entity into dependency properties, lets the
 * page edit them, and writes them back. UpdateViewModel copies entity values in with
 * IgnoreModified raised, builds a fresh time range list and converts the PTZ timeout from
 * milliseconds to seconds. UpdateEntity does the reverse and converts units back. Property edits,
 * list selections and PTZ changes all funnel into OnPagePropertyChanged. DataValid checks the
 * edited values before they are saved, and two commands run a test alarm and reset the background
 * colour.
 */
using System;
using System.Windows;
using System.Windows.Media;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Base;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// General config page for an alarm: name, description, priority, schedule, background colour,
    /// PTZ priority and end/remove options, plus a test alarm command.
    /// </summary>
    public class AlarmGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region DependecyProperties

        /// <summary>
        /// IsActivated is the only property here that defaults to true; the other bool properties
        /// start false until UpdateViewModel loads the entity's values.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(true, OnPagePropertyChanged));

        public bool IsActivated
        {
            get { return (bool)GetValue(IsActivatedProperty); }
            set { SetValue(IsActivatedProperty, value); }
        }

        /// <summary>
        /// Name and Description have no default value, so they stay null until an entity is loaded.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// Priority changes use their own callback so OnPriorityChange subscribers are notified as
        /// well as the page being marked modified.
        /// </summary>
        public static readonly DependencyProperty PriorityProperty = DependencyProperty.Register("Priority", typeof(int), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPriorityPropertyChanged));


        /// <summary>
        /// Priority also drives MediaID in UpdateEntity and the low-priority check in DataValid.
        /// </summary>
        public int Priority
        {
            get { return (int)GetValue(PriorityProperty); }
            set { SetValue(PriorityProperty, value); }
        }

        /// <summary>
        /// For a low-priority alarm, DataValid rejects this option when EndWithServer is set too.
        /// </summary>
        public static readonly DependencyProperty OnlyRemoveWhenEndedAndConfirmedProperty = DependencyProperty.Register("OnlyRemoveWhenEndedAndConfirmed", typeof(bool), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public bool OnlyRemoveWhenEndedAndConfirmed
        {
            get { return (bool)GetValue(OnlyRemoveWhenEndedAndConfirmedProperty); }
            set { SetValue(OnlyRemoveWhenEndedAndConfirmedProperty, value); }
        }


        public static readonly DependencyProperty StartOnTriggerProperty = DependencyProperty.Register("StartOnTrigger", typeof(bool), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public bool StartOnTrigger
        {
            get { return (bool)GetValue(StartOnTriggerProperty); }
            set { SetValue(StartOnTriggerProperty, value); }
        }

        public static readonly DependencyProperty EndWithServerProperty = DependencyProperty.Register("EndWithServer", typeof(bool), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public bool EndWithServer
        {
            get { return (bool)GetValue(EndWithServerProperty); }
            set { SetValue(EndWithServerProperty, value); }
        }

        public static readonly DependencyProperty StartIfEqualProperty = DependencyProperty.Register("StartIfEqual", typeof(bool), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public bool StartIfEqual
        {
            get { return (bool)GetValue(StartIfEqualProperty); }
            set { SetValue(StartIfEqualProperty, value); }
        }

        public static readonly DependencyProperty DoNotRestoreUIProperty = DependencyProperty.Register("DoNotRestoreUI", typeof(bool), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));



        public bool DoNotRestoreUI
        {
            get { return (bool)GetValue(DoNotRestoreUIProperty); }
            set { SetValue(DoNotRestoreUIProperty, value); }
        }



        /// <summary>
        /// No change callback here; changes inside the PTZ view model reach the page through
        /// PTZPriority.ValueChanged set in the constructor.
        /// </summary>
        public static readonly DependencyProperty PTZPriorityProperty = DependencyProperty.Register("PTZPriority", typeof(PTZPriorityViewModel), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata());

        public PTZPriorityViewModel PTZPriority
        {
            get { return (PTZPriorityViewModel)GetValue(PTZPriorityProperty); }
            set { SetValue(PTZPriorityProperty, value); }
        }

        /// <summary>
        /// TimeRange stays null until a schedule is selected; UpdateEntity stores a null or
        /// negative ID as TimeID -1.
        /// </summary>
        public static readonly DependencyProperty TimeRangeProperty = DependencyProperty.Register("TimeRange", typeof(LightweightEntity), typeof(AlarmGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public LightweightEntity TimeRange
        {
            get { return (LightweightEntity)GetValue(TimeRangeProperty); }
            set { SetValue(TimeRangeProperty, value); }
        }

        /// <summary>
        /// Target of SetDefaultColor; the command is enabled only while the current colour differs
        /// from white.
        /// </summary>
        private static System.Windows.Media.Color DefaultMediaColor = System.Windows.Media.Colors.White;
        /// <summary>
        /// Colour changes re-evaluate SetDefaultColor's CanExecute so the button enables or
        /// disables at once.
        /// </summary>
        public static readonly DependencyProperty BackgroundMediaColorProperty = DependencyProperty.Register("BackgroundMediaColor", typeof(System.Windows.Media.Color),
            typeof(AlarmGeneralConfigPageViewModel), new UIPropertyMetadata(System.Windows.Media.Color.FromRgb(0, 0, 0), OnBackgroundMediaColorChanged));

        public System.Windows.Media.Color BackgroundMediaColor
        {
            get { return (System.Windows.Media.Color)GetValue(BackgroundMediaColorProperty); }
            set { SetValue(BackgroundMediaColorProperty, value); }
        }

        /// <summary>
        /// The generic page callback runs first, then subscribers are told. The as cast means a
        /// source of another type gets only the generic handling.
        /// </summary>
        private static void OnPriorityPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            OnPagePropertyChanged(source, e);
            AlarmGeneralConfigPageViewModel model = source as AlarmGeneralConfigPageViewModel;
            model?.OnPriorityPropertyChanged();
        }


        /// <summary>
        /// OnPriorityChange is a public delegate field, so plain assignment replaces earlier
        /// subscribers. It receives the new Priority value.
        /// </summary>
        public Action<int> OnPriorityChange;
        private void OnPriorityPropertyChanged()
        {
            OnPriorityChange?.Invoke(Priority);
        }
        #endregion

        #region ListViewModel

        /// <summary>
        /// _timeRanges is null until UpdateViewModel runs for an Alarm entity; TimeRangesChange
        /// reads it without a null check.
        /// </summary>
        private TimeRangeListViewModel _timeRanges;

        public TimeRangeListViewModel TimeRanges
        {
            get
            {
                return _timeRanges;
            }
            private set
            {
                // Reassigning an equal list raises no TimeRanges change notification.
                if (Equals(_timeRanges, value))
                {
                    return;
                }
                _timeRanges = value;
                RaisePropertyChanged("TimeRanges");
            }
        }


        /// <summary>
        /// Called by the time range list when the selection changes; copies the chosen entity into
        /// TimeRange and marks the page modified.
        /// </summary>
        private void TimeRangesChange()
        {
            TimeRange = TimeRanges.SelectedEntry.Entity;
            // Setting TimeRange already fires the page callback when the entity differs. This call
            // fires it again even when the same entity is reselected. The default args carry no
            // property.
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }
        public static void OnBackgroundMediaColorChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // CanExecute is refreshed before the page callback, so the Set Default button reflects
            // the new colour at once. The default is black, which differs from white, so the
            // command starts out enabled.
            AlarmGeneralConfigPageViewModel model = (AlarmGeneralConfigPageViewModel)source;
            model?.SetDefaultColor.FireCanExecuteChanged();
            OnPagePropertyChanged(source, e);
        }


        #endregion
        #region RelayCommands

        /// <summary>
        /// TestAlarmScenario has no CanExecute predicate, so it is always enabled.
        /// </summary>
        public RelayCommand TestAlarmScenario { get; private set; }
        public RelayCommand SetDefaultColor { get; private set; }
        #endregion

        public AlarmGeneralConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;

            TestAlarmScenario = new RelayCommand(obj => DoTestAlarmScenario());
            SetDefaultColor = new RelayCommand(obj => DoSetDefaultColor(), obj => CanSetDefaultColor());

            // PTZPriority is created only here and never replaced. UpdateViewModel just writes its
            // fields, so the ValueChanged hookup stays valid for the page's lifetime.
            PTZPriority = new PTZPriorityViewModel();
            // ValueChanged is assigned, not added to, so it holds only this handler.
            PTZPriority.ValueChanged = PTZPriorityValueChanged;
            IgnoreModified = false;
        }

        private bool CanSetDefaultColor()
        {
            // Color equality compares alpha as well as RGB. Loaded colours are opaque, so a loaded
            // FromRgb(255, 255, 255) equals White (alpha 255) and disables the command.
            return BackgroundMediaColor != DefaultMediaColor;
        }

        private void DoSetDefaultColor()
        {
            BackgroundMediaColor = DefaultMediaColor;
        }
        /// <summary>
        /// Triggers a test run of the saved alarm by installation and ID; unsaved page edits are
        /// not included. Non-OK results are shown as an error dialog.
        /// </summary>
        private void DoTestAlarmScenario()
        {
            // The IDs come from the entity as loaded by the base class.
            Error error = InstallationManager.GetInstance().AlarmManager.TestAlarm(LayerHeavyweightEntity.InstallationID,
                LayerHeavyweightEntity.ID);

            if (error != Error.OK)
            {
                VmsDialogs.ShowError("", "", error);
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base call runs first; the code after it reads LayerHeavyweightEntity and
            // LayerLightweightEntity. The ignoreModified argument is only passed on to the base.
            base.UpdateViewModel(entityAgent, ignoreModified);

            // IgnoreModified stays raised while entity values are copied into the properties
            // below.
            IgnoreModified = true;
            IsActivated = LayerHeavyweightEntity.Enabled;
            Name = LayerHeavyweightEntity.Name;

            // For a non-Alarm entity only Enabled and Name are loaded, and IgnoreModified is left
            // true.
            if (!(LayerHeavyweightEntity is Alarm))
            {
                return;
            }

            Description = ((Alarm)LayerHeavyweightEntity).Description;
            Priority = ((Alarm)LayerHeavyweightEntity).Priority;
            OnlyRemoveWhenEndedAndConfirmed = ((Alarm)LayerHeavyweightEntity).OnlyRemoveWhenEndedAndConfirmed;
            StartOnTrigger = ((Alarm)LayerHeavyweightEntity).StartOnTrigger;
            EndWithServer = ((Alarm)LayerHeavyweightEntity).EndWithServer;
            StartIfEqual = ((Alarm)LayerHeavyweightEntity).StartIfEqual;
            DoNotRestoreUI = ((Alarm)LayerHeavyweightEntity).DoNotRestoreUI;

            // A new list is built on every load, scoped to the entity's installation and branch.
            // TimeRangesChange is its selection callback.
            TimeRanges = new TimeRangeListViewModel(LayerHeavyweightEntity.InstallationID,
                LayerLightweightEntity.GetBranchID(),
                TimeRangesChange
                );

            // A negative TimeID means no schedule is set, and the first list entry is selected;
            // otherwise the entry with a matching ID is selected, and if none matches the
            // selection stays unset.
            if (((Alarm)LayerHeavyweightEntity).TimeID < 0)
            {
                // This branch needs the list to hold at least one element.
                TimeRanges.SelectedEntry = TimeRanges.Elements[0];
                TimeRange = TimeRanges.SelectedEntry.Entity;
            }
            else
            {
                // The loop does not stop at the first match, so with duplicate IDs the last
                // matching element is selected.
                foreach (EntitySelectionViewModel element in TimeRanges.Elements)
                {
                    if (((Alarm)LayerHeavyweightEntity).TimeID == element.Entity.ID)
                    {
                        TimeRanges.SelectedEntry = element;
                        TimeRange = TimeRanges.SelectedEntry.Entity;
                    }
                }
            }
            // Only RGB is copied; the stored colour's alpha is ignored and the loaded colour is
            // opaque.
            BackgroundMediaColor = System.Windows.Media.Color.FromRgb(((Alarm)LayerHeavyweightEntity).BackgroundColor.R, ((Alarm)LayerHeavyweightEntity).BackgroundColor.G, ((Alarm)LayerHeavyweightEntity).BackgroundColor.B);


            // PTZ priority counts as enabled only when both priority and timeout are positive; the
            // timeout is stored in ms and shown in s, e.g. 30000 becomes 30.
            PTZPriority.PTZPriorityEnabled = ((Alarm)LayerHeavyweightEntity).PTZPriority > 0 && ((Alarm)LayerHeavyweightEntity).PTZPriorityTimeout > 0;
            PTZPriority.PTZPriority = PTZPriority.PTZPriorityEnabled ? ((Alarm)LayerHeavyweightEntity).PTZPriority : 0;
            // Integer division truncates, so 1500 ms loads as 1 s and is saved back as 1000 ms.
            PTZPriority.PTZPriorityTimeout = PTZPriority.PTZPriorityEnabled ? ((Alarm)LayerHeavyweightEntity).PTZPriorityTimeout / 1000 : 0;
            // IgnoreModified is cleared only on the Alarm path.
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Unlike UpdateViewModel, this method casts to Alarm without a type check, so it
            // requires the entity to be an Alarm.
            LayerHeavyweightEntity.Enabled = IsActivated;
            LayerHeavyweightEntity.Name = Name;
            // MediaID follows priority, e.g. priority 3 gives 12000 + 3 = 12003.
            LayerHeavyweightEntity.MediaID = 12000 + Priority;

            ((Alarm)LayerHeavyweightEntity).Description = Description;
            ((Alarm)LayerHeavyweightEntity).Priority = Priority;
            ((Alarm)LayerHeavyweightEntity).OnlyRemoveWhenEndedAndConfirmed = OnlyRemoveWhenEndedAndConfirmed;
            ((Alarm)LayerHeavyweightEntity).StartOnTrigger = StartOnTrigger;
            ((Alarm)LayerHeavyweightEntity).EndWithServer = EndWithServer;
            ((Alarm)LayerHeavyweightEntity).StartIfEqual = StartIfEqual;
            ((Alarm)LayerHeavyweightEntity).DoNotRestoreUI = DoNotRestoreUI;

            ((Alarm)LayerHeavyweightEntity).TimeID = TimeRange == null || TimeRange.ID < 0 ? -1 : TimeRange.ID;
            ((Alarm)LayerHeavyweightEntity).BackgroundColor = System.Drawing.Color.FromArgb(BackgroundMediaColor.R, BackgroundMediaColor.G, BackgroundMediaColor.B);

            ((Alarm)LayerHeavyweightEntity).PTZPriority = PTZPriority.PTZPriorityEnabled ? PTZPriority.PTZPriority : 0;
            ((Alarm)LayerHeavyweightEntity).PTZPriorityTimeout = PTZPriority.PTZPriorityEnabled ? PTZPriority.PTZPriorityTimeout * 1000 : 0;
        }

        /// <summary>
        /// Checks run in order and the first failure is returned: name, then PTZ settings, then
        /// contradicting options for a low-priority alarm, then the base checks.
        /// </summary>
        public override DataValidResult DataValid()
        {
            // The name check comes from the base class and runs before any other check.
            DataValidResult result = NameValid(Name);
            if (!result.IsValid)
            {
                // A failed name check without its own message falls back to the not-unique text
                // naming the alarm.
                bool checkMessage = result.Message == null || result.Message.Equals(string.Empty);
                // The fallback message is formatted even when the check's own message is used
                // instead.
                string message = string.Format(Resource1.AddEntityNameNotUniqueAlarm, Name);
                string finalResult = checkMessage ? message : result.Message;

                return new DataValidResult(false, finalResult);
            }


            // The PTZ view model's result is returned unchanged, including its message.
            result = PTZPriority.DataValid();
            if (!result.IsValid)
            {
                return result;
            }

            // Either option alone passes, as does any priority that Alarm.IsLowPriority does not
            // flag.
            if (Alarm.IsLowPriority(Priority) && OnlyRemoveWhenEndedAndConfirmed && EndWithServer)
            {
                string fragmentFormat = Resource1.EllipsesFormat;
                string onlyRemoveWhenEndedAndConfirmedFragm = Resource1.Configuration_Alarm_OnlyRemoveWhenEndedAndConfirmed;
                // Option labels longer than 24 characters are cut to their first 20 and wrapped in
                // EllipsesFormat, so the combined message stays short.
                if (onlyRemoveWhenEndedAndConfirmedFragm.Length > 24)
                {
                    // A label of 21 to 24 characters is kept whole. A 30-character label becomes
                    // its first 20 characters wrapped in EllipsesFormat.
                    onlyRemoveWhenEndedAndConfirmedFragm = string.Format(fragmentFormat, onlyRemoveWhenEndedAndConfirmedFragm.Substring(0, 20));
                }

                string endWithServerFragm = Resource1.Configuration_Alarm_EndWithServer;
                if (endWithServerFragm.Length > 24)
                {
                    endWithServerFragm = string.Format(fragmentFormat, endWithServerFragm.Substring(0, 20));
                }

                // The contradiction text takes the two fragments in this order: the remove option
                // first, then the end-with-server option.
                string message = string.Format(Resource1.Configuration_Alarm_TwoContradictingOptions,
                    onlyRemoveWhenEndedAndConfirmedFragm, endWithServerFragm);

                return new DataValidResult(false, message);
            }

            // The base checks are reached only when all of this page's own checks pass.
            return base.DataValid();
        }

        private void PTZPriorityValueChanged(PTZPriorityViewModel viewModel)
        {
            // PTZ edits report to the page with empty args, the same way TimeRangesChange does.
            // The viewModel argument is not used.
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }
    }
}
