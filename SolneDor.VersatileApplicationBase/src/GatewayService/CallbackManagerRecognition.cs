/*
 * Pushes licence plate recognition results to registered callback endpoints, sending each
 * registered user only the entries that user may read. For each entry not marked ToDelete, the
 * recognition list is filtered with RecognitionService_ReadLPRRecognitionRight and converted to
 * LPRRecognitionEventList items. An empty result sends nothing. A non-empty one is sent as an XML
 * PUT, and a continuation adjusts the entry's penalty in the inherited CallbackList, finding the
 * entry through the session ID carried as UserAgent.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RestSharp;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.VersatileApplicationBase.GatewayService;
using LPRRecognitionEventList = SolneDor.BusinessLogic.HeavyweightEvents.LPRRecognitionEventList;

namespace SolneDor.GatewayService
{
    public class CallbackManagerRecognition : CallbackManagerBase
    {
        private readonly ILightweightEntityRepositoryById _entityRepository;
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(CallbackManagerRecognition));

        internal CallbackManagerRecognition(IGatewayServiceLogic gatewayServiceLogic, ITimeService timeService,
            ITimer timer, ILightweightEntityRepositoryById entityRepository) : base(gatewayServiceLogic, timeService,
            timer)
        {
            _entityRepository = entityRepository;
        }

        public void SendLprRecognitionEvent(LprRecognition recognitionEvent)
        {
            foreach (var entry in CallbackList.GetAllEntries())
            {
                if (!entry.ToDelete)
                {
                    // Filtering uses the user ID stored on the callback entry, not a lookup of the
                    // live session.
                    var filteredEvent = FilterRecognitionEventsForUser(recognitionEvent, entry.UserID);
                    if (filteredEvent.RecognitionList.Count > 0)
                    {
                        var options = new RestClientOptions()
                        {
                            UserAgent = entry.UserSessionID,
                            BaseUrl = new Uri(entry.BaseURL)
                        };

                        var client = new RestClient(options);
                        var request = CreateRestRequest(entry, filteredEvent);

                        _log.Info(nameof(SendLprRecognitionEvent),
                            $" Sending LPR recognition events to session {entry.UserSessionID}");
                        // The request is not awaited; the continuation processes the response
                        // first and disposes the client afterwards.
                        client.ExecuteAsync(request).ContinueWith(t =>
                        {
                            SendRecognitionEventResponse(t, options.UserAgent);
                            client.Dispose();
                        });
                    }
                }
            }
        }

        private void SendRecognitionEventResponse(Task<RestResponse> taskResponse, string userAgent)
        {
            try
            {
                // A faulted request throws here and is only logged; the penalty stays as it was.
                var response = taskResponse.Result;
                CallbackEntry entry = CallbackList.GetEntryOrDefault(userAgent);

                if (entry != null)
                {
                    // reset penalty
                    if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.NoContent)
                    {
                        // A completed request answered with 204 No Content restores the penalty to
                        // 5.
                        entry.Penalty = 5;
                    }
                    else
                    {
                        // Any other reply costs one point; from 5, five consecutive failures reach
                        // 0 and set ToDelete, so later sends skip the entry.
                        entry.Penalty--;

                        if (entry.Penalty < 1)
                        {
                            entry.ToDelete = true;
                        }

                        _log.Warn(nameof(SendRecognitionEventResponse),
                            $" Sent recognition event to session {entry.UserSessionID} failed. Response was: {response.ResponseStatus} {response.ErrorMessage}");
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(nameof(SendRecognitionEventResponse), " Exception occurred: " + e);
            }
        }

        internal static RestRequest CreateRestRequest(CallbackEntry item, LPRRecognitionEvent filteredEvent)
        {
            var rr = new RestRequest(item.Uri, Method.Put);
            rr.RequestFormat = DataFormat.Xml;
            rr.AddHeader("Content-Type", "application/xml");
            rr.AddXmlBody(filteredEvent);
            return rr;
        }

        /// <summary>
        /// An exception partway through is logged, and the entries collected so far are still
        /// returned, so the caller may send a partial list.
        /// </summary>
        internal LPRRecognitionEvent FilterRecognitionEventsForUser(LprRecognition recognitionEvent, long userID)
        {
            var lprRecognitionEvents = new LPRRecognitionEvent();
            try
            {
                foreach (var entry in recognitionEvent.RecognitionList)
                {
                    if (IsUserAuthorized(userID, entry, RightType.RecognitionService_ReadLPRRecognitionRight))
                        lprRecognitionEvents.RecognitionList.Add(Convert(entry));
                }
            }
            catch (Exception e)
            {
                _log.Error(nameof(FilterRecognitionEventsForUser), " Exception occurred: " + e);
            }
            return lprRecognitionEvents;
        }

        private LPRRecognitionEventList Convert(LprRecognitionEntry entry)
        {
            var result = new LPRRecognitionEventList
            {
                LicensePlateText = entry.LicensePlateText,
                CountryCode = entry.CountryCode,
                Country = entry.Country,
                Confidence = entry.Confidence,
                LaneID = entry.LaneID,
                LaneName = entry.LaneName,
                Timestmap = entry.Timestamp
            };
            // The group fields encode how many groups the entry has. None gives ID -1 and an empty
            // name, exactly one gives that group's ID and name, and two or more give ID -2 and the
            // name Multiple. For example, GroupIds {7} yields 7 with entity 7's name, while {7, 9}
            // yields -2.
            switch (entry.GroupIds.Count)
            {
                case 0:
                    result.GroupID = -1;
                    result.GroupName = "";
                    break;
                case 1:
                    result.GroupID = entry.GroupIds.Single();
                    result.GroupName = GetGroupName(result.GroupID);
                    break;
                default:
                    result.GroupID = -2;
                    result.GroupName = "Multiple";
                    break;
            }
            return result;
        }

        private string GetGroupName(long id)
        {
            var group = _entityRepository.Get(id);
            // An unknown group ID gives an empty name rather than null.
            return group?.Name ?? "";
        }

        /// <summary>
        /// An entry with groups is readable if the user holds the right on at least one of them; an
        /// entry without groups falls back to the right on the Groups entity ID.
        /// </summary>
        private bool IsUserAuthorized(long userID, LprRecognitionEntry entry, params RightType[] types)
        {
            if (entry.GroupIds.Any())
                return entry.GroupIds.Any(id => GatewayServiceLogic.CheckUserRights(userID, id, types));

            return GatewayServiceLogic.CheckUserRights(userID, (long)EntityID.Groups, types);
        }
    }
}
