using System;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// The description of the gateway contract and its operations, as the contract states it for the users of the SOAP
    /// and REST interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Method)]
    public class WsdlDocumentationAttribute : Attribute
    {
        public WsdlDocumentationAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    /// <summary>
    /// The description of one parameter or of the return value of a gateway operation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class WsdlParamOrReturnDocumentationAttribute : Attribute
    {
        public WsdlParamOrReturnDocumentationAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
