/*
 * Queries LPR statistics with the same filters as the event query plus a filter mode, and returns
 * the reply as a list of string and int pairs. A failed send returns only its error. Otherwise
 * each reply child is converted by position, and a parse failure is logged and ends the list
 * early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class GetLprStatistics
    {
      internal MethodResult<List<KeyValuePair<string, int>>> Handle(SendDelegateWithToken send, byte[] token, GetLprEventDataParameters parameters, LprFilterMode mode, VmsTimeout timeout)
      {
        var dataObject = new GObject(GObject.TYPE.OBJECT, "GetLprStatistics", false);
        dataObject.AddChild(new GObject(parameters.LicensePlate));
        dataObject.AddChild(new GObject(parameters.GroupIds.ToArray()));
        dataObject.AddChild(new GObject(parameters.LaneIds.ToArray()));
        dataObject.AddChild(new GObject(parameters.MinimumTime));
        dataObject.AddChild(new GObject(parameters.MaximumTime));
        // The mode goes sixth as its integer value, after the five filter fields shared with the
        // event query.
        dataObject.AddChild(new GObject((int)mode));

        MethodResult<GObject> result = send(dataObject, false, token, timeout);

        if (result.Result != Error.OK)
          return new MethodResult<List<KeyValuePair<string, int>>>(result.Result);

        return new MethodResult<List<KeyValuePair<string, int>>>(CreateKeyValuePairListFromGObject(result.ReturnValue));
      }

      private static KeyValuePair<string, int> CreateKeyValuePairFromGObject(GObject objectLpr)
      {
        // Child 0 is read as the key and child 1 as a 32-bit value.
        return new KeyValuePair<string, int>(objectLpr.GetChildAt(0).AsString, objectLpr.GetChildAt(1).AsInt4);
      }

      private static List<KeyValuePair<string, int>> CreateKeyValuePairListFromGObject(GObject go)
      {
        var lprList = new List<KeyValuePair<string, int>>();

        // One try block around the loop means pairs parsed before a failure are kept and later
        // ones are lost, with no error passed to the caller.
        try
        {
          foreach (var child in go.GetChildren())
          {
            lprList.Add(CreateKeyValuePairFromGObject(child));
          }
        }
        catch (Exception ex)
        {
          Log.Error("CreateKeyValuePairListFromGObject", string.Format("Failed to extract data from GObject {0}", ex));
        }

        return lprList;
      }

      #region logging

      private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      #endregion
    }
}
