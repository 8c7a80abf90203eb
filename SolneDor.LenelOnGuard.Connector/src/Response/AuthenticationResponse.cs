/*
 * Holds a login response's session token and its expiration time, bound from snake_case keys onto
 * public fields.
 */
using System;
using System.Runtime.Serialization;

namespace SolneDor.LenelOnGuard.Connector.Response
{
    [DataContract]
    public class AuthenticationResponse
    {
        [DataMember(Name = "session_token")]
        public string sessionToken;

        [DataMember(Name = "token_expiration_time")]
        public DateTime tokenExpirationTime;
    }
}
