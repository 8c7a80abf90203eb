using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler;

/// <summary>
/// The names that a stored recording's metadata carries for the camera user who recorded it, from the users the camera
/// registered (Users route): the user id as user name, the name as display name; an unknown user keeps his id for both.
/// </summary>
public class NameProvider
{
    private readonly RuntimeAxisBodyCamConnector _entity;

    public NameProvider(RuntimeAxisBodyCamConnector entity)
    {
        _entity = entity;
    }

    public string GetUserName(string uniqueId)
    {
        var user = _entity.GetUserMetadata(uniqueId);
        return string.IsNullOrEmpty(user?.AdditionalData) ? uniqueId : user.AdditionalData;
    }

    public string GetDisplayName(string uniqueId)
    {
        var user = _entity.GetUserMetadata(uniqueId);
        return string.IsNullOrEmpty(user?.Name) ? uniqueId : user.Name;
    }
}
