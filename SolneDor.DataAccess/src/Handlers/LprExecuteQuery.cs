using System.Collections.Generic;
using SolneDor.Base;
using static SolneDor.DataAccess.CoreServiceRequestNames;

namespace SolneDor.DataAccess.Handlers
{
    internal class LprExecuteQuery
    {
      /// <summary>
      /// Runs a query on the recognition database: the SQL, then the list of the values of its ? placeholders in
      /// order. The reply holds one entry per row, each a list of the row's column values.
      /// </summary>
      internal MethodResult<List<GObject>> Handle(SendDelegateWithToken send, byte[] token, string query, object[] parameters, VmsTimeout timeout)
      {
        MethodResult<GObject> result = send(Request(LPR_EXECUTE_QUERY, query, parameters), false, token, timeout);

        if (result.Result != Error.OK)
          return new MethodResult<List<GObject>>(result.Result);

        return new MethodResult<List<GObject>>(new List<GObject>(result.ReturnValue.GetChildren()));
      }

      internal static GObject Request(string requestName, string sql, object[] parameters)
      {
        var request = new GObject(GObject.TYPE.OBJECT, requestName, false);
        request.AddChild(new GObject(sql));
        var values = new GObject(GObject.TYPE.OBJECT, string.Empty, false);
        foreach (var value in parameters)
        {
          values.AddChild(GObject.Object2GObject(string.Empty, value));
        }
        request.AddChild(values);
        return request;
      }
    }
}
