using System;
using System.Collections.Generic;

namespace Lanratra.Analytics.Contract.DataClasses
{
    /// <summary>
    /// This generic class is the return type for all analytics' components
    /// to push (informative) data to Lanratra.
    /// </summary>
    /// <typeparam name="T">The type of the data, e.g. for LPR it would be
    /// <c>LprData</c>.</typeparam>
    public class MetaData<T>
    {
        /// <summary>The timestamp of the data's creation.</summary>
        public DateTime TimeStamp { get; }

        /// <summary>All pieces of data that are available at the given timestamp.
        /// (E.g. all recognized license plates in case of LPR.)</summary>
        public List<T> Data { get; }

        /// <param name="timeStamp">The timestamp of the data's creation.</param>
        /// <param name="data">All pieces of data that are available at the given timestamp.</param>
        public MetaData(DateTime timeStamp, List<T> data)
        {
            TimeStamp = timeStamp;
            // The list is kept by reference, not copied, so later changes by the producer show
            // through Data. A null argument is stored as null.
            Data = data;
        }
    }
}
