using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace SolneDor.GatewayService {

    /// <summary>
    /// Represents a session of a user.
    /// </summary>
    public class SessionContext : IRefreshToken {
        #region Fields

        /// <summary>
        /// This timer is replaced in StartSession, so handlers attached to this first instance
        /// never fire.
        /// </summary>
        private Timer _sessionTimer = new Timer();

        /// <summary>
        /// Used session id
        /// </summary>
        public string SessionID;

        /// <summary>
        /// IDs of all log-able cameras for this session.
        /// </summary>
        public List<long> ArchiveCameraID = new List<long>();
        /// <summary>
        /// IDs of all viewable cameras for this session.
        /// </summary>
        public List<long> LiveCameraID = new List<long>();

        /// <summary>
        /// Time of session startup.
        /// </summary>
        public DateTime SessionStartTime;

        /// <summary>
        /// Time of last action in this session.
        /// </summary>
        public DateTime SessionLastSeen;

        /// <summary>
        /// <see cref="User"/> Entity of this session.
        /// </summary>
        public User UserEntity;

        /// <summary>
        /// <see cref="Profile"/> Entity of this session.
        /// </summary>
        public Profile UserProfile;

        /// <summary>
        /// An List of <see cref="Group"/>Entities of this session.
        /// </summary>
        public List<Group> GroupEntities;

        /// <summary>
        /// Timeout for the session.
        /// </summary>
        public double SessionTimeout = TimeSpan.FromMinutes(30).TotalMilliseconds; // default timeout 30 minutes.

        /// <summary>
        /// IP-Address of the client.
        /// </summary>
        public string IpAddress;

        /// <summary>
        /// User's <see cref="System.Globalization.CultureInfo"/>
        /// </summary>
        public System.Globalization.CultureInfo Culture;

        /// <summary>
        /// Client type of this session (Control | Syslog | ...)
        /// </summary>
        public CLIENTTYPE Type;

        readonly ITokenAgent _tokenAgent;
        #endregion Fields

        /// <summary>
        /// Return the user's ID
        /// </summary>
        /// <returns>The user id</returns>
        public long GetUserID() {
            // When there is no User entity, the ID comes from the token; if both are null this
            // throws.
            return this.UserEntity?.ID ?? this.Token.Payload.UserId;
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <returns>The user name.</returns>
        public string GetUserName() {
            if (this.UserEntity != null) {
                return this.UserEntity.Name;
            }
            // Token-based sessions without a User entity take the name from the token payload.
            return this.Token.Payload.UserName;
        }

        /// <summary>
        /// This function computes the maximum time a user (especially user in remote mode) is allowed to go back in archive time.
        /// It is determined by taking the minimum of all archive restrictions over the user's own archive and all the groups he's part of.
        /// A value of 0 means it is not restricted.
        /// A value of -x means it is restricted, x minutes in the past.
        /// </summary>
        /// <returns>The number of minutes the user archive time may go into the past. 0 means, it is unrestricted.</returns>
        public long GetRestrictedArchiveTime()
        {
            // MaxValue acts as the neutral start for Min; if there is neither a user nor any
            // group, MaxValue is returned.
            var minRestrictionAsUser = long.MaxValue;

            if (this.UserEntity != null)
            {
                minRestrictionAsUser = this.UserEntity.RestrictArchiveTime;
            }

            if ((GroupEntities != null) && GroupEntities.Any())
            {
                // The smallest value over the user and all groups wins. Because 0 is unrestricted
                // and negative values restrict, one unrestricted entry can outrank positive ones
                // but not negative ones. Example: user 0, groups -60 and -30 gives -60.
                return Math.Min(minRestrictionAsUser, GroupEntities.Min(g => g.RestrictArchiveTime));
            }

            return minRestrictionAsUser;
        }

        /// <summary>
        /// Changes the language to the given one, if it is supported.
        /// </summary>
        /// <param name="language">Language string</param>
        /// <returns>True, if the language is changed</returns>
        public bool SetNewLanguage(string language) {
            bool result = false;
            try {
                // The culture is created once only to validate the string; an invalid name throws
                // and is caught below.
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(language);
                if (Base.LocalizationHelper.IsValidCulture(ci)) {
                    this.Culture = new System.Globalization.CultureInfo(language);
                    result = true;
                } else {
                    // The culture is not supported: use en-us
                    this.Culture = new System.Globalization.CultureInfo("en-us");
                }
            } catch (Exception) {
                // Wrong culture string: en-us is used.
                this.Culture = new System.Globalization.CultureInfo("en-us");
            }
            // The return value is false both for an unsupported language and for a malformed one,
            // although Culture is always set.
            return result;
        }

        /// <summary>
        /// Creates a new Session for a logged on user.
        /// </summary>
        /// <param name="sessionID">The session's id.</param>
        /// <param name="userEntity">The <see cref="User"/> which was logged on.</param>
        /// <param name="userProfile">The user's <see cref="Profile"/>.</param>
        /// <param name="ip">IP-Address of the client.</param>
        /// <param name="timeout">Timeout of the session.</param>
        /// <param name="language">Client's language.</param>
        /// <param name="authAgent">The <see cref="IAuthorizationAgent"/> of the actual installation.</param>
        /// <param name="tokenAgent">The <see cref="ITokenAgent"/> used for token refresh.</param>
        public SessionContext(string sessionID, User userEntity, Profile userProfile, string ip,
                              double timeout, string language, IAuthorizationAgent authAgent, ITokenAgent tokenAgent) :
                              this(sessionID, ip, timeout, language) {
            this.UserEntity = userEntity;
            this.UserProfile = userProfile;
            if (authAgent != null) {
                // Groups are looked up by GetUserID, so UserEntity must be set before this line.
                this.GroupEntities = authAgent.GetGroupsOfUser(this.GetUserID());
            }
            if (tokenAgent != null) {
                this._tokenAgent = tokenAgent;
            }
        }

        /// <summary>
        /// Creates a new Session based on an already available JWT token.
        /// Use this for external authentication only - Classic Kerberos SSO is needed to generate a JWT token
        /// to be passed in here.
        /// </summary>
        /// <param name="token">The <see cref="IToken"/> to base the session on.</param>
        /// <param name="sessionID">The session's id.</param>
        /// <param name="ip">IP-Address of the client.</param>
        /// <param name="timeout">Timeout of the session.</param>
        /// <param name="language">Client's language.</param>
        /// <param name="installationFacade">The <see cref="IInstallationFacade"/> of the actual installation.</param>
        public SessionContext(IToken token, string sessionID, string ip, double timeout, string language, IInstallationFacade installationFacade)
            : this(sessionID, ip, timeout, language)
        {
            this.Token = token;
            this._tokenAgent = installationFacade.TokenAgent;

            // This user ID takes its groups from the token's directory group IDs instead of from a
            // user record.
            if (token.Payload.UserId == 1003L)
            {
                // Group IDs that cannot be resolved are dropped.
                this.GroupEntities = token.Payload.ActiveDirectoryGroupIds.Select(id => installationFacade.AuthAgent.GetGroup(id)).Where(g => g != null).ToList();

                // The profile comes from the first resolved group, so this throws if none resolve.
                this.UserProfile = installationFacade.EntityAgent
                    .GetHeavyweightEntityByID<Profile>(this.GroupEntities.First().ProfileID).ReturnValue;
            }
            else
            {
                // A user that is not found leaves UserEntity null, and the next statement then
                // throws.
                this.UserEntity = installationFacade.AuthAgent.GetUser(token.Payload.UserId);

                this.UserProfile = installationFacade.EntityAgent
                    .GetHeavyweightEntityByID<Profile>(this.UserEntity.ProfileID).ReturnValue;

                this.GroupEntities = installationFacade.AuthAgent.GetGroupsOfUser(token.Payload.UserId);
            }
        }

        /// <summary>
        /// Common constructor for all <see cref="SessionContext"/> constructors
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="ip"></param>
        /// <param name="timeout"></param>
        /// <param name="language"></param>
        private SessionContext(string sessionID, string ip, double timeout,string language) {
            this.SessionID = sessionID;

            // Test if the language given is available in .net.
            try {
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(language);
                this.Culture = Base.LocalizationHelper.IsValidCulture(ci) ? new System.Globalization.CultureInfo(language) : new System.Globalization.CultureInfo("en-us");
            } catch (Exception) {
                // Wrong culture string: en-us is used.
                this.Culture = new System.Globalization.CultureInfo("en-us");
            }

            this.IpAddress = ip;

            //Mobile client timeout
            if (this.Type == CLIENTTYPE.MobileClient) {
                // Timeout is in seconds here: 300 seconds, which becomes 300000 ms below.
                timeout = TimeSpan.FromMinutes(5).TotalSeconds;// 5 minutes max idle time.
            }

            // Add session timeout
            if (timeout < 0) {
                // A negative timeout means the longest interval the timer supports, about 24.8
                // days.
                this.SessionTimeout = Int32.MaxValue;
            } else if (timeout * 1000 < Int32.MaxValue) {
                // The value is converted from seconds to ms; for example, 600 becomes 600000.
                // Values that would reach int.MaxValue keep the 30-minute default.
                this.SessionTimeout = timeout * 1000;
            }
        }

        #region Static Members and Consts

        /// <summary>
        /// Event if a session timeout occured.
        /// </summary>
        /// <param name="context">The timeouted session</param>
        public delegate void SessionTimeoutHandler(SessionContext context);
        
        /// <summary>
        /// Event if a session timeout occured.
        /// </summary>
        public event SessionTimeoutHandler OnSessionTimeout;

        /// <summary>
        /// A shared session with a fixed user and a timeout of 0; the 0 is converted to 0 ms, so it
        /// is not the 30-minute default.
        /// </summary>
        public static readonly SessionContext DigestSession = new SessionContext("digest",
                                                                                 new User { ID = 1010L },
                                                                                 new Profile(true), "dummy", 0, "", null, null);
        #endregion
        #region Actions

        /// <summary>
        /// Begin the session: Set timer start etc.
        /// </summary>
        public void StartSession() {
            // The refresh is registered before the timer is set up, and this does nothing when
            // there is no token agent.
            this.RegisterForTokenRefresh();
            if (this._sessionTimer != null) {
                //Mobile client timeout
                if (this.Type == CLIENTTYPE.MobileClient) {
                    this.SessionTimeout = TimeSpan.FromMinutes(5).TotalMilliseconds;// 5 minutes max idle time.
                }
                // (Re)create the timer on session start
                this._sessionTimer = new Timer();
                // System.Timers.Timer rejects an interval of 0 or less, so StartSession throws if
                // SessionTimeout is 0.
                this._sessionTimer.Interval = this.SessionTimeout;
                this._sessionTimer.Elapsed += new ElapsedEventHandler(this.SessionTimer_Elapsed);

                // The timer fires only once; RefreshSession restarts it after each action.
                this._sessionTimer.AutoReset = false; // No AutoReset
                this._sessionTimer.Enabled = true;
                this._sessionTimer.Start();
                this.SessionStartTime = DateTime.Now; // Set the first time.
                this.SessionLastSeen = DateTime.Now;
            }
        }

        /// <summary>
        /// Interrupts the session: Deactivate the timer.
        /// </summary>
        public void StopSession()
        {
            this.DeregisterForTokenRefresh();
            if (this._sessionTimer != null) {
                // The timer is stopped but kept, so a later RefreshSession can restart it.
                this._sessionTimer.Stop(); //Do not delete (e.g Impersonation Client is leaved)
            }
        }

        /// <summary>
        /// Resets the session timer.
        /// </summary>
        public void RefreshSession() {
            if (this._sessionTimer != null) {
                // Stopping before setting the interval and starting again restarts the full
                // timeout from this moment.
                this._sessionTimer.Stop();
                this._sessionTimer.Interval = this.SessionTimeout;
                this._sessionTimer.Start();
            }
            this.SessionLastSeen = DateTime.Now;
        }
        #endregion

        #region EventHandler

        // Session timer ellapsed, raise OnSessionTimeout event
        private void SessionTimer_Elapsed(object sender, ElapsedEventArgs e) {
            if (this.OnSessionTimeout != null) {
                // This runs on a thread-pool thread, not on the caller's thread.
                this.OnSessionTimeout(this);
            }
            // The timer is not discarded here; a new timer is created on start of session.
        }
        #endregion

        #region JWT Tokens
        public IToken Token { get; internal set; }
        public Action<SessionContext> SessionTokenInvalid { get; set; }

        public void RegisterForTokenRefresh() {
            // Does nothing when no token agent was supplied.
            this._tokenAgent?.RegisterForTokenRefresh(this.Token, this);
        }

        public void DeregisterForTokenRefresh() {
            this._tokenAgent?.DeregisterForTokenRefresh(this.Token, this);
        }

        public void OnTokenRefreshed(IToken newToken) {
            // Replaces the token that GetUserID and GetUserName fall back to.
            this.Token = newToken;
        }

        public void OnInvalidToken() {
            // A listener must be attached for an invalid token to have any effect.
            this.SessionTokenInvalid?.Invoke(this);
        }
        #endregion JWT Tokens

    }
}
