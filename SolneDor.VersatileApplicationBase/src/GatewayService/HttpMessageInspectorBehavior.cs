using System;
using System.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Class adds to an endpoint the functionality to inspect incoming messages.
    /// </summary>
    public class HttpMessageInspectorBehavior : IEndpointBehavior
    {
        #region IEndpointBehavior members

        /// <summary>
        /// Implements IEndpointBehavior. Does nothing.
        /// </summary>
        /// <param name="endpoint">The endpoint to modify.</param>
        /// <param name="clientRuntime">The client runtime to be customized.</param>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
        }
        /// <summary>
        /// Implements IEndpointBehavior. Does nothing.
        /// </summary>
        /// <param name="endpoint">The endpoint that is to be customized.</param>
        /// <param name="bindingParameters">The parameters that an endpoint needs to support the behavior. This is used to pass custom information to binding elements.</param>
        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters) { }
       
        /// <summary>
        /// Implements IEndpointBehavior. Adds an instance of HttpMessageInspector
        /// to the message inspectors of the dispatch runtime.
        /// </summary>
        /// <param name="endpoint">The endpoint that is to be customized.</param>
        /// <param name="endpointDispatcher">The endpoint dispatcher to be modified.</param>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // A new inspector is created for each endpoint the behavior is applied to, so no
            // inspector instance is shared between endpoints.
            HttpMessageInspector httpMessageInspector = new HttpMessageInspector();
            // Only the dispatch (service) side is customized; ApplyClientBehavior is empty, so
            // client proxies using this behavior get no inspector.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(httpMessageInspector);
        }
        /// <summary>
        /// Implements IEndpointBehavior. Does nothing.
        /// </summary>
        /// <param name="endpoint">The endpoint to validate.</param>
        public void Validate(ServiceEndpoint endpoint) { }
        #endregion
    }

    /// <summary>
    /// Class adds message inspector functionality to an endpoint through a behavior.
    /// </summary>
    public class HttpMessageInspectorBehaviorExtensionElement : BehaviorExtensionElement
    {
        /// <summary>
        /// Overrides ConfigurationElement. Returns BehaviorType for HttpMessageInspectorBehavior.
        /// </summary>
        public override Type BehaviorType
        {
            // WCF uses this type to map the configuration extension element to the behavior class
            // it builds.
            get { return typeof(HttpMessageInspectorBehavior); }
        }

        /// <summary>
        /// Overrides BehaviorExtensionElement. Returns a new HttpMessageInspectorBehavior.
        /// </summary>
        protected override object CreateBehavior()
        {
            // Called by WCF while reading configuration; each call returns a fresh behavior with
            // no settings taken from the element.
            return new HttpMessageInspectorBehavior();
        }
    }
}
