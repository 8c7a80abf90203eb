namespace Veldezo.EVSStatus {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class RecorderStatusServiceSoapClient : System.ServiceModel.ClientBase<Veldezo.EVSStatus.RecorderStatusServiceSoap>, Veldezo.EVSStatus.RecorderStatusServiceSoap {
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate onBeginGetVersionDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate onEndGetVersionDelegate;
        
        private System.Threading.SendOrPostCallback onGetVersionCompletedDelegate;

        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate onBeginStartStatusSessionDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate onEndStartStatusSessionDelegate;
        
        private System.Threading.SendOrPostCallback onStartStatusSessionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate onBeginStopStatusSessionDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate onEndStopStatusSessionDelegate;
        
        private System.Threading.SendOrPostCallback onStopStatusSessionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate onBeginSubscribeEventStatusDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate onEndSubscribeEventStatusDelegate;
        
        private System.Threading.SendOrPostCallback onSubscribeEventStatusCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate onBeginSubscribeDeviceStatusDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate onEndSubscribeDeviceStatusDelegate;
        
        private System.Threading.SendOrPostCallback onSubscribeDeviceStatusCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate onBeginSubscribeConfigurationStatusDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate onEndSubscribeConfigurationStatusDelegate;
        
        private System.Threading.SendOrPostCallback onSubscribeConfigurationStatusCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate onBeginGetStatusDelegate;
        
        private System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate onEndGetStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetStatusCompletedDelegate;
        
        /// <remarks/>
        public RecorderStatusServiceSoapClient() {
        }
        
        /// <remarks/>
        public RecorderStatusServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public RecorderStatusServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public RecorderStatusServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public RecorderStatusServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public event System.EventHandler<GetVersionCompletedEventArgs> GetVersionCompleted;
        
        /// <remarks/>
        public event System.EventHandler<StartStatusSessionCompletedEventArgs> StartStatusSessionCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> StopStatusSessionCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SubscribeEventStatusCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SubscribeDeviceStatusCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SubscribeConfigurationStatusCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetStatusCompletedEventArgs> GetStatusCompleted;
        
        /// <remarks/>
        public int GetVersion() {
            return base.Channel.GetVersion();
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetVersion(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetVersion(callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int EndGetVersion(System.IAsyncResult result) {
            return base.Channel.EndGetVersion(result);
        }
        
        private System.IAsyncResult OnBeginGetVersion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginGetVersion(callback, asyncState);
        }
        
        private object[] OnEndGetVersion(System.IAsyncResult result) {
            int retVal = this.EndGetVersion(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetVersionCompleted(object state) {
            if ((this.GetVersionCompleted != null)) {
                System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetVersionCompleted(this, new GetVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetVersionAsync() {
            this.GetVersionAsync(null);
        }
        
        /// <remarks/>
        public void GetVersionAsync(object userState) {
            if ((this.onBeginGetVersionDelegate == null)) {
                this.onBeginGetVersionDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate(this.OnBeginGetVersion);
            }
            if ((this.onEndGetVersionDelegate == null)) {
                this.onEndGetVersionDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate(this.OnEndGetVersion);
            }
            if ((this.onGetVersionCompletedDelegate == null)) {
                this.onGetVersionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetVersionCompleted);
            }
            base.InvokeAsync(this.onBeginGetVersionDelegate, null, this.onEndGetVersionDelegate, this.onGetVersionCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.StartStatusSessionResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.StartStatusSession(Veldezo.EVSStatus.StartStatusSessionRequest request) {
            return base.Channel.StartStatusSession(request);
        }
        
        /// <remarks/>
        public System.Guid StartStatusSession(string token) {
            Veldezo.EVSStatus.StartStatusSessionRequest inValue = new Veldezo.EVSStatus.StartStatusSessionRequest();
            inValue.Body = new Veldezo.EVSStatus.StartStatusSessionRequestBody();
            inValue.Body.token = token;
            Veldezo.EVSStatus.StartStatusSessionResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).StartStatusSession(inValue);
            return retVal.Body.StartStatusSessionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Veldezo.EVSStatus.RecorderStatusServiceSoap.BeginStartStatusSession(Veldezo.EVSStatus.StartStatusSessionRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginStartStatusSession(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginStartStatusSession(string token, System.AsyncCallback callback, object asyncState) {
            Veldezo.EVSStatus.StartStatusSessionRequest inValue = new Veldezo.EVSStatus.StartStatusSessionRequest();
            inValue.Body = new Veldezo.EVSStatus.StartStatusSessionRequestBody();
            inValue.Body.token = token;
            return ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).BeginStartStatusSession(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.StartStatusSessionResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.EndStartStatusSession(System.IAsyncResult result) {
            return base.Channel.EndStartStatusSession(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Guid EndStartStatusSession(System.IAsyncResult result) {
            Veldezo.EVSStatus.StartStatusSessionResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).EndStartStatusSession(result);
            return retVal.Body.StartStatusSessionResult;
        }
        
        private System.IAsyncResult OnBeginStartStatusSession(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            return this.BeginStartStatusSession(token, callback, asyncState);
        }
        
        private object[] OnEndStartStatusSession(System.IAsyncResult result) {
            System.Guid retVal = this.EndStartStatusSession(result);
            return new object[] {
                    retVal};
        }
        
        private void OnStartStatusSessionCompleted(object state) {
            if ((this.StartStatusSessionCompleted != null)) {
                System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.StartStatusSessionCompleted(this, new StartStatusSessionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void StartStatusSessionAsync(string token) {
            this.StartStatusSessionAsync(token, null);
        }
        
        /// <remarks/>
        public void StartStatusSessionAsync(string token, object userState) {
            if ((this.onBeginStartStatusSessionDelegate == null)) {
                this.onBeginStartStatusSessionDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate(this.OnBeginStartStatusSession);
            }
            if ((this.onEndStartStatusSessionDelegate == null)) {
                this.onEndStartStatusSessionDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate(this.OnEndStartStatusSession);
            }
            if ((this.onStartStatusSessionCompletedDelegate == null)) {
                this.onStartStatusSessionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnStartStatusSessionCompleted);
            }
            base.InvokeAsync(this.onBeginStartStatusSessionDelegate, new object[] {
                        token}, this.onEndStartStatusSessionDelegate, this.onStartStatusSessionCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.StopStatusSessionResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.StopStatusSession(Veldezo.EVSStatus.StopStatusSessionRequest request) {
            return base.Channel.StopStatusSession(request);
        }
        
        /// <remarks/>
        public void StopStatusSession(string token, System.Guid statusSessionId) {
            Veldezo.EVSStatus.StopStatusSessionRequest inValue = new Veldezo.EVSStatus.StopStatusSessionRequest();
            inValue.Body = new Veldezo.EVSStatus.StopStatusSessionRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            Veldezo.EVSStatus.StopStatusSessionResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).StopStatusSession(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Veldezo.EVSStatus.RecorderStatusServiceSoap.BeginStopStatusSession(Veldezo.EVSStatus.StopStatusSessionRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginStopStatusSession(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginStopStatusSession(string token, System.Guid statusSessionId, System.AsyncCallback callback, object asyncState) {
            Veldezo.EVSStatus.StopStatusSessionRequest inValue = new Veldezo.EVSStatus.StopStatusSessionRequest();
            inValue.Body = new Veldezo.EVSStatus.StopStatusSessionRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            return ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).BeginStopStatusSession(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.StopStatusSessionResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.EndStopStatusSession(System.IAsyncResult result) {
            return base.Channel.EndStopStatusSession(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndStopStatusSession(System.IAsyncResult result) {
            Veldezo.EVSStatus.StopStatusSessionResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).EndStopStatusSession(result);
        }
        
        private System.IAsyncResult OnBeginStopStatusSession(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Guid statusSessionId = ((System.Guid)(inValues[1]));
            return this.BeginStopStatusSession(token, statusSessionId, callback, asyncState);
        }
        
        private object[] OnEndStopStatusSession(System.IAsyncResult result) {
            this.EndStopStatusSession(result);
            return null;
        }
        
        private void OnStopStatusSessionCompleted(object state) {
            if ((this.StopStatusSessionCompleted != null)) {
                System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.StopStatusSessionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void StopStatusSessionAsync(string token, System.Guid statusSessionId) {
            this.StopStatusSessionAsync(token, statusSessionId, null);
        }
        
        /// <remarks/>
        public void StopStatusSessionAsync(string token, System.Guid statusSessionId, object userState) {
            if ((this.onBeginStopStatusSessionDelegate == null)) {
                this.onBeginStopStatusSessionDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate(this.OnBeginStopStatusSession);
            }
            if ((this.onEndStopStatusSessionDelegate == null)) {
                this.onEndStopStatusSessionDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate(this.OnEndStopStatusSession);
            }
            if ((this.onStopStatusSessionCompletedDelegate == null)) {
                this.onStopStatusSessionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnStopStatusSessionCompleted);
            }
            base.InvokeAsync(this.onBeginStopStatusSessionDelegate, new object[] {
                        token,
                        statusSessionId}, this.onEndStopStatusSessionDelegate, this.onStopStatusSessionCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.SubscribeEventStatusResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.SubscribeEventStatus(Veldezo.EVSStatus.SubscribeEventStatusRequest request) {
            return base.Channel.SubscribeEventStatus(request);
        }
        
        /// <remarks/>
        public void SubscribeEventStatus(string token, System.Guid statusSessionId, ArrayOfGuid eventIds) {
            Veldezo.EVSStatus.SubscribeEventStatusRequest inValue = new Veldezo.EVSStatus.SubscribeEventStatusRequest();
            inValue.Body = new Veldezo.EVSStatus.SubscribeEventStatusRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            inValue.Body.eventIds = eventIds;
            Veldezo.EVSStatus.SubscribeEventStatusResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).SubscribeEventStatus(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Veldezo.EVSStatus.RecorderStatusServiceSoap.BeginSubscribeEventStatus(Veldezo.EVSStatus.SubscribeEventStatusRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSubscribeEventStatus(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSubscribeEventStatus(string token, System.Guid statusSessionId, ArrayOfGuid eventIds, System.AsyncCallback callback, object asyncState) {
            Veldezo.EVSStatus.SubscribeEventStatusRequest inValue = new Veldezo.EVSStatus.SubscribeEventStatusRequest();
            inValue.Body = new Veldezo.EVSStatus.SubscribeEventStatusRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            inValue.Body.eventIds = eventIds;
            return ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).BeginSubscribeEventStatus(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.SubscribeEventStatusResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.EndSubscribeEventStatus(System.IAsyncResult result) {
            return base.Channel.EndSubscribeEventStatus(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndSubscribeEventStatus(System.IAsyncResult result) {
            Veldezo.EVSStatus.SubscribeEventStatusResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).EndSubscribeEventStatus(result);
        }
        
        private System.IAsyncResult OnBeginSubscribeEventStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Guid statusSessionId = ((System.Guid)(inValues[1]));
            ArrayOfGuid eventIds = ((ArrayOfGuid)(inValues[2]));
            return this.BeginSubscribeEventStatus(token, statusSessionId, eventIds, callback, asyncState);
        }
        
        private object[] OnEndSubscribeEventStatus(System.IAsyncResult result) {
            this.EndSubscribeEventStatus(result);
            return null;
        }
        
        private void OnSubscribeEventStatusCompleted(object state) {
            if ((this.SubscribeEventStatusCompleted != null)) {
                System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SubscribeEventStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void SubscribeEventStatusAsync(string token, System.Guid statusSessionId, ArrayOfGuid eventIds) {
            this.SubscribeEventStatusAsync(token, statusSessionId, eventIds, null);
        }
        
        /// <remarks/>
        public void SubscribeEventStatusAsync(string token, System.Guid statusSessionId, ArrayOfGuid eventIds, object userState) {
            if ((this.onBeginSubscribeEventStatusDelegate == null)) {
                this.onBeginSubscribeEventStatusDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate(this.OnBeginSubscribeEventStatus);
            }
            if ((this.onEndSubscribeEventStatusDelegate == null)) {
                this.onEndSubscribeEventStatusDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate(this.OnEndSubscribeEventStatus);
            }
            if ((this.onSubscribeEventStatusCompletedDelegate == null)) {
                this.onSubscribeEventStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubscribeEventStatusCompleted);
            }
            base.InvokeAsync(this.onBeginSubscribeEventStatusDelegate, new object[] {
                        token,
                        statusSessionId,
                        eventIds}, this.onEndSubscribeEventStatusDelegate, this.onSubscribeEventStatusCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.SubscribeDeviceStatusResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.SubscribeDeviceStatus(Veldezo.EVSStatus.SubscribeDeviceStatusRequest request) {
            return base.Channel.SubscribeDeviceStatus(request);
        }
        
        /// <remarks/>
        public void SubscribeDeviceStatus(string token, System.Guid statusSessionId, ArrayOfGuid deviceIds) {
            Veldezo.EVSStatus.SubscribeDeviceStatusRequest inValue = new Veldezo.EVSStatus.SubscribeDeviceStatusRequest();
            inValue.Body = new Veldezo.EVSStatus.SubscribeDeviceStatusRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            inValue.Body.deviceIds = deviceIds;
            Veldezo.EVSStatus.SubscribeDeviceStatusResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).SubscribeDeviceStatus(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Veldezo.EVSStatus.RecorderStatusServiceSoap.BeginSubscribeDeviceStatus(Veldezo.EVSStatus.SubscribeDeviceStatusRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSubscribeDeviceStatus(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSubscribeDeviceStatus(string token, System.Guid statusSessionId, ArrayOfGuid deviceIds, System.AsyncCallback callback, object asyncState) {
            Veldezo.EVSStatus.SubscribeDeviceStatusRequest inValue = new Veldezo.EVSStatus.SubscribeDeviceStatusRequest();
            inValue.Body = new Veldezo.EVSStatus.SubscribeDeviceStatusRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            inValue.Body.deviceIds = deviceIds;
            return ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).BeginSubscribeDeviceStatus(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.SubscribeDeviceStatusResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.EndSubscribeDeviceStatus(System.IAsyncResult result) {
            return base.Channel.EndSubscribeDeviceStatus(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndSubscribeDeviceStatus(System.IAsyncResult result) {
            Veldezo.EVSStatus.SubscribeDeviceStatusResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).EndSubscribeDeviceStatus(result);
        }
        
        private System.IAsyncResult OnBeginSubscribeDeviceStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Guid statusSessionId = ((System.Guid)(inValues[1]));
            ArrayOfGuid deviceIds = ((ArrayOfGuid)(inValues[2]));
            return this.BeginSubscribeDeviceStatus(token, statusSessionId, deviceIds, callback, asyncState);
        }
        
        private object[] OnEndSubscribeDeviceStatus(System.IAsyncResult result) {
            this.EndSubscribeDeviceStatus(result);
            return null;
        }
        
        private void OnSubscribeDeviceStatusCompleted(object state) {
            if ((this.SubscribeDeviceStatusCompleted != null)) {
                System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SubscribeDeviceStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void SubscribeDeviceStatusAsync(string token, System.Guid statusSessionId, ArrayOfGuid deviceIds) {
            this.SubscribeDeviceStatusAsync(token, statusSessionId, deviceIds, null);
        }
        
        /// <remarks/>
        public void SubscribeDeviceStatusAsync(string token, System.Guid statusSessionId, ArrayOfGuid deviceIds, object userState) {
            if ((this.onBeginSubscribeDeviceStatusDelegate == null)) {
                this.onBeginSubscribeDeviceStatusDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate(this.OnBeginSubscribeDeviceStatus);
            }
            if ((this.onEndSubscribeDeviceStatusDelegate == null)) {
                this.onEndSubscribeDeviceStatusDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate(this.OnEndSubscribeDeviceStatus);
            }
            if ((this.onSubscribeDeviceStatusCompletedDelegate == null)) {
                this.onSubscribeDeviceStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubscribeDeviceStatusCompleted);
            }
            base.InvokeAsync(this.onBeginSubscribeDeviceStatusDelegate, new object[] {
                        token,
                        statusSessionId,
                        deviceIds}, this.onEndSubscribeDeviceStatusDelegate, this.onSubscribeDeviceStatusCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.SubscribeConfigurationStatusResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.SubscribeConfigurationStatus(Veldezo.EVSStatus.SubscribeConfigurationStatusRequest request) {
            return base.Channel.SubscribeConfigurationStatus(request);
        }
        
        /// <remarks/>
        public void SubscribeConfigurationStatus(string token, System.Guid statusSessionId, bool subscribe) {
            Veldezo.EVSStatus.SubscribeConfigurationStatusRequest inValue = new Veldezo.EVSStatus.SubscribeConfigurationStatusRequest();
            inValue.Body = new Veldezo.EVSStatus.SubscribeConfigurationStatusRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            inValue.Body.subscribe = subscribe;
            Veldezo.EVSStatus.SubscribeConfigurationStatusResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).SubscribeConfigurationStatus(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Veldezo.EVSStatus.RecorderStatusServiceSoap.BeginSubscribeConfigurationStatus(Veldezo.EVSStatus.SubscribeConfigurationStatusRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSubscribeConfigurationStatus(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSubscribeConfigurationStatus(string token, System.Guid statusSessionId, bool subscribe, System.AsyncCallback callback, object asyncState) {
            Veldezo.EVSStatus.SubscribeConfigurationStatusRequest inValue = new Veldezo.EVSStatus.SubscribeConfigurationStatusRequest();
            inValue.Body = new Veldezo.EVSStatus.SubscribeConfigurationStatusRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            inValue.Body.subscribe = subscribe;
            return ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).BeginSubscribeConfigurationStatus(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.SubscribeConfigurationStatusResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.EndSubscribeConfigurationStatus(System.IAsyncResult result) {
            return base.Channel.EndSubscribeConfigurationStatus(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndSubscribeConfigurationStatus(System.IAsyncResult result) {
            Veldezo.EVSStatus.SubscribeConfigurationStatusResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).EndSubscribeConfigurationStatus(result);
        }
        
        private System.IAsyncResult OnBeginSubscribeConfigurationStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Guid statusSessionId = ((System.Guid)(inValues[1]));
            bool subscribe = ((bool)(inValues[2]));
            return this.BeginSubscribeConfigurationStatus(token, statusSessionId, subscribe, callback, asyncState);
        }
        
        private object[] OnEndSubscribeConfigurationStatus(System.IAsyncResult result) {
            this.EndSubscribeConfigurationStatus(result);
            return null;
        }
        
        private void OnSubscribeConfigurationStatusCompleted(object state) {
            if ((this.SubscribeConfigurationStatusCompleted != null)) {
                System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SubscribeConfigurationStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void SubscribeConfigurationStatusAsync(string token, System.Guid statusSessionId, bool subscribe) {
            this.SubscribeConfigurationStatusAsync(token, statusSessionId, subscribe, null);
        }
        
        /// <remarks/>
        public void SubscribeConfigurationStatusAsync(string token, System.Guid statusSessionId, bool subscribe, object userState) {
            if ((this.onBeginSubscribeConfigurationStatusDelegate == null)) {
                this.onBeginSubscribeConfigurationStatusDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate(this.OnBeginSubscribeConfigurationStatus);
            }
            if ((this.onEndSubscribeConfigurationStatusDelegate == null)) {
                this.onEndSubscribeConfigurationStatusDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate(this.OnEndSubscribeConfigurationStatus);
            }
            if ((this.onSubscribeConfigurationStatusCompletedDelegate == null)) {
                this.onSubscribeConfigurationStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubscribeConfigurationStatusCompleted);
            }
            base.InvokeAsync(this.onBeginSubscribeConfigurationStatusDelegate, new object[] {
                        token,
                        statusSessionId,
                        subscribe}, this.onEndSubscribeConfigurationStatusDelegate, this.onSubscribeConfigurationStatusCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.GetStatusResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.GetStatus(Veldezo.EVSStatus.GetStatusRequest request) {
            return base.Channel.GetStatus(request);
        }
        
        /// <remarks/>
        public StatusBase[] GetStatus(string token, System.Guid statusSessionId, int millisecondsTimeout) {
            Veldezo.EVSStatus.GetStatusRequest inValue = new Veldezo.EVSStatus.GetStatusRequest();
            inValue.Body = new Veldezo.EVSStatus.GetStatusRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            inValue.Body.millisecondsTimeout = millisecondsTimeout;
            Veldezo.EVSStatus.GetStatusResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).GetStatus(inValue);
            return retVal.Body.GetStatusResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Veldezo.EVSStatus.RecorderStatusServiceSoap.BeginGetStatus(Veldezo.EVSStatus.GetStatusRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetStatus(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetStatus(string token, System.Guid statusSessionId, int millisecondsTimeout, System.AsyncCallback callback, object asyncState) {
            Veldezo.EVSStatus.GetStatusRequest inValue = new Veldezo.EVSStatus.GetStatusRequest();
            inValue.Body = new Veldezo.EVSStatus.GetStatusRequestBody();
            inValue.Body.token = token;
            inValue.Body.statusSessionId = statusSessionId;
            inValue.Body.millisecondsTimeout = millisecondsTimeout;
            return ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).BeginGetStatus(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Veldezo.EVSStatus.GetStatusResponse Veldezo.EVSStatus.RecorderStatusServiceSoap.EndGetStatus(System.IAsyncResult result) {
            return base.Channel.EndGetStatus(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public StatusBase[] EndGetStatus(System.IAsyncResult result) {
            Veldezo.EVSStatus.GetStatusResponse retVal = ((Veldezo.EVSStatus.RecorderStatusServiceSoap)(this)).EndGetStatus(result);
            return retVal.Body.GetStatusResult;
        }
        
        private System.IAsyncResult OnBeginGetStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Guid statusSessionId = ((System.Guid)(inValues[1]));
            int millisecondsTimeout = ((int)(inValues[2]));
            return this.BeginGetStatus(token, statusSessionId, millisecondsTimeout, callback, asyncState);
        }
        
        private object[] OnEndGetStatus(System.IAsyncResult result) {
            StatusBase[] retVal = this.EndGetStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetStatusCompleted(object state) {
            if ((this.GetStatusCompleted != null)) {
                System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetStatusCompleted(this, new GetStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetStatusAsync(string token, System.Guid statusSessionId, int millisecondsTimeout) {
            this.GetStatusAsync(token, statusSessionId, millisecondsTimeout, null);
        }
        
        /// <remarks/>
        public void GetStatusAsync(string token, System.Guid statusSessionId, int millisecondsTimeout, object userState) {
            if ((this.onBeginGetStatusDelegate == null)) {
                this.onBeginGetStatusDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.BeginOperationDelegate(this.OnBeginGetStatus);
            }
            if ((this.onEndGetStatusDelegate == null)) {
                this.onEndGetStatusDelegate = new System.ServiceModel.ClientBase<RecorderStatusServiceSoap>.EndOperationDelegate(this.OnEndGetStatus);
            }
            if ((this.onGetStatusCompletedDelegate == null)) {
                this.onGetStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetStatusDelegate, new object[] {
                        token,
                        statusSessionId,
                        millisecondsTimeout}, this.onEndGetStatusDelegate, this.onGetStatusCompletedDelegate, userState);
        }
    }
}
