/*
 * Plugin entry point that loads the XML configuration when constructed, joins it with the built-in
 * predefined items and exposes the merged type lists to the host. The constructor has to succeed
 * before any other call, since CreateDevice and every type-info method read the managers it sets.
 * CreateDevice hands both the merged manager and the predefined manager to each new device. The
 * four type-info lookups share one helper that logs the count and turns any failure into an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

using SolneDor.EventInterface;
using SolneDor.LenelOnGuard.Parameters;
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIFramework.Logging;
using SolneDor.SEIFramework.Parameters;

using SolneDor.SEIPluginConfiguration;

using SeiException = SolneDor.EventInterface.SeiException;

namespace SolneDor.LenelOnGuard.SEIPlugin
{
    public class OnGuardSeiPlugin : SeiPlugin, IDisposable
    {
        public override string Manufacturer
        {
            get { return "Lenel"; }
        }

        public override string PluginType
        {
            get { return "OnGuard 7.4 - 7.6"; }
        }

        public override string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        private const string RELATIVE_PLUGIN_DIRECTORY = "\\EventPlugins\\SolneDor.LenelOnGuard.SEIPlugin\\";
        private const string CONFIG_FILE_NAME = "SolneDor.LenelOnGuard.SEIPlugin.xml";
        private readonly IConfigurationManager _configManager;
        private readonly PredefinedItemsConfigurationManager _predefinedItemsConfigurationManager;

        public OnGuardSeiPlugin()
        {
            Logger.SetMessagePrefix("<LenelOnGuard.SEIPlugin>");
            Logger.Info(string.Format(@"Lenel OnGuard SEI Plugin v{0} starting up.", Version));
            // Trace is set and then at once replaced by Info, so Info is the level in effect after
            // construction.
            Logger.SetLogLevel(Logger.LogLevel.Trace);
            Logger.SetLogLevel(Logger.LogLevel.Info);

            // Built by plain concatenation, so the working directory at construction time decides
            // where the file is read; for a working directory of C:\Host the file is looked for
            // under C:\Host\EventPlugins\SolneDor.LenelOnGuard.SEIPlugin\.
            var configurationFile = Directory.GetCurrentDirectory() + RELATIVE_PLUGIN_DIRECTORY + CONFIG_FILE_NAME;

            try
            {
                // Created first because the same instance is the fallback inside the merged
                // manager and is also passed to every device in CreateDevice.
                _predefinedItemsConfigurationManager = new PredefinedItemsConfigurationManager();

                Logger.Info($"Loading configuration from {configurationFile}");
                var onGuardConfiguration = SEIPluginConfigurationSerializer.ReadPluginConfiguration(configurationFile);
                var onGuardConfigManager = new OnGuardConfigurationManager(onGuardConfiguration);
                _configManager = new PluginConfigurationManager(onGuardConfigManager, _predefinedItemsConfigurationManager);
                Logger.Info("Configuration loaded successfully.");
            }
            catch (SeiPluginConfigurationException ex)
            {
                Logger.Error(@"Error loading configuration: " + ex.Message);
                throw new SeiException(@"Error loading configuration: " + ex.Message);
            }

            Logger.Info(@"Plugin initialization finished, ready to create device.");
        }

        public override SeiDevice CreateDevice()
        {
            // Sets the invariant UI culture as the default for threads in the application domain
            // that have no UI culture of their own, before the device is built.
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            return new OnGuardSeiDevice(_configManager, _predefinedItemsConfigurationManager);
        }

        public override IEnumerable<SeiParameter> GetRequiredParameters()
        {
            // Required and optional parameters come from the generic parameter manager typed on
            // OnGuardParameterManager, not from the loaded configuration.
            return SeiPluginParameterManager<OnGuardParameterManager>.AvailableRequiredParameters;
        }

        public override IEnumerable<SeiParameter> GetOptionalParameters()
        {
            return SeiPluginParameterManager<OnGuardParameterManager>.AvailableOptionalParameters;
        }

        public override IEnumerable<SeiTypeInfo> GetEventTypeInfos()
        {
            return this.GetAllTypeInfos("Events", _configManager.GetEventTypeInfos);
        }

        public override IEnumerable<SeiTypeInfo> GetStateTypeInfos()
        {
            return this.GetAllTypeInfos("States", _configManager.GetStateTypeInfos);
        }

        public override IEnumerable<SeiTypeInfo> GetActionTypeInfos()
        {
            return this.GetAllTypeInfos("Actions", _configManager.GetActionTypeInfos);
        }

        public override IEnumerable<SeiItemTypeInfo> GetItemTypeInfos()
        {
            return this.GetAllTypeInfos("Items", _configManager.GetItemTypeInfos);
        }

        /// <summary>
        /// getAll runs inside the try, so an exception from any manager is logged with the type
        /// name and the host gets an empty list instead of the error.
        /// </summary>
        private IEnumerable<T> GetAllTypeInfos<T>(string typeName, Func<List<T>> getAll)
        {
            try
            {
                var infos = getAll();

                Logger.Debug($@"Exposing type: {typeName}. Returned: {infos.Count}");
                return infos;
            }
            catch (Exception ex)
            {
                Logger.Error($@"Exposing type: {typeName}. Failed to retrieve. Error: {ex}");
                return new List<T>();
            }
        }

        /// <summary>
        /// Called when host requests disposing plugin.
        /// This should tear down all resources and handles which where
        /// created or do not stop without tearing down the plugin.
        /// </summary>
        public void Dispose()
        {
            // Only writes a trace message; nothing is released here.
            Logger.Trace("Disposing SEI Plugin.");
        }
    }
}
