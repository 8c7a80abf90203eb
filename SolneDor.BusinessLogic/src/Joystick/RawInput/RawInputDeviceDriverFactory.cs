/*
 * Enumerates raw-input devices through User32, creates a driver for each relevant HID joystick or
 * gamepad, and records each driver in DriverMap keyed by its instance handle, where TryGetDriver
 * finds it. GetDrivers builds the list and turns the window hook on only when at least one driver
 * exists. InitializeRawInput has to run after GetDrivers, because it returns at once while
 * DriverMap is empty. Otherwise it sets up the hook window and registers it for joystick and
 * gamepad input even while the window is not in the foreground. The hook is disposed when the
 * process exits.
 */
namespace SolneDor.BusinessLogic.Joystick.RawInput
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;
    using SolneDor.Base;
    using SolneDor.Base.Configuration;
    using SolneDor.Base.Joystick;
    using SolneDor.BusinessLogic.Interop.UI;
    using SolneDor.BusinessLogic.Interop.Win32;

    public static class RawInputDeviceDriverFactory
    {
        /// <summary>
        /// Entries are added here but never removed; Dictionary.Add throws if a handle is already
        /// present.
        /// </summary>
        private static readonly Dictionary<IntPtr, RawInputDeviceDriver> DriverMap = new Dictionary<IntPtr, RawInputDeviceDriver>();
        private static readonly RawInputHook WindowHook = new RawInputHook();
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(RawInputDeviceDriverFactory));

        internal static bool TryGetDriver(IntPtr driverId, out RawInputDeviceDriver driver)
        {
            return DriverMap.TryGetValue(driverId, out driver!);
        }

        public static IList<IJoystickDriver> GetDrivers()
        {
            // In an anywhere client no devices are enumerated unless the DirectX-joystick setting
            // is on.
            if (!ConfigurationManager.Conf.UseDirectXJoystickInAnywhereClient && ConfigurationManager.Conf.IsAnywhereClient)
            {
                return Array.Empty<IJoystickDriver>();
            }

            IList<IJoystickDriver>? drivers = GetJoystickDrivers();
            // A null list from a failed enumeration compares as false, so the hook is turned off
            // both when there are no devices and when enumeration fails.
            WindowHook.Enabled = drivers?.Count > 0;
            return drivers ?? Array.Empty<IJoystickDriver>();
        }

        private static unsafe IList<IJoystickDriver>? GetJoystickDrivers()
        {
            IList<IJoystickDriver>? drivers = null;

            try
            {
                /*
                 * Retrieve information about the Raw Input devices connected.
                 *
                 * The call to retrieve the device list can be considered to be an atomic operation,
                 * however the information queried can change between calls so we loop as long as
                 * the API tells us to retry and don't exceed our fixed retry count.
                 */
                uint numDevices = 0;
                int error = 0;

                // The do-while allows at most five list calls. Each call that fails with
                // ERROR_INSUFFICIENT_BUFFER updates numDevices, and the next pass allocates that
                // size.
                int retryCount = 5;

                // Stays null if the first sizing call fails or reports zero devices, which skips
                // driver creation below.
                RAWINPUTDEVICELIST[]? rawInputDeviceList = null;

                /*
                 * Call the API once to retrieve the number of generic input devices
                 * connected to the machine.
                 */
                if (User32.GetRawInputDeviceList(null, &numDevices, RAWINPUTDEVICELIST.Size) is 0 && numDevices is not 0)
                {
                    /*
                     * Subsequent calls with updated device count.
                     */
                    do
                    {
                        // A fresh array on each pass, sized to the latest count.
                        rawInputDeviceList = new RAWINPUTDEVICELIST[numDevices];

                        // Pinned so the native call can write into it.
                        fixed (RAWINPUTDEVICELIST* pRawInputDeviceList = rawInputDeviceList)
                        {
                            error = User32.GetRawInputDeviceList(pRawInputDeviceList, &numDevices, RAWINPUTDEVICELIST.Size);
                        }
                    }
                    while (error is -1 && Marshal.GetLastWin32Error() is 122 /* ERROR_INSUFFICIENT_BUFFER */ && --retryCount > 0);
                }

                // On success the API returns the number of entries written, so a positive value
                // means the list is filled; -1 after the retries are used up leaves drivers null.
                if (error > 0 && rawInputDeviceList is not null)
                {
                    drivers = GetDeviceDriverList(rawInputDeviceList, numDevices);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one raised while building drivers, is logged and yields
                // null, which GetDrivers turns into an empty list.
                Log.Warn(nameof(GetJoystickDrivers), $"Exception: {ex}");
            }

            return drivers;
        }

        private static IList<IJoystickDriver> GetDeviceDriverList(RAWINPUTDEVICELIST[] rawInputDeviceList, uint numDevices)
        {
            List<IJoystickDriver> drivers = new List<IJoystickDriver>();

            // Only HID entries are handled; mouse and keyboard entries fall through the switch.
            for (uint i = 0; i < numDevices; i++)
            {
                RAWINPUTDEVICELIST currentDevice = rawInputDeviceList[i];

                switch (currentDevice.dwType)
                {
                    case RIM_TYPE.HID:
                        AddHidDriver(currentDevice, drivers);
                        break;
                }
            }

            return drivers;
        }

        public static unsafe void InitializeRawInput(HwndSource hWndSource)
        {
            // DriverMap is filled by GetDrivers, so calling this first registers nothing.
            if (DriverMap?.Count <= 0)
            {
                return;
            }

            AppDomain.CurrentDomain.ProcessExit += HandleProcessExit;
            WindowHook.Initialize(hWndSource);

            // INPUTSINK delivers input to the hook window even when it is not in the foreground,
            // and it needs a target window handle, which is why the hook is initialized first.
            var rawInputDevices = new RAWINPUTDEVICE[]
            {
                new RAWINPUTDEVICE(USAGE.GenericDesktop, GENERICDESKTOPUSAGE.Joystick, RIDEV.INPUTSINK, WindowHook.Handle),
                new RAWINPUTDEVICE(USAGE.GenericDesktop, GENERICDESKTOPUSAGE.Gamepad, RIDEV.INPUTSINK, WindowHook.Handle),
            };

            fixed (RAWINPUTDEVICE* pRawInputDevices = &rawInputDevices[0])
            {
                int result = User32.RegisterRawInputDevices(pRawInputDevices, (uint)rawInputDevices.Length, RAWINPUTDEVICE.Size);

                // A zero result means registration failed, and the Win32 error is thrown to the
                // caller.
                if (result is 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }

        private static unsafe void AddHidDriver(RAWINPUTDEVICELIST currentDevice, ICollection<IJoystickDriver> drivers)
        {
            RID_DEVICE_INFO ridDeviceInfo = new RID_DEVICE_INFO(true);
            uint size = RID_DEVICE_INFO.Size;

            uint deviceInfoResultSize = User32.GetRawInputDeviceInfo(currentDevice.hDevice, RIDI.DEVICEINFO, &ridDeviceInfo, &size);

            // A zero result means the info query failed, and the device is skipped.
            if (deviceInfoResultSize <= 0)
            {
                return;
            }

            RID_DEVICE_INFO_HID ridDeviceInfoHid = ridDeviceInfo.hid;
            var hidId = new HidHardwareIdentifier(ridDeviceInfoHid.dwVendorId, ridDeviceInfoHid.dwProductId, ridDeviceInfoHid.dwVersionNumber);

            if (!IsDeviceRelevant(hidId, ridDeviceInfoHid))
            {
                return;
            }

            RawInputDeviceDriver? driver;

            // The order of checks matters: a device with gamepad usage gets the gamepad driver
            // even if its hardware id matches one of the models below.
            if (ridDeviceInfoHid.usUsagePage == USAGE.GenericDesktop && ridDeviceInfoHid.usUsage is GENERICDESKTOPUSAGE.Gamepad)
            {
                driver = new RawInputGamepadDriver(currentDevice.hDevice, hidId);
            }
            else if (hidId.IsSame(HidHardwareIdentifier.VideotecDcz))
            {
                driver = new RawInputVideotecDczDriver(currentDevice.hDevice);
            }
            else if (hidId.IsSame(HidHardwareIdentifier.HikVisionDs1005Ki))
            {
                driver = new RawInputHikVisionDs1005KiDriver(currentDevice.hDevice, hidId);
            }
            else
            {
                driver = new RawInputDeviceDriver(currentDevice.hDevice, hidId);
            }

            // Drivers that failed to initialize are disposed and are neither returned nor mapped.
            if (driver.InitializedSuccessfully)
            {
                drivers.Add(driver);
                DriverMap.Add(driver.InstanceHandle, driver);
            }
            else
            {
                driver.Dispose();
            }
        }

        private static bool IsDeviceRelevant(HidHardwareIdentifier hidId, RID_DEVICE_INFO_HID ridDeviceInfoHid)
        {
            // Excludes three Axis hardware ids and accepts only Generic Desktop devices with
            // joystick or gamepad usage.
            return !hidId.IsSame(HidHardwareIdentifier.AxisT8311Rev1)
                   && !hidId.IsSame(HidHardwareIdentifier.AxisT8311Rev2)
                   && !hidId.IsSame(HidHardwareIdentifier.AxisTU9002)
                   && ridDeviceInfoHid.usUsagePage == USAGE.GenericDesktop
                   && (ridDeviceInfoHid.usUsage is GENERICDESKTOPUSAGE.Joystick or GENERICDESKTOPUSAGE.Gamepad);
        }

        private static void HandleProcessExit(object? sender, EventArgs e)
        {
            WindowHook?.Dispose();
        }
    }
}
