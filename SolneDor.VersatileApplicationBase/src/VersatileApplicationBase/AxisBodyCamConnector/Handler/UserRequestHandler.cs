/*
 * Applies user add, update and delete requests from the body cam to the connector entity's user
 * list, and saves the entity only when something changed. An active flag of true adds the user or
 * updates its name and additional data; false deletes the user. A request on the bare Users path
 * does nothing. The Boolean results of the private helpers tell HandleRequest whether a save
 * through the entity agent is needed.
 */
using System;
using System.Net.Http;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler;

/// <summary>
/// This Request Handler handles all requests about adding, updating and deleting users.
/// </summary>
public class UserRequestHandler : IRequestHandler
{
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(UserRequestHandler));
    private const string ACTIVE_TAG = "X-Object-Meta-Active";
    private const string NAME_TAG = "X-Object-Meta-Name";
    private const string USERID_TAG = "X-Object-Meta-Userid";
    private readonly IEntityAgent _entityAgent;
    private readonly RuntimeAxisBodyCamConnector _entity;
    public bool ValidateRequestToken => true;

    public UserRequestHandler(IEntityAgent entityAgent, RuntimeAxisBodyCamConnector entity)
    {
        _entityAgent = entityAgent;
        _entity = entity;    
    }
    
    public AxisHttpStatusCode HandleRequest(IHttpRequest request, IHttpResponse response)
    {
        // The path after "/v1.0/storage/" is split, so "/v1.0/storage/Users/{id}" gives ["Users",
        // "{id}"]. Any segments after the id are ignored.
        var requestPath = request.RawUrl.Substring("/v1.0/storage".Length + 1).Split('/');
        
        if (requestPath.Length == 1) // only "/v1.0/storage/Users" was requested
        {
            return AxisHttpStatusCode.CREATED; // We don't want to do anything if Users was requested
        }
        
        var id = requestPath[1];
        var name = request.Headers[NAME_TAG];
        var additionalData = request.Headers[USERID_TAG];
        bool isActive;
        try
        {
            // bool.Parse accepts only "true" or "false", ignoring case and surrounding whitespace.
            // A missing header (null) or any other text yields BAD_REQUEST.
            isActive = bool.Parse(request.Headers[ACTIVE_TAG]);
        }
        catch (System.Exception)
        {
            return AxisHttpStatusCode.BAD_REQUEST;
        }
        
        // The entity is saved only when HandleUser reports a change. A save error yields
        // INTERNAL_SERVER_ERROR, but the in-memory change has already been applied.
        if (HandleUser(id, name, additionalData, isActive))
        {
            var error = _entityAgent.SetEntity(_entity);
            if (error != Error.OK)
            {
                Log.Error(nameof(HandleRequest), $"Cannot update Entity {_entity.ID}, error={error}");
                return AxisHttpStatusCode.INTERNAL_SERVER_ERROR;
            }
        }
        
        // Set only on the success paths; the early returns above leave SendChunked unchanged.
        response.SendChunked = false;

        // POST answers ACCEPTED and PUT answers CREATED; CanHandleRequest admits only these two
        // methods.
        if (request.HttpMethod == HttpMethod.Post.Method)
        {
            return AxisHttpStatusCode.ACCEPTED;
        }
        
        return AxisHttpStatusCode.CREATED;
    }

    /// <summary>
    /// Returns true when the user list changed and must be saved.
    /// </summary>
    private bool HandleUser(string uniqueId, string name, string additionalData, bool isActive)
    {
        if (isActive)
        {
            return _entity.ExistsUserId(uniqueId)
                ? UpdateUser(uniqueId, name, additionalData)
                : AddUser(uniqueId, name, additionalData);
        }

        return DeleteUser(uniqueId);
    }

    private bool AddUser(string uniqueId, string name, string additionalData)
    {
        // Always reports a change; HandleUser has just found that the id does not exist.
        _entity.UserNameMapping.Add(new AxisBodyCamUserMetadata
        {
            Id = uniqueId,
            Name = name,
            AdditionalData = additionalData
        });
        
        Log.Info(nameof(AddUser), "Add AXIS BodyWornCamera User " + name + " (" + uniqueId + ")");
        return true;
    }

    private bool UpdateUser(string uniqueId, string name, string additionalData)
    {
        var userMetaData = _entity.GetUserMetadata(uniqueId);

        // When the name and additional data are both unchanged, it returns false, so nothing is
        // saved.
        if (userMetaData.Name == name && userMetaData.AdditionalData == additionalData)
        {
            return false;
        }
        
        Log.Info(nameof(UpdateUser), "Update AXIS BodyWornCamera User " + userMetaData.Name + " (" + uniqueId + ")");
        
        userMetaData.Name = name;
        userMetaData.AdditionalData = additionalData;
        return true;
    }

    private bool DeleteUser(string uniqueId)
    {
        var userMetaData = _entity.GetUserMetadata(uniqueId);
        
        // Deleting an unknown id is not an error; it returns false, so nothing is saved.
        if (userMetaData == null)
        {
            return false;
        }
        
        Log.Info(nameof(DeleteUser), "Delete AXIS BodyWornCamera User " + userMetaData.Name + " (" + uniqueId + ")");
        _entity.DeleteUserMetadata(uniqueId);
        return true;
    }

    public bool CanHandleRequest(IHttpRequest request)
    {
        // The prefix match is ordinal and case-sensitive, and it also accepts paths such as
        // "/v1.0/storage/UsersX", which then take the one-segment branch and answer CREATED.
        return (request.HttpMethod == HttpMethod.Post.Method || request.HttpMethod == HttpMethod.Put.Method) 
               && request.RawUrl.StartsWith("/v1.0/storage/Users", StringComparison.Ordinal);
    }
}
