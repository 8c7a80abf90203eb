/*
 * Fills a shortcut list with default key bindings for control-bar, fullscreen, push-to-talk and
 * Click2Track actions. GenerateDefaultShortcuts runs four helpers that each append a shortcut only
 * when none exists for that action, so bindings already present are kept and calling it again adds
 * no duplicates. The list is changed in place, and new entries are appended in the order the
 * helpers run.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace SolneDor.Base.Configuration
{
    public class DefaultKeyboardShortcutGenerator
    {
        /// <summary>
        /// An empty list receives all eight defaults; a list already holding every action receives
        /// none.
        /// </summary>
        public void GenerateDefaultShortcuts(List<KeyboardShortcut> keyboardShortcuts)
        {
            GenerateShortcutToToggleControl(keyboardShortcuts);
            GenerateShortcutToExpandShrinkControl(keyboardShortcuts);
            GenerateShortcutToAllControlAndFullscreen(keyboardShortcuts);
            GenerateShortcutToPushToTalkAndClick2Track(keyboardShortcuts);
        }

        private static void GenerateShortcutToToggleControl(List<KeyboardShortcut> keyboardShortcuts)
        {
            // The check compares only the action, so an existing entry for it keeps its own key
            // even if that differs from the default.
            if (!keyboardShortcuts.Exists(a => a.Action == KeyboardShortcutAction.ToggleBottomControlBar))
            {
                // Defaults here are Ctrl+6 and Ctrl+7 on the main-keyboard digit keys (WPF Key.D6
                // and Key.D7).
                keyboardShortcuts.Add(
                    CreateKeyboardShortcut(KeyboardShortcutAction.ToggleBottomControlBar, true, false, Key.D6));
            }

            if (!keyboardShortcuts.Exists(a => a.Action == KeyboardShortcutAction.ToggleRightControlBar))
            {
                keyboardShortcuts.Add(
                    CreateKeyboardShortcut(KeyboardShortcutAction.ToggleRightControlBar, true, false, Key.D7));
            }
        }

        private static void GenerateShortcutToExpandShrinkControl(List<KeyboardShortcut> keyboardShortcuts)
        {
            if (!keyboardShortcuts.Exists(a => a.Action == KeyboardShortcutAction.ExpandShrinkRightUpperControlBar))
            {
                // Ctrl+8 and Ctrl+9 expand or shrink the upper and lower right bars.
                keyboardShortcuts.Add(CreateKeyboardShortcut(KeyboardShortcutAction.ExpandShrinkRightUpperControlBar, true,
                    false, Key.D8));
            }

            if (!keyboardShortcuts.Exists(a => a.Action == KeyboardShortcutAction.ExpandShrinkRightBottomControlBar))
            {
                keyboardShortcuts.Add(CreateKeyboardShortcut(KeyboardShortcutAction.ExpandShrinkRightBottomControlBar,
                    true, false, Key.D9));
            }
        }

        private static void GenerateShortcutToAllControlAndFullscreen(List<KeyboardShortcut> keyboardShortcuts)
        {
            if (!keyboardShortcuts.Exists(a => a.Action == KeyboardShortcutAction.ToggleAllControlBars))
            {
                // Escape and F10 are bound with no modifier, unlike the other defaults.
                keyboardShortcuts.Add(
                    CreateKeyboardShortcut(KeyboardShortcutAction.ToggleAllControlBars, false, false, Key.Escape));
            }

            if (!keyboardShortcuts.Exists(a => a.Action == KeyboardShortcutAction.Fullscreen))
            {
                keyboardShortcuts.Add(
                    CreateKeyboardShortcut(KeyboardShortcutAction.Fullscreen, false, false, Key.F10));
            }
        }

        private static void GenerateShortcutToPushToTalkAndClick2Track(List<KeyboardShortcut> keyboardShortcuts)
        {
            if (!keyboardShortcuts.Exists(a => a.Action == KeyboardShortcutAction.PushToTalk))
            {
                // Ctrl+A for push-to-talk and Ctrl+T for Click2Track.
                keyboardShortcuts.Add(CreateKeyboardShortcut(KeyboardShortcutAction.PushToTalk, true, false, Key.A));
            }

            if (!keyboardShortcuts.Exists(a => a.Action == KeyboardShortcutAction.ToggleClick2Track))
            {
                keyboardShortcuts.Add(CreateKeyboardShortcut(KeyboardShortcutAction.ToggleClick2Track, true, false, Key.T));
            }
        }

        /// <summary>
        /// Builds one shortcut; every default passes false for Alt, so no default requires Alt.
        /// </summary>
        private static KeyboardShortcut CreateKeyboardShortcut(KeyboardShortcutAction kBoardAction,
            bool keyModifierCtl, bool keyModifierAlt, Key key)
        {
            return new KeyboardShortcut
            {
                Action = kBoardAction,
                HotKeyModifierControl = keyModifierCtl,
                HotKeyModifierAlt = keyModifierAlt,
                HotKey = key
            };
        }
    }
}
