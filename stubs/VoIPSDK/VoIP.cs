// Stand-in for the SIP side of the Ozeki VoIP SDK (Ozeki.VoIP). No SIP server can be had here: no server answers a
// line's registration, so a second after each registration the line reports RegistrationFailed; a call dials and, with
// no one to answer it, reports Error; hanging up or rejecting completes it. No incoming call ever arrives, and no
// audio flows.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Ozeki.Media;

namespace Ozeki.VoIP
{
    public enum RegState
    {
        NotRegistered,
        RegistrationSucceeded,
        RegistrationFailed
    }

    public enum CallState
    {
        Setup,
        CallDialing,
        Ringing,
        Connected,
        LineBusy,
        Cancelled,
        Completed,
        Error
    }

    public enum CallError
    {
        None
    }

    public enum DtmfSignalingMode
    {
        OutOfBand
    }

    /// <summary>
    /// The values 0 to 9 are the digits.
    /// </summary>
    public enum DtmfNamedEvents
    {
    }

    public static class CallStateEx
    {
        public static bool IsRinging(CallState state) => state == CallState.Ringing;
    }

    public class VoIPEventArgs<T> : EventArgs
    {
        public VoIPEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }

    public class CallStateChangedArgs : EventArgs
    {
        public CallStateChangedArgs(CallState state, CallState previousState, int statusCode, string reason, CallError error)
        {
            State = state;
        }

        public CallState State { get; }
    }

    public class RegistrationStateChangedArgs : EventArgs
    {
        public RegistrationStateChangedArgs(RegState state)
        {
            State = state;
        }

        public RegState State { get; }
    }

    public class SIPAccount
    {
        public SIPAccount(bool registrationRequired, string displayName, string userName, string registerName,
            string registerPassword, string domainServerHost, int domainServerPort, string outboundProxy = null)
        {
            UserName = userName;
            DomainServerHost = domainServerHost;
        }

        public string UserName { get; }

        public string DomainServerHost { get; }
    }

    public class DialInfo
    {
        public DialInfo(string callerId)
        {
            CallerID = callerId;
        }

        public string CallerID { get; }
    }

    public interface IPhoneLine
    {
        SIPAccount SIPAccount { get; }

        RegState RegState { get; }

        event EventHandler<RegistrationStateChangedArgs> RegistrationStateChanged;
    }

    public interface IPhoneCall
    {
        CallState CallState { get; }

        bool IsIncoming { get; }

        DialInfo DialInfo { get; }

        event EventHandler<CallStateChangedArgs> CallStateChanged;

        void Start();

        void Answer();

        void Reject();

        void HangUp();

        void StartDTMFSignal(DtmfNamedEvents signal, DtmfSignalingMode mode);

        void StopDTMFSignal(DtmfNamedEvents signal);
    }

    public interface IOzPhoneCall : IPhoneCall
    {
    }

    public interface ISoftPhone
    {
        event EventHandler<VoIPEventArgs<IPhoneCall>> IncomingCall;

        IPhoneLine CreatePhoneLine(SIPAccount account);

        void RegisterPhoneLine(IPhoneLine line);

        void UnregisterPhoneLine(IPhoneLine line);

        IPhoneCall CreateCallObject(IPhoneLine line, string dial);

        void Close();
    }

    public static class SoftPhoneFactory
    {
        /// <summary>
        /// The first IPv4 address of this machine that is not a loopback address, else the loopback address.
        /// </summary>
        public static IPAddress GetLocalIP()
        {
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address))
                {
                    return address;
                }
            }

            return IPAddress.Loopback;
        }

        public static ISoftPhone CreateSoftPhone(IPAddress localAddress, int minPort, int maxPort) => new SoftPhone();
    }

    public class PhoneCallAudioSender : MediaHandler
    {
        public void AttachToCall(IPhoneCall call)
        {
        }

        public void Detach()
        {
        }
    }

    public class PhoneCallAudioReceiver : MediaHandler
    {
        public void AttachToCall(IPhoneCall call)
        {
        }

        public void Detach()
        {
        }
    }

    internal class SoftPhone : ISoftPhone
    {
        public event EventHandler<VoIPEventArgs<IPhoneCall>> IncomingCall;

        public IPhoneLine CreatePhoneLine(SIPAccount account) => new PhoneLine(account);

        /// <summary>As over a network, the answer comes later: here, the wait for it ends a second on.</summary>
        public void RegisterPhoneLine(IPhoneLine line) =>
            Task.Delay(1000).ContinueWith(task => ((PhoneLine)line).SetState(RegState.RegistrationFailed));

        public void UnregisterPhoneLine(IPhoneLine line) => ((PhoneLine)line).SetState(RegState.NotRegistered);

        public IPhoneCall CreateCallObject(IPhoneLine line, string dial) => new PhoneCall(line.SIPAccount.UserName);

        public void Close()
        {
        }
    }

    internal class PhoneLine : IPhoneLine
    {
        public PhoneLine(SIPAccount account)
        {
            SIPAccount = account;
        }

        public SIPAccount SIPAccount { get; }

        public RegState RegState { get; private set; }

        public event EventHandler<RegistrationStateChangedArgs> RegistrationStateChanged;

        /// <summary>Each registration and unregistration reports its outcome, the same as the one before or not.</summary>
        internal void SetState(RegState state)
        {
            RegState = state;
            RegistrationStateChanged?.Invoke(this, new RegistrationStateChangedArgs(state));
        }
    }

    internal class PhoneCall : IOzPhoneCall
    {
        public PhoneCall(string callerId)
        {
            DialInfo = new DialInfo(callerId);
        }

        public CallState CallState { get; private set; }

        public bool IsIncoming => false;

        public DialInfo DialInfo { get; }

        public event EventHandler<CallStateChangedArgs> CallStateChanged;

        public void Start()
        {
            SetState(CallState.CallDialing);
            SetState(CallState.Error);
        }

        public void Answer() => SetState(CallState.Error);

        public void Reject() => SetState(CallState.Completed);

        public void HangUp() => SetState(CallState.Completed);

        public void StartDTMFSignal(DtmfNamedEvents signal, DtmfSignalingMode mode)
        {
        }

        public void StopDTMFSignal(DtmfNamedEvents signal)
        {
        }

        private void SetState(CallState state)
        {
            if (state != CallState)
            {
                CallState previous = CallState;
                CallState = state;
                CallStateChanged?.Invoke(this, new CallStateChangedArgs(state, previous, 0, string.Empty, CallError.None));
            }
        }
    }
}
