namespace SolneDor.BusinessLogic.Joystick
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Reflection;
	using System.Threading;
	using SolneDor.Base;
	using SlimDX.DirectInput;

	/// <summary>
	/// Handles generic DirectInput joysticks.
	/// </summary>
	internal class DirectInputJoystickDriver : IJoystickDriver
	{
		/// <summary>
		/// Minimum of the device axis range
		/// </summary>
		internal const int DeviceRangeMin = -10000;

		/// <summary>
		/// Maximum of the device axis range
		/// </summary>
		internal const int DeviceRangeMax = 10000;

		/// <summary>
		/// The logger
		/// </summary>
		private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The joystick
		/// </summary>
		private Device _joystick;

		/// <summary>
		/// The data arrival event
		/// </summary>
		private AutoResetEvent _dataArrivalEvent;

		/// <summary>
		/// The direct input
		/// </summary>
		private DirectInput _directInput;

		/// <summary>
		/// The data arrival thread
		/// </summary>
		private Thread _dataArrivalThread;

		/// <summary>
		/// The xstate
		/// </summary>
		private int _xstate;

		/// <summary>
		/// The ystate
		/// </summary>
		private int _ystate;

		/// <summary>
		/// The zstate
		/// </summary>
		private int _zstate;

		/// <summary>
		/// The button states
		/// </summary>
		private bool[] _buttonStates;

		/// <summary>
		/// Gets the number of axis.
		/// </summary>
		/// <value>The number of axis.</value>
		internal int NumberOfAxis
		{
			// This reads the device capabilities, so it throws until Init has created _joystick.
			get { return this._joystick.Capabilities.AxesCount; }
		}

		/// <summary>
		/// Gets the number of buttons.
		/// </summary>
		/// <value>The number of buttons.</value>
		internal int NumberOfButtons
		{
			get { return this._joystick.Capabilities.ButtonCount; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectInputJoystickDriver"/> class.
		/// Sets the joystick id.
		/// </summary>
		internal DirectInputJoystickDriver()
		{
			this.JoystickId = JoystickManager.GetJoystickID();
		}

		/// <summary>
		/// Initializes the DirectInputJoystickDriver Object.
		/// </summary>
		/// <param name="deviceInstance">The device instance.</param>
		/// <param name="di">The direct input.</param>
		/// <returns>True on success, else False</returns>
		internal bool Init(DeviceInstance deviceInstance, DirectInput di)
		{
			// do not load axis t8311 joystick... it is built in device
			if (string.Equals(deviceInstance.ProductGuid.ToString(), AxisT8311JoystickDriver.PRODUCT_ID_T8311, StringComparison.Ordinal))
			{
				return false;
			}

			this._directInput = di;
			bool success = true;
			try
			{
				// The process main window is used as the cooperative-level owner. With Background,
				// input also arrives while the window does not have focus.
				IntPtr windowHandle = Process.GetCurrentProcess().MainWindowHandle;
				this._joystick = new Joystick(this._directInput, deviceInstance.InstanceGuid);
				this._joystick.SetCooperativeLevel(
					windowHandle,
					CooperativeLevel.Exclusive | CooperativeLevel.Background);

				// this also sets the Intervall of the device
				foreach (DeviceObjectInstance doi in this._joystick.GetObjects(ObjectDeviceType.Axis)) 
				{
					this._joystick.Properties.SetRange(DeviceRangeMin, DeviceRangeMax);
				}

				// set all button states to false
				this._buttonStates = new bool[this.NumberOfButtons];
				for (int i = 0; i < this._buttonStates.Length; i++)
				{
					this._buttonStates[i] = false;
				}

				// The event has to exist before the thread starts, because the thread waits on it
				// straight away.
				this._dataArrivalEvent = new AutoResetEvent(false);
				if (this._dataArrivalThread != null)
				{
					try
					{
						this._dataArrivalThread.Abort();
					}
					catch (Exception ex)
					{
						Log.Error("init", ex.Message + ex.StackTrace);
					}
				}

				this._dataArrivalThread = new Thread(new ThreadStart(this.DataArrivalHandler));
				this._dataArrivalThread.Name = "JoystickManagerDataArrivalThread";
				this._dataArrivalThread.IsBackground = true;
				this._dataArrivalThread.Start();
				// Notification is set after the thread starts and before Acquire, so the first
				// change already signals the waiting thread.
				this._joystick.SetNotification(this._dataArrivalEvent);
				this._joystick.Acquire();
			}
			catch (DirectInputException)
			{
				success = false;
			}
			catch (Exception)
			{
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Releases the DirectInput objects.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if (this._directInput != null)
				{
					this._directInput.Dispose();
				}
			}
			catch
			{
			}

			try
			{
				if (this._joystick != null)
				{
					this._joystick.Dispose();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Handles the Data arrival from Directinput.
		/// </summary>
		private void DataArrivalHandler()
		{
			while (true)
			{
				// Blocks until DirectInput signals a state change. The loop never ends; it only
				// stops with the background thread when the process exits.
				this._dataArrivalEvent.WaitOne();
				try
				{
					var js = (this._joystick as Joystick).GetCurrentState();

					// Compares the raw values with states stored after the factor is applied.
					// Because Y has a factor of -1, a nonzero Y always looks changed, so a move
					// can be raised again with the same values.
					if (js.X != this._xstate || js.Y != this._ystate || js.Z != this._zstate)
					{
						// The factors flip axes; with the default Y of -1, pushing the stick up
						// gives a positive value.
						this._xstate = (int)Math.Round(this.XAxisFactor * js.X);
						this._ystate = (int)Math.Round(this.YAxisFactor * js.Y);
						this._zstate = (int)Math.Round(this.ZAxisFactor * js.Z);

						if (this.JoystickMove != null)
						{
							this.JoystickMove.Invoke(this.JoystickId, this._xstate, this._ystate, this._zstate);
						}
					}

					var buttons = js.GetButtons();
					for (int i = 0; i < this.NumberOfButtons; i++)
					{
						if (buttons[i])
						{
							Log.Warn("dataArrivalHandler", i.ToString() ?? "");
						}

						// Only a change from the last seen state raises an event, so a held button
						// produces one down and later one up.
						if (buttons[i] != this._buttonStates[i])
						{
							this._buttonStates[i] = buttons[i];
							bool pressed = this._buttonStates[i];
							if (pressed && this.ButtonDown != null)
							{
								this.ButtonDown.Invoke(this.JoystickId, i);
							}
							else if (!pressed && this.ButtonUp != null)
							{
								this.ButtonUp.Invoke(this.JoystickId, i);
							}
						}
					}

					// This runs after axes and buttons, so subclasses see the same state that was
					// just reported.
					this.HandleData(js);
				}
				catch (DirectInputException e)
				{
					/* try to recover on lost devices */
					while (e != null)
					{
						// Retries Acquire every 5 seconds until it succeeds, for example after the
						// device is unplugged. Meanwhile this thread handles no other data.
						try
						{
							Thread.Sleep(5000);
							this._joystick.Acquire();
							break;
						}
						catch (Exception)
						{
						}
					} 
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Gets the x axis factor
		/// </summary>
		/// <value>The x axis factor.</value>
		protected virtual float XAxisFactor
		{
			// Overridden by subclasses whose axes run the other way, for example the Z factor in
			// DirectInputVideotekDCZDriver.
			get { return 1.0f; }
		}

		/// <summary>
		/// Gets the y axis factor
		/// </summary>
		/// <value>The y axis factor.</value>
		protected virtual float YAxisFactor
		{
			get { return -1.0f; }
		}

		/// <summary>
		/// Gets the z axis factor
		/// </summary>
		/// <value>The z axis factor.</value>
		protected virtual float ZAxisFactor
		{
			get { return 1.0f; }
		}

		/// <summary>
		/// Handles the data.
		/// </summary>
		/// <param name="jss">The joystick states.</param>
		protected virtual void HandleData(JoystickState jss)
		{
		}

		/// <summary>
		/// Fires the shuttle move.
		/// </summary>
		/// <param name="value">The value.</param>
		protected void FireShuttleMove(int value)
		{
			if (this.ShuttleMove != null)
			{
				this.ShuttleMove.Invoke(this.JoystickId, value);
			}
		}

		/// <summary>
		/// Fires the jog move.
		/// </summary>
		/// <param name="value">The value.</param>
		protected void FireJogMove(int value)
		{
			if (this.JogMove != null)
			{
				this.JogMove.Invoke(this.JoystickId, value);
			}
		}

		/// <summary>
		/// Gets the default configuration.
		/// </summary>
		public JoystickConfiguration GetDefaultConfiguration()
		{
			var conf = new JoystickConfiguration
			{
				ProductID = this._joystick.Information.ProductGuid.ToString(),
				InstanceID = this._joystick.Information.InstanceGuid.ToString(),
				NumberOfAxis = this.NumberOfAxis,
				NumberOfButtons = this.NumberOfButtons,
				ShuttleWheelAvailable = false,
				JogdialAvailable = false,
				ButtonConfigurations = new List<JoystickButtonConfiguration>()
			};
			
			return conf;
		}

		/// <summary>
		/// Gets the joystick id.
		/// </summary>
		/// <value>The joystick id.</value>
		public long JoystickId { get; private set; }

		/// <summary>
		/// Gets the name of the joystick.
		/// </summary>
		/// <value>The name of the joystick.</value>
		public string Name
		{
			get { return this._joystick.Information.ProductName; }
		}

		/// <summary>
		/// Occurs when [button down].
		/// </summary>
		public event Action<long, long> ButtonDown;

		/// <summary>
		/// Occurs when [button up].
		/// </summary>
		public event Action<long, long> ButtonUp;

		/// <summary>
		/// Occurs when [simulated multi button sequence completed].
		/// </summary>
		public event Action<long, List<long>> VirtualSequenceCompleted;

		/// <summary>
		/// Called when [simulated multi button sequence completed].
		/// </summary>
		private void OnVirtualSequenceCompleted()
		{
			if (this.VirtualSequenceCompleted != null)
			{
				this.VirtualSequenceCompleted.Invoke(this.JoystickId, new List<long>());
			}
		}

		/// <summary>
		/// Occurs when [joystick move].
		/// </summary>
		public event Action<long, long, long, long> JoystickMove;

		/// <summary>
		/// Occurs when [simulated button down].
		/// </summary>
		public event System.Action<long, long> VirtualButtonDown;

		/// <summary>
		/// Occurs when [simulated button up].
		/// </summary>
		public event System.Action<long, long> VirtualButtonUp;

		/// <summary>
		/// Occurs when [shuttle move].
		/// </summary>
		public event Action<long, long> ShuttleMove;

		/// <summary>
		/// Occurs when [jog move].
		/// </summary>
		public event Action<long, long> JogMove;
	}
}
