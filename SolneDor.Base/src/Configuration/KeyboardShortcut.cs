/*
 * Binds a WPF Key with optional Control and Alt modifiers to an action; enabled by default, with
 * action Undefined until set.
 */
using System.Windows.Input;

namespace SolneDor.Base.Configuration
{
    public class KeyboardShortcut
    {
        #region Public Members

        public bool Enabled { get; set; } = true;

		public Key HotKey { get; set; }

		public bool HotKeyModifierControl { get; set; }

		public bool HotKeyModifierAlt { get; set; }

		public KeyboardShortcutAction Action { get; set; } = KeyboardShortcutAction.Undefined;

        #endregion Public Members
	}
}
