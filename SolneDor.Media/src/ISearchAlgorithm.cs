/*
 * Measures how much two frames of the same size differ, reading each frame as 3 bytes per pixel
 * and counting only pixels whose first byte in DetectionMask is non-zero. CompareScenes sums the
 * per-pixel difference over the masked range, and IsMotion averages it and tests it against a
 * threshold. Callers must set DetectionMask, Width, FirstByteMask and LastByteMask before either
 * call.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.Media;

namespace SolneDor.Media
{
    public class ISearchAlgorithm
    {
        public byte[] DetectionMask { get; set; }

        public int LastByteMask { get; set; }

        public int FirstByteMask { get; set; }

        public int Width { get; set; }

        public int CompareScenes(MediaFrame a, MediaFrame b)
        {
            return CompareScenes(a.DataArray, b.DataArray);
        }

        private int CompareScenes(IReadOnlyList<byte> a, IReadOnlyList<byte> b)
        {
            var counter = 0;
            // Either frame being null gives 0, the same as no difference.
            if (a == null || b == null)
            {
                return counter;
            }

            // One row plus one pixel is skipped at each end of the frame. With Width 640 the scan
            // starts no earlier than byte 1923 and stops at least 1923 bytes before the end.
            var begin = Math.Max(Width * 3 + 3, FirstByteMask);

            var end = Math.Min(b.Count - 3 - Width * 3, LastByteMask);

            for (var i = begin; i < end; i += 3)
            {
                if (DetectionMask[i] != 0)
                {
                    counter += PixelColorDifference(a, b, i);
                }
            }

            return counter;
        }
        
        public bool IsMotion(byte[] referenceFrame, byte[] compareToFrame, int threshold)
        {
            var counter = 0;
            var count = 0;
            // Any exception, such as a frame shorter than the mask range, gives false. A range
            // with no masked pixel (count 0) also gives false.
            try
            {
                var end = Math.Min(compareToFrame.Length, LastByteMask);
                for (var i = FirstByteMask; i < end; i += 3)
                {
                    if (DetectionMask[i] != 0)
                    {
                        count++;
                        counter += PixelColorDifference(referenceFrame, compareToFrame, i);
                    }
                }
                if (count != 0)
                {
                    // This is the integer mean difference per masked pixel: a sum of 3000 over 100
                    // pixels gives 30, which is motion for threshold 25 but not for 30.
                    return counter / count > threshold;
                }
            }
            catch
            {
                return false;
            }
            
            return false;
        }
        
        /// <summary>
        /// Sums the absolute differences of the three bytes starting at pixelIndex, so the result
        /// lies between 0 and 765.
        /// </summary>
        private int PixelColorDifference(IReadOnlyList<byte> image1, IReadOnlyList<byte> image2, int pixelIndex)
        {
            var rDiff = Math.Abs(image1[pixelIndex] - image2[pixelIndex]);
            var gDiff = Math.Abs(image1[pixelIndex + 1] - image2[pixelIndex + 1]);
            var bDiff = Math.Abs(image1[pixelIndex + 2] - image2[pixelIndex + 2]);
            return rDiff + gDiff + bDiff;
        }
    }
}
