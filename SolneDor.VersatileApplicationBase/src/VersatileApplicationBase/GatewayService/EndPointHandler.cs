/*
 * Adds two HTTPS endpoints for GatewayServiceLogic to a WCF host. One is a SOAP endpoint at
 * "GatewayService" over BasicHttpBinding, and the other is a REST endpoint at "GatewayServiceRest"
 * over WebHttpBinding with two extra endpoint behaviors. The host also gets HTTPS-only metadata
 * publishing and throttling limits that scale with the processor count. The method must run before
 * the host is opened, because WCF rejects endpoint and behavior changes after that.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    internal class EndPointHandler
    {
        internal void AddEndPoints(ServiceHost selfHost)
        {
            var metadataBehaviorHttps = new ServiceMetadataBehavior
            {
                HttpGetEnabled = false,
                HttpsGetEnabled = true
            };
            var serviceThrottlingBehavior = new ServiceThrottlingBehavior
            {
                MaxConcurrentCalls = 16 * Environment.ProcessorCount,
                MaxConcurrentSessions = 100 * Environment.ProcessorCount
            };
            // Instances are allowed for every concurrent call plus every session. For example, 8
            // processors gives 128 calls, 800 sessions and 928 instances.
            serviceThrottlingBehavior.MaxConcurrentInstances = serviceThrottlingBehavior.MaxConcurrentCalls
                                                               + serviceThrottlingBehavior.MaxConcurrentSessions;

            var httpsBasicBinding =
                new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            // Transport mode means the endpoint is served only over HTTPS, and the None credential
            // type means clients send no certificate or HTTP credential.
            httpsBasicBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            httpsBasicBinding.Namespace = "https://SolneDor.GatewayService";
            // These Int32 and Int64 maximums remove the binding's message-size and XML reader
            // limits in practice.
            httpsBasicBinding.MaxReceivedMessageSize = Int32.MaxValue;
            httpsBasicBinding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            httpsBasicBinding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            httpsBasicBinding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            httpsBasicBinding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            httpsBasicBinding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            httpsBasicBinding.MaxBufferPoolSize = Int64.MaxValue;

            selfHost.AddServiceEndpoint(typeof(GatewayServiceLogic), httpsBasicBinding, "GatewayService");

            selfHost.Description.Behaviors.Add(metadataBehaviorHttps);

            selfHost.Description.Behaviors.Add(serviceThrottlingBehavior);

            var httpsWebBinding = new WebHttpBinding(WebHttpSecurityMode.Transport);
            httpsWebBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;


            // This lets the REST endpoint answer cross-domain script requests (JSONP) in addition
            // to ordinary web calls.
            httpsWebBinding.CrossDomainScriptAccessEnabled = true;
            httpsWebBinding.Namespace = "https://SolneDor.GatewayService";
            httpsWebBinding.MaxReceivedMessageSize = Int32.MaxValue;
            httpsWebBinding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            httpsWebBinding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            httpsWebBinding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            httpsWebBinding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            httpsWebBinding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            httpsWebBinding.MaxBufferPoolSize = Int64.MaxValue;

            var ep = selfHost.AddServiceEndpoint(typeof(GatewayServiceLogic), httpsWebBinding, "GatewayServiceRest");
            // Both custom behaviors are added only to the REST endpoint, so the SOAP endpoint runs
            // without them.
            ep.Behaviors.Add(new CustomHttpBehavior());
            ep.Behaviors.Add(new HttpMessageInspectorBehavior());
        }
    }
}
