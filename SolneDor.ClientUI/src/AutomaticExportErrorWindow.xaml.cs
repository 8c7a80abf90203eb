/*
 * Shows a dialog that lists automatic export errors and lets the user select them, reload them and
 * then retry or discard the selected ones. One view model instance is created in the constructor
 * and shared as the data source for both list controls. Reloading goes through DoQuery, which
 * shows each reported problem in an error dialog on the UI thread. Apply runs the chosen action on
 * every selected item and then reloads the list.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.ClientUI.ViewModels;
using SolneDor.Controls;
using SolneDor.DataAccess;

namespace SolneDor.ClientUI
{
	/// <summary>
	/// Defines the logic for the <see cref="AutomaticExportErrorWindow"/> XAML file.
	/// </summary>
    public partial class AutomaticExportErrorWindow : Window
    {
        /// <summary>
        /// Shared by all handlers: select-all flips IsSelected on its Elements, and DoQuery and
        /// Apply call its query, retry and discard methods.
        /// </summary>
        AutomaticExportErrorListViewModel _automaticExportErrorListModel = null;

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {

            // Dragging starts only while the left button is down; ResetCursor puts the arrow back
            // once it is released.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {

                Cursor = Cursors.SizeAll;
                DragMove();
            }

        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Creates an instance of the <see cref="AutomaticExportErrorWindow"/> type.
        /// </summary>
        public AutomaticExportErrorWindow()
        {
            InitializeComponent();

            _automaticExportErrorListModel = new AutomaticExportErrorListViewModel();
            // Both list controls bind to the same model instance, so they show the same loaded
            // state.
            DeviceManagementList.DataContext = _automaticExportErrorListModel;
            this.AutomaticExportErrorList.DataContext = _automaticExportErrorListModel;
        }

        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void AllDeviceManagements_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox senderCheckBox = (CheckBox)sender;
            // An indeterminate (null) IsChecked counts as unchecked, so every item is deselected.
            bool isChecked = senderCheckBox.IsChecked.HasValue && senderCheckBox.IsChecked.Value;
            foreach (var auto_error in _automaticExportErrorListModel.Elements)
            {
                auto_error.IsSelected = isChecked;
            }
        }

        private void Query_Click(object sender, RoutedEventArgs e)
        {
            // The query runs on a background task so the window stays responsive while it loads.
            var t = new Task(DoQuery);
            t.Start();
        }

        private void DoQuery()
        {
            foreach (var error in _automaticExportErrorListModel.Query())
            {
                // Invoke waits for each dialog, so the task pauses until the user closes the
                // current error.
                Dispatcher.Invoke(() =>
                {
                    VmsDialogs.ShowError(error.Item1, null, error.Item2);
                });
            }
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            Func<AutomaticExportError, Error> f;

            // A null or unrecognised selection picks a function that returns Error.OK, so no item
            // changes, but the list is still reloaded.
            switch (Action.SelectedValue?.ToString())
            {
                case "retry":
                    f = automaticexporterror => _automaticExportErrorListModel.RetryAutomaticExportError(automaticexporterror);
                    break;
                case "discard":
                    f = automaticexporterror => _automaticExportErrorListModel.DiscardAutomaticExportError(automaticexporterror);
                    break;
                default:
                    f = automaticexporterror => Error.OK;
                    break;
            }
            // The list's Items are processed in order, and a failure shows a dialog and then moves
            // on to the next item.
            foreach (AutomaticExportError automaticexporterror in this.AutomaticExportErrorList.Items)
            {
                if (automaticexporterror.IsSelected)
                {
                    Error error = f(automaticexporterror);
                    if (error != Error.OK)
                    {
                        VmsDialogs.ShowError(string.Empty, null, error);
                    }
                }
            }

            // Here DoQuery runs on the UI thread, so Dispatcher.Invoke runs each dialog directly
            // and the window waits until the reload finishes.
            DoQuery();
        }
    }
}
