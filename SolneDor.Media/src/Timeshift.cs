/*
 * Value type bundling the timeshift switch, the number of frames used for statistics and the
 * buffer size. default(Timeshift) gives false and zeros.
 */
using DirectShowLib;

namespace SolneDor.Media
{
    public struct Timeshift
    {
        public bool UseTimeshift;
        public int NrOfFramesForStatistics;
        public int TimeShiftBufferSize;

        public Timeshift(bool UseTimeshift, int NrOfFramesForStatistics, int TimeShiftBufferSize)
        {
            this.UseTimeshift = UseTimeshift;
            this.NrOfFramesForStatistics = NrOfFramesForStatistics;
            this.TimeShiftBufferSize = TimeShiftBufferSize;
        }
    }
}
