/*
 * Regression tests for the ImageProcessing routines: dilate, erode and Gauss filters, erosion,
 * edge detection, image comparison and background extraction. Most tests load an input image and a
 * stored reference, convert both into BGR byte arrays of width × height × 3 bytes, run one routine
 * and require CompareImages to report no differing pixels. The colour tests draw solid bitmaps
 * instead. The background tests feed one frame repeatedly into BackgroundExtraction, carrying its
 * float accumulator and counter from call to call. HelperSaveImage writes images under a Tests
 * folder in the working directory.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;


using NUnit.Framework;
using SolneDor.Base;

namespace SolneDor.Media
{
   /// <summary>   Tests all the methods in the ImageProcessing class. </summary>
   [TestFixture]
   public class ImageProcessingTest
   {
      /// <summary>
      /// Input image shared by the three background-extraction tests.
      /// </summary>
      private const string EDGE_FILE_NAME = "TamperingImput_GRAY_HomogenEDGE50.jpg";
      /// <summary>
      /// Reference names are kept without an extension; the tests append ".png" when loading them.
      /// </summary>
      private const string DILATE_REFERENCE_FILE_NAME = "resultDilate";
      private const string ERODE_REFERENCE_FILE_NAME = "resultErode";
      private const string ERROSION_REFERENCE_FILE_NAME = "resultErrosion";
      private const string EDGE_DETECT_REFERENCE_FILE_NAME = "resultAlgo1";

      [SetUp]
      public void SetUp()
      {
      }

      [TearDown]
      public void TearDown()
      {
      }

      [Test]
      public void TestDilateFilter()
      {
         var ReferenceBitmap = ImageLoader.LoadImageFromTestFolder(DILATE_REFERENCE_FILE_NAME + ".png");
         byte[] ReferenceArray = ImageProcessing.ConvertBitmapToBgrByteArray(ReferenceBitmap);

         var inputBitmap = ImageLoader.LoadImageFromTestFolder();
         byte[] inputArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         // Dilate3x3 takes its output buffer from the caller, so it is sized here at three bytes
         // per pixel to match the BGR layout of inputArray.
         byte[] outputArray = new byte[inputBitmap.Width * inputBitmap.Height * 3];

         ImageProcessing.Dilate3x3(inputArray, outputArray, inputBitmap.Width, inputBitmap.Height, ImageType.Undefined);

         ImageProcessing.CompareImages(outputArray, ReferenceArray, 0, false);
      }

      [Test]
      public void TestGaussFilter()
      {
         var inputBitmap = ImageLoader.LoadImageFromTestFolder("GaussOriginal.jpg");
         var refBitmap = ImageLoader.LoadImageFromTestFolder("GaussReference.jpg");
         byte[] inputArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         byte[] refArray = ImageProcessing.ConvertBitmapToBgrByteArray(refBitmap);

         // GaussBlur returns its result as a new array, unlike Dilate3x3 and Erode3x3, which are
         // handed a buffer to fill.
         byte[] outputArray = ImageProcessing.GaussBlur(inputArray, inputBitmap.Width, inputBitmap.Height, 3, 3);
         // The count is taken against the decoded reference JPEG, so any change in the blur's
         // output changes it and fails the assertion below.
         int diffcount = ImageProcessing.CompareImages(outputArray, refArray, 0, false);

         Assert.IsTrue(diffcount == 0, "GaussFilter result has changed!");
      }

      [Test]
      public void TestErodeFilter()
      {
         var inputBitmap = ImageLoader.LoadImageFromTestFolder();
         var refBitmap = ImageLoader.LoadImageFromTestFolder(ERODE_REFERENCE_FILE_NAME + ".png");
         byte[] inputArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         byte[] refArray = ImageProcessing.ConvertBitmapToBgrByteArray(refBitmap);
         byte[] outputArray = new byte[inputBitmap.Width * inputBitmap.Height * 3];

         // Same call pattern as the dilate test: preallocated output buffer and
         // ImageType.Undefined.
         ImageProcessing.Erode3x3(inputArray, outputArray, inputBitmap.Width, inputBitmap.Height, ImageType.Undefined);
         int diffcount = ImageProcessing.CompareImages(outputArray, refArray, 0, false);

         Assert.IsTrue(diffcount == 0, "ErodeFilter result has changed!");
      }

      [Test]
      public void TestErrosionFilter()
      {
         var inputBitmap = ImageLoader.LoadImageFromTestFolder();
         var refBitmap = ImageLoader.LoadImageFromTestFolder(ERROSION_REFERENCE_FILE_NAME + ".png");
         byte[] inputArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         byte[] refArray = ImageProcessing.ConvertBitmapToBgrByteArray(refBitmap);

         // Errosion, like GaussBlur, returns a new array instead of filling one passed in.
         byte[] outputArray = ImageProcessing.Errosion(inputArray, inputBitmap.Width, inputBitmap.Height);
         int diffcount = ImageProcessing.CompareImages(outputArray, refArray, 0, false);

         Assert.IsTrue(diffcount == 0, "Errosion result has changed!");
      }

      [Test]
      public void TestCompareEdgeDetectionMethode()
      {
         // Bitmap
         var inputBitmap = ImageLoader.LoadImageFromTestFolder();

         // The Bitmap overload must return true with 50 as its second argument; the byte-array
         // overload below gets the same 50 so the two runs are comparable.
         Assert.IsTrue(ImageProcessing.EdgeDetectDifference(inputBitmap, 50), "EdgeDetectDifference(Bitmap, int)");

         // Byte[]
         byte[] bitmapArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         // HelperSaveImage appends ".png" to the name it gets, so this writes
         // Tests/resultAlgo1.png.png, while the later call writes Tests/resultAlgo1.png.
         HelperSaveImage(inputBitmap, EDGE_DETECT_REFERENCE_FILE_NAME + ".png");

         // The image is loaded again instead of being taken from inputBitmap, which the Bitmap
         // overload has already processed.
         var testBitmap = ImageLoader.LoadImageFromTestFolder();
         byte[] testBitmapArray = ImageProcessing.ConvertBitmapToBgrByteArray(testBitmap);

         Assert.IsTrue(ImageProcessing.EdgeDetectDifference(testBitmapArray, 50, inputBitmap.Width, inputBitmap.Height), "EdgeDetectDifference(byte[], byte[])");

         // Rebuilt from testBitmapArray after the byte-array overload ran on it, so that array can
         // be saved as an image file.
         var editedBitmap = ImageProcessing.ConvertBgrbyteArrayToImage(testBitmapArray, false, inputBitmap.Width, inputBitmap.Height);

         HelperSaveImage(editedBitmap, EDGE_DETECT_REFERENCE_FILE_NAME);

         // bitmapArray was read from inputBitmap after the Bitmap overload had run on it, and
         // testBitmapArray is the array given to the byte-array overload. A zero count therefore
         // means both overloads left the same pixels, with 2 and true as the comparison settings.
         int diffCount = ImageProcessing.CompareImages(testBitmapArray, bitmapArray, 2, true);
         Assert.IsTrue(diffCount == 0, string.Format("images not equal {0}", diffCount));
      }

      [Test]
      public void CompareBlackWhite()
      {
         // 320 × 240 at 24 bits per pixel gives 76,800 pixels and 230,400 BGR bytes.
         Image aImage = new Bitmap(320, 240, PixelFormat.Format24bppRgb);
         //black image in Bitmap
         using (Graphics g = Graphics.FromImage(aImage))
         {
            g.FillRectangle(Brushes.Black, 0, 0, 320, 240);
         }

         // Source image byte[]
         byte[] aBGRByteArray = ImageProcessing.ConvertImageToBgrByteArray(aImage);

         Image aBWImage = new Bitmap(320, 240, PixelFormat.Format24bppRgb);
         //white image in Bitmap
         using (Graphics g = Graphics.FromImage(aBWImage))
         {
            g.FillRectangle(Brushes.White, 0, 0, 320, 240);
         }

         // image compare to byte[] 
         byte[] aBGRByteArray2 = ImageProcessing.ConvertImageToBgrByteArray(aBWImage);

         // compare image1 to image2 - result has to be all pixels to differ
         var count = ImageProcessing.CompareImages(aBGRByteArray, aBGRByteArray2, 0 /* temperaturthreshold*/, false);
         // Black and white differ by 0 against 255 in all three channels of every pixel, so the
         // count must equal the pixel count, 76,800.
         Assert.IsTrue(count == 320 * 240, "Black and white images wasn't detected as completely different! Number of differences found: " + count + " / " + (320 * 240));
      }

      [Test]
      public void CompareRedBlack()
      {
         Image aImage = new Bitmap(320, 240, PixelFormat.Format24bppRgb);
         //black image in Bitmap
         using (Graphics g = Graphics.FromImage(aImage))
         {
            g.FillRectangle(Brushes.Black, 0, 0, 320, 240);
         }

         // Source image byte[]
         byte[] aBGRByteArray = ImageProcessing.ConvertImageToBgrByteArray(aImage);

         Image aBWImage = new Bitmap(320, 240, PixelFormat.Format24bppRgb);
         //red image in Bitmap
         using (Graphics g = Graphics.FromImage(aBWImage))
         {
            g.FillRectangle(Brushes.Red, 0, 0, 320, 240);
         }

         // image compare to byte[] 
         byte[] aBGRByteArray2 = ImageProcessing.ConvertImageToBgrByteArray(aBWImage);

         // compare image1 to image2 - result has to be all pixels to differ
         var count = ImageProcessing.CompareImages(aBGRByteArray, aBGRByteArray2, 0 /* temperaturthreshold*/, false);
         // Black and red differ only in the red byte of each pixel, so this checks that a
         // single-channel difference still counts the whole pixel.
         Assert.IsTrue(count == 320 * 240, "Black and red images wasn't detected as completely different! Number of differences found: " + count + " / " + (320 * 240));
      }

      [Test]
      public void CompareBlueRed()
      {
         Image aImage = new Bitmap(320, 240, PixelFormat.Format24bppRgb);
         //blue image in Bitmap
         using (Graphics g = Graphics.FromImage(aImage))
         {
            g.FillRectangle(Brushes.Blue, 0, 0, 320, 240);
         }

         // Source image byte[]
         byte[] aBGRByteArray = ImageProcessing.ConvertImageToBgrByteArray(aImage);

         Image aBWImage = new Bitmap(320, 240, PixelFormat.Format24bppRgb);
         //red image in Bitmap
         using (Graphics g = Graphics.FromImage(aBWImage))
         {
            g.FillRectangle(Brushes.Red, 0, 0, 320, 240);
         }

         // image compare to byte[] 
         byte[] aBGRByteArray2 = ImageProcessing.ConvertImageToBgrByteArray(aBWImage);

         // compare image1 to image2 - result has to be all pixels to differ
         var count = ImageProcessing.CompareImages(aBGRByteArray, aBGRByteArray2, 0 /* temperaturthreshold*/, false);
         // Blue is 255, 0, 0 and red is 0, 0, 255 in BGR order: two channels differ and green
         // matches in every pixel, yet all 76,800 must count.
         Assert.IsTrue(count == 320 * 240, "Blue and red images wasn't detected as completely different! Number of differences found: " + count + " / " + (320 * 240));
      }

      [Test]
      public void CompareResultEqualsOldResult()
      {
         var image1 = ImageLoader.LoadImageFromTestFolder("imageCompare_simpleBackground.png");
         var image2 = ImageLoader.LoadImageFromTestFolder("imageCompare_simpleBackground_1.png");

         byte[] testarrayjpg1 = ImageProcessing.ConvertBitmapToBgrByteArray(image1);
         byte[] testarrayjpg2 = ImageProcessing.ConvertBitmapToBgrByteArray(image2);

         // The two-argument overload is used, so whatever defaults it applies are part of the
         // result this test fixes.
         int compareVal = ImageProcessing.CompareImages(testarrayjpg1, testarrayjpg2);
         // Recorded count for this image pair; it has to be updated on purpose whenever the
         // comparison is changed on purpose.
         const int compareShouldVal = 6981;
         Assert.IsTrue(compareVal == compareShouldVal, "Result of the image compare algorithm has changed.");
      }

      [Test]
      public void CompareResultEqualsOldResult2()
      {
         var image1 = ImageLoader.LoadImageFromTestFolder("imageCompare_complexBackground.png");
         var image2 = ImageLoader.LoadImageFromTestFolder("imageCompare_complexBackground_1.png");

         byte[] testarrayjpg1 = ImageProcessing.ConvertBitmapToBgrByteArray(image1);
         byte[] testarrayjpg2 = ImageProcessing.ConvertBitmapToBgrByteArray(image2);

         int compareVal = ImageProcessing.CompareImages(testarrayjpg1, testarrayjpg2);
         // Recorded count for the complex-background pair, fixed in the same way as the test
         // above.
         const int compareShouldVal = 16074;
         Assert.IsTrue(compareVal == compareShouldVal, "Result of the image compare algorithm has changed.");
      }

      [Test]
      public void Testbackground5()
      {
         var inputBitmap = ImageLoader.LoadImageFromTestFolder(EDGE_FILE_NAME);
         Assert.IsNotNull(inputBitmap, "Bitmap not loaded");

         // One float per byte of the BGR array, so the accumulator lines up index for index with
         // the frame; the length assertion below checks this.
         float[] backgroundPreparation = new float[inputBitmap.Width * inputBitmap.Height * 3];

         byte[] inputArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         Assert.IsNotNull(inputBitmap, "ImageProcessing.BitmapToRGBArray does not work");

         Assert.IsTrue(backgroundPreparation.Length == inputArray.Length, "BG array has a wrong lenght");


         // Starts at zero and is passed by reference, so each BackgroundExtraction call sees the
         // value the previous call left.
         int backgroundPreparationCount = 0;
         for (int i = 0; i < 5; i++)
         {
             // Here the returned array replaces inputArray; the 10- and 50-frame tests ignore the
             // return value and rely on the ref parameter alone.
             inputArray = ImageProcessing.BackgroundExtraction(ref backgroundPreparation, ref backgroundPreparationCount, ref inputArray);
         }
         // The reference is rebuilt from the bitmap because inputArray may have been replaced or
         // changed by the extraction loop.
         byte[] refArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         // The same frame is fed on every pass, so the extracted background should match it. With
         // 10 as the third argument, at most one differing pixel is allowed.
         int diffCount = ImageProcessing.CompareImages(inputArray, refArray, 10, true);

         Assert.IsTrue(diffCount <= 1, "Images are not equal, diffCount NOT <=1");
         
      }

      [Test]
      public void Testbackground10()
      {
         var inputBitmap = ImageLoader.LoadImageFromTestFolder(EDGE_FILE_NAME);
         Assert.IsNotNull(inputBitmap, "Bitmap not loaded");

         float[] backgroundPreparation = new float[inputBitmap.Width * inputBitmap.Height * 3];

         byte[] inputArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         Assert.IsNotNull(inputBitmap, "ImageProcessing.BitmapToRGBArray does not work");

         Assert.IsTrue(backgroundPreparation.Length == inputArray.Length, "BG array has a wrong lenght");

         int backgroundPreparationCount = 0;
         // Same check as the five-frame test with twice the frames, so drift that builds up over
         // more passes shows here.
         for (int i = 0; i < 10; i++)
         {
             ImageProcessing.BackgroundExtraction(ref backgroundPreparation, ref backgroundPreparationCount, ref inputArray);
         }
         byte[] refArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         int diffCount = ImageProcessing.CompareImages(inputArray, refArray, 10, true);

         Assert.IsTrue(diffCount <= 1, "Images are not equal, diffCount NOT <=1");

      }

      [Test]
      public void Testbackground50()
      {
         var inputBitmap = ImageLoader.LoadImageFromTestFolder(EDGE_FILE_NAME);
         Assert.IsNotNull(inputBitmap, "Bitmap not loaded");

         float[] backgroundPreparation = new float[inputBitmap.Width * inputBitmap.Height * 3];

         byte[] inputArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         Assert.IsNotNull(inputBitmap, "ImageProcessing.BitmapToRGBArray does not work");

         Assert.IsTrue(backgroundPreparation.Length == inputArray.Length, "BG array has a wrong lenght");

         int backgroundPreparationCount = 0;
         // Fifty passes: the longest run of the same static frame through the accumulator.
         for (int i = 0; i < 50; i++)
         {
             ImageProcessing.BackgroundExtraction(ref backgroundPreparation, ref backgroundPreparationCount, ref inputArray);
         }
         byte[] refArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         int diffCount = ImageProcessing.CompareImages(inputArray, refArray, 10, true);

         Assert.IsTrue(diffCount <= 1, "Images are not equal, diffCount NOT <=1");

      }

      /// <summary>   Helper save image. </summary>
      /// <param name="bmp">           The bitmap to save. </param>
      /// <param name="fileNameWoExt"> Filename of the file without the extension. </param>
      private void HelperSaveImage(Bitmap bmp, string fileNameWoExt)
      {
         // The path is the current working directory plus Tests, so where the file lands depends
         // on the directory the run starts in.
         string homeDir = Directory.GetCurrentDirectory();
         homeDir = System.IO.Path.Combine(homeDir, "Tests");
         string actual = System.IO.Path.Combine(homeDir, fileNameWoExt + ".png");
         Console.WriteLine("Path " + actual);

         // An existing file is deleted first, so each run replaces the previous image of that
         // name.
         if (File.Exists(actual))
            File.Delete(actual);
         bmp.Save(actual);
      }
   } // ImageProcessingTest
} // SolneDor.Media
