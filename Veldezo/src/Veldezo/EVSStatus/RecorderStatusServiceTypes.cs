using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Veldezo.EVSStatus
{
    // The messages and data of the recorder status service that RecorderStatusServiceSoap and its
    // client exchange: each request and response wraps a body named after its operation.
    internal static class StatusNs
    {
        public const string Uri = "http://videoos.net/2/XProtectCSRecorderStatus";
    }

    [CollectionDataContract(Name = "ArrayOfGuid", Namespace = StatusNs.Uri, ItemName = "guid")]
    public class ArrayOfGuid : List<Guid> { }

    /// <summary>
    /// One status report of a status session; SourceId is the device or event it is about.
    /// </summary>
    [DataContract(Namespace = StatusNs.Uri)]
    [KnownType(typeof(CameraDeviceStatus))]
    [KnownType(typeof(EventStatus))]
    public class StatusBase
    {
        [DataMember(Order = 0)] public Guid SourceId;
    }

    [DataContract(Namespace = StatusNs.Uri)]
    public class CameraDeviceStatus : StatusBase
    {
        [DataMember(Order = 0)] public bool Error;
    }

    /// <summary>
    /// A subscribed event that occurred.
    /// </summary>
    [DataContract(Namespace = StatusNs.Uri)]
    public class EventStatus : StatusBase { }

    [MessageContract(IsWrapped = false)]
    public class StartStatusSessionRequest { [MessageBodyMember(Name = "StartStatusSession", Namespace = StatusNs.Uri, Order = 0)] public StartStatusSessionRequestBody Body; }
    [DataContract(Namespace = StatusNs.Uri)]
    public class StartStatusSessionRequestBody { [DataMember(EmitDefaultValue = false, Order = 0)] public string token; }
    [MessageContract(IsWrapped = false)]
    public class StartStatusSessionResponse { [MessageBodyMember(Name = "StartStatusSessionResponse", Namespace = StatusNs.Uri, Order = 0)] public StartStatusSessionResponseBody Body; }
    [DataContract(Namespace = StatusNs.Uri)]
    public class StartStatusSessionResponseBody { [DataMember(Order = 0)] public Guid StartStatusSessionResult; }

    [MessageContract(IsWrapped = false)]
    public class StopStatusSessionRequest { [MessageBodyMember(Name = "StopStatusSession", Namespace = StatusNs.Uri, Order = 0)] public StopStatusSessionRequestBody Body; }
    [DataContract(Namespace = StatusNs.Uri)]
    public class StopStatusSessionRequestBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)] public string token;
        [DataMember(Order = 1)] public Guid statusSessionId;
    }
    [MessageContract(IsWrapped = false)]
    public class StopStatusSessionResponse { [MessageBodyMember(Name = "StopStatusSessionResponse", Namespace = StatusNs.Uri, Order = 0)] public EmptyBody Body; }

    /// <summary>
    /// The body of a response that carries no result.
    /// </summary>
    [DataContract(Namespace = StatusNs.Uri)]
    public class EmptyBody { }

    [MessageContract(IsWrapped = false)]
    public class SubscribeEventStatusRequest { [MessageBodyMember(Name = "SubscribeEventStatus", Namespace = StatusNs.Uri, Order = 0)] public SubscribeEventStatusRequestBody Body; }
    [DataContract(Namespace = StatusNs.Uri)]
    public class SubscribeEventStatusRequestBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)] public string token;
        [DataMember(Order = 1)] public Guid statusSessionId;
        [DataMember(EmitDefaultValue = false, Order = 2)] public ArrayOfGuid eventIds;
    }
    [MessageContract(IsWrapped = false)]
    public class SubscribeEventStatusResponse { [MessageBodyMember(Name = "SubscribeEventStatusResponse", Namespace = StatusNs.Uri, Order = 0)] public EmptyBody Body; }

    [MessageContract(IsWrapped = false)]
    public class SubscribeDeviceStatusRequest { [MessageBodyMember(Name = "SubscribeDeviceStatus", Namespace = StatusNs.Uri, Order = 0)] public SubscribeDeviceStatusRequestBody Body; }
    [DataContract(Namespace = StatusNs.Uri)]
    public class SubscribeDeviceStatusRequestBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)] public string token;
        [DataMember(Order = 1)] public Guid statusSessionId;
        [DataMember(EmitDefaultValue = false, Order = 2)] public ArrayOfGuid deviceIds;
    }
    [MessageContract(IsWrapped = false)]
    public class SubscribeDeviceStatusResponse { [MessageBodyMember(Name = "SubscribeDeviceStatusResponse", Namespace = StatusNs.Uri, Order = 0)] public EmptyBody Body; }

    [MessageContract(IsWrapped = false)]
    public class SubscribeConfigurationStatusRequest { [MessageBodyMember(Name = "SubscribeConfigurationStatus", Namespace = StatusNs.Uri, Order = 0)] public SubscribeConfigurationStatusRequestBody Body; }
    [DataContract(Namespace = StatusNs.Uri)]
    public class SubscribeConfigurationStatusRequestBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)] public string token;
        [DataMember(Order = 1)] public Guid statusSessionId;
        [DataMember(Order = 2)] public bool subscribe;
    }
    [MessageContract(IsWrapped = false)]
    public class SubscribeConfigurationStatusResponse { [MessageBodyMember(Name = "SubscribeConfigurationStatusResponse", Namespace = StatusNs.Uri, Order = 0)] public EmptyBody Body; }

    [MessageContract(IsWrapped = false)]
    public class GetStatusRequest { [MessageBodyMember(Name = "GetStatus", Namespace = StatusNs.Uri, Order = 0)] public GetStatusRequestBody Body; }
    [DataContract(Namespace = StatusNs.Uri)]
    public class GetStatusRequestBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)] public string token;
        [DataMember(Order = 1)] public Guid statusSessionId;
        [DataMember(Order = 2)] public int millisecondsTimeout;
    }
    [MessageContract(IsWrapped = false)]
    public class GetStatusResponse { [MessageBodyMember(Name = "GetStatusResponse", Namespace = StatusNs.Uri, Order = 0)] public GetStatusResponseBody Body; }
    [DataContract(Namespace = StatusNs.Uri)]
    public class GetStatusResponseBody { [DataMember(EmitDefaultValue = false, Order = 0)] public StatusBase[] GetStatusResult; }

    public class GetVersionCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        public GetVersionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public int Result { get { RaiseExceptionIfNecessary(); return (int)results[0]; } }
    }

    public class StartStatusSessionCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        public StartStatusSessionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public Guid Result { get { RaiseExceptionIfNecessary(); return (Guid)results[0]; } }
    }

    public class GetStatusCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        public GetStatusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public StatusBase[] Result { get { RaiseExceptionIfNecessary(); return (StatusBase[])results[0]; } }
    }
}
