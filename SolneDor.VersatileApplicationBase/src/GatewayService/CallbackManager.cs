/*
 * Keeps per-session REST callback registrations for two kinds of heavyweight events, master data
 * changes and LPR recognition events, each in its own dictionary keyed by session ID. Clients
 * register through RegisterCallback and get back a lease value. The Send methods filter each event
 * per user by group rights and PUT the XML result to every registered endpoint without waiting for
 * the reply. Each reply adjusts a penalty counter on its entry, and repeated failures flag the
 * entry for removal. Timer-driven sweeps then drop entries that are flagged or past their lease.
 * Every read or write of a dictionary locks that dictionary object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic;
using System.Timers;
using RestSharp;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Threading.Tasks;

namespace SolneDor.GatewayService 
{
    /// <summary>
    /// Administrates all callback for heavyweight event transfers
    /// </summary>
    public class CallbackManager
    {
        /// <summary>
        /// Start value for penalty
        /// </summary>
        internal static int StartPenalty = 5;
        /// <summary>
        /// Lease time for callbacks in milli seconds
        /// </summary>
        internal static long Lease = 1200000; // 20 minutes
        /// <summary>
        /// Timer interval for deletion of unreachable client callback entries
        /// </summary>
        internal static long DeleteUnreachableEntriesInterval = 30000; // 30 seconds

        /// <summary>
        /// Timer for checking the validity of callbacks
        /// </summary>
        private Timer _checkInvalidEntries = new Timer();

        /// <summary>
        /// Timer for checking unreachable entries
        /// </summary>
        private Timer _checkUnreachableEntries = new Timer();

        /// <summary>
        /// Logger
        /// </summary>
        private ILogger _log = LoggerFactory.GetLogger(typeof(CallbackManager));

        /// <summary>
        /// List for master data changes callbacks
        /// </summary>
        protected Dictionary<string, CallbackEntry> MasterDataCallbackList = new Dictionary<string, CallbackEntry>();

        /// <summary>
        /// List for recognition event callbacks
        /// </summary>
        protected Dictionary<string, CallbackEntry> RecognitionEventCallbackList = new Dictionary<string, CallbackEntry>();

        /// <summary>
        /// Construktor of callback manager
        /// </summary>
        public CallbackManager()
        {
            // Adds a handler to the process-wide ServicePointManager that accepts a server
            // certificate only when there are no SSL policy errors. The handler is added with +=
            // on each construction, so every instance adds one more handler.
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Set timers and starts them
        /// </summary>
        public void Init()
        {
            // AutoReset makes the timer fire repeatedly instead of once.
            _checkInvalidEntries.AutoReset = true;
            // Interval is the lease length, so this timer sweeps every 20 minutes with the default
            // Lease.
            _checkInvalidEntries.Interval = Lease;
            _checkInvalidEntries.Elapsed += new ElapsedEventHandler(CheckInvalidEntries_Elapsed);
            _checkInvalidEntries.Start();

            _checkUnreachableEntries.AutoReset = true;
            _checkUnreachableEntries.Interval = DeleteUnreachableEntriesInterval;
            // This timer is wired to the same CheckInvalidEntries_Elapsed handler. With the
            // default values, the full sweep therefore also runs every 30 seconds, so an entry
            // flagged ToDelete is removed within about 30 seconds.
            _checkUnreachableEntries.Elapsed += new ElapsedEventHandler(CheckInvalidEntries_Elapsed);
            _checkUnreachableEntries.Start();
        }

        /// <summary>
        /// Check invalid callbacks and remove them from the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckInvalidEntries_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The current time is converted the same way entry.Lease is expressed, so the two
            // longs can be compared directly.
            long time = TimeConversion.DateTimeToLong(DateTime.Now);

            // Keys are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating its Values throws InvalidOperationException.
            List<string> delete = new List<string>();

            lock (MasterDataCallbackList)
            {
                foreach (CallbackEntry masterData in MasterDataCallbackList.Values)
                {
                    // An entry is dropped when its lease has passed or a response handler has
                    // flagged it after too many failed pushes.
                    if (time > masterData.Lease || masterData.ToDelete)
                    {
                        delete.Add(masterData.UserSessionID);
                        _log.Info("CheckInvalidEntries_Elapsed", string.Format(" Master data changes callback for session {0} will be deleted.", masterData.UserSessionID));
                    }
                }

                // Removal happens inside the same lock as the scan, so no registration can slip in
                // between the scan and the removal.
                foreach (string d in delete)
                {
                    if (MasterDataCallbackList.ContainsKey(d))
                    {
                        MasterDataCallbackList.Remove(d);
                    }
                }
            }

            // The same key list is reused for the second dictionary and must be cleared first.
            // Otherwise master data session IDs would also be removed from the recognition list.
            delete.Clear();

            // Each dictionary has its own lock. The master data lock is released before this one
            // is taken, so the sweep never holds both at once.
            lock (RecognitionEventCallbackList)
            {
                foreach (CallbackEntry recognitionEvent in RecognitionEventCallbackList.Values)
                {
                    if (time > recognitionEvent.Lease || recognitionEvent.ToDelete)
                    {
                        delete.Add(recognitionEvent.UserSessionID);
                        _log.Info("CheckInvalidEntries_Elapsed", string.Format(" Recognition event callback for session {0} will be deleted.", recognitionEvent.UserSessionID));
                    }
                }

                foreach (string d in delete)
                {
                    if (RecognitionEventCallbackList.ContainsKey(d))
                    {
                        RecognitionEventCallbackList.Remove(d);
                    }
                }
            }

        }

        /// <summary>
        /// Register a new callback
        /// </summary>
        /// <param name="context">MCSF session context</param>
        /// <param name="uri">callback URI</param>
        /// <param name="port">callback port</param>
        /// <param name="masterData">whether it is for master data or not</param>
        /// <returns></returns>
        public long RegisterCallback(SessionContext context, string uri, string host, int port, bool https, bool masterData)
        {
            // A session may hold one master data callback and one recognition callback at the same
            // time, because each goes to its own dictionary.
            if (masterData)
            {
                lock (MasterDataCallbackList)
                {
                    // Registering again for a known session updates the existing entry in place
                    // rather than replacing it. The URI, host, port and scheme come from the
                    // latest call.
                    if (MasterDataCallbackList.ContainsKey(context.SessionID))
                    {
                        MasterDataCallbackList[context.SessionID].Refresh();
                        MasterDataCallbackList[context.SessionID].Uri = uri;
                        MasterDataCallbackList[context.SessionID].Https = https;
                        MasterDataCallbackList[context.SessionID].Host = host;
                        MasterDataCallbackList[context.SessionID].Port = port;
                    }
                    else
                    {
                        // The first registration for a session creates a fresh entry with the
                        // given endpoint.
                        CallbackEntry entry = new CallbackEntry(context, host, port, uri, https);
                        MasterDataCallbackList.Add(context.SessionID, entry);
                    }

                    // The returned lease is the value the sweep compares against the current time.
                    // A client must register again before then to keep receiving pushes.
                    return MasterDataCallbackList[context.SessionID].Lease;
                }
            }
            else
            {
                lock (RecognitionEventCallbackList)
                {
                    if (RecognitionEventCallbackList.ContainsKey(context.SessionID))
                    {
                        RecognitionEventCallbackList[context.SessionID].Refresh();
                        RecognitionEventCallbackList[context.SessionID].Uri = uri;
                        RecognitionEventCallbackList[context.SessionID].Https = https;
                        RecognitionEventCallbackList[context.SessionID].Host = host;
                        RecognitionEventCallbackList[context.SessionID].Port = port;
                    }
                    else
                    {
                        CallbackEntry entry = new CallbackEntry(context, host, port, uri, https);
                        RecognitionEventCallbackList.Add(context.SessionID, entry);
                    }

                    return RecognitionEventCallbackList[context.SessionID].Lease;
                }
            }
        }

        /// <summary>
        /// Deletes callbacks for a session id
        /// </summary>
        /// <param name="sessionID">session id</param>
        public void DeleteCallback(string sessionID)
        {
            // Removes the session from both dictionaries. A session ID that is not registered is
            // ignored, so calling this twice is harmless.
            lock (MasterDataCallbackList)
            {
                if (MasterDataCallbackList.ContainsKey(sessionID))
                {
                    MasterDataCallbackList.Remove(sessionID);
                }
            }

            lock (RecognitionEventCallbackList)
            {
                if (RecognitionEventCallbackList.ContainsKey(sessionID))
                {
                    RecognitionEventCallbackList.Remove(sessionID);
                }
            }
        }

        /// <summary>
        /// Pushes master data changes callbacks to all clients
        /// </summary>
        /// <param name="changedMasterData">changed master data</param>
        public void SendMasterData(LPRMasterDataChanged changedMasterData)
        {
            // The lock covers filtering and dispatch only. ExecuteAsync returns before the HTTP
            // round trip, and the response handlers take this same lock later on another thread.
            lock (MasterDataCallbackList)
            {
                foreach (CallbackEntry entry in MasterDataCallbackList.Values)
                {
                    // Flagged entries receive nothing while they wait for the next sweep.
                    if (!entry.ToDelete)
                    {
                        // Each entry gets its own copy, holding only the groups its user may view.
                        // Two sessions of different users can therefore receive different subsets
                        // of one event.
                        LPRMasterDataChanged sendList = FilterMasterDataEventsForUser(changedMasterData, entry.UserID);

                        // If the user may see none of the changed groups, no request is sent and
                        // the entry's penalty is left unchanged.
                        if (sendList.MasterDataChangedList.Count > 0)
                        {
                            // The session ID is carried in the User-Agent header so the
                            // asynchronous response handler can find the entry again by it.
                            // Changing this header breaks the penalty bookkeeping.
                            var options = new RestClientOptions { UserAgent = entry.UserSessionID, BaseUrl = new Uri(entry.BaseURL) };
                            var client = new RestClient(options);

                            // The request is a PUT of the XML-serialised subset to entry.Uri,
                            // resolved against the entry's base URL.
                            RestRequest request = new RestRequest(entry.Uri, Method.Put) { RequestFormat = DataFormat.Xml };

                            request.AddHeader("Content-Type", "application/xml");
                            request.AddXmlBody(sendList);

                            _log.Info("SendMasterData", string.Format(" Sending master data changes to session {0}", entry.UserSessionID));

                            // The session ID is passed to the continuation so it can find the
                            // entry again once the reply arrives.
                            client.ExecuteAsync(request).ContinueWith(t => SendMasterDataResponse(t, options.UserAgent));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles response after pushing master data changed
        /// </summary>
        /// <param name="taskResponse">the sent request's response</param>
        /// <param name="userAgent">the session ID the request carried as its User-Agent</param>
        private void SendMasterDataResponse(Task<RestResponse> taskResponse, string userAgent)
        {
            try
            {
                // Result blocks only briefly here, because ContinueWith runs this after the task
                // has finished.
                var response = taskResponse.Result;
                lock (MasterDataCallbackList)
                {
                    // The Dictionary indexer throws KeyNotFoundException if the session was
                    // removed by a sweep or by DeleteCallback while the request was in flight. The
                    // catch below then logs it.
                    CallbackEntry entry = MasterDataCallbackList[userAgent];

                    if (entry != null)
                    {
                        // Only 204 No Content counts as success. Any other status, including 200
                        // OK, or a transport failure costs a penalty point.
                        if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.NoContent)
                        {
                            // A single success restores the full penalty, so only consecutive
                            // failures lead to removal.
                            entry.Penalty = StartPenalty;
                        }
                        else
                        {
                            // With StartPenalty 5, five failures in a row take the penalty from 5
                            // to 0. The fifth failure fails the "Penalty < 1" test and flags the
                            // entry.
                            entry.Penalty--;

                            if (entry.Penalty < 1)
                            {
                                entry.ToDelete = true;
                            }

                            _log.Warn("SendMasterDataResponse", string.Format(" Sent master data changes to session {0} failed. Response was: {1} {2}", entry.UserSessionID, response.ResponseStatus.ToString(), response.ErrorMessage));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here because the continuation's own task is never
                // observed.
                _log.Error("SendMasterDataResponse", " Exception occured: " + ex.Message);
            }
        }

        /// <summary>
        /// Pushes a recognition event to every registered recognition callback, following the same
        /// steps as SendMasterData. The only difference is that each RestClient is disposed after
        /// its response has been handled.
        /// </summary>
        public void SendLprRecognitionEvent(LPRRecognitionEvent recognitionEvent)
        {
            lock (RecognitionEventCallbackList)
            {
                foreach (CallbackEntry entry in RecognitionEventCallbackList.Values)
                {
                    if (!entry.ToDelete)
                    {
                        LPRRecognitionEvent sendList = FilterRecognitionEventsForUser(recognitionEvent, entry.UserID);

                        if (sendList.RecognitionList.Count > 0)
                        {
                            var options = new RestClientOptions { UserAgent = entry.UserSessionID, BaseUrl = new Uri(entry.BaseURL) };
                            var client = new RestClient(options);

                            RestRequest request = new RestRequest(entry.Uri, Method.Put) { RequestFormat = DataFormat.Xml };

                            request.AddHeader("Content-Type", "application/xml");
                            request.AddXmlBody(sendList);

                            _log.Info("SendLPRRecognitionEvent", string.Format(" Sending LPR recognition events to session {0}", entry.UserSessionID));

                            // The client is disposed inside the continuation, after the response
                            // handler has run, so it stays alive for the whole request.
                            client.ExecuteAsync(request).ContinueWith(t =>
                            {
                                SendRecognitonEventResponse(t, options.UserAgent);
                                client.Dispose();
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles response after pushing recognition event
        /// </summary>
        /// <param name="taskResponse">the sent request's response</param>
        /// <param name="userAgent">the session ID the request carried as its User-Agent</param>
        private void SendRecognitonEventResponse(Task<RestResponse> taskResponse, string userAgent)
        {
            try
            {
                var response = taskResponse.Result;
                lock (RecognitionEventCallbackList)
                {
                    // As with master data, a session removed while its request was in flight makes
                    // the indexer throw, and the catch logs it.
                    CallbackEntry entry = RecognitionEventCallbackList[userAgent];

                    if (entry != null)
                    {
                        // The same penalty rules apply as for master data: success resets to
                        // StartPenalty, and five consecutive failures flag the entry.
                        if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.NoContent)
                        {
                            entry.Penalty = StartPenalty;
                        }
                        else
                        {
                            entry.Penalty--;

                            if (entry.Penalty < 1)
                            {
                                entry.ToDelete = true;
                            }

                            _log.Warn("SendRecognitonEventResponse", string.Format(" Sent recognition event to session {0} failed. Response was: {1} {2}", entry.UserSessionID, response.ResponseStatus.ToString(), response.ErrorMessage));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("SendRecognitonEventResponse", " Exception occured: " + ex.Message);
            }
        }

        /// <summary>
        /// Removes all master data changed list entries for groups where user has no right to view lpr events
        /// </summary>
        /// <param name="changedMasterData">LPRMasterDataChanged event</param>
        /// <param name="userID">user id to check</param>
        /// <returns></returns>
        private LPRMasterDataChanged FilterMasterDataEventsForUser(LPRMasterDataChanged changedMasterData, long userID)
        {
            // A new event is built with the same identifying fields and an empty list, so the
            // caller's event is never modified. Only the permitted lists are added.
            LPRMasterDataChanged returnValue = new LPRMasterDataChanged(changedMasterData.EventID, changedMasterData.SourceID, changedMasterData.CauseID, changedMasterData.Time);
            returnValue.InstallationID = changedMasterData.InstallationID;
            returnValue.MasterDataChangedList = new List<LPRMasterDataChangedList>();

            try
            {
                foreach (LPRMasterDataChangedList list in changedMasterData.MasterDataChangedList)
                {
                    // Rights are checked against the first installation ID returned, whichever
                    // installation the event came from. Access needs the ViewAlerts right for the
                    // list's group.
                    MethodResult<bool> authResult = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).AuthAgent.IsUserAuthorizedForAny(userID, list.GroupID, new RightType[] { RightType.ViewAlerts });

                    // A list is kept only when the check itself succeeds and grants the right. A
                    // failed check hides the group, just as a denial does.
                    if (authResult.Result == Error.OK && authResult.ReturnValue)
                    {
                        returnValue.MasterDataChangedList.Add(list);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, and the lists added so far are still returned. The
                // caller sees only the groups checked before the failure.
                _log.Error("FilterMasterDataEventsForUser", " Exception occured: " + ex.Message);
            }

            return returnValue;
        }

        /// <summary>
        /// Removes all recognition event list entries for groups where user has no right to view lpr events
        /// </summary>
        /// <param name="recognitionEvent">LPRRecognitionEvent event</param>
        /// <param name="userID">user id to check</param>
        /// <returns></returns>
        private LPRRecognitionEvent FilterRecognitionEventsForUser(LPRRecognitionEvent recognitionEvent, long userID)
        {
            // As for master data, a separate event is built so that each session's filtering
            // leaves the shared event untouched.
            LPRRecognitionEvent returnValue = new LPRRecognitionEvent(recognitionEvent.EventID, recognitionEvent.SourceID, recognitionEvent.CauseID, recognitionEvent.Time);
            returnValue.InstallationID = recognitionEvent.InstallationID;
            returnValue.RecognitionList = new List<LPRRecognitionEventList>();

            try
            {
                foreach (LPRRecognitionEventList list in recognitionEvent.RecognitionList)
                {
                    // The right is checked the same way as for master data, against the first
                    // installation and the ViewAlerts right.
                    MethodResult<bool> authResult = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).AuthAgent.IsUserAuthorizedForAny(userID, list.GroupID, new RightType[] { RightType.ViewAlerts });

                    if (authResult.Result == Error.OK && authResult.ReturnValue)
                    {
                        returnValue.RecognitionList.Add(list);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the partial result is returned. If it is empty,
                // SendLprRecognitionEvent sends nothing to that session.
                _log.Error("FilterRecognitionEventsForUser", " Exception occured: " + ex.Message);
            }

            return returnValue;
        }
    }
}
