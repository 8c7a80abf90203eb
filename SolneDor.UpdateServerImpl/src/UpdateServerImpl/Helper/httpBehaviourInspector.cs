using System.ServiceModel.Dispatcher;
using System.ServiceModel.Configuration;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SolneDor.UpdateServerImpl.Helper
{
    /// <summary>
    /// Adds a CORS allow-origin header to every reply so browser clients on other origins can read
    /// responses.
    /// </summary>
    public class HttpMessageInspector : IDispatchMessageInspector
    {
        /// <summary>
        /// Additionals the headers.
        /// </summary>
        private string _accesControlAllowOriginHeader = "Access-Control-Allow-Origin";
        /// <summary>
        /// Additionals the headers.
        /// </summary>
        private string _accessControlAllowOriginHeaderValue = "*";

        /// <inheritdoc />
        /// <summary>
        /// Headers the replace.
        /// </summary>
        /// <param name="reply">The reply.</param>
        public void BeforeSendReply(ref Message reply, object correlationState)

        {
            // find the current response if it was set
            if (reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out var responseObject))
            {
                // if there is an existing response header
                if (responseObject is HttpResponseMessageProperty resHeader)
                {
                    // An allow-origin value set earlier by the operation is kept and not
                    // overwritten.
                    if (String.IsNullOrEmpty(resHeader.Headers[_accesControlAllowOriginHeader]))
                    {
                        resHeader.Headers[_accesControlAllowOriginHeader] =
                            _accessControlAllowOriginHeaderValue;
                    }

                }
                // if there is no HttpResponseMessageProperty in the message
                // create one, add header and append to the message
            }
            else
            {
                // No HTTP response property exists yet, so one is created, carrying only this
                // header.
                var resHeader = new HttpResponseMessageProperty();
                resHeader.Headers.Add(_accesControlAllowOriginHeader, _accessControlAllowOriginHeaderValue);
                reply.Properties.Add(HttpResponseMessageProperty.Name, resHeader);
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// After the receive request method.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="instanceContext">The instance context.</param>
        /// <returns>Object.</returns>
        public object AfterReceiveRequest(
          ref Message request,
          IClientChannel channel,
          InstanceContext instanceContext)
        {
            // No correlation state is needed; BeforeSendReply does not use it.
            return null;
        }

    }

    /// <inheritdoc />
    /// <summary>
    /// Http message inspector behavior extension. Inherit from BehaviorExtensionElement.
    /// Must configured in the App.config in case of self hosting of the UploadService.
    /// </summary>
    public class HttpMessageInspectorBehaviorExtensionElement : BehaviorExtensionElement
    {
        /// <inheritdoc />
        /// <summary>
        /// Gets the behavior type.
        /// </summary>
        /// <value>The type of the behavior.</value>
        public override Type BehaviorType
        {
            // The behavior type is not shown here; it must apply HttpMessageInspector for the
            // header to be added.
            get { return typeof(HttpMessageInspectorBehavior); }
        }

        /// <inheritdoc />
        /// <summary>
        /// Creates the behavior.
        /// </summary>
        /// <returns>Object.</returns>
        protected override object CreateBehavior()
        {
            return new HttpMessageInspectorBehavior();
        }

    }
}
