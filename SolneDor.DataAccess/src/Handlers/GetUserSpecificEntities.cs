/*
 * Sends a request, named by the caller, with no arguments, and converts each reply child with
 * VMSEntity.FromGObject. On failure ReturnValue is left unset.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class GetUserSpecificEntities
    {
      public MethodResult<List<VMSEntity>> Handle(SendDelegateWithToken send, byte[] token, VmsTimeout timeout, string requestName)
      {
        var gObj = new GObject(GObject.TYPE.OBJECT, requestName, false);
        var requestResult = send(gObj, false, token, timeout);
        var result = new MethodResult<List<VMSEntity>>(requestResult.Result);

        if (requestResult.Result != Error.OK)
        {
          return result;
        }

        var entityList = requestResult.ReturnValue;
        // On success the list is always created, so a reply with no children gives an empty list
        // rather than null.
        result.ReturnValue = new List<VMSEntity>();
        foreach (var entity in entityList.GetChildren())
        {
          result.ReturnValue.Add(VMSEntity.FromGObject(entity));
        }
        
        return result;
      }
    }
}
