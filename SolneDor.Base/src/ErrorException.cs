/*
 * Exception that carries an Error and reports that error's Code, converted to text, as its
 * Message.
 */
using System;

namespace SolneDor.Base
{
  public class ErrorException : Exception
  {
    public Error Error { get; }

    public ErrorException(Error error)
    {
      this.Error = error;
    }

    public override string Message { get { return Error.Code.ToString(); } }
  }
}
