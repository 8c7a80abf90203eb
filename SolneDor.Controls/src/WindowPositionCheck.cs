using System;
using System.Windows;
using Microsoft.Win32;

namespace SolneDor.Controls
{
    /// <summary>
    /// Keeps windows on the screens there are: a window placed beyond them (a stored position from a
    /// monitor that is gone) is moved into the primary work area, and while started, every open
    /// window is checked again when the display settings change.
    /// </summary>
    public static class WindowPositionCheck
    {
        public static void Start()
        {
            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
        }

        public static void End()
        {
            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
        }

        /// <summary>True when the primary screen shows 16 bits per pixel.</summary>
        public static bool CheckFor16BitMode()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel == 16;
        }

        public static void EnsureWindowIsOnScreen(Window window)
        {
            if (window == null || double.IsNaN(window.Left) || double.IsNaN(window.Top))
                return;
            var screens = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                                   SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            var bounds = new Rect(window.Left, window.Top, Math.Max(window.ActualWidth, 0), Math.Max(window.ActualHeight, 0));
            if (screens.Contains(bounds))
                return;
            var workArea = SystemParameters.WorkArea;
            window.Left = Math.Max(workArea.Left, Math.Min(window.Left, workArea.Right - bounds.Width));
            window.Top = Math.Max(workArea.Top, Math.Min(window.Top, workArea.Bottom - bounds.Height));
        }

        private static void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            var application = Application.Current;
            application?.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (Window window in application.Windows)
                    EnsureWindowIsOnScreen(window);
            }));
        }
    }
}
