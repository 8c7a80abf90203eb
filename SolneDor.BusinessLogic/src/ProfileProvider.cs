/*
 * Resolves the profile that applies to a user: the user's own profile if it loads and is enabled,
 * otherwise the first enabled profile among the user's groups. Group membership comes from each
 * group's user list, except for user ID 1003, whose groups are taken from the Active Directory
 * group IDs in the token. Failures come back as ProfileNotFound or as the entity agent's error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic;

public class ProfileProvider
{
    private readonly IInstallationFacade _installationFacade;

    public ProfileProvider(IInstallationFacade installationFacade)
    {
        _installationFacade = installationFacade;
    }

    public MethodResult<Profile> GetUserProfile(long userID, IToken? token)
    {
        // Any error, not only a missing user, and a disabled own profile both fall back to the
        // group profiles.
        MethodResult<Profile> methodResult = GetUserProfile(userID);
        if (methodResult.Result != Error.OK || !methodResult.ReturnValue!.Enabled)
        {
            methodResult = GetCorrespondingGroupProfile(userID, token);
        }
        return methodResult;
    }

    private MethodResult<Profile> GetCorrespondingGroupProfile(long userID, IToken? token)
    {
        // Checked only on the fallback path, so user 1003 with an enabled own profile needs no
        // token.
        if (userID == 1003L && token == null)
        {
            throw new ArgumentNullException("token", $"When this method is called with EntityID.{nameof(EntityID.ActiveDirectoryUser)}, the token must not be null");
        }

        var allGroups = _installationFacade.AuthAgent.GetAllGroups();

        // Membership is resolved here, when ToArray runs the lazy filter.
        Group[] groupsOfUser = GetGroupsOfUser(userID, token, allGroups)
                .ToArray();
        if (!groupsOfUser.Any())
        {
	        return new MethodResult<Profile>(new Error(ErrorCode.ProfileNotFound));
        }
        // All group profiles are fetched in one request; a failure is returned as is.
        MethodResult<List<HeavyweightEntity>> heavyweightEntitiesByID = _installationFacade.EntityAgent.GetHeavyweightEntitiesByID(groupsOfUser.Select((Group g) => g.ProfileID).ToList());
        if (heavyweightEntitiesByID.Result != Error.OK)
        {
	        return new MethodResult<Profile>(heavyweightEntitiesByID.Result);
        }
        // Takes the first enabled one in the order returned, and Cast throws if an entity is not a
        // Profile. Example: groups whose profiles come back as [disabled, enabled] give the
        // second.
        Profile? profile = heavyweightEntitiesByID
                .ReturnValue!
                .Cast<Profile>()
                .FirstOrDefault((Profile g) => g.Enabled); // Find profile of a group that is enabled
        if (profile == null) // No enabled profile found
        {
	        return new MethodResult<Profile>(new Error(ErrorCode.ProfileNotFound));
        }

        return new MethodResult<Profile>(profile);
    }

    private static IEnumerable<Group> GetGroupsOfUser(long userID, IToken? token, IEnumerable<Group> allGroups)
    {
	    IEnumerable<Group> result;
	    if (userID != 1003L)
		{
			result = allGroups.Where((Group g) => g.Users.Contains(userID));
		}
		else
		{
			// The token is non-null here because the fallback checks it before this runs.
			result = allGroups.Where((Group g) => token!.Payload.ActiveDirectoryGroupIds.Contains(g.ID));
		}
	    return result;
    }

    private MethodResult<Profile> GetUserProfile(long userID)
    {
        var allUsers = _installationFacade.AuthAgent.GetAllUsers();
        User? user = allUsers.FirstOrDefault((User u) => u.ID == userID);
        if (user == null)
        {
            return new MethodResult<Profile>(new Error(ErrorCode.ProfileNotFound));
        }
        
        // Errors from the entity agent pass through unchanged; the enabled check is left to the
        // caller.
        return _installationFacade.EntityAgent.GetHeavyweightEntityByID<Profile>(user.ProfileID);
    }
}
