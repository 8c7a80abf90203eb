namespace SolneDor.BusinessLogic.Joystick
{
	using System.Collections.Generic;
	using AxisJoystickModuleLib;
	using SolneDor.Base;
	using System;
	using System.Threading;
	using SolneDor.Base.Configuration;

	/// <summary>
	/// Handles Axis Keypad T8312 button
	/// </summary>
	internal partial class AxisT8312KeypadDriver : IJoystickDriver
	{
		/// <summary>
		/// Base value of translated keys above 9
		/// </summary>
		private const int MultiButtonLimit = 999;

		/// <summary>
		/// Number of virtual buttons
		/// </summary>
		private const int MaxVirtualButtonNumber = 1012;

		/// <summary>
		/// Number of virtual buttons of the legacy configuration
		/// </summary>
		private const int MaxVirtualButtonNumberLegacy = 112;

		/// <summary>
		/// Offset added to legacy virtual button numbers above 99
		/// </summary>
		private const int ButtonNumberOffsetModulo = 900;

		/// <summary>
		/// The joystick
		/// </summary>
		private AxisKeyPad _joystick;

		/// <summary>
		/// This timer must exist before the first key press, because ChangeVirtualButtonTimer and
		/// StopVirtualButtonTimer call Change on it.
		/// </summary>
		private Timer _virtualButtonTimer;

		private readonly VirtualSequenceHandler _virtualSequenceHandler;

		/// <summary>
		/// The raw virtual button value
		/// </summary>
		private int _virtualFirstButton = -1;

		/// <summary>
		/// The timeout in milliseconds, used as both due time and period. After it elapses, a
		/// pending one- or two-digit number is fired.
		/// </summary>
		internal long VirtualButtonTimeout;

		/// <summary>
		/// When this is true, presses go to the sequence handler and digit grouping is skipped
		/// entirely.
		/// </summary>
		internal bool VirtualSequenceEnabled;

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisT8312KeypadDriver"/> class.
		/// Set the JoystickId by calling <see cref="JoystickManager.GetJoystickID" />.
		/// </summary>
		internal AxisT8312KeypadDriver()
		{
			this.JoystickId = JoystickManager.GetJoystickID();
			// Completed sequences are reported through OnVirtualSequenceCompleted; the 30-second
			// value is passed to the handler.
			this._virtualSequenceHandler = new VirtualSequenceHandler(new DefaultTimeService(), TimeSpan.FromSeconds(30), this.OnVirtualSequenceCompleted);
		}

		/// <summary>
		/// Called when [button down].
		/// </summary>
		/// <param name="id">The joystick id.</param>
		/// <param name="buttonId">The raw buttonId.</param>
		private void OnButtonDown(int id, int buttonId)
		{
			if (this.ButtonDown != null)
			{
				// The raw ButtonDown is always raised first, whichever virtual mode is active.
				this.ButtonDown.Invoke(this.JoystickId, buttonId);
			}

			this.HandleButtonDown(buttonId);
		}

		private int TranslateButton(int original)
		{
			//Advance only keys above 9 in the virtualButton keys.
			if (original > 9)
			{
				// Keys above 9 are mapped to 1000 and up, past any number that digits alone can
				// form. Key 10 becomes 1000, and key 22 becomes 1012, which matches
				// MaxVirtualButtonNumber.
				return MultiButtonLimit + (original - 9);
			}
			else
			{
				return original;
			}
			
		}

		private void HandleButtonDown(int buttonId)
		{
			if (!this.VirtualSequenceEnabled)
			{
				if (this._virtualFirstButton < 0)
				{
				
					// Digits 0 to 9 start a number and arm the timeout. Any other key fires at
					// once, mapped through TranslateButton.
					if (buttonId < 10)
					{
						this._virtualFirstButton = buttonId;
						this.ChangeVirtualButtonTimer();
					}
					else
					{
						this.StopVirtualButtonTimer();
						this.FireVirtualButton(this.TranslateButton(buttonId));
					}
				}
				else
				{
					this.StopVirtualButtonTimer();

					if (buttonId < 10)
					{
						// Digits are appended in decimal: 4 then 7 gives 47. The number keeps
						// growing while it is below 100, so up to three digits can be entered, for
						// example 1, 2, 3 gives 123.
						this._virtualFirstButton = ((this._virtualFirstButton) * 10) + buttonId;

						// Below 100, more digits can still follow, so the timer is restarted. From
						// 100 upward, the number is fired at once.
						if (this._virtualFirstButton < 100)
						{
							this.ChangeVirtualButtonTimer();
							return;
						}

						this.FireVirtualButton(this._virtualFirstButton);
						this._virtualFirstButton = -1;

					}
					else
					{
						// A non-digit key ends a pending number. The number fires first, then the
						// key itself.
						this.FireVirtualButton(this._virtualFirstButton);
						this.FireVirtualButton(this.TranslateButton(buttonId));
						this._virtualFirstButton = -1;
					}
				}
			}
			else
			{
				// In sequence mode, the raw button id is forwarded without translation.
				this._virtualSequenceHandler.ButtonDown(buttonId);
			}
		}

		private void ChangeVirtualButtonTimer()
		{
			this._virtualButtonTimer.Change(this.VirtualButtonTimeout, this.VirtualButtonTimeout);
		}

		/// <summary>
		/// This runs on a thread-pool thread, concurrently with button events. It fires the pending
		/// number only if one exists, which is when _virtualFirstButton is 0 or more.
		/// </summary>
		private void VirtualButtonTimerElapsed(object state)
		{
			this.StopVirtualButtonTimer();

			if (!this.VirtualSequenceEnabled)
			{
				if (this._virtualFirstButton >= 0)
				{
					this.FireVirtualButton(this._virtualFirstButton);
					this._virtualFirstButton = -1;
				}
			}
			
		}

		private void StopVirtualButtonTimer()
		{
			// Passing -1 for both values disables the timer (Timeout.Infinite).
			this._virtualButtonTimer.Change(-1, -1);
		}


		private void FireVirtualButton(int id)
		{
			if (this.VirtualButtonDown != null)
			{
				// A virtual press is reported as a down immediately followed by an up; there is no
				// hold duration.
				this.VirtualButtonDown.Invoke(this.JoystickId, id);
			}

			if (this.VirtualButtonUp != null)
			{
				this.VirtualButtonUp.Invoke(this.JoystickId, id);
			}
		}

		/// <summary>
		/// Called when [button up].
		/// </summary>
		/// <param name="id">The joystick id.</param>
		/// <param name="buttonId">The raw button id.</param>
		private void OnButtonUp(int id, int buttonId)
		{
			if (this.ButtonUp != null)
			{
				this.ButtonUp.Invoke(this.JoystickId, buttonId);
			}
		}

		/// <summary>
		/// Gets Configuration and sets all Values to default ones for keypad
		/// </summary>
		/// <returns>The configuration.</returns>
		public JoystickConfiguration GetDefaultConfiguration()
		{
			var conf = new JoystickConfiguration
			{
				ProductID = "AxisT8312Keypad",
				InstanceID = "AxisT8312Keypad" + "_" + this._joystick.Id.ToString(),
				NumberOfAxis = 0,
				NumberOfButtons = 22,
				ShuttleWheelAvailable = false,
				JogdialAvailable = false,
				VirtualButtonsAvailable = true,
				NumberOfVirtualButtons = MaxVirtualButtonNumber,
				VirtualSequenceAvailable = true,
				ButtonConfigurations = new List<JoystickButtonConfiguration>(),
				VirtualButtonConfigurations = new List<JoystickButtonConfiguration>()
			};
			return conf;
		}

		public void UpdateConfiguration(JoystickConfiguration conf)
		{
			// Configurations saved with the old count of 112 keep numbers 0 to 99 unchanged.
			// Higher numbers are shifted by 900 so the old 100–112 become 1000–1012, matching
			// TranslateButton. This is applied only when the count equals 112 exactly.
			if (conf.NumberOfVirtualButtons == MaxVirtualButtonNumberLegacy)
			{
				foreach (var uiSenseButton in conf.VirtualButtonConfigurations)
				{
					if (uiSenseButton.ButtonNumber > 99)
					{
						uiSenseButton.ButtonNumber += ButtonNumberOffsetModulo;
					}
				}
			}
		}

		/// <summary>
		/// Gets the joystick id.
		/// </summary>
		/// <value>The joystick id.</value>
		public long JoystickId { get; private set; }

		/// <summary>
		/// Gets the name of the keypad.
		/// </summary>
		/// <value>The name of the Joystick.</value>
		public string Name
		{
			get { return "Axis T8312 Keypad"; }
		}

		/// <summary>
		/// Occurs when [button down].
		/// </summary>
		public event System.Action<long, long> ButtonDown;

		/// <summary>
		/// Occurs when [button up].
		/// </summary>
		public event System.Action<long, long> ButtonUp;

		/// <summary>
		/// Occurs when [simulated button down].
		/// </summary>
		public event System.Action<long, long> VirtualButtonDown;

		/// <summary>
		/// Occurs when [simulated button up].
		/// </summary>
		public event System.Action<long, long> VirtualButtonUp;

		/// <summary>
		/// Occurs when [simulated multi button sequence completed].
		/// </summary>
		public event System.Action<long, List<long>> VirtualSequenceCompleted;

		/// <summary>
		/// Called when [simulated multi button sequence completed].
		/// </summary>
		/// <param name="sequence">The sequence received.</param>
		private void OnVirtualSequenceCompleted(List<long> sequence)
		{
			if (this.VirtualSequenceCompleted != null)
			{
				this.VirtualSequenceCompleted.Invoke(this.JoystickId, sequence);
			}
		}

		/// <summary>
		/// Occurs when [joystick move].
		/// </summary>
		public event Action<long, long, long, long> JoystickMove;

		/// <summary>
		/// Occurs when [shuttle move].
		/// </summary>
		public event System.Action<long, long> ShuttleMove;

		/// <summary>
		/// Occurs when [jog move].
		/// </summary>
		public event System.Action<long, long> JogMove;
	}
}
