/*
 * Reports host performance figures as four 64-bit values: CPU, current memory, commit size and
 * disk usage. They are written as children 0 to 3 in that order, and FromGObject reads them back
 * by the same indexes.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses {
    public class GetPerformanceDataRsp : SrpcResponseObject {
       

        public GetPerformanceDataRsp() : base() {
            Name = GET_PERFORMANCE_DATA;
        }

        public long MilliCpuPercentage { get; set; }
        public long CurrentMemoryInBytes { get; set; }
        public long CommitSizeInBytes { get; set; }
        public long DiskUsageInBytes { get; set; }

        public static GetPerformanceDataRsp FromGObject(GObject obj) {
            // An object initializer sets each property from its matching child index in a single
            // expression.
            return new GetPerformanceDataRsp()
            {
                MilliCpuPercentage = obj.GetChildAt(0).AsInt8,
                CurrentMemoryInBytes = obj.GetChildAt(1).AsInt8,
                CommitSizeInBytes = obj.GetChildAt(2).AsInt8,
                DiskUsageInBytes = obj.GetChildAt(3).AsInt8
            };
        }

        public override string ToString() {
            // The text labels MilliCpuPercentage as CPU and prints the stored number as it is,
            // without scaling.
            return $"GetPerformanceDataRsp from CPU = {MilliCpuPercentage}, " + 
                $"CurrentMemoryInBytes = {CurrentMemoryInBytes}, " +
                $"CommitSizeInBytes = {CommitSizeInBytes}, " +
                $"DiskUsageInBytes = {DiskUsageInBytes}";
        }

        public override GObject ToGObject() {
            var obj = new GObject(GObject.TYPE.OBJECT, Name);
            obj.AddChild(new GObject(MilliCpuPercentage));
            obj.AddChild(new GObject(CurrentMemoryInBytes));
            obj.AddChild(new GObject(CommitSizeInBytes));
            obj.AddChild(new GObject(DiskUsageInBytes));
            return obj;
        }
     }
}
