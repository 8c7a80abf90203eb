/*
 * Holds a device's default network settings: HTTP and HTTPS ports and whether each can be changed,
 * default credentials, an authentication flag, and video stream timeout bounds. Equals compares
 * all eleven fields one by one and Copy duplicates the same eleven. A new field must be added to
 * both methods to take part in comparison and copying.
 */
using System;

namespace SolneDor.Base
{
    [Serializable]
    public class DeviceNetworkDefinition
    {
        public int DefaultHttpPort;
        public bool CanChangeHttpPort;
        public bool CanHttps;
        public int DefaultHttpsPort;
        public bool CanChangeHttpsPort;
        /// <summary>
        /// Default credentials start as empty strings rather than null.
        /// </summary>
        public string DefaultUserName = "";
        public string DefaultPassword = "";

        /// <summary>
        /// Defines if the device is able to authenticate the current user on the device with the current credentials stored in the system.
        /// This might useful for video sources since some video sources don't have their own user management
        /// </summary>
        public bool UseAuthentication;

        /// <summary>
        /// The default of 60000 sits between the minimum of 5000 and the maximum of 120000. Nothing
        /// in this class keeps that order when the values are changed.
        /// </summary>
        public long DefaultVideoStreamNetworkTimeout = 60000;
        public long MaxVideoStreamNetworkTimeout = 120000;
        public long MinVideoStreamNetworkTimeout = 5000;

        /// <summary>
        /// Has no null checks: a null argument throws NullReferenceException, which
        /// DeviceDefinition.Equals catches and reports as not equal. Strings compare by exact,
        /// case-sensitive value.
        /// </summary>
        public static bool Equals(DeviceNetworkDefinition deviceNetworkDefinition1, DeviceNetworkDefinition deviceNetworkDefinition2)
        {
            if (deviceNetworkDefinition1.CanChangeHttpPort != deviceNetworkDefinition2.CanChangeHttpPort) return false;
            if (deviceNetworkDefinition1.CanChangeHttpsPort != deviceNetworkDefinition2.CanChangeHttpsPort) return false;
            if (deviceNetworkDefinition1.CanHttps != deviceNetworkDefinition2.CanHttps) return false;
            if (deviceNetworkDefinition1.DefaultHttpPort != deviceNetworkDefinition2.DefaultHttpPort) return false;
            if (deviceNetworkDefinition1.DefaultHttpsPort != deviceNetworkDefinition2.DefaultHttpsPort) return false;
            if (deviceNetworkDefinition1.DefaultPassword != deviceNetworkDefinition2.DefaultPassword) return false;
            if (deviceNetworkDefinition1.DefaultUserName != deviceNetworkDefinition2.DefaultUserName) return false;
            if (deviceNetworkDefinition1.UseAuthentication != deviceNetworkDefinition2.UseAuthentication) return false;
            if (deviceNetworkDefinition1.DefaultVideoStreamNetworkTimeout != deviceNetworkDefinition2.DefaultVideoStreamNetworkTimeout) return false;
            if (deviceNetworkDefinition1.MaxVideoStreamNetworkTimeout != deviceNetworkDefinition2.MaxVideoStreamNetworkTimeout) return false;
            if (deviceNetworkDefinition1.MinVideoStreamNetworkTimeout != deviceNetworkDefinition2.MinVideoStreamNetworkTimeout) return false;
            return true;
        }

        /// <summary>
        /// Every field is a value type or an immutable string, so the member-wise copy shares no
        /// mutable state with the source.
        /// </summary>
        public DeviceNetworkDefinition Copy()
        {
            return new DeviceNetworkDefinition
            {
                DefaultHttpPort = DefaultHttpPort,
                CanChangeHttpPort = CanChangeHttpPort,
                CanHttps = CanHttps,
                DefaultHttpsPort = DefaultHttpsPort,
                CanChangeHttpsPort = CanChangeHttpsPort,
                DefaultUserName = DefaultUserName,
                DefaultPassword = DefaultPassword,
                UseAuthentication = UseAuthentication,
                DefaultVideoStreamNetworkTimeout = DefaultVideoStreamNetworkTimeout,
                MaxVideoStreamNetworkTimeout = MaxVideoStreamNetworkTimeout,
                MinVideoStreamNetworkTimeout = MinVideoStreamNetworkTimeout
            };
        }
    }
}
