using Lanratra.Media.Contract.Interfaces;

namespace Lanratra.Media.Contract.DataClasses
{
    public class ExportRange : IExportRange
    {
        public ExportRange(long start, long stop)
        {
            Start = start;
            Stop = stop;
        }

        public long Start { get; }
        public long Stop { get; }
        public long Duration => Stop - Start;
    }
}
