using System;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Creates a module's configuration and reads its row for a configuration number from va.conf.xml.
    /// </summary>
    public interface IConfigFactory
    {
        VersatileApplicationConfig Create(int configId);
    }

    public class ConfigFactory : IConfigFactory
    {
        private readonly IFileSystem _fileSystem;
        private readonly Func<IFileSystem, VersatileApplicationConfig> _createConfig;

        public ConfigFactory(IFileSystem fileSystem, Func<IFileSystem, VersatileApplicationConfig> createConfig)
        {
            _fileSystem = fileSystem;
            _createConfig = createConfig;
        }

        public VersatileApplicationConfig Create(int configId)
        {
            var config = _createConfig(_fileSystem);
            config.Read(configId);
            return config;
        }
    }
}
