using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using Application = System.Windows.Application;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Keeps the client's windows on a screen: when the displays change (a monitor unplugged, a resolution lowered), each
    /// window of the client that no longer lies on any screen is moved onto the primary screen.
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

        /// <summary>
        /// True when the primary screen shows 16 bits a pixel or fewer.
        /// </summary>
        public static bool CheckFor16BitMode()
        {
            return Screen.PrimaryScreen.BitsPerPixel <= 16;
        }

        private static void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(MoveWindowsOntoScreens));
        }

        private static void MoveWindowsOntoScreens()
        {
            Rectangle primary = Screen.PrimaryScreen.WorkingArea;
            foreach (Window window in Application.Current.Windows)
            {
                var bounds = new Rectangle((int)window.Left, (int)window.Top, (int)window.ActualWidth, (int)window.ActualHeight);
                if (!Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(bounds)))
                {
                    window.Left = primary.Left;
                    window.Top = primary.Top;
                }
            }
        }
    }
}
