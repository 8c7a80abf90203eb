/*
 * Lets a view model close a dialog through binding: when the attached bool? DialogResult changes
 * on a Window, the new value is copied into Window.DialogResult.
 */
using System.Windows;

namespace SolneDor.Controls
{
    public static class DialogCloseAttachedProperty
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult",
            typeof(bool?),
            typeof(DialogCloseAttachedProperty),
            new PropertyMetadata(DialogResultChanged));

        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a Window reacts, and on any other object the value is stored with no effect.
            var window = d as Window;
            if (window != null)
            {
                window.DialogResult = e.NewValue as bool?;
            }
        }
        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }
    }
}
