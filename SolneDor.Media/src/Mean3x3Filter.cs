/*
 * Smooths an image with a 3x3 mean into a scratch image, then copies the result back into the
 * input and returns that same object. The scratch image is rebuilt whenever width, height or
 * channel count changes, so its layout always matches the incoming frame.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class Mean3x3Filter : Filter
    {
        #region Fields (1) 

        public FilterImage ResultImage;

        #endregion Fields 

        #region Methods (3) 
        // Public Methods (3) 

        public void Init(int width, int height, int numberOfChannels)
        {
            ResultImage = new FilterImage(width, height, numberOfChannels);
        }

        public FilterImage Apply(FilterImage filterImage)
        {
            byte[] imageData = filterImage.ImageData;

            if ((ResultImage == null) || (ResultImage.Width != filterImage.Width) ||
                (ResultImage.Height != filterImage.Height) || (ResultImage.NumberOfChannels != filterImage.NumberOfChannels))
            {
                Init(filterImage.Width, filterImage.Height, filterImage.NumberOfChannels);
            }

            // Only one and three channels are filtered; for any other count, the copy below still
            // writes back whatever ResultImage currently holds.
            if (filterImage.NumberOfChannels == 1)
            {
                ImageProcessing.Mean3x3(imageData, ResultImage.ImageData, filterImage.Width,
                    filterImage.Height, SolneDor.Base.ImageType.GreyImage);
            }
            else if (filterImage.NumberOfChannels == 3)
            {
                ImageProcessing.Mean3x3(imageData, ResultImage.ImageData, filterImage.Width,
                    filterImage.Height, SolneDor.Base.ImageType.ColorImage);
            }
            // Overwrites the input's bytes, so the unfiltered frame is lost after this call.
            ResultImage.CopyDataTo(filterImage);

            return filterImage;
        }
        // Public Methods (3) 

        public void Apply(FilterImage source, FilterImage destination)
        {
            throw new NotImplementedException();
        }

        #endregion Methods 
    }
}
