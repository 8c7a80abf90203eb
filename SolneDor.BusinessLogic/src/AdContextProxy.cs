/*
 * Wraps an NSspi client context for the Negotiate exchange. SetCredential must run before Init or
 * ContextUserName, because it is the only place the context is created, and each call replaces it.
 * Init turns any exception into a logged LogonDenied with an empty token.
 */
using System;
using NSspi;
using NSspi.Contexts;
using NSspi.Credentials;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    internal class AdContextProxy : IAdContextProxy
    {
        private ClientContext _context;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ActiveDirectoryLoginProvider));

        public void SetCredential(Credential cred)
        {
            // The target name is empty. The flags request integrity, delegation, mutual
            // authentication, replay and sequence detection, and confidentiality.
            _context = new ClientContext(cred, "",
                ContextAttrib.InitIntegrity | ContextAttrib.Delegate | ContextAttrib.MutualAuth |
                ContextAttrib.ReplayDetect | ContextAttrib.SequenceDetect | ContextAttrib.Confidentiality);
        }

        public string ContextUserName
        {
            get { return _context.ContextUserName; }
        }

        public SecurityStatus Init(byte[] byteArrayServerToken, out byte[] tokenForTheServerOnTheClient)
        {
            try
            {
                return _context.Init(byteArrayServerToken, out tokenForTheServerOnTheClient);
            }
            catch (Exception e)
            {
                Log.Error("Init", e.Message);
                // The empty token and the non-continue status stop the caller's exchange loop.
                tokenForTheServerOnTheClient = new byte[0];
                return SecurityStatus.LogonDenied;
            }
        }
    }
}
