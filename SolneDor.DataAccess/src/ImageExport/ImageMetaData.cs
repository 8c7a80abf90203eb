/*
 * Describes one image entry: the position and length of its encrypted bytes in the export file,
 * its name and its timestamps. ToString shows the relative timestamp in milliseconds.
 */
namespace SolneDor.DataAccess.ImageExport
{
    using System;

    [Serializable]
    public class ImageMetaData
    {
        public long Offset;
        public long Length;
        public string Name;
        public byte[] Data = new byte[0];
        public DateTime OriginalTimestamp;
        public long RelativeTimestamp;

        public override string ToString()
        {
            return string.Format("{0} {1} [{2}ms]", GetType().Name, Name, RelativeTimestamp);
        }
    }
}
