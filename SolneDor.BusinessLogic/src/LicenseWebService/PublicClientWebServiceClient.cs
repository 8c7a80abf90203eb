namespace SolneDor.BusinessLogic.LicenseWebService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PublicClientWebServiceClient : System.ServiceModel.ClientBase<SolneDor.BusinessLogic.LicenseWebService.PublicClientWebService>, SolneDor.BusinessLogic.LicenseWebService.PublicClientWebService {
        
        public PublicClientWebServiceClient() {
        }
        
        public PublicClientWebServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PublicClientWebServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PublicClientWebServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PublicClientWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneDor.BusinessLogic.LicenseWebService.personalizeINRResponse SolneDor.BusinessLogic.LicenseWebService.PublicClientWebService.personalizeINR(SolneDor.BusinessLogic.LicenseWebService.personalizeINRRequest request) {
            return base.Channel.personalizeINR(request);
        }

        public byte[] personalizeINR(byte[] encryptedData) {
            SolneDor.BusinessLogic.LicenseWebService.personalizeINRRequest inValue = new SolneDor.BusinessLogic.LicenseWebService.personalizeINRRequest();
            inValue.encryptedData = encryptedData;
            SolneDor.BusinessLogic.LicenseWebService.personalizeINRResponse retVal = ((SolneDor.BusinessLogic.LicenseWebService.PublicClientWebService)(this)).personalizeINR(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneDor.BusinessLogic.LicenseWebService.getLicenseKeyResponse SolneDor.BusinessLogic.LicenseWebService.PublicClientWebService.getLicenseKey(SolneDor.BusinessLogic.LicenseWebService.getLicenseKeyRequest request) {
            return base.Channel.getLicenseKey(request);
        }
        
        public byte[] getLicenseKey(byte[] encryptedData) {
            SolneDor.BusinessLogic.LicenseWebService.getLicenseKeyRequest inValue = new SolneDor.BusinessLogic.LicenseWebService.getLicenseKeyRequest();
            inValue.encryptedData = encryptedData;
            SolneDor.BusinessLogic.LicenseWebService.getLicenseKeyResponse retVal = ((SolneDor.BusinessLogic.LicenseWebService.PublicClientWebService)(this)).getLicenseKey(inValue);
            return retVal.@return;
        }
    }
}
