/*
 * Answers who the current user is and what rights and profile they have. It prefers the token when
 * one is set and otherwise falls back to the authorization agent. Setting Token moves the refresh
 * registration from the old token to the new one; refreshes then swap the token in place, and
 * invalid-token notices are forwarded to TokenInvalid. The constructor subscribes to heavyweight
 * events and Dispose unsubscribes, raising EntityRestrictingChanged when such an event arrives.
 */
using System;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
    public class UserInformationProvider : IUserInformationProvider, IDisposable, IRefreshToken
    {
        private readonly IAuthorizationAgent _authorizationAgent;
        private readonly IEntityAgent _entityAgent;
        private readonly ITokenAgent _tokenAgent;
        private IToken _token;
        private readonly IEventAgent _eventAgent;

        public int VideoClassification { get; set; } = -1;
        public bool UseAlternateVideoClassification { get; set; } = false;
        public event Action EntityRestrictingChanged; 
        public Action TokenInvalid { get; set; }

        /// <inheritdoc/>
        public IToken Token
        {
            get => _token;
            set
            {
                // The old token is deregistered before the new one is registered. On the first set
                // the old value is null. Without a token agent both calls are skipped and only the
                // field changes.
                _tokenAgent?.DeregisterForTokenRefresh(_token, this);
                _tokenAgent?.RegisterForTokenRefresh(value, this);
                _token = value;
            }
        }

        public UserInformationProvider(IAuthorizationAgent authorizationAgent, IEntityAgent entityAgent,
                                       IEventAgent eventAgent, ITokenAgent tokenAgent)
        {
            _authorizationAgent = authorizationAgent;
            _entityAgent = entityAgent;
            _tokenAgent = tokenAgent;
            _eventAgent = eventAgent;
            // The event agent holds a reference to this handler until Dispose removes it.
            _eventAgent.HeavyweightEventReceived += OnHeavyweightEventReceived;
        }

        private void OnHeavyweightEventReceived(HeavyweightEvent heavyweightEvent)
        {
            if (heavyweightEvent is HeavyweightEvents.EntityRestrictingChanged)
            {
                EntityRestrictingChanged?.Invoke();
            }
        }

        public UserInformation GetUserInformation()
        {
            if (Token != null)
            {
                // A token user ID of 1003 is reported as user 1001 with "ActiveDirectory" and the
                // token's user name. Any other ID is passed through with its name.
                if (Token.Payload.UserId == 1003)
                {
                    return new UserInformation(1001, "ActiveDirectory", Token.Payload.UserName);
                }
                return new UserInformation(Token.Payload.UserId, Token.Payload.UserName);
            }

            // Without a token, Windows Active Directory users are described by the agent's current
            // user ID and Active Directory name.
            if (_authorizationAgent.IsCurrentUserWindowsAdUser)
            {
                return new UserInformation(_authorizationAgent.CurrentUserID, "ActiveDirectory", _authorizationAgent.CurrentUserActiveDirectoryName);
            }

            // Token is always null at this point, so the lookup uses CurrentUserID.
            var user = _authorizationAgent.GetUser(Token?.Payload.UserId ?? _authorizationAgent.CurrentUserID);
            // An unknown user still yields a result, with the current ID and the name "[Unknown]",
            // never null.
            if (user == null)
            {
                return new UserInformation(_authorizationAgent.CurrentUserID, "[Unknown]");
            }
            else
            {
                return new UserInformation(user.ID, user.Name);
            }
        }

        /// <inheritdoc/>
        public bool CheckUserRights(long entityId, RightType type)
        {
            // With a token, the authorization agent checks the token against the entity. Without
            // one, the lightweight entity's own right check for the current user decides.
            return (Token != null) ?
                _authorizationAgent.IsUserAuthorizedForAny(Token, entityId, type) :
                _entityAgent.GetLightweightEntity(entityId).CurrentUserHasRight(type);
        }

        public Profile GetUserProfile()
        {
            // With a token, the profile is chosen from that user's valid profiles. Without one, it
            // comes from the installation matching the agent's InstallationID and is null if that
            // installation or its event agent is missing.
            if (Token != null)
            {
                return GetUserProfile(Token.Payload.UserId, Token);
            }

            var installationFacade =
                InstallationManager.GetInstance().GetInstallation(_authorizationAgent.InstallationID);
            return installationFacade?.EventAgent?.GetCurrentUserProfile();
        }

        private Profile GetUserProfile(long userId, IToken token = null)
        {
            // Returns null on error or when there are no valid profiles. The current profile is
            // kept if its ID is among the valid ones; otherwise the first valid profile is used.
            // For example, with valid IDs [7, 9], current 9 gives 9 and current 4 gives 7.
            var currentProfile = _eventAgent.GetCurrentUserProfile();
            var result = _authorizationAgent.GetAllValidProfilesForUser(userId, token);
            if (result.Result != Error.OK || result.ReturnValue.Count <= 0)
            {
                return null;
            }

            if (currentProfile == null)
            {
                return result.ReturnValue[0];
            }

            if (!result.ReturnValue.Any(x => x.ID == currentProfile.ID))
            {
                return result.ReturnValue[0];
            }
            return currentProfile;
        }

        public void Dispose()
        {
            // Undoes the refresh registration from the Token setter and the event subscription
            // from the constructor.
            _tokenAgent?.DeregisterForTokenRefresh(_token, this);
            _eventAgent.HeavyweightEventReceived -= OnHeavyweightEventReceived;
        }

        public void OnTokenRefreshed(IToken newToken)
        {
            // Writes the field directly rather than through the setter, so the refresh
            // registration is left as it is.
            _token = newToken;
        }

        public void OnInvalidToken()
        {
            // Does nothing when no TokenInvalid handler is set.
            this.TokenInvalid?.Invoke();
        }
    }
}
