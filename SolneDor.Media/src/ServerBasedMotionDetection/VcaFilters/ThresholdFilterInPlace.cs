using System;
using System.Collections.Generic;

namespace SolneDor.Media.ServerBasedMotionDetection.VcaFilters
{

    /// <summary>
    /// The threshold filter.
    /// </summary>
    public class	 ThresholdFilterInPlace : Filter
    {
        /// <summary>
        /// The sensitivity.
        /// </summary>
        public int Sensitivity;

        /// <summary>
        /// The result image.
        /// </summary>
        public FilterImage ResultImage;

        /// <summary>
        /// The regions.
        /// </summary>
        public List<MotionDetectionBinaryRegionMask> Regions;

        /// <summary>
        /// Union of all region masks, 255 wherever any region covers a pixel. It is built once and
        /// reused.
        /// </summary>
        public byte[] MajorMask;

        int _actualRegionCount = 0;


        /// <summary>
        /// The init.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        public void Init(int width, int height, int numberOfChannels)
        {
        }

        /// <summary>
        /// The apply.
        /// </summary>
        /// <param name="image">
        /// The filter image.
        /// </param>
        /// <returns>
        /// The <see cref="FilterImage"/>.
        /// </returns>
        public FilterImage Apply(FilterImage image)
        {
            // only recalculate one time (assumption: regions wont change that often)
            if (this.MajorMask == null ||  this._actualRegionCount != this.Regions.Count)
            {
                this._actualRegionCount = Regions.Count;
                this.MajorMask = new byte[image.ImageData.Length];
                // The loop runs once per pixel, and each region mask is indexed by pixel, one byte
                // each.
                for (int i = 0; i < image.ImageData.Length / image.NumberOfChannels; i++)
                {

                    for (int j = 0; j < Regions.Count; j++)
                    {
                        if (this.Regions[j].Mask[i] > 0)
                        {
                            this.MajorMask[i] = 255;
                        }
                    }
                }
            }
           
            // Pixels are binarised in place within the regions. The same image object is returned.
            ImageProcessing.BinarizeInPlaceWithRegions(image.ImageData, this.Regions, MajorMask);
                
            return image;
        }

		public void Apply(FilterImage source, FilterImage destination)
		{
			throw new NotSupportedException();
		}
    }
}
