/*
 * Accepts PUT and POST uploads under the Devices storage path without reading their bodies, and
 * answers ACCEPTED to every request it matches.
 */
using System.Linq.Expressions;
using System.Xml.Serialization;
using RestSharp;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;
using System.Net.Http;
using System;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler
{
    public class DeviceRequestHandler : IRequestHandler
    {
        public bool ValidateRequestToken => true;

        public AxisHttpStatusCode HandleRequest(IHttpRequest request, IHttpResponse response)
        {
            return AxisHttpStatusCode.ACCEPTED;
        }

        public bool CanHandleRequest(IHttpRequest request)
        {
            // This is an ordinal prefix test, so /v1.0/storage/Devices/abc matches, and so does
            // /v1.0/storage/DevicesX.
            return (request.HttpMethod == HttpMethod.Put.Method
                       || request.HttpMethod == HttpMethod.Post.Method)
                   && request.RawUrl.StartsWith("/v1.0/storage/Devices", StringComparison.Ordinal);
        }

    }
}
