/*
 * WCF dispatch inspector that makes every reply carry an Access-Control-Allow-Origin header of
 * "*", unless the reply already sets a non-empty value for it. Requests are not inspected.
 */
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace SolneDor.GatewayService
{
    public class HttpMessageInspector : IDispatchMessageInspector
    {
        private string _accesControlAllowOriginHeader = "Access-Control-Allow-Origin";
        private string _accessControlAllowOriginHeaderValue = "*";


        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // not needed
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // An existing HTTP response property is amended in place, so headers set by the
            // operation are kept; a property under that name but of another type is left alone.
            if (reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out object property))
            {
                var http = property as HttpResponseMessageProperty;
                if (http != null)
                {
                    if (string.IsNullOrEmpty(http.Headers[_accesControlAllowOriginHeader]))
                    {
                        http.Headers[_accesControlAllowOriginHeader] = _accessControlAllowOriginHeaderValue;
                    }
                }
            }
            else
            {
                // Replies without an HTTP property get a new one holding only this header.
                var http = new HttpResponseMessageProperty();
                http.Headers.Add(_accesControlAllowOriginHeader, _accessControlAllowOriginHeaderValue);
                reply.Properties.Add(HttpResponseMessageProperty.Name, http);
            }
        }
    }
}
