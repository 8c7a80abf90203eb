/*
 * Translates between the application's own dialog result and button enums and the WPF
 * MessageBoxResult and MessageBoxButton enums, both ways for results and one way for buttons. The
 * three static methods keep no state and share nothing, so they can be called in any order.
 */
using System.Windows;

namespace SolneDor.Base
{
    public class VmsDialogConverter
    {
        public static VmsDialogResult FromMessageBoxResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.OK:
                    return VmsDialogResult.OK;
                case MessageBoxResult.Cancel:
                    return VmsDialogResult.Cancel;
                case MessageBoxResult.No:
                    return VmsDialogResult.No;
                case MessageBoxResult.Yes:
                    return VmsDialogResult.Yes;
                case MessageBoxResult.None:
                    return VmsDialogResult.None;
                // Any MessageBoxResult not matched above maps to Unknown rather than throwing.
                default:
                    return VmsDialogResult.Unknown;
            }
        }

        public static MessageBoxResult ToMessageBoxResult(VmsDialogResult result)
        {
            switch (result)
            {
                case VmsDialogResult.OK:
                    return MessageBoxResult.OK;
                case VmsDialogResult.Cancel:
                    return MessageBoxResult.Cancel;
                case VmsDialogResult.None:
                    return MessageBoxResult.None;
                case VmsDialogResult.Yes:
                    return MessageBoxResult.Yes;
                case VmsDialogResult.No:
                    return MessageBoxResult.No;
                // Values without a matching case, Unknown among them, fall back to None, so
                // Unknown does not survive a round trip: Unknown becomes None, which converts back
                // as None.
                default:
                    return MessageBoxResult.None;
            }
        }

        public static MessageBoxButton ToMessageBoxButtons(VmsDialogButtons buttons)
        {
            switch (buttons)
            {
                case VmsDialogButtons.OK:
                    return MessageBoxButton.OK;
                case VmsDialogButtons.OkCancel:
                    return MessageBoxButton.OKCancel;
                case VmsDialogButtons.YesNo:
                    return MessageBoxButton.YesNo;
                case VmsDialogButtons.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
                // Unlisted button sets fall back to OKCancel, giving the user a cancel option.
                default:
                    return MessageBoxButton.OKCancel;
            }
        }
    }
}
