/*
 * Tests ReferenceImageComparison. A reference FilterImage is set with Init and a threshold with
 * SetThreshold, and AnalyzeEuqal then reports whether a source image counts as different. Source
 * and reference are 1024 × 1024 three-channel arrays filled with grey 128 by HelperSetImageArrays.
 * Some tests then change the blue byte of the first pixels. TearDown drops both arrays so the next
 * test starts with new ones.
 */
using System;
using NUnit.Framework;


namespace SolneDor.Media
{
   [TestFixture]
public class ReferenceImageComparisonTest
   {
      #region Public Methods

      [SetUp]
      public void SetUp()
      {
      }

      [TearDown]
      public void TearDown()
      {
         Source = null;
         Reference = null;
      }

      [Test]
      public void ContructorTest()
      {
         ReferenceImageComparison instance = new ReferenceImageComparison();
         Assert.IsNotNull(instance, "constructor does not work");
      }

      [Test]
      public void AnalyzeTest()
      {
         ReferenceImageComparison instance = new ReferenceImageComparison();
         // With no reference set and a null source, AnalyzeEuqal is expected to return false
         // rather than throw.
         bool result = instance.AnalyzeEuqal(null); 
         Assert.IsFalse(result, "fuse does not work");
      }

      [Test]
      public void AnalyzeTestIdenticalImages()
      {
         HelperSetImageArrays(out Source, Width, Height, numberOfChannels, 128, 128, 128);
         HelperSetImageArrays(out Reference, Width, Height, numberOfChannels, 128, 128, 128);

         FilterImage src = new FilterImage(Source, Width, Height, numberOfChannels);
         Assert.IsNotNull(src , "source is null");

         FilterImage reference = new FilterImage(Reference, Width, Height, numberOfChannels);
         Assert.IsNotNull(reference, "source is null");
         
         ReferenceImageComparison instance = new ReferenceImageComparison();
         instance.Init(reference);
         instance.SetThreshold(20);
         bool result = instance.AnalyzeEuqal(src);
         Assert.IsFalse(result, "Differences found");
      }

      [Test]
      public void AnalyzeTestIdenticalImages2()
      {
         HelperSetImageArrays(out Source, Width, Height, numberOfChannels, 128, 128, 128);
         HelperSetImageArrays(out Reference, Width, Height, numberOfChannels, 128, 128, 128);

         int noChangePixels = 20;
         int counter = 0;
         // counter steps by 3, so the blue byte of each of the first 20 pixels goes from 128 to
         // 188, a difference of 60.
         for (int i = 0; i < noChangePixels; i++)
         {
            Source[counter] = 188;
            counter += 3;
         }

         FilterImage src = new FilterImage(Source, Width, Height, numberOfChannels);
         Assert.IsNotNull(src, "source is null");

         FilterImage reference = new FilterImage(Reference, Width, Height, numberOfChannels);
         Assert.IsNotNull(reference, "source is null");

         ReferenceImageComparison instance = new ReferenceImageComparison();
         instance.Init(reference);
         instance.SetThreshold(20);
         bool result = instance.AnalyzeEuqal(src);
         // With 20 changed pixels and a threshold of 20, the images must still count as equal.
         Assert.IsFalse(result, "Differences found");
      }

      [Test]
      public void AnalyzeTestIdenticalImages3()
      {
         HelperSetImageArrays(out Source, Width, Height, numberOfChannels, 128, 128, 128);
         HelperSetImageArrays(out Reference, Width, Height, numberOfChannels, 128, 128, 128);

         // 1024 × 1024 / 100 + 1 = 10,485 + 1 = 10,486 pixels, just over one percent of the
         // 1,048,576 pixels.
         int noChangePixels = ((Width * Height) / 100) +1;
         int counter = 0;
         for (int i = 0; i < noChangePixels; i++)
         {
            Source[counter] = 189;
           counter += 3;
         }

         FilterImage src = new FilterImage(Source, Width, Height, numberOfChannels);
         Assert.IsNotNull(src, "source is null");

         FilterImage reference = new FilterImage(Reference, Width, Height, numberOfChannels);
         Assert.IsNotNull(reference, "source is null");

         ReferenceImageComparison instance = new ReferenceImageComparison();
         instance.Init(reference);
         // The threshold is set to the changed-pixel count, 10,486, and with blue raised by 61 on
         // those pixels the result must be true.
         instance.SetThreshold(noChangePixels);
         bool result = instance.AnalyzeEuqal(src);
         Assert.IsTrue(result, string.Format("Expected differences found", result));
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Writes valueB, valueG and valueR into the first three bytes of each pixel, in that order.
      /// The loop bound comes from the Width, Height and numberOfChannels fields, which every
      /// caller here also passes as arguments.
      /// </summary>
      private void HelperSetImageArrays(out Byte[] array, int width, int height, int noChannels, Byte valueB,Byte valueG, Byte valueR)
      {
         array = new Byte[width * height * noChannels];
         for (int i = 0; i < Width * Height * numberOfChannels; i += numberOfChannels)
         {
            array[i] = valueB;
            array[i + 1] = valueG;
            array[i + 2] = valueR;
         }
      }

      #endregion

      
      /// <summary>
      /// Each array is 1024 × 1024 × 3 = 3,145,728 bytes.
      /// </summary>
      int Width = 1024 ;
      int Height = 1024;
      int numberOfChannels = 3;
      byte[] Source ;
      byte[] Reference;
   }
}
