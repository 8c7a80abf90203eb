/*
 * Serializable caption entry holding text and the inclusive relative window in which it shows.
 */
using System;

namespace SolneDor.DataAccess.ImageExport
{
    [Serializable]
    public class TextMetaData
    {
        public String Text;
        public DateTime OriginalTimestamp;
        public long RelativeStart;
        public long RelativeStop;
    }
}
