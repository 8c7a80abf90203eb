using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.LicenseWebService
{
    [ServiceContract(Namespace = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract",
        ConfigurationName = "LicenseWebService.PublicClientWebService")]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface PublicClientWebService
    {
        [OperationContract(
            Action =
                "http://www.solnedor.example/LicMgr/PublicClientAccess/contract/PublicClientWebService/personalizeINRRequest",
            ReplyAction =
                "http://www.solnedor.example/LicMgr/PublicClientAccess/contract/PublicClientWebService/personalizeINRResponse")]
        [FaultContract(typeof(InrNotFound),
             Action = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract/PublicClientWebService/personalizeINR/Fault/InrNotFoundException",
             Name= "InrNotFoundException", Namespace = "http://www.solnedor.example/LicMgr/Exception")]
        [FaultContract(typeof(AlreadyPersonalizedException),
             Action = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract/PublicClientWebService/personalizeINR/Fault/AlreadyPersonalizedException",
             Name = "AlreadyPersonalizedException", Namespace = "http://www.solnedor.example/LicMgr/Exception")]
        [return: MessageParameter(Name = "return")]
        personalizeINRResponse personalizeINR(personalizeINRRequest request);

        [OperationContract(
            Action =
                "http://www.solnedor.example/LicMgr/PublicClientAccess/contract/PublicClientWebService/getLicenseKeyRequest",
            ReplyAction =
                "http://www.solnedor.example/LicMgr/PublicClientAccess/contract/PublicClientWebService/getLicenseKeyResponse")]
        [FaultContract(typeof(InrNotFound),
             Action = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract/PublicClientWebService/getLicenseKey/Fault/InrNotFoundException",
             Name = "InrNotFoundException", Namespace = "http://www.solnedor.example/LicMgr/Exception")]
        [FaultContract(typeof(NotPersonalizedException),
             Action = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract/PublicClientWebService/getLicenseKey/Fault/NotPersonalizedException",
             Name = "NotPersonalizedException", Namespace = "http://www.solnedor.example/LicMgr/Exception")]
        [FaultContract(typeof(ProductIdChangedException),
             Action = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract/PublicClientWebService/getLicenseKey/Fault/ProductIdChangedException",
             Name = "ProductIdChangedException", Namespace = "http://www.solnedor.example/LicMgr/Exception")]
        [return: MessageParameter(Name = "return")]
        getLicenseKeyResponse getLicenseKey(getLicenseKeyRequest request);
    }
}
