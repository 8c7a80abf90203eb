/*
 * Manages client sessions for the gateway service: logon, logoff, timeout, password and language
 * changes, pings, and a status log of connected sessions. A Connect overload authenticates the
 * caller, creates a SessionContext, and stores it in ClientSessions under a random session ID. It
 * also starts a background alarm reader for the session and announces a logon event. Disconnect
 * and the context's timeout event later take the session out of ClientSessions and release its
 * alarms, video streams, camera objects and recognition callbacks, each cleanup step isolated in
 * its own try block. _connectedClients is raised and lowered in step with these calls and is
 * checked against the license before any new session is created.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.VersatileApplicationBase.GatewayService;
using System.ServiceModel.Web;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.ImageResources;
using SolneDor.Export;
using SolneDor.Export.Interfaces;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Inherits GatewayServiceLogic and the agents used here (AuthAgent, EntityAgent, Installation,
    /// Log) from Handling, through the base constructor.
    /// </summary>
    internal class SessionHandling : Handling
    {
        /// <summary>
        /// Used when a session starts, as the source of the alarm-reading thread.
        /// </summary>
        private readonly AlarmHandling _alarmHandling;
        /// <summary>
        /// Used only during teardown, to drop archive and live camera objects held for a session
        /// ID.
        /// </summary>
        private readonly ICameraImageHandler _imageHandler;
        /// <summary>
        /// Used only during teardown, to delete the recognition and master data callbacks
        /// registered for a session ID.
        /// </summary>
        private readonly LPRHandling _lprHandling;

        /// <summary>
        /// Counts open MobileClient and Webclient sessions. Connect raises it, Disconnect and the
        /// timeout handler lower it, and CheckLicense compares it with the licensed number of
        /// concurrent users.
        /// </summary>
        private int _connectedClients;

        /// <summary>
        /// Maps each session ID (32 lowercase hex characters) to its context. Add and Remove are
        /// done under _clientSessionsHashTableLock, while the ContainsKey checks and the
        /// enumeration in LogConnectedSession run without it.
        /// </summary>
        public Dictionary<string, SessionContext> ClientSessions { get; private set; } = new Dictionary<string, SessionContext>();
        /// <summary>
        /// Guards Add and Remove on ClientSessions, because Connect, Disconnect and the timeout
        /// callback can run on different threads.
        /// </summary>
        private readonly object _clientSessionsHashTableLock = new object();

        public SessionHandling(IGatewayServiceLogic gatewayServiceLogic, AlarmHandling alarmHandling, ICameraImageHandler imageHandler, LPRHandling lprHandling)
            : base(gatewayServiceLogic)
        {
            _alarmHandling = alarmHandling;
            _imageHandler = imageHandler;
			_lprHandling = lprHandling;
        }

        //external
        public SessionLogon Connect(string userName, string password, int type)
        {
            // Uses the fixed timeout value 1800 and, through the next overload, the language "en".
            return Connect_Custom_Timeout(userName, password, type, 1800);
        }

        //external
        public SessionLogon Connect_Custom_Timeout(string userName, string password, int type, int timeout)
        {
			// Every Connect variant ends up in Connect_Custom_Timeout_Language, so logon rules
			// only need to change there.
			return Connect_Custom_Timeout_Language(userName, password, type, timeout, "en");
		}

		//external
		public SessionLogon Connect_Language(string userName, string password, int type, string language)
        {
            // Same default timeout as Connect, but with the caller's language.
            return Connect_Custom_Timeout_Language(userName, password, type, 1800, language);
        }

        //external
        public SessionLogon Connect_Custom_Timeout_Language(string userName, string password, int type, int timeout, string language)
        {
            // Stays empty when there is no WCF operation context or no remote endpoint property,
            // and that empty string is then stored in the session context.
            string ip = "";
            try
            {
                // Getting the caller address is best effort: any exception here is logged and the
                // logon goes on without an IP.
                var messageProperty = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                if (messageProperty != null)
                {
                    Log.Info(nameof(Connect_Custom_Timeout_Language), " Connection initiated from " + messageProperty.Address);
                    ip = messageProperty.Address;
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(Connect_Custom_Timeout_Language), "Exception occured: " + e.Message);
            }

            var logon = new SessionLogon();
            // Fails early with ConnectionFail while the backend services are unreachable, before
            // the license or credentials are checked.
            if (!GatewayServiceLogic.ConnectedToSolneDorServices)
            {
                logon.SetError(ErrorCode.ConnectionFail);
                return logon;
            }

            // The raw int is cast to CLIENTTYPE without range checking, so an unknown value
            // reaches CheckLicense, falls through its switch and is refused with NoLicense.
            if (!CheckLicense((CLIENTTYPE)type))
            {
                logon.SessionID = "";
                logon.SetError(ErrorCode.NoLicense);
                return logon;
            }

            try
            {
                // Starts as Unknown and is replaced by the auth result. After a successful auth it
                // can still be overwritten by the profile or password-expiry checks, and the last
                // check that fails sets the code the client sees.
                var error = Error.Unknown;
                var user = new User();
                Profile profile = null;
                string userNameDecoded = "";
                try
                {
					// Both credentials arrive Base64 encoded over UTF-8. Invalid Base64 throws
					// FormatException, which the catch below turns into UserAuthorisationFault.
					byte[] userNameByte = Convert.FromBase64String(userName);
					byte[] userPwdByte = Convert.FromBase64String(password);
					string pwd = System.Text.Encoding.UTF8.GetString(userPwdByte);
					userNameDecoded = System.Text.Encoding.UTF8.GetString(userNameByte);
                    // Authenticates with the plain password and the installation salt, waiting at
                    // most 5000 for the reply. result.ReturnValue.Item1 is used just below as the
                    // user's ID.
                    var result = AuthAgent.IsAuthorizedWithPlainPass(userNameDecoded, pwd, null, Installation.Salt, new VmsTimeout(5000));
                    error = result.Result;

                    if (error == Error.OK)
                    {
                        user = AuthAgent.GetUser(result.ReturnValue.Item1);
                        if (user != null)
                        {
                            //check if user has an enabled profile
                            var resultProfile = EntityAgent.GetHeavyweightEntityByID<Profile>(user.ProfileID, null);
                            // Falls back to a group profile when the user's own profile cannot be
                            // loaded or is disabled. Example: a user whose profile has
                            // Enabled=false, but who belongs to a group with an enabled profile,
                            // logs on with that group's profile.
                            if (resultProfile.Result != Error.OK || (resultProfile.Result == Error.OK && !resultProfile.ReturnValue.Enabled))
                            {
                                //take workaround and take the profile of the group
                                profile = GetCorrespondingGroupProfile(user.ID);

                                if (profile == null)
                                {
                                    error = new Error(ErrorCode.NoEnabledProfileAssigned);
                                }
                            }
                            else
                            {
                                profile = resultProfile.ReturnValue;
                            }

                            // Checked after the profile checks, so for a user with an expired
                            // password and no enabled profile the client gets PasswordExpired.
                            if (user.IsPasswordExpired())
                            {
                                error = new Error(ErrorCode.PasswordExpired);
                            }
                        }
                        else
                        {
                            error = new Error(ErrorCode.UserAuthorisationFault); 
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs the code held before the exception (Unknown if auth itself threw) and
                    // answers every exception in this block with the same generic authorisation
                    // fault.
                    Log.Info(nameof(Connect_Custom_Timeout_Language), " Error occured on trying to authenticate the user: " + userNameDecoded + " Error Code:" + error.Code + e.Message);
                    logon.SetError(ErrorCode.UserAuthorisationFault);
                    logon.SessionID = "";

                    return logon;
                }

                if (error == Error.OK)
                {
                    // 16 random bytes from a cryptographic generator. BitConverter gives "0A-FF-…"
                    // and removing the dashes and lowercasing yields "0aff…", a 32-character ID.
                    var randomBytes = new byte[16];
                    using (var rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(randomBytes);
                    }
                    string sessionID = BitConverter.ToString(randomBytes).Replace("-", "").ToLowerInvariant();

                    logon.SessionID = sessionID;

                    //set session to 5 min if client is in event view mode -> sesson has to be kept alive by the ping command
                    if (type == (int)CLIENTTYPE.EventViewer)
                    {
                        timeout = 300;
                    }

                    // Takes the auth and token agents so the context can manage its own lifetime
                    // and timeout.
                    var context = new SessionContext(sessionID, user, profile, ip, timeout, language, AuthAgent, Installation.TokenAgent)
                    {
                        Type = (CLIENTTYPE)type
                    };
                    // Passes the session culture so the result is returned in the requested
                    // language.
                    logon.SetError(error.Code, context.Culture);

                    // A clash of two random 128-bit IDs is not expected. If one occurs, the
                    // existing session is kept and this logon gets Unknown with an empty ID.
                    if (!ClientSessions.ContainsKey(sessionID))
                    {
                        lock (_clientSessionsHashTableLock)
                        {
                            ClientSessions.Add(sessionID, context);
                        }

                        // Started before the timeout handler is attached on the next lines.
                        context.StartSession();

                        Log.Info(nameof(Connect_Custom_Timeout_Language), " Session started for user: " + userNameDecoded + " with session ID: " + sessionID + " and language: " + language);
                        context.OnSessionTimeout += Context_OnSessionTimeout;

                        // Runs on a background thread so the logon reply is not held up and the
                        // thread does not keep the process alive. The context is passed as the
                        // thread start argument.
                        var t = new Thread(_alarmHandling.ReadTriggeredAlarms)
                        {
                            Name = "Background alarm image receiver",
                            IsBackground = true
                        };
                        t.Start(context);

                        // Only MobileClient and Webclient sessions change the license counter.
                        IncreaseClientType(context.Type);
                    }
                    else
                    {
                        logon.SetError(ErrorCode.Unknown, context.Culture);
                        logon.SessionID = "";
                        Log.Error(nameof(Connect_Custom_Timeout_Language), " Session with the same session ID already found in the active sessions. This should never happen!");
                    }

                    // Announced after the ClientSessions check, using the user ID and profile ID
                    // from the context and the caller IP.
                    var clientLoggedOn = new ClientLoggedOn(EntityAgent.NextId, Installation.EntityAgent.CoreServiceID, context.GetUserID(), DateTime.Now)
                    {
                        ProfileID = context.UserEntity.ProfileID,
                        IpAddress = context.IpAddress
                    };

                    Installation.EventAgent.Announce(clientLoggedOn);
                }
                else
                {
                    // Unknown user, missing salt and wrong password all become one
                    // UserAuthorisationFault, so the client cannot tell which of them applied. Any
                    // other code, such as PasswordExpired or NoEnabledProfileAssigned, is passed
                    // on as it is.
                    if ((int)error.Code == (int)Error.UserUnknown.Code || (int)error.Code == (int)Error.UserSaltMissing.Code || (int)error.Code == (int)Error.WrongPassword.Code)
                    {
                        logon.SetError(ErrorCode.UserAuthorisationFault);
                        Log.Info(nameof(Connect_Custom_Timeout_Language)," Error occured on trying to authenticate the user: " + userNameDecoded + ".");
                    }
                    else
                    {
                        // handover the original error code
                        logon.SetError(error.Code);
                    }

                    logon.SessionID = "";
                    return logon;
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(Connect_Custom_Timeout_Language), " Exception occured: " + e.Message);
            }

            try
            {
                // Reached after a successful logon or after the outer catch; the failed-auth
                // branch returns before it. Writes a snapshot of all sessions to the log.
                LogConnectedSession(null);
            }
            catch (Exception e)
            {
                Log.Error(nameof(Connect_Custom_Timeout_Language), " Exception occured: " + e.Message);
            }

            return logon;
        }

        /// <summary>
        /// Returns true only when every step up to the logoff announcement ran. The inner cleanups
        /// each catch their own exceptions, so a failure in one does not stop the rest.
        /// </summary>
        public bool Disconnect(SessionContext context)
        {
            bool result = false;
            try
            {
                // Stops the context's own session handling before any shared state is changed.
                context.StopSession();
                DecreaseClientType(context.Type);

                lock (_clientSessionsHashTableLock)
                {
                    ClientSessions.Remove(context.SessionID);
                }

                // Takes the shared alarm lock so that removing this session from each alarm's
                // informed list cannot race with alarm delivery code using the same lock.
                lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                {
                    foreach (AlarmObject alarm in GatewayServiceLogic.AlarmEvents.Values)
                    {
                        alarm.RemoveInformedSession(context.SessionID);
                    }
                }
                
                try
                {
                    Log.Info(nameof(Disconnect), " Closing active RTSP video streams for session " + context);
                    // Closes video streams still open for this session, keyed by session ID.
                    GatewayServiceLogic.Proxy.CloseRTSPHandlersForSessionID(context.SessionID);
                }
                catch (Exception e)
                {
                    Log.Error(nameof(Disconnect), " Exception occured: " + e.Message);
                }

                try
                {
                    Log.Info(nameof(Disconnect), " Closing active archive cameras for session " + context);
                    _imageHandler.RemoveArchiveObjectsOfSession(context.SessionID);
                    _imageHandler.RemoveArchiveJpegObjectsOfSession(context.SessionID);
                }
                catch (Exception e)
                {
                    Log.Error(nameof(Disconnect), " Exception occured: " + e.Message);
                }
                
                try
                {
                    Log.Info(nameof(Disconnect), " Closing active live cameras for session " + context);
                    _imageHandler.RemoveLiveJpegObjectsOfSession(context.SessionID);
                }
                catch (Exception e)
                {
                    Log.Error(nameof(Disconnect), " Exception occured: " + e.Message);
                }

                try
                {
	                Log.Info(nameof(Disconnect), " Deleting recognition events callbacks and master data changes callbacks for session " + context);
	                _lprHandling.CallbackManagerRecognition.DeleteCallback(context.SessionID);
	                _lprHandling.CallbackManagerMasterData.DeleteCallback(context.SessionID);
                }
                catch (Exception e)
                {
	                Log.Error(nameof(Disconnect), " Exception occured: " + e.Message);
                }

                // Logs the context itself, so the text depends on the context's string form and
                // not directly on SessionID.
                Log.Info(nameof(Disconnect), " Session with session ID: " + context + " closed.");

                result = true;
                var clientLoggedOff = new ClientLoggedOff(EntityAgent.NextId, 
                    Installation.EntityAgent.CoreServiceID, 
                    context.GetUserID(), 
                    DateTime.Now);

                Installation.EventAgent.Announce(clientLoggedOff);
            }
            catch (Exception e)
            {
                Log.Error(nameof(Disconnect), " Exception occured: " + e.Message);
            }

            // Runs whether or not the teardown above threw, so the log always shows the state
            // after a disconnect attempt.
            try
            {
                LogConnectedSession(null);
            }

            catch (Exception e)
            {
                Log.Error(nameof(Disconnect), " Exception occured: " + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Returns an ErrorObject whose code tells the result, and nothing is thrown to the caller.
        /// The steps run in a fixed order: validate input, re-check the old password, check the
        /// user's permission, check password strength, store the new password, then stamp the user
        /// entity.
        /// </summary>
        public ErrorObject Change_Password(SessionContext context, string oldPassword, string newPassword)
        {
            var ret = new ErrorObject();
            try
            {
                // Null or empty values are refused before decoding, because
                // Convert.FromBase64String would throw on null.
                if (oldPassword == null || oldPassword.Equals(string.Empty) || newPassword == null ||
                    newPassword.Equals(string.Empty))
                {
                    ret.SetError(ErrorCode.UserWrongPassword, context.Culture);
                    Log.Warn(nameof(Change_Password), " Password wasn't changed for session ID " + context.SessionID + ", because password is invalid.");
                    return ret;
                }

                // Both passwords are Base64 over UTF-8, like the logon credentials. Invalid Base64
                // ends up in the outer catch, leaving ret as it was constructed.
                string oldPass = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(oldPassword));
                string newPass = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(newPassword));

                // Re-authenticates with the old password so that an open session alone cannot
                // change the password. The result's ReturnValue.Item2 is needed later by
                // SetPasswordWithPlainPass.
                var result = AuthAgent.IsAuthorizedWithPlainPass(context.UserEntity.Name, oldPass, null, Installation.Salt, VmsTimeout.Default);
                var error = result.Result;

                if (error != Error.OK)
                {
                    ret.SetError(error.Code, context.Culture);
                    Log.Warn(nameof(Change_Password), " Password wasn't change for session ID " + context.SessionID + ", because old password is wrong.");
                    return ret;
                }

                // Permission is checked only after the old password is verified, so a wrong old
                // password is reported first.
                if (!context.UserEntity.AllowPasswordChange)
                {
                    error = Error.Unknown;
                    ret.SetError(error.Code, context.Culture);
                    Log.Warn(nameof(Change_Password), " Password wasn't change for session ID " + context.SessionID + ", because user is not allowed to change the password.");
                    return ret;
                }

                // Strength is enforced only for users flagged ForceSecurePassword, using
                // StringUtils.IsPasswordSecure.
                if (context.UserEntity.ForceSecurePassword && !StringUtils.IsPasswordSecure(newPass))
                {
                    error = Error.Unknown;
                    ret.SetError(error.Code, context.Culture);
                    Log.Warn(nameof(Change_Password), " Password wasn't change for session ID " + context.SessionID + ", because user requires a secure password but the new password is not secure.");
                    return ret;
                }

                // Stores the new password with the installation salt and the Item2 value from the
                // earlier auth result.
                error = AuthAgent.SetPasswordWithPlainPass(context.UserEntity.ID, newPass, null, Installation.Salt, true, result.ReturnValue.Item2, VmsTimeout.Default);
                if (error != Error.OK)
                {
                    ret.SetError(error.Code, context.Culture);
                    Log.Warn(nameof(Change_Password), " Password wasn't change for session ID " + context.SessionID + ", because of error " + error);
                    return ret;
                }

                // Sets the last-change timestamp on the cached user entity and then persists it.
                // If persisting fails, the new password is already stored but the stamp is not.
                context.UserEntity.LastPassChange = TimeConversion.NowAsLong;
                error = EntityAgent.SetEntity(context.UserEntity);
                if (error != Error.OK)
                {
                    ret.SetError(error.Code, context.Culture);
                    Log.Warn(nameof(Change_Password), " User update (timestamp of last password change) for session " + context.SessionID + " failed.");
                    return ret;
                }

                // Here error is OK, so the client gets a success code in the session's culture.
                ret.SetError(error.Code, context.Culture);

                Log.Info(nameof(Change_Password), " Password changed successfully for session ID " + context.SessionID);
            }
            catch (Exception e)
            {
                Log.Error(nameof(Change_Password), " Exception occured: " + e.Message);
            }

            return ret;
        }

        /// <summary>
        /// The reply is set to Ok only when SetNewLanguage returns true. When it returns false or
        /// throws, ret is returned as it was constructed.
        /// </summary>
        public ErrorObject Change_Session_Language(SessionContext context, string language)
        {
            var ret = new ErrorObject();
            try
            {
                try
                {
                    if (context.SetNewLanguage(language))
                    {
                        Log.Info(nameof(Change_Session_Language), " Session with session ID: " + context.SessionID + " changed language to: " + language);
                        ret.SetError(ErrorCode.Ok, context.Culture);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(nameof(Change_Session_Language), " Exception occured: " + e.Message);
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(Change_Session_Language), " Exception occured: " + e.Message);
            }

            return ret;
        }

        /// <summary>
        /// Only sends back Ok in the session's culture and logs the call.
        /// </summary>
        public ErrorObject Ping(SessionContext context)
        {
            var ret = new ErrorObject();
            try
            {
                ret.SetError(ErrorCode.Ok, context.Culture);
                Log.Info(nameof(Ping), " Session with session ID: " + context.SessionID + " is pinging.");
            }
            catch (Exception e)
            {
                Log.Error(nameof(Ping), " Exception occured: " + e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Attached to each context's OnSessionTimeout in Connect. The ContainsKey check skips
        /// sessions that Disconnect has already removed, so a session is not torn down twice.
        /// </summary>
        private void Context_OnSessionTimeout(SessionContext context)
        {
            try
            {
                if (ClientSessions.ContainsKey(context.SessionID))
                {
                    // A session with open RTSP video handlers is kept alive and refreshed, not
                    // ended, so streams in use are not cut off.
                    if (GatewayServiceLogic.Proxy != null && GatewayServiceLogic.Proxy.GetNumberOfActiveRTSPHandlersForSessionID(context.SessionID) > 0)
                    {
                        Log.Info(nameof(Context_OnSessionTimeout), " Session with session ID: " + context.SessionID + " timed out, but there are active RTSP sessions. Session will be refreshed.");
                        context.RefreshSession();
                        return;
                    }

                    // Repeats the Disconnect teardown, except for StopSession, in the same order:
                    // counter, ClientSessions, alarms, streams, cameras, callbacks.
                    DecreaseClientType(context.Type);

                    lock (_clientSessionsHashTableLock)
                    {
                        ClientSessions.Remove(context.SessionID);
                    }

                    Log.Info(nameof(Context_OnSessionTimeout), " Session with session ID: " + context.SessionID + " timed out.");

                    lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                    {
                        foreach (AlarmObject alarm in GatewayServiceLogic.AlarmEvents.Values)
                        {
                            alarm.RemoveInformedSession(context.SessionID);
                        }
                    }

                    try
                    {
                        Log.Info(nameof(Context_OnSessionTimeout), " Closing active RTSP video streams for session " + context.SessionID);
                        // Uses the null-conditional call, so the stream cleanup is skipped when
                        // there is no proxy.
                        GatewayServiceLogic.Proxy?.CloseRTSPHandlersForSessionID(context.SessionID);
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(Context_OnSessionTimeout), " Exception occured: " + e.Message);
                    }

                    try
                    {
                        Log.Info(nameof(Context_OnSessionTimeout), " Closing active archive cameras for session " + context.SessionID);
                        _imageHandler.RemoveArchiveObjectsOfSession(context.SessionID);
                        _imageHandler.RemoveArchiveJpegObjectsOfSession(context.SessionID);
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(Context_OnSessionTimeout), " Exception occured: " + e.Message);
                    }

                    try
                    {
                        Log.Info(nameof(Context_OnSessionTimeout), " Closing active live cameras for session " + context.SessionID);
                        _imageHandler.RemoveLiveJpegObjectsOfSession(context.SessionID);
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(Context_OnSessionTimeout), " Exception occured: " + e.Message);
                    }

                    try
                    {
	                    Log.Info(nameof(Context_OnSessionTimeout), " Deleting recognition events callbacks and master data changes callbacks for session " + context.SessionID);
	                    _lprHandling.CallbackManagerRecognition.DeleteCallback(context.SessionID);
	                    _lprHandling.CallbackManagerMasterData.DeleteCallback(context.SessionID);
                    }
                    catch (Exception e)
                    {
	                    Log.Error(nameof(Context_OnSessionTimeout), " Exception occured: " + e.Message);
                    }

                    // The logoff event is announced for timeouts as well, so logon and logoff
                    // events stay paired whichever way a session ends.
                    var clientLoggedOff = new ClientLoggedOff(EntityAgent.NextId, Installation.EntityAgent.CoreServiceID, context.GetUserID(), DateTime.Now);

                    Installation.EventAgent.Announce(clientLoggedOff);
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(Context_OnSessionTimeout), " Exception occured: " + e.Message);
            }

            try
            {
                // Runs even when the session was refreshed, already removed, or the teardown
                // threw.
                LogConnectedSession(null);
            }
            catch (Exception e)
            {
                Log.Error(nameof(Context_OnSessionTimeout), " Exception occured: " + e.Message);
            }
        }

        /// <summary>
        /// Returns false for any type not named in the switch and for any exception, so an
        /// unlicensed or unreadable case refuses the logon.
        /// </summary>
        private bool CheckLicense(CLIENTTYPE type)
        {
            bool erg = false;
            try
            {
                switch (type)
                {
                    case CLIENTTYPE.MobileClient:
                    case CLIENTTYPE.EventViewer:
                        // Compares the counter before the new session is added. Example: with
                        // NumberOfConcurrentUsers 5 and 5 counted sessions, 5 < 5 is false and the
                        // logon gets NoLicense.
                        erg = _connectedClients < Installation.LicenseAgent.CurrentLicense.NumberOfConcurrentUsers;
                        break;
                    case CLIENTTYPE.Interface:
                        // Interface clients are not counted; only the license flag decides for
                        // them.
                        erg = Installation.LicenseAgent.CurrentLicense.EnableMultimediaApplicationGateway;
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(CheckLicense), "Exception occured: " + e.Message);
            }

            return erg;
        }

        /// <summary>
        /// Called once per added session and paired with DecreaseClientType on removal, so the
        /// counter stays balanced for these two types.
        /// </summary>
        private void IncreaseClientType(CLIENTTYPE type)
        {
            try
            {
                if (type == CLIENTTYPE.MobileClient ||
                    type == CLIENTTYPE.Webclient)
                {
                    _connectedClients++;
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(IncreaseClientType), "Exception occured: " + e.Message);
            }
        }

        private void DecreaseClientType(CLIENTTYPE type)
        {
            try
            {
                if (type == CLIENTTYPE.MobileClient ||
                    type == CLIENTTYPE.Webclient)
                {
                    _connectedClients--;
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(DecreaseClientType), "Exception occured: " + e.Message);
            }
        }

        /// <summary>
        /// Lists every group and returns the enabled profile of the first group, in list order,
        /// that contains the user. Returns null when the group list cannot be read or no such group
        /// has an enabled profile.
        /// </summary>
        private Profile GetCorrespondingGroupProfile(long userID)
        {
            Profile ret = null;

            var result = EntityAgent.GetHeavyweightEntitiesByType<Group>(EntityType.Group);
            if (!result.IsOK())
            {
                return null;
            }

            foreach (var group in result.ReturnValue)
            {
                if (group.Users.Contains(userID))
                {
                    // Waits up to 5000 for each profile lookup. A group whose profile is missing
                    // or disabled is skipped and the search moves on to the next group.
                    var resultProfile = EntityAgent.GetHeavyweightEntityByID<Profile>(group.ProfileID, new VmsTimeout(5000));
                    if (resultProfile != null && resultProfile.IsOK() && resultProfile.ReturnValue != null && resultProfile.ReturnValue.Enabled)
                    {
                        ret = resultProfile.ReturnValue;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes a block of status lines for all sessions. Any exception is logged, so a logging
        /// failure never affects the caller.
        /// </summary>
        internal void LogConnectedSession(object info)
        {
            try
            {
                Log.Info(nameof(LogConnectedSession),"");
                Log.Info(nameof(LogConnectedSession),"+++ Connected Users Status Log +++");
                Log.Info(nameof(LogConnectedSession),"Number of active session: " + ClientSessions.Count);
                if (GatewayServiceLogic.Proxy != null)
                {
                    Log.Info(nameof(LogConnectedSession), "Number of active video channels: " + GatewayServiceLogic.Proxy.GetNumberOfActiveRTSPHandlers());
                }

                if (ClientSessions.Count > 0)
                {
                    // One-based session number, used only for the log output.
                    int i = 1;
                    Log.Info(nameof(LogConnectedSession), "");
                    Log.Info(nameof(LogConnectedSession), "Following sessions are connected:");
                    foreach (var context in ClientSessions.Values)
                    {
                        Log.Info(nameof(LogConnectedSession), $"Session {i}:");
                        Log.Info(nameof(LogConnectedSession), $"     User: {context.UserEntity.Name}");
                        Log.Info(nameof(LogConnectedSession), $"     IP: {context.IpAddress}");
                        Log.Info(nameof(LogConnectedSession), $"     Session: {context.SessionID}");
                        Log.Info(nameof(LogConnectedSession), $"     Active video channels: {GetOpenTranscodingChannelsForUser(context.SessionID)}");
                        Log.Info(nameof(LogConnectedSession), $"     Language: {context.Culture}");
                        Log.Info(nameof(LogConnectedSession), $"     Started: {context.SessionStartTime.ToLongDateString()} {context.SessionStartTime.ToLongTimeString()}");
                        Log.Info(nameof(LogConnectedSession), $"     Last Seen: {context.SessionLastSeen.ToLongDateString()} {context.SessionLastSeen.ToLongTimeString()}");
                        // SessionTimeout is divided by 1000.0 and used as seconds. Example: 300000
                        // gives 300 s, so a session last seen at 12:00:00 shows a timeout at
                        // 12:05:00.
                        Log.Info(nameof(LogConnectedSession), $"     Session timeout will be: {context.SessionLastSeen.AddSeconds(context.SessionTimeout/1000.0).ToLongDateString()} {context.SessionLastSeen.AddSeconds(context.SessionTimeout/1000.0).ToLongTimeString()}");
                        Log.Info(nameof(LogConnectedSession), $"     Session timeout is set to: {context.SessionTimeout/1000.0} s");
                        Log.Info(nameof(LogConnectedSession), "");
                        i++;
                    }

                    Log.Info(nameof(LogConnectedSession), "");
                }

                Log.Info(nameof(LogConnectedSession), "+++ End Connected Users Status Log +++");
                Log.Info(nameof(LogConnectedSession), "");
            }
            catch (Exception e)
            {
                Log.Error(nameof(LogConnectedSession), "Exception occured: " + e.Message);
            }
        }

        /// <summary>
        /// Returns 0 when there is no proxy or the query throws, so the status log still prints a
        /// number.
        /// </summary>
        private long GetOpenTranscodingChannelsForUser(string sessionID)
        {
            long openChannels = 0;
            try
            {
                if (GatewayServiceLogic.Proxy != null)
                {
                    openChannels = GatewayServiceLogic.Proxy.GetNumberOfActiveRTSPHandlersForSessionID(sessionID);
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(GetOpenTranscodingChannelsForUser), " Exception occured:" + e.Message);
            }

            return openChannels;
        }
    }
}
