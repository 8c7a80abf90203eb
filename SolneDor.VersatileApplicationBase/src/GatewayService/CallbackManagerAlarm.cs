/*
 * Pushes triggered-alarm information to registered callback endpoints, sending each session only
 * alarms whose profile list contains that session's user profile. For each match, the supplied
 * delegate builds a per-session payload, which is sent as an XML PUT through a new RestClient. A
 * continuation then adjusts the entry's penalty in the CallbackList inherited from
 * CallbackManagerBase. The session ID travels as the client's UserAgent so the continuation can
 * find the entry again.
 */
using RestSharp;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Net;
using System.Threading.Tasks;
using SolneDor.VersatileApplicationBase.GatewayService;
using SolneDor.VersatileApplicationBase.GatewayService.Helper;

namespace SolneDor.GatewayService
{
    public class CallbackManagerAlarm : CallbackManagerBase
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(CallbackManagerAlarm));
        
        internal CallbackManagerAlarm(IGatewayServiceLogic gatewayServiceLogic, ITimeService timeService, ITimer timer) : base(gatewayServiceLogic, timeService, timer)
        {
        }

        /// <summary>
        /// Builds a PUT to the entry's Uri, resolved against the client's BaseUrl, with the payload
        /// serialized as XML.
        /// </summary>
        private static RestRequest CreateRestRequest(CallbackEntry item, object filteredEvent)
        {
            var rr = new RestRequest(item.Uri, Method.Put);
            rr.RequestFormat = DataFormat.Xml;
            rr.AddHeader("Content-Type", "application/xml");
            rr.AddXmlBody(filteredEvent);
            return rr;
        }

        public void SendAlarmEvent(ITriggeredAlarm triggeredAlarm, EventType eventType, Func<ITriggeredAlarm, SessionContext, EventType, TriggeredAlarmInfoWithState> getTriggeredAlarmInfo)
        {
            foreach (var entry in CallbackList.GetAllEntries())
            {
                if (!entry.ToDelete)
                {
                    // Entries whose session is no longer in ClientSessions are skipped.
                    if (GatewayServiceLogic.ClientSessions.TryGetValue(entry.UserSessionID, out SessionContext actualContext))
                    {
                        if(triggeredAlarm.Alarm.ProfileIDs.Contains(((HeavyweightEntity)actualContext.UserProfile).ID))
                        {
                            TriggeredAlarmInfoWithState tai = getTriggeredAlarmInfo.Invoke(triggeredAlarm, actualContext, eventType);

                            // A null result from the delegate means nothing is sent to this
                            // session.
                            if (tai != null)
                            {
                                var options = new RestClientOptions()
                                {
                                    UserAgent = entry.UserSessionID,
                                    BaseUrl = new Uri(entry.BaseURL)
                                };

                                var client = new RestClient(options);
                                var request = CreateRestRequest(entry, tai);
                                _log.Info(nameof(SendAlarmEvent), $" Sending alarm events to session " + entry.UserSessionID);
                                // The call is not awaited; the loop moves on, and the client is
                                // disposed in the continuation once the response or fault is
                                // available.
                                client.ExecuteAsync(request).ContinueWith(t =>
                                {
                                    client.Dispose();
                                    SendAlarmEventResponse(t, options.UserAgent);
                                });
                            }
                        }
                    }
                }
            }
        }

        private void SendAlarmEventResponse(Task<RestResponse> taskResponse, string userAgent)
        {
            try
            {
                // Result rethrows a faulted request, which the catch below only logs, leaving the
                // penalty unchanged.
                var response = taskResponse.Result;
                // The entry is looked up again by session ID because it may have been removed
                // while the request was pending; if it is gone, nothing is updated.
                CallbackEntry entry = CallbackList.GetEntryOrDefault(userAgent);

                if (entry != null)
                {
                    // reset penalty
                    if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.NoContent)
                    {
                        // Only a completed request answered with 204 No Content counts as
                        // delivered and restores the penalty to 5.
                        entry.Penalty = 5;
                    }
                    else
                    {
                        // Any other outcome costs one point: from 5, five failures in a row reach
                        // 0 and set ToDelete, after which the send loops skip the entry.
                        entry.Penalty--;

                        if (entry.Penalty < 1)
                        {
                            entry.ToDelete = true;
                        }

                        _log.Warn(nameof(SendAlarmEventResponse), $" Sent alarm event response to session {entry.UserSessionID} failed. Response was: {response.ResponseStatus} {response.ErrorMessage}");
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(nameof(SendAlarmEventResponse), " Exception occurred: " + e);
            }
        }
    }
}
