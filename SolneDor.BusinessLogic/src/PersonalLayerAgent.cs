/*
 * Reads, saves and deletes personal grid layers through a core service proxy, caching each user's
 * layer list by user ID and name taken from a token. The token is the one passed in or, when that
 * is null, the one from the injected getter. Set and delete call GetPersonalLayers first, so they
 * work from the cached list and keep it in step after a successful proxy call. The cache is
 * cleared on Init, on a proxy switch, on reconnection of this agent's installation and on one
 * heavyweight event type. The constructor subscribes to the installation manager, and Dispose
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
  public class PersonalLayerAgent : IPersonalLayersAgent, IDisposable, IServiceAgent, IHeavyweightEventHandler
  {
    private readonly IEntityAgent _entityAgent;
    private ICoreServiceProxy _proxy;
    private readonly Func<IToken> _getToken;

    public PersonalLayerAgent(IEntityAgent entityAgent, Func<IToken> getToken)
    {
      _getToken = getToken;
      _entityAgent = entityAgent;
      InstallationManager.GetInstance().ConnectionStateChanged += OnConnectionStateChanged;
    }

    public void Dispose()
    {
      InstallationManager.GetInstance().ConnectionStateChanged -= OnConnectionStateChanged;
    }

    /// <summary>
    /// The cache key is (user ID, user name). The value is the same list instance handed to
    /// callers, and delete mutates it in place.
    /// </summary>
    private readonly Dictionary<Tuple<long, string>, List<GridLayerEntity>> _cachedLayers = new Dictionary<Tuple<long, string>, List<GridLayerEntity>>();

    private void OnConnectionStateChanged(Guid installationId, ConnectionState connectionState)
    {
      if (installationId == _entityAgent.InstallationID && connectionState == ConnectionState.Connected)
      {
        _cachedLayers.Clear();
      }
    }

    public Error Init(ICoreServiceProxy proxy)
    {
      _proxy = proxy;
      _cachedLayers.Clear();
      return Error.OK;
    }

    public MethodResult<IEnumerable<GridLayerEntity>> GetPersonalLayers(IToken userToken = null)
    {
      var actualToken = userToken ?? _getToken();
      var key = new  Tuple<long, string>(actualToken.Payload.UserId, actualToken.Payload.UserName);
      
      // A cache hit returns the stored list without calling the proxy; failed responses are never
      // cached.
      if (_cachedLayers.TryGetValue(key, out var layer))
      {
        return new MethodResult<IEnumerable<GridLayerEntity>>(Error.OK, layer);
      }

      var response = _proxy.GetPersonalLayers(actualToken.SerializedToken, VmsTimeout.Default);
      if (response.Result != Error.OK)
      {
        return new MethodResult<IEnumerable<GridLayerEntity>>(response.Result);
      }

      // Converts each returned VMS entity to a heavyweight entity and casts it to a grid layer
      // before the list is cached.
      var result = response.ReturnValue.Select<VMSEntity, GridLayerEntity>(entity => (GridLayerEntity)HeavyweightEntity.FromVMSEntity(entity, _entityAgent.GetParentEntityType)).ToList();
      _cachedLayers.Add(key, result);
      return new MethodResult<IEnumerable<GridLayerEntity>>(Error.OK, result);
    }

    public Error SetPersonalLayer(GridLayerEntity personalLayer, IToken userToken = null)
    {
      var actualToken = userToken ?? _getToken();
      var key = new Tuple<long, string>(actualToken.Payload.UserId, actualToken.Payload.UserName);

      // Works on a copy so the caller's layer is not changed; the copy is stamped as a personal
      // layer with a new ID from the entity agent and this installation's ID.
      var copy = personalLayer.CreateCopy();

      copy.Type = EntityType.PersonalLayer;
      copy.ID = _entityAgent.NextId;
      copy.InstallationID = _entityAgent.InstallationID;

      var layers = GetPersonalLayers(actualToken);
      // A company-object-not-found result is treated as an empty list, so a user's first layer can
      // still be saved.
      if (layers.Result != Error.OK && layers.Result.Code != Errors.ERRORCODE_COMPANY_OBJECT_NOT_FOUND)
      {
        return layers.Result;
      }

      List<GridLayerEntity> newLayers = layers.ReturnValue == null ? new List<GridLayerEntity>() : layers.ReturnValue.ToList();

      var existingLayer = newLayers.FirstOrDefault(g => string.Equals(g.Name, copy.Name));

      // A layer with the same name is replaced: its ID is reused for the copy and the old entry is
      // dropped from the new list. Example: saving "Night" over an existing "Night" with ID 12
      // sends ID 12.
      if (existingLayer != null)
      {
        newLayers.Remove(existingLayer);
        copy.ID = existingLayer.ID;
      }

      var result = _proxy.SetPersonalLayer(actualToken.SerializedToken, copy.ToVMSEntity(), VmsTimeout.Default);

      // The cache is replaced only after the service accepts the save; on failure the cached list
      // stays as it was.
      if (result == Error.OK)
      {
        newLayers.Add(copy);
        _cachedLayers[key] = newLayers;
      }

      return result;
    }

    public Error DeletePersonalLayer(GridLayerEntity personalLayer, IToken userToken = null)
    {
      var actualToken = userToken ?? _getToken();
      var key = new Tuple<long, string>(actualToken.Payload.UserId, actualToken.Payload.UserName);

      var layers = GetPersonalLayers(actualToken);
      if (layers.Result != Error.OK)
        return layers.Result;

      // Matches with Equals against the caller's layer; when nothing matches, Error.Unknown is
      // returned without calling the proxy.
      var layerToDelete = layers.ReturnValue.FirstOrDefault(x => Equals(x, personalLayer));

      if (layerToDelete == null)
        return Error.Unknown;

      var result = _proxy.DeletePersonalLayer(actualToken.SerializedToken, layerToDelete.ID, VmsTimeout.Default);

      if (result != Error.OK)
        return result;

      // Removes by ID from the cached list after the service confirms the delete.
      if (_cachedLayers.TryGetValue(key, out var layer))
      {
        layer.RemoveAll(x => x.ID == layerToDelete.ID);
      }

      return result;
    }


    public Error SwitchToNewProxy(ICoreServiceProxy proxy)
    {
      _cachedLayers.Clear();
      _proxy = proxy;
      return Error.OK;
    }

    public void OnHeavyweightEventReceived(HeavyweightEvent evt)
    {
      // Clears the cached layers of every user, not only the user the event concerns.
      if ((long) evt.Type == 196)
      {
        _cachedLayers.Clear();
      }
    }
  }
}
