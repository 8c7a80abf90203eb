/*
 * Attached properties that make a ComboBox open its drop-down when it gets focus, on mouse-up or
 * on key-up. Setting any of the three runs its change callback, which hooks or unhooks the
 * matching event on the ComboBox, and all three events lead to the shared Expand handler. Expand
 * opens the drop-down directly for focus and mouse events, but for key events only when the
 * released key is not in NotAllowedKeys. On elements that are not ComboBoxes the values are stored
 * but no event is hooked.
 */
namespace SolneDor.Controls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class ComboBoxAttachedProperty
    {
        /// <summary>
        /// The default is false, so a ComboBox gets no handler until this is set to true.
        /// </summary>
        public static readonly DependencyProperty ExpandOnFocusProperty =
            DependencyProperty.RegisterAttached(
                "ExpandOnFocus", typeof(bool), typeof(ComboBoxAttachedProperty),
                new PropertyMetadata(false, OnExpandOnFocusChange));

        public static readonly DependencyProperty ExpandOnClickProperty =
            DependencyProperty.RegisterAttached(
                "ExpandOnClick", typeof(bool), typeof(ComboBoxAttachedProperty),
                new PropertyMetadata(false, OnExpandOnClickChange));

        public static readonly DependencyProperty ExpandOnKeyPressProperty =
            DependencyProperty.RegisterAttached(
                "ExpandOnKeyPress", typeof(bool), typeof(ComboBoxAttachedProperty),
                new PropertyMetadata(false, OnExpandOnKeyPressChange));

        /// <summary>
        /// Keys and modifiers that shouldn't trigger the combobox dropdown.
        /// E.g. opening a save-dialog via CTRG+S should not open the dropdown, but changing focus via Tab should do.
        /// </summary>
        private static List<Key> NotAllowedKeys =
        new List<Key>()
        {
            Key.Escape,
            Key.F1,
            Key.F2,
            Key.F3,
            Key.F4,
            Key.F5,
            Key.F6,
            Key.F7,
            Key.F8,
            Key.F9,
            Key.F10,
            Key.F11,
            Key.F12,
            Key.F13,
            Key.F14,
            Key.F15,
            Key.F16,
            Key.F17,
            Key.F18,
            Key.F19,
            Key.F20,
            Key.F21,
            Key.F22,
            Key.F23,
            Key.F24,
            Key.Scroll,
            Key.Print,
            Key.Snapshot,
            Key.PrintScreen,
            Key.Sleep,
            Key.Play,
            Key.Pause,
            Key.NumLock,
            Key.MediaPlayPause,
            Key.MediaStop,
            Key.MediaPreviousTrack,
            Key.MediaNextTrack,
            Key.Insert,
            Key.Delete,
            Key.Back,
            Key.Enter,
            Key.Return,
            Key.Tab,
            Key.LeftCtrl,
            Key.RightCtrl,
            Key.LeftAlt,
            Key.RightAlt,
            Key.LeftShift,
            Key.RightShift,
            Key.CapsLock,
            Key.Capital,
            Key.LWin,
            Key.RWin
        };

        /// <summary>
        /// This getter and setter pair follows the naming pattern that XAML needs to set
        /// ComboBoxAttachedProperty.ExpandOnFocus.
        /// </summary>
        public static bool GetExpandOnFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(ExpandOnFocusProperty);
        }

        public static void SetExpandOnFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(ExpandOnFocusProperty, value);
        }

        private static void OnExpandOnFocusChange(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is ComboBox comboBox))
            {
                return;
            }

            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;

            // Removing before adding keeps at most one Expand subscription per ComboBox and leaves
            // none when the new value is false. Removing a handler that was never added does
            // nothing.
            comboBox.GotFocus -= Expand;

            if (newValue)
            {
                comboBox.GotFocus += Expand;
            }
        }

        public static bool GetExpandOnClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(ExpandOnClickProperty);
        }

        public static void SetExpandOnClick(DependencyObject obj, bool value)
        {
            obj.SetValue(ExpandOnClickProperty, value);
        }

        private static void OnExpandOnClickChange(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is ComboBox comboBox))
            {
                return;
            }

            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;

            // This uses the same remove-then-add pattern as OnExpandOnFocusChange, here for
            // MouseUp.
            comboBox.MouseUp -= Expand;

            if (newValue)
            {
                comboBox.MouseUp += Expand;
            }
        }

        public static bool GetExpandOnKeyPress(DependencyObject obj)
        {
            return (bool)obj.GetValue(ExpandOnKeyPressProperty);
        }

        public static void SetExpandOnKeyPress(DependencyObject obj, bool value)
        {
            obj.SetValue(ExpandOnKeyPressProperty, value);
        }

        private static void OnExpandOnKeyPressChange(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is ComboBox comboBox))
            {
                return;
            }

            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;

            // The same pattern for KeyUp, so the filter in Expand checks the key being released.
            comboBox.KeyUp -= Expand;

            if (newValue)
            {
                comboBox.KeyUp += Expand;
            }
        }

        /// <summary>
        /// All three events share this handler, and the type of the event args tells which kind of
        /// event fired.
        /// </summary>
        private static void Expand(object obj, RoutedEventArgs e)
        {
            if (!(obj is ComboBox comboBox))
            {
                return;
            }

            // GotFocus and MouseUp args are not KeyEventArgs, so those events always open the
            // drop-down.
            if (!(e is KeyEventArgs eventArgs))
            {
                comboBox.IsDropDownOpen = true;
            }
            else
            {
                // For example, releasing A opens the drop-down, while releasing Escape or an F key
                // leaves it closed.
                if (!NotAllowedKeys.Contains(eventArgs.Key)) //key combos will present as a single Key
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
        }
    }
}
