/*
 * Sends a request to delete one entity's personal layer, logs a failure with the entity id, and
 * returns the send status unchanged. The request is built by Object2GObject from the request name
 * and the id.
 */
using System;
using System.Reflection;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class DeletePersonalLayer
    {
      public Error Handle(SendDelegateWithToken send, byte[] token, long entityId, VmsTimeout timeout)
      {
        GObject request = GObject.Object2GObject("DeletePersonalLayer", entityId);

        Error result = send(request, false, token, timeout).Result;
        if (result != Error.OK)
        {
          Log.Error("Handle", String.Concat("Delete personal layer ", entityId.FormatAsIDWithOriginalValue(), " failed."));
        }
        return result;
      }

      #region Logging

      private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      #endregion
    }
}
