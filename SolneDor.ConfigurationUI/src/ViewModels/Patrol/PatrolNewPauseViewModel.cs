/*
 * Holds the state of a dialog that creates a pause: whether the standard duration is used, the
 * duration itself, and a nullable result set by the OK and Cancel commands. The values are WPF
 * dependency properties so a view can bind to them. Switching UseStandard on resets Duration to
 * the standard value passed to the constructor.
 */
using System;
using System.Windows;
using System.Windows.Input;

using SolneDor.Base;

namespace SolneDor.ConfigurationUI.ViewModels.Patrol
{
    /// <summary>
    /// ViewModel for the dialog for creating a new pause
    /// </summary>
    public class PatrolNewPauseViewModel : DependencyObject
    {
        /// <summary>
        /// The standard duration given to the constructor; OnUseStandardChange copies it into
        /// Duration.
        /// </summary>
        private int _standardDuration;

        #region UseStandard
        /// <summary>
        /// Defaults to true, and the change callback runs only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty UseStandardProperty = DependencyProperty.Register("UseStandard", typeof(bool), typeof(PatrolNewPauseViewModel), new UIPropertyMetadata(true, OnUseStandardChange));

        public bool UseStandard
        {
            get { return (bool)GetValue(UseStandardProperty); }
            set { SetValue(UseStandardProperty, value); }
        }

        static private void OnUseStandardChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as PatrolNewPauseViewModel).OnUseStandardChange();
        }

        private void OnUseStandardChange()
        {
            // Only switching the option on changes Duration; switching it off keeps the current
            // value.
            if (UseStandard)
                Duration = _standardDuration;
        }

        #endregion

        #region Duration
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(int), typeof(PatrolNewPauseViewModel), new UIPropertyMetadata(0));

        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        #endregion

        #region DialogResult

        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(Boolean?), typeof(PatrolNewPauseViewModel));

        public Boolean? DialogResult
        {
            get { return (Boolean?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        #endregion

        #region ICommand

        /// <summary>
        /// OK_command
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// Cancel_command
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        #endregion

        #region constructor
        public PatrolNewPauseViewModel(bool useStandard, int standardDuration, int duration)
        {
            // This runs before _standardDuration is set, but the callback cannot copy a stale
            // value. A useStandard of true matches the default, so no callback fires, and false
            // makes the callback do nothing.
            UseStandard = useStandard;
            _standardDuration = standardDuration;
            // Example: (true, 30, 45) gives Duration 30, and (false, 30, 45) gives 45. Ticking
            // UseStandard afterwards sets Duration to 30.
            Duration = useStandard ? standardDuration : duration;

            OkCommand = new RelayCommand((param) => this.OnOK());
            CancelCommand = new RelayCommand((param) => this.OnCancel());
        }
        #endregion

        #region Closing_functions

        /// <summary>
        /// Closes the pause dialog and accepts the changes
        /// </summary>
        public void OnOK()
        {
            DialogResult = true;
        }

        /// <summary>
        /// Closes the pause dialog and discards the changes
        /// </summary>
        public void OnCancel()
        {
            DialogResult = false;
        }
        #endregion
    }
}
