/*
 * Sends commands to one control-panel entity of one installation through a proxy that is created
 * on first use and then cached. Each public command first calls EnsureProxyIsCreated, which reuses
 * Proxy or builds one. It builds it either through the CreateProxyFunction delegate or by locating
 * the entity's service host and port and opening a client protocol to it. When no proxy can be
 * built, the command returns an InvalidOperation error instead of throwing. Dispose releases the
 * cached proxy.
 */
using System;

using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.BusinessLogic
{
    public class SPCAgent : IDisposable
    {
        #region Private members

        /// <summary>
        /// A static logger shared by all agents; in this class it only records failures while
        /// disposing the proxy.
        /// </summary>
        private static ILogger Log = LoggerFactory.GetLogger(typeof(SPCAgent));

        #endregion

        #region Protected members

        /// <summary>
        /// Stays null until the first command builds it, and becomes null again after a successful
        /// dispose.
        /// </summary>
        protected ISPCProxy Proxy;

        #endregion

        #region Properties

        public Guid InstallationID { get; private set; }

        public long EntityID { get; private set; }

        /// <summary>
        /// When set, this replaces the installation lookup in CreateProxy. It receives
        /// InstallationID and EntityID and signals failure by returning null.
        /// </summary>
        public Func<Guid, long, ISPCProxy> CreateProxyFunction { get; set; }

        #endregion

        public SPCAgent(Guid installationID, long id)
        {
            InstallationID = installationID;
            EntityID = id;
        }

        public void Dispose()
        {
            DisposeProxy();
        }

        protected virtual void DisposeProxy()
        {
            if (Proxy != null)
            {
                try
                {
                    Proxy.Dispose();
                    // Cleared only after Dispose returns normally; if Dispose throws, the
                    // reference stays and only the exception message is logged at info level.
                    Proxy = null;
                }
                catch (Exception ex)
                {
                    Log.Info("DisposeProxy", ex.Message);
                }
            }
        }

        /// <summary>
        /// Ensures the <see cref="Proxy"/> is created
        /// </summary>
        /// <returns>Returns <c>true</c> when the proxy is created otherwise <c>false</c></returns>
        protected virtual bool EnsureProxyIsCreated()
        {
            if (Proxy != null)
            {
                return true;
            }

            return CreateProxy();
        }

        /// <summary>
        /// Creates the proxy.
        /// </summary>
        /// <returns>Returns <c>true</c>, when the proxy is created, otherwise <c>false</c></returns>
        protected bool CreateProxy()
        {
            if (CreateProxyFunction != null)
            {
                Proxy = CreateProxyFunction.Invoke(InstallationID, EntityID);
            }
            else
            {
                Proxy = CreateProxy(InstallationID, EntityID);
            }

            return Proxy != null;
        }

        private ISPCProxy CreateProxy(Guid installationID, long id)
        {
            // Each lookup step below returns null on failure instead of throwing, so a caller only
            // learns that no proxy exists.
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation == null)
            {
                return null;
            }

            IEntityAgent entityAgent = installation.EntityAgent;
            if (entityAgent == null)
            {
                return null;
            }

            var locateResult = entityAgent.LocateService(id);
            if (locateResult.Result != Error.OK)
            {
                return null;
            }

            // The service host and port come from LocateService for the agent's entity, and the
            // protocol is bound to EntityID.
            var communicationProtocolResult = installation.CommunicationProtocolFactory.CreateClientCommunicationProtocol(locateResult.ReturnValue.ServiceHost, locateResult.ReturnValue.ServicePort, this.EntityID);
            if (communicationProtocolResult.Result != Error.OK)
            {
                return null;
            }

            ISPCProxy proxy = new SPCProxyImpl();
            Error err = proxy.Init(communicationProtocolResult.ReturnValue, installation.SrpcRequestNameRepository);
            if (err != Error.OK)
            {
                return null;
            }

            return proxy;
        }

        /// <summary>
        /// The entityID argument is the command's target and is separate from the agent's own
        /// EntityID. SPCHelper passes the original entity here, while the agent addresses the
        /// control panel above it.
        /// </summary>
        public Error SetState(long entityID, int newState)
        {
            if (!EnsureProxyIsCreated())
            {
                return new Error(CommonErrorCodes.InvalidOperation);
            }

            // Uses the default timeout, and the proxy's Error result is passed straight back to
            // the caller.
            return this.Proxy.SetState(entityID, newState, VmsTimeout.Default);
        }

        public Error ResetAllAlarms()
        {
            if (!EnsureProxyIsCreated())
            {
                return new Error(CommonErrorCodes.InvalidOperation);
            }

            return this.Proxy.RestoreAllAlerts(VmsTimeout.Default);
        }
    }
}
