using System;
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// Contract for one camera channel supplied by a plugin. Active channels are started with
    /// InitActiveChannel and fed frames; passive channels are started with InitPassiveChannel and
    /// only deliver metadata.
    /// </summary>
    public interface ApiChannel
    {
        /// <summary>
        /// Returns or sets up the name. Shown in the UI.
        /// After changing this property a ChannelChanged event will be raised.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Set with the address the channel should connect to.
        /// </summary>
        System.Net.IPEndPoint CameraEndpoint { get; set; }
        /// <summary>
        /// Lets a channel be switched off without disposing it, keeping its rules and ID.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Returns the min and the max frame width in pxl of the passive channel.
        /// </summary>
        Tuple<int, int> MinMaxFrameWidth { get; }

        /// <summary>
        /// Returns the min and the max frame height in pxl of the passive channel.
        /// </summary>
        Tuple<int, int> MinMaxFrameHeight { get; }

        /// <summary>
        /// Returns min and max Milli frames per second of the passive chanel.
        /// </summary>
        Tuple<UInt32, UInt32> MinMaxMilliFramesPerSecond { get; }

        /// <summary>
        ///  Returns a value describing if the plugin sends metadata for this channel.
        /// </summary>
        MetaDataMode SendingMetaData { get; }

        /// <summary>
        ///  Returns a value describing in which mode the rule configuration should work for this channel.
        /// </summary>
        RuleMode RuleConfigurationMode { get; }

        /// <summary>
        /// Returns the number of rules allowed for this channel.
        /// </summary>
        int NumberOfRules { get; }

        /// <summary>
        /// Returns AlertingType value indicating if the channel suuports alerting or counting.
        /// </summary>
        AlertingType IsAlertingOrCounting { get; }



        //Events:

        /// <summary>
        /// Event which indicates that alerts are available.
        /// </summary>
        event EventHandler AlertOccurred;

        /// <summary>
        /// Event which indicates that any count changes are available.
        /// </summary>
        event EventHandler CountChanged;

        /// <summary>
        /// Event which indicates that the channel state has be changed.
        /// (e.g. from GoodView to Bad Signal)
        /// </summary>
        event EventHandler ChannelStateChanged;

        /// <summary>
        /// Event which indicates that an error is available.
        /// </summary>
        event EventHandler ErrorOccured;

        /// <summary>
        /// Event which indicates that metadata is available.
        /// </summary>
        event EventHandler MetaDataAvailable;

        /// <summary>
        /// Event which indicates that the plugin changed the channel parameters (e.g. device did not accept image width).
        /// </summary>
        event EventHandler ChannelChanged;



        /// <summary>
        /// Init method for Active Channels (Analytics). Changing this ApiChannel properties (like Name) will cause
        /// a restart of the channel. This may have influence to the image processing.
        /// Changing the credentials may also cause a reconnection.
        /// </summary>
        /// <param name="width">Frame width in pxl which can be processed.</param>
        /// <param name="height">Frame height in pxl which can be processed.</param>
        /// <param name="numberOfColors">Number of colors needed for the image.</param>
        /// <returns>Returns a int as an error code.</returns>
        int InitActiveChannel(int width, int height, int numberOfColors);

        /// <summary>
        /// Init method of Passive Channels (Metadata only). This methods prepares the channel for metadata retrieval.
        /// </summary>
        /// <returns>Returns a int as an error code.</returns>
        int InitPassiveChannel();

        /// <summary>
        /// Process the frame asynchronously producing fast results.
        /// </summary>
        /// <param name="frame">A image with the width and the height specified in ApiChannel.InitActiveChannel(...)</param>
        /// <param name="timeStamp">The exact time in milliseconds (retrieved by DateTime.Now.ToFileTimeUtc() method) when the image was captured.</param>
        /// <param name="callback">Method which should be called at the end of the processing (Fire & Forget)</param>
        /// <returns>Returns a int as an error code.</returns>
        int ProcessFrameAsync(byte[] frame, long timeStamp, AsyncCallback callback);

        /// <summary>
        /// Process the frame synchronously producing reliable results.
        /// </summary>
        /// <param name="frame">A image with the width and the height specified in ApiChannel.InitActiveChannel(...)</param>
        /// <param name="timeStamp">The exact time in milliseconds (retrieved by datetime.Now.Ticks() method) when the image was captured.</param>
        /// <returns></returns>
        MetaData ProcessFrame(byte[] frame, long timeStamp);

        /// <summary>
        /// Translates an error number (e.g. 1000) into a readable error description. E.g. 1000 -> ENGINE_LOAD_FAILED
        /// </summary>
        /// <param name="errorNumber">Error number as an int.</param>
        /// <returns></returns>
        string GetErrorDescription(int errorNumber);

        /// <summary>
        /// Lists all available alerts (noted by the plugin). This also makes the alerts erased in the intervnal plugin cache.
        /// </summary>
        /// <returns></returns>
        List<Alert> GetAlerts();

        /// <summary>
        /// Lists all count changes (noted by the plugin). This also makes the counts erased in the internal plugin cache.
        /// </summary>
        /// <returns></returns>
        List<Count> GetCountList();

        /// <summary>
        /// Retrieves any Errors which may have occured while ProcessFrameAsync(...)
        /// </summary>
        /// <returns></returns>
        List<int> GetErrorList();

        /// <summary>
        /// Retrieves any metadata (noted by the plugin). This also makes the metadata erased in the internal plugin cache.
        /// </summary>
        /// <returns></returns>
        List<MetaData> GetMetaDataList();

        /// <summary>
        /// Adds a behavior based rule in xml format to the channel.
        /// </summary>
        /// <param name="xml">Xml as a string. (Xml can be produced with SolneDor.VcaApi.Rule.CreateXML())</param>
        void AddRuleXml(string xml);

        /// <summary>
        /// Sets up a rule in xml format for this channel.
        /// </summary>
        /// <param name="ruleIndex">Index of the rule (must be smaller than Rules.Count)</param>
        /// <param name="xml">XMl as a string.</param>
        void SetRuleXml(uint ruleIndex, string xml);

        /// <summary>
        /// Reads an already existing rule from this channel.
        /// </summary>
        /// <param name="ruleIndex">Index of the rule </param>
        /// <returns></returns>
        string GetRuleXml(uint ruleIndex);

        /// <summary>
        /// Stes an arbitrary number parameter which can influcence the behavior of the plugin.
        /// </summary>
        /// <param name="parameter">Parameter index.</param>
        /// <param name="value">Value.</param>
        void SetNumericParameter(UInt32 parameter, float value);

        /// <summary>
        /// Returns an arbitrary parameter which can influence the behavior of the plugin.
        /// </summary>
        /// <param name="parameter">Index of a parameter.</param>
        /// <returns></returns>
        float GetNumericParameter(UInt32 parameter);

        /// <summary>
        /// List containing all numeric parameters which are set in the plugin.
        /// </summary>
        /// <returns></returns>
        List<Tuple<UInt32, float, float, float, float, string>> GetAllNumericParameters();

        /// <summary>
        /// List containing all rules belonging to this channel.
        /// </summary>
         List<Rule> Rules { get; set; }


        /// <summary>
        /// Integer ID which is delivered by the plugin. Corresponds to SolneDor.VcaApi.IPluginChannel.PluginChannelID 
        /// </summary>
        Int64 ID { get; set; }

        /// <summary>
        /// This is unique identifier which is delivered by the plugin. Corresponds to SolneDor.VcaApi.IPluginChannel.ThirdpartyID 
        /// </summary>
        string ThirdpartyID { get; set; }

        /// <summary>
        /// Returns the state of the channel.
        /// </summary>
        /// <returns></returns>
        ChannelState GetChannelState { get; }


        /// <summary>
        /// This methods disposes this channel. The plugin will destroy all internal information about
        /// this channel after dispose. If the channel was formerly connected to the camera this
        /// connection will be terminated.
        /// </summary>
        void Dispose();

        /// <summary>
        /// This methods returns the url for a configuration page (like the camera webpage) for this channel.
        /// </summary>
        string ConfigurationUrl { get; }

        /// <summary>
        /// This method returns the url for a webpage showing special information about this channel (e.g. pc-operator page).
        /// </summary>
        string ViewUrl { get; }


        /// <summary>
        /// Returns the type of this channel.
        /// </summary>
        DeviceType ThirdPartyChannelType { get; set; }

        /// <summary>
        /// List of customer specific parameters.
        /// </summary>
        List<Tuple<string, string>> GenericParameters { get; set; }

        /// <summary>
        /// Sets the channel specific credentials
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
