/*
 * Enumerates stream classifications for .NET callers; its only member is marked hidden from COM.
 */
using System.Collections.Generic;

namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IMultistreamProvider
    {
        [System.Runtime.InteropServices.ComVisible(false)]
        IEnumerable<IStreamClassification> StreamClassifications();
    }
}
