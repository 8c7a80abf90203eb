/*
 * Lazily creates one shared JoystickManager and calls its Init once, under a lock, on the first
 * request; it also offers an optional delegate for the multi-installation login check.
 */
using System;

namespace SolneDor.BusinessLogic.Joystick
{
    public class JoystickManagerFactory
    {
        /// <summary>
        /// This field is public and any caller can set it; it is read again on each
        /// IsMultiInstallationLogin call.
        /// </summary>
        public static Func<bool> IsMultiInstallationLoginDelegate;

        public static IJoystickManager GetInstance()
        {
            lock (InstanceLock)
            {
                if (Instance == null)
                {
                    Instance = new JoystickManager();
                    ((JoystickManager)Instance).Init();
                }
            }

            return Instance;
        }

        private static IJoystickManager Instance { get; set; } = null;

        public static bool IsMultiInstallationLogin()
        {
            // Returns false when no delegate has been assigned.
            var result = false;
            if (IsMultiInstallationLoginDelegate != null)
                result = IsMultiInstallationLoginDelegate();
            return result;
        }

        private static object InstanceLock { get; } = new object(); //to transform instance from eager initialization to lazy initialization, object is used to lock just the if clause.
    }
}
