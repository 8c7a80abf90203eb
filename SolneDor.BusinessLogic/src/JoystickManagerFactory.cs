/*
 * Hands out one shared JoystickManager, created on the first GetInstance call as a
 * JoystickManagerImpl and initialized inside the lock, so other callers wait until Init returns.
 * IsMultiInstallationLogin forwards to an assignable delegate and returns false while none is set.
 */
using System;

using SolneDor.BusinessLogic.Joystick;

namespace SolneDor.BusinessLogic
{
	public class JoystickManagerFactory
	{
		private static JoystickManager instance = null;
		private static Object instanceLock = new Object();

		public static JoystickManager GetInstance()
		{
			lock (JoystickManagerFactory.instanceLock)
			{
				if (JoystickManagerFactory.instance == null)
				{
					JoystickManagerFactory.instance = new JoystickManagerImpl();
					((JoystickManagerImpl)JoystickManagerFactory.instance).Init();
				}
				return JoystickManagerFactory.instance;
			}
		}

		public static Func<bool> IsMultiInstallationLoginDelegate; 
		public static bool IsMultiInstallationLogin()
		{
			bool multilogin = false;
			if(IsMultiInstallationLoginDelegate != null)
			{
				multilogin = IsMultiInstallationLoginDelegate();
			}
			return multilogin;
		}
	}
}
