/*
 * Raw-input driver for the Videotec DCZ that adds a shuttle wheel and jog dial to the generic
 * driver. Buttons 32 and 33 are turned into jog-dial steps, and higher button ids are shifted down
 * by two so the exposed buttons stay contiguous. The RX axis is looked up in a fixed step table,
 * while every other axis is rescaled over a -7..7 logical range. The Z and RX factor overrides are
 * -1.
 */
namespace SolneDor.BusinessLogic.Joystick.RawInput
{
    using System;
    using System.Diagnostics;
    using SolneDor.Base.Joystick;
    using SolneDor.BusinessLogic.Interop.Win32;

    [DebuggerDisplay("Name: {Name}, Hid-ID: {_hidId}")]
    internal sealed class RawInputVideotecDczDriver : RawInputDeviceDriver
    {
        private const int JOGDIAL_LEFT_BUTTON = 32;
        private const int JOGDIAL_RIGHT_BUTTON = 33;

        private const int NATIVE_SHUTTLEWHEEL_STEPS = 10;

        internal RawInputVideotecDczDriver(IntPtr hDevice)
            : base(hDevice, HidHardwareIdentifier.VideotecDcz)
        {
            this.HasShuttleWheel = true;
            this.HasJogDial = true;

            // Two buttons are hidden only when the device reports more than 32.
            if (this.NumberOfButtons > JOGDIAL_LEFT_BUTTON)
            {
                this.NumberOfButtons -= 2; // skip exposing the jogdial buttons as simple buttons and handle them in OnButtonEvent
            }
        }

        protected override long ZAxisFactor => -1;

        protected override long RxAxisFactor => -1;

        protected override long ZAxisThreshold => 0;

        private static readonly long[] RxCalibrationMap = new long[]
        {
            -50000, -20000, -10000, -5000, -2000, -1000, -500, 0, 500, 1000, 2000, 5000, 10000, 20000, 50000
        };

        protected override HidAxisUsage CreateAxisUsage(in HIDP_VALUE_CAPS valueCaps)
        {
            if (this.GetUsageId(valueCaps) is not USAGE_ID_GENERICDESKTOP.Rx)
            {
                return new HidAxisUsage(valueCaps, -7, 7); // we need a symmetrical axis scale (otherwise GetScaledValue takes a sidestep)
            }

            return base.CreateAxisUsage(valueCaps);
        }

        protected override long GetScaledValue(HidAxisUsage axis, uint nativeValue)
        {
            if (axis.UsageMin is USAGE_ID_GENERICDESKTOP.Rx)
            {
                int shuttleWheelValue2 = (int)nativeValue;
                shuttleWheelValue2 = Math.Min(Math.Max(shuttleWheelValue2, axis.LogicalMin), axis.LogicalMax);
                // Each table entry covers 10 raw steps above LogicalMin; with LogicalMin 0, raw 73
                // gives index 7 and value 0, raw 145 gives index 14 and 50000. An index past the
                // table falls back to linear scaling.
                int calMapIndex = (shuttleWheelValue2 - axis.LogicalMin) / NATIVE_SHUTTLEWHEEL_STEPS;

                if (calMapIndex < RxCalibrationMap.Length)
                {
                    return RxCalibrationMap[calMapIndex];
                }
            }

            return base.GetScaledValue(axis, nativeValue);
        }

        private USAGE_ID_GENERICDESKTOP GetUsageId(in HIDP_VALUE_CAPS valueCaps)
        {
            // A range cap reports its first usage, otherwise the single usage is used, matching
            // HidAxisUsage.
            if (valueCaps.IsRange is not 0)
            {
                return (USAGE_ID_GENERICDESKTOP)valueCaps.RangeData.Range.UsageMin;
            }

            return (USAGE_ID_GENERICDESKTOP)valueCaps.RangeData.NotRange.Usage;
        }

        protected override void OnButtonEvent(int buttonId, bool currentState)
        {
            switch (buttonId)
            {
                case JOGDIAL_LEFT_BUTTON:
                    // Every state change of a jog button, press or release, produces one jog step,
                    // because currentState is not consulted.
                    this.OnJogMove(-1);
                    break;

                case JOGDIAL_RIGHT_BUTTON:
                    this.OnJogMove(1);
                    break;

                default:
                    // E.g. native button 35 is reported as 33, filling the gap left by 32 and 33.
                    base.OnButtonEvent(buttonId > JOGDIAL_RIGHT_BUTTON ? buttonId - 2 : buttonId, currentState);
                    break;
            }
        }
    }
}
