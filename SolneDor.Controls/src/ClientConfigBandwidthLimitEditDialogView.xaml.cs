namespace SolneDor.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ClientConfigBandwidthLimitEditDialogView.xaml
    /// </summary>
    public partial class ClientConfigBandwidthLimitEditDialogView : Window
    {
        public ClientConfigBandwidthLimitEditDialogView()
        {
            this.InitializeComponent();
            // The view model's OK and Cancel commands set its DialogResult, which closes the dialog with it; the
            // network page applies the limit only on true.
            this.DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ClientConfigBandwidthLimitEditDialogViewModel viewModel)
                {
                    DependencyPropertyDescriptor.FromProperty(ClientConfigBandwidthLimitEditDialogViewModel.DialogResultProperty, typeof(ClientConfigBandwidthLimitEditDialogViewModel))
                        .AddValueChanged(viewModel, (o, a) => this.DialogResult = viewModel.DialogResult);
                }
            };
        }

        /// <summary>
        /// DragMove only works while the left button is down, so the check avoids calling it in any
        /// other state.
        /// </summary>
        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.SizeAll;
                this.DragMove();
            }
        }

        /// <summary>
        /// Keeps the move cursor for as long as a drag is still running.
        /// </summary>
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
