using System;
using Ocularis;
using static Ocularis.NvrAdapterRepository;

namespace OcularisSharedTools
{
    public class ApplicationState
    {
        private static String _loginUserName;
        private static String _loginPassword;
        private static String _loginServer;
        private static NVRAdapterDescription _protocol;
      
        /// <summary>
        /// Property describing the currently connected users username
        /// </summary>
        public static String LoginUserName
        {
            get { return _loginUserName; }
            set { _loginUserName = value; }
        }
        
        /// <summary>
        /// Property describing the currently connected users password
        /// </summary>
        public static String LoginPassword
        {
            get { return _loginPassword; }
            set { _loginPassword = value; }
        }

        /// <summary>
        /// Property describing the currently connected Ocularis Expert server
        /// </summary>
        public static String LoginServer
        {
            get { return _loginServer; }
            set { _loginServer = value; }
        }

        /// <summary>
        /// Property holding the currently connected Protocol
        /// </summary>
        public static NVRAdapterDescription Protocol
        {
            get { return _protocol; }
            set { _protocol = value; }
        }
    }
}
