using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector
{
    /// <summary>
    /// The Axis body-worn camera connector module: once logged in, it hosts the web server that the cameras upload
    /// their recordings to, with the address, port, credentials, storage path and certificate of its runtime entity,
    /// and starts it again when the entity's address, port or certificate change.
    /// </summary>
    public class AxisBodyCamRuntime : Runtime, INotificationHandler
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AxisBodyCamRuntime));

        private readonly object _webServerLock = new object();
        private WebServer _webServer;
        private RuntimeAxisBodyCamConnector _entity;

        public AxisBodyCamRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
            : base(configID, configFactory, installationRepository)
        {
        }

        protected override EntityType ReType => EntityType.RuntimeAxisBodyCamConnector;

        /// <summary>A new module listens on its own address and port, without a certificate.</summary>
        protected override HeavyweightEntity CreateEntity() => new RuntimeAxisBodyCamConnector
        {
            IpAddress = VaConfig.ModulIP,
            ListeningPort = VaConfig.Port,
            HttpsCertificate = new CertificateData { EnableSsl = false }
        };

        protected override void OnConnectAsServiceSucceeded(IEntityAgent entityAgent, RuntimeVersatileApplication entity)
        {
            StartWebServer(entityAgent, entity as RuntimeAxisBodyCamConnector);
        }

        protected override void EntityChanged()
        {
            base.EntityChanged();
            var entityAgent = EntAgent;
            var result = entityAgent?.GetHeavyweightEntityByID<RuntimeAxisBodyCamConnector>(ID);
            if (IsShuttingDown || result?.Result != Error.OK || result.ReturnValue == null)
            {
                return;
            }

            var changed = result.ReturnValue;
            changed.HttpsCertificate = changed.HttpsCertificate ?? new CertificateData { EnableSsl = false };
            if (_entity == null || _entity.NeedWebServerRestart(changed))
            {
                StartWebServer(entityAgent, changed);
            }
            else
            {
                _entity.UserName = changed.UserName;
                _entity.Password = changed.Password;
                _entity.Path = changed.Path;
            }
        }

        private void StartWebServer(IEntityAgent entityAgent, RuntimeAxisBodyCamConnector entity)
        {
            if (entity == null)
            {
                return;
            }

            lock (_webServerLock)
            {
                _webServer?.Stop();
                _entity = entity;
                _entity.HttpsCertificate = _entity.HttpsCertificate ?? new CertificateData { EnableSsl = false };
                _webServer = new WebServer(new HttpContextHandler(entityAgent, _entity, this), new HttpListenerAdapter(), this, new CertificateValidator(this));
                try
                {
                    var certificateHandler = _entity.HttpsCertificate.EnableSsl ? new CertificateHandler(_entity.HttpsCertificate) : null;
                    _webServer.Start(_entity.IpAddress, _entity.ListeningPort, certificateHandler);
                }
                catch (Exception e)
                {
                    Log.Error(nameof(StartWebServer), "Cannot start the web server: " + e);
                    _webServer = null;
                    SendNotification("Web server of Body worn VA module not reachable.", EventType.Event_Camera_Error, ErrorCode.AxisBodyCamConnectorNotReachableError);
                }
            }
        }

        /// <summary>Tells the users through a system notification of the module.</summary>
        public void SendNotification(string message, EventType eventType, ErrorCode errorCode)
        {
            Log.Warn(nameof(SendNotification), message);
            try
            {
                ErrorHelper.SendErrorMessage(ID, message, VaConfig.Name, eventType, errorCode, InstallationId);
            }
            catch (Exception e)
            {
                Log.Error(nameof(SendNotification), e.Message);
            }
        }

        public override void Dispose()
        {
            IsShuttingDown = true;
            lock (_webServerLock)
            {
                _webServer?.Stop();
                _webServer = null;
            }
            base.Dispose();
        }
    }
}
