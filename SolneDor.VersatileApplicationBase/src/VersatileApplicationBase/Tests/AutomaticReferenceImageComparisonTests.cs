/*
 * Tests the automatic reference image comparison of the analytics pipeline. Each test builds a
 * fresh testable pipeline whose reference image is the loaded file. It then feeds in a copy of
 * that image with some pixel values shifted by a fixed amount and checks whether an event fired
 * and how many divergent pixels were counted. Tests without fast mode feed three-byte BGR data,
 * and fast-mode tests feed one luminance byte per pixel. The shift sizes sit just below or just
 * above the limit the tests expect, so each test pins one side of the threshold.
 */
using System;
using System.Drawing;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using Moq;
using NUnit.Framework;
using SolneDor.Base.Tests;

namespace SolneDor.VersatileApplicationBase.Tests
{
    public class AutomaticReferenceImageComparisonTests
    {
        /// <summary>
        /// Reassigned by InitWithFastMode or InitWithoutFastMode at the start of each test, so
        /// state from one test's injection does not carry into the next.
        /// </summary>
        private TestableExtensionDeviceAnalyticsPipeline ReferenceImageComparisonToTest;
        /// <summary>
        /// Reloaded from file before every test; it serves both as the comparison baseline and as
        /// the source of every injected input.
        /// </summary>
        private Image ReferenceImage;

        
        [SetUp]
        public void Init()
        {
            ReferenceImage = Image.FromFile(AutomaticReferenceImageComparisonCommonValues.ReferenceImageFileName);
        }

        #region RGB

        [Test]
        public void CompareWithSameImageRgb()
        {
            // Without fast mode the pipeline receives full BGR data, which matches the unconverted
            // array below.
            InitWithoutFastMode();

            var input = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);

            // The input is the unmodified reference image, so the test expects no event and a diff
            // count of zero.
            ReferenceImageComparisonToTest.InjectImages(input, ReferenceImage.Width, ReferenceImage.Height, 60000, false,
                                                             new UniversalShapeCollection());
            Assert.False(ReferenceImageComparisonToTest.EventTriggered, "Comparison with same image should not trigger an event");

            var diff = ReferenceImageComparisonToTest.GetDiffCount();

            Assert.True(diff == 0, " Comparing two identical images should result in no difference at all, but diff is: " + diff);

        }
        
        [Test]
        public void CompareSameImageWithChangedPixelsBelowDivergenceRgbBlue()
        {
            InitWithoutFastMode();

            // The BGR array holds three bytes per pixel, so Length / 30 below equals a tenth of
            // the pixel count; for a 640x480 image, 921600 bytes / 30 = 30720 pixels have their
            // blue byte changed.
            var input = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);

            //choose 3.333333% of all PIxels
            int numberOfPixels = input.Length / 30;

            //should stay below divergence
            int pixelValueChange = 60;
            // A shift of 60 on a single channel must stay under the limit, so the test expects no
            // event and zero divergent pixels.
            ChangeBluePixelsInRgbImage(ref input, numberOfPixels, pixelValueChange);

            ReferenceImageComparisonToTest.InjectImages(input, ReferenceImage.Width, ReferenceImage.Height, 60000, false,
                                                           new UniversalShapeCollection());
            Assert.False(ReferenceImageComparisonToTest.EventTriggered, "10 Percent Changed pixel below Divergence should result in no triggerd Event");

            var diff = ReferenceImageComparisonToTest.GetDiffCount();
            Assert.True(diff == 0, "the Number of divergent pixels does not match the expected value of " + 0);

        }


        [Test]
        public void CompareSameImageWithChangedPixelsBelowDivergenceRgbRed()
        {
            InitWithoutFastMode();

            var input = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);

            //choose 3.333333% of all PIxels
            int numberOfPixels = input.Length / 30;

            //should stay below divergence
            int pixelValueChange = 60;
            // Works like the blue case but changes the red byte at offset 2 of each BGR triple; a
            // shift of 60 on red must also stay below the limit.
            ChangeRedPixelsInRgbImage(ref input, numberOfPixels, pixelValueChange);

            ReferenceImageComparisonToTest.InjectImages(input, ReferenceImage.Width, ReferenceImage.Height, 60000, false,
                                                           new UniversalShapeCollection());
            Assert.False(ReferenceImageComparisonToTest.EventTriggered, "10 Percent Changed pixel below Divergence should result in no triggerd Event");

            var diff = ReferenceImageComparisonToTest.GetDiffCount();
            Assert.True(diff == 0, "the Number of divergent pixels does not match the expected value of " + 0);

        }

        public void CompareSameImageWithChangedPixelsAboveDivergenceRgbRed()
        {
            InitWithoutFastMode();

            var input = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);

            //choose 3.333333% of all PIxels
            int numberOfPixels = input.Length / 30;

            //should be above divergence
            int pixelValueChange = 69;
            ChangeRedPixelsInRgbImage(ref input, numberOfPixels, pixelValueChange);

            ReferenceImageComparisonToTest.InjectImages(input, ReferenceImage.Width, ReferenceImage.Height, 60000, false,
                                                           new UniversalShapeCollection());
            Assert.True(ReferenceImageComparisonToTest.EventTriggered, "10 Percent Changed pixel should result in a triggerd Event");

            var diff = ReferenceImageComparisonToTest.GetDiffCount();
            Assert.True(diff == numberOfPixels, "the Number of divergent pixels does not match the expected value of " + numberOfPixels);

        }

        #endregion


        #region Y CHANNEL

        [Test]
        public void CompareWithSameImageYChannel()
        {
            InitWithFastMode();

            var input = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            // Fast mode expects one luminance byte per pixel, so the BGR array is converted before
            // injection; the unmodified Y bytes should give a diff of zero.
            input = ImageProcessing.ConvertBgrByteArrayToYOnlyByteArray(input, ReferenceImage.Width, ReferenceImage.Height);

            ReferenceImageComparisonToTest.InjectImages(input, ReferenceImage.Width, ReferenceImage.Height, 60000, false,
                                                           new UniversalShapeCollection());
            Assert.False(ReferenceImageComparisonToTest.EventTriggered, "Comparison with same image should not trigger an event");

            var diff = ReferenceImageComparisonToTest.GetDiffCount();

            Assert.True(diff == 0, " Comparing two identical images should result in no difference at all, but diff is: " + diff);
        }
        
        [Test]
        public void CompareSameImageWithChangedPixelsBelowDivergenceYChannel()
        {
            InitWithFastMode();

            var input = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            // With one byte per pixel, Length / 10 below is exactly a tenth of the pixels.
            input = ImageProcessing.ConvertBgrByteArrayToYOnlyByteArray(input, ReferenceImage.Width, ReferenceImage.Height);

            //choose 10% of all PIxels
            int numberOfPixels = input.Length / 10;
            //should stay below divergence
            int pixelValueChange = 20;
            // Shifts of 20 and 21 in the two Y-channel tests bracket the limit: 20 must produce no
            // event and a zero diff.
            ChangePixelsInYImage(ref input, numberOfPixels, pixelValueChange);

            ReferenceImageComparisonToTest.InjectImages(input, ReferenceImage.Width, ReferenceImage.Height, 60000, false,
                                                           new UniversalShapeCollection());
            Assert.False(ReferenceImageComparisonToTest.EventTriggered, "10 Percent Changed pixel below Divergence should result in no triggerd Event");

            var diff = ReferenceImageComparisonToTest.GetDiffCount();
            Assert.True(diff == 0, "the Number of divergent pixels does not match the expected value of " + 0);

        }

        [Test]
        public void CompareSameImageWithChangedPixelsAboveDivergence()
        {
            InitWithFastMode();

            var input = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            input = ImageProcessing.ConvertBgrByteArrayToYOnlyByteArray(input, ReferenceImage.Width, ReferenceImage.Height);

            //choose 10% of all PIxels
            int numberOfPixels = input.Length / 10;
            //should be above divergence
            int pixelValueChange = 21;
            // This is one step more than the previous test, and every shifted pixel must now count
            // as divergent, so the diff must equal numberOfPixels.
            ChangePixelsInYImage(ref input, numberOfPixels, pixelValueChange);

            ReferenceImageComparisonToTest.InjectImages(input, ReferenceImage.Width, ReferenceImage.Height, 60000, false,
                                                           new UniversalShapeCollection());
            Assert.True(ReferenceImageComparisonToTest.EventTriggered, "10 Percent Changed pixel should result in a triggerd Event");

            var diff = ReferenceImageComparisonToTest.GetDiffCount();
            Assert.True(diff == numberOfPixels, "the Number of divergent pixels does not match the expected value of " + numberOfPixels);

        }
        


        [Test]
        public void CompareSameImageWithChangedPixelsAboveDivergenceImageResized640X480()
        {
            InitWithFastMode();

            // h holds 640 and is passed where the other calls pass the width, so the resized image
            // is 640 wide and 480 tall.
            int w = 480;
            int h = 640;

            var input = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            // Resizing is done on the BGR data before the Y conversion, and the conversion and the
            // injection then take the new dimensions instead of those of the reference image.
            var resizedInput = ImageProcessing.ResizeByteArray(input, ReferenceImage.Width, ReferenceImage.Height, h, w, 3);

            resizedInput = ImageProcessing.ConvertBgrByteArrayToYOnlyByteArray(resizedInput, h, w);
            //choose 10% of all PIxels
            int numberOfPixels = resizedInput.Length / 10;
            // The expected diff is a fixed constant rather than numberOfPixels: here 30720 pixels
            // are shifted, but 7680 divergent pixels are expected.
            int expected = 7680;
            //should be above divergence
            int pixelValueChange = 21;
            ChangePixelsInYImage(ref resizedInput, numberOfPixels, pixelValueChange);

            ReferenceImageComparisonToTest.InjectImages(resizedInput, h, w, 60000, false,
                                                           new UniversalShapeCollection());
            Assert.True(ReferenceImageComparisonToTest.EventTriggered, "10 Percent Changed pixel should result in a triggerd Event");

            var diff = ReferenceImageComparisonToTest.GetDiffCount();
            Assert.True(diff == expected, "the Number of divergent pixels: " + diff + " does not match the expected value of " + expected);
        }

        [Test]
        public void CompareSameImageWithChangedPixelsAboveDivergenceImageResized400X300()
        {
            InitWithFastMode();

            int w = 300;
            int h = 400;

            var input = ImageProcessing.ConvertImageToBgrByteArray(ReferenceImage);
            var resizedInput = ImageProcessing.ResizeByteArray(input, ReferenceImage.Width, ReferenceImage.Height, h, w, 3);

            resizedInput = ImageProcessing.ConvertBgrByteArrayToYOnlyByteArray(resizedInput, h, w);
            //choose 10% of all PIxels
            int numberOfPixels = resizedInput.Length/10;
            // This is the same constant as in the 640x480 test even though only 12000 pixels
            // (120000 / 10) are shifted here, so the expected count does not scale with the
            // changed area.
            int expected = 7680;
            //should be above divergence
            int pixelValueChange = 21;
            ChangePixelsInYImage(ref resizedInput, numberOfPixels, pixelValueChange);

            ReferenceImageComparisonToTest.InjectImages(resizedInput, h, w, 60000, false,
                                                           new UniversalShapeCollection());
            Assert.True(ReferenceImageComparisonToTest.EventTriggered, "10 Percent Changed pixel should result in a triggerd Event");

            var diff = ReferenceImageComparisonToTest.GetDiffCount();
            Assert.True(diff == expected, "the Number of divergent pixels: " + diff + " does not match the expected value of " + expected);
        }

        #endregion

        /// <summary>
        /// Shifts the first numberOfPixels bytes in buffer order, so the change covers the top rows
        /// of a Y image rather than scattered pixels. Values above 255 - pixelValueChange are
        /// lowered instead of raised, so the byte never wraps: with a change of 21, 240 becomes 219
        /// and 100 becomes 121, always a difference of exactly 21. numberOfPixels must not exceed
        /// image.Length.
        /// </summary>
        private void ChangePixelsInYImage(ref byte[] image, int numberOfPixels, int pixelValueChange)
        {
            int startIterator = 0;
            for (int i = 0; i < numberOfPixels; i++)
            {
                if (image[startIterator] > 255 - pixelValueChange)
                {
                    image[startIterator] -= (byte)pixelValueChange;
                }
                else
                {
                    image[startIterator] += (byte)pixelValueChange;
                }
                startIterator += 1;
            }

        }

        /// <summary>
        /// Uses the same wrap-free shift as ChangePixelsInYImage but steps three bytes from offset
        /// 0, so it touches only the blue byte of each BGR triple in the first numberOfPixels
        /// pixels. The last index touched is 3 * numberOfPixels - 3, so the array needs at least 3
        /// * numberOfPixels - 2 bytes.
        /// </summary>
        private void ChangeBluePixelsInRgbImage(ref byte[] image, int numberOfPixels, int pixelValueChange)
        {
            int startIterator = 0;
            //change the blue channels of all pixels
            for (int i = 0; i < numberOfPixels; i++)
            {
                if (image[startIterator] > 255 - pixelValueChange)
                {
                    image[startIterator] -= (byte)pixelValueChange;
                }
                else
                {
                    image[startIterator] += (byte)pixelValueChange;
                }
                startIterator += 3;
            }

        }

        /// <summary>
        /// Starts at offset 2, the red byte in BGR order. The last index touched is 3 *
        /// numberOfPixels - 1, so the array must hold at least 3 * numberOfPixels bytes; with
        /// Length / 30 pixels this stays well inside the buffer.
        /// </summary>
        private void ChangeRedPixelsInRgbImage(ref byte[] image, int numberOfPixels, int pixelValueChange)
        {
            int startIterator = 2;
            //change the red channels of all pixels
            for (int i = 0; i < numberOfPixels; i++)
            {
                if (image[startIterator] > 255 - pixelValueChange)
                {
                    image[startIterator] -= (byte)pixelValueChange;
                }
                else
                {
                    image[startIterator] += (byte)pixelValueChange;
                }
                startIterator += 3;
            }

        }

        /// <summary>
        /// Builds channel settings for luminance-only comparison: loop calibration off, automatic
        /// reference image check on, interval mode every minute, and the shared test threshold. It
        /// has to run before any injection, and it relies on Init having already loaded
        /// ReferenceImage.
        /// </summary>
        private void InitWithFastMode()
        {
            var entity = new VideoAnalysisMotionDetectionChannel {LoopCalibration = {Enabled = false},
                FastModeMotionDetection = true,
                PerformAutomaticReferenceImageCheck = true
            };

            entity.VARefImageCompareProperties.ExecutionMode = ExecuteModeEnum.interval;
            entity.VARefImageCompareProperties.ExecutionIntervalMinutes = 1;
            entity.VARefImageCompareProperties.Threshold = AutomaticReferenceImageComparisonCommonValues.ThresholdForTest;
            ReferenceImageComparisonToTest = new TestableExtensionDeviceAnalyticsPipeline(666, entity);
            // Setting the reference image after construction gives the pipeline its baseline, and
            // every input in these tests is derived from this same image.
            ReferenceImageComparisonToTest.ReferenceImage = ReferenceImage;

        }

        /// <summary>
        /// Matches InitWithFastMode except that FastModeMotionDetection is false, which the RGB
        /// tests pair with three-byte BGR input.
        /// </summary>
        private void InitWithoutFastMode()
        {
            var entity = new VideoAnalysisMotionDetectionChannel
                             {
                                 LoopCalibration = { Enabled = false },
                                 FastModeMotionDetection = false,
                                 PerformAutomaticReferenceImageCheck = true
                             };
            entity.VARefImageCompareProperties.ExecutionMode = ExecuteModeEnum.interval;
            entity.VARefImageCompareProperties.ExecutionIntervalMinutes = 1;
            entity.VARefImageCompareProperties.Threshold = AutomaticReferenceImageComparisonCommonValues.ThresholdForTest;

            ReferenceImageComparisonToTest = new TestableExtensionDeviceAnalyticsPipeline(666, entity);
            ReferenceImageComparisonToTest.ReferenceImage = ReferenceImage;

        }
    }

}
