/*
 * View model for a dialog that adds a pause. It keeps whether to use a standard duration, the
 * duration itself and the dialog outcome as WPF dependency properties, so a view can bind to them.
 * The constructor stores the standard duration and picks the starting duration. Turning
 * UseStandard on resets Duration to the stored standard, while turning it off keeps the current
 * value. The OK and Cancel commands only set DialogResult to true or false, so whoever watches
 * that property closes the dialog and reads Duration.
 */
using SolneDor.Base;
using System.Windows;
using System.Windows.Input;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class PatrolNewPauseViewModel : DependencyObject
    {
        /// <summary>
        /// Fixed at construction; Duration is reset to this value whenever UseStandard becomes
        /// true.
        /// </summary>
        int _standardDuration;

	    public static readonly DependencyProperty UseStandardProperty =
            DependencyProperty.Register("UseStandard",
                typeof(bool), typeof(PatrolNewPauseViewModel),
                new UIPropertyMetadata(true, OnUseStandardChange));
	    
	    public bool UseStandard
	    {
	        get { return (bool)GetValue(UseStandardProperty); }
	        set { SetValue(UseStandardProperty, value); }
	    }

        static void OnUseStandardChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as PatrolNewPauseViewModel)?.OnUseStandardChange();
        }

        void OnUseStandardChange()
        {
            if (UseStandard)
                Duration = _standardDuration;
        }

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration",
                typeof(int), typeof(PatrolNewPauseViewModel),
                new UIPropertyMetadata(0));

        public int Duration
	    {
	        get { return (int)GetValue(DurationProperty); }
	        set { SetValue(DurationProperty, value); }
	    }

        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult",
                typeof(bool?), typeof(PatrolNewPauseViewModel));

        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

	    public PatrolNewPauseViewModel(bool useStandard, int standardDuration, int duration)
        {
            // Setting false fires the change callback, but it does nothing while UseStandard is
            // false. Setting true matches the default and fires no callback. In both cases
            // Duration is assigned explicitly below.
            UseStandard = useStandard;
            _standardDuration = standardDuration;
            Duration = useStandard ? standardDuration : duration;

            this.OkCommand = new RelayCommand(
                delegate(object param)
                {
                    this.OnOK();
                }
                );
            this.CancelCommand = new RelayCommand(
                delegate(object param)
                {
                    this.OnCancel();
                }
                );
        }

        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public void OnOK()
        {
            DialogResult = true;
        }

        public void OnCancel()
        {
            DialogResult = false;
        }
    }
}
