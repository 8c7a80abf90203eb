/*
 * Holds the size and byte offset of one received segment inside a frame; both are fixed at
 * construction.
 */
namespace SolneDor.BusinessLogic.MediaStream
{
    public class SegmentInfo
    {
        private uint _size;
        private uint _offset;

        public uint Size
        {
            get { return _size; }
        }

        public uint Offset
        {
            get { return _offset; }
        }


        public SegmentInfo(uint size, uint offset)
        {
            _size = size;
            _offset = offset;
        }
    }
}
