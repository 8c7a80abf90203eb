/*
 * Finds joystick drivers and turns their raw events into this manager's own events. Axis drivers
 * are added when the command-line option is set, and DirectInput drivers are added depending on
 * configuration. Init must run after construction: it fills Drivers, subscribes to every driver
 * event and builds one configuration per driver in _configurations. Each incoming event passes the
 * same gates: configuration mode first, then the enabled flag, then the per-joystick
 * configuration. Only then is it raised as ButtonAction, JoystickMove, JogMove, ShuttleMove or
 * VirtualSequenceTriggered, or consumed locally for mouse emulation. Dispose unsubscribes the same
 * handlers Init added, disposes the drivers and empties Drivers.
 */
using System;
using System.Timers;
using System.Collections.Generic;

using SolneDor.DataAccess.Joystick;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using System.Threading;
using System.Reflection;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SolneDor.BusinessLogic.Joystick
{
    public class JoystickManagerImpl : JoystickManager
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region values

        /// <summary>
        /// Keyed by each driver's JosytickId and filled only in Init. Dictionary.Add throws
        /// ArgumentException if two drivers report the same id.
        /// </summary>
        protected readonly Dictionary<long, JoystickDriver> Drivers;
        /// <summary>
        /// One entry per driver, built by ApplyConfigurations and replaced by
        /// SetJoystickConfiguration. Handlers read it through GetConfiguration, which falls back to
        /// the driver default when an id has no entry.
        /// </summary>
        private readonly Dictionary<long, JoystickConfiguration> _configurations;
        /// <summary>
        /// AXIS_MIN and AXIS_MAX bound the output of NormalizeValue and are exposed as AxisMinValue
        /// and AxisMaxValue.
        /// </summary>
        internal const int AXIS_MIN = -10000;
        internal const int AXIS_MAX = 10000;
        /// <summary>
        /// Used twice: magnitudes below this are zeroed in NormalizeValue, and FireJoystickMove
        /// needs a change larger than this on some axis before it raises a new event.
        /// </summary>
        private const int AXIS_DEAD_ZONE = 500;
        /// <summary>
        /// Static, so ids from GetJoystickID are shared by every manager instance in the process.
        /// </summary>
        private static int JoystickIDState = 0;
        private readonly MouseEmulator _mouseEmulator;
        /// <summary>
        /// True only while a MouseEmulationStart button is held. While it is set, FireJoystickMove
        /// steers the pointer instead of reporting X and Y.
        /// </summary>
        private bool _mouseEmulationEnabled;
        /// <summary>
        /// Set by StartConfigurationMode and invoked from the button-down handlers only while
        /// _configMode is true.
        /// </summary>
        private Action<long, long> _configButtonDelegate;
        private Action<long, long> _configVirtualButtonDelegate;
        private bool _configMode;
        /// <summary>
        /// One-shot 100 ms timer that delays shuttle events. Its callback reads _joystickId and
        /// _joystickValue when it fires, not when it was started.
        /// </summary>
        private readonly System.Timers.Timer _timer;
        /// <summary>
        /// Last shuttle source and value, written by FireShuttleMove and read on the timer thread.
        /// A single pair serves all joysticks, so the latest write before the timer fires wins.
        /// </summary>
        private long _joystickId;
        private long _joystickValue;
        #endregion

        #region internals

        /// <summary>
        /// Interlocked.Increment makes concurrent callers get distinct values. The first call
        /// returns 1, because the counter starts at 0 and the incremented value is returned.
        /// </summary>
        internal static int GetJoystickID()
        {
            return Interlocked.Increment(ref JoystickIDState);
        }
        #endregion

        #region constructor

        /// <summary>
        /// Last normalized X, Y and Z actually raised per joystick. FireJoystickMove compares new
        /// values against it to suppress repeats.
        /// </summary>
        private readonly Dictionary<long, long[]> _joystickMoveCache = new Dictionary<long, long[]>();

        protected internal JoystickManagerImpl() 
        {
            // AutoReset false makes the timer fire once per Start rather than repeatedly.
            _timer = new System.Timers.Timer(100) { AutoReset = false };
            // The null-conditional invoke means that if every ShuttleMove handler was removed
            // before the timer elapsed, nothing is raised.
            _timer.Elapsed += (sender, args) => ShuttleMove?.Invoke(_joystickId, _joystickValue);
            Drivers = new Dictionary<long, JoystickDriver>();
            _configurations = new Dictionary<long, JoystickConfiguration>();
            _mouseEmulator = new MouseEmulator();
            _mouseEmulationEnabled = false;
        }

        /// <summary>
        /// Must be called once after construction; a second call would fail on duplicate dictionary
        /// keys. For the MobileMonitoringClient product it returns at once, leaving Drivers and
        /// _configurations empty. JoystickIds then yields nothing and GetJoystickConfiguration
        /// throws for any id.
        /// </summary>
        internal void Init()
        {

            // Axis currently not supported in new MMC
            if (ProductInfo.CurrentProduct == Product.MobileMonitoringClient)
            {
                return;
            }
            // Axis Keyboard -> Enable only on command line option
            if (CommandLineArguments.Current.EnableAxisJoystick)
            {
                // Axis drivers are only discovered when the command-line flag is set. Dispose
                // checks the same flag before shutting the Axis factory down.
                foreach (JoystickDriver driver in AxisJoystickDriverFactory.GetDrivers())
                {
                    Drivers.Add(driver.JosytickId, driver);
                }
            }

            // Directx/Racing Panel -> either for Anywhere Clients with autos detection or explicit config for old version backwards compatibility 
            if (ConfigurationManager.Conf.UseDirectXJoystickInAnywhereClient || !ConfigurationManager.Conf.IsAnywhereClient)
            {
                // If DirectInput discovery throws, the exception is logged and replaced by an
                // empty list. Axis drivers found above are still wired up and configured.
                IEnumerable<JoystickDriver> directxDrivers;
                try
                {
                    directxDrivers = DirectInputJoystickDriverFactory.GetDrivers();
                }
                catch (Exception ex)
                {
                    Log.Warn(nameof(Init), ex.Message);
                    Log.Warn(nameof(Init), ex.Source);
                    Log.Warn(nameof(Init), ex.StackTrace);
                    directxDrivers = new List<JoystickDriver>();
                }
                foreach (JoystickDriver driver in directxDrivers)
                {
                    Drivers.Add(driver.JosytickId, driver);
                }
            }

            // With no drivers, no handlers are attached and no configurations are built.
            if (Drivers.Count == 0)
            {
                Log.Info(nameof(Init), "No Joystick found");
                return;
            }
            foreach (JoystickDriver driver in Drivers.Values)
            {
                Log.Info(nameof(Init), "Found Joystick: ID = " + driver.JosytickId + ", Name = " + driver.Name);
                // This list of subscriptions is mirrored in Dispose. A handler added here and not
                // removed there keeps the driver referencing this manager.
                driver.ButtonDown += OnJoystickButtonDown;
                driver.ButtonUp += OnJoystickButtonUp;
                driver.VirtualButtonDown += OnVirtualJoystickButtonDown;
                driver.VirtualButtonUp += OnJoystickVirtualButtonUp;
                driver.VirtualSequenceCompleted += OnVirtualSequenceCompleted;
                driver.JoystickMove += FireJoystickMove;
                driver.JogMove += FireJogMove;
                driver.ShuttleMove += FireShuttleMove;
            }
            // Runs after subscription but within Init. Until it finishes, a handler called for a
            // driver without a stored entry gets that driver's default configuration from
            // GetConfiguration.
            ApplyConfigurations();
        }

        #endregion

        #region destructor

        /// <summary>
        /// Unsubscribes first so no handler runs on a driver being disposed. Only the four concrete
        /// driver types checked below are disposed; any other driver is only unsubscribed. Drivers
        /// is cleared at the end, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (Drivers != null && Drivers.Count > 0)
            {
                // disable joystickdrivers
                foreach (var driver in Drivers.Values)
                {
                    driver.ButtonDown -= OnJoystickButtonDown;
                    driver.ButtonUp -= OnJoystickButtonUp;
                    driver.VirtualButtonDown -= OnVirtualJoystickButtonDown;
                    driver.VirtualButtonUp -= OnJoystickVirtualButtonUp;
                    driver.VirtualSequenceCompleted -= OnVirtualSequenceCompleted;
                    driver.JoystickMove -= FireJoystickMove;
                    driver.JogMove -= FireJogMove;
                    driver.ShuttleMove -= FireShuttleMove;
                }
                // dispose drivers
                foreach (KeyValuePair<long, JoystickDriver> pair in this.Drivers)
                {
                    if (pair.Value is AxisT8311JoystickDriver)
                    {
                        ((AxisT8311JoystickDriver)pair.Value).Dispose();
                    }

                    if (pair.Value is AxisT8312KeypadDriver)
                    {
                        ((AxisT8312KeypadDriver)pair.Value).Dispose();
                    }

                    if (pair.Value is AxisT8313JogDialDriver)
                    {
                        ((AxisT8313JogDialDriver)pair.Value).Dispose();
                    }

                    if (pair.Value is DirectInputJoystickDriver)
                    {
                        ((DirectInputJoystickDriver)pair.Value).Dispose();
                    }
                }
                if (CommandLineArguments.Current.EnableAxisJoystick)
                {
                    AxisJoystickDriverFactory.ShutDown();
                }

                Drivers.Clear();
            }
        }

        #endregion

        #region private helper methods

        /// <summary>
        /// For each driver, starts from its default configuration and overlays the legacy global
        /// settings. It then prefers a saved configuration whose InstanceID matches. If one exists,
        /// it replaces the default and legacy values entirely, except for the fields copied from
        /// the driver below. Example: a saved entry with Enabled false wins even when
        /// UseDirectXJoystickControl is true.
        /// </summary>
        private void ApplyConfigurations()
        {
            foreach (JoystickDriver driver in Drivers.Values)
            {
                JoystickConfiguration driverConfiguration = driver.GetDefaultConfiguration();

                ApplyBackCompatConfiguration(ref driverConfiguration);

                // List.Find returns the first match or null. When two saved entries share an
                // InstanceID, only the first is used.
                JoystickConfiguration configuration = ConfigurationManager.Conf.JoystickConfigurations.Find(c => c.InstanceID == driverConfiguration.InstanceID);
                if (configuration == null)
                {
                    configuration = driverConfiguration;
                }

                // overwrite relevant parameters in configuration from driver
                configuration.ID = driver.JosytickId;
                configuration.Name = driver.Name;
                // Keypad drivers keep their own copy of the timeout and sequence flag, so these
                // are pushed to the driver here as well as stored.
                if (driver is AxisT8312KeypadDriver)
                {
                    ((AxisT8312KeypadDriver)driver).VirtualButtonTimeout = configuration.VirtualButtonsTimeout;
                    ((AxisT8312KeypadDriver)driver).VirtualSequenceEnabled = configuration.VirtualSequenceEnabled;
                    ((AxisT8312KeypadDriver)driver).UpdateConfiguration(configuration);
                }

                // Availability fields always come from the driver default, so a saved
                // configuration cannot claim virtual buttons or sequences the hardware does not
                // offer.
                configuration.VirtualButtonsAvailable = driverConfiguration.VirtualButtonsAvailable;
                configuration.NumberOfVirtualButtons = driverConfiguration.NumberOfVirtualButtons;
                configuration.VirtualSequenceAvailable = driverConfiguration.VirtualSequenceAvailable;

                // Keys match Drivers because both use driver.JosytickId.
                _configurations.Add(driver.JosytickId, configuration);
            }
        }

        
        /// <summary>
        /// Overrides Enabled and ZAxisEnabled from global settings, then appends legacy button
        /// mappings. Mouse emulation puts emulation start on button 0 and left click on button 3. A
        /// disabled Z axis puts jog left on button 1 and jog right on button 2. Entries are
        /// appended, and the button handlers use List.Find, so a default mapping for the same
        /// button number wins over these.
        /// </summary>
        private void ApplyBackCompatConfiguration(ref JoystickConfiguration conf)
        {
            // overwrite with old back compat
            conf.Enabled = ConfigurationManager.Conf.UseDirectXJoystickControl;
            conf.ZAxisEnabled = ConfigurationManager.Conf.UseDirectXJoystick3Axis;

            if (ConfigurationManager.Conf.UseDirectXJoystickMouseEmulation)
            {
                JoystickButtonAction ba = new JoystickButtonAction()
                {
                    Category = JoystickButtonActionCategory.MouseEmulation,
                    Type = JoystickButtonActionType.MouseEmulationStart
                };
                JoystickButtonConfiguration bc = new JoystickButtonConfiguration()
                {
                    ButtonNumber = 0,
                    ButtonAction = ba
                };
                conf.ButtonConfigurations.Add(bc);

                ba = new JoystickButtonAction()
                {
                    Category = JoystickButtonActionCategory.MouseEmulation,
                    Type = JoystickButtonActionType.MouseEmulationLeftButton
                };
                bc = new JoystickButtonConfiguration()
                {
                    ButtonNumber = 3,
                    ButtonAction = ba
                };
                conf.ButtonConfigurations.Add(bc);
            }

            // Z axis disabled -> z as jog -> buttons left and right
            if (!conf.ZAxisEnabled)
            {
                JoystickButtonAction ba = new JoystickButtonAction()
                {
                    Category = JoystickButtonActionCategory.JogWheel,
                    Type = JoystickButtonActionType.JogWheelLeft
                };
                JoystickButtonConfiguration bc = new JoystickButtonConfiguration()
                {
                    ButtonNumber = 1,
                    ButtonAction = ba
                };
                conf.ButtonConfigurations.Add(bc);

                ba = new JoystickButtonAction()
                {
                    Category = JoystickButtonActionCategory.JogWheel,
                    Type = JoystickButtonActionType.JogWheelRight
                };
                bc = new JoystickButtonConfiguration()
                {
                    ButtonNumber = 2,
                    ButtonAction = ba
                };
                conf.ButtonConfigurations.Add(bc);
            }

        }
        /// <summary>
        /// Throws ArgumentException via GetConfiguration for an id that is in neither dictionary.
        /// </summary>
        private bool IsEnabled(long joystickID)
        {
            return GetConfiguration(joystickID).Enabled;
        }
        /// <summary>
        /// Falls back to a fresh driver default when no configuration is stored. Changes to that
        /// fallback object are not kept, because it is never added to _configurations.
        /// </summary>
        private JoystickConfiguration GetConfiguration(long joystickID)
        {
            JoystickConfiguration conf;
            if (!_configurations.TryGetValue(joystickID, out conf))
            {
                JoystickDriver driver;
                if (!Drivers.TryGetValue(joystickID, out driver))
                {
                    throw new ArgumentException("Unknown joystick id: " + joystickID);
                }
                conf = driver.GetDefaultConfiguration();
            }

            return conf;
        }

        /// <summary>
        /// Splits the magnitude into bands and maps each with the Transform extension, then
        /// restores the sign. Bands: below 500 gives 0. 500 to 3999 goes to the 0–3500 band. 4000
        /// to 7999 goes to 3500–7000. 8000 to 9999 goes to 7000–10000. 10000 or more is clamped to
        /// 10000. Examples: -300 gives 0, and 15000 gives 10000, as does AXIS_MAX exactly.
        /// </summary>
        private int NormalizeValue(int v)
        {
            int val = v;
            int sign = 1;
            if (v < 0)
            {
                sign = -1;
                val = -1 * v;
            }
            // create dead zone around middle
            if (val < AXIS_DEAD_ZONE)
            {
                val = 0;
            }
            // joystick values should not be linear, but have a greater weighting in the middle -> quadratic splines do this
            else if (val < 4000) // transform first part and shift output to start with 0
            {
                val = val.Transform(AXIS_DEAD_ZONE, 4000, 0, 3500);
            }
            else if (val < 8000) // transform middle and shift output to start with 3500
            {
                // AXIS_MAX - 3000 is 7000, so the middle band ends where the last band starts and
                // the output has no gap.
                val = val.Transform(4000, 8000, 3500, AXIS_MAX - 3000);
            }
            else if (val < AXIS_MAX) // transform last part and shift output to start with 7000
            {
                val = val.Transform(8000, AXIS_MAX, 7000, AXIS_MAX);
            }
            else
            {
                val = AXIS_MAX;
            }
            return sign * val;
        }

        #endregion

        #region event handling

        /// <summary>
        /// Gate order is configuration mode, enabled flag, then whether anyone listens. The
        /// pipeline is: Y is negated if reverted, Z is zeroed if disabled, all three are
        /// normalized, mouse emulation is applied, then repeats are filtered against
        /// _joystickMoveCache. The (int) casts assume driver values fit in int.
        /// </summary>
        private void FireJoystickMove(long joystickId, long x, long y, long z)
        {
            if (_configMode)
            {
                // during configuration -> no events - just notify config event handlers
                return;
            }
            // joystick is disabled -> ignore messages
            if (!IsEnabled(joystickId))
            {
                return;
            }
            if (JoystickMove != null)
            {
                long newX = x;
                long newY = y;
                long newZ = z;
                var conf = GetConfiguration(joystickId);
                // Negation happens before NormalizeValue, which is symmetric, so reverting and
                // normalizing commute.
                if (conf.YAxisReverted)
                {
                    newY = -1 * newY;
                }
                if (!conf.ZAxisEnabled)
                {
                    newZ = 0;
                }
                newX = NormalizeValue((int)newX);
                newY = NormalizeValue((int)newY);
                newZ = NormalizeValue((int)newZ);

                long[] cache;
                bool fireEvent;
                // Normalized values are divided by 200 for the pointer, so full deflection 10000
                // moves 50 per call. Y is negated for screen direction. X and Y are then reported
                // as 0, so listeners see only Z while emulation is active.
                if (_mouseEmulationEnabled)
                {
                    int emuX = (int)(newX / 200);
                    int emuY = (int)(newY / 200);
                    _mouseEmulator.ContiniousMove(emuX, -1 * emuY);
                    newX = 0;
                    newY = 0;
                }

                // A joystick with no cache entry is treated as resting at 0,0,0.
                if (!_joystickMoveCache.TryGetValue(joystickId, out cache))
                {
                    cache = new long[3] { 0, 0, 0 };
                }
                // if 0 values do not fire event on first move
                if (newX == 0 && newY == 0 && newZ == 0)
                {
                    // An all-zero move only fires if the last raised move was non-zero, which
                    // reports the return to centre once. An all-zero first move therefore fires
                    // nothing.
                    fireEvent = cache[0] != 0 || cache[1] != 0 || cache[2] != 0;
                }
                // if not 0 then only fire event on value change
                else
                {
                    // Compared against the last raised values, not the last received ones, so slow
                    // drift adds up until it exceeds 500. Example: cache X 3000, new X 3400 gives
                    // a difference of 400, so no event and the cache keeps 3000. New X 3600 gives
                    // 600, so the event fires and the cache becomes 3600.
                    fireEvent = Math.Abs(newX - cache[0]) > AXIS_DEAD_ZONE
                                        || Math.Abs(newY - cache[1]) > AXIS_DEAD_ZONE
                                        || Math.Abs(newZ - cache[2]) > AXIS_DEAD_ZONE;
                }
                if (fireEvent)
                {
                    if (JoystickMove != null)
                    {
                        JoystickMove(joystickId, newX, newY, newZ);
                    }
                    // A new array replaces the entry, so the cache only changes when an event is
                    // raised.
                    _joystickMoveCache[joystickId] = new long[] { newX, newY, newZ };
                }
            }
        }

        /// <summary>
        /// In configuration mode the press goes only to the configuration delegate. Otherwise
        /// physical buttons are ignored whenever virtual buttons or sequences are enabled; those
        /// are served by the virtual handlers instead. The mapping is looked up by ButtonNumber;
        /// unmapped buttons, actions of type None and actions filtered by installation are dropped.
        /// Mouse emulation actions are handled locally and never reach ButtonAction.
        /// </summary>
        protected void OnJoystickButtonDown(long joystickId, long buttonId)
        {
            if (_configMode)
            {
                // during configuration -> no events - just notify config event handlers
                if (_configButtonDelegate != null)
                {
                    _configButtonDelegate(joystickId, buttonId);
                }
                return;
            }
            // joystick is disabled -> ignore messages
            if (!IsEnabled(joystickId))
            {
                return;
            }
            JoystickConfiguration conf = GetConfiguration(joystickId);
            if (conf.VirtualButtonsEnabled || conf.VirtualSequenceEnabled)
            {
                return;
            }
            var buttonConf = conf.ButtonConfigurations.Find(bc => bc.ButtonNumber == buttonId);
            if (buttonConf?.ButtonAction != null)
            {
                //return if action does not apply for current installation selection
                if (!IsActionSupportedInConnectedInstallations(buttonConf.ButtonAction))
                {
                    return;
                }

                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.None)
                {
                    return;
                }
                // might be moved to button image in future releases
                buttonConf.ButtonAction.ButtonDown = true;

                bool fireEvent = true;
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationStart)
                {
                    // Only sets the flag. Pointer movement then happens in FireJoystickMove on the
                    // next axis event.
                    _mouseEmulationEnabled = true;
                    fireEvent = false;
                }
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationLeftButton)
                {
                    _mouseEmulator.Button(0, true);
                    fireEvent = false;
                }
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationRightButton)
                {
                    _mouseEmulator.Button(1, true);
                    fireEvent = false;
                }
                if (fireEvent && ButtonAction != null)
                {
                    ButtonAction(joystickId, buttonConf.ButtonAction);
                }
            }
        }

        /// <summary>
        /// Without a multi-installation login every action passes. With one, only the six listed
        /// categories pass and every other category is dropped before ButtonDown is touched.
        /// </summary>
        private bool IsActionSupportedInConnectedInstallations(JoystickButtonAction joystickButtonAction)
        {
            if (!JoystickManagerFactory.IsMultiInstallationLogin())
            {
                return true;
            }

            if (joystickButtonAction.Category == JoystickButtonActionCategory.ScreenLayers ||
                joystickButtonAction.Category == JoystickButtonActionCategory.PTZ ||
                joystickButtonAction.Category == JoystickButtonActionCategory.MouseEmulation ||
                joystickButtonAction.Category == JoystickButtonActionCategory.ScreenMgmt ||
                joystickButtonAction.Category == JoystickButtonActionCategory.JogWheel ||
                joystickButtonAction.Category == JoystickButtonActionCategory.SystemDesk)
            {
                //this Category Actions are only running on the primary installation
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors OnJoystickButtonDown with the same gates. In configuration mode the release is
        /// not forwarded to any delegate, so configuration only sees presses.
        /// </summary>
        private void OnJoystickButtonUp(long joystickId, long buttonId)
        {
            if (_configMode)
            {
                // during configuration -> no events - just notify config event handlers
                return;
            }
            // joystick is disabled -> ignore messages
            if (!IsEnabled(joystickId))
            {
                return;
            }
            JoystickConfiguration conf = GetConfiguration(joystickId);
            if (conf.VirtualButtonsEnabled || conf.VirtualSequenceEnabled)
            {
                return;
            }
            var buttonConf = conf.ButtonConfigurations.Find(bc => bc.ButtonNumber == buttonId);
            if (buttonConf?.ButtonAction != null)
            {
                //return if action does not apply for current installation selection
                if (!IsActionSupportedInConnectedInstallations(buttonConf.ButtonAction))
                {
                    return;
                }

                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.None)
                {
                    return;
                }

                // might be moved to button image in future releases
                buttonConf.ButtonAction.ButtonDown = false;

                bool fireEvent = true;
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationStart)
                {
                    // Clearing the flag alone would leave the last continuous move running.
                    // ContiniousMove(0, 0) stops the pointer.
                    _mouseEmulationEnabled = false;

                    _mouseEmulator.ContiniousMove(0, 0);
                    fireEvent = false;
                }
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationLeftButton)
                {
                    _mouseEmulator.Button(0, false);
                    fireEvent = false;
                }
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationRightButton)
                {
                    _mouseEmulator.Button(1, false);
                    fireEvent = false;
                }

                if (fireEvent && ButtonAction != null)
                {
                    ButtonAction(joystickId, buttonConf.ButtonAction);
                }
            }
        }

        /// <summary>
        /// Gated the opposite way to physical buttons: it acts only when virtual buttons are
        /// enabled and sequences are not. Mappings come from VirtualButtonConfigurations. In
        /// configuration mode the press goes to the separate virtual delegate.
        /// </summary>
        private void OnVirtualJoystickButtonDown(long joystickId, long buttonId)
        {
            if (_configMode)
            {
                // during configuration -> no events - just notify config event handlers
                if (_configVirtualButtonDelegate != null)
                {
                    _configVirtualButtonDelegate(joystickId, buttonId);
                }
                return;
            }
            // joystick is disabled -> ignore messages
            if (!IsEnabled(joystickId))
            {
                return;
            }
            JoystickConfiguration conf = GetConfiguration(joystickId);
            if (!conf.VirtualButtonsEnabled || conf.VirtualSequenceEnabled)
            {
                return;
            }
            var buttonConf = conf.VirtualButtonConfigurations.Find(bc => bc.ButtonNumber == buttonId);
            if (buttonConf?.ButtonAction != null)
            {
                //return if action does not apply for current installation selection
                if (!IsActionSupportedInConnectedInstallations(buttonConf.ButtonAction))
                {
                    return;
                }

                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.None)
                {
                    return;
                }
                // might be moved to button image in future releases
                buttonConf.ButtonAction.ButtonDown = true;
                bool fireEvent = true;
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationStart)
                {
                    _mouseEmulationEnabled = true;
                    fireEvent = false;
                }
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationLeftButton)
                {
                    _mouseEmulator.Button(0, true);
                    fireEvent = false;
                }
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationRightButton)
                {
                    _mouseEmulator.Button(1, true);
                    fireEvent = false;
                }
                if (fireEvent && ButtonAction != null)
                {
                    ButtonAction(joystickId, buttonConf.ButtonAction);
                }
            }
        }

        /// <summary>
        /// Raised with the source and target decoded from a completed keypad sequence.
        /// </summary>
        public event Action<JoystickButtonSequence> VirtualSequenceTriggered;

        /// <summary>
        /// Expects at least 4 entries: source type, source id, target type, target id, optionally
        /// followed by a tile marker and tile id (6 entries). A shorter list and an unknown target
        /// type raise nothing.
        /// </summary>
        private void OnVirtualSequenceCompleted(long joystickId, List<long> sequence)
        {
            // Unlike the button handlers, nothing checks configuration mode, the enabled flag or
            // VirtualSequenceEnabled here, so a completed sequence is decoded in any state.
            if (sequence.Count >= 4)
            {
                long first = sequence[0];
                long second = sequence[1];

                JoystickButtonSequence seq = new JoystickButtonSequence();
                bool fireEvent = false;

                // An unrecognized first entry leaves Source and SourceId unset, yet the event
                // still fires if the target is recognized. For a temporary layer the id goes to
                // DimensionIdOfTemporaryLayer and SourceId stays unset.
                switch (first)
                {
                    case AxisT8312KeypadDriver.VIRTUAL_BUTTON_PRESSED_PREDEFINED:
                        seq.Source = Source.PREDEFINED_LAYER;
                        seq.SourceId = second;  
                        break;
                    case AxisT8312KeypadDriver.VIRTUAL_BUTTON_PRESSED_CAMERA:
                        seq.Source = Source.CAMERA;
                        seq.SourceId = second;
                        break;
                    case AxisT8312KeypadDriver.VIRTUAL_BUTTON_PRESSED_TEMP_LAYER:
                        seq.Source = Source.TEMPORARY_LAYER;
                        seq.DimensionIdOfTemporaryLayer = second;
                        break;
                    case AxisT8312KeypadDriver.VIRTUAL_BUTTON_PRESSED_MAP:
                        seq.Source = Source.MAP;
                        seq.SourceId = second;
                        break;
                    case AxisT8312KeypadDriver.VIRTUAL_BUTTON_PRESSED_WEB_CONTROL:
                        seq.Source = Source.WEBPAGE;
                        seq.SourceId = second;
                        break;
                }

                long third = sequence[2];

                if (third == AxisT8312KeypadDriver.VIRTUAL_BUTTON_PRESSED_WINDOW)
                {
                    long wndId = sequence[3];
                    seq.MainTarget = Target.WINDOW;
                    seq.MainTargetId = wndId;
                    // Exactly six entries are required for a sub-target. Lists of five or of seven
                    // and more ignore everything after the fourth entry.
                    if (sequence.Count == 6)
                    {
                        long forth = sequence[4];
                        long tileId = sequence[5];
                        // only tiles allowed here
                        if (forth == AxisT8312KeypadDriver.VIRTUAL_BUTTON_PRESSED_TILE)
                        {
                            seq.SubTarget = Target.TILE;
                            seq.SubTargetId = tileId;
                        }
                    }
                    fireEvent = true;
                }
                else if (third == AxisT8312KeypadDriver.VIRTUAL_BUTTON_PRESSED_AGENT)
                {
                    long agentId = sequence[3];
                    seq.MainTarget = Target.DISPLAY_AGENT;
                    seq.MainTargetId = agentId;
                    if (sequence.Count == 6)
                    {
                        long forth = sequence[4];
                        long tileId = sequence[5];
                        // only tiles allowed for now
                        if (forth == AxisT8312KeypadDriver.VIRTUAL_BUTTON_PRESSED_TILE)
                        {
                            seq.SubTarget = Target.TILE;
                            seq.SubTargetId = tileId;
                        }
                    }
                    fireEvent = true;
                }
                if (fireEvent)
                {
                    FireVirtualSequenceTriggered(seq);
                }
            }
        }

        private void FireVirtualSequenceTriggered(JoystickButtonSequence sequence)
        {
            if (VirtualSequenceTriggered != null)
            {
                VirtualSequenceTriggered(sequence);
            }
        }

        /// <summary>
        /// Mirrors OnVirtualJoystickButtonDown for releases. As with physical buttons,
        /// configuration mode swallows the release without calling any delegate.
        /// </summary>
        private void OnJoystickVirtualButtonUp(long joystickId, long buttonId)
        {
            if (_configMode)
            {
                // during configuration -> no events - just notify config event handlers
                return;
            }
            // joystick is disabled -> ignore messages
            if (!IsEnabled(joystickId))
            {
                return;
            }
            JoystickConfiguration conf = GetConfiguration(joystickId);
            if (!conf.VirtualButtonsEnabled || conf.VirtualSequenceEnabled)
            {
                return;
            }
            var buttonConf = conf.VirtualButtonConfigurations.Find(bc => bc.ButtonNumber == buttonId);
            if (buttonConf?.ButtonAction != null)
            {
                //return if action does not apply for current installation selection
                if (!IsActionSupportedInConnectedInstallations(buttonConf.ButtonAction))
                {
                    return;
                }

                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.None)
                {
                    return;
                }

                // might be moved to button image in future releases
                buttonConf.ButtonAction.ButtonDown = false;

                bool fireEvent = true;
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationStart)
                {
                    _mouseEmulationEnabled = false;

                    _mouseEmulator.ContiniousMove(0, 0);
                    fireEvent = false;
                }
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationLeftButton)
                {
                    _mouseEmulator.Button(0, false);
                    fireEvent = false;
                }
                if (buttonConf.ButtonAction.Type == JoystickButtonActionType.MouseEmulationRightButton)
                {
                    _mouseEmulator.Button(1, false);
                    fireEvent = false;
                }
                if (fireEvent && ButtonAction != null)
                {
                    ButtonAction(joystickId, buttonConf.ButtonAction);
                }
            }
        }

        /// <summary>
        /// Does not raise ShuttleMove directly. It stores the latest value and starts the one-shot
        /// timer, so listeners receive it about 100 ms later on the timer's thread. Values arriving
        /// while the timer is pending overwrite the stored pair, and the callback reports whichever
        /// was written last.
        /// </summary>
        private void FireShuttleMove(long joystickId, long val)
        {
            if (_configMode)
            {
                // during configuration -> no events - just notify config event handlers
                return;
            }
            if (!IsEnabled(joystickId))
            {
                return;
            }
            if (ShuttleMove != null)
            {
                _joystickId = joystickId;
                _joystickValue = val;

                _timer.Start();
            }
        }        
        
        /// <summary>
        /// Unlike shuttle movement, jog steps are raised at once on the driver's calling thread,
        /// with no delay or coalescing.
        /// </summary>
        private void FireJogMove(long joystickId, long val)
        {
            if (_configMode)
            {
                // during configuration -> no events - just notify config event handlers
                return;
            }
            if (!IsEnabled(joystickId))
            {
                return;
            }
            if (JogMove != null )
            {
                JogMove(joystickId, val);
            }
        }
        
        #endregion

        #region public members

        /// <summary>
        /// Evaluated lazily, so it reflects Drivers when enumerated. Enumerating while Dispose
        /// clears the dictionary makes the enumerator throw.
        /// </summary>
        public IEnumerable<long> JoystickIds
        {
            get
            {
                foreach (JoystickDriver driver in Drivers.Values)
                {
                    yield return driver.JosytickId;
                }
            }
        }

        public event Action<long, JoystickButtonAction> ButtonAction;
        public event Action<long, long, long, long> JoystickMove;
        public event Action<long, long> ShuttleMove;
        public event Action<long, long> JogMove;


        /// <summary>
        /// Returns an empty string rather than throwing for an unknown id.
        /// </summary>
        public string GetJoystickName(long joystickId)
        {
            JoystickDriver driver;
            if (Drivers.TryGetValue(joystickId, out driver))
            {
                return driver.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Stricter than GetConfiguration: there is no fallback to the driver default, so ids
        /// without a stored configuration throw.
        /// </summary>
        public JoystickConfiguration GetJoystickConfiguration(long joystickId)
        {
            JoystickConfiguration conf;
            if (!_configurations.TryGetValue(joystickId, out conf))
            {
                throw new InvalidOperationException("There is no joystick with id " + joystickId);
            }
            return conf;
        }

        /// <summary>
        /// Stores the configuration first, without checking the id. When conf.Enabled is true the
        /// id must be a key of Drivers, otherwise the indexer throws KeyNotFoundException after the
        /// store. A disabled configuration leaves the keypad driver's timeout and sequence flag as
        /// they were.
        /// </summary>
        public void SetJoystickConfiguration(long joystickId, JoystickConfiguration conf)
        {
            _configurations[joystickId] = conf;
            if (conf.Enabled && conf.VirtualButtonsEnabled)
            {
                AxisT8312KeypadDriver kpDriver = Drivers[joystickId] as AxisT8312KeypadDriver;
                if (kpDriver != null)
                {
                    kpDriver.VirtualButtonTimeout = conf.VirtualButtonsTimeout;
                }
            }
            if (conf.Enabled)
            {
                AxisT8312KeypadDriver kpDriver = Drivers[joystickId] as AxisT8312KeypadDriver;
                if (kpDriver != null)
                {
                    kpDriver.VirtualSequenceEnabled = conf.VirtualSequenceEnabled;
                    kpDriver.VirtualButtonTimeout = conf.VirtualButtonsTimeout;
                }
            }
        }

        /// <summary>
        /// The zero moves are sent before _configMode is set, because FireJoystickMove returns
        /// early in configuration mode. Any enabled joystick whose last raised move was non-zero
        /// therefore gets a final 0,0,0 event, so listeners stop moving. Joysticks already at rest
        /// raise nothing.
        /// </summary>
        public void StartConfigurationMode(Action<long, long> buttonPressedDelegate, Action<long, long> virtualButtonPressedDelegate)
        {
            // reset axis and buttons (fire event on axis events with 0 value - normally no event is fired when values are unchanged i.e. 0)
            foreach (long id in JoystickIds)
            {
                FireJoystickMove(id, 0, 0, 0);
            }
            _configButtonDelegate = buttonPressedDelegate;
            _configVirtualButtonDelegate = virtualButtonPressedDelegate;
            _configMode = true;
        }

        /// <summary>
        /// Only the physical button delegate is cleared. The virtual delegate stays assigned but is
        /// only invoked while _configMode is true, and the next StartConfigurationMode replaces it.
        /// </summary>
        public void EndConfigurationMode()
        {
            _configMode = false;
            _configButtonDelegate = null;
        }

        public int AxisMinValue
        {
            get
            {
                return AXIS_MIN;
            }
        }

        public int AxisMaxValue
        {
            get
            {
                return AXIS_MAX;
            }
        }


        #endregion

    }

}
