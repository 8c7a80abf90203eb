using NUnit.Framework;

namespace SolneDor.Media.Tests
{
    /// <summary>
    /// Scrambling of a privacy area, as the image processor applies a static scrambled mask to a decoded frame: inside
    /// the mask the pixels are shuffled within their cells (the picture's colours stay, its content is gone), outside it
    /// nothing changes. (The privacy mask settings themselves are WPF types, which don't load here.)
    /// </summary>
    [TestFixture]
    public class ScramblingTests
    {
        private const int Width = 64;
        private const int Height = 32;

        [Test]
        public unsafe void MaskedAreaIsShuffledAndTheRestKept()
        {
            var frame = new byte[Width * Height * 3];
            for (int i = 0; i < Width * Height; i++)
            {
                frame[i * 3] = (byte)(i % Width * 4);
                frame[i * 3 + 1] = (byte)(i / Width * 8);
                frame[i * 3 + 2] = 77;
            }
            var mask = new byte[frame.Length];
            for (int y = 0; y < 16; y++)
            {
                for (int x = 0; x < 16; x++)
                {
                    mask[(y * Width + x) * 3] = 255;
                }
            }
            var original = (byte[])frame.Clone();

            fixed (byte* data = frame)
            {
                new Scrambler(false).ScrambleMask(mask, data, frame.Length, Width, Height, 8);
            }

            int moved = 0;
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    int i = (y * Width + x) * 3;
                    bool same = frame[i] == original[i] && frame[i + 1] == original[i + 1] && frame[i + 2] == original[i + 2];
                    if (x >= 16 || y >= 16)
                    {
                        Assert.IsTrue(same, "outside the mask at {0},{1}", x, y);
                    }
                    else
                    {
                        moved += same ? 0 : 1;
                        // A scrambled pixel comes from the same 8x8 cell.
                        Assert.AreEqual(x / 8, frame[i] / 4 / 8, "column cell at {0},{1}", x, y);
                        Assert.AreEqual(y / 8, frame[i + 1] / 8 / 8, "row cell at {0},{1}", x, y);
                    }
                }
            }
            Assert.Greater(moved, 16 * 16 / 2, "most masked pixels are moved");
        }
    }
}
