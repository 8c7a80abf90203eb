using System;
using System.Collections.Generic;

namespace SolneDor.DVRPluginAPI
{
    /*
     * Defines an API for an external DVR plugin.
     */
    public interface DVRPlugin
    {
        /// <summary>
        /// Manufacture of the device that this plugin reads Data from
        /// </summary>
        string PluginManufacture { get; }

        /// <summary>
        /// Name of the plugin. Should be unique.
        /// </summary>
        string PluginName { get; }
        
        /// <summary>
        /// Current version of the plugin
        /// </summary>
        string PluginVersion { get; }

        /// <summary>
        /// UUID by which the Plugin identifies himself at the Server
        /// </summary>
        string PluginUUID { get; }

        /// <summary>
        /// The amount of connections that are allowed per process
        /// </summary>
        int ConnectionsAllowedPerProcess { get; }
        
        /// <summary>
        /// SetDVRModel takes an index into this list, so its order must stay stable.
        /// </summary>
        List<DVRModel> SupportedModels { get; }

        /// <summary>
        /// This function is used to set up the Username and the Password
        /// </summary>
        /// <param name="username">Device access username</param>
        /// <param name="password">Device access password</param>
        void SetCredentials(string username, string password);

        /// <summary>
        /// This function is used to set up the hostname/ip address and the port.
        /// </summary>
        /// <param name="hostOrIP">Device hostname</param>
        /// <param name="port">Device port</param>
        void SetExternalServiceParameters(string hostOrIP, int port);

        /// <summary>
        /// This function is used to set up a plugin specific initialization string.
        /// </summary>
        /// <param name="initString">Plugin specific initialization string</param>
        void SetPluginSpecificInitializationString(string initString);

        /// <summary>
        /// Sets the model, when supported by device
        /// </summary>
        /// <param name="modelIndex">Array index of DVRModel collection</param>
        void SetDVRModel(int modelIndex);

        /// <summary> 
        /// Initialization function. All further step sequences are following:   
        /// Init-Set*-StartLiveStream(1..channels)-StopLiveStream(1..channels)-StartArchiveStreaming(1)-StopArchiveStreaming(1)
        /// </summary>
        /// <returns>DVRError, that describes what type of error occurred</returns>
        DVRError Init();

        /// <summary>
        /// The amount of channels, that the plugin may be connected to
        /// </summary>
        /// <returns>Number of supported channels</returns>
        int GetNumberOfChannels();

        /// <summary>
        /// Speed limits for the pan, tilt and zoom values passed to SendContinuousPTZ.
        /// </summary>
        int GetMaximumPanSpeed();
        int GetMaximumTiltSpeed();
        int GetMaximumZoomSpeed();
        int GetMinimumPanSpeed();
        int GetMinimumTiltSpeed();
        int GetMinimumZoomSpeed();
        bool CanContiniousPan();
        bool CanContiniousZoom();
        bool CanContiniousTilt();
        bool CanPreset();
        bool CanPlayBackwards();
        int GetNumberOfDigitalInputs();
        int GetNumberOfDigitalOutputs();
        bool NeedsSecondInstanceForArchiveAccess();
        /// <summary>
        /// When true, the device stores presets as integers, although preset methods take string
        /// names.
        /// </summary>
        bool DeviceCanOnlySaveIntergersInPresets();

        /// <summary>
        /// Channels are numbered 1 to GetNumberOfChannels, per the call sequence described for
        /// Init.
        /// </summary>
        DVRError StartLiveStreaming(int channelNumber);
        DVRError StopLiveStreaming(int channelNumber);
        /// <summary>
        /// from and to are millisecond timestamps since 1970 UTC, matching DVRRange. The ranges
        /// list is returned through the out parameter alongside the error code.
        /// </summary>
        DVRError GetRecordingInfo(int channelNumber, long from, long to, out List<DVRRange> ranges);

        /// <summary>
        /// sessionID is passed back in every archive frame callback and must be given again to
        /// StopArchiveStreaming. Several replay sessions on one channel are told apart only by this
        /// ID.
        /// </summary>
        DVRError StartArchiveStreaming(int channelNumber, string sessionID, long speed, long timestamp, List<DVRFrameType> listOfFrameTypes);
        DVRError StopArchiveStreaming(int channelNumber, string sessionID);

        /// <summary>
        /// One call sets pan, tilt and zoom speeds together.
        /// </summary>
        DVRError SendContinuousPTZ(int channelNumber, int pan, int tilt, int zoom);
        /// <summary>
        /// Presets are addressed by name in adding, going to and removing.
        /// </summary>
        DVRError AddPresetPosition(int channelNumber, string name);
        DVRError GoToPreset(int channelNumber, string name);
        DVRError RemovePresetPosition(int channelNumber, string name);

        DVRError Shutdown();

        event Action<string> LogEvent;
        event Action<DVRError> ErrorEvent;
        /// <summary>
        /// Carries the channel number so an error can be tied to one stream rather than the whole
        /// device.
        /// </summary>
        event Action<int, DVRError> ChannelErrorEvent;
        /// <summary>
        /// A handler returning ChannelDeactivated ends the stream for that channel immediately.
        /// </summary>
        event OnReceiveLiveFrameDelegate OnLiveFrameEvent;
        /// <summary>
        /// A handler returning ChannelDeactivated ends only the replay session named in the
        /// callback.
        /// </summary>
        event OnReceiveArchiveFrameDelegate OnArchiveFrameEvent;

        /// <summary>
        /// The inputstates array is returned through the out parameter alongside the error code.
        /// </summary>
        DVRError GetInputStates(out int[] inputstates);
        DVRError SetOutputState(int ouputNumber, int state);
    }
}
