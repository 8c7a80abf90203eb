/*
 * Web client whose requests can carry a timeout in milliseconds and a connection cap; each applies
 * only when set, and non-HTTP requests pass through untouched.
 */
using System;
using System.Net;

namespace VAPIXDriver
{
    public class ConfigurableWebClient : WebClient
    {
        public int? Timeout { get; set; }
        public int? ConnectionLimit { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);

            HttpWebRequest httpRequest = request as HttpWebRequest;
            if (httpRequest == null)
            {
                return request;
            }

            if (Timeout != null)
            {
                httpRequest.Timeout = Timeout.Value;
            }
            if(ConnectionLimit != null)
            {
                // The cap goes on the host's shared service point, so it also limits other
                // requests to that host.
                httpRequest.ServicePoint.ConnectionLimit = ConnectionLimit.Value;
            }
            return httpRequest;
        }
    }
}
