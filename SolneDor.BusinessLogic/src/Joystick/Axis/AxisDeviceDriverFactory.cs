/*
 * Finds Axis joysticks, keypads and jog dials through the Axis COM library and wraps each usable
 * device in a driver. GetDrivers handles the three kinds in that order, each through the generic
 * GetDeviceDrivers. That method creates a native handler, counts its devices, builds a driver per
 * device and keeps only the drivers that initialised. Each handler comes back through an out
 * parameter into a static field, which holds the reference until ShutDown clears it. If the
 * library cannot be loaded or used, the result is no devices instead of an error.
 */
using SolneDor.Base;
using SolneDor.Base.Joystick;
using SolneDor.BusinessLogic.Joystick.ObjectModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

namespace SolneDor.BusinessLogic.Joystick.Axis
{
  class AxisDeviceDriverFactory
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AxisDeviceDriverFactory));

    /// <summary>
    /// Handler from the most recent GetJoystickDrivers call; each call overwrites it, and ShutDown
    /// sets it to null.
    /// </summary>
    [SuppressMessage("NDepend", "Q1101:AvoidNonReadOnlyStaticFields", Justification = "Nulled in ShutDown method.")]
    private static AxisJoystickModuleLib.AxisJoystickHandler JoystickHandler;

    /// <summary>
    /// Handler from the most recent GetKeypadDrivers call; it is overwritten per call.
    /// </summary>
    [SuppressMessage("NDepend", "Q1101:AvoidNonReadOnlyStaticFields", Justification = "Nulled in ShutDown method.")]
    private static AxisJoystickModuleLib.AxisKeyPadHandler KeypadHandler;

    /// <summary>
    /// Handler from the most recent GetJogDialDrivers call; it is overwritten per call.
    /// </summary>
    [SuppressMessage("NDepend", "Q1101:AvoidNonReadOnlyStaticFields", Justification = "Nulled in ShutDown method.")]
    private static AxisJoystickModuleLib.AxisJogDialHandler JogdialHandler;

    /// <summary>
    /// HandleProcessCorruptedStateExceptions is what lets the AccessViolationException catch below
    /// run at all. Without it, the .NET Framework does not deliver that exception to managed catch
    /// blocks.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    static IList<InputDeviceDriver> GetDeviceDrivers<TNativeDevice, TNativeDeviceHandler>(Func<TNativeDeviceHandler> createHandler, Func<TNativeDeviceHandler, int> enumDevices, Func<TNativeDeviceHandler, int, TNativeDevice> getDevice, Func<TNativeDevice, InputDeviceDriver> createDriver, out TNativeDeviceHandler handler)
    {
      var driver = new List<InputDeviceDriver>();
      handler = default(TNativeDeviceHandler);
      int deviceCount;
      try
      {
        // If createHandler throws, handler stays default, which is null for these COM types, and
        // the loop below is skipped. If only enumDevices throws, the handler is kept but the count
        // is zero.
        handler = createHandler();
        deviceCount = enumDevices(handler);
      }
      catch (COMException)
      {
        //Ignore no COM registration
        //Seems there is no WOW6432 fallback there as there is for the ActiveX component which is registered succesfully as 32Bit application if
        //no 64Bit is running.
        deviceCount = 0;
      }
      catch (System.IO.FileNotFoundException)
      {
        //Ignore Win 7 32 Bit issue
        deviceCount = 0;
      }
      catch (AccessViolationException)
      {
        //Ignore if another process uses the device driver
        Log.Error("GetDeviceDrivers", "Can't load Axis driver, maybe another process is using it.");
        deviceCount = 0;
      }

      if (handler != null)
      {
        for (int i = 0; i < deviceCount; i++)
        {
          // Exceptions from getDevice or createDriver are not caught here; they propagate to the
          // catch-all in GetDrivers.
          var device = getDevice(handler, i);
          // Null devices and null drivers, such as joysticks with an unsupported hardware ID, are
          // skipped without error.
          if (device != null)
          {
            var driverInstance = createDriver(device);
            if (driverInstance != null)
            {
              // A driver whose InitializedSuccessfully is false is disposed and dropped, so the
              // returned list holds only drivers that reported success.
              if (driverInstance.InitializedSuccessfully)
              {
                driver.Add(driverInstance);
              }
              else
              {
                driverInstance.Dispose();
              }
            }
          }
        }
      }

      return driver;
    }

    private static AxisJoystickDriver CreateJoystickDriver(AxisJoystickModuleLib.AxisJoystick device)
    {
      if (device == null)
      {
        return null;
      }

      // Guid.Parse throws FormatException on a malformed ProductGuid; that exception ends in the
      // catch-all of GetDrivers.
      var hidId = HidHardwareIdentifier.FromDirectInputProductGuid(Guid.Parse(device.ProductGuid));
      // Only the IDs that IsSupportedAxisJoystick accepts get a driver; any other device returns
      // null.
      if (!AxisJoystickDriver.IsSupportedAxisJoystick(hidId))
      {
        return null;
      }

      return new AxisJoystickDriver(device, hidId);
    }
    private static AxisKeypadDriver CreateKeypadDriver(AxisJoystickModuleLib.AxisKeyPad device)
    {
      if (device == null)
      {
        return null;
      }

      return new AxisKeypadDriver(device);
    }

    private static AxisJogDialDriver CreateJogDialDriver(AxisJoystickModuleLib.AxisJogDial device)
    {
      if (device == null)
      {
        return null;
      }

      return new AxisJogDialDriver(device);
    }

    internal static IEnumerable<IJoystickDriver> GetDrivers()
    {
      List<IJoystickDriver> drivers = new List<IJoystickDriver>();

      try
      {
        // If one kind throws, drivers already added for earlier kinds remain and later kinds are
        // not tried. For example, a keypad failure keeps the joystick drivers but yields no jog
        // dial drivers.
        drivers.AddRange(GetJoystickDrivers());
        drivers.AddRange(GetKeypadDrivers());
        drivers.AddRange(GetJogDialDrivers());
      }
      catch (Exception)
      {
        // Catch all exceptions related to the drivers, if something goes wrong here maybe Axis is not installed and we just ignore this and we won't have any drivers.
        // This has to be catched here at least, we can't catch the exceptions in the other methods as this library is not testable.
      }

      return drivers;
    }

    private static IList<InputDeviceDriver> GetJoystickDrivers()
    {
      // The lambdas supply the joystick handler class, its enumeration and its index lookup, and
      // the handler is stored in JoystickHandler.
      return GetDeviceDrivers(() => new AxisJoystickModuleLib.AxisJoystickHandlerClass(), h => h.EnumerateJoysticks(), (h, i) => h.GetJoystick(i), CreateJoystickDriver, out JoystickHandler);
    }

    private static IList<InputDeviceDriver> GetKeypadDrivers()
    {
      return GetDeviceDrivers(() => new AxisJoystickModuleLib.AxisKeyPadHandlerClass(), h => h.EnumerateKeyPads(), (h, i) => h.GetKeyPad(i), CreateKeypadDriver, out KeypadHandler);
    }

    private static IList<InputDeviceDriver> GetJogDialDrivers()
    {
      return GetDeviceDrivers(() => new AxisJoystickModuleLib.AxisJogDialHandlerClass(), h => h.EnumerateJogDials(), (h, i) => h.GetJogDial(i), CreateJogDialDriver, out JogdialHandler);
    }

    /// <summary>
    /// This only drops the three handler references; the drivers returned by GetDrivers are not
    /// disposed here.
    /// </summary>
    internal static void ShutDown()
    {
      JoystickHandler = null;
      KeypadHandler = null;
      JogdialHandler = null;
    }
  }
}
