using System;
using SolneDor.Base.Joystick;

namespace SolneDor.BusinessLogic.Joystick.RawInput
{
    /// <summary>
    /// This driver handles HikVision DS-1005KI device.
    /// We only need to handle here the axes range conversion.
    /// </summary>
    internal class RawInputHikVisionDs1005KiDriver : RawInputDeviceDriver
    {
        #region ctors

        /// <summary>
        ///     Initializes a new instance of the Joystick.RawInput.RawInputHikVisionDs1005KiDriver class
        /// </summary>
        /// <param name="hDevice">HidP device handle</param>
        /// <param name="hidId">The for this device relevant hid identification values</param>
        internal RawInputHikVisionDs1005KiDriver(IntPtr hDevice, HidHardwareIdentifier hidId) 
            : base(hDevice, hidId)
        {
        }

        #endregion

        /// <summary>
        /// The HikVision DS-1005KI device has two 8-bit axes ranges.
        /// We will map this to a range from minus AXIS_RANGE to positive AXIS_RANGE.
        /// </summary>
        /// <param name="axis">Current axis object with reference values from the HID descriptor</param>
        /// <param name="nativeValue">Native driver value, this is a 32 bit unsigned range</param>
        /// <returns>Returns the scaled value. Usually this is a value between -AXIS_RANGE and AXIS_RANGE</returns>
        protected override long GetScaledValue(HidAxisUsage axis, uint nativeValue)
        {
            // The native value must be casted to a signed eight bit integer. (negative sign is supported.)
            var nativeValueAs8Bit = (sbyte)nativeValue;

            // clamp and scale between -AXIS_RANGE and AXIS_RANGE.
            var nativeValueAsShort = Math.Min(Math.Max(nativeValueAs8Bit, axis.LogicalMin), axis.LogicalMax);
            // Linear map of LogicalMin..LogicalMax onto AXIS_MIN upward; a LogicalRange of 0 would
            // divide by zero.
            var scaledValue = ((nativeValueAsShort - axis.LogicalMin) * AXIS_RANGE / axis.LogicalRange) + (long)JoystickManager.AXIS_MIN;
            return scaledValue;
        }
    }
}
