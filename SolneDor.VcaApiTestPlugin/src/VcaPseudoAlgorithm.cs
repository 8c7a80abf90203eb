using System;

namespace SolneDor.VcaApiTestPlugin
{
    /// <summary>
    /// Pseudo algorithm used in the VCA test plugin.
    /// This algorithm just tracks the pixel with the highest difference to
    /// the old frame, we call old frame the background here.
    /// </summary>
    public class VcaPseudoAlgorithm
    {
        private byte[] _background;

        /// <summary>
        /// Process frame, determines the pixel position with maximum gray level change between 
        /// this frame and the last frame. The last frame is stored as background image for next call.
        /// </summary>
        /// <param name="image">Frame that is processed.</param>
        /// <returns>Position of the pixel with highest difference in a linear pixel array.</returns>
        public int GetMaxDifferenceP(byte[] image)
        {
            int iMaxDiff = 0, iMaxPos = 0;
            if (_background == null)
                SetBackground(image);

            // A size change, such as a new resolution, resets the background. Together with a
            // first call, that frame reports position 0 because every difference is zero.
            if (_background.Length != image.Length)
                SetBackground(image);

            // The frame is treated as 3 bytes per pixel. Trailing bytes that do not fill a triple
            // are ignored. Strict > keeps the first pixel among equal maxima.
            for (int iPos = 0; iPos < image.Length - 2; iPos += 3)
            {
                var iDiff = Math.Abs(_background[iPos] - image[iPos]);
                iDiff += Math.Abs(_background[iPos + 1] - image[iPos + 1]);
                iDiff += Math.Abs(_background[iPos + 2] - image[iPos + 2]);
                if (iDiff > iMaxDiff)
                {
                    iMaxDiff = iDiff;
                    iMaxPos = iPos;
                }
            }

            // The copy made here becomes the comparison base for the next call, so later changes
            // to the caller's array do not affect it.
            SetBackground(image);
            return iMaxPos;
        }

        /// <summary>
        /// Set the current image as background image.
        /// </summary>
        /// <param name="image">The image to be copied to background.</param>
        private void SetBackground(byte[] image)
        {
            _background = new byte[image.Length];
            for (var iPos = 0; iPos < image.Length; iPos++)
            {
                _background[iPos] = image[iPos];
            }
        }
    }
}
