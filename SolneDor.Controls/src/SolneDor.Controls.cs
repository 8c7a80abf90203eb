/*
 * Holds the WPF code for a grid layer editor dialog, a render view that hosts a Windows Forms
 * surface under an on-screen-display layer, and two singletons that tell the user about licenses.
 * GridLayerEditor edits an EditorGridLayerViewModel and hands out its layout only after OK is
 * pressed, while RenderView turns touch taps from its host into mouse input for its view model.
 * LicenseChangeNotification and LicenseCheckTimer both track installations through
 * InstallationManager's connection events, build a title and message on a thread-pool task,
 * marshal to the Dispatcher a caller assigns and show at most one dialog at a time, holding it
 * back while GUIPause is true. LicenseChangeNotification reacts to license change events from each
 * installation. LicenseCheckTimer checks every installation's license on a daily
 * System.Threading.Timer and starts one update check after its first run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Forms = System.Windows.Forms;
using System.Threading.Tasks;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls.Primitives;
using SolneDor.Controls.LayerEditor;
namespace SolneDor.Controls
{
    /// <summary>
    /// Interaktionslogik für GridLayerEditor.xaml
    /// </summary>
    public partial class GridLayerEditor : DefaultWindowBase
    {
        /// <summary>
        /// Stays null until OK is pressed, so GetConfiguredGridLayerLayout can tell a confirmed
        /// layout from a dialog that was cancelled or closed.
        /// </summary>
        public EditorGridLayerViewModel GridLayerVM;

        public GridLayerEditor()
        {
            InitializeComponent();

            // The click handlers below cast DataContext back to EditorGridLayerViewModel, so
            // replacing it with another type makes them throw InvalidCastException.
            DataContext = new EditorGridLayerViewModel();
        }

        private void JoinButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = (EditorGridLayerViewModel)DataContext;
            // Joining and splitting live entirely in the view model, and the bindings pick up the
            // changed grids.
            vm.JoinSelectedGrids();
        }

        private void SplitButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = (EditorGridLayerViewModel)DataContext;
            vm.SplitJoinedGrid();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // The view model is copied into the public field before DialogResult is set, because
            // setting DialogResult on a modal window closes it and the caller reads the layout
            // right after ShowDialog returns.
            GridLayerVM = (EditorGridLayerViewModel)DataContext;
            DialogResult = true;
            Close();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // The button state is read again because this handler may be wired to mouse-down
            // events for any button, and DragMove throws unless the left button is down.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.SizeAll;
                // DragMove runs its own loop and returns only when the left button is released.
                DragMove();
            }
        }

        public SolneDor.BusinessLogic.HeavyweightEntities.GridLayerEntity GetConfiguredGridLayerLayout()
        {
            // Throws when OK was never pressed, which also covers a dialog closed with Cancel or
            // the window's close button.
            if (GridLayerVM == null)
                throw new InvalidOperationException("Layout was not configured.");

            return GridLayerVM.GetGridLayerLayoutDefinition();
        }
    }
}
namespace SolneDor.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows;
    using System.Runtime.InteropServices;
    using System.Windows.Automation.Peers;
    using System.ComponentModel;
    using System.Windows.Media.Animation;
    using System.Windows.Interop;
    using OSDDecorator = SolneDor.Controls.Renderer.OSDDecorator;
    using SolneDor.Controls.GridObjects;

    /// <summary>
    /// Interaktionslogik für RenderView.xaml
    /// </summary>
    public partial class RenderView : System.Windows.Controls.UserControl, IDisposable
    {
        #region Constructor

        public RenderView()
        {
            InitializeComponent();

            // The host raises its own touch events instead of WPF touch input, so they are
            // forwarded here and removed again in Dispose.
            ClippableWindowsFormsHost.TouchDoubleTap += ClippableWindowsFormsHostOnTouchDoubleTap;
            ClippableWindowsFormsHost.TouchTap += ClippableWindowsFormsHostOnTouchTap;
        }

        /// <summary>
        /// A double tap reaches the view model only when DataContext is a
        /// CameraGridObjectViewModel; with any other data context it is dropped.
        /// </summary>
        private void ClippableWindowsFormsHostOnTouchDoubleTap()
        {
            var vm = this.DataContext as CameraGridObjectViewModel;
            if (vm != null)
            {
                vm.OnMouseDoubleClick();
            }
        }

        private void ClippableWindowsFormsHostOnTouchTap()
        {
            // The synthetic left-button event uses timestamp 0 and the primary mouse device, so a
            // tap reaches the same MouseDown handlers as a real click.
            MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            args.RoutedEvent = MouseDownEvent;

            // Raising the event on this control lets it bubble up from here through the usual
            // MouseDown route.
            RaiseEvent(args);
        }

        #endregion Constructor

        #region IDisposable

        /// <summary>
        /// The handlers are removed before the host is disposed so no touch callback reaches this
        /// control afterwards; a second call finds both fields null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (ClippableWindowsFormsHost != null)
            {
                ClippableWindowsFormsHost.TouchDoubleTap -= ClippableWindowsFormsHostOnTouchDoubleTap;
                ClippableWindowsFormsHost.TouchTap -= ClippableWindowsFormsHostOnTouchTap;
                ClippableWindowsFormsHost.Dispose();
                ClippableWindowsFormsHost.Child = null;
                ClippableWindowsFormsHost = null;
            }

            // The OSD layer is released in the same way, so GetOSDDecorator returns null after
            // Dispose.
            if (OSDLayer != null)
            {
                OSDLayer.Dispose();
                OSDLayer.Child = null;
                OSDLayer = null;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Retreives the OSDDecorator (OSD = on screen display)
        /// </summary>
        public OSDDecorator GetOSDDecorator()
        {
            // Returns the field itself, not a copy, so callers draw straight into the layer shown
            // by this view.
            return OSDLayer;
        }

        #endregion Public methods


    }

    /// <summary>
    /// Shows a dialog whenever an installation reports a license change success or failure, and
    /// raises LicenseChanged with that installation's ID.
    /// </summary>
    public class LicenseChangeNotification
    {
        #region Singleton

        /// <summary>
        /// Created on first use by GetInstance and never reset, so the connection subscription made
        /// by the constructor lasts as long as the process.
        /// </summary>
        private static LicenseChangeNotification Instance = null;

        /// <summary>
        /// The first call subscribes to InstallationManager and registers every installation
        /// already known there; later calls return the same object.
        /// </summary>
        public static LicenseChangeNotification GetInstance()
        {
            if (Instance == null)
                Instance = Create();

            return Instance;
        }

        private static LicenseChangeNotification Create()
        {
            return new LicenseChangeNotification();
        }

        #endregion

        #region Member

        /// <summary>
        /// Owner and Dispatcher are set by the caller after GetInstance; while Dispatcher is null,
        /// notifications are logged but no dialog is shown.
        /// </summary>
        public Window Owner = null;
        public System.Windows.Threading.Dispatcher Dispatcher = null;

        /// <summary>
        /// Installations keyed by ID, each with HeavyweightEventReceived subscribed exactly once
        /// while it is in the dictionary.
        /// </summary>
        private Dictionary<Guid, BusinessLogic.InstallationFacade> _installations = null;
        /// <summary>
        /// Non-null while a dialog is open or waiting for GUIPause to end; later notifications are
        /// merged into it instead of opening a second dialog.
        /// </summary>
        private LicenseChangeNotificationViewModel _info = null;

        private static Base.ILogger Log = Base.LoggerFactory.GetLogger(typeof(LicenseChangeNotification));

        #endregion

        #region Event

        /// <summary>
        /// Raised on a thread-pool task, not on the UI thread, so handlers that touch WPF objects
        /// must marshal by themselves.
        /// </summary>
        public event Action<Guid> LicenseChanged;

        #endregion

        #region Constructor

        private LicenseChangeNotification()
        {
            _installations = new Dictionary<Guid, BusinessLogic.InstallationFacade>();

            // The handler is attached before the existing IDs are enumerated, and AddInstallation
            // ignores IDs already in the dictionary, so an installation that connects in between
            // is still added only once.
            BusinessLogic.InstallationManager.GetInstance().ConnectionStateChanged += ConnectionStateChanged;
            foreach (var guid in BusinessLogic.InstallationManager.GetInstance().GetInstallationIDs())
                AddInstallation(guid);

            _info = null;
        }

        #endregion

        #region Install Handling

        /// <summary>
        /// OpenSuccess and Reconnected add the installation, while Lost and Disconnecting remove
        /// it; every other state is ignored.
        /// </summary>
        private void ConnectionStateChanged(Guid installationID, Base.ConnectionState newState)
        {
            switch (newState)
            {
                case Base.ConnectionState.OpenSuccess:
                    InstallationAdded(installationID);
                    break;
                case Base.ConnectionState.Lost:
                    InstallationDisconnected(installationID);
                    break;
                case Base.ConnectionState.Reconnected:
                    InstallationReconnected(installationID);
                    break;
                case Base.ConnectionState.Disconnecting:
                    InstallationRemoved(installationID);
                    break;
            }
        }

        private void InstallationAdded(Guid installationID)
        {
            AddInstallation(installationID);
        }

        private void InstallationDisconnected(Guid installationID)
        {
            RemoveInstallation(installationID);
        }

        private void InstallationReconnected(Guid installationID)
        {
            AddInstallation(installationID);
        }

        private void InstallationRemoved(Guid installationID)
        {
            RemoveInstallation(installationID);
        }

        private void AddInstallation(Guid installationID)
        {
            BusinessLogic.InstallationFacade installation = null;
            // The lookup comes first so a repeated OpenSuccess or Reconnected for the same ID
            // neither throws on Add nor subscribes the handler twice.
            _installations.TryGetValue(installationID, out installation);

            if (installation == null)
            {
                // An installation the manager cannot supply is not stored, so it gets no event
                // subscription until a later connection event brings it back.
                installation = BusinessLogic.InstallationManager.GetInstance().GetInstallation(installationID);
                if (installation != null)
                {
                    _installations.Add(installationID, installation);
                    installation.HeavyweightEventReceived += HeavyweightEventReceived;
                }
            }
        }

        /// <summary>
        /// Unsubscribes before removing so events from a lost installation no longer produce
        /// dialogs; removing an ID that is not present does nothing.
        /// </summary>
        private void RemoveInstallation(Guid installationID)
        {
            BusinessLogic.InstallationFacade installation = null;
            _installations.TryGetValue(installationID, out installation);

            if (installation != null)
                installation.HeavyweightEventReceived -= HeavyweightEventReceived;

            _installations.Remove(installationID);
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs on whatever thread the installation raises its events on; other event types are
        /// ignored.
        /// </summary>
        private void HeavyweightEventReceived(BusinessLogic.HeavyweightEvent heavyEvent)
        {
            // Both sides are cast to long because the event's Type and Base.EventType are compared
            // as numbers rather than as the same enum.
            if ((long)heavyEvent.Type == (long)Base.EventType.LicenseChangeFailed || (long)heavyEvent.Type == (long)Base.EventType.LicenseChangeSuccess)
            {
                //raise LicenseChangedEvent

                //Start an extra task for raising the license changed event
                System.Threading.Tasks.Task raiseEvent = new System.Threading.Tasks.Task(new Action(
                    delegate
                    {
                        RaiseLicenseChanged(heavyEvent.InstallationID);
                    }));
                // The event task and the dialog task are started separately, so listeners never
                // wait for the dialog, and which of them runs first is not fixed.
                raiseEvent.Start();

                //Start an extra task for showing the dialog and message for the license notification
                System.Threading.Tasks.Task showDialog = new System.Threading.Tasks.Task(new Action(
                    delegate
                    {
                        // success is true only for LicenseChangeSuccess, so LicenseChangeFailed
                        // chooses the failure text in GetInformations.
                        ShowInformations(heavyEvent.InstallationID, ((long)heavyEvent.Type == (long)Base.EventType.LicenseChangeSuccess) ? true : false);
                    }));
                showDialog.Start();
            }
        }

        private void RaiseLicenseChanged(Guid installationID)
        {
            if (LicenseChanged != null)
                LicenseChanged(installationID);
        }

        /// <summary>
        /// Called first on a thread-pool task; when a Dispatcher is set and this is not its thread,
        /// the call is repeated on the UI thread through a blocking Invoke and the pool thread
        /// returns.
        /// </summary>
        private void ShowInformations(Guid installationID, bool success)
        {
            // Only the Desktop and Mobile products show license change dialogs; for any other
            // product the notification is neither logged nor shown.
            if (Base.ProductInfo.CurrentProduct == Base.Product.Desktop || Base.ProductInfo.CurrentProduct == Base.Product.Mobile)
            {
                if ((Dispatcher != null) && (!Dispatcher.CheckAccess()))
                {
                    Dispatcher.Invoke(new System.Action<Guid, bool>(ShowInformations), installationID, success);
                    return;
                }

                // Reaching this point with Dispatcher null leaves dispatcherAccess false, so the
                // text is built and logged but no dialog is opened.
                bool dispatcherAccess = ((Dispatcher != null) && Dispatcher.CheckAccess());
                var result = GetInformations(installationID, success);
                // A tuple, title or message that is null or empty suppresses both the log entry
                // and the dialog.
                if ((result != null) && (result.Item1 != null) && (!result.Item1.Equals(String.Empty)) &&
                    (result.Item2 != null) && (!result.Item2.Equals(String.Empty)))
                {

                    var title = result.Item1;
                    var message = result.Item2;

                    if (Log.IsInfoEnabled())
                        Log.Info("ShowInformations", (title + Environment.NewLine + message));
                    if (dispatcherAccess)
                    {
                        // A dialog is already open or waiting, so the bound view model is updated
                        // in place instead of opening another window.
                        if (_info != null)
                        {
                            _info.Title = title;
                            // New text goes first. For example, a success followed by a failure
                            // leaves the failure's timestamp and text on top of the success text
                            // in the same dialog.
                            _info.Message = message + Environment.NewLine + _info.Message;
                        }
                        else
                        {
                            _info = new LicenseChangeNotificationViewModel();
                            _info.Title = title;
                            _info.Message = message;

                            //Open license info dialog
                            LicenseChangeNotificationDialog dialog = new LicenseChangeNotificationDialog();
                            dialog.DataContext = _info;
                            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                            Action dialogCall = new Action(delegate
                            {
                                // The dialog is shown with the license dialog timeout from
                                // GuiConstants and the caller-supplied Owner; once the call
                                // returns, _info and the pending action are cleared so the next
                                // notification opens a new dialog.
                                VmsDialogs.ShowDialog(Owner, dialog, GuiConstants.LicenseDialogWindowTimeOut);
                                _info = null;
                                _guiPauseFinished = null;
                            });

                            // While GUIPause is true, only the latest dialog action is kept, and
                            // setting GUIPause to false runs it.
                            if (!GUIPause)  //GUI is currently free, we can call the dialog
                                dialogCall();
                            else
                                _guiPauseFinished = dialogCall; //we store the state for calling it later
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the message from the local time in the general "G" pattern, then the
        /// installation's localized name when more than one installation is tracked, then the
        /// success or failure text. With a single installation the name is left out.
        /// </summary>
        private Tuple<string, string> GetInformations(Guid installationID, bool success)
        {
            string title = TextResources.Resource1.LicenseChangeNotification_Title;
            string message = String.Empty;

            StringBuilder result = new StringBuilder();
            result.Append(DateTime.Now.ToString("G"));
            if (_installations.Count > 1)
            {
                BusinessLogic.InstallationFacade installation = null;
                if (_installations.TryGetValue(installationID, out installation))
                {
                    result.Append(" - ");
                    // The name is the LocalizedName of the lightweight entity the installation's
                    // entity repository returns for 0.
                    result.Append(((BusinessLogic.IEntityRepository)installation.EntityAgent).GetLightweightEntity(0).LocalizedName);
                }
            }
            result.Append(Environment.NewLine);

            result.Append((success) ? TextResources.Resource1.LicenseChangeNotification_Success : TextResources.Resource1.LicenseChangeNotification_Failed);
            result.Append(Environment.NewLine);

            message = result.ToString();

            return new Tuple<string, string>(title, message);
        }
        #endregion

        #region Gui Pause
        /// <summary>
        /// Dialog action deferred while GUIPause is true; it clears itself once the dialog call
        /// returns.
        /// </summary>
        Action _guiPauseFinished = null;
        bool _guiPauseProperty = false;
        /// <summary>
        /// Setting false runs a stored dialog action synchronously on the thread that sets the
        /// property, so it should be set from the UI thread; setting true, or false with nothing
        /// stored, changes only the flag.
        /// </summary>
        public bool GUIPause
        {
            get
            {
                return _guiPauseProperty;
            }
            set
            {
                _guiPauseProperty = value;
                if (GUIPause == false && _guiPauseFinished != null)
                {
                    _guiPauseFinished();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Checks the licenses of all tracked installations after the first second, again a second
    /// after each new installation and then daily, and shows one summary dialog listing every
    /// installation with license issues.
    /// </summary>
    public class LicenseCheckTimer
    {
        #region private Properties
        private static Base.ILogger Log = Base.LoggerFactory.GetLogger(typeof(LicenseCheckTimer));
        #endregion

        #region Singleton

        /// <summary>
        /// Replaced only by GetInstance after DisposeInstance has cleared it.
        /// </summary>
        private static LicenseCheckTimer Instance = null;

        /// <summary>
        /// The singleton is built with -1 for hour and minute, so it runs on the plain one-day
        /// period rather than at a fixed time of day.
        /// </summary>
        public static LicenseCheckTimer GetInstance()
        {
            if (Instance == null)
                Instance = Create24HourTimer();

            return Instance;
        }

        /// <summary>
        /// Stops the timer and drops the instance so the next GetInstance builds a fresh one with a
        /// new first check after one second.
        /// </summary>
        public static void DisposeInstance()
        {
            if ( Instance != null )
            {
                Instance._timer.Dispose();
                Instance = null;
            }
        }
        /// <summary>
        /// -1 for both values makes OnTimerExecution skip rescheduling to a fixed time of day.
        /// </summary>
        private static LicenseCheckTimer Create24HourTimer()
        {
            return new LicenseCheckTimer(-1, -1);
        }

        #endregion

        #region Member

        /// <summary>
        /// Set by the caller; ShowInformations needs Dispatcher to open a dialog, just like
        /// LicenseChangeNotification.
        /// </summary>
        public Window Owner = null;
        public System.Windows.Threading.Dispatcher Dispatcher = null;

        private Dictionary<Guid, BusinessLogic.InstallationFacade> _installations = null;
        private ViewModels.LicenseCheckTimerViewModel _info = null;
        private System.Threading.Timer _timer = null;
        /// <summary>
        /// A fixed daily start hour and minute when both are 0 or more; -1 keeps the timer's own
        /// period.
        /// </summary>
        private int _plannedHour = -1;
        private int _plannedMinute = -1;
        private Action _guiPauseFinished = null;
        private bool _guiPauseProperty = false;
        /// <summary>
        /// Makes sure UpdateAndPatchTracker.CheckUpdate is started only once per instance, after
        /// the first license check.
        /// </summary>
        private bool _updateTimerSet = false;

        #endregion

        #region Gui Pause

        public bool GUIPause
        {
            get
            {
                return _guiPauseProperty;
            }
            set
            {
                _guiPauseProperty = value;
                if (GUIPause == false && _guiPauseFinished != null)
                {
                    _guiPauseFinished();
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Installations are registered before the timer exists, so AddInstallation skips its reset
        /// and the constructor's one-second first run covers them.
        /// </summary>
        private LicenseCheckTimer(int plannedHour, int plannedMinute)
        {
            _installations = new Dictionary<Guid, BusinessLogic.InstallationFacade>();

            BusinessLogic.InstallationManager.GetInstance().ConnectionStateChanged += ConnectionStateChanged;
            foreach (var guid in BusinessLogic.InstallationManager.GetInstance().GetInstallationIDs())
                AddInstallation(guid);

            _info = null;
            _plannedHour = plannedHour;
            _plannedMinute = plannedMinute;

            // First run one second after construction, then every day on the timer's thread-pool
            // callback.
            _timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimerExecution), null, new TimeSpan(0, 0, 0, 1, 0), new TimeSpan(1, 0, 0, 0, 0));
        }

        /// <summary>
        /// The finalizer disposes the timer when the instance is collected without DisposeInstance.
        /// </summary>
        ~LicenseCheckTimer()
        {
            _timer.Dispose();
        }

        #endregion

        #region Install Handling

        private void ConnectionStateChanged(Guid installationID, Base.ConnectionState newState)
        {
            switch (newState)
            {
                case Base.ConnectionState.OpenSuccess:
                    InstallationAdded(installationID);
                    break;
                case Base.ConnectionState.Lost:
                    InstallationDisconnected(installationID);
                    break;
                case Base.ConnectionState.Reconnected:
                    InstallationReconnected(installationID);
                    break;
                case Base.ConnectionState.Disconnecting:
                    InstallationRemoved(installationID);
                    break;
            }
        }

        private void InstallationAdded(Guid installationID)
        {
            AddInstallation(installationID);
        }

        private void InstallationDisconnected(Guid installationID)
        {
            RemoveInstallation(installationID);
        }

        private void InstallationReconnected(Guid installationID)
        {
            AddInstallation(installationID);
        }

        private void InstallationRemoved(Guid installationID)
        {
            RemoveInstallation(installationID);
        }

        private void AddInstallation(Guid installationID)
        {
            BusinessLogic.InstallationFacade installation = null;

            // Only unknown IDs are added, so a repeated OpenSuccess or Reconnected does not throw
            // on Add or reset the timer again.
            if (!_installations.TryGetValue(installationID, out installation))
            {
                installation = BusinessLogic.InstallationManager.GetInstance().GetInstallation(installationID);
                // The value from the manager is stored even when it is null, unlike in
                // LicenseChangeNotification.
                _installations.Add(installationID, installation);

                if (_timer != null)
                {
                    // Pulls the next check forward to one second from now and restarts the daily
                    // cycle, so a new installation's license is reported promptly.
                    _timer.Change(new TimeSpan(0, 0, 0, 1, 0), TimeSpan.FromDays(1));
                }
            }
        }

        /// <summary>
        /// Only drops the ID, because this class never subscribes to installation events.
        /// </summary>
        private void RemoveInstallation(Guid installationID)
        {
            _installations.Remove(installationID);
        }

        #endregion

        #region Timer

        /// <summary>
        /// Runs on a thread-pool thread each time the timer fires.
        /// </summary>
        private void OnTimerExecution(object arg)
        {
            // With a fixed time configured, the timer is moved to the next occurrence of that time
            // and keeps its daily period.
            if ((_plannedHour > -1) && (_plannedMinute > -1))
            {
                DateTime now = DateTime.Now;
                DateTime start = new DateTime(now.Year, now.Month, now.Day, _plannedHour, _plannedMinute, 0, 0);
                // A start time that is not later than now moves to tomorrow. For example, at 14:20
                // with a planned 03:00, start becomes tomorrow 03:00, so the timer is due in 12 h
                // 40 min.
                if (start <= now)
                    start = start.AddDays(1);
                // Change is called from inside the callback, so the next run is counted from now
                // and not from the previous schedule.
                _timer.Change(start - now, TimeSpan.FromDays(1));
            }

            //Start an extra task for showing the dialog and message for the license notification
            System.Threading.Tasks.Task showDialog = new System.Threading.Tasks.Task(new Action(
                delegate
                {
                    ShowInformations();
                }));
            // The dialog work is handed to a task so the timer thread is freed at once;
            // ShowInformations then marshals to the Dispatcher by itself.
            showDialog.Start();
        }

        private void ShowInformations()
        {
            // Embedded configurations get neither the license dialog nor the update check that
            // follows it.
            if (SolneDor.Base.Configuration.ConfigurationManager.Conf.IsEmbedded) return;

            // A blocking Invoke moves the whole method, including the update check at its end,
            // onto the UI thread; the calling thread then returns without doing that work twice.
            if ((Dispatcher != null) && (!Dispatcher.CheckAccess()))
            {
                Dispatcher.Invoke(new Action(ShowInformations));
                return;
            }

            // With Dispatcher null this is false, so only the log entry is written, but the update
            // check at the end still runs.
            bool dispatcherAccess = ((Dispatcher != null) && Dispatcher.CheckAccess());
            var result = GetInformations();

            // The message is empty when no installation has a problem, which skips both the log
            // entry and the dialog.
            if (result != null)
            {
                if (result.Item1 != null && result.Item2 != null)
                {
                    if (!result.Item1.Equals(String.Empty) && !result.Item2.Equals(String.Empty))
                    {
                        var title = result.Item1;
                        var message = result.Item2;
                        var avActLicenses = result.Item3;

                        if (Log.IsInfoEnabled())
                            Log.Info("ShowInformations", (title + Environment.NewLine + message));
                        if (dispatcherAccess)
                        {
                            // A dialog is already open or waiting, so its view model is
                            // overwritten with the new summary; unlike LicenseChangeNotification,
                            // the old text is replaced, not prepended.
                            if (_info != null)
                            {
                                _info.Title = title;
                                _info.Message = message;
                                _info.AvailableLicenseActivations = avActLicenses;
                            }
                            else
                            {
                                // AvailableLicenseActivations carries the IDs of installations
                                // whose current user is an admin and whose license is a null
                                // license or has an expiration date.
                                _info = new ViewModels.LicenseCheckTimerViewModel();
                                _info.Title = title;
                                _info.Message = message;
                                _info.AvailableLicenseActivations = avActLicenses;

                                //Open license info dialog
                                LicenseCheckTimerDialog dialog = new LicenseCheckTimerDialog();
                                dialog.DataContext = _info;
                                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                Action dialogCall = new Action(delegate
                                {
                                    // Once the call returns, _info and the pending action are
                                    // cleared so the next daily check can open a fresh dialog.
                                    VmsDialogs.ShowDialog(Owner, dialog, GuiConstants.LicenseDialogWindowTimeOut);
                                    _info = null;
                                    _guiPauseFinished = null;
                                });

                                if (!GUIPause)  //GUI is currently free, we can call the dialog
                                    dialogCall();
                                else
                                    _guiPauseFinished = dialogCall; //we store the state for calling it later
                            }
                        }
                    }
                }
            }

            //if still no update timer is set , we set one after we checked the licenses
            if (!_updateTimerSet)
            {
                // The flag is set before the call, so even if CheckUpdate throws, it is not tried
                // again by this instance.
                _updateTimerSet = true;
                UpdateAndPatchTracker.CheckUpdate();
            }
        }

        /// <summary>
        /// Returns the title, a message that is empty unless at least one installation has a
        /// problem, and the installation IDs that qualify for activation.
        /// </summary>
        private Tuple<string, string, List<Guid>> GetInformations()
        {
            string title = TextResources.Resource1.LicenseTimer_Title;
            string message = String.Empty;
            List<Guid> avActLicenses = new List<Guid>();

            // With no installations, the message stays empty and no dialog is shown.
            if (_installations != null && _installations.Count > 0)
            {
                int iInstallations = _installations.Count;
                int iInvalidInstallations = 0;

                StringBuilder result = new StringBuilder();

                // Local time formatted with the general "G" pattern heads the message.
                string iso8601 = string.Format("{0:G}", DateTime.Now);
                result.AppendLine(iso8601);

                // The header and the closing description pick single or multi texts by the number
                // of tracked installations, counting those without problems too.
                if (iInstallations == 1)
                {
                    result.AppendLine(TextResources.Resource1.LicenseTimer_Problems_Single_Message);
                    result.AppendLine(String.Empty);
                }
                if (iInstallations > 1)
                {
                    result.AppendLine(TextResources.Resource1.LicenseTimer_Problems_Multi_Message);
                    result.AppendLine(String.Empty);
                }

                // Installations whose CurrentLicense is null add nothing to the message or to the
                // activation list.
                foreach (var installation in _installations.Values)
                {
                    // Read before the license checks because only admins are offered activation.
                    bool IsAdmin = installation.AuthAgent.CurrentUserIsAdmin;

                    var licenseInfo = installation.LicenseAgent.CurrentLicense;
                    if (licenseInfo != null)
                    {
                        // An installation is listed for activation when its license is a null
                        // license or has an expiration date above 0, and the current user is an
                        // admin; Contains keeps each ID in the list at most once.
                        if ((licenseInfo.IsNullLicense || (licenseInfo.ExpirationDate > 0)) && IsAdmin)
                        {
                            if (!avActLicenses.Contains(installation.InstallationID))
                                avActLicenses.Add(installation.InstallationID);
                        }
                        // Counts the problems found for this installation; any count above 0 puts
                        // the installation and its lines into the message.
                        int invalidStatements = 0;

                        StringBuilder inst = new StringBuilder();

                        // Emergency License
                        if (licenseInfo.IsEmergencyMode)
                        {
                            // The emergency text is filled with the Activate and Info menu labels.
                            string act = TextResources.Resource1.MenuLicenseActivate;
                            string info = TextResources.Resource1.MenuLicenseInfo;

                            var problemText = String.Format(TextResources.Resource1.LicenseTimer_Problem_EmergencyMode, act, info);

                            invalidStatements++;
                            inst.AppendLine(problemText);
                        }

                        if (licenseInfo.IsNullLicense)
                        {
                            //demo
                            var trialDuration = licenseInfo.TrialPeriodEnd - DateTime.Now;
                            // Casting to int truncates the days toward zero. For example, 2.9 days
                            // left shows 2, and an end half a day past shows 0.
                            var text = String.Format(TextResources.Resource1.LicenseTimer_Problem_DemoLicense, (int)trialDuration.TotalDays);

                            invalidStatements++;
                            inst.AppendLine(text);
                        }

                        // This branch runs whenever the trial end converts to a non-negative value
                        // through TimeConversion.DateTimeToLong.
                        if (Base.TimeConversion.DateTimeToLong(licenseInfo.TrialPeriodEnd) >= 0)
                        {
                            var trialDuration = licenseInfo.TrialPeriodEnd - DateTime.Now;
                            var serverVersion = installation.EntityAgent.ServerVersionAsString;
                            var supportedVersion = licenseInfo.SupportedVersion;
                            string text;

                            if (!IsVersionSupportedByLicense(serverVersion, supportedVersion))
                            {
                                //[ERROR] - can't support current version 
                                text = String.Format(TextResources.Resource1.LicenseTimer_Problem_TrialLicense_Software, serverVersion, (int)trialDuration.TotalDays);
                            }
                            else
                            {
                                //[WARNING] - free trial running                          
                                string act = TextResources.Resource1.MenuLicenseActivate;
                                string info = TextResources.Resource1.MenuLicenseInfo;

                                // The version is supported, so the hardware trial text is filled
                                // with the menu labels and the whole days left.
                                text = String.Format(TextResources.Resource1.LicenseTimer_Problem_TrialLicense_Hardware, act, info, (int)trialDuration.TotalDays);
                            }

                            invalidStatements++;
                            inst.AppendLine(text);
                        }
                        // A positive ExpirationDate reuses the demo license text, counting days to
                        // that date, which TimeConversion.LongToDateTime turns back into a
                        // DateTime.
                        if (licenseInfo.ExpirationDate > 0)
                        {
                            //demo
                            var expirationTime = Base.TimeConversion.LongToDateTime(licenseInfo.ExpirationDate) - DateTime.Now;
                            var text = String.Format(TextResources.Resource1.LicenseTimer_Problem_DemoLicense, (int)expirationTime.TotalDays);

                            invalidStatements++;
                            inst.AppendLine(text);
                        }

                        if (licenseInfo.NotForResale)
                        {
                            //[WARN]
                            string text = TextResources.Resource1.LicenseTimer_Problem_NotForResale;
                            // Not-for-resale licenses are always reported when the flag is set, in
                            // addition to any other problems of the installation.
                            invalidStatements++;
                            inst.AppendLine(text);
                        }

                        // Installations without any problem add nothing, so with a single
                        // installation the whole message hinges on this test.
                        if (invalidStatements > 0)
                        {
                            iInvalidInstallations++;

                            if (iInstallations > 1)
                            {
                                // The localized name is written above the problem lines only when
                                // several installations are tracked, so the user can tell them
                                // apart.
                                result.AppendLine(((BusinessLogic.IEntityRepository)installation.EntityAgent).GetLightweightEntity(0).LocalizedName);
                            }
                            result.AppendLine(inst.ToString());
                        }
                    }
                }

                // The closing description is added even when no installation had problems, but
                // then the message is discarded below.
                if (iInstallations == 1)
                {
                    result.AppendLine(TextResources.Resource1.LicenseTimer_Problems_Single_Description);
                }
                if (iInstallations > 1)
                {
                    result.AppendLine(TextResources.Resource1.LicenseTimer_Problems_Multi_Description);
                }

                // The message is kept only when at least one installation had problems, which is
                // what makes ShowInformations skip the dialog otherwise.
                message = iInvalidInstallations > 0 ? result.ToString() : String.Empty;
            }

            // The activation list is returned even when the message is empty, but ShowInformations
            // only uses it when it opens or updates a dialog.
            return new Tuple<string, string, List<Guid>>(title, message, avActLicenses);
        }
        #endregion

        #region Helper
        /// <summary>
        /// Returns true when the license's major.minor.patch is equal to or above the server's. For
        /// example, license "2.6.0" against server "2.5.3" passes on the minor number, and "2.5.3"
        /// against "2.5.3" passes on the patch.
        /// </summary>
        private bool IsVersionSupportedByLicense(string serverVersion, string licenseSupportedVersion)
        {
            bool isSupported = false;

            // A null or empty version on either side counts as not supported.
            if ((serverVersion != null) && !serverVersion.Equals(String.Empty) &&
                (licenseSupportedVersion != null) && !licenseSupportedVersion.Equals(String.Empty))
            {
                string[] serverVersionSnippets = serverVersion.Split('.');
                byte[] serverVersionNumbers = new byte[serverVersionSnippets.Length];

                for (var i = 0; i < serverVersionSnippets.Length; i++)
                {
                    // A part that is not a number or does not fit in a byte, like "x" or "300",
                    // becomes 0 because TryParse writes 0 when it fails.
                    byte.TryParse(serverVersionSnippets[i], out serverVersionNumbers[i]);
                }

                string[] licenseSupportedVersionSnippets = licenseSupportedVersion.Split('.');
                byte[] licenseSupportedVersionNumbers = new byte[licenseSupportedVersionSnippets.Length];

                for (var i = 0; i < licenseSupportedVersionSnippets.Length; i++)
                {
                    byte.TryParse(licenseSupportedVersionSnippets[i], out licenseSupportedVersionNumbers[i]);
                }

                // Both versions need at least three parts; anything after the third part is
                // ignored, so "2.5" always counts as not supported.
                if ((serverVersionNumbers.Length >= 3) && (licenseSupportedVersionNumbers.Length >= 3))
                {
                    // A higher major version supports the server regardless of the minor and patch
                    // parts.
                    if (licenseSupportedVersionNumbers[0] > serverVersionNumbers[0])
                    {
                        isSupported = true;
                    }
                    // With equal majors, a higher minor version is enough.
                    if ((licenseSupportedVersionNumbers[0] == serverVersionNumbers[0]) && (licenseSupportedVersionNumbers[1] > serverVersionNumbers[1]))
                    {
                        isSupported = true;
                    }
                    // With equal major and minor, the patch must be at least the server's, so an
                    // exact match counts as supported.
                    if ((licenseSupportedVersionNumbers[0] == serverVersionNumbers[0]) && (licenseSupportedVersionNumbers[1] == serverVersionNumbers[1]) && (licenseSupportedVersionNumbers[2] >= serverVersionNumbers[2]))
                    {
                        isSupported = true;
                    }
                }
            }

            // The three checks are exclusive, so at most one of them sets the result.
            return isSupported;
        }
        #endregion




    }


}
