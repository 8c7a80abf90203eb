/*
 * Starts the client, runs one login or a chain of logins, opens the main window, and shuts the
 * client down in order. AppStartup loads the configuration, applies colours and culture, and shows
 * the splash window with the login view model as its DataContext. Login results come back through
 * OnLoginFinished, which shows error-specific dialogs and then either retries the current entry or
 * moves on through NextMultiInstallationLogin. The last step of that chain builds the view models
 * and main window, then closes the splash. Closing the main window may ask for a password or
 * confirmation before it saves the configuration, closes layers and windows, and arms a
 * five-second forced shutdown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using SolneDor.AdvancedMapBase;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Base.Statistics;
using SolneDor.ClientUI.ViewModels;
using SolneDor.Controls;
using SolneDor.Controls.Archive;
using SolneDor.ConfigurationUI;
using SolneDor.Media;
using SolneDor.Media.DirectShowRenderer;
using Xceed.Wpf.Toolkit;
using Application = System.Windows.Application;
using SolneDor.Base.Configuration;
using SolneDor.ImageResources;
using SolneDor.BusinessLogic.HeavyweightEntities;
using DevExpressThemeManager = DevExpress.Xpf.Core.ApplicationThemeHelper;
using SolneDor.TextResources;
using Configuration = SolneDor.Base.Configuration.Configuration;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// Entries flagged for multi-installation auto-connect. The list is filled once in
        /// AppStartup, and only when two or more entries carry the flag.
        /// </summary>
        private readonly List<LoginEntryViewModel> _multiInstallationEntries = new List<LoginEntryViewModel>();
        /// <summary>
        /// Zero-based position in the login chain, with -1 when no chain is running. The view model
        /// shows it plus one, so index 0 displays as 1 of N.
        /// </summary>
        private int _currentMultiInstallationLoginIndex = -1;
        /// <summary>
        /// Set only when two or more entries are flagged. It decides whether OnLoginFinished offers
        /// a retry and whether NextMultiInstallationLogin steps to the next entry or opens the main
        /// window at once.
        /// </summary>
        private bool _isMultiInstallationLogin;
        /// <summary>
        /// Serves as the splash window's DataContext. Its ChangePassword, GetProfile and
        /// LoginFinished delegates call back into this class.
        /// </summary>
        private LoginWindowViewmodel _loginWindowViewModel;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(App));
        /// <summary>
        /// Keyed to the MenuCommands type; the license-upload path in OnLoginFinished writes its
        /// errors here.
        /// </summary>
        private static ILogger log = LoggerFactory.GetLogger(typeof(MenuCommands));
        /// <summary>
        /// Used when conf.UseDefaultFontColors is set: writes fixed colours into the shared brush
        /// resources. Each key must resolve to an unfrozen SolidColorBrush; a missing key yields a
        /// null cast, and the following .Color access throws. Where a key is assigned more than
        /// once, the last assignment stays.
        /// </summary>
        public void RestoreColorFunction()
        {
            ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundB")).Color = (Color)ColorConverter.ConvertFromString("#ffcccccc");
            ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundB")).Color = (Color)ColorConverter.ConvertFromString("#ffCCCCCC");
            ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundA")).Color = (Color)ColorConverter.ConvertFromString("#ff191919");
            ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundA")).Color = (Color)ColorConverter.ConvertFromString("#ff191919");
            ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundC")).Color = (Color)ColorConverter.ConvertFromString("#ffffffff");
            ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundA")).Color = (Color)ColorConverter.ConvertFromString("#ff191919");
            ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundC")).Color = (Color)ColorConverter.ConvertFromString("#ffffffff");
            ((SolidColorBrush)Application.Current.TryFindResource("customcolor4")).Color = (Color)ColorConverter.ConvertFromString("#80000000");
        }
        /// <summary>
        /// Applies each configured colour string that ColorConverter turns into a Color; the
        /// pattern match skips any result that is not a Color. Several brushes are written twice,
        /// so the later value wins when it parses. For example, ContrastForegroundB takes Color1
        /// and then Color15, keeping Color1 only if Color15 is not a colour.
        /// </summary>
        public void SetColorFunction(SolneDor.Base.Configuration.Configuration conf)
        {
            // Makes the passed configuration current, so a call with a different configuration
            // also replaces what every later ConfigurationManager.Conf read sees.
            ConfigurationManager.Conf = conf;
            if (ColorConverter.ConvertFromString(conf.Color1) is Color color1)
                ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundB")).Color = color1;
            if (ColorConverter.ConvertFromString(conf.Color2) is Color color2)
                ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundA")).Color = color2;
            if (ColorConverter.ConvertFromString(conf.Color3) is Color color3)
                ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundC")).Color = color3;
            if (ColorConverter.ConvertFromString(conf.Color9) is Color color9)
                ((SolidColorBrush)Application.Current.TryFindResource("customcolor4")).Color = color9;
            if (ColorConverter.ConvertFromString(conf.Color14) is Color color14)
                ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundD")).Color = color14;
            if (ColorConverter.ConvertFromString(conf.Color15) is Color color15)
                ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundB")).Color = color15;
            if (ColorConverter.ConvertFromString(conf.Color16) is Color color16)
                ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundD")).Color = color16;
            if (ColorConverter.ConvertFromString(conf.Color17) is Color color17)
                ((SolidColorBrush)Application.Current.TryFindResource("ContrastForegroundC")).Color = color17;
            // The highlight brush takes the same Color17 string as ContrastForegroundC, so both
            // change together.
            if (ColorConverter.ConvertFromString(conf.Color17) is Color highlightColor)
                ((SolidColorBrush)Application.Current.TryFindResource("HighlightForegroundBlue")).Color = highlightColor;

        }


        /// <summary>
        /// Order matters here. Command-line arguments are parsed before HandleConfigFiles, which
        /// honours /config: and /log:. The configuration is loaded before OEM resources, colours
        /// and language. The dispatcher thread is registered before the login view model exists.
        /// The splash window becomes dialog owner before any startup question is shown.
        /// </summary>
        public void AppStartup( object sender, StartupEventArgs e )
        {
            // Both the theme and the compatibility preference are set before any window or TextBox
            // exists. The TextBox display preference can only be changed before its first use.
            DevExpressThemeManager.UseLegacyDefaultTheme = true;
            FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
                
            // Native image splash shown at once. autoClose is false, so it stays until the
            // explicit Close below, after the login window is ready.
            SplashScreen splash = new SplashScreen("Startup_Screen.jpg");
            splash.Show(false, false);
            // The "Total" startup timer is paused before the login window appears, and again while
            // the profile dialog waits in GetProfile, so time the user spends in dialogs is left
            // out.
            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "Total");
            ProductInfo.SetCurrentProduct(Product.Viewer);

            
            // create command line parser.
            CommandLineArguments.Current = CommandLineArguments.Parse();

            // Runs after CommandLineArguments.Current is set, because the config and log folders
            // can come from the command line.
            HandleConfigFiles();
            // add global exception handlers.
            UnhandledExceptionLogger.AddExceptionHandlers();

            InstallationManager.StartSystemLogging();

            // Increasing the background worker task count to speed up loading bigmaps etc.
            BoostTaskPool.IncreaseWorkerTasksCount();

            //set manager to optimize bandwidth requirements for id rendering
            BandwidthOptimizationManagerFactory.Manager = new BandwidthOptimizationManagerImpl();
            // Registers the map factory before any view model that could ask for it is created.
            new AdvancedMapFactoryLocator().SetAdvancedMapFactory(new AdvancedMapFactory());

            Configuration conf;
            // There are three outcomes. A normal load keeps the file's settings. A failed load
            // triggers a copy of the default file, followed by a second load. If that second load
            // fails, the client starts from an empty Configuration.
            if (!ConfigurationManager.TryLoadLoadFromDefaultFolder("client.conf.xml", out conf))
            {
                string brokenFilePath;
                if (!ConfigurationManager.CopyDefaultFile("client.conf.xml", out brokenFilePath))
                {
                    // brokenFilePath comes from CopyDefaultFile and is named in both the log entry
                    // and the warning, so the user knows which file is locked.
                    Log.Warn("AppStartup", String.Format(Resource1.LoadConfigurationError_configXMLocked, brokenFilePath));
                    VmsDialogs.ShowWarning(String.Format(Resource1.LoadConfigurationError_configXMLocked, brokenFilePath));
                }
                else if (!ConfigurationManager.TryLoadLoadFromDefaultFolder("client.conf.xml", out conf))
                {
                    conf = new Configuration();
                }
            }

            // From here on every part of the client reads and writes this one instance;
            // OnMainWindowClosing saves it back to client.conf.xml.
            ConfigurationManager.Conf = conf;

            // The process may end itself here, before any window is shown, when another client
            // process is older.
            if (ConfigurationManager.Conf.ProhibitMultipleClients)
            {
                ProhibitMultipleClients();
            }


            // Load the OEM specific resources
            OemResourcesHandler oemResourcesHandler = new OemResourcesHandler();
            // OEM resources are initialised before the colour choice below.
            oemResourcesHandler.Init();
            if (conf.UseDefaultFontColors)
            {
                RestoreColorFunction();
            }
            else {
                SetColorFunction(conf);
            }
            // Runs after the configuration is current, because it falls back to Conf.Culture.
            SetLanguage();

            DelegateUtils.SetDispatcherThread();

            // Built from the loaded configuration; CheckCommandLineArgs lets command-line values
            // affect the login entries before any auto-login runs.
            _loginWindowViewModel = new LoginWindowViewmodel(ConfigurationManager.Conf);
            _loginWindowViewModel.CheckCommandLineArgs();
            _loginWindowViewModel.ChangePassword = ChangePassword;
            _loginWindowViewModel.GetProfile = GetProfile;

            // Until InitViewModelsAndShowMainWindow replaces them, the splash window owns dialogs
            // and menu commands and supplies the main window handle.
            _splash = new SplashWindow();
            VmsDialogs.OwnerWindow = _splash;
            MenuCommands.Owner = _splash;
            DelegateUtils.SetMainWindowHandle(new WindowInteropHelper(_splash).Handle);
            _splash.DataContext = _loginWindowViewModel;
            // Set last, after DataContext, so a finished login always reaches OnLoginFinished with
            // the splash already wired up.
            _loginWindowViewModel.LoginFinished = OnLoginFinished;

            StaticStopwatch.Pause(StaticStopwatch.CategoryStartup, "Total");
            // A zero fade closes the native splash immediately, just before the login window is
            // shown.
            splash.Close(TimeSpan.FromSeconds(0));
            _splash.Show();

            // Runs before any login so that a SIP switch-off answered here applies to the whole
            // run.
            ShowWinDebugWarning();

            if (!CommandLineArguments.Current.DisableSecondInstanceCheck)
            {
                // Skipped when the command line disables it; otherwise the user is asked about
                // each other client process in this session.
                CheckMultipleClientsRunning();
            }

            // When no screen meets the minimum resolution, a Yes answer to the 30-second question
            // requests shutdown. When only some screens fall below the recommended size, an info
            // box appears unless suppressed.
            if (!SystemRequirementsChecker.HasAnyValidScreens(SystemRequirementsChecker.MiniumScreenResolution))
            {
                var text = String.Format(Resource1.SystemRequirementsNoValidScreenMsg, SystemRequirementsChecker.MiniumScreenResolution.Width.ToString(), SystemRequirementsChecker.MiniumScreenResolution.Height.ToString());

                if (VmsDialogs.ShowQuestion(_splash, text, Resource1.SystemRequirementsNoValidScreenDesc, false, GuiConstants.Timeout30Seconds) == VmsDialogResult.Yes)
                {
                    Current.Shutdown();
                }
            }
            else if (SystemRequirementsChecker.HasAnyInvalidScreens(SystemRequirementsChecker.RecommendedScreenResolution) && !ConfigurationManager.Conf.SuppressLowScreenResolutionWarning)
            {
                bool noMoreMessages = false;

                string msg = string.Format(Resource1.SystemRequirementsSomeInvalidScreenMsg, SystemRequirementsChecker.RecommendedScreenResolution.Width.ToString(), SystemRequirementsChecker.RecommendedScreenResolution.Height.ToString());
                // noMoreMessages is set by the dialog's checkbox through ref.
                VmsDialogs.ShowInfo(_splash, msg, string.Empty, Resource1.ClientConfigSuppressLowScreenResolutionWarning, ref noMoreMessages);

                if (noMoreMessages)
                {
                    // Stored in the configuration, which is saved on close, so the warning stays
                    // off on later starts.
                    ConfigurationManager.Conf.SuppressLowScreenResolutionWarning = true;
                }
            }

            // Only entries flagged for multi-installation auto-connect take part in the chain.
            // Their count picks the login path below.
            var multiInstallationEntries = _loginWindowViewModel.Entries.FindAll(item => item.AutoConnectForMultiInstallation);

            // Viewer mode takes precedence over any auto-login, flagged or not.
            if (CommandLineArguments.Current.StartInViewerMode)
            {
                _loginWindowViewModel.StartViewerMode();
            }
            else if (multiInstallationEntries.Count == 0)
            {
                // With no flagged entries, a normal single login is attempted for the currently
                // selected entry.
                _loginWindowViewModel.CheckAutoLogin(_loginWindowViewModel.SelectedEntry);
            }
            else if (multiInstallationEntries.Count == 1)
            {
                // A single flagged entry is handled like the normal case. The flag stays false, so
                // OnLoginFinished offers no retry and NextMultiInstallationLogin opens the main
                // window directly.
                _isMultiInstallationLogin = false;
                _loginWindowViewModel.CheckAutoLogin(_loginWindowViewModel.SelectedEntry);
            }
            else
            {
                // Example with three flagged entries: the index starts at 0, the view model shows
                // "1 of 3", and the first entry is logged in here. Each later step happens in
                // NextMultiInstallationLogin.
                _isMultiInstallationLogin = true;
                // Only flagged entries are copied here. NextMultiInstallationLogin filters
                // this list again before indexing.
                foreach (var item in multiInstallationEntries)
                {
                    _multiInstallationEntries.Add(item);
                }
                // Start is seeded from entry 0, the first flagged entry, matching the flagged
                // subset that later steps index.
                _loginWindowViewModel.SelectedEntry = _multiInstallationEntries[0];
                _currentMultiInstallationLoginIndex = 0;
                // The total and one-based position drive the progress shown in the login window.
                _loginWindowViewModel.NumberOfMultiInstallationLoginInstallations = multiInstallationEntries.Count;
                _loginWindowViewModel.CurrentIndexOfMultiInstallationLoginInstallation = _currentMultiInstallationLoginIndex + 1;
                _loginWindowViewModel.IsMultiInstallationLogin = true;

                _loginWindowViewModel.CheckAutoLogin(_multiInstallationEntries[0]);
            }            

            // Paired with WindowPositionCheck.End in OnMainWindowClosing.
            WindowPositionCheck.Start();

            ConfigurationManager.Conf.ColorDepthMode16Bit = WindowPositionCheck.CheckFor16BitMode();
            
            //load image for font icon library
            Task.Factory.StartNew(() => ImageSources.CreateAll());
        }

        /// <summary>
        /// The client's files live in the user's folder (or the ones /config: and /log: name): its configuration in
        /// ConfigurationManager's default folder, which AppStartup reads next, and its log in the log folder beside it,
        /// as client.log4net.xml in the program's conf folder says, else by default.
        /// </summary>
        private void HandleConfigFiles()
        {
            ConfigurationManager.SetSolneDorLocalAppData();
            // The log path here is only the fallback used when no client.log4net.xml is found.
            LoggerFactory.InitFromFileOrDefault("client.log4net.xml", Path.Combine(EnvironmentUtils.GetClientLoggingDirectory(), "client.log"));
        }

        /// <summary>
        /// After the login: the application view model over the logged-in installations, which takes its configuration
        /// layers from the configuration UI, then the main window for its main window view model and a side window for
        /// each further window it holds; the disconnect and inactivity handling start. OnMainWindowClosing undoes this.
        /// </summary>
        private void InitViewModelsAndShowMainWindow(bool offlineMode)
        {
            // Published as the static ViewModel before anything else. SetConfigurationViews,
            // ShowSideWindow's Closing hook and the shutdown helpers all read it from there.
            var applicationViewModel = new ApplicationViewModel(new DefaultDispatcherWrapper(), ButtonHelper.GetInstance(), false, offlineMode);
            ApplicationViewModel.ViewModel = applicationViewModel;
            SetConfigurationViews(applicationViewModel);
            // The null-conditional call makes leaving configuration mode a no-op when no device
            // finder is open.
            applicationViewModel.CloseDeviceFinderView = () => _deviceFinderView?.Close();
            // The archive and LPR modes play the archive tiles of their layers; Init hands the archive's tiles to the
            // SIP audio panel.
            applicationViewModel.ArchiveController = new ArchiveControllerEx(new GridObjectManagerImpl());
            applicationViewModel.LPRController = new ArchiveControllerEx(new GridObjectManagerImpl()) { IsLprMode = true };
            // The offline flag is passed to this first Init before the players are built. The
            // configuration Init below runs only after CollectionChanged is hooked, so windows
            // added from there on reach OnWindowsChanged.
            applicationViewModel.Init(offlineMode);
            // The main window's players of the archive and LPR modes, each over its mode's controller.
            applicationViewModel.MainWindow.ArchivePlayerViewModel = new ArchivePlayerViewModelImpl(new DefaultDispatcherWrapper(), applicationViewModel.ArchiveController);
            applicationViewModel.MainWindow.LPRPlayerViewModel = new ArchivePlayerViewModelImpl(new DefaultDispatcherWrapper(), applicationViewModel.LPRController);
            applicationViewModel.Windows.CollectionChanged += OnWindowsChanged;
            applicationViewModel.Init(ConfigurationManager.Conf);
            applicationViewModel.AddStoredLayers(ConfigurationManager.Conf);

            var mainWindow = new VmsMainWindow { DataContext = applicationViewModel.MainWindow };
            applicationViewModel.MainWindow.View = mainWindow;
            mainWindow.Closing += OnMainWindowClosing;
            // From here the main window replaces the splash as Application.MainWindow, dialog
            // owner and menu owner.
            MainWindow = mainWindow;
            VmsDialogs.OwnerWindow = mainWindow;
            MenuCommands.Owner = mainWindow;
            mainWindow.Show();
            // Read after Show, once the window has its native handle.
            DelegateUtils.SetMainWindowHandle(new WindowInteropHelper(mainWindow).Handle);

            foreach (SolneDor.Controls.ViewModels.VmsWindowViewModel windowViewModel in applicationViewModel.Windows)
            {
                ShowSideWindow(windowViewModel);
            }
            // An alarm window left open gets its alarm layer and cameras as the menu's alarm window does.
            if (applicationViewModel.Windows.OfType<VmsAlarmWindowViewModel>().Any())
            {
                applicationViewModel.AddAlarmWindow();
            }

            // Disconnect and inactivity handling start only once the main window is up.
            new DisconnectedWindowHandler().Init();
            ActivityTrackerHandler.CheckInactivityTimeout();
        }

        /// <summary>
        /// The configuration mode's views, which the configuration UI has: its configuration layers, the add-hardware and
        /// copy wizards, the alarm wizards and the device finder (App.ConfigurationUI.cs).
        /// </summary>
        partial void SetConfigurationViews(ApplicationViewModel applicationViewModel);

        /// <summary>The open device finder, which leaving the configuration mode closes.</summary>
        private Window _deviceFinderView;

        /// <summary>
        /// A window that leaves the application view model's windows is hidden (once it has finished closing, if the user
        /// closed it); one that comes in is shown.
        /// </summary>
        private void OnWindowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems and OldItems are null for actions that carry no items, such as Reset. The
            // empty array keeps both loops from running in that case.
            foreach (SolneDor.Controls.ViewModels.VmsWindowViewModel windowViewModel in e.NewItems ?? new object[0])
            {
                ShowSideWindow(windowViewModel);
            }
            foreach (SolneDor.Controls.ViewModels.VmsWindowViewModel windowViewModel in e.OldItems ?? new object[0])
            {
                Dispatcher.BeginInvoke(new Action(() => windowViewModel.Window?.Hide()));
            }
        }

        /// <summary>
        /// A window view model without a window gets a side window (the alarm window view model the alarm side window),
        /// which its view model finds by its DataContext; a hidden one is shown again.
        /// </summary>
        private void ShowSideWindow(SolneDor.Controls.ViewModels.VmsWindowViewModel windowViewModel)
        {
            // Creates a window only when the view model has none; otherwise the existing one is
            // shown again.
            Window window = windowViewModel.Window;
            if (window == null)
            {
                if (windowViewModel is VmsAlarmWindowViewModel)
                {
                    window = new AlarmSideWindow { DataContext = windowViewModel };
                }
                else
                {
                    window = new SideWindow { DataContext = windowViewModel };
                    // Only plain side windows route Closing to the application view model; the
                    // alarm side window is left without that hook.
                    window.Closing += ApplicationViewModel.ViewModel.OnWindowClosing;
                }
            }
            window.Show();
        }

        /// <summary>
        /// Keeps only the oldest client process. For example, if another client started earlier,
        /// the current one is not the oldest and kills itself. Unlike CheckMultipleClientsRunning,
        /// the session is not considered.
        /// </summary>
        private void ProhibitMultipleClients()
        {
            Process longestRunningProcess = GetLongestRunningClientProcess();
            Process cp = Process.GetCurrentProcess();

            if (longestRunningProcess.Id != cp.Id)
            {
                TerminateProcess(cp);
            }
        }

        private Process GetLongestRunningClientProcess()
        {
            // Defaults to the current process, so when no process matches the client name, nothing
            // is terminated.
            Process result = Process.GetCurrentProcess();
            List<Process> processes = new List<Process>(Process.GetProcesses());
            List<Process> filteredProcesses = processes.FindAll((Process p) => IsClientProcess(p));

            if (filteredProcesses.Count > 0)
            {
                // Processes whose StartTime cannot be read are sorted last.
                result = filteredProcesses.OrderBy((Process p) => GetStartTimeOrMax(p)).First();
            }

            return result;
        }

        /// <summary>
        /// StartTime throws for processes this user cannot open or that have already exited.
        /// DateTime.MaxValue places those last instead of failing the sort.
        /// </summary>
        private static DateTime GetStartTimeOrMax(Process p)
        {
            try
            {
                return p.StartTime;
            }
            catch (Exception)
            {
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Asks the same question once for each other client process in this session, with the
        /// splash window as owner at startup. Each Yes kills only that process.
        /// </summary>
        private void CheckMultipleClientsRunning()
        {
            string msg = Resource1.CheckMultipleClientsRunningQuestion;
            foreach (var item in Process.GetProcesses())
            {
                if (IsOtherClientProcess(item))
                {
                    if (VmsDialogs.ShowQuestion(VmsDialogs.OwnerWindow, msg) == VmsDialogResult.Yes)
                    {
                        TerminateProcess(item);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the given process is another running client process in the same session
        /// </summary>
        /// <param name="p">the process to check</param>
        /// <returns>whether the given process is another running client process in the same session</returns>
        private bool IsOtherClientProcess(Process p)
        {
            // Checked in order: null, then a different session, then the current process itself.
            // Only what remains is tested by name.
            if (p == null)
            {
                return false;
            }

            Process cp = Process.GetCurrentProcess();
            if (cp.SessionId != p.SessionId)
            {
                return false;
            }

            if (cp.Id == p.Id)
            {
                return false;
            }

            return IsClientProcess(p);
        }

        /// <summary>
        /// A case-sensitive name prefix match that excludes names containing "vshost".
        /// </summary>
        private bool IsClientProcess(Process p)
        {
            return p.ProcessName.StartsWith("VMS_Client") && !p.ProcessName.Contains("vshost");
        }

        /// <summary>
        /// A failed Kill, for example because access is denied or the process has already exited,
        /// is logged with the exception type only and otherwise ignored.
        /// </summary>
        private void TerminateProcess(Process p)
        {
            if (p == null) return;

            try
            {
                p.Kill();
            }
            catch (Exception ex)
            {
                Log.Info("TerminateProcess", "Exception terminating " + p.ProcessName + ": " + ex.GetType().Name);
            }
        }

        /// <summary>
        /// Applies only when SIP was enabled on the command line and WinDebug is detected; a Yes
        /// turns SIP off in the current arguments for this run.
        /// </summary>
        private void ShowWinDebugWarning()
        {
            if (CommandLineArguments.Current.EnableSip && ApplicationViewModel.IsWinDebugRunning())
            {
                if (VmsDialogs.ShowQuestion(Resource1.WinDebugSipMsg, Resource1.WinDebugSipDesc) == VmsDialogResult.Yes)
                {
                    CommandLineArguments.Current.EnableSip = false;
                }
            }
        }

        /// <summary>
        /// The login view model may call this off the UI thread. Dispatcher.Invoke re-enters the
        /// method on the UI thread and returns its result synchronously. The wait cursor is lifted
        /// for the dialog and restored afterwards.
        /// </summary>
        private bool ChangePassword(Guid installationID, string passwordOld, string password2Old)
        {
            if (!Dispatcher.CheckAccess())
            {
                return (bool)Dispatcher.Invoke(new Func<Guid, string, string, bool>(ChangePassword), installationID, passwordOld, password2Old);
            }

            DelegateUtils.ResetWaitCursor();
            bool result = MenuCommands.ShowChangePasswordDialog(installationID, passwordOld, password2Old);
            DelegateUtils.SetWaitCursor();
            return result;
        }

        /// <summary>
        /// A profile named on the command line is chosen with no dialog, using an exact,
        /// case-sensitive match where the first hit wins. Otherwise the user picks one, and the
        /// startup timer is paused while the dialog waits.
        /// </summary>
        private Profile GetProfile(List<Profile> profiles)
        {
            if (!Dispatcher.CheckAccess())
            {
                return (Profile)Dispatcher.Invoke(new Func<List<Profile>, Profile>(GetProfile), profiles);
            }

            if (!String.IsNullOrWhiteSpace(CommandLineArguments.Current.Profile))
            {
                foreach (Profile profile in profiles)
                {
                    if (profile.Name.Equals(CommandLineArguments.Current.Profile))
                    {
                        return profile;
                    }
                }
            }

            DelegateUtils.ResetWaitCursor();
            StaticStopwatch.Pause(StaticStopwatch.CategoryStartup, "Total");
            Profile clientProfileAuxRetVal = MenuCommands.ShowProfileDialog(profiles);
            StaticStopwatch.Resume(StaticStopwatch.CategoryStartup, "Total");
            DelegateUtils.SetWaitCursor();

            return clientProfileAuxRetVal;
        }

        /// <summary>
        /// Runs on the UI thread, marshalling itself there when needed. Success moves the login
        /// chain forward. A failure shows a dialog that depends on the error, and inside a chain it
        /// then asks whether to retry or skip.
        /// </summary>
        private void OnLoginFinished(MethodResult<Guid> result, bool offlineMode)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<MethodResult<Guid>, bool>(OnLoginFinished), result, offlineMode);
                return;
            }

            if (result.Result != Error.OK)
            {
                if ((ErrorCode)result.Result.Code == ErrorCode.SERVER_AUTHORIZATION_INCORRECT_INSTALLATION_CREDENTIALS ||
                    (ErrorCode)result.Result.Code == ErrorCode.SERVER_AUTHORIZATION_INSUFFICIENT_USER_RIGHTS ||
                    (ErrorCode)result.Result.Code == ErrorCode.SERVER_AUTHORIZATION_LOGIN_FAILED_DOMAIN)
                {
                    VmsDialogs.ShowError(_splash, Resource1.Auth_Wrong_Description);
                }
                else if (result.Result.Number >= -21000 && result.Result.Number <= -20900)
                {
                    // Error numbers from -21000 to -20900 inclusive take the license path; for
                    // example, -20950 qualifies and -20899 does not. Each call handles only the
                    // first installation with a license problem.
                    if (InstallationManager.GetInstance().InstallationsWithLicenseProblems.Count > 0)
                    {
                        var licenseView = new ActivateProductOfflineView();
                        var InstallationWithLicenseProblem = InstallationManager.GetInstance().InstallationsWithLicenseProblems[0].Item1;
                        licenseView.DataContext = new ProductIDViewModel(InstallationWithLicenseProblem.InstallationID)
                        {
                            ProductID = InstallationManager.GetInstance().InstallationsWithLicenseProblems[0].Item2
                        };
                        licenseView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        // The raw error is shown first; the product activation view is opened
                        // after it.
                        VmsDialogs.ShowError(_splash, result.Result.ToString());

                        // ShowDialog returns a nullable bool, and the comparison with true treats
                        // null as cancel. A path must also have been entered.
                        if (VmsDialogs.ShowDialog(_splash, licenseView) == true && !String.IsNullOrWhiteSpace(licenseView.FileTextBox.Text))
                        {
                            string filename = licenseView.FileTextBox.Text;
                            // A .zip is unpacked into a keytemp folder under the default folder.
                            // SolneDor.key is preferred over license.key, and if neither is
                            // present the method returns early.
                            if (filename.EndsWith(".zip"))
                            {
                                // Extraction is attempted only after the zip library is set up;
                                // otherwise its error is shown and nothing is uploaded.
                                Error ee = ZipUtils.SetupZiplib();
                                if (ee == Error.OK)
                                {
                                    try
                                    {
                                        // CreateDirectory also succeeds when keytemp already
                                        // exists, so leftovers from an earlier extraction can
                                        // still be there.
                                        var di = Directory.CreateDirectory(FileUtils.CombinePath(ConfigurationManager.GetDefaultFolderName(), "keytemp"));
                                        var unzipper = ArchiveExtractorFactory.CreateDefaultExtractor();
                                        unzipper.ExtractArchive(filename, di.FullName);

                                        if (File.Exists(FileUtils.CombinePath(di.FullName, "SolneDor.key")))
                                        {
                                            filename = FileUtils.CombinePath(di.FullName, "SolneDor.key");
                                        }
                                        else if (File.Exists(FileUtils.CombinePath(di.FullName, "license.key")))
                                        {
                                            filename = FileUtils.CombinePath(di.FullName, "license.key");
                                        }
                                        else
                                        {
                                            VmsDialogs.ShowError(string.Empty, null, new SolneDor.Base.Error(ErrorCode.CLIENT_PATH_NOT_FOUND));
                                            return;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Error("UploadLicense", "Exception occured during unzip the license. Please check the zip file." + ex.Message);
                                        VmsDialogs.ShowError(string.Empty, null, new SolneDor.Base.Error(ErrorCode.CLIENT_PATH_NOT_FOUND));
                                        return;
                                    }
                                }
                                else
                                {
                                    VmsDialogs.ShowError(string.Empty, null, ee);
                                    return;
                                }
                            }
                            // Reads either the chosen file itself or the key file taken from the
                            // extracted archive.
                            var b = File.ReadAllBytes(filename);
                            var licenseSerivce = new LicenseService();
                            Error errorUploadLicense = licenseSerivce.UploadLicense(InstallationWithLicenseProblem.InstallationID, b);
                            licenseSerivce.Dispose();
                            // An upload error is shown, but temporary-folder cleanup and removal
                            // of the problem installation still follow.
                            if (errorUploadLicense != Error.OK)
                            {
                                VmsDialogs.ShowError(string.Empty, null, errorUploadLicense);
                            }
                            try
                            {
                                // The keytemp folder is removed recursively whether or not a zip
                                // was used. A failure is only logged.
                                if(Directory.Exists(FileUtils.CombinePath(ConfigurationManager.GetDefaultFolderName(), "keytemp")))
                                {
                                    Directory.Delete(FileUtils.CombinePath(ConfigurationManager.GetDefaultFolderName(), "keytemp"), true);
                                }
                            }
                            catch (Exception e)
                            {
                                log.Error("UploadLicense", "Exception occured during temp directory deletion" + e.Message);
                            }
                        }
                        // Disposing the installation and removing it from the list lets the next
                        // license failure handle the next entry.
                        InstallationWithLicenseProblem.Dispose();
                        InstallationManager.GetInstance().InstallationsWithLicenseProblems.RemoveAt(0);
                    }
                    else
                    {
                        VmsDialogs.ShowError(_splash, "", "", result.Result);
                    }
                }
                else if ((ErrorCode)result.Result.Code == ErrorCode.COM_REMOTING)
                {
                    // A remoting error opens the timeout dialog, prefilled with the current
                    // timeout. A new value is stored only when the dialog's value is valid.
                    LoginTimeoutViewModel loginTimeoutVm = new LoginTimeoutViewModel();
                    loginTimeoutVm.SetTimeout(ConfigurationManager.Conf.Timeout);
                    LoginTimeoutView loginTimeoutV = new LoginTimeoutView {DataContext = loginTimeoutVm};

                    VmsDialogs.ShowDialog(_splash, loginTimeoutV);

                    if (loginTimeoutVm.IsTimeoutValid())
                    {
                        ConfigurationManager.Conf.Timeout = loginTimeoutVm.GetTimeout();
                    }
                }
                else if ((ErrorCode) result.Result.Code != ErrorCode.CLIENT_TEST_TERMINATE)
                {
                    VmsDialogs.ShowError(_splash, "", "", result.Result);
                }
                else
                {
                    // The test-terminate code ends the client without any dialog.
                    Current.Shutdown();
                }

                // Outside a chain, a failed login stops here and the login window stays open for
                // the user.
                if (_isMultiInstallationLogin)
                {
                    VmsDialogResult dr;
                    // Test-terminate is treated as a No, so the chain moves on without asking.
                    if ((ErrorCode)result.Result.Code == ErrorCode.CLIENT_TEST_TERMINATE)
                    {
                        dr = VmsDialogResult.No;
                    }
                    else
                    {
                        dr = VmsDialogs.ShowQuestion(_splash, Resource1.MultiInstallationLogin_ConnectionError_Msg, Resource1.MultiInstallationLogin_ConnectionError_Desc);
                    }

                    if (dr == VmsDialogResult.Yes)
                    {
                        _splash.Activate();
                        // Retries the same selected entry with its current credentials.
                        _loginWindowViewModel.CheckAutoLogin(_loginWindowViewModel.SelectedEntry);
                    }
                    else
                    {
                        // Skips the failed installation. If it was the last one, the main window
                        // opens with the installations that did log in.
                        NextMultiInstallationLogin(offlineMode);
                    }
                }
            }
            else
            {
                // A successful login advances the chain or, outside a chain, opens the main
                // window.
                NextMultiInstallationLogin(offlineMode);
            }
        }

        /// <summary>
        /// Example with three flagged entries: after the first login the index is 0, and 0 &lt; 2,
        /// so it becomes 1 and shows "2 of 3". After the third login the index is 2, which is not
        /// below 2, so the main window opens and the index resets to -1.
        /// </summary>
        private void NextMultiInstallationLogin(bool offlineMode)
        {
            if (_isMultiInstallationLogin)
            {
                var multiInstallationEntries = _multiInstallationEntries.FindAll(item => item.AutoConnectForMultiInstallation);

                if (_currentMultiInstallationLoginIndex < multiInstallationEntries.Count - 1)
                {
                    DelegateUtils.ResetWaitCursor();

                    _currentMultiInstallationLoginIndex++;
                    _loginWindowViewModel.CurrentIndexOfMultiInstallationLoginInstallation = _currentMultiInstallationLoginIndex + 1;

                    // The next entry takes user and passwords from the entry just used, before it
                    // becomes the selected entry.
                    if (ConfigurationManager.Conf.UseSameCredentialsForAllInstallations)
                    {
                        var entry = multiInstallationEntries[_currentMultiInstallationLoginIndex];
                        entry.User = _loginWindowViewModel.SelectedEntry.User;
                        entry.Pass = _loginWindowViewModel.SelectedEntry.Pass;
                        entry.Pass2 = _loginWindowViewModel.SelectedEntry.Pass2;
                    }

                    _loginWindowViewModel.SelectedEntry = multiInstallationEntries[_currentMultiInstallationLoginIndex];
                    // Brings the login window back to the front before the next auto-login starts.
                    _splash.Activate();
                    _loginWindowViewModel.CheckAutoLogin(_loginWindowViewModel.SelectedEntry);
                }
                else
                {
                    // The main window is shown before the splash closes, so an application window
                    // stays open throughout.
                    InitViewModelsAndShowMainWindow(offlineMode);
                    DelegateUtils.ResetWaitCursor();
                    _currentMultiInstallationLoginIndex = -1;
                    _splash.Close();
                }
            }
            else
            {
                InitViewModelsAndShowMainWindow(offlineMode);
                DelegateUtils.ResetWaitCursor();
                _splash.Close();
            }
        }

        /// <summary>
        /// Culture precedence is the command-line culture, then Conf.Culture, then the thread's
        /// culture. A culture that LocalizationHelper rejects falls back to en-us. For example,
        /// with no command-line language and Conf.Culture null, the thread culture is used if it is
        /// valid.
        /// </summary>
        private void SetLanguage()
        {
            // If there was a language set to command line, use that
            CultureInfo cultureInfo = null;
            if (!string.IsNullOrEmpty(CommandLineArguments.Current.Language))
            {
                try
                {
                    cultureInfo = new CultureInfo(CommandLineArguments.Current.Language);
                }
                catch (Exception ex)
                {
                    cultureInfo = null;
                    Log.Info("SetLanguage", $"Cannot convert command line argument [{CommandLineArguments.Current.Language}] to culture: {ex.Message}");
                }

            }

            ConfigurationManager.Conf.CurrentCulture = 
                cultureInfo 
                    ?? ConfigurationManager.Conf.Culture
                    ?? Thread.CurrentThread.CurrentCulture;

            if(!LocalizationHelper.IsValidCulture(ConfigurationManager.Conf.CurrentCulture))

            {
                ConfigurationManager.Conf.CurrentCulture = new CultureInfo("en-us");      
            }

            Log.Info("AppStartup", "Setting culture to " + ConfigurationManager.Conf.CurrentCulture);

            // The resource lookups, formatting and UI text of the startup thread all follow the
            // chosen culture.
            Resource1.Culture = ConfigurationManager.Conf.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = ConfigurationManager.Conf.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = ConfigurationManager.Conf.CurrentCulture;

            // OverrideMetadata can be applied only once per type in a process, so SetLanguage must
            // run only once.
            FrameworkElement.LanguageProperty.OverrideMetadata( typeof( FrameworkElement ),
                new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(ConfigurationManager.Conf.CurrentCulture.IetfLanguageTag)));
        }

        /// <summary>
        /// The first installation whose current profile asks for a password or a confirmation
        /// decides; the loop stops there. A profile needing a password is never also asked for
        /// confirmation, so at most one dialog appears. Shutdown steps run only when the close is
        /// not cancelled.
        /// </summary>
        public void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            bool confirm = false;
            bool askPassword = false;
            bool shutDown = true;
            Guid customInstallation = Guid.Empty;

            foreach (Guid g in InstallationManager.GetInstance().GetInstallationIDs())
            {
                Profile pr = InstallationManager.GetInstance().GetInstallation(g).EventAgent.GetCurrentUserProfile();
                if (pr.NeedPasswordForLogoff)
                {
                    askPassword = true;
                    customInstallation = g;
                    break;
                }

                if (pr.AskWhenClose)
                {
                    confirm = true;
                    customInstallation = g;
                    break;
                }
            }

            if (askPassword)
            {
                PasswordCheckView enterPassword = new PasswordCheckView(customInstallation);
                // The password dialog's result decides whether the close goes ahead; cancelling
                // keeps the main window open.
                shutDown = VmsDialogs.ShowDialog(MainWindow, enterPassword).Value;
                e.Cancel = !shutDown;

                if (!shutDown)
                {
                    return;
                }
            }

            if (confirm)
            {
                shutDown = VmsDialogs.ShowQuestion(Resource1.ClientConfirmClose) == VmsDialogResult.Yes;
                e.Cancel = !shutDown;
            }

            // PTZ locks are released before UpdateConfiguration disposes the application view
            // model. Layers and windows are closed after the configuration is saved.
            if (shutDown)
            {
                WindowPositionCheck.End();

                ReleaseAllPTZLocks();
                UpdateConfiguration();
                CloseAllLayers();
                CloseAllWindows();

                //if the closing process will not finish after 5 seconds, shutdown the applicaion in an emergency way
                Timer t = new Timer(OnClosingTimerElapsed);
                // A dueTime of 5000 ms with period -1 fires once and never repeats. It fires on a
                // thread-pool thread, which is why OnClosingTimerElapsed goes through the
                // dispatcher.
                t.Change(5000, -1);
            }
        }

        private void ReleaseAllPTZLocks()
        {
            if (ApplicationViewModel.ViewModel != null)
            {
                ApplicationViewModel.ViewModel.ReleaseAllPTZLocks();
            }
        }

        /// <summary>
        /// Writes the live view-model state into the configuration and disposes the view model. It
        /// then saves client.conf.xml, and the save happens even when no view model exists.
        /// </summary>
        private void UpdateConfiguration()
        {
            if (ApplicationViewModel.ViewModel != null)
            {
                ApplicationViewModel.ViewModel.UpdateConfiguration(ConfigurationManager.Conf);
                ApplicationViewModel.ViewModel.Dispose();
            }
            ConfigurationManager.SaveToDefaultFolder("client.conf.xml", ConfigurationManager.Conf);
        }

        /// <summary>
        /// Marshals itself to the dispatcher thread. It closes normal and configuration layers on
        /// the main window and then on every side window, and expects
        /// ApplicationViewModel.ViewModel to be set.
        /// </summary>
        private void CloseAllLayers()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(CloseAllLayers);
                return;
            }

            ((SolneDor.Controls.ViewModels.VmsWindowViewModel)ApplicationViewModel.ViewModel.MainWindow).CloseAllLayersCommand.Execute(null);
            ((SolneDor.Controls.ViewModels.VmsWindowViewModel)ApplicationViewModel.ViewModel.MainWindow).CloseAllConfigLayersCommand.Execute(null);

            foreach (SolneDor.Controls.ViewModels.VmsWindowViewModel window in ApplicationViewModel.ViewModel.Windows)
            {
                window.CloseAllLayersCommand.Execute(null);
                window.CloseAllConfigLayersCommand.Execute(null);
            }
        }

        private void CloseAllWindows()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(CloseAllWindows);
                return;
            }
            try
            {
                // ToList takes a snapshot, because closing a window removes it from
                // Application.Windows during enumeration. The main window is skipped because it is
                // already closing.
                foreach (Window win in Application.Current.Windows.Cast<Window>().Where(w => w != MainWindow).ToList())
                {
                    win.Close();
                }
                try
                {
                    // Renderer factories are disposed only after their windows are closed; an
                    // exception here is logged and the close continues.
                    EVRFactory.GetInstance().Dispose();
                    VMR7WindowlessFactory.GetInstance().Dispose();
                }
                catch(Exception e)
                {
                    Log.Info("CloseAllWindows", "Exception Disposing RenderFactorys on close APP. Can be ignored. " + e);
                }
            }
            catch (Exception ex)
            {
                Log.Info("CloseAllWindows", "Exception: " + ex);
            }
        }

        /// <summary>
        /// Logs each window still open, for diagnosing a slow shutdown, switching to the dispatcher
        /// thread when needed.
        /// </summary>
        private void ListAllWindows()
        {
            if (Application.Current != null)
            {
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(new Action(ListAllWindows));
                    return;
                }
                foreach (Window win in Application.Current.Windows)
                {
                    Log.Info("ListAllWindows", win.ToString());
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread five seconds after closing began. It logs the remaining
        /// windows and then requests Shutdown on the dispatcher; a failure there is logged at debug
        /// level only.
        /// </summary>
        private void OnClosingTimerElapsed(object state)
        {
            Log.Info("OnClosingTimerElapsed", "Application did not finish in timely manner, calling shutdown.");
            ListAllWindows();
            try
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => Application.Current.Shutdown()));
                }
            }
            catch
            {
                Log.Debug("OnClosingTimerElapsed", "Application.Current.Shutdown failed.");
            }
        }

        /// <summary>
        /// Login window shown during startup. It owns dialogs until the main window exists and is
        /// closed once the main window is shown.
        /// </summary>
        SplashWindow _splash;
    }
}
