using System;
using System.IO;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.EventInterface;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase.EventInterface
{
    /// <summary>
    /// The event-interface module: hosts the SEI plug-in of its configuration (a folder below EventPlugins, checked
    /// by the plug-in validator; an unsigned plug-in only for its trial time), names it in the runtime entity and runs
    /// one plug-in device for each event-interface device the core starts; the core's trigger actions reach the
    /// devices' actions.
    /// </summary>
    public class EventInterfaceRuntime : Runtime
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EventInterfaceRuntime));

        private readonly PluginContainerFactory _pluginContainerFactory;
        private readonly object _pluginLock = new object();
        private PluginContainer<SeiPlugin> _pluginContainer;

        public EventInterfaceRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository, PluginContainerFactory pluginContainerFactory)
            : base(configID, configFactory, installationRepository)
        {
            _pluginContainerFactory = pluginContainerFactory;
        }

        protected override EntityType ReType => EntityType.RuntimeEventInterface;

        protected override HeavyweightEntity CreateEntity() => new RuntimeEventInterface();

        private string PluginDirectory => Path.Combine(Directory.GetCurrentDirectory(), ConstantsVA.PATH_RELATIVE_SEI_PLUGIN, (VaConfig as EventInterfaceConfig)?.PluginPath ?? "");

        /// <summary>The configured plug-in, loaded once.</summary>
        private SeiPlugin Plugin
        {
            get
            {
                lock (_pluginLock)
                {
                    _pluginContainer = _pluginContainer ?? _pluginContainerFactory.Create<SeiPlugin>(PluginDirectory);
                    return _pluginContainer?.Plugin;
                }
            }
        }

        protected override bool UpdateRuntimeEntity(ref HeavyweightEntity myEntity)
        {
            var plugin = Plugin;
            if (!(myEntity is RuntimeEventInterface entity) || plugin == null)
            {
                return false;
            }

            var changed = entity.PluginManufacturer != plugin.Manufacturer || entity.PluginType != plugin.PluginType || entity.PluginVersion != plugin.Version || entity.PluginPath != PluginDirectory;
            entity.PluginManufacturer = plugin.Manufacturer;
            entity.PluginType = plugin.PluginType;
            entity.PluginVersion = plugin.Version;
            entity.PluginPath = PluginDirectory;
            return changed;
        }

        protected override Device CreateDevice(long id)
        {
            var plugin = Plugin;
            if (plugin == null)
            {
                Log.Error(nameof(CreateDevice), "No SEI plug-in in " + PluginDirectory);
                return null;
            }

            if (!_pluginContainer.IsSigned && DateTime.Now > _pluginContainer.ExpiredAt)
            {
                Log.Error(nameof(CreateDevice), "The plug-in is not certified and its trial time is over.");
                return null;
            }

            var installation = InstallationRepository.GetInstallationFacade(InstallationId);
            return new EventInterfaceDevice(installation.EntityAgent, installation.EventAgent, plugin, id);
        }

        protected override void OnTriggerActionRequest(long sid, TriggerActionReq triggerActionReq)
        {
            if (IsShuttingDown)
            {
                return;
            }

            base.OnTriggerActionRequest(sid, triggerActionReq);
            lock (DevicesLock)
            {
                foreach (var device in Devices.OfType<EventInterfaceDevice>())
                {
                    device.ExecuteAction(triggerActionReq.ActionID);
                }
            }
        }
    }
}
