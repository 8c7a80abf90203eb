/*
 * Tests motion-based privacy masking. SetUp builds a 320 × 240 BGR frame filled with pure blue,
 * and each test attaches a privacy mask whose reference image is stored as PNG bytes before
 * Privacy.Scramble runs on the frame. When the reference equals the frame, no pixel may change.
 * When every reference pixel differs, every output pixel must have equal blue, green and red
 * bytes, because the black-and-white flag is set. A new frame and Privacy object are made before
 * every test.
 */
using NUnit.Framework;

namespace SolneDor.Media
{
   [TestFixture]
   public class PrivacyMotionScramblingTest
   {
      #region Methods

      [SetUp]
      public void SetUp()
      {
         // sizeX and sizeY are field initializers, so they already hold 320 and 240 when SetUp
         // runs.
         m_frame = new MediaFrame
                      {
                         Width = sizeX,
                         Height = sizeY,
                         FrameType = SolneDor.Base.FrameType.BGR,
                         DataArray = new byte[sizeX * sizeY * 3],
                         TimeStamp = 1000
                      };

         for (int i = 0; i < m_frame.DataArray.Length; i += 3)
         {
            // In BGR order, 255, 0, 0 makes each pixel pure blue.
            m_frame.DataArray[i] = 255;
            m_frame.DataArray[i + 1] = 0;
            m_frame.DataArray[i + 2] = 0;
         }

         m_privacyObject = new Privacy();
      }

      [TearDown]
      public void TearDown()
      {
      }

      /// <summary>   Tests motion based scrambling when the live frame equals the reference image. </summary>
      [Test]
      public void CreateBlurMaskWhenLiveAndReferenceAreEqual()
      {
         // The reference is the frame's own DataArray, encoded to PNG inside InitVsPrivacyMask, so
         // its pixels equal the live frame's; sensibility, duration and blur size are all 1.
         InitVsPrivacyMask(SolneDor.Base.PrivacyMaskMode.movement, true, m_frame.DataArray, 1, 1, 1);

         m_privacyObject.Scramble(ref m_frame);

         bool AreArraysEqual = true;
         for (int i = 0; i < m_frame.DataLength; i += 3)
         {
            // Every pixel must still be the pure blue that SetUp wrote.
            bool isPixelEqual =  m_frame.DataArray[i] == 255 && m_frame.DataArray[i + 1] == 0 && m_frame.DataArray[i + 2] == 0;
            if (!isPixelEqual)
            {
               AreArraysEqual = false;
               break;
            }
         }

         Assert.IsTrue(AreArraysEqual, "ReferenceImage and LiveFrame were equal, so there should be no masking!");
      }

      /// <summary>   Tests motion based scrambling when the live frame differs completely from the reference image. </summary>
      [Test]
      public void CreateBlurMaskWhenLiveAndReferenceAreCompletelyDifferent()
      {
         byte[] referenceArray = new byte[sizeY * sizeX * 3];
         for (int i = 0; i < referenceArray.Length; i += 3)
         {
            // BGR 0, 255, 255 is yellow, which differs from the blue frame in all three channels
            // at every pixel.
            referenceArray[i] = 0;
            referenceArray[i + 1] = 255;
            referenceArray[i + 2] = 255;
         }

         InitVsPrivacyMask(SolneDor.Base.PrivacyMaskMode.movement, true, referenceArray, 1, 1, 1);

         m_privacyObject.Scramble(ref m_frame);

         bool AreArraysEqual = true;
         for (int i = 0; i < m_frame.DataLength; i += 3)
         {
            // Equal B, G and R bytes mean a grey value, which is what the test expects for each
            // masked pixel with PrivacyBW passed as true.
            bool isPixelEqual = m_frame.DataArray[i] == m_frame.DataArray[i + 1] && m_frame.DataArray[i + 1] == m_frame.DataArray[i + 2];
            if (!isPixelEqual)
            {
               AreArraysEqual = false;
               break;
            }
         }

         Assert.IsTrue(AreArraysEqual, "ReferenceImage and LiveFrame were completely different, so each pixel should be masked!");
      }
      #endregion

      #region Local Variables and Functions

      private void InitVsPrivacyMask(SolneDor.Base.PrivacyMaskMode mode, bool blackAndWhite, byte[] referenceImage, int sensibility, int duration, int blurSize)
      {
         //Init ReferenceImage in Bitmap         
         m_frame.PrivacyMask = new SolneDor.Base.VsPrivacyMask();
         m_frame.PrivacyMask.Mode = mode;
         m_frame.PrivacyMask.PrivacyBW = blackAndWhite;

         // The raw BGR bytes become a WPF BitmapSource so the PNG encoder can write them; the mask
         // then holds encoded PNG bytes, not raw pixels.
         var aBitmapSource = ImageProcessing.ConvertByteArrayToBitmapSource(referenceImage, false, sizeX, sizeY);

         var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
         using (var memoryStream = new System.IO.MemoryStream())
         {
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(aBitmapSource));
            encoder.Save(memoryStream);
            m_frame.PrivacyMask.ReferenceImage = memoryStream.GetBuffer();
         }

         m_frame.PrivacyMask.PrivacySensibility = sensibility;
         m_frame.PrivacyMask.PrivacyDuration = duration;
         m_frame.PrivacyMask.PrivacySize = blurSize;
      }

      int sizeX = 320;
      int sizeY = 240;

      private Privacy m_privacyObject;
      private MediaFrame m_frame;

      #endregion
   }
}
