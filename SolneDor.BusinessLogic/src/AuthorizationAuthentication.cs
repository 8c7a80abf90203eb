using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Runtime.InteropServices;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
	public enum AuthenticationMethod {
		WINDOWS_CURRENT_USER,
		WINDOWS_WITH_SPECIFIED_USER,
		BASIC,
		// The names the client's login uses for the same methods.
		Legacy = BASIC,
		WindowsLogin = WINDOWS_CURRENT_USER,
		WindowsAD = WINDOWS_WITH_SPECIFIED_USER,
		AuthenticationMethodCT3 = BASIC,
		AuthenticationMethodCT5 = WINDOWS_WITH_SPECIFIED_USER,
		AuthenticationMethodUnknownOrAuto = WINDOWS_CURRENT_USER
	}

	/// <summary>
	/// The current user's identity, token, groups and rights for one installation, plus user and
	/// group lookups.
	/// </summary>
	public interface IAuthorizationAgent : IDisposable, IServiceAgent
	{
		Guid InstallationID { get; }
		string CurrentUserActiveDirectoryName { get; }
		string CurrentUserActiveDirectoryDomain { get; }

		long CurrentUserID { get; }
		IToken CurrentUserToken { get; }

		List<long> GroupIDsOfCurrentUser { get; }
		bool CurrentUserIsAdmin { get; }
		bool IsService { get; set; }

		bool IsCurrentUserWindowsAdUser { get; }
		Action<Guid> AuthorizationChanged { get; set; }

		/// <summary>
		/// The object returned here is passed back as the state argument of
		/// OnHeavyweightEventReceived, so the two calls belong together as a pair.
		/// </summary>
		object PreviewHeavyweightEventReceived(HeavyweightEvent heavyEvent);
		void OnHeavyweightEventReceived(HeavyweightEvent heavyEvent, object state);

		Error SetCurrentUser(long id);
		/// <summary>
		/// When no domain is given, the default is an empty string.
		/// </summary>
		Error SetCurrentUserWithActiveDirectory(string userName, string domainName = "");

		/// <summary>
		/// Tested if there is a user with the given name and, if so, if the given password is valid
		/// </summary>
		/// <param name="userName">The user name</param>
		/// <param name="userPassword">The user password</param>
		MethodResult<Tuple<long, byte[]>> IsAuthenticatedWithHashedPass(string userName, string userPassword, string userPassword2, VmsTimeout timeOut);
		/// <summary>
		/// Returns the token for a user as raw bytes.
		/// </summary>
		MethodResult<byte[]> GetTokenForUser(long userId, VmsTimeout timeOut);

		/// <summary>
		/// Takes already hashed passwords and a token; updateUserEntity decides whether the user
		/// entity is updated too.
		/// </summary>
		Error SetPasswordWithHashedPass(long userID, string hashedPassword, string hashedPassword2, bool updateUserEntity, byte[] token, VmsTimeout timeout);
		MethodResult<String> GetUserName(long id);
		User GetUser(long id);
		Group GetGroup(long id);

		/// <summary>
		/// True if the user holds at least one of the given right types for the entity.
		/// </summary>
		bool IsUserAuthorizedForAny(long userID, long entityID, params RightType[] types);
		bool IsUserAuthorizedForAny(IToken token, long entityID, params RightType[] types);
		/// <summary>
		/// Overload with no entity: it checks the listed right types for the user alone.
		/// </summary>
		bool IsUserAuthorizedForAny(long userID, List<RightType> rightsToCheck);

		List<User> GetAllUsers();
		List<Group> GetAllGroups();

		List<Group> GetAllValidGroups();

		List<Right> GetAllValidRightsForCurrentUser();
		List<RightType> GetAllValidRightTypesForCurrentUser();
		bool HasCurrentUserAnyConfigurationRights();
		/// <summary>
		/// Profiles are read for a user ID and a token; the result may carry an Error instead.
		/// </summary>
		MethodResult<List<Profile>> GetAllValidProfilesForUser(long userID, IToken token);

		bool IsTimeRangeValid(long timeRangeID);

		RestrictedEntity GetRestrictedEntity(IToken token, long entityId);

		List<Group> GetGroupsOfUser(long userID);

		string GetCurrentUserName();

		long GetArchiveRestriction(IToken token);

		long GetCurrentUserArchiveRestriction();

		/// <summary>
		/// Whether the current user's export passwords must be secure (the user's or one of its groups' setting).
		/// </summary>
		bool CurrentUserUseSecureExportPassword();
	}
}
