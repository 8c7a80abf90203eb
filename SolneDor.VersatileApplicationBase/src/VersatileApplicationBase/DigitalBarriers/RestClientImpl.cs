using System;
using System.IO;
using System.Net;
using System.Text;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
    /// <summary>The HTTP methods of the analytics server's REST calls.</summary>
    public enum HttpVerb
    {
        GET,
        POST,
        PUT,
        DELETE
    }

    /// <summary>One HTTP(S) call to the analytics server: a request and its answer, or a stream read as it comes.</summary>
    public interface IRestClient
    {
        string EndPoint { get; set; }

        HttpVerb Method { get; set; }

        /// <summary>Sends the request (postData as a form body unless it is empty) and returns the answer's text.</summary>
        string MakeRequest(string endPoint, HttpVerb method, string postData);

        IAsyncResult BeginGetResponseStream(AsyncCallback callback, object state);

        Stream EndGetResponseStream(IAsyncResult asyncResult);

        void Abort();
    }

    /// <summary>The REST calls on HttpWebRequest; an answer with an error status still returns its text.</summary>
    public class RestClientImpl : IRestClient
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(RestClientImpl));

        private readonly string _logIdentifier;
        private HttpWebRequest _request;

        public RestClientImpl(string logIdentifier, string endPoint, HttpVerb method, string postData)
        {
            _logIdentifier = logIdentifier;
            EndPoint = endPoint;
            Method = method;
            PostData = postData;
        }

        public string EndPoint { get; set; }

        public HttpVerb Method { get; set; }

        public string PostData { get; set; }

        public string MakeRequest(string endPoint, HttpVerb method, string postData)
        {
            EndPoint = endPoint;
            Method = method;
            PostData = postData;
            var request = CreateRequest();
            if (!string.IsNullOrEmpty(PostData) && Method != HttpVerb.GET)
            {
                byte[] body = Encoding.UTF8.GetBytes(PostData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
                Log.Info(nameof(MakeRequest), _logIdentifier, $"{Method} {EndPoint}: {(int)response.StatusCode} {response.StatusDescription}");
            }

            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public IAsyncResult BeginGetResponseStream(AsyncCallback callback, object state)
        {
            return CreateRequest().BeginGetResponse(callback, state);
        }

        public Stream EndGetResponseStream(IAsyncResult asyncResult)
        {
            return _request.EndGetResponse(asyncResult).GetResponseStream();
        }

        public void Abort()
        {
            _request?.Abort();
        }

        private HttpWebRequest CreateRequest()
        {
            _request = (HttpWebRequest)WebRequest.Create(EndPoint);
            _request.Method = Method.ToString();
            return _request;
        }
    }
}
