using System.Collections.Generic;
using Ocularis;

namespace NetDVMSLayoutParser.Model.Streams
{
    /// <summary>
    /// Lets an adapter add to a stream's classifications, which it holds as a sequence over a list.
    /// </summary>
    public static class StreamClassifications
    {
        public static void Add(this IEnumerable<IStreamClassification> classifications, IStreamClassification classification)
        {
            ((ICollection<IStreamClassification>)classifications).Add(classification);
        }
    }
}
