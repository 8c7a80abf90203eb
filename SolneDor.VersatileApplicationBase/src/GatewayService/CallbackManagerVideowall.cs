/*
 * Broadcasts videowall layer changes to every registered callback endpoint not marked ToDelete,
 * with no per-user filtering. Each send uses a new RestClient whose UserAgent carries the session
 * ID and sends the layer info as an XML PUT. A continuation then updates the entry's penalty in
 * the inherited CallbackList.
 */
using RestSharp;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Net;
using System.Threading.Tasks;
using SolneDor.VersatileApplicationBase.GatewayService;

namespace SolneDor.GatewayService
{
    public class CallbackManagerVideowall : CallbackManagerBase
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(CallbackManagerVideowall));

        internal CallbackManagerVideowall(IGatewayServiceLogic gatewayServiceLogic, ITimeService timeService, ITimer timer) : base(gatewayServiceLogic, timeService, timer)
        {
        }

        /// <summary>
        /// Builds a PUT to the entry's Uri, resolved against the client's BaseUrl, with the object
        /// serialized as the XML body.
        /// </summary>
        private static RestRequest CreateRestRequest(CallbackEntry item, object filteredEvent)
        {
            var rr = new RestRequest(item.Uri, Method.Put);
            rr.RequestFormat = DataFormat.Xml;
            rr.AddHeader("Content-Type", "application/xml");
            rr.AddXmlBody(filteredEvent);
            return rr;
        }

        private void SendVideowallEventResponse(Task<RestResponse> taskResponse, string userAgent)
        {
            try
            {
                // A faulted request rethrows here and is logged by the catch without touching the
                // penalty.
                var response = taskResponse.Result;
                // Looking the entry up by session ID handles the case where it was deleted while
                // the request was pending.
                CallbackEntry entry = CallbackList.GetEntryOrDefault(userAgent);

                if (entry != null)
                {
                    // reset penalty
                    if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.NoContent)
                    {
                        // Only a completed request answered with 204 No Content counts as
                        // delivered and resets the penalty to 5.
                        entry.Penalty = 5;
                    }
                    else
                    {
                        // Any other result subtracts one; starting at 5, the fifth consecutive
                        // failure reaches 0 and marks the entry ToDelete.
                        entry.Penalty--;

                        if (entry.Penalty < 1)
                        {
                            entry.ToDelete = true;
                        }

                        _log.Warn(nameof(SendVideowallEventResponse),
                            $" Sent videowall changes to session {entry.UserSessionID} failed. Response was: {response.ResponseStatus} {response.ErrorMessage}");
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(nameof(SendVideowallEventResponse), " Exception occurred: " + e);
            }
        }

        public void SendVideowallEvent(VideoWallLayerInfo videowall)
        {
            foreach (var entry in CallbackList.GetAllEntries())
            {
                if (!entry.ToDelete)
                {
                    var options = new RestClientOptions()
                    {
                        UserAgent = entry.UserSessionID,
                        BaseUrl = new Uri(entry.BaseURL)
                    };

                    var client = new RestClient(options);
                    var request = CreateRestRequest(entry, videowall);

                    _log.Info(nameof(SendVideowallEvent), $" Sending videowall changes to session " + entry.UserSessionID);
                    // The request is not awaited, so the loop sends the same layer object to every
                    // entry without waiting for replies.
                    client.ExecuteAsync(request).ContinueWith(t => SendVideowallEventResponse(t, options.UserAgent));
                }
            }
        }
    }
}
