namespace SolneDor.BusinessLogic.Joystick
{
	using System;
	using System.Collections.Generic;
	using AxisJoystickModuleLib;
	using SolneDor.Base;

	/// <summary>
	/// Handles Axis T8313 Jog (and Shutle) Dial button and events
	/// </summary>
	/// <seealso cref="SolneDor.BusinessLogic.Joystick.IJoystickDriver" />
	public partial class AxisT8313JogDialDriver : IJoystickDriver
	{
		/// <summary>
		/// The jog dial
		/// </summary>
		private AxisJogDial _joystick;

		/// <summary>
		/// The value mappings
		/// </summary>
		private Dictionary<long, long> _valueMappings;

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisT8313JogDialDriver"/> class.
		/// Set the JoystickId by calling <see cref="JoystickManager.GetJoystickID"/>.
		/// </summary>
		public AxisT8313JogDialDriver()
		{
			this.JoystickId = JoystickManager.GetJoystickID();
		}

		/// <summary>
		/// Handles <see cref="_IAxisJogDialEvents_ErrorEventHandler">the Error event</see>.
		/// </summary>
		/// <param name="id">Axis Joystick's id.</param>
		/// <param name="code">Error code.</param>
		/// <param name="description">Error description.</param>
		private void OnError(int id, int code, string description)
		{
		}

		/// <summary>
		/// Called when [button down].
		/// </summary>
		/// <param name="id">The joystick id.</param>
		/// <param name="buttonId">The button id.</param>
		private void OnButtonDown(int id, int buttonId)
		{
			if (this.ButtonDown != null)
			{
				// The device numbers buttons from 1; events are shifted so they start at 0. For
				// example, device button 1 is reported as 0.
				this.ButtonDown.Invoke(this.JoystickId, buttonId - 1);
			}
		}

		/// <summary>
		/// Called when [button up].
		/// </summary>
		/// <param name="id">The joystick id.</param>
		/// <param name="buttonId">The button id.</param>
		private void OnButtonUp(int id, int buttonId)
		{
			if (this.ButtonUp != null)
			{
				// The same 1-based to 0-based shift as for button down.
				this.ButtonUp.Invoke(this.JoystickId, buttonId - 1);
			}
		}

		/// <summary>
		/// Called when [shuttle move].
		/// </summary>
		/// <param name="id">The joystick id.</param>
		/// <param name="val">The value.</param>
		private void OnShuttleMove(int id, int val)
		{
			if (this.ShuttleMove != null)
			{
				// The indexer throws when val has no entry, and also when _valueMappings has not
				// been set, so every value the device can send needs a mapping.
				this.ShuttleMove.Invoke(this.JoystickId, this._valueMappings[val]);
			}
		}

		/// <summary>
		/// Called when [jug move].
		/// </summary>
		/// <param name="id">The joystick id.</param>
		/// <param name="val">The value.</param>
		private void OnJugMove(int id, int val)
		{
			if (this.JogMove != null)
			{
				// Jog values are passed through unchanged; only shuttle values are remapped.
				this.JogMove.Invoke(this.JoystickId, (long)val);
			}
		}

		/// <summary>
		/// Gets the default configuration.
		/// </summary>
		public JoystickConfiguration GetDefaultConfiguration()
		{
			var conf = new JoystickConfiguration
			{
				ProductID = "AxisT8313JogDial",
				InstanceID = "AxisT8313JogDial" + "_" + this._joystick.Id.ToString(),
				NumberOfAxis = 0,
				NumberOfButtons = 6,
				ShuttleWheelAvailable = true,
				JogdialAvailable = true,
				ButtonConfigurations = new List<JoystickButtonConfiguration>(),
			};
			return conf;
		}

		/// <summary>
		/// Gets the joystick id.
		/// </summary>
		/// <value>
		/// The joystick id.
		/// </value>
		public long JoystickId { get; private set; }

		/// <summary>
		/// Gets the name of the driver.
		/// </summary>
		/// <value>
		/// The name of the jogdial.
		/// </value>
		public string Name
		{
			get { return "Axis T8313 Jogdial"; }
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
		/// Occurs when [simulated multi button sequence completed].
		/// </summary>
		public event System.Action<long, List<long>> VirtualSequenceCompleted;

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
		/// Occurs when [shuttle move].
		/// </summary>
		public event System.Action<long, long> ShuttleMove;

		/// <summary>
		/// Occurs when [jog move].
		/// </summary>
		public event System.Action<long, long> JogMove;

		/// <summary>
		/// Occurs when [simulated button down].
		/// </summary>
		public event System.Action<long, long> VirtualButtonDown;

		/// <summary>
		/// Occurs when [simulated button up].
		/// </summary>
		public event System.Action<long, long> VirtualButtonUp;

		/// <summary>
		/// Occurs when [joystick move].
		/// </summary>
		public event System.Action<long, long, long, long> JoystickMove;
	}
}
