/*
 * Creates and initializes a set of per-installation agents over one core service proxy, and
 * returns them as a single collection together with the initialization result. Create first
 * constructs every agent, then initializes them in a fixed order in which later agents receive
 * earlier ones as dependencies, stopping at the first error. On failure some of the agents are
 * disposed, yet the collection is still built and returned alongside the error. The agent fields
 * only hold state within one Create call and are cleared before it returns. The token provider
 * field is kept, because the agents' token delegates keep reading it.
 */
using System;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
  internal class ClientAgentFactory : IAgentFactory
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ClientAgentFactory));

    private EntityAgentImpl _entityAgent;
    private ClientEntitySharingAgent _clientEntitySharingAgent;
    private ClientEntityRestrictingAgent _clientEntityRestrictingAgent;
    private PersonalLayerAgent _personalLayerAgent;
    private ExportPreparationAgent _exportPreparationAgent;

    private EventAgentImpl _eventAgent;
    private AuthorizationAgentImpl _authAgent;
    private AlarmAgent _alarmAgent;
    private LicenseAgent _licenseAgent;
    private RecognitionAgent _recognitionAgent;

    /// <summary>
    /// Kept after Create returns. The token delegates given to the sharing, restricting, personal
    /// layer and export preparation agents read this field on every call, so a later Create with
    /// another provider also changes the token those earlier agents see.
    /// </summary>
    private ITokenProvider _tokenProvider;

    /// <summary>
    /// Example: if the license agent fails, InitAgents returns that error and Cleanup disposes
    /// agents. The caller still gets a result carrying the license error and a collection that
    /// references all ten agent objects, disposed ones included.
    /// </summary>
    public MethodResult<InstallationAgentCollection> Create(ICoreServiceProxy proxy, ITokenProvider tokenProvider, Action<IEntityAgent> entityAgentInitialized)
    {
      // Must be set before CreateAgents, whose delegates read it. The authorization agent also
      // receives it directly during InitAgents.
      _tokenProvider = tokenProvider;
      
      CreateAgents();
      Error error = InitAgents(proxy, entityAgentInitialized);

      if (error != Error.OK)
      {
        Cleanup();
      }

      var result = new MethodResult<InstallationAgentCollection>(error, CreateAgentCollection());
      // Runs after the collection has taken the references, so this factory keeps no agents
      // between calls.
      SetAgentsToNull();

      return result;
    }

    private void CreateAgents()
    {
      _entityAgent = new EntityAgentImpl();
      _clientEntitySharingAgent = new ClientEntitySharingAgent(() => _tokenProvider.Token);
      _clientEntityRestrictingAgent = new ClientEntityRestrictingAgent(() => _tokenProvider.Token);
      _personalLayerAgent = new PersonalLayerAgent(_entityAgent, () => _tokenProvider.Token);
      _exportPreparationAgent = new ExportPreparationAgent(_entityAgent, () => _tokenProvider.Token);

      _eventAgent = new EventAgentImpl();
      _authAgent = new AuthorizationAgentImpl();
      _alarmAgent = new AlarmAgent();
      _licenseAgent = new LicenseAgent();
      _recognitionAgent = new RecognitionAgent(InstallationManager.GetInstance());
    }

    /// <summary>
    /// The entity agent goes first because most later Init calls take it as an argument. The
    /// license and event agents are initialized before the authorization agent, which takes both.
    /// The callback fires only after the entity agent has initialized successfully, before any
    /// other agent's Init. Recognition is last, and its error is returned like the others, so
    /// Error.OK comes back only when every step succeeded.
    /// </summary>
    private Error InitAgents(ICoreServiceProxy proxy, Action<IEntityAgent> entityAgentInitialized)
    {
      Error error;

      if ((error = _entityAgent.Init(proxy)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize EntityAgent: " + error);
        return error;
      }
      entityAgentInitialized.Invoke(_entityAgent);

      if ((error = _clientEntitySharingAgent.Init(proxy)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize EntitySharingAgent: " + error);
        return error;
      }

      if ((error = InitUserAgents(proxy)) != Error.OK)
      {
        return error;
      }

      if ((error = _licenseAgent.Init(proxy)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize LicenseAgent: " + error);
        return error;
      }

      if ((error = _eventAgent.Init(proxy, _entityAgent)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize EventAgent: " + error);
        return error;
      }

      if ((error = _authAgent.Init(proxy, _entityAgent, _clientEntitySharingAgent, _clientEntityRestrictingAgent, _tokenProvider, _licenseAgent, _eventAgent)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize AuthAgent: " + error);
        return error;
      }

      if ((error = _alarmAgent.Init(proxy, _entityAgent, _eventAgent)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize AlarmAgent: " + error);
        return error;
      }

      if ((error = _recognitionAgent.Init(proxy, _entityAgent, _eventAgent)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize Recognition: " + error);
      }

      return error;
    }

    /// <summary>
    /// Initializes the restricting, personal layer and export preparation agents in that order,
    /// stopping at the first failure. The restricting agent is thereby ready before the
    /// authorization agent, which receives it.
    /// </summary>
    private Error InitUserAgents(ICoreServiceProxy proxy)
    {
      Error error;

      if ((error = _clientEntityRestrictingAgent.Init(proxy)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize EntityRestrictingAgent: " + error);
        return error;
      }

      if ((error = _personalLayerAgent.Init(proxy)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize PersonalLayerAgent: " + error);
        return error;
      }

      if ((error = _exportPreparationAgent.Init(proxy)) != Error.OK)
      {
        Log.Info("InitAgents", "Cannot initialize ExportPreparationAgent: " + error);
        return error;
      }

      return Error.OK;
    }

    /// <summary>
    /// Disposes the entity, event, authorization, alarm, recognition and personal layer agents. The
    /// null-conditional calls skip any field that is null.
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
      _clientEntitySharingAgent = null;
      _clientEntityRestrictingAgent = null;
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
      var collection = new InstallationAgentCollection
      {
        EntityAgent = _entityAgent,
        EntitySharingAgent = _clientEntitySharingAgent,
        EntityRestrictingAgent = _clientEntityRestrictingAgent,
        PersonalLayerAgent = _personalLayerAgent,
        ExportPreparationAgent = _exportPreparationAgent,
        EventAgent = _eventAgent,
        AuthorizationAgent = _authAgent,
        AlarmAgent = _alarmAgent,
        LicenseAgent = _licenseAgent,
        RecognitionAgent = _recognitionAgent
      };

      return collection;
    }
  }
}
