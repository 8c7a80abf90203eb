/*
 * Collects joystick drivers at start-up, merges each one's default settings with stored settings,
 * and turns raw driver events into filtered application events. Init fills Drivers from the axis
 * and raw-input factories, subscribes to every driver event, and then builds one configuration per
 * joystick id. Button, axis, jog and shuttle callbacks all pass through the same gate:
 * configuration mode and the per-joystick Enabled flag. Axis values are normalized and sent only
 * when they change enough. Configuration mode, entered with StartConfigurationMode and left with
 * EndConfigurationMode, sends pressed button numbers to caller delegates instead of raising
 * actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.Joystick.Axis;

namespace SolneDor.BusinessLogic.Joystick
{
    /// <summary>
    ///     Implements the IJoystickManager interface
    /// </summary>
    public class JoystickManager : IJoystickManager
    {
        #region Constants

        /// <summary>
        /// Shared axis range; internal so the raw-input drivers can offset their scaled values by
        /// AXIS_MIN.
        /// </summary>
        internal const int AXIS_MIN = -10000;
        internal const int AXIS_MAX = 10000;
        /// <summary>
        /// Serves two purposes: raw magnitudes below it normalize to 0, and a normalized axis must
        /// change by at least this much before a new JoystickMove is sent.
        /// </summary>
        private const int AXIS_DEAD_ZONE = 500;

        #endregion

        #region Statics

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(JoystickManager));

        /// <summary>
        /// Counter behind GetJoystickID; the first id handed out is 1.
        /// </summary>
        private static int JoystickIDState;

        #endregion

        #region Fields

        /// <summary>
        /// Last normalized x, y, z actually sent per joystick id; it holds what was sent, not what
        /// was last received.
        /// </summary>
        private readonly Dictionary<long, long[]> _joystickMoveCache = new Dictionary<long, long[]>();
        protected readonly Dictionary<long, IJoystickDriver> Drivers;
        private readonly Dictionary<long, JoystickConfiguration> _configurations;
        private readonly MouseEmulator _mouseEmulator;
        private bool _mouseEmulationEnabled;

        private Action<long, long> _configButtonDelegate;
        private Action<long, long> _configVirtualButtonDelegate;
        private bool _configMode;
        /// <summary>
        /// One-shot 100 ms timer that delays ShuttleMove; its handler reads _joystickId and
        /// _joystickValue as they stand when it fires.
        /// </summary>
        private readonly Timer _timer;
        /// <summary>
        /// Latest shuttle joystick id and value, written by RaiseShuttleMove and read on the
        /// timer's thread.
        /// </summary>
        private long _joystickId;
        private long _joystickValue;

        #endregion

        #region Events

        public event Action<long, JoystickButtonAction> ButtonAction;

        /// <summary>
        /// Arguments are joystick id and normalized x, y, z, each in AXIS_MIN..AXIS_MAX.
        /// </summary>
        public event Action<long, long, long, long> JoystickMove;

        /// <summary>
        /// Raised from the timer's Elapsed handler, so it arrives on a thread-pool thread about 100
        /// ms after the shuttle input.
        /// </summary>
        public event Action<long, long> ShuttleMove;

        public event Action<long, long> JogMove;

        #endregion

        #region ctors

        /// <summary>
        ///     Initializes a new instance of the SolneDor.BusinessLogic.Joystick.JoystickManager class
        /// </summary>
        protected internal JoystickManager()
        {
            // AutoReset false means each Start yields a single Elapsed.
            _timer = new Timer(100) { AutoReset = false };
            _timer.Elapsed += (sender, args) => ShuttleMove?.Invoke(_joystickId, _joystickValue);

            Drivers = new Dictionary<long, IJoystickDriver>();
            _configurations = new Dictionary<long, JoystickConfiguration>();
            _mouseEmulator = new MouseEmulator();
            _mouseEmulationEnabled = false;
            _buttonSequenceParser = new ButtonSequenceParser();
        }

        #endregion

        #region Functions

        internal static int GetJoystickID()
        {
            // Interlocked keeps ids unique and increasing even when drivers are created on several
            // threads.
            return System.Threading.Interlocked.Increment(ref JoystickIDState);
        }

        internal void Init()
        {
            // no joystick support in browser client
            if (ProductInfo.CurrentProduct == Product.BrowserClient)
            {
                // Returns before ApplyConfigurations, so no configuration exists and
                // GetJoystickConfiguration throws for any id.
                return;
            }

            // find axis device driver
            if (CommandLineArguments.Current.EnableAxisJoystick)
            {
                var axisDrivers = AxisDeviceDriverFactory.GetDrivers();
                foreach (var driver in axisDrivers)
                {
                    // Dictionary.Add throws if two drivers report the same JoystickId.
                    Drivers.Add(driver.JoystickId, driver);
                }
            }

            // find rawInput device driver
            if (ConfigurationManager.Conf.UseDirectXJoystickInAnywhereClient
                || !ConfigurationManager.Conf.IsAnywhereClient)
            {
                IEnumerable<IJoystickDriver> rawInputDrivers;
                try
                {
                    rawInputDrivers = RawInput.RawInputDeviceDriverFactory.GetDrivers();
                }
                catch (Exception ex)
                {
                    // A failing raw-input factory is logged and treated as no devices, so axis
                    // drivers found earlier stay usable.
                    Log.Warn(nameof(Init), ex.ToString());
                    rawInputDrivers = new List<IJoystickDriver>();
                }

                foreach (var driver in rawInputDrivers)
                {
                    Drivers.Add(driver.JoystickId, driver);
                }
            }

            // add listeners
            if (Drivers.Count == 0)
            {
                Log.Info(nameof(Init), "No Joystick found");
            }
            else
            {
                foreach (var driver in Drivers.Values)
                {
                    Log.Info(nameof(Init), $"Found Joystick: ID = {driver.JoystickId}, Name = {driver.Name}");

                    // Handlers are method groups, so Dispose can remove exactly these
                    // subscriptions with -=.
                    driver.ButtonDown += OnJoystickButtonDown;
                    driver.ButtonUp += OnJoystickButtonUp;
                    driver.VirtualButtonDown += OnVirtualJoystickButtonDown;
                    driver.VirtualButtonUp += OnVirtualJoystickButtonUp;
                    driver.VirtualSequenceCompleted += OnVirtualSequenceCompleted;
                    driver.JoystickMove += RaiseJoystickMove;
                    driver.JogMove += RaiseJogMove;
                    driver.ShuttleMove += RaiseShuttleMove;
                }
            }

            // Runs even when no joystick was found; the loop inside is then empty.
            ApplyConfigurations();
        }

        public void Dispose()
        {
            // A second call finds Drivers empty and does nothing; _configurations is not cleared.
            if (Drivers != null && Drivers.Count > 0)
            {
                foreach (var driver in Drivers.Values)
                {
                    driver.ButtonDown -= OnJoystickButtonDown;
                    driver.ButtonUp -= OnJoystickButtonUp;
                    driver.VirtualButtonDown -= OnVirtualJoystickButtonDown;
                    driver.VirtualButtonUp -= OnVirtualJoystickButtonUp;
                    driver.VirtualSequenceCompleted -= OnVirtualSequenceCompleted;
                    driver.JoystickMove -= RaiseJoystickMove;
                    driver.JogMove -= RaiseJogMove;
                    driver.ShuttleMove -= RaiseShuttleMove;
                }

                Drivers.Values.ForEach(d => d.Dispose());

                // The axis factory is shut down only when its drivers were requested at start-up,
                // matching the check in Init.
                if (CommandLineArguments.Current.EnableAxisJoystick)
                {
                    AxisDeviceDriverFactory.ShutDown();
                }

                Drivers.Clear();
            }
        }

        /// <summary>
        /// Must run once after Drivers is filled, because _configurations.Add throws for an id
        /// already present.
        /// </summary>
        private void ApplyConfigurations()
        {
            foreach (var driver in Drivers.Values)
            {
                // The driver default is the base; back-compat entries are appended to it before
                // the stored lookup.
                var defaultConf = driver.GetDefaultConfiguration();

                // currently saved configuration found ?
                ApplyBackCompatConfiguration(ref defaultConf);
                // A stored configuration is matched by InstanceID, not by JoystickId, because ids
                // come from a runtime counter and can differ between runs.
                var storedConf = ConfigurationManager.Conf.JoystickConfigurations
                    .Find(c => c.InstanceID == defaultConf.InstanceID);

                if (storedConf == null)
                {
                    // create new configuration
                    storedConf = defaultConf;
                }

                // set id and name (may have changed)
                storedConf.ID = driver.JoystickId;
                // ID and Name always come from the live driver, so stale stored values are
                // overwritten.
                storedConf.Name = driver.Name;

                // Only the keypad driver receives timeout and sequence settings; other drivers
                // just get a configuration entry.
                if (driver is AxisKeypadDriver axisDriver)
                {
                    axisDriver.VirtualButtonTimeout = storedConf.VirtualButtonsTimeout;
                    axisDriver.VirtualSequenceEnabled = storedConf.VirtualSequenceEnabled;
                    axisDriver.UpdateConfiguration(storedConf);
                }

                // Availability fields describe hardware capability, so they are always taken from
                // the driver default, even when a stored configuration won.
                storedConf.VirtualButtonsAvailable = defaultConf.VirtualButtonsAvailable;
                storedConf.NumberOfVirtualButtons = defaultConf.NumberOfVirtualButtons;
                storedConf.VirtualSequenceAvailable = defaultConf.VirtualSequenceAvailable;

                _configurations.Add(driver.JoystickId, storedConf);
            }
        }

        /// <summary>
        /// Edits conf in place through the ref; the reference itself is never reassigned.
        /// </summary>
        private void ApplyBackCompatConfiguration(ref JoystickConfiguration conf)
        {
            // add backward compatibility
            conf.Enabled = ConfigurationManager.Conf.UseDirectXJoystickControl;
            conf.ZAxisEnabled = ConfigurationManager.Conf.UseDirectXJoystick3Axis;

            JoystickButtonConfiguration conf1;
            JoystickButtonAction action;

            // add mouse emulation if enabled
            if (ConfigurationManager.Conf.UseDirectXJoystickMouseEmulation)
            {
                action = new JoystickButtonAction
                {
                    Category = JoystickButtonActionCategory.JoystickAction,
                    Type = JoystickButtonActionType.EnableMouseEmulation
                };
                conf1 = new JoystickButtonConfiguration { ButtonNumber = 0, ButtonAction = action };
                // Appended after the default entries, so button lookups that use List.Find see any
                // default entry with the same number first. Button 0 toggles mouse emulation and
                // button 3 becomes left click.
                conf.ButtonConfigurations.Add(conf1);

                action = new JoystickButtonAction
                {
                    Category = JoystickButtonActionCategory.JoystickAction,
                    Type = JoystickButtonActionType.MouseLeftButton
                };
                conf1 = new JoystickButtonConfiguration { ButtonNumber = 3, ButtonAction = action };
                conf.ButtonConfigurations.Add(conf1);
            }

            // create default if zoom in/out configuration is not enabled
            if (!conf.ZAxisEnabled)
            {
                action = new JoystickButtonAction
                {
                    Category = JoystickButtonActionCategory.CameraAction,
                    Type = JoystickButtonActionType.ZoomIn
                };
                conf1 = new JoystickButtonConfiguration { ButtonNumber = 1, ButtonAction = action };
                conf.ButtonConfigurations.Add(conf1);

                action = new JoystickButtonAction
                {
                    Category = JoystickButtonActionCategory.CameraAction,
                    Type = JoystickButtonActionType.ZoomOut
                };
                conf1 = new JoystickButtonConfiguration { ButtonNumber = 2, ButtonAction = action };
                conf.ButtonConfigurations.Add(conf1);
            }
        }

        private bool IsEnabled(long joystickID)
        {
            // Throws ArgumentException for an id with neither a configuration nor a driver, so an
            // event from such an id escapes its handler.
            return GetConfiguration(joystickID).Enabled;
        }

        private JoystickConfiguration GetConfiguration(long joystickID)
        {
            if (!_configurations.TryGetValue(joystickID, out var conf))
            {
                if (!Drivers.TryGetValue(joystickID, out var driver))
                {
                    throw new ArgumentException("Unknown joystick id: " + joystickID);
                }

                // Falls back to the driver's plain default, without the back-compat entries, when
                // no configuration was built for this id.
                conf = driver.GetDefaultConfiguration();
            }

            return conf;
        }

        /// <summary>
        ///     Value from sensors have to be normalized
        /// </summary>
        /// <remarks>
        ///     Camera is not moving if the sensor value is smaller or equal to 500.
        ///     Camera is slowly moving when the sensor value is between 501 and 4000.
        ///     Camera is faster when the sensor value is in the range of 4001 - 8000.
        ///     Camera is as fast as possible when the sensor value greater than 8000.
        /// </remarks>
        /// <param name="l">value from sensor</param>
        /// <returns>normalized value</returns>
        private int NormalizeValue(int l)
        {
            // remove sign
            int normLong = l;
            // Works on the magnitude and restores the sign at the end, so both directions use the
            // same brackets. Example: -300 gives magnitude 300, which is below 500, so the result
            // is 0.
            int sign = 1;
            if (l < 0)
            {
                sign = -1;
                normLong = -l;
            }

            // check ranges
            if (normLong < AXIS_DEAD_ZONE)
            {
                // Only magnitudes strictly below 500 are zeroed; exactly 500 goes to the next
                // bracket as the lowest input of its range.
                normLong = 0;
            }
            else if (normLong < 4000)
            {
                // Each bracket passes its input range and target range to
                // JoystickHelper.Transform. Here 500..4000 is given with target 0..3500.
                normLong = JoystickHelper.Transform(normLong, AXIS_DEAD_ZONE, 4000, 0, 3500);
            }
            else if (normLong < 8000)
            {
                normLong = JoystickHelper.Transform(normLong, 4000, 8000, 3500, 7000);
            }
            else if (normLong < AXIS_MAX)
            {
                // Covers magnitudes 8000..9999 with target 7000..AXIS_MAX.
                normLong = JoystickHelper.Transform(normLong, 8000, AXIS_MAX, 7000, AXIS_MAX);
            }
            else
            {
                // Magnitudes of AXIS_MAX or more are clamped. Example: 12000 becomes 10000, and
                // -12000 becomes -10000.
                normLong = AXIS_MAX;
            }

            // multiply by sign
            normLong *= sign;
            return normLong;
        }

        #endregion

        #region Callbacks

        protected void OnJoystickButtonDown(long joystickId, long buttonId)
        {
            // forward button numbers in config mode
            if (_configMode)
            {
                // Configuration mode sends the raw button number to the caller and raises no
                // action.
                _configButtonDelegate?.Invoke(joystickId, buttonId);
                return;
            }

            // ignore if joystick support is not enabled
            if (!IsEnabled(joystickId))
            {
                return;
            }

            var conf = GetConfiguration(joystickId);

            // ignore virtual buttons
            if (conf.VirtualButtonsEnabled || conf.VirtualSequenceEnabled)
            {
                return;
            }

            var buttonConf = conf.ButtonConfigurations.Find(buttonConf => buttonConf.ButtonNumber == buttonId);
            RaiseButtonAction(joystickId, buttonConf, true);
        }

        private void OnJoystickButtonUp(long joystickId, long buttonId)
        {
            // ignore button input in config mode
            if (_configMode)
            {
                // Unlike button down, releases are not passed to the configuration delegate.
                return;
            }

            // ignore if joystick support is not enabled
            if (!IsEnabled(joystickId))
            {
                return;
            }

            var conf = GetConfiguration(joystickId);

            // ignore virtual buttons
            if (conf.VirtualButtonsEnabled || conf.VirtualSequenceEnabled)
            {
                return;
            }

            var buttonConf = conf.ButtonConfigurations.Find(buttonConf => buttonConf.ButtonNumber == buttonId);
            RaiseButtonAction(joystickId, buttonConf, false);
        }

        private void OnVirtualJoystickButtonDown(long joystickId, long buttonId)
        {
            // forward button numbers in config mode
            if (_configMode)
            {
                _configVirtualButtonDelegate?.Invoke(joystickId, buttonId);
                return;
            }

            // ignore if joystick support is not enabled
            if (!IsEnabled(joystickId))
            {
                return;
            }

            var conf = GetConfiguration(joystickId);

            // ignore if virtual buttons arent enabled
            if (!conf.VirtualButtonsEnabled || conf.VirtualSequenceEnabled)
            {
                return;
            }

            var buttonConf = conf.VirtualButtonConfigurations.Find(buttonConf => buttonConf.ButtonNumber == buttonId);
            RaiseButtonAction(joystickId, buttonConf, true);
        }

        private void OnVirtualJoystickButtonUp(long joystickId, long buttonId)
        {
            // ignore button input in config mode
            if (_configMode)
            {
                return;
            }

            // ignore if joystick support is not enabled
            if (!IsEnabled(joystickId))
            {
                return;
            }

            JoystickConfiguration conf = GetConfiguration(joystickId);

            // ignore if virtual buttons arent enabled
            if (!conf.VirtualButtonsEnabled || conf.VirtualSequenceEnabled)
            {
                return;
            }

            var buttonConf = conf.VirtualButtonConfigurations.Find(buttonConf => buttonConf.ButtonNumber == buttonId);
            RaiseButtonAction(joystickId, buttonConf, false);
        }

        private void RaiseButtonAction(long joystickId, JoystickButtonConfiguration jbc, bool down)
        {
            // A button without a configuration entry, or with a null action, is silently ignored.
            if (jbc?.ButtonAction != null)
            {
                if (!IsActionSupportedInConnectedInstallations(jbc.ButtonAction))
                {
                    return;
                }

                if (jbc.ButtonAction.Type == JoystickButtonActionType.NoAction)
                {
                    return;
                }

                // Sets ButtonDown on the action object held in the configuration, so subscribers
                // receive that shared instance carrying the current state.
                jbc.ButtonAction.ButtonDown = down;
                // Mouse actions are handled here and consumed; only the remaining actions reach
                // ButtonAction.
                var sendButtonAction = SetMouseEmulator(jbc, down);

                if (sendButtonAction && ButtonAction != null)
                {
                    ButtonAction(joystickId, jbc.ButtonAction);
                }
            }
        }

        private bool IsActionSupportedInConnectedInstallations(JoystickButtonAction joystickButtonAction)
        {
            // Outside a multi-installation login every category passes; inside one, only the six
            // listed categories pass.
            if (!JoystickManagerFactory.IsMultiInstallationLogin())
            {
                return true;
            }

            if (joystickButtonAction.Category == JoystickButtonActionCategory.UserInterfaceControlCommand
                || joystickButtonAction.Category == JoystickButtonActionCategory.ViewPreset
                || joystickButtonAction.Category == JoystickButtonActionCategory.JoystickAction
                || joystickButtonAction.Category == JoystickButtonActionCategory.General
                || joystickButtonAction.Category == JoystickButtonActionCategory.CameraAction
                || joystickButtonAction.Category == JoystickButtonActionCategory.Joystick)
            {
                return true;
            }

            return false;
        }

        private bool SetMouseEmulator(JoystickButtonConfiguration jbc, bool down)
        {
            bool sendButton = true;
            if (jbc.ButtonAction.Type == JoystickButtonActionType.EnableMouseEmulation)
            {
                // Works as hold-to-enable: press turns emulation on and release turns it off.
                _mouseEmulationEnabled = down;

                if (!down)
                {
                    // Stops cursor drift on release, because RaiseJoystickMove feeds the emulator
                    // only while emulation is on.
                    _mouseEmulator.ContinuousMove(0, 0);
                }

                sendButton = false;
            }

            if (jbc.ButtonAction.Type == JoystickButtonActionType.MouseLeftButton)
            {
                // Button 0 is used for left and 1 for right, matching the two checks here.
                _mouseEmulator.Button(0, down);
                sendButton = false;
            }

            if (jbc.ButtonAction.Type == JoystickButtonActionType.MouseRightButton)
            {
                _mouseEmulator.Button(1, down);
                sendButton = false;
            }

            return sendButton;
        }

        /// <summary>
        /// Optional handler for recognised button sequences; its bool result is returned through
        /// CallVirtualSequenceTriggered.
        /// </summary>
        private Func<JoystickButtonSequence, bool> _virtualSequenceTriggered;
        private readonly ButtonSequenceParser _buttonSequenceParser;

        public Func<JoystickButtonSequence, bool> VirtualSequenceTriggered
        {
            get { return _virtualSequenceTriggered; }
            set { _virtualSequenceTriggered = value; }
        }

        private void OnVirtualSequenceCompleted(long joystickId, List<long> sequence)
        {
            // The sequence goes to the parser without the configuration-mode or Enabled checks
            // that the button handlers make.
            _buttonSequenceParser.Parse(sequence, CallVirtualSequenceTriggered);
        }

        private bool CallVirtualSequenceTriggered(JoystickButtonSequence buttonSequence)
        {
            // Returns false when the parser yields no sequence or no handler is set.
            return buttonSequence != null && VirtualSequenceTriggered != null &&
                   VirtualSequenceTriggered(buttonSequence);
        }

        private void RaiseJoystickMove(long joystickId, long x, long y, long z)
        {
            if (!ShouldRaiseJoystickMove(joystickId))
            {
                return;
            }


            var normX = x;
            var normY = y;
            var normZ = z;

            JoystickConfiguration conf = GetConfiguration(joystickId);

            // Y is negated before normalization, and NormalizeValue keeps the sign, so the
            // reversal carries through.
            if (conf.YAxisReverted)
            {
                normY = -1 * normY;
            }

            if (!conf.ZAxisEnabled)
            {
                // A disabled Z axis is forced to 0 before normalization, and 0 normalizes to 0.
                normZ = 0;
            }

            normX = NormalizeValue((int)normX);
            normY = NormalizeValue((int)normY);
            normZ = NormalizeValue((int)normZ);

            if (_mouseEmulationEnabled)
            {
                // Integer division turns axis speed into cursor speed. Example: 10000 gives 50,
                // and 3500 gives 17. Y is negated for screen coordinates.
                int mouseNormX = (int)normX / 200;
                int mouseNormY = (int)normY / 200;
                _mouseEmulator.ContinuousMove(mouseNormX, -1 * mouseNormY);
                // With emulation on, x and y drive only the cursor and are sent to JoystickMove as
                // 0; z still passes.
                normX = 0;
                normY = 0;
            }

            if (!_joystickMoveCache.TryGetValue(joystickId, out var lastValues))
            {
                // A joystick with nothing sent yet compares against 0, 0, 0.
                lastValues = new long[3];
            }

            bool sendJoystickMove;
            if (AreAllValuesZero(normX, normY, normZ))
            {
                // All-zero input is sent once, as a stop, only when the last value sent was not
                // all zero, so repeated rest readings are suppressed.
                sendJoystickMove = !AreAllValuesZero(lastValues[0], lastValues[1], lastValues[2]);
            }
            else
            {
                // Sent when any axis moved at least AXIS_DEAD_ZONE from the last value sent.
                // Example: after 3500, a reading of 3700 differs by 200 and is dropped; a reading
                // of 4100 differs by 600 and is sent.
                sendJoystickMove = !AreAllDeltasLessThanDeadZone(normX, lastValues, normY, normZ);
            }

            if (sendJoystickMove)
            {
                JoystickMove?.Invoke(joystickId, normX, normY, normZ);
                // Updated only when something is sent, so small changes add up against the last
                // value sent until they cross the threshold.
                _joystickMoveCache[joystickId] = new[] { normX, normY, normZ };
            }
        }

        private static bool AreAllDeltasLessThanDeadZone(long normalizedX, long[] lastValues, long normalizedY, long normalizedZ)
        {
            return Math.Abs(normalizedX - lastValues[0]) < AXIS_DEAD_ZONE
                   && Math.Abs(normalizedY - lastValues[1]) < AXIS_DEAD_ZONE
                   && Math.Abs(normalizedZ - lastValues[2]) < AXIS_DEAD_ZONE;
        }

        private static bool AreAllValuesZero(long normalizedX, long normalizedY, long normalizedZ)
        {
            return normalizedX == 0 && normalizedY == 0 && normalizedZ == 0;
        }

        private void RaiseShuttleMove(long joystickId, long val)
        {
            // Shuttle input is dropped in configuration mode or for a disabled joystick, like the
            // other handlers.
            if (IgnoreEvent(joystickId))
            {
                return;
            }

            if (ShuttleMove != null)
            {
                // Only the latest id and value are kept; earlier shuttle values not yet fired are
                // overwritten.
                _joystickId = joystickId;
                _joystickValue = val;
                _timer.Start();
            }
        }

        private void RaiseJogMove(long joystickId, long val)
        {
            if (IgnoreEvent(joystickId))
            {
                return;
            }

            // Jog values go out at once, without timer, normalization or change filtering.
            JogMove?.Invoke(joystickId, val);
        }

        private bool ShouldRaiseJoystickMove(long joystickId)
        {
            if (IgnoreEvent(joystickId))
            {
                return false;
            }

            // Without subscribers the whole move path is skipped, so the move cache and the mouse
            // emulator are not updated either.
            if (JoystickMove == null)
            {
                return false;
            }

            return true;
        }

        private bool IgnoreEvent(long joystickId)
        {
            // ignore input in config mode
            if (_configMode)
            {
                return true;
            }

            // ignore if joystick support is not enabled
            if (!IsEnabled(joystickId))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region IJoystickManager interface

        /// <summary>
        /// Lazy iterator over Drivers; each enumeration reflects the current dictionary.
        /// </summary>
        public IEnumerable<long> JoystickIds
        {
            get
            {
                foreach (var driver in Drivers.Values)
                {
                    yield return driver.JoystickId;
                }
            }
        }

        public string GetJoystickName(long joystickId)
        {
            if (Drivers.TryGetValue(joystickId, out var joystick))
            {
                return joystick.Name;
            }

            // An unknown id gives an empty name instead of an exception.
            return string.Empty;
        }

        public JoystickConfiguration GetJoystickConfiguration(long joystickId)
        {
            if (!_configurations.TryGetValue(joystickId, out var conf))
            {
                // Unlike GetConfiguration, this does not fall back to a driver default and throws
                // for any id that ApplyConfigurations did not add.
                throw new InvalidOperationException("There is no joystick with id " + joystickId);
            }

            return conf;
        }

        public void SetJoystickConfiguration(long joystickId, JoystickConfiguration conf)
        {

            // The caller's object is stored as is, so later edits to it affect event handling. It
            // is stored before the driver lookup below.
            _configurations[joystickId] = conf;

            // if virtual buttons are enabled the driver must send
            // virtual buttons
            if (conf.Enabled && conf.VirtualButtonsEnabled)
            {
                // The Drivers indexer throws KeyNotFoundException for an unknown id; the
                // configuration entry has already been replaced by then.
                IJoystickDriver driver = Drivers[joystickId];
                if (driver is AxisKeypadDriver)
                {
                    var keypadDriver = driver as AxisKeypadDriver;
                    keypadDriver.VirtualButtonTimeout = conf.VirtualButtonsTimeout;
                }
            }

            // When Enabled is false, the keypad driver keeps whatever timeout and sequence
            // settings it had before.
            if (conf.Enabled)
            {
                IJoystickDriver driver = Drivers[joystickId];
                if (driver is AxisKeypadDriver)
                {
                    var keypadDriver = driver as AxisKeypadDriver;
                    keypadDriver.VirtualSequenceEnabled = conf.VirtualSequenceEnabled;
                    keypadDriver.VirtualButtonTimeout = conf.VirtualButtonsTimeout;
                }
            }
        }

        public void StartConfigurationMode(Action<long, long> buttonPressedDelegate, Action<long, long> virtualButtonPressedDelegate)
        {
            // stop joystick movement
            foreach (var id in JoystickIds)
            {
                // The zero move has to come before _configMode is set, because IgnoreEvent blocks
                // moves afterwards. It goes out only if the last value sent was not zero and
                // JoystickMove has subscribers.
                RaiseJoystickMove(id, 0, 0, 0);
            }

            _configButtonDelegate = buttonPressedDelegate;
            _configVirtualButtonDelegate = virtualButtonPressedDelegate;
            _configMode = true;
        }

        public void EndConfigurationMode()
        {
            _configMode = false;
            // Only the physical-button delegate is cleared; the virtual one keeps its reference,
            // unused, until the next StartConfigurationMode replaces it.
            _configButtonDelegate = null;
        }

        public int AxisMinValue
        {
            get { return AXIS_MIN; }
        }

        public int AxisMaxValue
        {
            get { return AXIS_MAX; }
        }

        #endregion
    }
}
