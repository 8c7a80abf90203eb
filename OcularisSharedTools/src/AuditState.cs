/*
 * Process-wide static holders for audit details of the current session: user group, user name,
 * session ID, server and client IP addresses, and whether audit logging is on. No instance is
 * needed. The properties are plain unchecked accessors, so any caller can overwrite a value at any
 * time, and unset strings read as null.
 */
using System;

namespace OcularisSharedTools
{
    public class AuditState
    {
        private static String _userGroupName;
        private static String _userName;
        private static String _sessionID;
        private static String _serverIpAddress;
        private static String _clientIpAddress;
        /// <summary>
        /// Defaults to false until a caller sets HasAuditLogging.
        /// </summary>
        private static bool _hasAuditLogging;

        public static String UserGroupName
        {
            get { return _userGroupName; }
            set { _userGroupName = value; }
        }
        
        public static String UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public static String SessionID
        {
            get { return _sessionID; }
            set { _sessionID = value; }
        }

        public static String ServerIPAddress
        {
            get { return _serverIpAddress; }
            set { _serverIpAddress = value; }
        }

        public static String ClientIpAddress
        {
            get { return _clientIpAddress; }
            set { _clientIpAddress = value; }
        }

        public static bool HasAuditLogging
        {
            get { return _hasAuditLogging; }
            set { _hasAuditLogging = value; }
        }
    }
}
