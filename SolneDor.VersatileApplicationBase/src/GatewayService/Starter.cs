using System;
using System.ServiceModel;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase;
using SolneDor.VersatileApplicationBase.BUE2000;
using SolneDor.VersatileApplicationBase.GatewayService;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// The gateway service module: logs in to the core as the gateway's runtime, hosts the gateway's SOAP and REST
    /// interface on the configured SOAP address and port, and runs the RTSP proxy that hands out its video streams.
    /// </summary>
    public partial class Starter : Runtime
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(Starter));

        private ServiceHost _serviceHost;

        private Bue2000Parser _keyboard;

        public Starter(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
            : base(configID, configFactory, installationRepository)
        {
        }

        protected override EntityType ReType => EntityType.gatewayService;

        protected override HeavyweightEntity CreateEntity() => new RuntimeGatewayService();

        private VAConfigGatewayService GatewayConfig => (VAConfigGatewayService)VaConfig;

        /// <summary>Whether the gateway's runtime entity is enabled.</summary>
        public bool Enabled { get; set; } = true;

        public RtspProxy Proxy { get; private set; }

        public override void Start()
        {
            base.Start();
            if (!IsShuttingDown)
            {
                StartGatewayService();
            }
        }

        /// <summary>Opens the SOAP and REST endpoints and starts the RTSP proxy.</summary>
        public void StartGatewayService()
        {
            var address = new Uri($"https://{GatewayConfig.SoapIP}:{GatewayConfig.SoapPort}/");
            _serviceHost = new ServiceHost(this, address);
            new EndPointHandler().AddEndPoints(_serviceHost);
            _serviceHost.Open();
            Log.Info(nameof(StartGatewayService), "Gateway service listening at " + address);

            Proxy = new RtspProxy(GatewayConfig.RtspPort, VideoHandler);
            Proxy.StartProxy();

            // A BUE 2000 keyboard on the configured COM port puts cameras on the videowall's monitors.
            try
            {
                _keyboard = new Bue2000Parser(InstallationId, GatewayConfig.WorkstationNumber, GatewayConfig.ComPort);
            }
            catch (Exception e)
            {
                Log.Warn(nameof(StartGatewayService), $"No BUE 2000 keyboard on COM{GatewayConfig.ComPort}: {e.Message}");
            }
        }

        protected override void OnConnectAsServiceSucceeded(IEntityAgent entityAgent, RuntimeVersatileApplication entity)
        {
            Enabled = entity.Enabled;
        }

        public override void Dispose()
        {
            IsShuttingDown = true;
            Proxy?.StopProxy();
            _imageHandler?.Dispose();
            try
            {
                _serviceHost?.Close();
            }
            catch (Exception e)
            {
                Log.Warn(nameof(Dispose), "Closing the service host: " + e.Message);
                _serviceHost?.Abort();
            }
            base.Dispose();
        }
    }
}
