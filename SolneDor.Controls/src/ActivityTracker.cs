using System;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// The time of the user's last input to the client (keys, mouse, touch), which the inactivity logoff reads
    /// while it runs. A long task the user waits for (an export to the client) sets FakeActivity, and the user
    /// then counts as active.
    /// </summary>
    public static class ActivityTracker
    {
        private static DateTime _lastActivity = DateTime.Now;
        private static bool _running;

        public static bool FakeActivity { get; set; }

        public static DateTime LastActivity => FakeActivity ? DateTime.Now : _lastActivity;

        /// <summary>
        /// While running, the input of the application's thread is followed.
        /// </summary>
        public static bool Running
        {
            get => _running;
            set
            {
                if (_running == value)
                {
                    return;
                }
                _running = value;
                _lastActivity = DateTime.Now;
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    if (value)
                        InputManager.Current.PreProcessInput += OnPreProcessInput;
                    else
                        InputManager.Current.PreProcessInput -= OnPreProcessInput;
                });
            }
        }

        private static void OnPreProcessInput(object sender, PreProcessInputEventArgs e)
        {
            if (e.StagingItem.Input is KeyboardEventArgs || e.StagingItem.Input is MouseEventArgs || e.StagingItem.Input is TouchEventArgs)
            {
                _lastActivity = DateTime.Now;
            }
        }
    }
}
