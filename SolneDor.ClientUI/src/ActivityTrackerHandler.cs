/*
 * Logs the user off after a period of inactivity set in the user profiles of the connected
 * installations, warning first and then offering a new login. Connection-state and profile-change
 * events, and the ticks of a System.Timers.Timer, all lead into CheckInactivityTimeout. That
 * method moves itself onto the UI thread, picks the smallest enabled timeout across installations
 * and either rearms the timer, shows the warning dialog or disconnects. The static
 * InactivityTimer, the DisconnectInstallation flag and the Splash login window are shared between
 * these handlers. When only one installation is connected, the license GUI pause states are saved
 * into MenuCommands before the login dialog opens, and OnLoginFinished restores them from there.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ClientUI;
using SolneDor.ClientUI.ViewModels;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ClientUI
{
    public static class ActivityTrackerHandler
    {
        private static readonly ILogger Log;
        /// <summary>
        /// Null until the first check finds a timeout, so null marks the first run; it is disposed
        /// and reset to null once no profile asks for an inactivity logoff.
        /// </summary>
        private static Timer InactivityTimer;
        /// <summary>
        /// True while this class itself disconnects an installation, so the resulting Disconnected
        /// event does not start a nested check.
        /// </summary>
        private static bool DisconnectInstallation;

        /// <summary>
        /// Login window shown after a logoff, kept here so OnLoginFinished can show errors over it
        /// and close it on success.
        /// </summary>
        internal static SplashWindow Splash;

        #region Constructor

        /// <summary>
        /// Registers the handlers for connection state and profile changes.
        /// </summary>
        static ActivityTrackerHandler()
        {
            Log = LoggerFactory.GetLogger(typeof(ActivityTrackerHandler));
            DisconnectInstallation = false;

            // Only the installation that is first in the list when the class is first used gets a
            // ProfileChanged handler here; later connections attach theirs in the Connected case
            // below.
            InstallationManager.GetInstance().ConnectionStateChanged += ActivityTrackerHandler_ConnectionStateChanged;

            if (InstallationManager.GetInstance().GetInstallationIDs().Count > 0)
                InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EventAgent.ProfileChanged += EventAgent_ProfileChanged;
        }
        #endregion

        /// <summary>
        /// Starts and/or stops the inactivity timer
        /// </summary>
        public static void ActivityTrackerHandler_ConnectionStateChanged(Guid installationID, ConnectionState state)
        {
            switch (state)
            {
                case ConnectionState.Connected:
                    if (InstallationManager.GetInstance().GetInstallationIDs().Count >= 1)
                        CheckInactivityTimeout();
                    InstallationManager.GetInstance().GetInstallation(installationID).EventAgent.ProfileChanged += EventAgent_ProfileChanged;
                    break;
                case ConnectionState.Disconnected:
                    // Skipped while DisconnectInstallation is set, because CheckInactivityTimeout
                    // is then the caller of that disconnect and continues on its own afterwards.
                    if (!DisconnectInstallation && InstallationManager.GetInstance().GetInstallationIDs().Count >= 1)
                        CheckInactivityTimeout();
                    break;
            }
        }

        /// <summary>
        /// Starts or stops the timer if the current user logged in with another profile
        /// </summary>
        /// <param name="newProfile"></param>
        /// <param name="oldProfile"></param>
        public static void EventAgent_ProfileChanged(Profile newProfile, Profile oldProfile)
        {
            // A profile that is not enabled triggers no check.
            if (newProfile.Enabled)
                CheckInactivityTimeout();
        }

        /// <summary>
        /// Checks if the installation has the max time and starts the timer
        /// </summary>
        private static void OnInactivityTimerTick(object sender, EventArgs args)
        {
            CheckInactivityTimeout();
        }

        /// <summary>
        /// Handles the result of the login after an inactivity logoff
        /// </summary>
        /// <param name="result"></param>
        /// <param name="offlineMode"></param>
        private static void OnLoginFinished(MethodResult<Guid> result, bool offlineMode)
        {
            // has been called from a different thread? -> call the method one more time in the mainthread and exit
            if (!DelegateUtils.CheckAccess())
            {
                // Reruns with the same arguments on the UI thread, since the splash window and the
                // dialogs below must be touched there.
                DelegateUtils.Invoke(new Action<MethodResult<Guid>, bool>(OnLoginFinished), new object[] { result, offlineMode });
                return;
            }
            if (result.Result != Error.OK)
            {

                // These three codes show the Auth_Wrong_Description text over the splash, which is
                // not closed here, so the login window stays open.
                if ((int)(result.Result.Code) == -50404 || (int)(result.Result.Code) == -50406 || (int)(result.Result.Code) == -50405)
                {
                    VmsDialogs.ShowError(Splash, Resource1.Auth_Wrong_Description);
                }
                else if ((int)(result.Result.Code) == -33030)
                {
                    // Code -33030 quits the whole client instead of showing an error.
                    MenuCommands.QuitClientCommand.Execute(null);
                }
                else
                {
                    VmsDialogs.ShowError(Splash, result.Result.ToString(), "", result.Result);
                }
            }
            else
            {
                try
                {
                    if (Splash != null)
                    {
                        // Setting DialogResult to true makes the ShowDialog call in
                        // CheckInactivityTimeout return true, so the client is not quit there.
                        Splash.DialogResult = true;
                        Splash.Close();
                        Splash = null;
                    }
                    // Puts back the pause states that CheckInactivityTimeout saved before it
                    // paused both license notifiers.
                    LicenseCheckTimer.GetInstance().GUIPause = MenuCommands.LicenseCheckTimerGUIPause;
                    LicenseChangeNotification.GetInstance().GUIPause = MenuCommands.LicenseChangeNotificationGUIPause;
                }
                catch (Exception e)
                {
                    Log.Info("ChangeInstallationCallback(MethodResult<Guid>)", e.Message);
                }
            }
        }

        /// <summary>
        /// Checks if the logged in installations have a timeout that should start the timer.
        /// If no installation is configured with a timout, the timer will be turned off.
        /// </summary>
        public static void CheckInactivityTimeout()
        {
            // has been called from a different thread? -> call the method one more time in the mainthread and exit
            if (!DelegateUtils.CheckAccess())
            {
                // Timer ticks arrive on a worker thread; the method reruns on the UI thread
                // because it opens windows and touches the shared timer.
                DelegateUtils.Invoke(new Action(CheckInactivityTimeout));
                return;
            }

            // int.MaxValue is the "no timeout" sentinel. A profile only counts if its timeout is
            // below the current minimum, so with equal timeouts the first installation found is
            // the one logged off.
            long minInactivityTimeout = int.MaxValue;
            Guid logoffInstallation = Guid.Empty;

            foreach (var installationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                var profile = InstallationManager.GetInstance().GetInstallation(installationID).EventAgent.GetCurrentUserProfile();
                if (profile != null && profile.InactivityLogoff && profile.InactivityTimeout < minInactivityTimeout)
                {
                    minInactivityTimeout = profile.InactivityTimeout;
                    logoffInstallation = installationID;
                }
            }

            if (minInactivityTimeout < int.MaxValue) // configured with max value, means not set
            {
                // Rows are read in order, and the first row whose limit exceeds the timeout wins.
                // A 30000 ms timeout gives warnTime 0, 120000 ms gives 30000, and 600000 ms
                // reaches the last row's 60000, which is also the default set below.
                int[] warnTimes = { 60001, 0,
                                  300001, 30000,
                                  int.MaxValue, 60000
                              }; //pairs of timeout limit and warning time before the logoff, both in ms
                int warnTime = warnTimes[warnTimes.Length - 1];
                for (int index = 0; index < warnTimes.Length / 2; index++)
                {
                    if (minInactivityTimeout < warnTimes[2 * index])
                    {
                        warnTime = warnTimes[2 * index + 1];
                        break;
                    }
                }

                if (InactivityTimer == null) // first run
                {
                    Log.Info("CheckInactivityTimeout", " Start ActivityTracker, timeout is " + (minInactivityTimeout / 60000) + "min");
                    ActivityTracker.Running = true;
                    InactivityTimer = new Timer();
                    //the event is handled in the UI thread Dispatcher
                    InactivityTimer.Elapsed += OnInactivityTimerTick;
                    // The first tick lands warnTime before the deadline, e.g. 120000 - 30000 =
                    // 90000 ms, so that check can open the warning.
                    InactivityTimer.Interval = (int)minInactivityTimeout - warnTime; /* - warn time*/
                    InactivityTimer.Start();
                }
                else // timer already started
                {
                    // Stopped before every re-evaluation; each branch below either restarts it,
                    // recurses or ends in a logoff.
                    InactivityTimer.Stop();
                    // remaining holds the milliseconds elapsed since the last activity, so
                    // minInactivityTimeout - remaining is the time still left.
                    int remaining = (int)(DateTime.Now - ActivityTracker.LastActivity).TotalMilliseconds;
                    if (minInactivityTimeout - remaining < 0) // timeout reached, fire disconnect
                    {
                        if (InstallationManager.GetInstance().GetInstallationIDs().Count > 1) //if user is logged in to multiple installations only the one who timed out is disconnected (the other installations are updated via the Disconnect event)
                        {
                            // Set around Disconnect so the Disconnected event handler does not
                            // call back into this method in mid-logoff.
                            DisconnectInstallation = true;
                            Log.Warn("CheckInactivityTimeout", " Timeout " + (minInactivityTimeout / 60000) + "min, last activity at " + ActivityTracker.LastActivity + ", user is logged off from " + InstallationManager.GetLongInstallationName(logoffInstallation));
                            InstallationManager.GetInstance().Disconnect(logoffInstallation);
                            DisconnectInstallation = false;
                            // The recursive call recomputes the minimum over the installations
                            // still listed and rearms or stops the timer.
                            CheckInactivityTimeout();
                        }
                        else // user is logged in to just one installation
                        {
                            DisconnectInstallation = true;
                            Log.Warn("CheckInactivityTimeout", " Timeout " + (minInactivityTimeout / 60000) + "min, last activity at " + ActivityTracker.LastActivity + ", user is logged off");
                            InstallationManager.GetInstance().Disconnect(logoffInstallation);
                            // The current pause states are saved in MenuCommands before both
                            // notifiers are paused, so OnLoginFinished can restore them after a
                            // successful login.
                            MenuCommands.LicenseCheckTimerGUIPause = LicenseCheckTimer.GetInstance().GUIPause;
                            LicenseCheckTimer.GetInstance().GUIPause = true;
                            MenuCommands.LicenseChangeNotificationGUIPause = LicenseChangeNotification.GetInstance().GUIPause;
                            LicenseChangeNotification.GetInstance().GUIPause = true;

                            LoginWindowViewmodel loginWindow = new LoginWindowViewmodel(ConfigurationManager.Conf)
                            {
                                EnableHostInputElement = true,
                                ChangeInstallationMode = true,
                                GetProfile = MenuCommands.ShowProfileDialog
                            };
                            Splash = new SplashWindow
                            {
                                Viewmodel = loginWindow
                            };
                            loginWindow.BeforeLogin = MenuCommands.BeforeChangeInstallation;
                            loginWindow.LoginFinished = OnLoginFinished;
                            // Blocks until OnLoginFinished sets DialogResult to true or the window
                            // is closed some other way.
                            bool? result = Splash.ShowDialog();
                            DisconnectInstallation = false;
                            // A false result, from a window closed without a successful login,
                            // quits the client; a null result is left alone.
                            if (result.HasValue && !result.Value)
                            {
                                MenuCommands.QuitClientCommand.Execute(null);
                            }
                        }
                    }
                    else if (minInactivityTimeout - remaining < warnTime)
                    {
                        Log.Warn("CheckInactivityTimeout", " Timeout " + (minInactivityTimeout / 60000) + "min, last activity at " + ActivityTracker.LastActivity + ", show warning dialog");
                        //Timeout reached, but not exceeded, show warning dialog
                        InactivityWindow inactivityWindow = new InactivityWindow();
                        // Example: with a 120000 ms timeout and 100000 ms elapsed, 20000 ms are
                        // left, which is below warnTime 30000, so the dialog is given 21000 ms.
                        int remainingInactivityTime = ((int)minInactivityTimeout) - remaining + 1000;
                        inactivityWindow.SetInactivityTimeout(remainingInactivityTime);
                        inactivityWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        VmsDialogs.ShowDialog(inactivityWindow);

                        // Re-evaluates after the dialog returns, using whatever LastActivity holds
                        // by then.
                        CheckInactivityTimeout();
                    }
                    else
                    {
                        // Wakes one second after the point warnTime before the deadline: with a
                        // 120000 ms timeout and 50000 ms elapsed, 1000 + 70000 - 30000 = 41000 ms.
                        InactivityTimer.Interval = 1000 + ((int)minInactivityTimeout - remaining) - warnTime;
                        InactivityTimer.Start();
                    }
                }
            }
            else
            {
                if (InactivityTimer != null)
                {
                    // No profile asks for an inactivity logoff any more, so the timer is released
                    // and the next check that finds a timeout creates a new one as a first run.
                    InactivityTimer.Dispose();
                    InactivityTimer = null;
                }
                ActivityTracker.Running = false;
            }

        }
    }
}
