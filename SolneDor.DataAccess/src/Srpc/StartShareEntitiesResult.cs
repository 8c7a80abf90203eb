using System;
using System.Collections.Generic;

namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// Per entity and receiver, the result code the server gave for starting to share.
    /// </summary>
    public class StartShareEntitiesResult
    {
        /// <summary>
        /// Item1 is the entity, Item2 the receiver, Item3 the result code.
        /// </summary>
        public List<Tuple<long, long, int>> Results { get; } = new List<Tuple<long, long, int>>();

        public void AddResult(long entity, long receiver, int result)
        {
            Results.Add(new Tuple<long, long, int>(entity, receiver, result));
        }
    }
}
