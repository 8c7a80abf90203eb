/*
 * Requests a token for a user id and returns it as bytes. ReturnValue is set only when the send
 * succeeds; otherwise only the status is returned.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class GetTokenForUser
    {
      public MethodResult<byte[]> Handle(SendDelegate send, long userId, VmsTimeout timeout)
      {
        var request = new GObject(GObject.TYPE.OBJECT, "GetTokenForUser", false);
        request.AddChild(new GObject(userId));

        var response = send(request, false, true, timeout);
        var result = new MethodResult<byte[]>(response.Result);

        if (response.Result == Error.OK)
        {
          result.ReturnValue = response.ReturnValue.AsByteArray;
        }

        return result;
      }
    }
}
