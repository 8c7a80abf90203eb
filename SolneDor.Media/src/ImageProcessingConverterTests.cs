/*
 * Checks that the Bitmap-based grey-scale conversion and the byte-array grey-scale conversion give
 * the same pixels, and that converting a bitmap to a BGR array lays out each pixel as blue, green,
 * red. Each test loads or draws a bitmap and turns it into a BGR byte array with ImageProcessing.
 * It then either compares two arrays with CompareImages or walks the array three bytes at a time.
 * The fixture keeps no state, so SetUp and TearDown have nothing to do.
 */
using System.Drawing;
using System.Drawing.Imaging;


using NUnit.Framework;

namespace SolneDor.Media
{
   [TestFixture]
   public class ImageProcessingConverterTests
   {
      [SetUp]
      public void SetUp()
      {
      }

      [TearDown]
      public void TearDown()
      {
      }

      [Test]
      public void CompareBitmapGrayScalerToByteArrayGreyScalerWithInputImageAlreadyGrey()
      {
         var inputBitmap = ImageLoader.LoadImageFromTestFolder(@"GreyImage.png");
         Assert.IsNotNull(inputBitmap, "Bitmap not loaded");

         // The Bitmap path: the grey bitmap is read back into a BGR array so it can be compared
         // byte for byte with the array path below.
         var outputBitmap = (Bitmap)ImageProcessing.ConvertImageFromBgrToGreyScale(inputBitmap);

         var outputBitmapArray = ImageProcessing.ConvertBitmapToBgrByteArray(outputBitmap);
         var inputArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);

         // The return value is not used and inputArray is compared afterwards, so the test depends
         // on this call writing the grey values into inputArray itself.
         ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(inputArray, inputBitmap.Width, inputBitmap.Height);

         int diffCount = ImageProcessing.CompareImages(inputArray, outputBitmapArray, 2, true);

         Assert.IsTrue(diffCount == 0, string.Format("images not equal {0}", diffCount));
      }

      [Test]
      public void CompareBitmapGrayScalerToByteArrayGreyScalerWithInputImageColored()
      {
         // With no file name the loader's default test image is used, so here the grey conversion
         // starts from coloured pixels rather than grey ones.
         var inputBitmap = ImageLoader.LoadImageFromTestFolder();
         Assert.IsNotNull(inputBitmap, "Bitmap not loaded");

         var outputBitmap = (Bitmap)ImageProcessing.ConvertImageFromBgrToGreyScale(inputBitmap);
         var outputBitmapArray = ImageProcessing.ConvertBitmapToBgrByteArray(outputBitmap);

         var inputArray = ImageProcessing.ConvertBitmapToBgrByteArray(inputBitmap);
         ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(inputArray, inputBitmap.Width, inputBitmap.Height);

         int diffCount = ImageProcessing.CompareImages(inputArray, outputBitmapArray, 2, true);

         Assert.IsTrue(diffCount == 0, string.Format("images not equal {0}", diffCount));
 
      }

      [Test]
      public void BitmapToBGRArray()
      {
         Image bitmap = new Bitmap(320, 240, PixelFormat.Format24bppRgb);
         // set red image in Bitmap
         using (Graphics g = Graphics.FromImage(bitmap))
         {
            g.FillRectangle(Brushes.Red, 0, 0, 320, 240);
         }

         byte[] array = ImageProcessing.ConvertImageToBgrByteArray(bitmap);

         bool cont = true;
         for (int i = 0; i < array.Length; i+=3)
         {
            // Red in BGR order is blue 0, green 0, red 255, so any other triple at a pixel start
            // ends the scan and fails the test.
            if (array[i] != 0 || array[i + 1] != 0 || array[i + 2] != 255)
            {
               cont = false;
               break;
            }
         }

         Assert.IsTrue(cont, "Conversion from Image/Bitmap to BGR-Array doesn't work correctly");
      }

      [Test]
      public void ConvertToGreyScale1()
      {
         var image = ImageLoader.LoadImageFromTestFolder();

         // If the default image can't be loaded, the test returns before any conversion and,
         // having no assertion, passes.
         if (image == null)
         {
            return;
         }
          
         var array = ImageProcessing.ConvertBitmapToBgrByteArray(image);
         
          ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(array, image.Width, image.Height);
          ImageProcessing.ConvertBgrbyteArrayToImage(array, false, image.Width, image.Height);

      }

      [Test]
      public void ConvertToGreyScale2()
      {
         Image image = new Bitmap(320, 240, PixelFormat.Format24bppRgb);
         // set red image in Bitmap
         using (Graphics g = Graphics.FromImage(image))
         {
            g.FillRectangle(Brushes.Red, 0, 0, 320, 240);
         }

         // No assertion follows, so the test passes as long as turning a solid red bitmap grey and
         // then into a BGR array does not throw.
         var changedImage = ImageProcessing.ConvertImageFromBgrToGreyScale(image);
         var test = ImageProcessing.ConvertImageToBgrByteArray(changedImage);

      }

   }
}
