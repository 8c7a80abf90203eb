/*
 * One custom media item: its blob type and blob ID, its display and original name, and when it
 * last changed.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class CustomMediaEntry
    {
        public BlobType MediaType { get; set; }
        public long BlobID { get; set; }
        public string Name { get; set; }
        public long ChangeTimeStamp { get; set; }
        public string OriginalName { get; set; }
    }
}
