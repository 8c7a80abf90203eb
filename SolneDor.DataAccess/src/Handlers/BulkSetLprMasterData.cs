/*
 * Sends a batch of LPR master data entries, together with an operation mode, as one request and
 * returns one error code per entry. Handle copies the input into an array, builds the request with
 * ConvertRequestToGObject and sends it with the token. It then handles the reply in the same way
 * as the event batch: a failed send returns only its error, a count mismatch is logged as a format
 * error, and otherwise per-entry codes are returned. The request holds the mode as its first
 * child, followed by one container with an entry per item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class BulkSetLprMasterData
    {
      internal MethodResult<List<ErrorCode>> Handle(SendDelegateWithToken send, byte[] token, LprMasterDataOperation mode, IEnumerable<LprMasterData> masterData, VmsTimeout timeout)
      {
        // The input is copied into an array so its length can be compared with the number of reply
        // children.
        var masterDataArr = masterData.ToArray();

        GObject response =
          ConvertRequestToGObject("BulkSetLprMasterData", mode, masterDataArr);

        var (result, resultData) = send(response, false, token, timeout);

        if (result != Error.OK)
          return new MethodResult<List<ErrorCode>>(result);

        // Reply codes pair with entries by position. If the reply count differs from the number of
        // entries sent, the whole call is rejected.
        if (resultData.ChildCount != masterDataArr.Length)
        {
          Log.Error("Handle", string.Format("Wrong number of results [ {0} ] and requests [ {1} ]", resultData.ChildCount, masterDataArr.Length));

          return new MethodResult<List<ErrorCode>>(new Error(ErrorCode.ReceivedGObjectHasWrongFormat));
        }

        var responseDataCodes = new List<ErrorCode>(resultData.ChildCount);
        var someChildHasErrorCode = false;
        for (int i = 0; i < resultData.ChildCount; i++)
        {
          var errorCode = (ErrorCode)resultData.GetChildAt(i).AsInt4;
          if (errorCode != ErrorCode.NoError)
            someChildHasErrorCode = true;

          responseDataCodes.Add(errorCode);
        }

        // The per-entry codes are kept even when the overall result is
        // MethodReturnedUnknownResult, so callers can find the rejected entries.
        return new MethodResult<List<ErrorCode>>(
          someChildHasErrorCode ? new Error(ErrorCode.MethodReturnedUnknownResult) : Error.OK,
          responseDataCodes
        );
      }

      private static GObject ConvertRequestToGObject(string requestName, LprMasterDataOperation operation, IEnumerable<LprMasterData> masterData)
      {
        var request = new GObject(GObject.TYPE.OBJECT, requestName, false);
        // The mode is sent as its integer value, ahead of the data container.
        request.AddChild(new GObject((int)operation));

        var data = new GObject(GObject.TYPE.OBJECT, string.Empty, false);
        foreach (var masterEntry in masterData)
        {
          // Each entry has 21 positional children: eight fixed fields, ten generic field slots,
          // then email action, email text and time id.
          var entry = new GObject(GObject.TYPE.OBJECT, string.Empty, false);
          entry.AddChild(new GObject(masterEntry.LicensePlateText));
          entry.AddChild(new GObject(masterEntry.GroupIDs.ToArray()));
          entry.AddChild(new GObject(masterEntry.CountryCode));
          // Null strings are sent as empty strings here and for the generic fields and email
          // fields below.
          entry.AddChild(new GObject(masterEntry.CountryName ?? string.Empty));
          entry.AddChild(new GObject(masterEntry.AlwaysValid));
          entry.AddChild(new GObject(masterEntry.ValidFromAsLong));
          entry.AddChild(new GObject(masterEntry.ValidTillAsLong));
          entry.AddChild(new GObject(masterEntry.Enabled));
          var fieldsCount = masterEntry.GenericFields.Count;
          // There are always exactly ten slots. With 3 generic fields, those 3 values are followed
          // by 7 empty strings; with 12 fields, only the first 10 are sent.
          for (var i = 0; i < 10; i++)
          {
            if (i < fieldsCount)
              entry.AddChild(new GObject(masterEntry.GenericFields[i] ?? string.Empty));
            else
              entry.AddChild(new GObject(string.Empty));
          }
          // The fixed slot count keeps this field at position 18 whatever the number of generic
          // fields.
          entry.AddChild(new GObject(masterEntry.EmailAction ?? string.Empty));
          entry.AddChild(new GObject(masterEntry.EmailText ?? string.Empty));
          entry.AddChild(new GObject(masterEntry.TimeID));
          data.AddChild(entry);
        }

        request.AddChild(data);
        return request;
      }
      
      #region Logging

      private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      #endregion
    }
}
