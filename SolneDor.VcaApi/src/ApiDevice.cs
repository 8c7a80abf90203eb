using System;
using System.Collections.Generic;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// Entry point of a plugin. Init is called first and must return 0, or the host drops the
    /// device; channels are then created through CreateNewChannel.
    /// </summary>
    public interface ApiDevice
    {
        /// <summary>
        ///  Name of this plugin device (e.g. HikivisionDevice).
        /// </summary>
        string PluginManufacture { get; }

        /// <summary>
        /// Name of this plugin (e.g. SolneDor Hikivision Plugin).
        /// </summary>
        string PluginName { get; }

        /// <summary>
        /// PluginVersion (e.g. 1.1.23).
        /// </summary>
        string PluginVersion { get; }

        /// <summary>
        /// List of generated channels (e.g. HikivisionChannel).
        /// </summary>
        List<ApiChannel> Channels { get; set; }



        /// <summary>
        /// This event is called if a new Channel was special to the VCA Device.
        /// In this case the List<ApiChannel> in Device and the Channel field in
        /// ApichannelEventArgs are changed.
        /// </summary>
        event EventHandler DeviceChanged;
        /// <summary>
        /// Carries no error data, just like the channel events.
        /// </summary>
        event EventHandler ErrorOccurred;
        


        /// <summary>
        /// Returns wether a LPR or an object tracking device.
        /// </summary>
        DeviceType PluginType { get; }

        /// <summary>
        /// Returns a list of (Name, ID) tuple.
        /// </summary>
        List<Tuple<string, string>> ChannelTypesAvailable { get; }


        /// <summary>
        /// This method is called right after plugin loading, if the returned value
        /// is not 0 the device will be removed. 
        /// </summary>
        /// <returns></returns>
        int Init();

        /// <summary>
        /// This methods creates a new channel for the corresponding plugin. It is up to the plugin
        /// to connect this channel to the camera.
        /// </summary>
        /// <param name="name">The name of the new channel.</param>
        /// <param name="ID">64 bit integer which is unique inside this plugin.</param>
        /// <param name="hostOrIP">Camera host name or IP</param>
        /// <param name="port">Camera port</param>
        /// <returns></returns>
        ApiChannel CreateNewChannel(string name, Int64 ID, string hostOrIP, int port);

        /// <summary>
        /// This method deletes a channel identified with a string by other means (e.g. UUID)
        /// </summary>
        /// <param name="thirdPartyID">String ID by other means (e.g. UUID)</param>
        /// <returns></returns>
        int DeleteChannel(string thirdPartyID);

        /// <summary>
        /// Sets the device specific credentials
        /// </summary>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        void SetCredentials(string username, string password);

        /// <summary>
        /// Sets the external analytics server parameters (like server ip or port).
        /// If these paramaters are not set or invalid the plugin should provide it's own default values.
        /// </summary>
        /// <param name="hostOrIP">External Analytics Server hostname or IP address.</param>
        /// <param name="port">External Analytics Server port.</param>
        void SetExternalServiceParameters(string hostOrIP, int port);
    }
}
