using System;
using System.Drawing;

namespace SolneDor.Media
{
    /// <summary>
    /// Scrambles the masked parts of a 24-bit frame: the picture is cut into square cells of granularity pixels, and
    /// in every cell that holds a masked pixel the masked pixels are replaced by the cell's pixels in a shuffled order,
    /// so that the area keeps its colours but shows nothing recognisable.
    /// </summary>
    public class Scrambler
    {
        private const int BytesPerPixel = 3;
        private readonly bool _changeEveryFrame;
        private int _frameCount;

        /// <param name="changeEveryFrame">
        /// True: the shuffle changes from frame to frame (moving objects); false: the same cells are always shuffled the
        /// same way, so a static area does not flicker.
        /// </param>
        public Scrambler(bool changeEveryFrame)
        {
            _changeEveryFrame = changeEveryFrame;
        }

        /// <summary>
        /// The byte index of the first pixel of the cell that holds pixel (x, y) in a picture of the given size.
        /// </summary>
        public int Quantize(int x, int y, Size size, int granularity)
        {
            granularity = Math.Max(1, granularity);
            int cellX = x / granularity * granularity;
            int cellY = y / granularity * granularity;
            return (cellY * size.Width + cellX) * BytesPerPixel;
        }

        /// <summary>
        /// Scrambles the pixels of data (width x height, 3 bytes a pixel) whose first byte in mask (laid out like data)
        /// is not zero.
        /// </summary>
        public unsafe void ScrambleMask(byte[] mask, byte* data, int dataLength, int width, int height, int granularity)
        {
            if (mask == null || data == null || width <= 0 || height <= 0)
            {
                return;
            }
            granularity = Math.Max(1, granularity);
            int pixels = Math.Min(Math.Min(mask.Length, dataLength) / BytesPerPixel, width * height);
            int seed = _changeEveryFrame ? ++_frameCount : 0;
            var cell = new byte[granularity * granularity * BytesPerPixel];
            var order = new int[granularity * granularity];

            for (int cellY = 0; cellY < height; cellY += granularity)
            {
                for (int cellX = 0; cellX < width; cellX += granularity)
                {
                    int cellWidth = Math.Min(granularity, width - cellX);
                    int cellHeight = Math.Min(granularity, height - cellY);
                    int count = 0;
                    bool masked = false;
                    for (int y = cellY; y < cellY + cellHeight; y++)
                    {
                        for (int x = cellX; x < cellX + cellWidth; x++)
                        {
                            int pixel = y * width + x;
                            if (pixel >= pixels)
                            {
                                continue;
                            }
                            masked |= mask[pixel * BytesPerPixel] != 0;
                            cell[count * BytesPerPixel] = data[pixel * BytesPerPixel];
                            cell[count * BytesPerPixel + 1] = data[pixel * BytesPerPixel + 1];
                            cell[count * BytesPerPixel + 2] = data[pixel * BytesPerPixel + 2];
                            order[count] = count;
                            count++;
                        }
                    }
                    if (!masked || count < 2)
                    {
                        continue;
                    }

                    var random = new Random(unchecked(seed * 7919 + cellY * width + cellX));
                    for (int i = count - 1; i > 0; i--)
                    {
                        int j = random.Next(i + 1);
                        int swap = order[i];
                        order[i] = order[j];
                        order[j] = swap;
                    }

                    int k = 0;
                    for (int y = cellY; y < cellY + cellHeight; y++)
                    {
                        for (int x = cellX; x < cellX + cellWidth; x++)
                        {
                            int pixel = y * width + x;
                            if (pixel >= pixels)
                            {
                                continue;
                            }
                            if (mask[pixel * BytesPerPixel] != 0)
                            {
                                int source = order[k] * BytesPerPixel;
                                data[pixel * BytesPerPixel] = cell[source];
                                data[pixel * BytesPerPixel + 1] = cell[source + 1];
                                data[pixel * BytesPerPixel + 2] = cell[source + 2];
                            }
                            k++;
                        }
                    }
                }
            }
        }
    }
}
