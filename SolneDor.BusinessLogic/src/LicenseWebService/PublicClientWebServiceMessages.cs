using System.Runtime.Serialization;
using System.ServiceModel;

namespace SolneDor.BusinessLogic.LicenseWebService
{
    // The message and fault contracts of the licence manager's PublicClientWebService: each operation sends and returns one
    // encrypted byte array; the faults tell why the licence server refused.

    [MessageContract(WrapperName = "personalizeINR", WrapperNamespace = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract", IsWrapped = true)]
    public class personalizeINRRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        public byte[] encryptedData;
    }

    [MessageContract(WrapperName = "personalizeINRResponse", WrapperNamespace = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract", IsWrapped = true)]
    public class personalizeINRResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        public byte[] @return;
    }

    [MessageContract(WrapperName = "getLicenseKey", WrapperNamespace = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract", IsWrapped = true)]
    public class getLicenseKeyRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        public byte[] encryptedData;
    }

    [MessageContract(WrapperName = "getLicenseKeyResponse", WrapperNamespace = "http://www.solnedor.example/LicMgr/PublicClientAccess/contract", IsWrapped = true)]
    public class getLicenseKeyResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        public byte[] @return;
    }

    [DataContract(Name = "InrNotFoundException", Namespace = "http://www.solnedor.example/LicMgr/Exception")]
    public class InrNotFound
    {
    }

    [DataContract(Name = "AlreadyPersonalizedException", Namespace = "http://www.solnedor.example/LicMgr/Exception")]
    public class AlreadyPersonalizedException
    {
    }

    [DataContract(Name = "NotPersonalizedException", Namespace = "http://www.solnedor.example/LicMgr/Exception")]
    public class NotPersonalizedException
    {
    }

    [DataContract(Name = "ProductIdChangedException", Namespace = "http://www.solnedor.example/LicMgr/Exception")]
    public class ProductIdChangedException
    {
    }
}
