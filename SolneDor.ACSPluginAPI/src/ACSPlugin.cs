using System;
using System.Collections.Generic;

namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// The basic type of ACS plugin. This basic version of the plugin API essentially 
    /// only allows for equipping doors, i.e. access control or motorized movement control.
    /// </summary>
    public interface ACSPlugin // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Gets the name of the plugin manufacturer.
        /// </summary>
        string PluginManufacturer { get; }

        /// <summary>
        /// Gets the name of the plugin.
        /// </summary>
        string PluginName { get; }

        /// <summary>
        /// Gets the version of this plugin.
        /// </summary>
        string PluginVersion { get; }

        /// <summary>
        /// Plugins must implement a static UUID field which uniquely identifies them.
        /// It should look like this: public const String PluginUUID = "acc73e92-5f01-41b6-9f35-9587cf58d2de";
        /// </summary>
        string PluginUUID { get; }

        /// <summary>
        /// Gets a boolean determining whether this component 
        /// can authenticate, i.e. take user credentials before 
        /// initialization.
        /// </summary>
        bool CanAuthenticate { get; }

        /// <summary>
        /// The default username that the plugin suggests (optional).
        /// </summary>
        string DefaultUsername { get; }

        /// <summary>
        /// The default password that the plugin suggests (optional).
        /// </summary>
        string DefaultPassword { get; }

        /// <summary>
        /// Determines whether this plugin can connect to external 
        /// services and therefore has a host or IP parameter.
        /// </summary>
        bool CanSetHostOrIP { get; }

        /// <summary>
        /// Determines whether this plugin can connect to external 
        /// services and therefore has a port parameter.
        /// </summary>
        bool CanSetPort { get; }

        /// <summary>
        /// The default port that the plugin has set (if any).
        /// </summary>
        int DefaultPort { get; }

        /// <summary>
        /// Gets a dictionary containing all doors that this system manages.
        /// The unique ID ist the key to the doors dictionary, it corresponds to the .ID property of the given ACSDoor object.
        /// </summary>
        Dictionary<long, ACSDoor> Doors { get; }

        /// <summary>
        /// A single pair of credentials for a (normal) user, if neccessary this plugin will authenticate with these.
        /// Leave empty string values if you need no authentication.
        /// </summary>
        void SetCredentials(String username, String password);

        /// <summary>
        /// If the plugin can connect to external services, use this to set its target host/IP and port.
        /// Don't call this method if the property CanSetHostOrIP yields false.
        /// </summary>
        void SetExternalServiceParameters(String hostOrIP, int port);

        /// <summary>
        /// Initialize the ACS using all previously specified parameters like credentials, host and port.
        /// </summary>
        /// <returns>Returns an ACSError.</returns>
        ACSError Init();

        /// <summary>
        /// Terminates the ACS and releases occupied resources. Will be called 
        /// by the ACSService when the plugin is removed.
        /// </summary>
        /// <returns>Returns an ACSError.</returns>
        ACSError Shutdown();

        /// <summary>
        /// Returns this door's current state.
        /// </summary>
        /// <param name="doorID">The ID of the door.</param>
        /// <param name="doorState">The door state.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError GetDoorState(long doorID, out ACSDoorState doorState);

        /// <summary>
        /// Sends a command to the door, e.g. for opening it or 
        /// putting it out of use.
        /// </summary>
        /// <param name="doorID">The ID of the door.</param>
        /// <param name="doorControl">The control command.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError ControlDoor(long doorID, ACSDoorControl doorControl);
        
        /// <summary>
        /// This is THE event Plugins are supposed to use for logging.
        /// </summary>
        event Action<String> LogEvent;

        /// <summary>
        /// Use this event to notify about errors.
        /// </summary>
        event Action<ACSError> ErrorEvent;

        /// <summary>
        /// Registers the given callback for future events of a given type.
        /// </summary>
        /// <param name="doorID">The ID of the door.</param>
        /// <param name="doorEvent">The door event to register for.</param>
        /// <param name="callback">The callback to use.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError RegisterForDoorEvents(long doorID, ACSDoorEvent doorEvent, Action<long, ACSDoorEvent, string, string, long, long> callback);

        /// <summary>
        /// Deregisters the given callback, i.e. no future event 
        /// via this callback will occur.
        /// </summary>
        /// <param name="doorID">The ID of the door.</param>
        /// <param name="doorEvent">The event to register for.</param>
        /// <param name="callback">The callback method to be called when the event fires.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError DeregisterForDoorEvents(long doorID, ACSDoorEvent doorEvent, Action<long, ACSDoorEvent, string, string, long, long> callback);
    }
}
