// Stand-in for NSspi, the managed wrapper of the Windows SSPI (Kerberos/NTLM "Negotiate") that 059's Active Directory
// login uses. SSPI is a Windows sign-in service that can't be had here: credentials keep what they are given, and a
// client context refuses to start a handshake (SecurityStatus.LogonDenied), so an Active Directory login is refused.
using System;

namespace NSspi
{
    public enum SecurityStatus
    {
        OK = 0,
        ContinueNeeded = 0x00090312,
        LogonDenied = unchecked((int)0x8009030C),
    }
}

namespace NSspi.Credentials
{
    public enum CredentialUse
    {
        Inbound = 1,
        Outbound = 2,
        Both = 3,
    }

    public abstract class Credential : IDisposable
    {
        protected Credential(string package, CredentialUse use)
        {
            SecurityPackage = package;
            Use = use;
        }

        public string SecurityPackage { get; }

        public CredentialUse Use { get; }

        public void Dispose()
        {
        }
    }

    public class PasswordCredential : Credential
    {
        public PasswordCredential(string domain, string username, string password, string package, CredentialUse use)
            : base(package, use)
        {
            Domain = domain;
            Username = username;
        }

        public string Domain { get; }

        public string Username { get; }
    }

    public class ClientCurrentCredential : Credential
    {
        public ClientCurrentCredential(string package)
            : base(package, CredentialUse.Outbound)
        {
        }
    }
}

namespace NSspi.Contexts
{
    using NSspi.Credentials;

    [Flags]
    public enum ContextAttrib
    {
        Zero = 0,
        Delegate = 0x1,
        MutualAuth = 0x2,
        ReplayDetect = 0x4,
        SequenceDetect = 0x8,
        Confidentiality = 0x10,
        InitIntegrity = 0x10000,
    }

    public class ClientContext : IDisposable
    {
        public ClientContext(Credential credential, string serverPrinc, ContextAttrib requestedAttribs)
        {
            Credential = credential;
        }

        public Credential Credential { get; }

        public string ContextUserName { get; private set; }

        /// <summary>Without SSPI no handshake can start: no token is produced and the logon is denied.</summary>
        public SecurityStatus Init(byte[] serverToken, out byte[] outToken)
        {
            outToken = new byte[0];
            return SecurityStatus.LogonDenied;
        }

        public void Dispose()
        {
        }
    }
}
