/*
 * Lists a stream's classifications. The generic enumeration is hidden from COM, so COM callers
 * read ClassificationCount and fetch each classification by int.
 */
using System.Collections.Generic;

namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IMultistream3
    {
        [System.Runtime.InteropServices.ComVisible(false)]
        IEnumerable<IStreamClassification> GetClassifications();

        int ClassificationCount { get; }

        IStreamClassification GetClassification(int streamID);
    }
}
