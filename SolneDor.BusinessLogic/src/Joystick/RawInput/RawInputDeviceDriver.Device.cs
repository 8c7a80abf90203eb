namespace SolneDor.BusinessLogic.Joystick.RawInput
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SolneDor.Base.Joystick;
    using SolneDor.BusinessLogic.Interop.Handles;
    using SolneDor.BusinessLogic.Interop.Win32;

    /// <summary>
    /// Device side of the raw input driver: reads name, preparsed data and capabilities of the
    /// HID device at construction and turns one WM_INPUT report into button states and scaled
    /// axis values.
    /// </summary>
    internal partial class RawInputDeviceDriver
    {
        private readonly SafeHidPreparsedData? _preparsedData;

        internal unsafe RawInputDeviceDriver(IntPtr hDevice, HidHardwareIdentifier hidId)
        {
            _hidId = hidId;
            InstanceHandle = hDevice;
            DevicePathName = GetDevicePathName(hDevice) ?? string.Empty;
            _hidInstanceId = HidInstanceIdentifier.FromDevicePathName(DevicePathName);
            _buttonUsages = Array.Empty<HidButtonUsage>();
            _axisUsages = Array.Empty<HidAxisUsage>();
            Name = "<unknown>";

            _preparsedData = GetPreparsedData(hDevice);
            HIDP_CAPS caps;
            if (_preparsedData is null || !_preparsedData.TryGetCaps(&caps))
            {
                return;
            }

            ushort buttonCapsLength = caps.NumberInputButtonCaps;
            var buttonCaps = new HIDP_BUTTON_CAPS[buttonCapsLength];
            if (buttonCapsLength > 0)
            {
                fixed (HIDP_BUTTON_CAPS* pButtonCaps = buttonCaps)
                {
                    if (!_preparsedData.TryGetButtonCaps(HIDP_REPORT_TYPE.HidP_Input, pButtonCaps, &buttonCapsLength))
                    {
                        buttonCapsLength = 0;
                    }
                }
            }
            _buttonUsages = buttonCaps.Take(buttonCapsLength).Select(c => new HidButtonUsage(c)).ToArray();

            ushort valueCapsLength = caps.NumberInputValueCaps;
            var valueCaps = new HIDP_VALUE_CAPS[valueCapsLength];
            if (valueCapsLength > 0)
            {
                fixed (HIDP_VALUE_CAPS* pValueCaps = valueCaps)
                {
                    if (!_preparsedData.TryGetValueCaps(HIDP_REPORT_TYPE.HidP_Input, pValueCaps, &valueCapsLength))
                    {
                        valueCapsLength = 0;
                    }
                }
            }
            _axisUsages = valueCaps.Take(valueCapsLength)
                                   .Where(c => c.UsagePage == USAGE.GenericDesktop)
                                   .Select(c => CreateAxisUsage(c))
                                   .Where(a => a.UsageMin >= USAGE_ID_GENERICDESKTOP.X && a.UsageMin <= USAGE_ID_GENERICDESKTOP.Rx)
                                   .ToArray();

            _realNumberOfButtons = Math.Min(_buttonUsages.Sum(b => b.NumberOfButtons), MAX_BUTTONS);
            NumberOfButtons = _realNumberOfButtons;
            NumberOfAxes = _axisUsages.Sum(a => a.NumberOfAxes);
            _lastButtonStates = new bool[MAX_BUTTONS];
            _lastScaledAxes = new long[(int)RawInputAxes.ARRAY_SIZE];

            using (var device = SafeHidDeviceObjectHandle.Create(DevicePathName))
            {
                if (device != null)
                {
                    Name = GetName(device);
                }
            }

            InitializedSuccessfully = true;
        }

        private static unsafe string? GetDevicePathName(IntPtr hDevice)
        {
            uint size = 0;
            User32.GetRawInputDeviceInfo(hDevice, RIDI.DEVICENAME, null, &size);
            if (size == 0)
            {
                return null;
            }
            var buffer = new char[size];
            fixed (char* pBuffer = buffer)
            {
                if (User32.GetRawInputDeviceInfo(hDevice, RIDI.DEVICENAME, pBuffer, &size) == uint.MaxValue)
                {
                    return null;
                }
            }
            return new string(buffer).TrimEnd('\0');
        }

        private static unsafe SafeHidPreparsedData? GetPreparsedData(IntPtr hDevice)
        {
            uint size = 0;
            User32.GetRawInputDeviceInfo(hDevice, RIDI.PREPARSEDDATA, null, &size);
            if (size == 0)
            {
                return null;
            }
            var data = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)size);
            if (User32.GetRawInputDeviceInfo(hDevice, RIDI.PREPARSEDDATA, (void*)data, &size) == uint.MaxValue)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(data);
                return null;
            }
            // The buffer belongs to this process (not to hid.dll), so it is never handed to
            // HidD_FreePreparsedData; it lives as long as the driver.
            return new SafeHidPreparsedData(data, neverReleaseHandle: true);
        }

        /// <summary>
        /// Reads the last HID report of a RAWINPUT block: the pressed buttons (null when none
        /// changed) and the scaled axes with the kinds of movement that cleared the thresholds.
        /// </summary>
        private unsafe bool TryRetrieveEventData(byte* pData, out bool[]? buttonStates, out RawInputAxisEvents axisEvents, out long[]? scaledAxes)
        {
            buttonStates = null;
            axisEvents = RawInputAxisEvents.NONE;
            scaledAxes = null;

            if (!InitializedSuccessfully || _preparsedData is null)
            {
                return false;
            }

            var rawInput = (RAWINPUT*)pData;
            var hid = &rawInput->Data.Hid;
            if (hid->dwCount == 0 || hid->dwSizeHid == 0)
            {
                return false;
            }
            var reportLength = hid->dwSizeHid;
            var report = &hid->bRawData + (hid->dwCount - 1) * reportLength;

            var newButtons = new bool[MAX_BUTTONS];
            var offset = 0;
            foreach (var usage in _buttonUsages)
            {
                uint usageLength = (uint)usage.NumberOfButtons;
                var usages = new ushort[Math.Max(1, usage.NumberOfButtons)];
                fixed (ushort* pUsages = usages)
                {
                    if (_preparsedData.TryGetUsages(HIDP_REPORT_TYPE.HidP_Input, usage.UsagePage, pUsages, &usageLength, report, reportLength))
                    {
                        for (var i = 0; i < usageLength; i++)
                        {
                            var index = offset + usages[i] - usage.UsageMin;
                            if (index >= 0 && index < MAX_BUTTONS)
                            {
                                newButtons[index] = true;
                            }
                        }
                    }
                }
                offset += usage.NumberOfButtons;
            }
            if (!newButtons.Take(_realNumberOfButtons).SequenceEqual(_lastButtonStates!.Take(_realNumberOfButtons)))
            {
                buttonStates = newButtons;
            }

            var axes = (long[])_lastScaledAxes!.Clone();
            var events = RawInputAxisEvents.NONE;
            foreach (var axis in _axisUsages)
            {
                for (var i = 0; i < axis.NumberOfAxes; i++)
                {
                    var usageId = (USAGE_ID_GENERICDESKTOP)((ushort)axis.UsageMin + i);
                    uint value;
                    if (!_preparsedData.TryGetUsageValue(HIDP_REPORT_TYPE.HidP_Input, axis.UsagePage, (ushort)usageId, &value, report, reportLength))
                    {
                        continue;
                    }
                    var scaled = GetScaledValue(axis, value);
                    switch (usageId)
                    {
                        case USAGE_ID_GENERICDESKTOP.X:
                            ApplyHysteresisToAxes(RawInputAxisEvents.AXIS, RawInputAxes.X, scaled * XAxisFactor, XAxisThreshold, axes, ref events);
                            break;
                        case USAGE_ID_GENERICDESKTOP.Y:
                            ApplyHysteresisToAxes(RawInputAxisEvents.AXIS, RawInputAxes.Y, scaled * YAxisFactor, YAxisThreshold, axes, ref events);
                            break;
                        case USAGE_ID_GENERICDESKTOP.Z:
                            ApplyHysteresisToAxes(RawInputAxisEvents.AXIS, RawInputAxes.Z, scaled * ZAxisFactor, ZAxisThreshold, axes, ref events);
                            break;
                        case USAGE_ID_GENERICDESKTOP.Rx:
                            ApplyHysteresisToAxes(RawInputAxisEvents.ROTATION, RawInputAxes.RX, scaled * RxAxisFactor, RxAxisThreshold, axes, ref events);
                            break;
                    }
                }
            }
            if (events != RawInputAxisEvents.NONE)
            {
                axisEvents = events;
                scaledAxes = axes;
            }

            return buttonStates is not null || axisEvents != RawInputAxisEvents.NONE;
        }
    }
}
