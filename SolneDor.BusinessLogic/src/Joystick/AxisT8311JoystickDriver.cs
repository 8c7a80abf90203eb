namespace SolneDor.BusinessLogic.Joystick
{
	using System.Collections.Generic;
	using AxisJoystickModuleLib;
	using SolneDor.Base;

	/// <summary>
	/// Handles the Axis T8311 joystick
	/// </summary>
	internal partial class AxisT8311JoystickDriver : IJoystickDriver
	{
		/// <summary>
		/// my axis minimum
		/// </summary>
		private const int MyAxisMin = -1000;

		/// <summary>
		/// my axis maximum
		/// </summary>
		private const int MyAxisMax = 1000;

		/// <summary>
		/// The joystick
		/// </summary>
		private AxisJoystick _joystick;

		/// <summary>
		/// ProductId of the Axis joystick
		/// </summary>
		internal static string PRODUCT_ID_T8311 = "113107c0-0000-0000-0000-504944564944";

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisT8311JoystickDriver"/> class.
		/// </summary>
		internal AxisT8311JoystickDriver()
		{
			// The ID comes from JoystickManager and not from the device, so it differs from the
			// COM id passed to the handlers below.
			this.JoystickId = JoystickManager.GetJoystickID();
		}

		/// <summary>
		/// Called when [joystick move].
		/// </summary>
		/// <param name="id">The id of joystick.</param>
		/// <param name="x">The Value of the X-Axis of joystick.</param>
		/// <param name="y">The Value of the Y-Axis of joystick.</param>
		/// <param name="z">The Value of the Z-Axis of joystick.</param>
		private void OnJoystickMove(int id, int x, int y, int z)
		{
			if (this.JoystickMove != null)
			{
				// Each axis is rescaled from the device's -1000..1000 to the DirectInput range
				// -10000..10000, so both driver types report the same scale. For example, 500
				// becomes 5000.
				var _xstate = JoystickHelper.Transform(x, AxisT8311JoystickDriver.MyAxisMin, AxisT8311JoystickDriver.MyAxisMax, DirectInputJoystickDriver.DeviceRangeMin, DirectInputJoystickDriver.DeviceRangeMax);
				// Y is negated to match the DirectInputJoystickDriver, whose Y factor is -1. A raw
				// y of 300 is reported as -3000.
				var _ystate = -1 * JoystickHelper.Transform(y, AxisT8311JoystickDriver.MyAxisMin, AxisT8311JoystickDriver.MyAxisMax, DirectInputJoystickDriver.DeviceRangeMin, DirectInputJoystickDriver.DeviceRangeMax);
				var _zstate = JoystickHelper.Transform(z, AxisT8311JoystickDriver.MyAxisMin, AxisT8311JoystickDriver.MyAxisMax, DirectInputJoystickDriver.DeviceRangeMin, DirectInputJoystickDriver.DeviceRangeMax);
				
				// The COM id parameter is ignored; subscribers always receive this driver's
				// JoystickId.
				this.JoystickMove.Invoke(this.JoystickId, _xstate, _ystate, _zstate);
			}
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
				this.ButtonDown.Invoke(this.JoystickId, buttonId);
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
				this.ButtonUp.Invoke(this.JoystickId, buttonId);
			}
		}

		/// <summary>
		/// Gets the default configuration.
		/// </summary>
		public JoystickConfiguration GetDefaultConfiguration()
		{
			// This reads _joystick, so it must be called only after Init has set it.
			var conf = new JoystickConfiguration
			{
				ProductID = this._joystick.ProductGuid,
				InstanceID = this._joystick.ProductGuid + "_" + this._joystick.Id.ToString(),
				NumberOfAxis = 3,
				NumberOfButtons = 6,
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
			get { return "Axis T8311 Joystick"; }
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
				// Sends an empty sequence; this device has no sequence handling of its own.
				this.VirtualSequenceCompleted.Invoke(this.JoystickId, new List<long>());
			}
		}

		/// <summary>
		/// Occurs when [joystick move].
		/// </summary>
		public event System.Action<long, long, long, long> JoystickMove;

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
		public event System.Action<long, long> ShuttleMove;

		/// <summary>
		/// Occurs when [jog move].
		/// </summary>
		public event System.Action<long, long> JogMove;
	}
}
