/*
 * Sends a batch of LPR recognition events to the server as one request and returns one error code
 * per event. Handle copies the input into an array, builds the request tree with
 * ConvertRequestToGObject and sends it through the caller's token-carrying delegate. It then
 * checks that the reply has exactly one child per event before reading each child as an integer
 * error code. A failed send returns only its error. A count mismatch is logged and reported as a
 * format error. Otherwise the full code list is returned, together with an overall error if any
 * code is not NoError.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class BulkSetLprEventData
    {
      internal MethodResult<List<ErrorCode>> Handle(SendDelegateWithToken send, byte[] token, IEnumerable<LprEventData> recognitionEvents, VmsTimeout timeout)
      {
        // The sequence is enumerated once here, so the request and the later count check see the
        // same items.
        var recognitionEventsArr = recognitionEvents.ToArray();

        GObject response =
          ConvertRequestToGObject("BulkSetLprEventData", recognitionEventsArr);

        var (result, resultData) = send(response, false, token, timeout);

        if (result != Error.OK)
          return new MethodResult<List<ErrorCode>>(result);

        // Codes are matched to events by position, so a reply of a different length cannot be
        // paired. For example, 3 events and 2 reply children give ReceivedGObjectHasWrongFormat
        // and no codes.
        if (resultData.ChildCount != recognitionEventsArr.Length)
        {
          Log.Error("Handle", string.Format("Wrong number of results [ {0} ] and requests [ {1} ]", resultData.ChildCount, recognitionEventsArr.Length));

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

        // Codes are returned even when the overall result is an error, so the caller can see which
        // entries failed. For example, [NoError, X] gives MethodReturnedUnknownResult with both
        // codes.
        return new MethodResult<List<ErrorCode>>(
          someChildHasErrorCode ? new Error(ErrorCode.MethodReturnedUnknownResult) : Error.OK,
          responseDataCodes
        );
      }

      /// <summary>
      /// Each event becomes an unnamed child with ten positional fields. Their order is the wire
      /// layout the server reads.
      /// </summary>
      private static GObject ConvertRequestToGObject(string requestName, IEnumerable<LprEventData> recognitionEvents)
      {
        var request = new GObject(GObject.TYPE.OBJECT, requestName, false);

        foreach (var recognitionEvent in recognitionEvents)
        {
          var lprEvent = new GObject(GObject.TYPE.OBJECT, string.Empty, false);
          lprEvent.AddChild(new GObject(recognitionEvent.LP));
          lprEvent.AddChild(new GObject(recognitionEvent.CameraId));
          lprEvent.AddChild(new GObject(recognitionEvent.CameraName));
          lprEvent.AddChild(new GObject(recognitionEvent.LaneId));
          lprEvent.AddChild(new GObject(recognitionEvent.LaneName));
          lprEvent.AddChild(new GObject(recognitionEvent.TriggerId));
          lprEvent.AddChild(new GObject(recognitionEvent.Country));
          lprEvent.AddChild(new GObject(recognitionEvent.CountryName));
          // The event is read through its TimeInfo view to get the time as a long.
          lprEvent.AddChild(new GObject(((TimeInfo)recognitionEvent).TimeAsLong));
          lprEvent.AddChild(new GObject(recognitionEvent.Confidence));
          request.AddChild(lprEvent);
        }
        return request;
      }

      #region Logging

      private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      #endregion
    }
}
