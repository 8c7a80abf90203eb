/*
 * Pushes license-plate master data changes to every registered callback endpoint, filtered per
 * user by change rights. SendMasterData walks the shared callback list and builds an XML PUT
 * request for each entry that has anything to receive, sending it asynchronously.
 * SendMasterDataResponse then runs on completion and adjusts that entry's Penalty, marking it for
 * deletion after repeated failures. The session ID travels as the client's user agent and is used
 * to find the entry again when the response arrives.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using RestSharp.Serializers;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.GatewayService;
using LPRMasterDataChangedList = SolneDor.BusinessLogic.HeavyweightEvents.LPRMasterDataChangedList;

namespace SolneDor.GatewayService
{
    public class CallbackManagerMasterData : CallbackManagerBase   
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(CallbackManagerMasterData));

        internal CallbackManagerMasterData(IGatewayServiceLogic gatewayServiceLogic, ITimeService timeService, ITimer timer) : base(gatewayServiceLogic, timeService, timer)
        {
        }
    
        /// <summary>
        /// Send the master data event to all instances that should be informed
        /// </summary>
        public void SendMasterData(LprMasterDataChanged changedMasterData)
        {
            foreach (var item in CallbackList.GetAllEntries())
            {
                // Entries already marked for deletion get no further notifications.
                if (!item.ToDelete)
                {
                    var masterDataChanged = FilterMasterDataEventsForUser(changedMasterData, item.UserID);
                    
                    // Users with rights on none of the changed entries are not contacted at all.
                    if (masterDataChanged.MasterDataChangedList.Count > 0)
                    {
                        var clientOptions = new RestClientOptions
                        {
                            UserAgent = item.UserSessionID,
                            BaseUrl = new Uri(item.BaseURL),
                            
                        };
                    
                        var client = new RestClient(clientOptions);
                        var request = CreateRestRequest(item, masterDataChanged);
                        _log.Info("SendMasterData", " Sending master data changes to session " + item.UserSessionID);

                        // The call is not awaited; the continuation receives the session ID so the
                        // entry is looked up again when the response arrives, and nothing happens
                        // if it is no longer found.
                        client.ExecuteAsync(request).ContinueWith(t => SendMasterDataResponse(t, clientOptions.UserAgent));
                    }
                }
            }
        }

        /// <summary>
        /// Do action to respond to the master data callback success
        /// </summary>
        private void SendMasterDataResponse(Task<RestResponse> taskResponse, string userAgent)
        {
            try
            {
                // Result rethrows a failed task's exception, which is caught and logged below
                // without touching the penalty.
                var response = taskResponse.Result;
                var entry = CallbackList.GetEntryOrDefault(userAgent);
                if (entry != null)
                {
                    // Only a completed transport with HTTP 204 No Content counts as success; any
                    // other status, even 200, costs one penalty point.
                    if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.NoContent)
                    {
                        entry.Penalty = CallbackEntry.START_PENALTY;
                    }
                    else
                    {
                        entry.Penalty = entry.Penalty - 1;
                        // Starting from START_PENALTY (5), five consecutive failures take it to 4,
                        // 3, 2, 1, 0, and the fifth marks the entry ToDelete; one success in
                        // between resets it to 5.
                        if (entry.Penalty < 1)
                        {
                            entry.ToDelete = true;
                        }
                        _log.Warn("SendMasterDataResponse", string.Format(" Sent master data changes to session {0} failed. Response was: {1} {2}",
                                entry.UserSessionID,
                                response.ResponseStatus,
                                response.ErrorMessage));
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("SendMasterDataResponse", " Exception occurred: " + ex);
            }
        }

        /// <summary>
        ///  Creates a new RestClient Request from the item, with the master data changes as body
        /// </summary>
        internal static RestRequest CreateRestRequest(CallbackEntry item, LPRMasterDataChanged lprMasterDataChanged)
        {
            // The resource URI is combined with the BaseUrl set on the client, and the body is the
            // filtered change set serialized as XML.
            var request = new RestRequest(item.Uri,Method.Put) { RequestFormat = DataFormat.Xml };
            request.AddHeader("Content-Type", "application/xml");
            request.AddXmlBody(lprMasterDataChanged);
            return request;
        }

        /// <summary>
        /// Checks MasterDataChanged events for rights and create new filtered object
        /// </summary>
        internal LPRMasterDataChanged FilterMasterDataEventsForUser(LprMasterDataChanged changedMasterData, long userID)
        {
            var masterData = new LPRMasterDataChanged();

            // If a rights check or conversion throws, the error is logged and the entries
            // collected so far are still returned.
            try
            {
                foreach (var item in changedMasterData.ChangedList)
                {
                    if (IsUserAuthorized(userID, item, RightType.Change))
                    {
                        masterData.MasterDataChangedList.Add(Convert(item));
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("FilterMasterDataEventsForUser", " Exception occurred: " + ex);
            }
            return masterData;
        }

        /// <summary>
        /// Convert HW Entry to HTTP Entry
        /// </summary>
        private static LPRMasterDataChangedList Convert(LprMasterDataChangedEntry entry)
        {
            var masterData = new LPRMasterDataChangedList
            {
                LicensePlateText = entry.LicensePlateText, 
                CountryCode = entry.CountryCode
            };

            // GroupID encodes group membership in one value: no groups gives -1, exactly one gives
            // that group's ID, and several give -2.
            switch (entry.GroupIds.Count)
            {
                case 0:
                    masterData.GroupID = -1L;
                    break;
                case 1:
                    masterData.GroupID = entry.GroupIds.Single();
                    break;
                default:
                    masterData.GroupID = -2L;
                    break;
            }

            return masterData;
        }

        /// <summary>
        /// Checks if user is authorized by any group the lpr entry belongs to
        /// </summary>
        private bool IsUserAuthorized(long userID, LprMasterDataChangedEntry entry, params RightType[] types)
        {
            // An entry without groups is checked against group ID -1; otherwise rights on any one
            // of its groups are enough.
            return !entry.GroupIds.Any()
                ? GatewayServiceLogic.CheckUserRights(userID, -1L, types)
                : entry.GroupIds.Any(id => GatewayServiceLogic.CheckUserRights(userID, id, types));
        }
    }
}
