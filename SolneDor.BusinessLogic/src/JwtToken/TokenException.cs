/*
 * Exception type with the three usual constructors, which pass message and inner exception to
 * Exception.
 */
namespace SolneDor.BusinessLogic.JwtToken
{
  using System;

  public class TokenException : Exception
  {
    public TokenException()
    {
    }

    public TokenException(string message)
      : base(message)
    {
    }

    public TokenException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}
