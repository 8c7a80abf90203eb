/*
 * Collects joystick, keypad and jog-dial drivers at startup, builds one configuration per driver,
 * and turns the drivers' raw events into the manager's public events. Init must run first: it
 * fills Drivers from the Axis and DirectInput factories, subscribes the private handlers to every
 * driver and then calls ApplyConfigurations, which merges legacy settings, saved settings and
 * driver defaults into Configurations. Each handler checks configuration mode, the Enabled flag
 * and, for buttons, the virtual-button and sequence flags before it drives mouse emulation or
 * raises ButtonAction, JoystickMove, JogMove, ShuttleMove or VirtualSequenceTriggered. Drivers,
 * Configurations, the move cache and the mouse-emulation flag are shared by all handlers, and
 * Dispose detaches and disposes the drivers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.Joystick;
using SolneDor.BusinessLogic.Joystick.Interaction;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Owns the driver set and the per-driver configurations. It is the single subscriber that
    /// filters and reshapes driver input before consumers see it.
    /// </summary>
    public class JoystickManagerImpl : JoystickManager
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared counter behind GetJoystickID; it starts at zero, so the first id handed out is 1.
        /// </summary>
        private static int JoystickIDState;

		/// <summary>
		/// Axis values are treated as lying in -10000..10000, and NormalizeValue never returns
		/// anything outside that range. AxisDeadZone (500) is used twice: as the cut-off below
		/// which an axis counts as centred, and as the minimum change that makes FireJoystickMove
		/// fire again.
		/// </summary>
		internal const int AxisMin = -10000;
		internal const int AxisMax = 10000;
		internal const int AxisDeadZone = 500;
		internal const int AxisDeadZoneStart = -500;
		internal const int AxisDeadZoneStop = 500;

        /// <summary>
        /// Button values that identify the kind of each entry in a completed virtual sequence.
        /// Positions 0, 2 and 4 of the sequence hold one of these, and the entry after each holds
        /// the chosen id.
        /// </summary>
        private const long SequenceSelectPredefinedLayer = 12;
        private const long SequenceSelectLayerWithCamera = 13;
        private const long SequenceUseTile = 14;
        private const long SequenceSelectTemporaryLayer = 15;
        private const long SequenceSelectLayerWithMap = 16;
        private const long SequenceUseWindow = 17;
        private const long SequenceUseDisplayAgent = 18;
        private const long SequenceSelectWebpage = 21;

        /// <summary>
        /// Interlocked.Increment makes the read and the increment one atomic step, so concurrent
        /// callers each receive a distinct value.
        /// </summary>
        internal static int GetJoystickID()
        {
            return Interlocked.Increment(ref JoystickIDState);
        }

        #region properties

        /// <summary>
        /// Lazily walks Drivers on each enumeration, so it reflects the current driver set.
        /// Enumerating while Init or Dispose changes Drivers makes the dictionary enumerator throw.
        /// </summary>
        public IEnumerable<long> JoystickIds
        {
            get
            {
                foreach (var driver in Drivers.Values)
                {
                    yield return driver.JosytickId;
                }
            }
        }

		/// <summary>
		/// Unknown ids give an empty string rather than an exception.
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
		/// Only ids present in Configurations are accepted, meaning those filled by
		/// ApplyConfigurations or SetJoystickConfiguration. Unlike the internal GetConfiguration,
		/// it has no fallback to the driver default.
		/// </summary>
		public JoystickConfiguration GetJoystickConfiguration(long joystickId)
		{
			JoystickConfiguration conf;
			if (!Configurations.TryGetValue(joystickId, out conf))
			{
				throw new InvalidOperationException("There is no joystick with id " + joystickId);
			}

			return conf;
		}

		/// <summary>
		/// The configuration is stored before any driver lookup. An id with no driver therefore
		/// still gets its entry, and then Drivers[joystickId] throws KeyNotFoundException if
		/// conf.Enabled is true.
		/// </summary>
		public void SetJoystickConfiguration(long joystickId, JoystickConfiguration conf)
		{
			Configurations[joystickId] = conf;
			
			if (conf.Enabled && conf.VirtualButtonsEnabled)
			{
				var driver = Drivers[joystickId];
				if (driver is AxisT8312KeypadDriver)
				{
					((AxisT8312KeypadDriver)driver).VirtualButtonTimeout = conf.VirtualButtonsTimeout;
				}
			}

			// Only an enabled configuration pushes the sequence flag and timeout into a keypad
			// driver. For a disabled one, the driver keeps whatever values it had before.
			if (conf.Enabled)
			{
				var driver = Drivers[joystickId];
				if (driver is AxisT8312KeypadDriver)
				{
					((AxisT8312KeypadDriver)driver).VirtualSequenceEnabled = conf.VirtualSequenceEnabled;
					((AxisT8312KeypadDriver)driver).VirtualButtonTimeout = conf.VirtualButtonsTimeout;
				}
			}
		}
        #endregion properties

        #region private methods
        /// <summary>
        /// Keyed by each driver's own JosytickId. Configurations and JoystickMoveCache use the same
        /// keys.
        /// </summary>
        private Dictionary<long, JoystickDriver> Drivers = new Dictionary<long, JoystickDriver>();
        private Dictionary<long, JoystickConfiguration> Configurations = new Dictionary<long, JoystickConfiguration>();
        private MouseEmulator MouseEmulator = new MouseEmulator();
        /// <summary>
        /// Set while a ContinuousMouseMove button is held on any joystick. While it is set,
        /// FireJoystickMove sends X/Y to the mouse instead of to listeners.
        /// </summary>
        private bool MouseEmulationEnabled = false;
        private Action<long, long> ConfigButtonDelegate;
        private Action<long, long> ConfigVirtualButtonDelegate;
        /// <summary>
        /// While true, movement events are dropped and button-down events go only to the
        /// configuration delegates.
        /// </summary>
        private bool ConfigMode;
        /// <summary>
        /// Last normalized x, y, z that FireJoystickMove actually raised, per joystick. It is used
        /// to suppress small changes.
        /// </summary>
        private Dictionary<long, long[]> JoystickMoveCache = new Dictionary<long, long[]>();

        internal JoystickManagerImpl()
        {
        }

        /// <summary>
        /// Order matters here: drivers are collected from both factories, then handlers are
        /// attached, and only then are configurations built from the collected drivers. The
        /// VideoWeb product returns immediately and leaves Drivers empty.
        /// </summary>
        internal void Init()
        {
            if (ProductInfo.CurrentProduct == Product.VideoWeb) { return; }

            if (CommandLineArguments.Current.EnableAxisJoystick)
            {
                // Dictionary.Add throws ArgumentException if two drivers report the same
                // JosytickId.
                foreach (var driver in AxisJoystickDriverFactory.GetDrivers())
                {
                    Drivers.Add(driver.JosytickId, driver);
                }
            }

            // DirectInput drivers are skipped only on an Anywhere client that has not opted in
            // through UseDirectXJoystickInAnywhereClient.
            if (ConfigurationManager.Conf.UseDirectXJoystickInAnywhereClient || !ConfigurationManager.Conf.IsAnywhereClient)
            {
                IEnumerable<JoystickDriver> drivers;

                try
                {
                    drivers = DirectInputJoystickDriverFactory.GetDrivers();
                }
                catch (Exception ex)
                {
                    // A failing DirectInput factory is logged and treated as finding no devices,
                    // so Init continues with any Axis drivers already added.
                    Log.Warn("Init", ex.Message);
                    Log.Warn("Init", ex.Source);
                    Log.Warn("Init", ex.StackTrace);
                    drivers = new List<JoystickDriver>();
                }

                foreach (var driver in drivers)
                {
                    Drivers.Add(driver.JosytickId, driver);
                }
            }

            // With no drivers, no handlers are attached and Configurations stays empty.
            if (Drivers.Count == 0)
            {
                Log.Info("Init", "No Joystick found");
                return;
            }

            foreach (var driver in Drivers.Values)
            {
                Log.Info("Init", string.Format("Found Joystick: ID = {0}, Name = {1}", driver.JosytickId, driver.Name));

                driver.ButtonDown += OnJoystickButtonDown;
                driver.ButtonUp += OnJoystickButtonUp;
                driver.VirtualButtonDown += OnVirtualJoystickButtonDown;
                driver.VirtualButtonUp += OnJoystickVirtualButtonUp;
                driver.VirtualSequenceCompleted += OnVirtualSequenceCompleted;

                driver.JoystickMove += FireJoystickMove;
                driver.JogMove += FireJogMove;
                driver.ShuttleMove += FireShuttleMove;
            }

            ApplyConfigurations();
        }

        /// <summary>
        /// Every handler is detached first, so no driver event reaches this manager while drivers
        /// are being disposed. Only the four concrete driver types checked below are disposed.
        /// Configurations and the move cache are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (Drivers != null && Drivers.Count > 0)
            {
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

                foreach (var driver in Drivers)
                {
                    if (driver.Value is AxisT8311JoystickDriver)
                    {
                        var axisDriver = driver.Value as AxisT8311JoystickDriver;
                        if(axisDriver != null)
                            axisDriver.Dispose();
                    }

                    if (driver.Value is AxisT8312KeypadDriver)
                    {
                        var axisDriver = driver.Value as AxisT8312KeypadDriver;
                        if (axisDriver != null)
                            axisDriver.Dispose();
                    }

                    if (driver.Value is AxisT8313JogDialDriver)
                    {
                        var axisDriver = driver.Value as AxisT8313JogDialDriver;
                        if (axisDriver != null)
                            axisDriver.Dispose();
                    }

                    if (driver.Value is DirectInputJoystickDriver)
                    {
                        var axisDriver = driver.Value as DirectInputJoystickDriver;
                        if (axisDriver != null)
                            axisDriver.Dispose();
                    }
                }

                if (CommandLineArguments.Current.EnableAxisJoystick)
                {
                    AxisJoystickDriverFactory.Dispose();
                }

                Drivers.Clear();
            }
        }

        /// <summary>
        /// For each driver, it starts from the driver's default configuration and applies the
        /// legacy flags to it. A saved configuration with the same InstanceID replaces it entirely.
        /// When no saved one exists, the default plus legacy mapping is used.
        /// </summary>
        private void ApplyConfigurations()
        {
            foreach (var driver in Drivers.Values)
            {
                var defaultConf = driver.GetDefaultConfiguration();
                //map old user preferences
                ApplyBackCompatConfiguration(ref defaultConf);

                JoystickConfiguration conf = ConfigurationManager.Conf.JoystickConfigurations.Find(c => c.InstanceID == defaultConf.InstanceID);

                if (conf == null)
                {
                    conf = defaultConf;
                }

                //overwrite some conent that shouldn be fix by the configuration 
                conf.ID = driver.JosytickId;
                // Identity and capability fields always come from the live driver, so a saved
                // configuration cannot claim virtual buttons or sequences the hardware does not
                // offer.
                conf.Name = driver.Name;

                conf.VirtualButtonsAvailable = defaultConf.VirtualButtonsAvailable;
                conf.NumberOfVirtualButtons = defaultConf.NumberOfVirtualButtons;

                conf.VirtualSequenceAvailable = defaultConf.VirtualSequenceAvailable;

                if (driver is AxisT8312KeypadDriver)
                {
                    ((AxisT8312KeypadDriver)driver).VirtualButtonTimeout = conf.VirtualButtonsTimeout;
                    ((AxisT8312KeypadDriver)driver).VirtualSequenceEnabled = conf.VirtualSequenceEnabled;
                }

                // Add, not indexer assignment: a second call for the same driver set throws on the
                // existing keys.
                Configurations.Add(driver.JosytickId, conf);
            }
        }

        /// <summary>
        /// Translates the global DirectX joystick switches into per-joystick settings. Button
        /// entries are appended to ButtonConfigurations, and because the handlers use Find, an
        /// earlier entry in the default configuration with the same button number wins over these.
        /// </summary>
        private void ApplyBackCompatConfiguration(ref JoystickConfiguration conf)
        {
            conf.Enabled = ConfigurationManager.Conf.UseDirectXJoystickControl;
            conf.ZAxisEnabled = ConfigurationManager.Conf.UseDirectXJoystick3Axis;

            // Legacy mouse emulation maps button 0 to held-down cursor movement and button 3 to
            // the left mouse button.
            if (ConfigurationManager.Conf.UseDirectXJoystickMouseEmulation)
            {
                var act = new JoystickButtonAction();
                act.Category = JoystickButtonActionCategory.MouseEmulation;
                act.Type = JoystickButtonActionType.ContinuousMouseMove;
                var btnConf = new JoystickButtonConfiguration();
                btnConf.ButtonNumber = 0;
                btnConf.ButtonAction = act;
                conf.ButtonConfigurations.Add(btnConf);

                act = new JoystickButtonAction();
                act.Category = JoystickButtonActionCategory.MouseEmulation;
                act.Type = JoystickButtonActionType.PressMouseLeft;
                btnConf = new JoystickButtonConfiguration();
                btnConf.ButtonNumber = 3;
                btnConf.ButtonAction = act;
                conf.ButtonConfigurations.Add(btnConf);
            }

            // Without a Z axis, zooming falls back to buttons: button 1 zooms out and button 2
            // zooms in.
            if (!conf.ZAxisEnabled)
            {
                var act = new JoystickButtonAction();
                act.Category = JoystickButtonActionCategory.Zoom;
                act.Type = JoystickButtonActionType.ZoomOut;
                var btnConf = new JoystickButtonConfiguration();
                btnConf.ButtonNumber = 1;
                btnConf.ButtonAction = act;
                conf.ButtonConfigurations.Add(btnConf);

                act = new JoystickButtonAction();
                act.Category = JoystickButtonActionCategory.Zoom;
                act.Type = JoystickButtonActionType.ZoomIn;
                btnConf = new JoystickButtonConfiguration();
                btnConf.ButtonNumber = 2;
                btnConf.ButtonAction = act;
                conf.ButtonConfigurations.Add(btnConf);

            }
        }

		/// <summary>
		/// Because it goes through GetConfiguration, an event from an unknown joystick id throws
		/// ArgumentException here.
		/// </summary>
		private bool IsEnabled(long joystickID)
		{
			var conf = GetConfiguration(joystickID);
			return conf.Enabled;
		}

		/// <summary>
		/// Falls back to a fresh driver default when no configuration is stored, without adding it
		/// to Configurations. It throws only when neither a configuration nor a driver exists for
		/// the id.
		/// </summary>
		internal JoystickConfiguration GetConfiguration(long joystickID)
		{
			JoystickConfiguration conf;
			if (!Configurations.TryGetValue(joystickID, out conf))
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
        /// Works on the magnitude and restores the sign at the end, so both directions get the same
        /// curve. The magnitude is sorted into bands: below 500 becomes 0; 500..3999, 4000..7999
        /// and 8000..9999 are each passed to JoystickHelper.Transform with their source band and
        /// target band (0..3500, 3500..7000 and 7000..10000). Anything at or above 10000 is clamped
        /// to 10000. For example, -6000 has magnitude 6000, lies in the second band, and the
        /// transformed value is negated.
        /// </summary>
        private int NormalizeValue(int l)
        {
            int abs = l;
            int sign = 1;
            if (l < 0)
            {
                sign = -1;
                abs = -1 * l;
            }

            //dead zone, then piecewise linear slope up to the maximum
            if (abs < AxisDeadZone)
            {
                abs = 0;
            }
            else if (abs < 4000)
            {
                abs = JoystickHelper.Transform(abs, AxisDeadZone, 4000, 0, 3500);
            }
            else if (abs < 8000)
            {
                abs = JoystickHelper.Transform(abs, 4000, 8000, 3500, 7000);
            }
            else if (abs < AxisMax)
            {
                abs = JoystickHelper.Transform(abs, 8000, AxisMax, 7000, AxisMax);
            }
            else
            {
                abs = AxisMax;
            }

            return sign * abs;
        }

        /// <summary>
        /// Movement is dropped in configuration mode, for disabled joysticks and when nobody
        /// listens; in the last case the cache is not updated either.
        /// </summary>
        private void FireJoystickMove(long joystickId, long x, long y, long z)
        {
            if (ConfigMode) { return; }
			if (!IsEnabled(joystickId)) { return; }

            if (JoystickMove != null)
            {
                long nx = x;
                long ny = y;
                long nz = z;
				var config = GetConfiguration(joystickId);
				// Y is inverted before normalization; the curve is symmetric, so the order does
				// not change the magnitude.
				if(config.YAxisReverted)
                {
                    ny = -1 * ny;
                }
				if (!config.ZAxisEnabled)
				{
					nz = 0;
				}
                // The long values are cast to int before normalizing, so they are expected to stay
                // within the axis range.
                nx = NormalizeValue((int)nx);
                ny = NormalizeValue((int)ny);
                nz = NormalizeValue((int)nz);

                // While mouse emulation is on, X/Y drive the cursor and listeners receive zero for
                // both, leaving only Z. Dividing by 200 scales full deflection to at most 50 per
                // step: 10000 / 200 = 50. The Y sign is flipped before it goes to the emulator.
                if (MouseEmulationEnabled)
                {
                    int mx = (int)(nx / 200);
                    int my = (int)(ny / 200);
                    MouseEmulator.ContiniousMove(mx, -1 * my);
                    nx = 0;
                    ny = 0;
                }

                //get the cache and
                if(!JoystickMoveCache.TryGetValue(joystickId, out var prevPos))
                {
                    prevPos = new long[3];
                }

                // A centred stick fires only when the last raised position was not centred, so
                // returning to rest is reported exactly once. Otherwise an axis must move more
                // than 500 from the last raised value. For example, a cached x of 3500 and a new x
                // of 3800 give a difference of 300, so nothing fires; a new x of 4100 gives 600,
                // so it fires.
                var anyAreaChanged = true;
                if (nx == 0 && ny == 0 && nz == 0)
                {
                    anyAreaChanged = (prevPos[0] != 0 || prevPos[1] != 0 || prevPos[2] != 0);
                }
                else
                {
                    anyAreaChanged = (Math.Abs(nx - prevPos[0]) > AxisDeadZone || Math.Abs(ny - prevPos[1]) > AxisDeadZone || Math.Abs(nz - prevPos[2]) > AxisDeadZone);
                }

                //only fire when the area changed
                if(anyAreaChanged)
                {
                    if (JoystickMove != null) //may changed because of MouseEmulationEnabled
                        JoystickMove(joystickId, nx, ny, nz);

                    // The cache changes only when an event fires, so small drifts are measured
                    // against the last raised position, not the previous sample.
                    JoystickMoveCache[joystickId] = new[] { nx, ny, nz };
                }
            }
        }

        /// <summary>
        /// In configuration mode, the raw button number goes to the configuration delegate before
        /// the Enabled check, so even disabled joysticks can be assigned. Physical buttons are
        /// processed only when both VirtualButtonsEnabled and VirtualSequenceEnabled are false.
        /// </summary>
        private void OnJoystickButtonDown(long joystickId, long buttonId)
        {
            if (ConfigMode)
            {
                if (ConfigButtonDelegate != null) { ConfigButtonDelegate(joystickId, buttonId); }
                return;
            }
			if (!IsEnabled(joystickId)) { return; }

            if (JoystickManagerFactory.IsMultiInstallationLogin()) { return; }

            var jConf = GetConfiguration(joystickId);

            // if one virtual button sequence definition is configured, ignore physical events to be able to create the sequence
            if (jConf.VirtualButtonsEnabled || jConf.VirtualSequenceEnabled) { return; }

            // Find returns the first entry with this button number; later duplicates are ignored.
            var bConf = jConf.ButtonConfigurations.Find(buttonConf => buttonConf.ButtonNumber == buttonId);
            if (bConf != null && bConf.ButtonAction != null)
            {
                //handle mouse emu modes here
                if (bConf.ButtonAction.Type == JoystickButtonActionType.None)
                {
                    return;
                }
                // The flag is set on the action object held by the configuration itself, so
                // listeners and the matching button-up see the same instance.
                bConf.ButtonAction.ButtonDown = true;

                bool raiseButtonAction = true;
                // The three mouse types are handled here and never reach ButtonAction.
                // ContinuousMouseMove only switches FireJoystickMove into cursor mode.
                if (bConf.ButtonAction.Type == JoystickButtonActionType.ContinuousMouseMove)
                {
                    MouseEmulationEnabled = true;
                    raiseButtonAction = false;
                }
                else if (bConf.ButtonAction.Type == JoystickButtonActionType.PressMouseLeft)
                {
                    MouseEmulator.Button(MouseEmulator.MOUSEBUTTON.LeftButton, true);
                    raiseButtonAction = false;
                }
                else if (bConf.ButtonAction.Type == JoystickButtonActionType.PressMouseRight)
                {
                    MouseEmulator.Button(MouseEmulator.MOUSEBUTTON.RightButton, true);
                    raiseButtonAction = false;
                }

                if (raiseButtonAction && ButtonAction != null)
                {
                    ButtonAction(joystickId, bConf.ButtonAction);
                }
            }
        }

        /// <summary>
        /// Mirrors OnJoystickButtonDown, except that in configuration mode releases are swallowed
        /// without calling any delegate.
        /// </summary>
        private void OnJoystickButtonUp(long joystickId, long buttonId)
        {
            if (ConfigMode) { return; }
			if (!IsEnabled(joystickId)) { return; }

            if (JoystickManagerFactory.IsMultiInstallationLogin()) { return; }

            var jConf = GetConfiguration(joystickId);
            // if one virtual button sequence definition is configured, ignore physical events to be able to create the sequence
            if (jConf.VirtualButtonsEnabled || jConf.VirtualSequenceEnabled) { return; }
            var bConf = jConf.ButtonConfigurations.Find(buttonConf => buttonConf.ButtonNumber == buttonId);
            if (bConf != null && bConf.ButtonAction != null)
            {
                //handle mouse emu modes here
                if (bConf.ButtonAction.Type == JoystickButtonActionType.None)
                {
                    return;
                }
                bConf.ButtonAction.ButtonDown = false;

                bool raiseButtonAction = true;
                // Releasing the move button leaves cursor mode and sends a zero move so the
                // emulated cursor stops.
                if (bConf.ButtonAction.Type == JoystickButtonActionType.ContinuousMouseMove)
                {
                    MouseEmulationEnabled = false;
                    MouseEmulator.ContiniousMove(0, 0);
                    raiseButtonAction = false;
                }
                else if (bConf.ButtonAction.Type == JoystickButtonActionType.PressMouseLeft)
                {
                    MouseEmulator.Button(MouseEmulator.MOUSEBUTTON.LeftButton, false);
                    raiseButtonAction = false;
                }
                else if (bConf.ButtonAction.Type == JoystickButtonActionType.PressMouseRight)
                {
                    MouseEmulator.Button(MouseEmulator.MOUSEBUTTON.RightButton, false);
                    raiseButtonAction = false;
                }

                if (raiseButtonAction && ButtonAction != null)
                {
                    ButtonAction(joystickId, bConf.ButtonAction);
                }
            }
        }

        /// <summary>
        /// Virtual buttons are acted on only when VirtualButtonsEnabled is true and
        /// VirtualSequenceEnabled is false; sequence mode takes precedence over single virtual
        /// buttons. Matches are looked up in VirtualButtonConfigurations, not in the physical
        /// button list.
        /// </summary>
        private void OnVirtualJoystickButtonDown(long joystickId, long buttonId)
        {
            if (ConfigMode)
            {
                if (ConfigVirtualButtonDelegate != null) { ConfigVirtualButtonDelegate(joystickId, buttonId); }
                return;
            }
			if (!IsEnabled(joystickId)) { return; }

            if (JoystickManagerFactory.IsMultiInstallationLogin()) { return; }

            var jConf = GetConfiguration(joystickId);
            // if virtual buttons or sequence are not configured, ignore virtual events
            if (!jConf.VirtualButtonsEnabled || jConf.VirtualSequenceEnabled) { return; }

            var bConf = jConf.VirtualButtonConfigurations.Find(buttonConf => buttonConf.ButtonNumber == buttonId);
            if (bConf != null && bConf.ButtonAction != null)
            {
                //handle mouse emu modes here
                if (bConf.ButtonAction.Type == JoystickButtonActionType.None)
                {
                    return;
                }
                bConf.ButtonAction.ButtonDown = true;

                bool raiseButtonAction = true;
                if (bConf.ButtonAction.Type == JoystickButtonActionType.ContinuousMouseMove)
                {
                    MouseEmulationEnabled = true;
                    raiseButtonAction = false;
                }
                else if (bConf.ButtonAction.Type == JoystickButtonActionType.PressMouseLeft)
                {
                    MouseEmulator.Button(MouseEmulator.MOUSEBUTTON.LeftButton, true);
                    raiseButtonAction = false;
                }
                else if (bConf.ButtonAction.Type == JoystickButtonActionType.PressMouseRight)
                {
                    MouseEmulator.Button(MouseEmulator.MOUSEBUTTON.RightButton, true);
                    raiseButtonAction = false;
                }

                if (raiseButtonAction && ButtonAction != null)
                {
                    ButtonAction(joystickId, bConf.ButtonAction);
                }
            }
        }

        #region events

        public event Action<JoystickButtonSequence> VirtualSequenceTriggered;

        /// <summary>
        /// The sequence is read in pairs: kind, then value. Position 0 is the source kind and
        /// position 1 its id; position 2 is the target kind and position 3 its id; positions 4 and
        /// 5 optionally give a tile. Sequences shorter than 4 are ignored. This handler does not
        /// check ConfigMode or the Enabled flag.
        /// </summary>
        private void OnVirtualSequenceCompleted(long joystickId, List<long> sequence)
        {
            if (sequence.Count >= 4)
            {
                long sourceId = sequence[0];
                long sourceIntendedTargetId = sequence[1];

                JoystickButtonSequence seq = new JoystickButtonSequence();

                // A source kind not listed here leaves seq.Source at its default, but the sequence
                // can still fire if the target is valid. A temporary layer stores its value in
                // DimensionIdOfTemporaryLayer instead of SourceId.
                switch (sourceId)
                {
                    case SequenceSelectPredefinedLayer:
                        seq.Source = Source.PREDEFINED_LAYER;
                        seq.SourceId = sourceIntendedTargetId;
                        break;

                    case SequenceSelectLayerWithCamera:
                        seq.Source = Source.CAMERA;
                        seq.SourceId = sourceIntendedTargetId;
                        break;

                    case SequenceSelectTemporaryLayer:
                        seq.Source = Source.TEMPORARY_LAYER;
                        seq.DimensionIdOfTemporaryLayer = sourceIntendedTargetId;
                        break;

                    case SequenceSelectLayerWithMap:
                        seq.Source = Source.MAP;
                        seq.SourceId = sourceIntendedTargetId;
                        break;

                    case SequenceSelectWebpage:
                        seq.Source = Source.WEBPAGE;
                        seq.SourceId = sourceIntendedTargetId;
                        break;
                }

                long intendedTargetId1 = sequence[2];

                // For example, [12, 3, 17, 2, 14, 1] gives a predefined layer with SourceId 3
                // shown in window 2, tile 1. A target kind other than window or display agent
                // raises nothing.
                if (intendedTargetId1 == SequenceUseWindow)
                {
                    long targetId = sequence[3];
                    seq.MainTarget = Target.WINDOW;
                    seq.MainTargetId = targetId;

                    // A tile is read only when the sequence has exactly six entries and the fifth
                    // is the tile kind; five entries, or seven or more, ignore everything after
                    // the fourth.
                    if (sequence.Count == 6)
                    {
                        long intendedTargetId2 = sequence[4];

                        if (intendedTargetId2 == SequenceUseTile)
                        {
                            seq.SubTarget = Target.TILE;
                            seq.SubTargetId = sequence[5];
                        }
                    }

                    FireVirtualSequenceTriggered(seq);
                }

                else if (intendedTargetId1 == SequenceUseDisplayAgent)
                {
                    seq.MainTarget = Target.DISPLAY_AGENT;
                    seq.MainTargetId = sequence[3];

                    if (sequence.Count == 6)
                    {
                        if (sequence[4] == SequenceUseTile)
                        {
                            seq.SubTarget = Target.TILE;
                            seq.SubTargetId = sequence[5];
                        }
                    }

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
        /// The release counterpart of OnVirtualJoystickButtonDown. In configuration mode, releases
        /// are dropped without calling any delegate.
        /// </summary>
        private void OnJoystickVirtualButtonUp(long joystickId, long buttonId)
        {
            if (ConfigMode) { return; }
			if (!IsEnabled(joystickId)) { return; }

            if (JoystickManagerFactory.IsMultiInstallationLogin()) { return; }

            var jConf = GetConfiguration(joystickId);
            // if virtual buttons or sequence are not configured, ignore virtual events
            if (!jConf.VirtualButtonsEnabled || jConf.VirtualSequenceEnabled) { return; }

            var bConf = jConf.VirtualButtonConfigurations.Find(buttonConf => buttonConf.ButtonNumber == buttonId);
            if (bConf != null && bConf.ButtonAction != null)
            {
                //handle mouse emu modes here
                if (bConf.ButtonAction.Type == JoystickButtonActionType.None)
                {
                    return;
                }
                bConf.ButtonAction.ButtonDown = false;

                bool raiseButtonAction = true;
                if (bConf.ButtonAction.Type == JoystickButtonActionType.ContinuousMouseMove)
                {
                    MouseEmulationEnabled = false;
                    MouseEmulator.ContiniousMove(0, 0);
                    raiseButtonAction = false;
                }
                else if (bConf.ButtonAction.Type == JoystickButtonActionType.PressMouseLeft)
                {
                    MouseEmulator.Button(MouseEmulator.MOUSEBUTTON.LeftButton, false);
                    raiseButtonAction = false;
                }
                else if (bConf.ButtonAction.Type == JoystickButtonActionType.PressMouseRight)
                {
                    MouseEmulator.Button(MouseEmulator.MOUSEBUTTON.RightButton, false);
                    raiseButtonAction = false;
                }

                if (raiseButtonAction && ButtonAction != null)
                {
                    ButtonAction(joystickId, bConf.ButtonAction);
                }
            }
        }

        /// <summary>
        /// Shuttle and jog values are forwarded raw, with no normalization, dead zone or change
        /// filtering.
        /// </summary>
        private void FireShuttleMove(long joystickId, long val)
        {
            if (ConfigMode) { return; }
			if (!IsEnabled(joystickId)) { return; }
            if (ShuttleMove != null)
            {
				ShuttleMove(joystickId, val);
            }
        }

        private void FireJogMove(long joystickId, long val)
        {
            if (ConfigMode) { return; }
			if (!IsEnabled(joystickId)) { return; }
            if (JogMove != null)
            {
				JogMove(joystickId, val);
            }
        }

        /// <summary>
        /// Raised for every configured button action except None and the three mouse-emulation
        /// types, on both press and release. The action's ButtonDown flag tells the two apart.
        /// </summary>
        public event Action<long, JoystickButtonAction> ButtonAction;

        public event Action<long, long, long, long> JoystickMove;
        public event Action<long, long> ShuttleMove;
        public event Action<long, long> JogMove;

        #endregion events

        /// <summary>
        /// Sends a centred position for every joystick while ConfigMode is still false, because
        /// FireJoystickMove returns early in configuration mode. A joystick whose last raised
        /// position was off-centre therefore gets one final zero move, and its cache entry is reset
        /// to zeros.
        /// </summary>
        public void StartConfigurationMode(Action<long, long> buttonPressedDelegate, Action<long, long> virtualbuttonPressedDelegate)
        {
            //reset state, remove cache
            foreach (var id in JoystickIds)
                FireJoystickMove(id, 0, 0, 0);

            ConfigButtonDelegate = buttonPressedDelegate;
            ConfigVirtualButtonDelegate = virtualbuttonPressedDelegate;
            ConfigMode = true;
        }

        /// <summary>
        /// Once ConfigMode is false, neither configuration delegate is called, because both are
        /// used only inside the ConfigMode branches of the button-down handlers.
        /// </summary>
        public void EndConfigurationMode()
        {
            ConfigMode = false;
            ConfigButtonDelegate = null;
        }

		/// <summary>
		/// Together with AxisMaxValue, this is the range that normalized JoystickMove values fall
		/// in.
		/// </summary>
		public int AxisMinValue
		{
			get { return JoystickManagerImpl.AxisMin; }
		}

		public int AxisMaxValue
		{
			get { return JoystickManagerImpl.AxisMax; }
		}
		#endregion private methods
	}
}
