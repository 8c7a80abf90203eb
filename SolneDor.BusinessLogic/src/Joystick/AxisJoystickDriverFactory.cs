namespace SolneDor.BusinessLogic.Joystick
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using AxisJoystickModuleLib;
	using SolneDor.Base;

	/// <summary>
	/// Class offer functionallity to handle Axis Joystick loading
	/// </summary>
	internal class AxisJoystickDriverFactory
	{
		/// <summary>
		/// The logger
		/// </summary>
		private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Kept in a static field so the COM object outlives enumeration; the drivers created from
		/// it keep receiving events only while it is referenced. ShutDown releases it.
		/// </summary>
		private static AxisJoystickHandler JoystickHandler;

		private static AxisKeyPadHandler KeypadHandler;

		private static AxisJogDialHandler JogdialHandler;

		/// <summary>
		/// loads the joystick driver from Axis COM interface
		/// </summary>
		/// <returns>The loaded <see cref="IJoystickDriver"/> objects, empty on error</returns>
		[HandleProcessCorruptedStateExceptions]
		private static IEnumerable<IJoystickDriver> GetJoystickDrivers()
		{
			// Joysticks whose product GUID is not the T8311 are skipped here; the DirectInput
			// factory may pick up other devices instead.
			List<IJoystickDriver> result = new List<IJoystickDriver>();
			int count;
			try
			{
				JoystickHandler =
				(AxisJoystickHandler)Activator.CreateInstance(
					Marshal.GetTypeFromCLSID(new Guid("5C28E4D4-539F-4C9B-87EA-E483D9AF37A8")));

				// If creating the COM object fails, count stays 0 and the loop below never touches
				// the handler, so a null handler is never dereferenced.
				count = JoystickHandler.EnumerateJoysticks();
			}
			catch (COMException)
			{
				count = 0;
			}
			catch (FileNotFoundException)
			{
				count = 0;
			}
			catch (AccessViolationException)
			{
				// AccessViolationException is caught only because of
				// HandleProcessCorruptedStateExceptions; without that attribute the runtime would
				// end the process instead.
				Log.Error(nameof(GetJoystickDrivers), "Can't load Axis driver, maybe another process is using it.");
				count = 0;
			}

			// A driver is added only when Init succeeds, so a device that fails to initialise is
			// dropped and the list can be empty.
			for (int i = 0; i < count; i++)
			{
				var joy = JoystickHandler.GetJoystick(i);
				if (string.Equals(joy.ProductGuid, AxisT8311JoystickDriver.PRODUCT_ID_T8311, StringComparison.Ordinal))
				{
					var driver = new AxisT8311JoystickDriver();
					if (driver.Init(joy))
					{
						result.Add(driver);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// loads the keypad driver from Axis COM interface
		/// </summary>
		/// <returns>The loaded <see cref="IJoystickDriver"/> objects, empty on error</returns>
		[HandleProcessCorruptedStateExceptions]
		private static IEnumerable<IJoystickDriver> GetKeypadDrivers()
		{
			List<IJoystickDriver> result = new List<IJoystickDriver>();
			int count;
			try
			{
				KeypadHandler =
				(AxisKeyPadHandler)Activator.CreateInstance(
					Marshal.GetTypeFromCLSID(new Guid("7A72DE87-60CD-446E-9CE7-074DA5DA4FCF")));

				// Same pattern as the joystick loader: every keypad that is enumerated gets a
				// T8312 driver, with no product check.
				count = KeypadHandler.EnumerateKeyPads();
			}
			catch (COMException)
			{
				count = 0;
			}
			catch (FileNotFoundException)
			{
				count = 0;
			}
			catch (AccessViolationException)
			{
				Log.Error(nameof(GetKeypadDrivers), "Can't load Axis driver, maybe another process is using it.");
				count = 0;
			}

			for (int i = 0; i < count; i++)
			{
				var kp = KeypadHandler.GetKeyPad(i);
				var driver = new AxisT8312KeypadDriver();
				if (driver.Init(kp))
				{
					result.Add(driver);
				}
			}

			return result;
		}

		/// <summary>
		/// loads the jogdial driver from Axis COM interface
		/// </summary>
		/// <returns>The loaded <see cref="IJoystickDriver"/> objects, empty on error</returns>
		[HandleProcessCorruptedStateExceptions]
		private static IEnumerable<IJoystickDriver> GetJogdialDrivers()
		{
			List<IJoystickDriver> result = new List<IJoystickDriver>();
			int count;
			try
			{
				JogdialHandler =
				(AxisJogDialHandler)Activator.CreateInstance(
					Marshal.GetTypeFromCLSID(new Guid("7CC50CF7-AB83-4DF7-80A9-CA43FB554BBB")));

				// Every jog dial that is enumerated gets a T8313 driver, with no product check.
				count = JogdialHandler.EnumerateJogDials();
			}
			catch (COMException)
			{
				count = 0;
			}
			catch (FileNotFoundException)
			{
				count = 0;
			}
			catch (AccessViolationException)
			{
				Log.Error(nameof(GetJogdialDrivers), "Can't load Axis driver, maybe another process is using it.");
				count = 0;
			}

			for (int i = 0; i < count; i++)
			{
				var jd = JogdialHandler.GetJogDial(i);
				var driver = new AxisT8313JogDialDriver();
				if (driver.Init(jd))
				{
					result.Add(driver);
				}
			}

			return result;
		}

		/// <summary>
		/// Loads all joystick, keypad and jogdial drivers from the Axis COM interface
		/// </summary>
		/// <returns>The Joystick driver objects</returns>
		internal static IEnumerable<IJoystickDriver> GetDrivers()
		{
			// The order is joysticks, then keypads, then jog dials. An exception that escapes one
			// loader drops every later group, but keeps the drivers already added.
			List<IJoystickDriver> result = new List<IJoystickDriver>();
			try
			{
				result.AddRange(GetJoystickDrivers());
				result.AddRange(GetKeypadDrivers());
				result.AddRange(GetJogdialDrivers());
			}
			catch (Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Nulls all Handlers to clear memory.
		/// </summary>
		internal static void ShutDown()
		{
			// Dropping the references lets the COM objects be released. Drivers created earlier
			// may stop receiving events once this runs.
			JoystickHandler = null;
			KeypadHandler = null;
			JogdialHandler = null;
		}
	}
}
