/*
 * Sends the GetIDOffset request and returns the reply as an int. A failed send returns only its
 * error, without reading the reply.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class GetIdOffset
    {
      public MethodResult<int> Handle(SendDelegate send, VmsTimeout timeout)
      {
        var gObj = new GObject(GObject.TYPE.OBJECT, "GetIDOffset", false);
        var result = send(gObj, false, false, timeout);
        
        if (result.Result != Error.OK)
          return new MethodResult<int>(result.Result);

        return new MethodResult<int>(result.ReturnValue.AsInt4);
      }
    }
}
