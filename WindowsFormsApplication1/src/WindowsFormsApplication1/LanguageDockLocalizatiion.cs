/*
 * Supplies the text of the docking control's context menu items and tab strip buttons, looked up
 * by string id. Some entries go through MainForm.lang.GetString, with the English text as the key,
 * so they follow the application language; the others are fixed English strings.
 */
using Telerik.WinControls.UI.Localization;

namespace WindowsFormsApplication1
{
    public class LanguageDockLocalizatiion : RadDockLocalizationProvider
    {
        /// <summary>
        /// The translated cases pass their exact English phrase as the lookup key, so the language
        /// resource must hold entries under those same phrases.
        /// </summary>
        public override string GetLocalizedString(string id)
        {
            switch (id)
            {
                case RadDockStringId.ContextMenuFloating:
                    return MainForm.lang.GetString("Floating");
                case RadDockStringId.ContextMenuDockable:
                    return "Dockable";
                case RadDockStringId.ContextMenuTabbedDocument:
                    return "Tabbed Document";
                case RadDockStringId.ContextMenuAutoHide:
                    return "Auto Hide";
                case RadDockStringId.ContextMenuHide:
                    return "Hide";
                case RadDockStringId.ContextMenuClose:
                    return MainForm.lang.GetString("Close");
                case RadDockStringId.ContextMenuCloseAll:
                    return MainForm.lang.GetString("Close All");
                case RadDockStringId.ContextMenuCloseAllButThis:
                    return MainForm.lang.GetString("Close All But This");
                case RadDockStringId.ContextMenuMoveToPreviousTabGroup:
                    return MainForm.lang.GetString("Move to Previous Tab Group");
                case RadDockStringId.ContextMenuMoveToNextTabGroup:
                    return MainForm.lang.GetString("Move to Next Tab Group");
                case RadDockStringId.ContextMenuNewHorizontalTabGroup:
                    return MainForm.lang.GetString("New Horizontal Tab Group");
                case RadDockStringId.ContextMenuNewVerticalTabGroup:
                    return MainForm.lang.GetString("New Vertical Tab Group");

                case RadDockStringId.ToolTabStripCloseButton:
                    return MainForm.lang.GetString("Close Window");
                case RadDockStringId.ToolTabStripDockStateButton:
                    return "Window State";
                // The unpin button and the auto-hide menu item share the untranslated text Auto
                // Hide.
                case RadDockStringId.ToolTabStripUnpinButton:
                    return "Auto Hide";
                case RadDockStringId.ToolTabStripPinButton:
                    return "Docked";

                case RadDockStringId.DocumentTabStripCloseButton:
                    return MainForm.lang.GetString("Close Document");
                case RadDockStringId.DocumentTabStripListButton:
                    return MainForm.lang.GetString("Active Documents");
                // Any id not handled above gets an empty string, so the control shows blank text
                // for it.
                default:
                    return string.Empty;
            }
        }
    }
}
