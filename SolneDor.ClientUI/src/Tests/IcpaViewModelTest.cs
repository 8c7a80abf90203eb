/*
 * Tests the image-comparison view model by loading one reference image, altering selected color
 * channels of a copy by a set amount, and feeding the copy back as the media frame. Each test then
 * checks the reported difference percentage and counts the colored pixels in the resulting
 * difference image. SetUp rebuilds the view model for every test, so no comparison state carries
 * over between cases. The tests sit in pairs around a boundary: 60 versus 61 when one channel
 * changes, and 20 versus 21 when all three change. Below the limit the result must be all black;
 * above it the changed pixels must be colored.
 */
using System.Drawing;
using NUnit.Framework;
using SolneDor.Base.Tests;
using SolneDor.Media;

namespace SolneDor.ClientUI.Tests
{
    /// <summary>
    /// NUnit creates the fixture and runs SetUp before each Test method, so every case starts from
    /// a fresh view model with the same reference, threshold and display mode.
    /// </summary>
    [TestFixture]
    public class IcpaViewModelTest
    {
        #region Properties

        /// <summary>
        /// Replaced in every SetUp call, so a frame set by one test never affects the next.
        /// </summary>
        private TestableICPAViewModel ViewModelToTest;
        /// <summary>
        /// The same Image instance is both the stored reference and, in CompareWithSameImage, the
        /// compared frame, which is what makes that case a true identity comparison.
        /// </summary>
        private Image ReferenceImage;
        private readonly string RefImageFileName = AutomaticReferenceImageComparisonCommonValues.ReferenceImageFileName;
        /// <summary>
        /// Slider value taken from the shared constants, so these tests and other reference-image
        /// tests use the same comparison setting.
        /// </summary>
        private readonly int Threshold           = AutomaticReferenceImageComparisonCommonValues.ThresholdForTest;

        #endregion

        #region SetUp

        [SetUp]
        public void SetUp() {
            ViewModelToTest = new TestableICPAViewModel();
            // Image.FromFile throws if the file is missing or unreadable, so a wrong reference
            // path fails every test here in SetUp rather than in an assertion.
            ReferenceImage  = Image.FromFile(RefImageFileName);
            // The reference has to be set before any SetMediaFrame call, because every test
            // compares its frame against it.
            ViewModelToTest.SetReferenceImage(ReferenceImage);
            ViewModelToTest.ThresholdSliderValue = Threshold;
            // With differences-only display, pixels that match the reference are expected to come
            // out black, which is why the tests can count non-black bytes to count differences.
            ViewModelToTest.ShowDifferencesOnly  = true;
        }

        #endregion

        #region Test Cases

        /// <summary>
        ///     Check if comparing the same images will result in a difference of 0.
        /// </summary>
        [Test]
        public void CompareWithSameImage() {
            // Passes the Image overload rather than a byte array, so no channel has been altered
            // and both the percentage and the colored-pixel count must be exactly zero.
            ViewModelToTest.SetMediaFrame(ReferenceImage);
            Assert.True(ViewModelToTest.DiffCountPercentForGui == 0, @"Comparing two identical images should result in no difference at all");
            // The name blackPixels here holds the count of non-black bytes, and zero means the
            // difference image is fully black.
            var blackPixels = ImageProcessing.CountNonBlackBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of non-black pixels does not match the expected value of " + 0);
        }

        /// <summary>
        /// Comparing two images where the blue pixel color difference is below or equal to the max divergence should result in no differences at all.
        /// </summary>
        [Test]
        public void CompareWithSameImageWithChangedPixelsBlueBelowDivergence() {
            // Works on a fresh BGR byte copy of the reference, so changing it does not alter the
            // stored ReferenceImage.
            var refFrame      = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            // Dividing the byte length by 30 gives one tenth of the pixel count for a
            // three-byte-per-pixel frame. That matches the 10 percent that the above-limit red
            // test asserts with the same divisor.
            var refPixelCount = refFrame.Length / 30;
            // 60 is the largest single-channel change expected to stay unreported; the matching
            // above-limit tests use 61.
            var threshold     = 60;

            // The three flags choose the red, green and blue channels. Only blue is set here, and
            // the array is passed by ref so the changed data reaches the following SetMediaFrame
            // call.
            ImageProcessing.ChangePixels(ref refFrame, refPixelCount, threshold, false, false, true);

            // Width and height come from the reference because the altered array still has its
            // dimensions; the resized tests pass their own size instead.
            ViewModelToTest.SetMediaFrame(refFrame, ReferenceImage.Width, ReferenceImage.Height);
            Assert.True(ViewModelToTest.DiffCountPercentForGui == 0, @" Comparing two images with differences below the maxDivergence should result in no difference at all");

            // Zero non-black bytes alone already implies the red and green counts below are zero.
            // Those two checks only pin down that no channel-specific coloring leaked through.
            var blackPixels = ImageProcessing.CountNonBlackBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of non-black pixels does not match the expected value of " + 0);
            blackPixels = ImageProcessing.CountRedBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of red pixels does not match the expected value of " + 0);
            blackPixels = ImageProcessing.CountGreenBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of green pixels does not match the expected value of " + 0);
        }

        /// <summary>
        /// Comparing two images where the red pixel color difference is below or equal to the max divergence should result in no differences at all.
        /// </summary>
        [Test]
        public void CompareWithSameImageWithChangedPixelsRedBelowDivergence() {
            var refFrame = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            var refPixelCount = refFrame.Length / 30;
            var threshold = 60;

            // Same 60-unit change as the blue case, applied only to red, to show the limit holds
            // on that channel too.
            ImageProcessing.ChangePixels(ref refFrame, refPixelCount, threshold, true, false, false);

            ViewModelToTest.SetMediaFrame(refFrame, ReferenceImage.Width, ReferenceImage.Height);
            Assert.True(ViewModelToTest.DiffCountPercentForGui == 0, @" Comparing two images with differences below the maxDivergence should result in no difference at all");

            var blackPixels = ImageProcessing.CountNonBlackBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of non-black pixels does not match the expected value of " + 0);
            blackPixels = ImageProcessing.CountRedBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of red pixels does not match the expected value of " + 0);
            blackPixels = ImageProcessing.CountGreenBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of green pixels does not match the expected value of " + 0);
        }

        /// <summary>
        /// Comparing two images where the rgb pixel colors difference is below or equal to the max divergence should result in no differences at all.
        /// </summary>
        [Test]
        public void CompareWithSameImageWithChangedPixelsRgbBelowDivergence() {
            var refFrame = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            var refPixelCount = refFrame.Length / 30;
            // With all three channels changed together, the limit under test is 20 rather than 60.
            // A combined change therefore reaches the limit with a smaller per-channel step than a
            // single-channel one.
            var threshold = 20;

            ImageProcessing.ChangePixels(ref refFrame, refPixelCount, threshold, true, true, true);

            ViewModelToTest.SetMediaFrame(refFrame, ReferenceImage.Width, ReferenceImage.Height);
            Assert.True(ViewModelToTest.DiffCountPercentForGui == 0, @" Comparing two images with differences below the maxDivergence should result in no difference at all");

            var blackPixels = ImageProcessing.CountNonBlackBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of non-black pixels does not match the expected value of " + 0);
            blackPixels = ImageProcessing.CountRedBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of red pixels does not match the expected value of " + 0);
            blackPixels = ImageProcessing.CountGreenBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(blackPixels == 0, @"the Number of green pixels does not match the expected value of " + 0);
        }

        /// <summary>
        /// Comparing two images where the red pixel color difference is above the max divergence should result in a difference compare image where only the red pixel changes are colored.
        /// </summary>
        [Test]
        public void CompareWithSameImageWithChangedPixelsRedAboveDivergence() {
            var refFrame = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            var refPixelCount = refFrame.Length / 30;
            // One above the single-channel limit, so each altered pixel is expected to count as a
            // difference.
            var threshold = 61;

            ImageProcessing.ChangePixels(ref refFrame, refPixelCount, threshold, true, false, false);

            ViewModelToTest.SetMediaFrame(refFrame, ReferenceImage.Width, ReferenceImage.Height);
            // Exact equality with 10 relies on the percentage matching the one-tenth of pixels
            // changed through refPixelCount, with no rounding drift.
            Assert.True(ViewModelToTest.DiffCountPercentForGui == 10, @" The expected difference should be 10.0% but is " + ViewModelToTest.DiffCountPercentForGui);
           

            var colorPixels = ImageProcessing.CountNonBlackBytes(ViewModelToTest.GetCurrentRgbByteImage());
            // Every changed pixel should produce exactly one non-black entry in the difference
            // image, and all of them should be red because only the red channel moved.
            Assert.True(colorPixels == refPixelCount, @"the Number of non-black pixels does not match the expected value of " + refPixelCount);
            colorPixels = ImageProcessing.CountRedBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == refPixelCount, @"the Number of red pixels does not match the expected value of " + refPixelCount);
            colorPixels = ImageProcessing.CountGreenBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == 0, @"the Number of green pixels does not match the expected value of " + 0);
        }

        /// <summary>
        /// Comparing two images where the blue pixel color difference is above the max divergence should result in a difference compare image where only the blue pixel changes are colored.
        /// </summary>
        [Test]
        public void CompareWithSameImageWithChangedPixelsBlueAboveDivergence() {
            var refFrame = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            // Divisor 60 changes one twentieth of the pixels, which is the 5 percent asserted
            // below.
            var refPixelCount = refFrame.Length / 60;
            var threshold = 61;

            ImageProcessing.ChangePixels(ref refFrame, refPixelCount, threshold, false, false, true);

            ViewModelToTest.SetMediaFrame(refFrame, ReferenceImage.Width, ReferenceImage.Height);
            // For a blue-only change above the limit, the assertions expect the differences to
            // show as green and none as red.
            Assert.True(ViewModelToTest.DiffCountPercentForGui == 5, @" The expected difference should be 5.0% but is " + ViewModelToTest.DiffCountPercentForGui);


            var colorPixels = ImageProcessing.CountNonBlackBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == refPixelCount, @"the Number of non-black pixels does not match the expected value of " + refPixelCount);
            colorPixels = ImageProcessing.CountRedBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == 0, @"the Number of red pixels does not match the expected value of " + refPixelCount);
            colorPixels = ImageProcessing.CountGreenBytes(ViewModelToTest.GetCurrentRgbByteImage());
            // Only red-channel changes are expected to show as red, while blue and all-channel
            // changes show as green. Together with the zero red count above, this separates the
            // two markings.
            Assert.True(colorPixels == refPixelCount, @"the Number of green pixels does not match the expected value of " + 0);
        }

        /// <summary>
        /// Comparing two images where the rgb pixel color difference is above the max divergence should result in a difference compare image where all the rgb pixel changes are colored.
        /// </summary>
        [Test]
        public void CompareWithSameImageWithChangedPixelsRgbAboveDivergence() {
            var refFrame = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            var refPixelCount = refFrame.Length / 60;
            // One above the all-channel limit of 20, so each pixel whose three channels move by 21
            // should count as a difference.
            var threshold = 21;

            ImageProcessing.ChangePixels(ref refFrame, refPixelCount, threshold, true, true, true);

            ViewModelToTest.SetMediaFrame(refFrame, ReferenceImage.Width, ReferenceImage.Height);
            // Same 5 percent as the blue case because the same divisor of 60 fixes how many pixels
            // change.
            Assert.True(ViewModelToTest.DiffCountPercentForGui == 5, @" The expected difference should be 5.0% but is " + ViewModelToTest.DiffCountPercentForGui);


            var colorPixels = ImageProcessing.CountNonBlackBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == refPixelCount, @"the Number of non-black pixels does not match the expected value of " + refPixelCount);
            colorPixels = ImageProcessing.CountRedBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == 0, @"the Number of red pixels does not match the expected value of " + refPixelCount);
            colorPixels = ImageProcessing.CountGreenBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == refPixelCount, @"the Number of green pixels does not match the expected value of " + 0);
        }

        /// <summary>
        /// Comparing two images where the rgb pixel color difference is above the max divergence and the resized should result in a difference compare image where all the rgb pixel changes are colored.
        /// </summary>
        [Test]
        public void CompareWithSameImageWithChangedPixelsRgbAboveDivergenceImageResized640X480() {
            var refFrame       = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            var resizedWidth   = 640;
            var resizedHeight  = 480;
            // Scales the BGR array to 640 by 480 with 3 bytes per pixel before altering it. This
            // checks that the comparison still works when the frame size differs from the
            // reference size.
            var resizedRefFrame = ImageProcessing.ResizeByteArray(refFrame, ReferenceImage.Width, ReferenceImage.Height, resizedWidth, resizedHeight, 3);

            // The divisor is applied to the resized array, so the share of changed pixels stays at
            // 5 percent whatever the new dimensions are.
            var refPixelCount  = resizedRefFrame.Length / 60;
            // The colored-pixel count is a fixed expected value rather than refPixelCount, because
            // the difference image is read from the view model after SetMediaFrame and not from
            // the resized array.
            var expectedPixels = 3840;
            var threshold      = 21;

            ImageProcessing.ChangePixels(ref resizedRefFrame, refPixelCount, threshold, true, true, true);

            ViewModelToTest.SetMediaFrame(resizedRefFrame, resizedWidth, resizedHeight);
            // The percentage is expected to stay at 5 even though the frame and the reference have
            // different sizes.
            Assert.True(ViewModelToTest.DiffCountPercentForGui == 5, @" The expected difference should be 5.0% but is" + ViewModelToTest.DiffCountPercentForGui);

            var colorPixels = ImageProcessing.CountNonBlackBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == expectedPixels, @"the Number of non-black pixels " + colorPixels + " does not match the expected value of " + expectedPixels);
            colorPixels = ImageProcessing.CountRedBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == 0, @"the Number of red pixels does not match the expected value of " + 0);
            colorPixels = ImageProcessing.CountGreenBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == expectedPixels, @"the Number of green pixels does not match the expected value of " + expectedPixels);
        }

        /// <summary>
        /// Comparing two images where the rgb pixel color difference is above the max divergence and the resized should result in a difference compare image where all the rgb pixel changes are colored.
        /// </summary>
        [Test]
        public void CompareWithSameImageWithChangedPixelsRgbAboveDivergenceImageResized400X300() {
            var refFrame = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            var resizedWidth = 400;
            var resizedHeight = 300;
            // Same flow as the 640 by 480 case but with a different size, including an aspect
            // ratio other than 4:3.
            var resizedRefFrame = ImageProcessing.ResizeByteArray(refFrame, ReferenceImage.Width, ReferenceImage.Height, resizedWidth, resizedHeight, 3);

            var refPixelCount = resizedRefFrame.Length / 60;
            // The same fixed value as the 640 by 480 case is expected, so the colored-pixel count
            // in the view model's difference image should not depend on the input frame size.
            var expectedPixels = 3840;
            var threshold = 21;

            ImageProcessing.ChangePixels(ref resizedRefFrame, refPixelCount, threshold, true, true, true);

            ViewModelToTest.SetMediaFrame(resizedRefFrame, resizedWidth, resizedHeight);
            Assert.True(ViewModelToTest.DiffCountPercentForGui == 5, @" The expected difference should be 5.0% but is" + ViewModelToTest.DiffCountPercentForGui);

            var colorPixels = ImageProcessing.CountNonBlackBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == expectedPixels, @"the Number of non-black pixels " + colorPixels + " does not match the expected value of " + expectedPixels);
            colorPixels = ImageProcessing.CountRedBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == 0, @"the Number of red pixels does not match the expected value of " + 0);
            colorPixels = ImageProcessing.CountGreenBytes(ViewModelToTest.GetCurrentRgbByteImage());
            Assert.True(colorPixels == expectedPixels, @"the Number of green pixels does not match the expected value of " + expectedPixels);
        }
        #endregion

    }
}
