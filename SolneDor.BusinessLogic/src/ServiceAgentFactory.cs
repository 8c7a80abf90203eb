/*
 * Creates and initializes one installation's set of service agents over a core service proxy, then
 * hands them back in an InstallationAgentCollection along with the initialization result. All
 * agents are built first and then initialized in dependency order, since most Init calls take
 * agents initialized before them. The fields hold the agents only for the length of one Create
 * call and are cleared afterwards, so calls on one instance must not overlap.
 */
using System;

using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.BusinessLogic
{
    internal class ServiceAgentFactory : IAgentFactory
    {
        private EntityAgentImpl _entityAgent;
        private ServiceEntitySharingAgent _serviceEntitySharingAgent;
        private ServiceEntityRestrictingAgent _serviceEntityRestrictingAgent;
        private PersonalLayerAgent _personalLayerAgent;
        private ExportPreparationAgent _exportPreparationAgent;
        private EventAgentImpl _eventAgent;
        private AuthorizationAgentImpl _authAgent;
        private AlarmAgent _alarmAgent;
        private LicenseAgent _licenseAgent;
        private RecognitionAgent _recognitionAgent;
        private ITokenProvider _tokenProvider;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ServiceAgentFactory));

        /// <summary>
        /// entityAgentInitialized is invoked as soon as the entity agent initializes, before any
        /// other agent.
        /// </summary>
        public MethodResult<InstallationAgentCollection> Create(ICoreServiceProxy proxy, ITokenProvider tokenProvider, Action<IEntityAgent> entityAgentInitialized)
        {
            _tokenProvider = tokenProvider;
            CreateAgents();
            var result = InitAgents(proxy, entityAgentInitialized);

            if (result != Error.OK)
            {
                // On failure the disposable agents are disposed, yet the collection below is still
                // built from them and returned together with the error.
                Cleanup();
            }

            var returnValue = new MethodResult<InstallationAgentCollection>(result, CreateAgentCollection());
            // Clearing the fields after the collection is built leaves the returned agents
            // referenced only by the caller.
            SetAgentsToNull();
            return returnValue;
        }

        private void CreateAgents()
        {
            _entityAgent = new EntityAgentImpl();
            _serviceEntitySharingAgent = new ServiceEntitySharingAgent();
            _serviceEntityRestrictingAgent = new ServiceEntityRestrictingAgent();
            // The lambda reads the _tokenProvider field at each call, and SetAgentsToNull leaves
            // that field set, so these agents see the provider from the latest Create on this
            // factory.
            _personalLayerAgent = new PersonalLayerAgent(_entityAgent, () => _tokenProvider.Token);
            _exportPreparationAgent = new ExportPreparationAgent(_entityAgent, () => _tokenProvider.Token);
            _eventAgent = new EventAgentImpl();
            _authAgent = new AuthorizationAgentImpl();
            _alarmAgent = new AlarmAgent();
            _licenseAgent = new LicenseAgent();
            _recognitionAgent = new RecognitionAgent(InstallationManager.GetInstance());
        }

        private Error InitAgents(ICoreServiceProxy proxy, System.Action<IEntityAgent> entityAgentInitialized)
        {
            // The entity agent initializes first because the event, auth, alarm and recognition
            // agents take it in their Init.
            var result = _entityAgent.Init(proxy);
            if (result != Error.OK)
            {
                Log.Info("InitAgents", "Cannot initialize EntityAgent: " + result);
                return result;
            }
            entityAgentInitialized(_entityAgent);

            result = _licenseAgent.Init(proxy);
            if (result != Error.OK)
            {
                Log.Info("InitAgents", "Cannot initialize LicenseAgent: " + result);
                return result;
            }

            result = _eventAgent.Init(proxy, _entityAgent);
            if (result != Error.OK)
            {
                Log.Info("InitAgents", "Cannot initialize EventAgent: " + result);
                return result;
            }

            // Authorization depends on most agents initialized so far, plus the sharing and
            // restricting agents, which are not initialized in this method.
            result = _authAgent.Init(proxy, _entityAgent, _serviceEntitySharingAgent, _serviceEntityRestrictingAgent, _tokenProvider, _licenseAgent, _eventAgent);
            if (result != Error.OK)
            {
                Log.Info("InitAgents", "Cannot initialize AuthAgent: " + result);
                return result;
            }

            result = _alarmAgent.Init(proxy, _entityAgent, _eventAgent);
            if (result != Error.OK)
            {
                Log.Info("InitAgents", "Cannot initialize AlarmAgent: " + result);
                return result;
            }

            // A recognition failure is only logged; result is then overwritten by the next Init,
            // so it does not fail Create.
            result = _recognitionAgent.Init(proxy, _entityAgent, _eventAgent);
            if (result != Error.OK)
            {
                Log.Info("InitAgents", "Cannot initialize Recognition: " + result);
            }

            result = _personalLayerAgent.Init(proxy);
            if (result != Error.OK)
            {
                Log.Info("InitAgents", "Cannot initialize PersonalLayerAgent: " + result);
                return result;
            }

            result = _exportPreparationAgent.Init(proxy);
            if (result != Error.OK)
            {
                Log.Info("InitAgents", "Cannot initialize ExportPreparationAgent: " + result);
                return result;
            }

            // Reaching here means every step except recognition returned Error.OK.
            return result;
        }

        /// <summary>
        /// Disposes the six agents listed; the null-conditional calls tolerate fields that are
        /// unset.
        /// </summary>
        private void Cleanup()
        {
            _entityAgent?.Dispose();
            _eventAgent?.Dispose();
            _authAgent?.Dispose();
            _alarmAgent?.Dispose();
            _recognitionAgent?.Dispose();
            _personalLayerAgent?.Dispose();
        }

        private void SetAgentsToNull()
        {
            _entityAgent = null;
            _serviceEntitySharingAgent = null;
            _serviceEntityRestrictingAgent = null;
            _personalLayerAgent = null;
            _exportPreparationAgent = null;
            _eventAgent = null;
            _authAgent = null;
            _alarmAgent = null;
            _licenseAgent = null;
            _recognitionAgent = null;
        }

        private InstallationAgentCollection CreateAgentCollection()
        {
            return new InstallationAgentCollection
            {
                EntityAgent = _entityAgent,
                EntitySharingAgent = _serviceEntitySharingAgent,
                EntityRestrictingAgent = _serviceEntityRestrictingAgent,
                PersonalLayerAgent = _personalLayerAgent,
                ExportPreparationAgent = _exportPreparationAgent,
                EventAgent = _eventAgent,
                AuthorizationAgent = _authAgent,
                AlarmAgent = _alarmAgent,
                LicenseAgent = _licenseAgent,
                RecognitionAgent = _recognitionAgent
            };
        }
    }
}
