using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace SolneDor.UpdateServerImpl.Helper
{
    /// <summary>
    /// Adds the <see cref="HttpMessageInspector"/> to the service side of an endpoint, as the
    /// gateway service's behavior of the same name does.
    /// </summary>
    public class HttpMessageInspectorBehavior : IEndpointBehavior
    {
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new HttpMessageInspector());
        }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}
