/*
 * Generic raw-input HID joystick driver. It describes the device's axes and buttons with
 * HidAxisUsage and HidButtonUsage and turns each input report into base-class events.
 * HandleInputEvent hands the report bytes to TryRetrieveEventData, and HandleDeviceEvents then
 * raises button down/up for changed button states, a joystick move from X/Y/Z and a shuttle move
 * from RX. Axis values are scaled to -10000..10000. The last button states and last scaled axes
 * are kept between reports. The factor and threshold properties, CreateAxisUsage, GetScaledValue
 * and OnButtonEvent are the hooks that device-specific subclasses override.
 */
namespace SolneDor.BusinessLogic.Joystick.RawInput
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using SolneDor.Base.Joystick;
    using SolneDor.BusinessLogic.Interop;
    using SolneDor.BusinessLogic.Interop.Handles;
    using SolneDor.BusinessLogic.Interop.Win32;
    using SolneDor.BusinessLogic.Joystick.ObjectModel;
    using Math = System.Math;

    [DebuggerDisplay("Name: {Name}, Hid-ID: {_hidId}")]
    internal partial class RawInputDeviceDriver : InputDeviceDriver
    {
        /// <summary>
        /// Width of the scaled range: GetScaledValue maps LogicalMin..LogicalMax onto -10000..10000
        /// with it.
        /// </summary>
        private protected const int AXIS_RANGE = 20000;

        private const int MAX_BUTTONS = 128;

        private readonly HidHardwareIdentifier _hidId;
        private readonly HidInstanceIdentifier _hidInstanceId;
        private readonly HidButtonUsage[] _buttonUsages;

        private protected readonly HidAxisUsage[] _axisUsages;

        /// <summary>
        /// OnButtonEvents indexes this directly, so it must hold at least _realNumberOfButtons
        /// entries before the first report with button data arrives.
        /// </summary>
        private bool[]? _lastButtonStates;
        /// <summary>
        /// ApplyHysteresisToAxes compares against these values, and HandleDeviceEvents replaces
        /// them whenever any axis event is raised.
        /// </summary>
        private long[]? _lastScaledAxes;

        private readonly int _realNumberOfButtons;

        /// <summary>
        /// Index positions into the scaled-axes array; ARRAY_SIZE is the element count.
        /// </summary>
        internal enum RawInputAxes { X, Y, Z, RX, ARRAY_SIZE }

        /// <summary>
        /// AXIS leads to a joystick move built from X, Y and Z, ROTATION to a shuttle move from RX;
        /// both can be set in one report.
        /// </summary>
        [Flags]
        internal enum RawInputAxisEvents { NONE = 0, AXIS = 1, ROTATION = 2 }

        public string DevicePathName { get; }

        public IntPtr InstanceHandle { get; }

        protected virtual long XAxisFactor => 1;

        protected virtual long YAxisFactor => -1;

        protected virtual long ZAxisFactor => 1;

        protected virtual long RxAxisFactor => 1;

        protected virtual long XAxisThreshold => 0;

        protected virtual long YAxisThreshold => 0;

        protected virtual long ZAxisThreshold => 0;

        protected virtual long RxAxisThreshold => 0;

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Product only gives the product string; manufacturer only gives "HID Device (maker)";
        /// both give "product (maker)"; neither gives "&lt;unknown&gt;".
        /// </summary>
        private string GetName(SafeHidDeviceObjectHandle hidDeviceObject)
        {
            string? manufacturer = hidDeviceObject.GetManufacturerString();
            string? product = hidDeviceObject.GetProductString();

            if (manufacturer is null && product is null)
            {
                return $"<unknown>";
            }

            string name = manufacturer is null ? product! : $"{product ?? "HID Device"} ({manufacturer})";

            return name;
        }

        protected virtual HidAxisUsage CreateAxisUsage(in HIDP_VALUE_CAPS valueCaps)
        {
            return new HidAxisUsage(valueCaps);
        }

        public class HidAxisUsage
        {
            public int NumberOfAxes { get; }

            public USAGE_ID_GENERICDESKTOP UsageMin { get; }

            public USAGE UsagePage { get; }

            public int LogicalMin { get; }

            public int LogicalMax { get; }

            public int LogicalRange { get; }

            public HidAxisUsage(in HIDP_VALUE_CAPS valueCaps)
                : this(valueCaps, valueCaps.LogicalMin, valueCaps.LogicalMax)
            {
            }

            public HidAxisUsage(in HIDP_VALUE_CAPS valueCaps, int min, int max)
            {
                // A non-range cap describes one usage; a range cap covers UsageMin..UsageMax
                // inclusive, e.g. usages 3 to 5 give 1 + 5 - 3 = 3 axes.
                if (valueCaps.IsRange is 0)
                {
                    this.NumberOfAxes = 1;
                    this.UsageMin = (USAGE_ID_GENERICDESKTOP)valueCaps.RangeData.NotRange.Usage;
                }
                else
                {
                    this.NumberOfAxes = 1 + valueCaps.RangeData.Range.UsageMax - valueCaps.RangeData.Range.UsageMin;
                    this.UsageMin = (USAGE_ID_GENERICDESKTOP)valueCaps.RangeData.Range.UsageMin;
                }

                this.UsagePage = valueCaps.UsagePage;
                this.LogicalMin = min;
                this.LogicalMax = max;
                // GetScaledValue divides by this, so min and max must differ.
                this.LogicalRange = max - min;
            }
        }

        public class HidButtonUsage
        {
            public int NumberOfButtons { get; }

            public int UsageMin { get; }

            public USAGE UsagePage { get; }

            public HidButtonUsage(in HIDP_BUTTON_CAPS buttonCaps)
            {
                if (buttonCaps.IsRange is 0)
                {
                    this.NumberOfButtons = 1;
                    this.UsageMin = buttonCaps.RangeData.NotRange.Usage;
                }
                else
                {
                    this.NumberOfButtons = 1 + buttonCaps.RangeData.Range.UsageMax - buttonCaps.RangeData.Range.UsageMin;
                    this.UsageMin = buttonCaps.RangeData.Range.UsageMin;
                }

                this.UsagePage = buttonCaps.UsagePage;
            }
        }

        public unsafe void HandleInputEvent(byte* pData)
        {
            // A report that cannot be parsed raises nothing.
            if (this.TryRetrieveEventData(pData, out bool[]? newButtonData, out RawInputAxisEvents axisEvents, out long[]? scaledAxes))
            {
                this.HandleDeviceEvents(newButtonData, axisEvents, scaledAxes);
            }
        }

        private void HandleDeviceEvents(bool[]? buttonStates, RawInputAxisEvents axisEvents, long[]? scaledAxes)
        {
            // New states are compared with the previous array before it is replaced, so these two
            // steps must stay in this order.
            if (buttonStates is not null)
            {
                this.OnButtonEvents(buttonStates);
                _lastButtonStates = buttonStates;
            }

            if (axisEvents.HasFlag(RawInputAxisEvents.AXIS))
            {
                this.OnAxisEvent(scaledAxes!);
            }

            if (axisEvents.HasFlag(RawInputAxisEvents.ROTATION))
            {
                this.OnShuttleMove(scaledAxes!);
            }

            // Stored only when some axis passed its threshold, so slow drift keeps being measured
            // against the last reported value until it exceeds the threshold.
            if (axisEvents != RawInputAxisEvents.NONE)
            {
                _lastScaledAxes = scaledAxes;
            }
        }

        /// <summary>
        /// Sets the event flag and writes the value into scaledAxes only when it differs from the
        /// last reported value for that axis by more than threshold; with threshold 0 any change
        /// counts. Needs _lastScaledAxes to be set.
        /// </summary>
        private protected void ApplyHysteresisToAxes(RawInputAxisEvents axisType, RawInputAxes axisDirection, long scaledValue, long threshold, long[] scaledAxes, ref RawInputAxisEvents axisEvents)
        {
            if (this.ApplyHysteresisAndDetectMovement(scaledValue, _lastScaledAxes![(int)axisDirection], threshold))
            {
                axisEvents |= axisType;
                scaledAxes[(int)axisDirection] = scaledValue;
            }
        }

        protected virtual long GetScaledValue(HidAxisUsage axis, uint nativeValue)
        {
            var scaledValue = (int)nativeValue;
            scaledValue = Math.Min(Math.Max(scaledValue, axis.LogicalMin), axis.LogicalMax);
            // Clamps, then maps linearly: with LogicalMin 0 and LogicalMax 1023, raw 0 gives
            // -10000, raw 1023 gives 10000, raw 512 gives 512*20000/1023 - 10000 = 10009 - 10000 =
            // 9.
            return ((scaledValue - axis.LogicalMin) * AXIS_RANGE / axis.LogicalRange) + -10_000;
        }

        private bool ApplyHysteresisAndDetectMovement(long scaledValue, long lastScaledValue, long threshold)
        {
            long diffScaledValues = Math.Abs(scaledValue - lastScaledValue);
            // Strictly greater, so a change exactly equal to the threshold is ignored.
            return diffScaledValues > threshold;
        }

        private void OnButtonEvents(bool[] buttonStates)
        {
            // The bound is _realNumberOfButtons, not the NumberOfButtons property, so lowering the
            // latter in a subclass does not stop indices from reaching OnButtonEvent.
            for (int buttonNum = 0; buttonNum < _realNumberOfButtons; buttonNum++)
            {
                if (_lastButtonStates![buttonNum] != buttonStates[buttonNum])
                {
                    this.OnButtonEvent(buttonNum, buttonStates[buttonNum]);
                }
            }
        }

        /// <summary>
        /// Button ids are zero-based positions in the state array.
        /// </summary>
        protected virtual void OnButtonEvent(int buttonId, bool currentState)
        {
            if (currentState)
            {
                this.OnButtonDown(buttonId);
            }
            else
            {
                this.OnButtonUp(buttonId);
            }
        }

        private void OnAxisEvent(long[] axes)
        {
            // RX is left out here and reported separately as the shuttle value.
            this.OnJoystickMove(axes[(int)RawInputAxes.X], axes[(int)RawInputAxes.Y], axes[(int)RawInputAxes.Z]);
        }

        private void OnShuttleMove(long[] axes)
        {
            this.OnShuttleMove(axes[(int)RawInputAxes.RX]);
        }
    }
}
