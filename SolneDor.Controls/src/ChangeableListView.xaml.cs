/*
 * Keeps a row of mode toggle buttons in step with the application-wide control mode, and passes
 * clicks on listed buttons to their view models. The constructor subscribes to PropertyChanged of
 * the shared ApplicationViewModel.ViewModel and syncs once. After that, each change of
 * CurrentControlMode re-runs UpdateVisualState. Each mode button's Click handler only writes its
 * mode into CurrentControlMode, so the checked state comes back from the view model rather than
 * being set locally.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;

namespace SolneDor.Controls
{
	/// <summary>
	/// Interaction logic for ChangeableListView.xaml
	/// </summary>
    public partial class ChangeableListView : UserControl
	{
		public ChangeableListView()
		{
			this.InitializeComponent();

		    if (ApplicationViewModel.ViewModel != null)
		    {
                // The subscription is made only when the shared view model already exists. A view
                // built while it is null never follows later mode changes.
                ApplicationViewModel.ViewModel.PropertyChanged += OnApplicationViewModelPropertyChanged;
                UpdateVisualState();
            }
        }

	    private void OnApplicationViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
	    {
	        // Changes to any other property of the shared view model are ignored.
	        if (args.PropertyName.Equals(nameof(ApplicationViewModel.CurrentControlMode)))
	        {
                UpdateVisualState();
	        }
	    }

	    private void UpdateVisualState()
	    {
	        if (ApplicationViewModel.ViewModel != null)
	        {
                switch (ApplicationViewModel.ViewModel.CurrentControlMode)
                {
                    // Dispatcher mode has no button of its own, so whichever button was checked
                    // stays checked.
                    case ControlMode.Dispatcher:
                        break;
                    case ControlMode.Control:
                        ControlModeButton.IsChecked = true;
                        break;
                    case ControlMode.Buttons:
                        ButtonsControl.IsChecked = true;
                        break;
                    case ControlMode.PTZ:
                        PatrolControlButton.IsChecked = true;
                        break;
                    case ControlMode.Audio:
                        AudioModeButton.IsChecked = true;
                        break;
                    // VideoWall is shown on the button named DispatcherButton, and VideoWall_Click
                    // sets this mode.
                    case ControlMode.VideoWall:
                        DispatcherButton.IsChecked = true;
                        break;
                    // The phone's mode, which its dialling also switches to.
                    case ControlMode.SIP:
                        PhoneModeButton.IsChecked = true;
                        break;
                }
            }
	    }

	    private void ButtonList_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws if this handler is wired to anything but a Button. A DataContext of
            // any other type is silently ignored.
            Button button = (Button)sender;
            if(button.DataContext is ButtonViewModel)
            {
                ((ButtonViewModel)button.DataContext).ButtonMouseClick();
            }
        }

        private void ButtonList_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Leaving Handled false lets the routed mouse event go on to other handlers after this
            // one.
            e.Handled = false;
            Button button = (Button)sender;
            if(button.DataContext is ButtonViewModel)
            {
                ((ButtonViewModel)button.DataContext).ButtonMouseDown();
            }
        }

        private void ButtonList_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = false;
            Button button = (Button)sender;
            if (button.DataContext is ButtonViewModel)
            {
                ((ButtonViewModel)button.DataContext).ButtonMouseUp();
            }
        }

        private void ControlModeButton_Click(object sender, RoutedEventArgs e)
        {
            // The mode handlers need ApplicationViewModel.ViewModel to be set. The button's
            // checked state is refreshed through OnApplicationViewModelPropertyChanged, not here.
            ApplicationViewModel.ViewModel.CurrentControlMode = ControlMode.Control;
        }

        private void ButtonsControl_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentControlMode = ControlMode.Buttons;
        }
        private void PatrolControlButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentControlMode = ControlMode.PTZ;
        }
        private void AudioModeButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentControlMode = ControlMode.Audio;
        }

        private void VideoWall_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentControlMode = ControlMode.VideoWall;
        }

        private void PhoneModeButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentControlMode = ControlMode.SIP;
        }
    }
}
