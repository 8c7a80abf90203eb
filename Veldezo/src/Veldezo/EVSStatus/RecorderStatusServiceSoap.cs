namespace Veldezo.EVSStatus {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://videoos.net/2/XProtectCSRecorderStatus", ConfigurationName="EVSStatus.RecorderStatusServiceSoap")]
    public interface RecorderStatusServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://videoos.net/2/XProtectCSRecorderStatus/GetVersion", ReplyAction="*")]
        int GetVersion();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://videoos.net/2/XProtectCSRecorderStatus/GetVersion", ReplyAction="*")]
        System.IAsyncResult BeginGetVersion(System.AsyncCallback callback, object asyncState);
        
        int EndGetVersion(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://videoos.net/2/XProtectCSRecorderStatus/StartStatusSession", ReplyAction="*")]
        StartStatusSessionResponse StartStatusSession(StartStatusSessionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://videoos.net/2/XProtectCSRecorderStatus/StartStatusSession", ReplyAction="*")]
        System.IAsyncResult BeginStartStatusSession(StartStatusSessionRequest request, System.AsyncCallback callback, object asyncState);
        
        StartStatusSessionResponse EndStartStatusSession(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://videoos.net/2/XProtectCSRecorderStatus/StopStatusSession", ReplyAction="*")]
        StopStatusSessionResponse StopStatusSession(StopStatusSessionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://videoos.net/2/XProtectCSRecorderStatus/StopStatusSession", ReplyAction="*")]
        System.IAsyncResult BeginStopStatusSession(StopStatusSessionRequest request, System.AsyncCallback callback, object asyncState);
        
        StopStatusSessionResponse EndStopStatusSession(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://videoos.net/2/XProtectCSRecorderStatus/SubscribeEventStatus", ReplyAction="*")]
        SubscribeEventStatusResponse SubscribeEventStatus(SubscribeEventStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://videoos.net/2/XProtectCSRecorderStatus/SubscribeEventStatus", ReplyAction="*")]
        System.IAsyncResult BeginSubscribeEventStatus(SubscribeEventStatusRequest request, System.AsyncCallback callback, object asyncState);
        
        SubscribeEventStatusResponse EndSubscribeEventStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://videoos.net/2/XProtectCSRecorderStatus/SubscribeDeviceStatus", ReplyAction="*")]
        SubscribeDeviceStatusResponse SubscribeDeviceStatus(SubscribeDeviceStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://videoos.net/2/XProtectCSRecorderStatus/SubscribeDeviceStatus", ReplyAction="*")]
        System.IAsyncResult BeginSubscribeDeviceStatus(SubscribeDeviceStatusRequest request, System.AsyncCallback callback, object asyncState);
        
        SubscribeDeviceStatusResponse EndSubscribeDeviceStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://videoos.net/2/XProtectCSRecorderStatus/SubscribeConfigurationStatus", ReplyAction="*")]
        SubscribeConfigurationStatusResponse SubscribeConfigurationStatus(SubscribeConfigurationStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://videoos.net/2/XProtectCSRecorderStatus/SubscribeConfigurationStatus", ReplyAction="*")]
        System.IAsyncResult BeginSubscribeConfigurationStatus(SubscribeConfigurationStatusRequest request, System.AsyncCallback callback, object asyncState);
        
        SubscribeConfigurationStatusResponse EndSubscribeConfigurationStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://videoos.net/2/XProtectCSRecorderStatus/GetStatus", ReplyAction="*")]
        GetStatusResponse GetStatus(GetStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://videoos.net/2/XProtectCSRecorderStatus/GetStatus", ReplyAction="*")]
        System.IAsyncResult BeginGetStatus(GetStatusRequest request, System.AsyncCallback callback, object asyncState);
        
        GetStatusResponse EndGetStatus(System.IAsyncResult result);
    }
}
