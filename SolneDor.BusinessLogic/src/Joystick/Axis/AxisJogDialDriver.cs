/*
 * Driver for the Axis jog dial. The constructor subscribes to the native button, shuttle, jog and
 * error events and activates the device, and Dispose removes the same handlers and deactivates it.
 * Button numbers are shifted down by one and shuttle positions go through a lookup table before
 * the base raises them; jog values pass through unchanged.
 */
using AxisJoystickModuleLib;
using SolneDor.Base;
using SolneDor.Base.Joystick;
using SolneDor.BusinessLogic.Joystick.Axis;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.Joystick.Axis
{
  sealed class AxisJogDialDriver : AxisDeviceDriver<AxisJoystickModuleLib.AxisJogDial>
  {
    /// <summary>
    /// Maps shuttle values -1..6 to -2..5, one less each; for example, native 3 becomes 2. Any
    /// other value has no key, and the indexer throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<long, long> _valueMappings = new Dictionary<long, long>()
    {
        {-1, -2},
        {0, -1},
        {1, 0}, 
        {2, 1},
        {3, 2},
        {4, 3},
        {5, 4},
        {6, 5},
    };

    internal AxisJogDialDriver(AxisJoystickModuleLib.AxisJogDial nativeDevice) : base(nativeDevice)
    {
      Name = "Axis T8313 Jog Dial";
      NumberOfButtons = 6;
      HasShuttleWheel = true;
      HasJogDial = true;
      nativeDevice.ButtonDown += OnButtonDown;
      nativeDevice.ButtonUp += OnButtonUp;
      nativeDevice.ShuttleMove += OnShuttleMove;
      nativeDevice.JogMove += OnJugMove;
      nativeDevice.Error += HandleError;
      // Handlers are attached before Activate, so events raised once the device is active already
      // reach them.
      nativeDevice.Activate();
      InitializedSuccessfully = true;
    }

    /// <summary>
    /// Mirrors the constructor: it removes each subscribed handler and calls DeActivate.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      NativeDevice.ButtonDown -= OnButtonDown;
      NativeDevice.ButtonUp -= OnButtonUp;
      NativeDevice.ShuttleMove -= OnShuttleMove;
      NativeDevice.JogMove -= OnJugMove;
      NativeDevice.Error -= HandleError;
      NativeDevice.DeActivate();
    }

    public override JoystickConfiguration GetDefaultConfiguration()
    {
      JoystickConfiguration conf = new JoystickConfiguration();
      conf.ProductID = "AxisT8313JogDial";
      // Native Id 2 gives "AxisT8313JogDial_2". This configuration is built from scratch and does
      // not use the base one.
      conf.InstanceID = string.Format("{0}_{1}", conf.ProductID, NativeDevice.Id);

      conf.NumberOfAxis = 0;
      conf.NumberOfButtons = 6;
      conf.ShuttleWheelAvailable = true;
      conf.JogdialAvailable = true;
      conf.ButtonConfigurations = new List<JoystickButtonConfiguration>();
      return conf;
    }

    protected override void OnButtonDown(int axisDeviceId, int buttonId)
    {
      // Native button 6 becomes 5, so the six buttons arrive as 0..5.
      base.OnButtonDown(axisDeviceId, buttonId - 1); //Button zero does not exist, keypad starts at 0 Axis at 1
    }

    protected override void OnButtonUp(int axisDeviceId, int buttonId)
    {
      base.OnButtonUp(axisDeviceId, buttonId - 1); //Button zero does not exist, keypad starts at 0 Axis at 1
    }

    private void OnShuttleMove(int axisDeviceId, int value)
    {
      // The mapped long goes to the base OnShuttleMove overload, not back to this method.
      OnShuttleMove(_valueMappings[value]);
    }

    private void OnJugMove(int axisDeviceId, int value)
    {      
      OnJogMove(value);
    }

    private void HandleError(int axisDeviceId, int code, string description)
    {
    }
  }
}
