// Stand-in for the Extended WPF Toolkit's auto-select text box (Xceed.Wpf.Toolkit.AutoSelectTextBox): a WPF text box that,
// with AutoSelectBehavior OnFocus, selects all its text when it gets the keyboard focus, by key or by click.
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    public enum AutoSelectBehavior
    {
        Never,
        OnFocus,
    }

    public class AutoSelectTextBox : TextBox
    {
        public AutoSelectBehavior AutoSelectBehavior { get; set; }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (AutoSelectBehavior == AutoSelectBehavior.OnFocus)
            {
                SelectAll();
            }
        }

        // A click that brings the focus would otherwise place the caret and drop the selection.
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (AutoSelectBehavior == AutoSelectBehavior.OnFocus && !IsKeyboardFocusWithin)
            {
                Focus();
                e.Handled = true;
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
}
