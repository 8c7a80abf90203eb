/*
 * Driver for supported Axis joysticks. It subscribes to the native move and button events and
 * activates the device, and on Dispose unsubscribes and deactivates it. Each of the three axis
 * values is passed to JoystickHelper.Transform with the device range and the range -10000..10000
 * before the base raises it.
 */
using AxisJoystickModuleLib;
using SolneDor.Base;
using SolneDor.Base.Joystick;
using SolneDor.BusinessLogic.Joystick.Axis;

namespace SolneDor.BusinessLogic.Joystick.Axis
{
  sealed class AxisJoystickDriver : AxisDeviceDriver<AxisJoystickModuleLib.AxisJoystick>
  {
    /// <summary>
    /// Device-side range handed to Transform for all three axes; changing it changes every
    /// transformed value.
    /// </summary>
    private const int MY_AXIS_MIN = -1000;
    private const int MY_AXIS_MAX = 1000;

    internal AxisJoystickDriver(AxisJoystickModuleLib.AxisJoystick nativeDevice, HidHardwareIdentifier hidId) : base(nativeDevice)
    {
      Name = "Axis Joystick " + hidId;
      NumberOfAxes = 3;
      NumberOfButtons = 6;
      nativeDevice.JoystickMove += OnJoystickMove;
      nativeDevice.ButtonDown += OnButtonDown;
      nativeDevice.ButtonUp += OnButtonUp;
      nativeDevice.Activate();
      InitializedSuccessfully = true;
    }

    protected override void Dispose(bool disposing)
    {
      NativeDevice.JoystickMove -= OnJoystickMove;
      NativeDevice.ButtonDown -= OnButtonDown;
      NativeDevice.ButtonUp -= OnButtonUp;
      NativeDevice.DeActivate();
    }

    public static bool IsSupportedAxisJoystick(HidHardwareIdentifier hidId)
    {
      // Only the AxisT8311 revision 1 and 2 and AxisTU9002 identifiers pass; the factory drops any
      // other device.
      return hidId.IsSame(HidHardwareIdentifier.AxisT8311Rev1)
          || hidId.IsSame(HidHardwareIdentifier.AxisT8311Rev2)
          || hidId.IsSame(HidHardwareIdentifier.AxisTU9002);
    }

    public override JoystickConfiguration GetDefaultConfiguration()
    {
      JoystickConfiguration conf = base.GetDefaultConfiguration();
      // ProductID is the native ProductGuid string, so InstanceID reads "<guid>_<Id>"; the
      // remaining settings come from the base configuration.
      conf.ProductID = NativeDevice.ProductGuid;
      conf.InstanceID = string.Format("{0}_{1}", conf.ProductID, NativeDevice.Id);
      return conf;
    }

    private void OnJoystickMove(int axisDeviceId, int x, int y, int z)
    {
      long transformedX = JoystickHelper.Transform(x, MY_AXIS_MIN, MY_AXIS_MAX, -10000, 10000);
      // Y is negated after the transform, so its direction is reversed relative to the native
      // value, while X and Z keep theirs.
      long transformedY = -1 * JoystickHelper.Transform(y, MY_AXIS_MIN, MY_AXIS_MAX, -10000, 10000);
      long transformedZ = JoystickHelper.Transform(z, MY_AXIS_MIN, MY_AXIS_MAX, -10000, 10000);
      OnJoystickMove(transformedX, transformedY, transformedZ);
    }
  }
}
