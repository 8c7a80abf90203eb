namespace Lanratra.Media.Contract.DataClasses
{
    /// <summary>
    /// Pixels added around a video frame on each side; the default adds none.
    /// </summary>
    public struct Padding
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        /// <summary>
        /// True when at least one side adds pixels.
        /// </summary>
        public bool Any => Left != 0 || Top != 0 || Right != 0 || Bottom != 0;
    }
}
