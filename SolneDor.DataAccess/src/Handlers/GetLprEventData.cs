/*
 * Queries stored LPR recognition events by plate, group ids, lane ids and a minimum and maximum
 * time, and turns each reply child into an LprEventData. Handle builds the positional request,
 * sends it with the token and returns only the error if the send fails. Otherwise
 * CreateLprRecognitionEventListFromGObject walks the reply children and hands each one to
 * CreateLprEventDataFromGObject. A parse failure is logged, and whatever was read before it is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class GetLprEventData
    {
      internal MethodResult<List<LprEventData>> Handle(SendDelegateWithToken send, byte[] token, GetLprEventDataParameters parameters, VmsTimeout timeout)
      {
        // The server reads these five children by position, so their order must stay as it is.
        var dataObject = new GObject(GObject.TYPE.OBJECT, "GetLprEventData", false);
        dataObject.AddChild(new GObject(parameters.LicensePlate));
        dataObject.AddChild(new GObject(parameters.GroupIds.ToArray()));
        dataObject.AddChild(new GObject(parameters.LaneIds.ToArray()));
        dataObject.AddChild(new GObject(parameters.MinimumTime));
        dataObject.AddChild(new GObject(parameters.MaximumTime));

        MethodResult<GObject> result = send(dataObject, false, token, timeout);

        if (result.Result != Error.OK)
          return new MethodResult<List<LprEventData>>(result.Result);

        return new MethodResult<List<LprEventData>>(CreateLprRecognitionEventListFromGObject(result.ReturnValue));
      }

      /// <summary>
      /// Each reply child has twelve positions. The time at position 10 goes to the constructor
      /// with the first five, and the rest are set by the initializer, so the order here is not
      /// index order.
      /// </summary>
      private static LprEventData CreateLprEventDataFromGObject(GObject objectLpr)
      {
        return new LprEventData(
          objectLpr.GetChildAt(0).AsString,    // 0 --> LP,
          objectLpr.GetChildAt(1).AsInt8,      // 1 --> Camera ID,
          objectLpr.GetChildAt(2).AsString,    // 2 --> Camera Name,
          objectLpr.GetChildAt(3).AsInt8,      // 3 --> Lane ID,
          objectLpr.GetChildAt(4).AsString,    // 4 --> Lane Name,
          objectLpr.GetChildAt(10).AsInt8      // 10 --> Time,
        )
        {
          GroupIds    = objectLpr.GetChildAt(5).GetChildren().Select(gObject => gObject.AsInt8).ToList(),  // 5 --> Group ids
          GroupNames  = objectLpr.GetChildAt(6).GetChildren().Select(gObject => gObject.AsString).ToList(), // 6 --> Group names
          TriggerId   = objectLpr.GetChildAt(7).AsInt8,     // 7 --> Trigger ID
          Country     = objectLpr.GetChildAt(8).AsInt4,     // 8 --> Country,
          CountryName = objectLpr.GetChildAt(9).AsString,   // 9 --> Country Name
          Confidence  = objectLpr.GetChildAt(11).AsInt4     // 11 --> Confidence
        };
      }

      private static List<LprEventData> CreateLprRecognitionEventListFromGObject(GObject go)
      {
        var lprList = new List<LprEventData>();

        // The try block covers the whole loop, so one malformed child stops parsing. For example,
        // if the third of five children fails, two events are returned, and Handle passes that
        // list on without an error of its own.
        try
        {
          foreach (var child in go.GetChildren())
          {
            lprList.Add(CreateLprEventDataFromGObject(child));
          }
        }
        catch (Exception ex)
        {
          Log.Error("CreateLprRecognitionEventListFromGObject", string.Format("Failed to extract data from GObject {0}", ex));
        }

        return lprList;
      }

      #region logging

      private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      #endregion
    }
}
