namespace SolneDor.BusinessLogic.JwtToken
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// The claims of the core's JSON web token that the client reads: the user, its Active Directory groups and identity,
    /// the host the token was issued for, and the expiry (seconds since 1970).
    /// </summary>
    [DataContract]
    public class TokenPayload
    {
        [DataMember(Name = "uid")]
        public long UserId { get; set; }

        [DataMember(Name = "name")]
        public string UserName { get; set; } = string.Empty;

        [DataMember(Name = "gids")]
        public List<long> ActiveDirectoryGroupIds { get; set; } = new List<long>();

        [DataMember(Name = "exp")]
        public long Exp { get; set; }

        [DataMember(Name = "sid")]
        public string SecureId { get; set; }

        [DataMember(Name = "host")]
        public string HostName { get; set; }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            UserName = string.Empty;
            ActiveDirectoryGroupIds = new List<long>();
        }
    }

    /// <summary>
    /// Which user a token belongs to; tokens of the same user share their refresh registration.
    /// </summary>
    public sealed class TokenIdentifier : IEquatable<TokenIdentifier>
    {
        public long UserId { get; set; }

        public string ActiveDirectoryName { get; set; }

        public bool Equals(TokenIdentifier other)
        {
            return other != null && other.UserId == UserId && string.Equals(other.ActiveDirectoryName, ActiveDirectoryName);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TokenIdentifier);
        }

        public override int GetHashCode()
        {
            return UserId.GetHashCode() ^ (ActiveDirectoryName ?? string.Empty).GetHashCode();
        }
    }

    /// <summary>
    /// A token registered for refresh, with the holders that get the refreshed one.
    /// </summary>
    internal class TokenRegisterEntry
    {
        public IToken Token { get; set; }

        public List<IRefreshToken> RegisteredTokenHolders { get; } = new List<IRefreshToken>();
    }

    /// <summary>
    /// Reads a token as the core serializes it: a JSON web token whose payload carries the claims. A token that is not
    /// one (or can't be read) keeps its bytes and gets an empty payload, so it still travels with requests.
    /// </summary>
    public class JwtTokenHandler : ITokenHandler
    {
        public IToken Deserialize(byte[] tokenString)
        {
            return new Token(tokenString, ReadPayload);
        }

        private static TokenPayload ReadPayload(string token)
        {
            var parts = token.Split('.');
            if (parts.Length != 3)
            {
                return new TokenPayload();
            }
            try
            {
                var json = Microsoft.IdentityModel.Tokens.Base64UrlEncoder.DecodeBytes(parts[1]);
                using (var stream = new System.IO.MemoryStream(json))
                {
                    var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(TokenPayload));
                    return (TokenPayload)serializer.ReadObject(stream) ?? new TokenPayload();
                }
            }
            catch (Exception)
            {
                return new TokenPayload();
            }
        }
    }
}
