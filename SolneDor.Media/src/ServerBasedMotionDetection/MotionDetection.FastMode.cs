using System;

namespace SolneDor.Media.ServerBasedMotionDetection
{
    /// <summary>
    /// The fast mode of the motion detection: only the sampled pixels of the master mask are compared with the
    /// background, each region by its own sensitivity and threshold.
    /// </summary>
    public partial class MotionDetection
    {
        /// <summary>
        /// Compares the picture (grey, one or three bytes a pixel) with the background at the pixels of
        /// the master mask. A pixel moved when it differs by more than 155 - sensitivity (sensitivity 5..150, so 150 finds
        /// differences above 5). A region is over its threshold when the moved share of the picture reaches it, or for an
        /// absolute threshold (1 or more) when as many pixels moved. The results and the moved pixels (255) of each region
        /// go to the motion results.
        /// </summary>
        private void StartUnsafeMotionDetection(byte[] imageData, bool isGaussFilterActivated)
        {
            int regions = _motionMasks?.Length ?? 0;
            var moved = new int[regions];
            byte[] background = _backgroundImage.ImageData;

            for (int r = 0; r < regions; r++)
            {
                Array.Clear(_motionMasksResult[r], 0, _motionMasksResult[r].Length);
            }

            // The mask indexes pixels; a grey picture of three equal channels is read at each pixel's first byte.
            int channels = Math.Max(1, imageData.Length / Math.Max(1, Width * Height));
            foreach (int index in _masterMask ?? new int[0])
            {
                int at = index * channels;
                if (at >= imageData.Length || at >= background.Length)
                {
                    continue;
                }
                int difference = Math.Abs(imageData[at] - background[at]);
                for (int r = 0; r < regions; r++)
                {
                    if (_motionMasks[r][index] == 255 && difference > 155 - _sensitivity[r])
                    {
                        moved[r]++;
                        _motionMasksResult[r][index] = 255;
                    }
                }
            }

            int sampledPixels = Math.Max(1, _downscaledSize);
            for (int r = 0; r < regions; r++)
            {
                float share = (float)moved[r] / sampledPixels;
                bool over = _threshold[r] >= 1 ? moved[r] >= _threshold[r] : share >= _threshold[r];
                _sawAtLeastOneMotionOnce |= over;
                var result = new MotionDetectionResult(over, share)
                {
                    NameOfRegion = r < _motionSensitiveMasks.Count ? _motionSensitiveMasks[r].CorrespondingRegion.Name : string.Empty,
                    Threshold = _threshold[r]
                };
                _motionResults[r] = new Tuple<MotionDetectionResult, byte[]>(result, _motionMasksResult[r]);
            }
        }
    }
}
