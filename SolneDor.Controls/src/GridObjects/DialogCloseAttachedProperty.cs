using System.Windows;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    /// Attached property that lets a binding close a dialog: setting it on a Window assigns
    /// Window.DialogResult.
    /// </summary>
    public static class DialogCloseAttachedProperty
    {
        /// <summary>
        /// Private callback for changing the DialogResult property of the host window
        /// </summary>
        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window != null)
            {
                // Only Window targets react; on other elements the value is stored but ignored.
                // WPF throws if DialogResult is set on a window not shown with ShowDialog.
                window.DialogResult = e.NewValue as bool?;
            }
        }

        /// <summary>
        /// The attached DialogResult property sets the DialogResult of the host window
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
                                                  DependencyProperty.RegisterAttached(
                                                            "DialogResult",
                                                             typeof(bool?), typeof( DialogCloseAttachedProperty ),
                                                             new PropertyMetadata(DialogResultChanged));

        /// <summary>
        /// Setter for the DialogResult attached property
        /// </summary>
        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }
    }
}
