/*
 * Builds a counting event record from a GObject list by reading its first five children, by
 * position, into public fields.
 */
namespace SolneDor.Base

{
    public class CountingEventData
    {
        public long Delta;
        public long StartTime;
        public long EndTime;
        public long RuleId = -1;
        public long ChannelId = -1;

        public CountingEventData() { }

        public static CountingEventData FromGObject(GObject gobject)
        {
            if (null == gobject || gobject.IsNull || gobject.Type != GObject.TYPE.LIST) {
                return null;
            }

            CountingEventData data = new CountingEventData();
            // Any exception stops the reads and is swallowed, so later fields keep their defaults:
            // 0, or -1 for RuleId and ChannelId.
            try {
                data.Delta = gobject.GetChildAt(0).AsInt8;
                data.StartTime = gobject.GetChildAt(1).AsInt8;
                data.EndTime = gobject.GetChildAt(2).AsInt8;
                data.RuleId = gobject.GetChildAt(3).AsInt8;
                data.ChannelId = gobject.GetChildAt(4).AsInt8;
            } catch (System.Exception) {
            }
            return data;
        }
    }
}
