/*
 * Binarizes an image in place using a list of region masks, together with a combined mask built
 * from their union. The combined mask is cached and rebuilt only when it is missing or the number
 * of regions changes, so Regions must be set before Apply.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Media
{
    public class ThresholdFilterInPlace : Filter
    {
        #region Fields (4) 

        public FilterImage ResultImage;
        public int Sensitivity;
        public List<MotionDetectionBinaryRegionMask> Regions;
        public byte[] MajorMask;
        private int _actualRegionCount;

        #endregion Fields 

        #region Methods (4) 
        // Public Methods (3) 

        public void Init(int width, int height, int numberOfChannels)
        {
        }

        public FilterImage Apply(FilterImage image)
        {
            // Edits to a region's mask that keep the region count the same do not trigger a
            // rebuild.
            if (MajorMask == null || _actualRegionCount != Regions.Count)
            {
                _actualRegionCount = Regions.Count;

                MajorMask= new byte[image.ImageData.Length];

                // Runs over pixels, not bytes: a 640x480 three-channel image gives 307200 passes,
                // and each region's Mask needs that many entries.
                for (int i = 0; i < image.ImageData.Length / image.NumberOfChannels; i++)
                {
                    for (int j = 0; j < Regions.Count; j++)
                    {
                        if (Regions[j].Mask[i] > 0)
                        {
                            // A pixel is 255 if any region marks it; otherwise it stays zero.
                            MajorMask[i] = 255;
                        }
                    }
                }

            }

            ImageProcessing.BinarizeInPlaceWithRegions(image.ImageData, Regions, MajorMask);
            return image;
        }
        // Public Methods (3) 

        public void Apply(FilterImage source, FilterImage destination)
        {
            throw new NotImplementedException();
        }

        #endregion Methods 
    }
}
