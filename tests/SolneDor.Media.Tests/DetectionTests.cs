using NUnit.Framework;
using SolneDor.Base;
using SolneDor.Media.ServerBasedMotionDetection;

namespace SolneDor.Media.Tests
{
    /// <summary>
    /// Motion detection (fast and quality mode, a region over the whole picture) and tampering detection on pictures the tests draw.
    /// </summary>
    [TestFixture]
    public class DetectionTests
    {
        private const int Width = 64;
        private const int Height = 48;

        [Test]
        public void MotionIsReportedOnlyWhenSomethingMoves()
        {
            var detection = new MotionDetection(Width, Height, true);
            detection.AddRegion(new VideoAnalysisMotionDetectionRegion(true) { Name = "all" });
            detection.Init(new FilterImage(Grey(false), Width, Height, 1), false);

            var still = detection.Apply(new FilterImage(Grey(false), Width, Height, 1), 1000, false);
            Assert.AreEqual(1, still.Length);
            Assert.IsFalse(still[0].Item1.OverThreshold, "no motion in the same picture");

            var moved = detection.Apply(new FilterImage(Grey(true), Width, Height, 1), 1040, false);
            Assert.IsTrue(moved[0].Item1.OverThreshold, "a bright square appeared");
            Assert.AreEqual("all", moved[0].Item1.NameOfRegion);
            Assert.AreEqual(255, moved[0].Item2[20 * Width + 20], "moved pixel marked");
            Assert.AreEqual(0, moved[0].Item2[2 * Width + 2], "still pixel not marked");

            var colour = new MotionDetection(Width, Height, true);
            colour.AddRegion(new VideoAnalysisMotionDetectionRegion(true) { Name = "all" });
            colour.Init(new FilterImage(ThreeChannels(Grey(false)), Width, Height, 3), false);
            var movedInColour = colour.Apply(new FilterImage(ThreeChannels(Grey(true)), Width, Height, 3), 1000, false);
            Assert.AreEqual(255, movedInColour[0].Item2[20 * Width + 20], "a three-channel picture is read pixel by pixel");
            Assert.AreEqual(0, movedInColour[0].Item2[6 * Width + 49]);
        }

        [Test]
        public void QualityModeReportsMotionOnlyWhereSomethingMoves()
        {
            var detection = new MotionDetection(Width, Height, false);
            detection.AddRegion(new VideoAnalysisMotionDetectionRegion(true) { Name = "all" });
            detection.Init(new FilterImage(ThreeChannels(Grey(false)), Width, Height, 3), false);

            var frame = ThreeChannels(Grey(false));
            detection.Apply(new FilterImage(frame, Width, Height, 3), 1000, false);
            Assert.AreEqual(ThreeChannels(Grey(false)), frame, "the frame keeps its pixels");
            var still = detection.Apply(new FilterImage(ThreeChannels(Grey(false)), Width, Height, 3), 1040, false);
            Assert.IsFalse(still[0].Item1.OverThreshold, "no motion in the same picture");

            var moved = detection.Apply(new FilterImage(ThreeChannels(Grey(true)), Width, Height, 3), 1080, false);
            Assert.IsTrue(moved[0].Item1.OverThreshold, "a bright square appeared");
            Assert.AreEqual(255, moved[0].Item2[20 * Width + 20], "moved pixel marked");
            Assert.AreEqual(0, moved[0].Item2[2 * Width + 2], "still pixel not marked");
        }

        [Test]
        public void AFrameOfAnotherSizeIsAnalysedAtItsOwnSize()
        {
            var detection = new MotionDetection(Width, Height, true);
            detection.AddRegion(new VideoAnalysisMotionDetectionRegion(true) { Name = "all" });
            detection.Init(new FilterImage(Grey(false), Width, Height, 1), false);

            // The camera switches to twice the size; the square lies where the old size never reached.
            const int wide = Width * 2, high = Height * 2;
            detection.Apply(new FilterImage(Square(wide, high, false), wide, high, 1), 1000, false);
            var moved = detection.Apply(new FilterImage(Square(wide, high, true), wide, high, 1), 1040, false);
            Assert.IsTrue(moved[0].Item1.OverThreshold, "the square in the larger frame is motion");
            Assert.AreEqual(wide * high, moved[0].Item2.Length);
            Assert.AreEqual(255, moved[0].Item2[70 * wide + 70], "moved pixel marked");
        }

        /// <summary>A dark grey picture of the given size, with a bright 32x32 square at 64,64 when moved.</summary>
        private static byte[] Square(int width, int height, bool withSquare)
        {
            var picture = new byte[width * height];
            for (int i = 0; i < picture.Length; i++)
            {
                int x = i % width;
                int y = i / width;
                picture[i] = withSquare && x >= 64 && x < 96 && y >= 64 && y < 96 ? (byte)250 : (byte)20;
            }
            return picture;
        }

        private static byte[] ThreeChannels(byte[] grey)
        {
            var picture = new byte[grey.Length * 3];
            for (int i = 0; i < grey.Length; i++)
            {
                picture[i * 3] = picture[i * 3 + 1] = picture[i * 3 + 2] = grey[i];
            }
            return picture;
        }

        [Test]
        public void CoveringTheCameraIsTamperingAndTheLearntSceneIsNot()
        {
            var tampering = new TamperingDetectionEx { Threshold = 30 };
            byte[] scene = Checkerboard();
            int frames = 0;
            while (tampering.CreateTamperingBgImage(scene, Width, Height, false))
            {
                frames++;
            }
            Assert.AreEqual(21, frames, "reference learnt from 21 pictures");
            Assert.Greater(tampering.CountPixelRefImage, 50);

            byte[] sameScene = tampering.GetEdgeImageNormalized(Checkerboard(), Width, Height, false);
            Assert.IsFalse(tampering.AnalyzeImages(sameScene, tampering.ReferenceImage, out int unchanged, Width, Height, out TamperingUsedAlgo algorithm));
            Assert.AreEqual(TamperingUsedAlgo.Case1, algorithm);
            Assert.AreEqual(0, unchanged);

            byte[] covered = tampering.GetEdgeImageNormalized(new byte[Width * Height * 3], Width, Height, false);
            Assert.IsTrue(tampering.AnalyzeImages(covered, tampering.ReferenceImage, out int lost, Width, Height, out _));
            Assert.AreEqual(tampering.CountPixelRefImage, lost, "every edge of the scene is gone");
        }

        [Test]
        public void AFrameLikeTheGivenReferenceImageIsNoChange()
        {
            var comparison = new ReferenceImageComparison { ThresholdMilliPercent = 1000 };
            comparison.Init(new FilterImage(Checkerboard(), Width, Height, 3));

            byte[] same = Checkerboard();
            Assert.IsFalse(comparison.AnalyzeEqual(new MediaFrame(same, 1000, FrameType.MediaFoundationWmvVideo, Width, Height) { DataArray = same }));
            byte[] covered = new byte[Width * Height * 3];
            Assert.IsTrue(comparison.AnalyzeEqual(new MediaFrame(covered, 1040, FrameType.MediaFoundationWmvVideo, Width, Height) { DataArray = covered }), "a covered camera differs");
        }

        /// <summary>A dark grey picture (one byte a pixel), with a bright 16x16 square when moved.</summary>
        private static byte[] Grey(bool withSquare)
        {
            var picture = new byte[Width * Height];
            for (int i = 0; i < picture.Length; i++)
            {
                int x = i % Width;
                int y = i / Width;
                picture[i] = withSquare && x >= 16 && x < 32 && y >= 16 && y < 32 ? (byte)250 : (byte)20;
            }
            return picture;
        }

        /// <summary>A BGR checkerboard of 8x8 fields.</summary>
        private static byte[] Checkerboard()
        {
            var picture = new byte[Width * Height * 3];
            for (int i = 0; i < Width * Height; i++)
            {
                byte value = ((i % Width) / 8 + (i / Width) / 8) % 2 == 0 ? (byte)230 : (byte)30;
                picture[i * 3] = picture[i * 3 + 1] = picture[i * 3 + 2] = value;
            }
            return picture;
        }
    }
}
