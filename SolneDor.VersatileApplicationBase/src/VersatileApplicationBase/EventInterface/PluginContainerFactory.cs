using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using SolneDor.Base;
using SolneDor.Base.PluginSystem;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase.EventInterface
{
    /// <summary>
    /// Creates the plug-in of a plug-in folder: the first concrete class of the requested type in its assemblies,
    /// with the folder's signature check (plugin.xml, plugin.sig) and plug-in type. An unsigned plug-in runs for
    /// the trial time only.
    /// </summary>
    public class PluginContainerFactory
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(PluginContainerFactory));
        private static readonly TimeSpan TrialTime = TimeSpan.FromHours(12);

        private readonly IFileSystem _fileSystem;
        private readonly DefaultAssemblyLoader _assemblyLoader;
        private readonly SeiPluginValidator _validator;

        public PluginContainerFactory(IFileSystem fileSystem, DefaultAssemblyLoader assemblyLoader, SeiPluginValidator validator)
        {
            _fileSystem = fileSystem;
            _assemblyLoader = assemblyLoader;
            _validator = validator;
        }

        /// <summary>The plug-in of the folder, or null when the folder is missing or holds none.</summary>
        public PluginContainer<T> Create<T>(string pluginDirectory) where T : class
        {
            if (!_fileSystem.Directory.Exists(pluginDirectory))
            {
                Log.Error(nameof(Create), "Plug-in folder not found: " + pluginDirectory);
                return null;
            }

            var info = _validator.GetPluginInfo(pluginDirectory);
            foreach (var file in _fileSystem.Directory.GetFiles(pluginDirectory, "*.dll", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    var type = _assemblyLoader.Load(file).GetTypes().FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
                    if (type != null)
                    {
                        Log.Info(nameof(Create), $"Plug-in {type.FullName} loaded from {file}, signed: {info.SignatureValid}");
                        return new PluginContainer<T>((T)Activator.CreateInstance(type), info.SignatureValid, TrialTime, info.Type);
                    }
                }
                catch (Exception e)
                {
                    Log.Info(nameof(Create), $"{e.GetType().Name} for {file}: {e.Message}");
                }
            }

            return null;
        }
    }
}
