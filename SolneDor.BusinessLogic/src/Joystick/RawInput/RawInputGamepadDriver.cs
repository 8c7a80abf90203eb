using System;
using SolneDor.Base.Joystick;

namespace SolneDor.BusinessLogic.Joystick.RawInput
{
    /// <summary>
    /// This driver handles generic (or in other words the Microsoft XBox like xbox one) Gamepad devices.
    /// We only need to handle here the axes range conversion.
    /// </summary>
    internal class RawInputGamepadDriver : RawInputDeviceDriver
    {
        #region ctors

        /// <summary>
        ///     Initializes a new instance of the Joystick.RawInput.RawInputGamepadDriver class
        /// </summary>
        /// <param name="hDevice">HidP device handle</param>
        /// <param name="hidId">The for this device relevant hid identification values</param>
        internal RawInputGamepadDriver(IntPtr hDevice, HidHardwareIdentifier hidId) 
            : base(hDevice, hidId)
        {
        }

        #endregion

        /// <summary>
        /// The Gamepad generic controller has a x 16-bit axes range (means minus 32768 to positive 32767).
        /// We will map this to a range from minus AXIS_RANGE to positive AXIS_RANGE.
        /// </summary>
        /// <param name="axis">Current axis object with reference values from the HID descriptor</param>
        /// <param name="nativeValue">Native driver value, this is a 32 bit unsigned range</param>
        /// <returns>Returns the scaled value. Usually this is a value between -AXIS_RANGE and AXIS_RANGE</returns>
        protected override long GetScaledValue(HidAxisUsage axis, uint nativeValue)
        {
            // The native value is an unsigned 16 bit integer, shifted into the signed 16 bit range.
            var nativeUnsignedShortValue = (ushort)nativeValue;

            // Moves 0..65535 to -32768..32767; the clamp that follows cannot change a ushort-based
            // value.
            var signedValue = nativeUnsignedShortValue + (int)short.MinValue;
            signedValue = Math.Min(Math.Max(signedValue, short.MinValue), short.MaxValue);

            // Scale between -AXIS_RANGE and AXIS_RANGE.
            var scaledValue = ((signedValue - (long)short.MinValue) * AXIS_RANGE / 65535) + (long)JoystickManager.AXIS_MIN;
            return scaledValue;
        }
    }
}
