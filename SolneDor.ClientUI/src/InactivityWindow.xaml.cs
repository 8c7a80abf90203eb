/*
 * Shows an inactivity notice with the time at which it will disappear, and closes it after the
 * timeout or when the user presses OK or the close button. SetInactivityTimeout fills in the
 * message and starts the timer. Each of those paths goes through CloseWindow, which stops and
 * disposes the timer and then sets a true dialog result.
 */
using System;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SolneDor.TextResources;

namespace SolneDor.ClientUI
{
    public partial class InactivityWindow : Window
    {
        private Timer _inactivityTimer;

        public InactivityWindow()
        {
            InitializeComponent();
            // Created with no interval and not started; SetInactivityTimeout supplies both.
            _inactivityTimer = new Timer();
            _inactivityTimer.Elapsed += TimerElapsed;
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // Polls the global left-button state instead of the event's button, and only then
            // switches the cursor and starts the move.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
                this.DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }

        internal void SetInactivityTimeout(int timeout)
        {
            StringBuilder message = new StringBuilder();
            // The timeout is in milliseconds but is shown at whole-second precision: 90500 becomes
            // 90 seconds through integer division, while the timer below waits the full 90500 ms.
            message.AppendFormat(Resource1.InactivityMessage_1, (DateTime.Now + new TimeSpan(0, 0, timeout / 1000)).ToLongTimeString());
            message.AppendLine(string.Empty);
            message.AppendLine(string.Empty);
            message.Append(Resource1.InactivityMessage_2);
            this.label1.Content = message.ToString();

            _inactivityTimer.Interval = timeout;
            _inactivityTimer.Start();
        }

        private void TimerElapsed(object sender, EventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Elapsed arrives on a thread-pool thread, so the close is re-run on the window's
                // dispatcher.
                Dispatcher.Invoke(new Action<object, EventArgs>(TimerElapsed), new object[] { sender, e });
                return;
            }

            CloseWindow();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void CloseWindow()
        {
            _inactivityTimer.Stop();
            _inactivityTimer.Dispose();

            DialogResult = true;
            Close();
        }
    }
}
