/*
 * Sends a GetLprMasterData request holding five filter and paging parameters through a
 * token-carrying send delegate, then turns the reply's children into LprMasterData objects. Handle
 * passes the reply to the list builder only on Error.OK, and the list builder runs each child
 * through the per-record parser. Parsing reads fixed child positions. Any exception during parsing
 * is logged and stops parsing early instead of failing the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class GetLprMasterData
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (GetLprMasterData));

        internal MethodResult<List<LprMasterData>> Handle(SendDelegateWithToken send,
                                                          byte[] token,
                                                          GetLprMasterDataParameters parameters,
                                                          VmsTimeout timeout)
        {
            // The order of the AddChild calls below fixes each parameter's position in the
            // request.
            var request = new GObject(GObject.TYPE.SREQUEST, "GetLprMasterData", false);
            request.AddChild(new GObject(parameters.LicensePlate));
            request.AddChild(new GObject(parameters.CountryCode));
            request.AddChild(new GObject(parameters.UseLicensePlateWithWildcard));
            request.AddChild(new GObject(parameters.LimitStartPoint));
            request.AddChild(new GObject(parameters.LimitNumberOfItems));
            var invokeResult = send(request,
                                    false /* hasToSend */,
                                    token /* tokenValue */,
                                    timeout);
            // A failed send returns only the error code. On success the list can still be partial
            // or empty if parsing threw.
            return invokeResult.Result != Error.OK
                       ? new MethodResult<List<LprMasterData>>(invokeResult.Result)
                       : new MethodResult<List<LprMasterData>>(CreateLprMasterDataListFromGObject(invokeResult.ReturnValue));
        }

        private static LprMasterData CreateLprMasterDataFromGObject(GObject objectLpr)
        {
            // Child 1 holds the group IDs as its own children. A null child list gives an empty ID
            // list rather than null.
            var childList = objectLpr.GetChildAt(1).GetChildren();
            var groupIds = childList == null
                               ? new List<long>()
                               : childList.Select(l => l.AsInt8).ToList();

            // Each record is read by position. Child 0 is the plate text, 2 the country code, 3
            // the country name, and 4 to 7 the validity and enabled fields. Children 8 to 17 are
            // the ten generic strings in order, 18 and 19 the email fields, and 20 the time ID.
            LprMasterData lpr = new LprMasterData
            {
                LicensePlateText = objectLpr.GetChildAt(0).AsString,
                GroupIDs = groupIds,
                CountryCode = objectLpr.GetChildAt(2).AsInt4,
                CountryName = objectLpr.GetChildAt(3).AsString,
                AlwaysValid = objectLpr.GetChildAt(4).AsBoolean,
                ValidFromAsLong = objectLpr.GetChildAt(5).AsInt8,
                ValidTillAsLong = objectLpr.GetChildAt(6).AsInt8,
                Enabled = objectLpr.GetChildAt(7).AsBoolean,
                GenericFields = new List<string>
                                    {
                                        objectLpr.GetChildAt(8).AsString,
                                        objectLpr.GetChildAt(9).AsString,
                                        objectLpr.GetChildAt(10).AsString,
                                        objectLpr.GetChildAt(11).AsString,
                                        objectLpr.GetChildAt(12).AsString,
                                        objectLpr.GetChildAt(13).AsString,
                                        objectLpr.GetChildAt(14).AsString,
                                        objectLpr.GetChildAt(15).AsString,
                                        objectLpr.GetChildAt(16).AsString,
                                        objectLpr.GetChildAt(17).AsString
                                    },
                EmailAction = objectLpr.GetChildAt(18).AsString,
                EmailText = objectLpr.GetChildAt(19).AsString,
                TimeID = objectLpr.GetChildAt(20).AsInt8
            };

            return lpr;
        }

        private static List<LprMasterData> CreateLprMasterDataListFromGObject(GObject go)
        {
            var lprMasterDataList = new List<LprMasterData>();
            try
            {
                // If GetChildren yields null, the foreach throws and the catch returns the empty
                // list. If the third record throws, the first two stay in the list and the rest
                // are dropped.
                foreach (var objectLpr in go.GetChildren())
                {
                    lprMasterDataList.Add(CreateLprMasterDataFromGObject(objectLpr));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, so callers get Error.OK with whatever
                // records were parsed.
                Log.Error(nameof(CreateLprMasterDataListFromGObject), string.Format("Failed to extract data from GObject {0}", ex));
            }

            return lprMasterDataList;
        }
    }
}
