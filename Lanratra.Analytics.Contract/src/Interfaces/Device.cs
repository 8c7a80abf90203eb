using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanratra.Analytics.Contract.Interfaces
{
    /// <summary>
    /// The root class that manages active instances of your Analytics components.
    /// Lanratra STUDIO will try to create an instance at startup to be able to list the back-end in the proper place.
    /// </summary>
    public abstract class Device
    {
        /// <summary>
        /// A human readable name of the manufacturer of this plugin. Will show up in Panorama and STUDIO Analytics settings.
        /// </summary>
        public string PluginManufacturer { get; protected set; }

        /// <summary>
        /// A human readable name of this plugin. Will show up in Panorama and STUDIO Analytics settings.
        /// </summary>
        public string PluginName { get; protected set; }

        /// <summary>
        /// The version (e.g. "1.2.3") of your plugin that can be written to logs from time to time.
        /// </summary>
        public string PluginVersion { get; protected set; }

        /// <summary>
        /// Whether this Analytics back-end provides "RuleType.FULL_FRAME" rules.
        /// Triggers both the enabled/disabled state of rule selection in black&amp;white
        /// and further adapts STUDIO's behaviour.
        /// </summary>
        public bool IsObjectTrackingAvailable { get; protected set; }

        /// <summary>
        /// Whether this Analytics back-end provides LPR (license plate recognition) capabilities.
        /// Triggers STUDIO's behaviour.
        /// </summary>
        public bool IsLprAvailable { get; protected set; }

        /// <summary>
        /// This event's delegate can be called to mark a significant change of a device (reconnect to external services, etc.)
        /// </summary>
        public EventHandler DeviceChanged;

        /// <summary>
        /// This event's delegate can be called a significant having error occurred on a device
        /// (e.g., Communication with the External Licence Service.
        /// {<c>int</c>i} Error Code
        /// </summary>
        /// <remarks>
        /// This Event is trigger only for Current Connection Status for Changing from not <c>Enums.ExtErrors.OK</c> to <c>Enums.ExtErrors.OK</c> or 
        /// vice versa.
        /// This Guarantee that User will be notified for the Current Error state <c>Enums.ExtErrors.OK</c> or <c>!Enums.ExtErrors.OK</c>, because
        /// in Background License Update could Change Current Connection Status so fast that User will be able to see it.
        /// </remarks>
        public EventHandler<int> ErrorOccurred;

        /// <summary>
        /// Must Create a List of Channels with Access to <see cref="GetChannels"/>.
        /// </summary>
        protected List<Channel> Channels { get; set; } = new List<Channel>();

        /// <summary>
        /// After having provided credentials(<c>SetCredentials</c>), you must call this function
        /// to prove that your back-end can be started and returns the according license information.
        /// </summary>
        public abstract int Init();

        /// <summary>
        /// Creates a new channel for the given stream.
        /// </summary>
        public abstract Channel CreateNewChannel(string name, long id, string hostOrIp, int port);

        /// <summary>
        /// Return Error Representation of Error Number
        /// </summary>
        /// <param name="errorNumber">Error Number</param>
        /// <returns>Error Representation</returns>
        public abstract string GetErrorDescription(int errorNumber);

        /// <summary>
        /// Sets the number of credentials that are stored for this Analytics back-end. 
        /// Note that some back-ends may require additional hosts or further credentials. 
        /// Still, all ActiveChannel instances must use this function to provide at least basic login 
        /// information that should be used for the external license server.
        /// This function can be called multiple times, e.g. at first startup, then at every reconfiguration 
        /// of the back-end.
        /// </summary>
        /// <param name="username">The to-be-used username.</param>
        /// <param name="password">The to-be-used password.</param>
        public abstract void SetCredentials(string username, string password);

        /// <summary>
        /// Define the host and port of the external service.
        /// </summary>
        public abstract void SetExternalServiceParameters(string hostOrIp, int port);

        /// <summary>
        /// Returns all channels available on this Anayltics back-end.
        /// </summary>
        /// <returns>All available channels.</returns>
        public virtual IEnumerable<Channel> GetChannels() => Channels;
    }
}
