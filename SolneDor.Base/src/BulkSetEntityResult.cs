using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
    /// <summary>
    /// Contains the results of bulk set methods.
    /// </summary>
    public class BulkSetEntityResult
    {
        /// <summary>
        /// Stores the results of the individual entity IDs.
        /// </summary>
        public List<Tuple<long, int>> Results = new List<Tuple<long, int>>();

        /// <summary>
        /// Adds the result of an entity ID.
        /// </summary>
        public void AddResult(long entityID, int errorCode)
        {
            // Duplicate entity IDs are kept; lookups by ID only see the first entry.
            Results.Add(new Tuple<long,int>(entityID, errorCode));
        }

        /// <summary>
        /// Returns whether any of the bulk changes was not successful.
        /// </summary>
        /// <returns></returns>
        public bool ContainsError()
        {
            // Only negative codes count as errors; zero and positive codes are success.
            return Results.Any(t => t.Item2 < 0);
        }

        /// <summary>
        /// Returns the first occuring error.
        /// </summary>
        /// <returns></returns>
        public Error GetAnyError()
        {
            // Find returns the first negative entry in insertion order, or null when there is
            // none.
            Tuple<long, int> res = Results.Find(t => t.Item2 < 0);
            if (res != null)
                return new Error(res.Item2);

            return Error.OK;
        }

        /// <summary>
        /// Returns the error for the given entity ID.
        /// </summary>
        /// <param name="entityID"></param>
        /// <returns></returns>
        public Error GetResultForEntityID(long entityID)
        {
            Error res = Error.OK;
            // An ID that was never added yields Error.Unknown rather than OK.
            Tuple<long, int> temp = Results.Find(t => t.Item1 == entityID);
            if (temp == null)
                res = Error.Unknown;
            else if (temp.Item2 < 0)
                res = new Error(temp.Item2);
            return res;
        }
    }
}
