/*
 * Converts SRPC responses for multimedia database imports into sorted lists. A failed call passes
 * its error through unchanged with no value, and a response of the wrong shape yields
 * RequestResponseObjectMismatch. Import info expects an array whose first child is an array of
 * per-source arrays. Each per-source array becomes an ArchiveVideoSourceInfo, and the list is
 * sorted ordinally by name. Import paths expect a flat array of strings.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.Srpc;

namespace SolneDor.DataAccess
{
    internal class MultimediaDatabaseImportInfoResponseHelper
    {
        internal MethodResult<List<ArchiveVideoSourceInfo>> GetImportInfoResult(MethodResult<GObject> srpcResult)
        {
            var result = new MethodResult<List<ArchiveVideoSourceInfo>>(srpcResult.Result);

            if (result.Result != Error.OK)
            {
                return result;
            }

            var returnValue = srpcResult.ReturnValue;

            // Only the first child of the response is read; an array with no children is rejected
            // before any indexing.
            if (returnValue.Type != GObject.TYPE.ARRAY || returnValue.ChildCount < 1 || returnValue.GetChildAt(0).Type != GObject.TYPE.ARRAY)
            {
                return new MethodResult<List<ArchiveVideoSourceInfo>>(new Error((ErrorCode)FunctionType.RequestResponseObjectMismatch));
            }

            var infoList = new List<ArchiveVideoSourceInfo>();
            GetArchiveVideoSourceInfoList(returnValue, infoList);

            // Ordinal comparison orders by character code, so "b" sorts after "Z" and names
            // differing only in case stay separate.
            infoList.Sort((entry1, entry2) =>
            {
                return string.CompareOrdinal(entry1.Name, entry2.Name);
            });

            return new MethodResult<List<ArchiveVideoSourceInfo>>(infoList);
        }

        /// <summary>
        /// Positions in each entry are: 0 ID, 1 name, 2 source type, 3 server type, 4 hash, 5 path,
        /// 6 source XML, and an optional 7 server XML. Name and hash are read unconditionally. The
        /// other fields are copied only when they have the expected type; otherwise the constructor
        /// defaults remain.
        /// </summary>
        private void GetArchiveVideoSourceInfoList(GObject objResponse, List<ArchiveVideoSourceInfo> infoList)
        {
            foreach (var child in objResponse.GetChildAt(0).GetChildren())
            {
                var sourceInfo = new ArchiveVideoSourceInfo()
                {
                    Name = child.GetChildAt(1).AsString,
                };

                if (child.GetChildAt(0).IsInt8)
                {
                    sourceInfo.OriginalID = child.GetChildAt(0).AsInt8;
                }
                if (child.GetChildAt(2).IsInt8)
                {
                    sourceInfo.OriginalType = (EntityType)child.GetChildAt(2).AsInt8;
                }
                if (child.GetChildAt(3).IsInt8)
                {
                    sourceInfo.OriginalServerType = (EntityType)child.GetChildAt(3).AsInt8;
                }
                sourceInfo.Hash = child.GetChildAt(4).AsString;
                if (child.GetChildAt(5).IsString)
                {
                    sourceInfo.Path = child.GetChildAt(5).AsString;
                }
                if (child.GetChildAt(6).IsString)
                {
                    sourceInfo.OriginalVideoSourceEntityXml = child.GetChildAt(6).AsString;
                }
                // The count check lets entries with only seven children through, leaving the
                // server XML as an empty string.
                if ((child.GetChildren().Count > 7) && child.GetChildAt(7).IsString)
                {
                    sourceInfo.OriginalVideoServerEntityXml = child.GetChildAt(7).AsString;
                }
                infoList.Add(sourceInfo);
            }
        }

        internal MethodResult<List<string>> GetImportPathsResult(MethodResult<GObject> srpcResult)
        {
            var result = new MethodResult<List<string>>(srpcResult.Result);

            if (result.Result != Error.OK)
            {
                return result;
            }

            var returnValue = srpcResult.ReturnValue;

            if (returnValue.Type != GObject.TYPE.ARRAY)
            {
                return new MethodResult<List<string>>(new Error((ErrorCode)FunctionType.RequestResponseObjectMismatch));
            }

            var pathList = new List<string>();

            foreach (var child in returnValue.GetChildren())
            {
                var entry = child.AsString;
                pathList.Add(entry);
            }

            // This uses the default string comparer, which is culture-sensitive, unlike the
            // ordinal sort used for source names.
            pathList.Sort();

            return new MethodResult<List<string>>(pathList);
        }
    }
}
