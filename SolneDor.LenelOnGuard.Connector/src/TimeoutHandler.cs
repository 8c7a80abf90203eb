using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SolneDor.LenelOnGuard.Connector
{
    /// <summary>
    /// Gives each request the timeout set on it with SetTimeout and reports its expiry as a
    /// TimeoutException; a request without one runs under the client's own timeout.
    /// </summary>
    public class TimeoutHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var timeout = request.GetTimeout();
            if (timeout == null)
            {
                return await base.SendAsync(request, cancellationToken);
            }

            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeoutSource.CancelAfter(timeout.Value);
                try
                {
                    return await base.SendAsync(request, timeoutSource.Token);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TimeoutException($"Request {request.RequestUri} timed out after {timeout.Value}.");
                }
            }
        }
    }

    public static class HttpRequestMessageExtensions
    {
        private const string TIMEOUT_PROPERTY = "RequestTimeout";

        public static void SetTimeout(this HttpRequestMessage request, TimeSpan timeout)
        {
            request.Properties[TIMEOUT_PROPERTY] = timeout;
        }

        public static TimeSpan? GetTimeout(this HttpRequestMessage request)
        {
            return request.Properties.TryGetValue(TIMEOUT_PROPERTY, out var timeout) ? (TimeSpan?)timeout : null;
        }
    }
}
