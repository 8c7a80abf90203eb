/*
 * Base for drivers that wrap a native device object of type TNativeDevice. Its two-argument button
 * callbacks drop the device id and pass only the button id to the inherited event raisers.
 */
namespace SolneDor.BusinessLogic.Joystick.Axis
{
    using SolneDor.BusinessLogic.Joystick.ObjectModel;

    public abstract class AxisDeviceDriver<TNativeDevice> : InputDeviceDriver
    {
        internal TNativeDevice NativeDevice { get; }

        protected AxisDeviceDriver(TNativeDevice nativeDevice)
        {
            this.NativeDevice = nativeDevice;
        }

        protected virtual void OnButtonDown(int axisDeviceId, int buttonId)
        {
            this.OnButtonDown(buttonId);
        }

        protected virtual void OnButtonUp(int axisDeviceId, int buttonId)
        {
            this.OnButtonUp(buttonId);
        }
    }
}
