/*
 * Answers the camera's login call, a GET to /auth/v1.0. It checks the user and key headers against
 * the credentials configured on the connector entity. On success it adds a new token from the
 * shared TokenHandler and the storage base URL that later requests are sent to. Since this handler
 * sets ValidateRequestToken to false, it is reachable before the client holds a token.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;
using System.Net.Http;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler
{
    public class AuthRequestHandler : IRequestHandler
    {
        public const string USER_NAME_TAG = "X-Auth-User";
        public const string PASSWORD_TAG = "X-Auth-Key";
        public const string TOKEN_TAG = "X-Auth-Token";
        private const string STORAGE_URL_TAG = "X-Storage-Url";

        public bool ValidateRequestToken => false; // "must not" because this is the authorization request handler

        private readonly RuntimeAxisBodyCamConnector _entity;
        private readonly TokenHandler _tokenHandler;

        public AuthRequestHandler(TokenHandler tokenHandler, RuntimeAxisBodyCamConnector entity)
        {
            _tokenHandler = tokenHandler;
            _entity = entity;
        }


        public AxisHttpStatusCode HandleRequest(IHttpRequest request, IHttpResponse response)
        {
            // CanHandleRequest already requires GET, so this check only matters if the handler is
            // called without that match.
            if (request.HttpMethod != HttpMethod.Get.Method) return AxisHttpStatusCode.BAD_REQUEST;

            var user = request.Headers.Get(USER_NAME_TAG);
            var password = request.Headers.Get(PASSWORD_TAG);
            // Blank or missing headers get the same UNAUTHORIZED as wrong ones, so the response
            // does not reveal which check failed.
            if (string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(password))
            {
                return AxisHttpStatusCode.UNAUTHORIZED;
            }

            // string.Equals is an ordinal, case-sensitive comparison here and for the password
            // below.
            if (!user.Equals(_entity.UserName))
            {
                return AxisHttpStatusCode.UNAUTHORIZED;
            }

            if (!password.Equals(_entity.Password))
            {
                return AxisHttpStatusCode.UNAUTHORIZED;
            }

            var protocol = _entity.HttpsCertificate.EnableSsl ? "https" : "http";
            response.AppendHeader(TOKEN_TAG, _tokenHandler.CreateToken());
            response.AppendHeader(STORAGE_URL_TAG, $"{protocol}://{_entity.IpAddress}:{_entity.ListeningPort}{"/v1.0/storage"}");
            
            return AxisHttpStatusCode.OK;
        }

        public bool CanHandleRequest(IHttpRequest request)
        {
            // Only an exact RawUrl matches, so a query string or a trailing slash makes this
            // handler decline.
            return request.HttpMethod == HttpMethod.Get.Method 
                   && request.RawUrl.Equals("/auth/v1.0");
        }
    }
}
