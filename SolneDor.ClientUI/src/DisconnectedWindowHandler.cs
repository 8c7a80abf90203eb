/*
 * Shows a modal disconnected dialog when an installation drops while only one installation exists,
 * keeps the dialog's countdown and attempt count current, and closes it when that installation
 * reports CONNECTED again. Init subscribes to InstallationManager connection events and creates a
 * 200 ms timer. A DISCONNECTED event opens the window, starts the timer and subscribes to the
 * installation's ReconnectHandler property changes. Timer ticks and property changes then refresh
 * the view model after moving onto the dispatcher thread. One installation ID, view, view model
 * and reconnect handler are tracked at a time, and a dialog that ends with a false result runs the
 * quit command.
 */
using System;
using System.ComponentModel;
using System.Timers;

using GalaSoft.MvvmLight.Command;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ClientUI;
using SolneDor.ClientUI.ViewModels;
using SolneDor.Controls;
using SolneDor.TextResources;
using ReconnectHandling = SolneDor.BusinessLogic.ReconnectHandler;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Deriving from DispatcherObject ties Dispatcher to the thread that constructs the handler,
    /// and that is where timer and property callbacks are re-invoked.
    /// </summary>
    public class DisconnectedWindowHandler : System.Windows.Threading.DispatcherObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DisconnectedWindowHandler));

        private DisconnectedWindow _view;
        private DisconnectedWindowViewModel _viewModel;
        private Guid _installationID;
        private ReconnectHandling _reconnectHandler;
        /// <summary>
        /// Created only by Init, so StartTimer and StopTimer do nothing before Init runs; it ticks
        /// between a handled disconnect and the matching reconnect.
        /// </summary>
        private Timer _timer;

        public void Init()
        {
            // Init must run before any disconnect can be handled; the timer is created here but
            // not started.
            InstallationManager.GetInstance().ConnectionStateChanged += OnConnectionStateChanged;
            _timer = new Timer(200);
            _timer.Elapsed += OnTimerElapsed;
        }

        private void OnConnectionStateChanged(Guid installationID, ConnectionState state)
        {
            // When DelegateUtils.CheckAccess is false, the method re-invokes itself through
            // DelegateUtils with the same arguments and returns, so the body below runs only where
            // CheckAccess is true.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, ConnectionState>(OnConnectionStateChanged), new object[] { installationID, state });
                return;
            }

            // This is tested before the installation count, so the tracked installation
            // reconnecting still closes the dialog when several installations exist. Setting
            // DialogResult to true makes the pending result below true, so the quit command is
            // skipped.
            if (installationID == _installationID && state == ConnectionState.CONNECTED)
            {
                if (_view != null)
                {
                    _view.DialogResult = true;
                    _view.Close();
                }
                StopTimer();
                _viewModel = null;
                _view = null;
            }
            else if (InstallationManager.GetInstance().GetInstallationIDs().Count > 1)
            {
                // With more than one installation, every other event, disconnects included, is
                // ignored and no dialog opens.
                return;
            }
            else if (state == ConnectionState.DISCONNECTED)
            {
                if (_view != null)
                {
                    // An open dialog means a disconnect is already on screen, so a repeated
                    // DISCONNECTED does nothing.
                    return;
                }

                if (_reconnectHandler != null)
                {
                    // Detaching from the previous handler stops an earlier installation's
                    // reconnect events from driving the new dialog.
                    _reconnectHandler.PropertyChanged -= OnPropertyChanged;
                }
                // The ID is stored before the lookup, so even when the installation is missing and
                // nothing opens, a later CONNECTED for it takes the first branch.
                _installationID = installationID;
                var installation = InstallationManager.GetInstance().GetInstallation(installationID);
                if (installation == null)
                {
                    return;
                }
                StartTimer();

                _reconnectHandler = installation.ReconnectHandler;
                _reconnectHandler.PropertyChanged += OnPropertyChanged;

                _view = new DisconnectedWindow();
                _viewModel =
                    new DisconnectedWindowViewModel(obj =>
                    {
                        // The command calls Reconnect on whichever handler the field holds when
                        // the command runs.
                        _reconnectHandler.Reconnect();
                    })
                    {
                        DisconnectedAt = String.Format(Resource1.DisconnectMessage, DateTime.Now.ToLongTimeString()),
                        LastLogin = DateTime.Now
                    };

                // Fills the countdown and count before the window is shown, so they don't wait for
                // the first tick or property event.
                UpdateSecondsTillNextLogin();
                UpdateReconnectCount();

                _view.DataContext = _viewModel;
                _view.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                // Returns when the dialog closes; a null result leaves the client running, and
                // only an explicit false runs the quit command.
                bool? result = VmsDialogs.ShowDialog(_view);
                if (result.HasValue && result.Value == false)
                {
                    MenuCommands.QuitClientCommand.Execute(null);
                }

            }

        }

        private void StartTimer()
        {
            if (_timer != null)
            {
                _timer.Start();
            }
        }

        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so the tick is
                // re-run synchronously on the dispatcher before it touches the view model.
                Dispatcher.Invoke(new ElapsedEventHandler(OnTimerElapsed), new object[] { sender, e });
                return;
            }

            UpdateSecondsTillNextLogin();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new PropertyChangedEventHandler(OnPropertyChanged), new object[] { sender, e });
                return;
            }

            // Property names must match exactly and ordinally; other names are ignored.
            if (string.Equals("ReconnectCount", e.PropertyName, StringComparison.Ordinal))
            {
                UpdateReconnectCount();
            }
            else if (string.Equals("NextReconnect", e.PropertyName, StringComparison.Ordinal))
            {
                UpdateSecondsTillNextLogin();
            }
            else if (string.Equals("LastReconnect", e.PropertyName, StringComparison.Ordinal))
            {
                UpdateLastReconnect();
            }
        }

        private void UpdateReconnectCount()
        {
            if (_viewModel != null)
            {
                // Shows one more than the handler's count, so a ReconnectCount of 2 displays as 3.
                _viewModel.Count = _reconnectHandler.ReconnectCount + 1;
            }
        }

        private void UpdateSecondsTillNextLogin()
        {
            DateTime nextReconnect = _reconnectHandler.NextReconnect;
            // Negative remaining time is clamped to 0 and the cast truncates: a NextReconnect 4.7
            // s ahead gives 4, and one already past gives 0.
            int secondsTillNextLogin = (int)Math.Max(0, (nextReconnect - DateTime.Now).TotalSeconds);

            if (_viewModel != null)
            {
                _viewModel.SecondsTillNextLogin = secondsTillNextLogin;
            }
        }

        private void UpdateLastReconnect()
        {
            if (_viewModel != null)
            {
                // Stamps the local time at which the LastReconnect change is handled rather than
                // reading a value from the reconnect handler.
                _viewModel.LastLogin = DateTime.Now;
            }
        }
    }
}
