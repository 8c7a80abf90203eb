using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// The modifier keys held now, and the key of a key event with Alt held (which WPF reports as the system key).
    /// </summary>
    public static class KeyboardHelper
    {
        public static bool IsControlKeyDown() => (Keyboard.Modifiers & ModifierKeys.Control) != 0;

        public static bool IsAltKeyDown() => (Keyboard.Modifiers & ModifierKeys.Alt) != 0;

        public static bool IsShiftKeyDown() => (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

        public static Key GetKey(KeyEventArgs args) => args.Key == Key.System ? args.SystemKey : args.Key;
    }
}
