using SolneDor.Base.Configuration;

namespace SolneDor.Media
{
    /// <summary>
    /// Sorts the size of a video window into the tile dimension whose stream quality the camera is asked for.
    /// </summary>
    internal class WindowDimensions
    {
        private const int SmallMaximumWidth = 480;
        private const int MediumMaximumWidth = 1024;

        public TileDimensionType CalculateDimensions(int width, int height)
        {
            int size = System.Math.Max(width, height);
            if (size <= SmallMaximumWidth)
            {
                return TileDimensionType.Small;
            }
            return size <= MediumMaximumWidth ? TileDimensionType.Medium : TileDimensionType.Full;
        }
    }
}
