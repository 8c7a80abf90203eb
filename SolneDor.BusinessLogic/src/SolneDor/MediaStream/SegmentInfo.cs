/*
 * Immutable pair of an unsigned size and offset, set by the constructor and exposed read-only.
 */
namespace SolneDor.MediaStream
{
	public class SegmentInfo
	{
		#region Members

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

		#endregion

		public SegmentInfo(uint size, uint offset)
		{
			this._size = size;
			this._offset = offset;
		}
	}
}
