using SolneDor.Base;
using static SolneDor.DataAccess.CoreServiceRequestNames;

namespace SolneDor.DataAccess.Handlers
{
    internal class LprExecuteUpdate
    {
      /// <summary>
      /// Runs a statement that changes the recognition database (insert, update, delete), sent as a query is.
      /// </summary>
      internal MethodResult<GObject> Handle(SendDelegateWithToken send, byte[] token, string statement, object[] parameters, VmsTimeout timeout)
      {
        return send(LprExecuteQuery.Request(LPR_EXECUTE_UPDATE, statement, parameters), false, token, timeout);
      }
    }
}
