/*
 * Builds DirectInput drivers for attached game controllers, skipping the Axis T8311 product and
 * choosing the Videotek DCZ subclass or the generic driver by product GUID. Only drivers whose
 * Init succeeds are returned, and all of them share one DirectInput instance. Any exception is
 * logged as warnings, and the drivers collected so far are returned.
 */
namespace SolneDor.BusinessLogic.Joystick
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using SolneDor.Base;
	using SolneDor.Base.Configuration;
	using SlimDX.DirectInput;

	/// <summary>
	/// A class to handle DirectInput driver loading.
	/// </summary>
	internal class DirectInputJoystickDriverFactory
	{
		/// <summary>
		/// The logger
		/// </summary>
		private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Gets the Joystick drivers loaded from the directInput interface
		/// </summary>
		/// <returns>The Joystick driver objects</returns>
		internal static IEnumerable<IJoystickDriver> GetDrivers()
		{
			List<IJoystickDriver> result = new List<IJoystickDriver>();

			// Anywhere clients get an empty list unless the configuration enables DirectX
			// joysticks for them.
			if (!ConfigurationManager.Conf.UseDirectXJoystickInAnywhereClient && ConfigurationManager.Conf.IsAnywhereClient)
			{
				return result;
			}

			try
			{
				var di = new DirectInput();
				foreach (DeviceInstance deviceInstance in di.GetDevices(DeviceClass.GameController, DeviceEnumerationFlags.AttachedOnly))
				{
					if (!string.Equals(deviceInstance.ProductGuid.ToString(), AxisT8311JoystickDriver.PRODUCT_ID_T8311, StringComparison.Ordinal))
					{
						DirectInputJoystickDriver driver;
						if (string.Equals(deviceInstance.ProductGuid.ToString(), DirectInputVideotekDCZDriver.ProductIdVideotekDCZ, StringComparison.Ordinal))
						{
							driver = new DirectInputVideotekDCZDriver();
						}
						else
						{
							driver = new DirectInputJoystickDriver();
						}

						if (driver.Init(deviceInstance, di))
						{
							result.Add(driver);
						}
					}
				}

				// The shared DirectInput object is disposed only when no driver kept it, since
				// each initialized driver holds and later disposes it.
				if (result.Count == 0)
				{
					di.Dispose();
				}
			}
			catch (Exception ex)
			{
				Log.Warn(nameof(GetDrivers), ex.Message);
				Log.Warn(nameof(GetDrivers), ex.Source);
				Log.Warn(nameof(GetDrivers), ex.StackTrace);
			}

			return result;
		}
	}
}
