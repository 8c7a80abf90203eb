/*
 * A text box that records a keyboard shortcut: a main key plus optional Ctrl and Alt. It stores
 * them in three dependency properties and shows them as readable text. Key presses are intercepted
 * and never typed. Each non-modifier key rewrites the text through GetShortcutAsText, which also
 * sets the properties. Backspace clears everything. The property wrappers marshal access from
 * other threads to the control's dispatcher. ToAscii turns a key into a single uppercase character
 * through the Win32 ToAscii call, and falls back to the Key name.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.TextResources;

#endregion Using Directives

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for HotKeyTextbox.xaml
    /// </summary>
    public partial class HotKeyTextbox : TextBox
    {
        /// <summary>
        /// Defaults to Key.None. The two modifier properties have no explicit default, so they
        /// start as false.
        /// </summary>
        public static readonly DependencyProperty HotKeyCodeProperty = DependencyProperty.Register("HotKeyCode",
            typeof (Key), typeof(HotKeyTextbox), new UIPropertyMetadata(Key.None));
        public static readonly DependencyProperty HotKeyModifierAltProperty =
            DependencyProperty.Register("HotKeyModifierAlt", typeof (bool), typeof(HotKeyTextbox));
        public static readonly DependencyProperty HotKeyModifierStrgProperty =
            DependencyProperty.Register("HotKeyModifierStrg", typeof (bool), typeof(HotKeyTextbox));

        public Key HotKeyCode
        {
            get
            {
                // A read from another thread blocks until the UI thread returns the value.
                if (!CheckAccess())
                    return Dispatcher.Invoke(() => HotKeyCode);

                return (Key)GetValue(HotKeyCodeProperty);
            }
            set
            {
                // A write from another thread is queued and returns at once. A read made right
                // after it can still see the old value.
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(()=>HotKeyCode = value));
                    return;
                }
                SetValue(HotKeyCodeProperty, value);
            }
        }

        public bool HotKeyModifierAlt
        {
            get
            {
                if (!CheckAccess())
                    return Dispatcher.Invoke(() => HotKeyModifierAlt);

                return (bool)GetValue(HotKeyModifierAltProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => HotKeyModifierAlt = value));
                    return;
                }

                SetValue(HotKeyModifierAltProperty, value);
            }
        }

        public bool HotKeyModifierStrg
        {
            get
            {
                if (!CheckAccess())
                    return Dispatcher.Invoke(() => HotKeyModifierStrg);

                return (bool)GetValue(HotKeyModifierStrgProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => HotKeyModifierStrg = value));
                    return;
                }

                SetValue(HotKeyModifierStrgProperty, value);
            }
        }

        public HotKeyTextbox()
        {
            InitializeComponent();
        }

        [DllImport("user32.dll")]
        private static extern int ToAscii(uint uVirtKey, uint uScanCode, byte[] lpKeyState,
            [Out] StringBuilder lpChar, uint flags);

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key as handled stops normal typing, so Text only ever holds the
            // formatted shortcut.
            e.Handled = true;

            if (e.Key == Key.Back)
            {
                HotKeyModifierStrg = false;
                HotKeyModifierAlt = false;
                HotKeyCode = Key.None;
                Text = String.Empty;
                return;
            }

            // Alt combinations arrive as Key.System, with the real key in SystemKey. Without this
            // step, Alt+F would be recorded as "System".
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            // A lone modifier press is ignored. The text keeps its previous value until a main key
            // arrives.
            if (key == Key.LeftShift || key == Key.RightShift
                ||
                key == Key.LeftCtrl || key == Key.RightCtrl
                ||
                key == Key.LeftAlt || key == Key.RightAlt
                ||
                key == Key.LWin || key == Key.RWin)
            {
                return;
            }
            // Only Ctrl and Alt are read from the current modifiers. Shift and Windows are never
            // stored. For example, Ctrl+Alt+A produces "(Ctrl) + (Alt) + A", using the localized
            // key names.
            Text = GetShortcutAsText((Keyboard.Modifiers & ModifierKeys.Control) != 0,
                (Keyboard.Modifiers & ModifierKeys.Alt) != 0,
                key);
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Rebuilds the display from the bound properties. Writing the same values back through
            // GetShortcutAsText leaves them unchanged.
            Text = GetShortcutAsText(HotKeyModifierStrg, HotKeyModifierAlt, HotKeyCode);
        }

        /// <summary>
        /// Besides returning the text, this sets all three properties, so a keystroke updates any
        /// bindings.
        /// </summary>
        private string GetShortcutAsText(bool ctrl, bool alt, Key key)
        {
            StringBuilder combination = new StringBuilder();

            if (ctrl)
            {
                combination.Append("(" + Resource1.Key_Ctrl + ") + ");
                HotKeyModifierStrg = true;
            }
            else
            {
                HotKeyModifierStrg = false;
            }
            if (alt)
            {
                combination.Append("(" + Resource1.Key_Alt + ") + ");
                HotKeyModifierAlt = true;
            }
            else
            {
                HotKeyModifierAlt = false;
            }
            HotKeyCode = key;
            combination.Append(ToAscii(key));
            return combination.ToString();
        }

        /// <summary>
        /// Passes a zeroed 256-byte keyboard state, so no modifier counts as pressed. Key.A
        /// therefore yields 'a', which is uppercased to "A".
        /// </summary>
        public static string ToAscii(Key key)
        {
            int ascii = KeyInterop.VirtualKeyFromKey(key);
            StringBuilder sb = new StringBuilder(2);
            int result;

            try
            {
                result = ToAscii((uint) ascii, 0, new byte[256], sb, 0);
            }
            catch
            {
                // A failed native call is treated like a key that produces no character.
                result = -1;
            }
            string text;

            // Only a result of exactly one character is used. Keys such as F5 return 0 and fall
            // back to the enum name "F5".
            if (result == 1 && sb.Length > 0)
            {
                text = sb[0].ToString().ToUpperInvariant();
            }
            else
            {
                text = key.ToString();
            }
            return text;
        }
    }
}
