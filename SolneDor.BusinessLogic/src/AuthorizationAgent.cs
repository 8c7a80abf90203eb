#region Using Directives
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Net.Sockets;

#endregion

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// interface for authorization
    /// </summary>
    public interface AuthorizationAgent
    {
        // Property

        /// <summary>
        /// The installation id of this agent.
        /// </summary>
        Guid InstallationID { get; }

        /// <summary>
        /// Current AD User Name
        /// </summary>
        string CurrentUserActiveDirectoryName { get; }

        /// <summary>
        /// current active user id
        /// used at login time only for cheking the right mode for local plugins
        /// </summary>
        long CurrentUserID { get; }

        /// <summary>
        /// Gets all Group-IDs the current user is associated to (new 6.0 permission system)
        /// </summary>
        List<long> GroupIDsOfCurrentUser { get; }
        
        /// <summary>
        /// Right types of this installation.
        /// One for public usage.
        /// </summary>
        List<RightType> AllRightTypes { get; }

        /// <summary>
        /// True when the current user has administrator rights.
        /// </summary>
        bool CurrentUserIsAdmin { get; }

        /// <summary>
        /// If true, this is the service.
        /// </summary>
        bool IsService { get; }

        // Events

        /// <summary>
        /// processing connection established
        /// </summary>
        event Action<Guid, ConnectionState> ConnectionStateChanged;

        /// <summary>
        /// processing right changed
        /// </summary>
        event Action<Guid> AuthorizationChanged;

        // Methods
        Error Init(CoreServiceProxy proxy, IEntityAgent agent);

        /// <summary>
        /// ! VMS 6.1 - Currently just used for offline context !
        /// 
        /// Will handle the given heavyEvent but only if it is a Group/User/Right event.
        /// Is there a need to handle more we have to extend this.
        /// 
        /// Will be used by the Eventmanager when a Heavyweightevent comes in and returns that state.
        /// 
        /// Will handle User-, Group- and Right-Events. Update the local cache and return the state.
        /// </summary>
        object PreviewHeavyweightEventReceived(HeavyweightEvent heavyEvent);

        /// <summary>
        /// Called before the eventmanager dispatches the event to its mediaagents in order to
        /// allow the AuthorizationService to handle user modifications on an early stage.
        /// The state is given by the PreviewHeavyweightEventReceived Method.
        /// </summary>
        void OnHeavyweightEventReceived(HeavyweightEvent heavyEvent, object state);

        /// <summary>
        /// Selects the user whose rights the later checks use.
        /// </summary>
        Error SetCurrentUser(long id);
        Error SetCurrentUserWithActiveDirectory(string userName);
        Error SetService();
        /// <summary>
        /// Checks a user name against hashed passwords and returns the user ID on success; the two
        /// password values are passed on together.
        /// </summary>
        MethodResult<long> IsAuthenticatedWithHashedPass(string userName, string userPassword, string userPassword2, VmsTimeout timeOut);
        MethodResult<long> IsAuthenticatedWithActiveDirectory(string userName, string password, string password2, VmsTimeout timeOut);
        /// <summary>
        /// Stores a new hashed password; when updateUserEntity is true the user entity is updated
        /// as well.
        /// </summary>
        Error SetPasswordWithHashedPass(long userID, string hashedPassword, string hashedPassword2, bool updateUserEntity,VmsTimeout timeout);
        MethodResult<string> GetUserName(long id);
        User GetUser(long id);
        Group GetGroup(long id);

        /// <summary>
        /// Checks the rights
        /// No error check! Error means false
        /// </summary>
        MethodResult<bool> IsUserAuthorizedForAny(long userID, long entityID, params RightType[] types);

        /// <summary>
        /// True when the current user holds at least one of the listed rights.
        /// </summary>
        bool IsCurrentUserAuthorizedForAny(List<RightType> rightsToCheck);
        bool IsUserAuthorizedForAny(long userID, List<RightType> rightsToCheck);

        List<User> GetAllUsers();
        List<Group> GetAllGroups();
        /// <summary>
        /// get groups which only contain user with valid timerange
        /// </summary>
        List<Group> GetAllValidGroups();
        /// <summary>
        /// gets teh list of valid rights for the currentuser 
        /// </summary>
        List<Right> GetAllValidRightsForCurrentUser();
        /// <summary>
        /// Moves the agent to another service connection, e.g. after a reconnect.
        /// </summary>
        Error SwitchToNewProxy(CoreServiceProxy proxy);
        // returns true if user is within his valid time range (currentTime is between starttime and stoptime of timeranging
        bool IsTimeRangeValid(long timeRangeID);
    }
}
