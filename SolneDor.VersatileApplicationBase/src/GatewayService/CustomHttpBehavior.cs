/*
 * Lets WCF configuration attach a WebHttpBehavior variant whose query-string converter is
 * CustomQueryStringConverter. The extension element creates the behavior, and the behavior hands
 * every operation a new converter instance.
 */
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace SolneDor.GatewayService
{

    public class CustomHttpBehaviorExtensionElement : BehaviorExtensionElement
    {
        protected override object CreateBehavior()
        {
            return new CustomHttpBehavior();
        }

        public override System.Type BehaviorType => typeof(CustomHttpBehavior);
    }

    public class CustomHttpBehavior : WebHttpBehavior
    {
        protected override QueryStringConverter GetQueryStringConverter(System.ServiceModel.Description.OperationDescription operationDescription)
        {
            return new CustomQueryStringConverter();
        }
    }
}
