using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// Reads a key event as the keyboard shortcuts and button hot keys compare it: the key itself
    /// (also when Alt turns it into a system key) and the Control, Alt and Shift modifiers.
    /// </summary>
    public static class KeyboardHelper
    {
        public static Key GetKey(KeyEventArgs args)
        {
            return args.Key == Key.System ? args.SystemKey : args.Key;
        }

        public static bool IsControlKeyDown()
        {
            return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        }

        public static bool IsAltKeyDown()
        {
            return (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
        }

        public static bool IsShiftKeyDown()
        {
            return (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        }
    }
}
