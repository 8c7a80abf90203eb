/*
 * Sends the GetDBEstimation request and returns the reply as an int. When the send fails, only its
 * error is returned and no value is read.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    public class GetDatabaseEstimation
    {
      public MethodResult<int> Handle(SendDelegate send, VmsTimeout timeout)
      {
        var gObj = new GObject(GObject.TYPE.OBJECT, "GetDBEstimation", false);
        MethodResult<GObject> result = send(gObj, false, false, timeout);

        if (result.Result != Error.OK)
          return new MethodResult<int>(result.Result);

        return new MethodResult<int>(result.ReturnValue.AsInt4);
      }
    }
}
