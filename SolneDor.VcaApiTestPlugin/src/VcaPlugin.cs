/*
 * Acts as a device that owns a list of channels. CreateNewChannel builds a TestPluginChannel with
 * four rules and appends it to that list, and assigning Channels replaces the list and raises
 * DeviceChanged. The constructor attaches an empty handler to DeviceChanged, so the event always
 * has at least one subscriber.
 */
using System;
using System.Collections.Generic;
using SolneDor.VcaApi;

namespace SolneDor.VcaApiTestPlugin
{
    public class VcaPlugin : ApiDevice
    {
        private List<ApiChannel> _myChannel = new List<ApiChannel>();

        public VcaPlugin()
        {
            DeviceChanged += VcaPlugin_DeviceChanges;
        }

        private void VcaPlugin_DeviceChanges(object sender, EventArgs e)
        {
        }

        public String PluginManufacture => "SolneDor AG";
        public virtual String PluginName => "Test Plugin Active";
        public String PluginVersion => "1.0.0.1";

        public new List<ApiChannel> Channels
        {
            get { return _myChannel; }
            set
            {
                _myChannel = value;
                // Any exception thrown by a DeviceChanged subscriber is discarded, so the
                // assignment above always stays in effect.
                try
                {
                    if (DeviceChanged != null)
                    {
                        DeviceChanged(this, EventArgs.Empty);
                    }
                }
                catch
                {
                }
            }
        }

        public new event EventHandler DeviceChanged;

        public virtual DeviceType PluginType => DeviceType.VcaCameraActive;

        public int Init()
        {
            return 0;
        }

        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public List<Tuple<string, string>> ChannelTypesAvailable => null;

        #region Channel handling

        public virtual ApiChannel CreateNewChannel(string name, long id, string hostOrIP, int port)
        {
            TestPluginChannel myNewChannel = new TestPluginChannel();
            myNewChannel.Name = name;
            myNewChannel.ID = id;
            // Guid.NewGuid() gives each channel its own string here.
            myNewChannel.ThirdpartyID = Guid.NewGuid().ToString();
            // Rules sit at indexes 0 to 3; the channel's alerts read Rules[0], and its counts
            // refer to indexes 2 and 3.
            myNewChannel.Rules.Add(new Rule("Tripwire 2") { ThirdPartyID = "1" });
            myNewChannel.Rules.Add(new Rule("Area 51") { ThirdPartyID = "2" });
            myNewChannel.Rules.Add(new Rule("Entrance 2") { ThirdPartyID = "3" });
            myNewChannel.Rules.Add(new Rule("Emergency Exit") { ThirdPartyID = "4" });

            // The new channel is added to the list, but DeviceChanged is not raised here, only in
            // the Channels setter.
            _myChannel.Add(myNewChannel);
            return myNewChannel;
        }

        public void SetCredentials(string username, string password)
        {
        }

        public void SetExternalServiceParameters(string hostOrIP, int port)
        {
        }

        public new event EventHandler ErrorOccurred;
        public int DeleteChannel(string thirdPartyID)
        {
            // Always returns -1 and leaves the channel list unchanged.
            return -1;
        }

        #endregion
    }
}
