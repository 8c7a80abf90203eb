/*
 * Loads network password data from keystore.xml in the configuration directory, or starts empty
 * when the file is missing, and exposes it as INetworkPassword. Changes made through that
 * interface reach the file only when Store writes the same instance back.
 */
using System.IO;

namespace SolneDor.Base.Configuration
{
    public class NetworkPasswordProvider
    {
        private readonly ConfigurationUtils<NetworkPassword> _utils;
        private readonly NetworkPassword _networkPassword;

        public NetworkPasswordProvider()
        {
            var networkPasswordFileInfo = new FileInfo(Path.Combine(EnvironmentUtils.GetConfigurationDirectory(), "keystore.xml"));
            _utils = new ConfigurationUtils<NetworkPassword>
            {
                ShortFormat = false,
                FileName = networkPasswordFileInfo.FullName
            };
            _networkPassword = networkPasswordFileInfo.Exists ? _utils.LoadFromFile() : new NetworkPassword();
        }

        public INetworkPassword NetworkPassword => _networkPassword;

        public void Store()
        {
            _utils.StoreToFile(_networkPassword);
        }
    }
}
