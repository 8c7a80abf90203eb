/*
 * Wraps a serialized token's bytes together with a payload parsed from their UTF-8 text, and
 * exposes expiry, identity and byte-content equality. The caller supplies the payload parser,
 * while the single-argument constructor ignores the text and gives an empty payload.
 */
namespace SolneDor.BusinessLogic.JwtToken
{
  using System;
  using SolneDor.Base;

  public class Token : IToken, IEquatable<Token>
  {
    public byte[] SerializedToken { get; }
    public TokenPayload Payload { get; }

    public DateTime ExpirationDate
    {
      // Exp holds the converted time divided by 1000 with integer division, so the setter drops
      // the remainder: a converted value of 1,234,567 stores 1,234 and reads back from 1,234,000.
      get => TimeConversion.LongToDateTime(this.Payload.Exp * 1000L);
      set
      {
        var ticks = TimeConversion.DateTimeToLong(value);
        this.Payload.Exp = ticks / 1000L;
      }
    }

    internal Token(byte[] tokenBytes)
      : this(tokenBytes, tokenString => new TokenPayload())
    {
    }

    internal Token(byte[] tokenBytes, Func<string, TokenPayload> getPayloadFunction)
    {
      this.SerializedToken = tokenBytes;

      // Null or empty bytes skip the parser and get an empty payload.
      if (tokenBytes == null || tokenBytes.Length == 0)
      {
        this.Payload = new TokenPayload();
        return;
      }

      string tokenString = tokenBytes.ByteArrayToStringUTF8();
      this.Payload = getPayloadFunction?.Invoke(tokenString);
    }

    public bool Equals(Token other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      return this.SerializedToken.EqualsContent(other.SerializedToken);
    }

    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != this.GetType()) return false;
      return this.Equals((Token)obj);
    }

    public override int GetHashCode()
    {
      // Hashes the same bytes that Equals compares, so equal tokens hash alike; overflow wraps,
      // and bytes {1, 2} give 17*31+1=528, then 528*31+2=16370.
      if (this.SerializedToken == null) return 0;
      unchecked
      {
        int hash = 17;
        foreach (byte b in this.SerializedToken)
        {
          hash = (hash * 31) + b;
        }

        return hash;
      }
    }

    public override string ToString()
    {
      return $"token expires: {this.ExpirationDate}\r\n" +
             $"token Payload: \r\nUserId: {this.Payload.UserId}\r\n" +
             $"UserName: {this.Payload.UserName}";
    }

    public TokenIdentifier GetIdentifier()
    {
      return new TokenIdentifier
      {
        UserId = this.Payload.UserId,
        ActiveDirectoryName = this.Payload.UserName
      };
    }

    /// <summary>
    /// Both times are compared in UTC, and a negative difference means the expiry is already past.
    /// </summary>
    public bool IsExpired => this.ExpirationDate.ToUniversalTime() - DateTime.Now.ToUniversalTime() < TimeSpan.Zero;
  }
}
