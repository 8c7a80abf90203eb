/*
 * Maps each module type to two delegates, one that builds the module's configuration object from a
 * file system and one that builds its runtime from a config id and a config factory. Create finds
 * the pair for the requested type, wraps the config delegate in a new ConfigFactory, and passes
 * that factory and the id to the runtime delegate. Every runtime receives the object returned by
 * InstallationManager.GetInstance(). The access control runtime also gets a plugin loader, and the
 * event interface runtime gets a plugin container factory whose validator uses SHA1 and an
 * embedded-resource certificate reader.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Security.Cryptography;
using SolneDor.Base.PluginSystem;
using SolneDor.BusinessLogic;
using SolneDor.GatewayService;
using SolneDor.VersatileApplicationBase;
using SolneDor.VersatileApplicationBase.AnalyticsPipeline;
using SolneDor.VersatileApplicationBase.AVExport;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector;
using SolneDor.VersatileApplicationBase.DigitalBarriers;
using SolneDor.VersatileApplicationBase.EventInterface;
using SolneDor.VersatileApplicationBase.GenericAccessControl;
using SolneDor.VersatileApplicationBase.GenericAnalytics;
using SolneDor.VersatileApplicationBase.GenericDVR;
using SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition;
using SolneDor.VersatileApplicationBase.Transcoding;

namespace BrateRio
{
    using VaModuleType = SolneDor.VersatileApplicationBase.VaModuleType;

    /// <summary>
    /// Contains information to create a runtime. 
    /// </summary>
    public class RuntimeFactory
    {
        /// <summary>
        /// Filled once in the constructor and only read afterwards; lookups scan its eleven entries
        /// in order.
        /// </summary>
        private readonly List<RuntimeCreateInfo> _infos;

        /// <summary>
        /// The lambdas run only when Create is called, so InstallationManager.GetInstance() and the
        /// plugin helpers are evaluated per created runtime, not when this factory is built; each
        /// event interface runtime gets its own FileSystem, assembly loader and SHA1 instance.
        /// </summary>
        public RuntimeFactory()
        {
            // Holds one entry per module type. Create uses the first match, so a duplicate type
            // would never be reached, and a type not listed here cannot be started.
            _infos = new List<RuntimeCreateInfo>
            {
                new RuntimeCreateInfo(
                    VaModuleType.DigitalBarrier,
                    CreateConfig<VideoAnalyticsConfigDigitalBarriers>, 
                    (int configId, IConfigFactory configFactory) => new VideoAnalyticsDigitalBarriers(configId, configFactory, InstallationManager.GetInstance())),

                new RuntimeCreateInfo(
                    VaModuleType.LPR,
                    CreateConfig<VideoAnalyticsConfigLicensePlateRecognition>,
                    (int configId, IConfigFactory configFactory) => new LPRRuntime(configId, configFactory, InstallationManager.GetInstance())),

                new RuntimeCreateInfo(
                    VaModuleType.TranscodingEngine,
                    CreateConfig<VideoAnalyticsConfigTranscodingEngine>,
                    (int configId, IConfigFactory configFactory) => new TransgateRuntime(configId, configFactory, InstallationManager.GetInstance())),

                new RuntimeCreateInfo(
                    VaModuleType.GatewayService,
                    CreateConfig<VAConfigGatewayService>,
                    (int configId, IConfigFactory configFactory) => new Starter(configId, configFactory, InstallationManager.GetInstance())),

                new RuntimeCreateInfo(
                    VaModuleType.VcaGeneric,
                    CreateConfig<VaConfigVcaGeneric>, 
                    (int configId, IConfigFactory configFactory) => new GenericAnalyticsRuntime(configId, configFactory, InstallationManager.GetInstance())),

                new RuntimeCreateInfo(
                    VaModuleType.AVExport,
                    CreateConfig<AvExportConfiguration>,
                    (int configId, IConfigFactory configFactory) => new AvExportWorkerRuntime(configId, configFactory, InstallationManager.GetInstance())),

                new RuntimeCreateInfo(
                    VaModuleType.AnalyticsPipeline,
                    CreateConfig<VaConfigAnalyticsPipeline>, 
                    (int configId, IConfigFactory configFactory) => new AnalyticsPipelineRuntime(configId, configFactory, InstallationManager.GetInstance())),

                new RuntimeCreateInfo(
                    VaModuleType.GenericAccessControl,
                    CreateConfig<GenericAccessControlConfig>,
                    (int configId, IConfigFactory configFactory) => new GenericAccessControlRuntime(configId, configFactory, InstallationManager.GetInstance(), new ACSPluginLoader())),

                new RuntimeCreateInfo(
                    VaModuleType.EventInterface,
                    CreateConfig<EventInterfaceConfig>,
                    (int configId, IConfigFactory configFactory) => new EventInterfaceRuntime(configId, configFactory, InstallationManager.GetInstance(), new PluginContainerFactory(new FileSystem(), new DefaultAssemblyLoader(), new SeiPluginValidator(new FileSystem(), SHA1.Create(), new EmbeddedResourceCertificateReader())))),
                new RuntimeCreateInfo(
                    VaModuleType.AxisBodyWornCameraConnector,
                    CreateConfig<AxisBodyCamConfig>,
                    (int configId, IConfigFactory configFactory) => new AxisBodyCamRuntime(configId, configFactory, InstallationManager.GetInstance())),

                new RuntimeCreateInfo(
                    VaModuleType.GenericDVR,
                    CreateConfig<GenericDVRConfig>,
                    (int configId, IConfigFactory configFactory) => new GenericDVRRuntime(configId, configFactory, InstallationManager.GetInstance()))
            };
        }

        /// <summary>
        /// Each config class is built by reflection through a public constructor that takes only an
        /// IFileSystem. A config class without one fails here at runtime instead of at compile
        /// time.
        /// </summary>
        internal VersatileApplicationConfig CreateConfig<T>(IFileSystem fileSystem) where T : VersatileApplicationConfig
        {
            // GetConstructor with this type array matches only a public instance constructor whose
            // single parameter is exactly IFileSystem, so a constructor with extra parameters or a
            // different parameter type is not found.
            var constructor = typeof(T).GetConstructor(new[] { typeof(IFileSystem) });
            if (constructor == null)
            {
                // Nothing is cached, so every attempt to create this config type fails the same
                // way, each time a config is requested.
                throw new Exception("Cannot create constructor with parameter of type IFileSystem for T");
            }

            // Invoke returns object; the cast to T holds because the constructor was taken from T,
            // and the result leaves the method typed as the base VersatileApplicationConfig.
            return (T)constructor.Invoke(new object[] { fileSystem });
        }

        /// <summary>
        /// For example, Create(VaModuleType.LPR, 3) picks the LPR entry and builds a ConfigFactory
        /// whose creator constructs VideoAnalyticsConfigLicensePlateRecognition. It then returns a
        /// new LPRRuntime built with 3, that factory and the installation manager. Nothing is
        /// cached, so each call yields a new runtime and a new factory.
        /// </summary>
        public Runtime Create(VaModuleType type, int configId)
        {
            // Find returns null for an unknown type, so the next line throws a
            // NullReferenceException, which Main logs as a startup error.
            var info = _infos.Find(i => i.Type == type);
            // Each call builds a new ConfigFactory on the real file system, using this module's
            // config constructor.
            var configFactory = new ConfigFactory(new FileSystem(), info.ConfigCreator);
            // The configId is passed through unchanged, and the factory built above is handed only
            // to this runtime.
            return info.RunTimeCreator(configId, configFactory);
        }
    }
}
