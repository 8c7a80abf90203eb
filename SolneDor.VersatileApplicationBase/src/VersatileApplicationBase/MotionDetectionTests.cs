/*
 * Regression test for the motion-detection pipeline, run offline. A subclass of
 * ExtensionDeviceAnalyticsPipeline overrides the config, calendar, entity agent, installation
 * GUID, reference image and video source members with fixed results. It records a signalled event
 * in a flag and does not pass it on. The fixture loads six PNG frames and converts each to a
 * luminance-only byte array. It then feeds the pipeline 12 empty-street frames, two big-car
 * frames, 12 empty frames and two small-car frames, asserting the flag after each car pair. The
 * two tests differ only in the Gauss filter setting and one region size value.
 */
using System;
using System.Windows.Media.Imaging;
using NUnit.Framework;
using SolneDor.Base;
using System.Drawing;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Threading;
using SolneDor.Media;

namespace SolneDor.VersatileApplicationBase
{
	public class TestableExtensionDeviceAnalyticsPipeline : ExtensionDeviceAnalyticsPipeline
	{
		/// <summary>
		/// Set by SignalEventMethod. It is never cleared automatically, so the test resets it
		/// between phases.
		/// </summary>
		public bool EventTriggered { get; set; }
		/// <summary>
		/// LoadReferenceImage returns whatever is assigned here. The tests in this file never
		/// assign it.
		/// </summary>
		public Image ReferenceImage;

		public TestableExtensionDeviceAnalyticsPipeline(long id, VideoAnalysisMotionDetectionChannel channelConfig)
			: base(id, false)
		{
			EventTriggered = false;
			// DeviceConfig is assigned first so the threshold can be read from it. The cast yields
			// null only when a null config is passed, and then the threshold is left unchanged.
			DeviceConfig = channelConfig;
			VideoAnalysisMotionDetectionChannel a = this.DeviceConfig as VideoAnalysisMotionDetectionChannel;
			if (a != null)
			{
				ThresholdRefImageComparison = a.VARefImageCompareProperties.Threshold;
			}
		}

		/// <summary>
		/// Reports success without loading anything, which leaves DeviceConfig as the constructor
		/// set it.
		/// </summary>
		protected override Error GetConfig()
		{
			return Error.OK;
		}

		protected override void GetCalender()
		{

		}

		protected override EntityAgent EntityAgent { get { return null; } }

		public override System.Guid MyInstallationGuid
		{
			get { return default(System.Guid); }
			set { }
		}

		protected override MethodResult<System.Drawing.Image> LoadReferenceImage()
		{
			return new MethodResult<System.Drawing.Image>(Error.OK, ReferenceImage);
		}

		/// <summary>
		/// The trigger id is ignored; the tests only need to know that some event fired.
		/// </summary>
		protected override void SignalEventMethod(long triggerId)
		{
			EventTriggered = true;
		}

		protected override VideoSourceEntity GetVideoSourceEntity()
		{
			return new VideoSourceEntity();
		}

		/// <summary>
		/// Exposes the protected WorkWithImage so the tests can push raw frames with explicit
		/// timestamps.
		/// </summary>
		public void InjectImages(byte[] image, int videowidth, int videoheight, long timestamp, bool flip, UniversalShapeCollection staticAreas)
		{
			WorkWithImage(image, videowidth, videoheight, timestamp, flip, staticAreas);
		}

		/// <summary>
		/// Exposes the protected DiffCount; the tests here do not read it.
		/// </summary>
		public int GetDiffCount()
		{
			return DiffCount;
		}
	}

	[TestFixture]
	public class MotionDetectionTests
	{
		/// <summary>
		/// Loaded once in the fixture constructor and only read by the tests, so every test sees
		/// the same decoded frames.
		/// </summary>
		protected BitmapImage InitialReferenceImageEmptyStreet;
		protected BitmapImage BigCarImage;
		protected BitmapImage BigCarImage2;
		protected BitmapImage SmallCarImage;
		protected BitmapImage SmallCarImage2;
		protected BitmapImage EmptyStreet;

		public MotionDetectionTests()
		{
			// initialize the logger
			LoggerFactory.InitFromFileOrDefault("nunit.log", "nunit.log");

			// initialize reference 
			InitialReferenceImageEmptyStreet = new BitmapImage();
			// OnLoad decodes the file completely during EndInit, so a missing or unreadable file
			// throws inside this try. The catch turns that exception into a failed assertion that
			// names the file. IgnoreImageCache forces a fresh decode even for a URI already
			// loaded, and PreservePixelFormat keeps the file's own pixel format.
			try
			{
				InitialReferenceImageEmptyStreet.BeginInit();
				// The relative path means the test images must be reachable from the directory the
				// tests run in.
				InitialReferenceImageEmptyStreet.UriSource = new Uri(@"AnalyticsPipeline\Tests\TestImages\EmptyStreetNoDetectionInitialisationFirstFrame.png", UriKind.Relative);
				InitialReferenceImageEmptyStreet.CacheOption = BitmapCacheOption.OnLoad;
				InitialReferenceImageEmptyStreet.CreateOptions = BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache;
				InitialReferenceImageEmptyStreet.EndInit();
			}
			catch (Exception ex)
			{
				Assert.True(false, "Exception reading stream for EmptyStreetNoDetectionInitialisationFirstFrame.png: " + ex);
			}


			BigCarImage = new BitmapImage();
			try
			{
				BigCarImage.BeginInit();
				BigCarImage.UriSource = new Uri(@"AnalyticsPipeline\Tests\TestImages\Car_Big_Detected.png", UriKind.Relative);
				BigCarImage.CacheOption = BitmapCacheOption.OnLoad;
				BigCarImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache;
				BigCarImage.EndInit();
			}
			catch (Exception ex)
			{
				Assert.True(false, "Exception reading stream for Car_Big_Detected.png: " + ex);
			}

			BigCarImage2 = new BitmapImage();
			try
			{
				BigCarImage2.BeginInit();
				BigCarImage2.UriSource = new Uri(@"AnalyticsPipeline\Tests\TestImages\Car_Big_Detected2.png", UriKind.Relative);
				BigCarImage2.CacheOption = BitmapCacheOption.OnLoad;
				BigCarImage2.CreateOptions = BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache;
				BigCarImage2.EndInit();
			}
			catch (Exception ex)
			{
				Assert.True(false, "Exception reading stream for Car_Big_Detected2.png: " + ex);
			}



			SmallCarImage = new BitmapImage();
			try
			{
				SmallCarImage.BeginInit();
				SmallCarImage.UriSource = new Uri(@"AnalyticsPipeline\Tests\TestImages\Car_Small_Should_DetectedMotion.png", UriKind.Relative);
				SmallCarImage.CacheOption = BitmapCacheOption.OnLoad;
				SmallCarImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache;
				SmallCarImage.EndInit();
			}
			catch (Exception ex)
			{
				Assert.True(false, "Exception reading stream for Car_Small_Should_DetectedMotion.png: " + ex);
			}

			EmptyStreet = new BitmapImage();
			try
			{
				EmptyStreet.BeginInit();
				// This is the same file as the initial reference image, loaded as a separate
				// object for the empty phase between the two cars.
				EmptyStreet.UriSource = new Uri(@"AnalyticsPipeline\Tests\TestImages\EmptyStreetNoDetectionInitialisationFirstFrame.png", UriKind.Relative);
				EmptyStreet.CacheOption = BitmapCacheOption.OnLoad;
				EmptyStreet.CreateOptions = BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache;
				EmptyStreet.EndInit();
			}
			catch (Exception ex)
			{
				Assert.True(false, "Exception reading stream for EmptyStreetNoDetectionInitialisationFirstFrame.png: " + ex);
			}

			SmallCarImage2 = new BitmapImage();
			try
			{
				SmallCarImage2.BeginInit();
				SmallCarImage2.UriSource = new Uri(@"AnalyticsPipeline\Tests\TestImages\Car_Small_Should_DetectedMotion2.png", UriKind.Relative);
				SmallCarImage2.CacheOption = BitmapCacheOption.OnLoad;
				SmallCarImage2.CreateOptions = BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache;
				SmallCarImage2.EndInit();
			}
			catch (Exception ex)
			{
				Assert.True(false, "Exception reading stream for Car_Small_Should_DetectedMotion2.png: " + ex);
			}

		}

		#region Setup and TearDown
		/// <summary>
		/// Nothing is shared per test here; each test builds its own pipeline and config.
		/// </summary>
		[SetUp]
		public void SetUp()
		{
		}

		[TearDown]
		public void TearDown()
		{
		}
		#endregion

		[Test]
		public void MotionDetectionShouldDetectSmallAndBigCarTest_WithoutGaus()
		{
			try
			{
				// Setup region
				var channelConfig = new VideoAnalysisMotionDetectionChannel();

				// problem, basic channel config assumes loopcalibration. need to NOT do this, and just set enabled to false
				((AnalyticsDevice)channelConfig).LoopCalibration.Enabled = false;
				channelConfig.FastModeMotionDetection = true;

				channelConfig.PerformMotiondetection = true;

				// Apart from ActivateGaussFilter, this size value (about 12.68 here, 1 in the
				// Gauss test) is the only setting that differs between the two tests.
				double size = 12.676396902828078;
				double lastdetection = 0.038251366120218504;

				channelConfig.Regions.Add(new VideoAnalysisMotionDetectionRegion("FullFrameTest", 0, size, 0.009787182789057887, 0, lastdetection, true));
				var test = new TestableExtensionDeviceAnalyticsPipeline(666, channelConfig);

				// Any exception is caught and turned into a failed assertion, so a crash in the
				// pipeline shows up with its stack trace in the message.
				InjectAndTestEvent(test);

			}
			catch (Exception e)
			{
				Assert.IsFalse(true, "Exception in unittest MotionDetectionShouldDetectSmallCarTest: " + e.ToString());
			}
		}

		[Test]
		public void MotionDetectionShouldDetectSmallAndBigCarTest_WithGaus()
		{
			try
			{
				// Setup region
				var channelConfig = new VideoAnalysisMotionDetectionChannel();

				// problem, basic channel config assumes loopcalibration. need to NOT do this, and just set enabled to false
				((AnalyticsDevice)channelConfig).LoopCalibration.Enabled = false;
				channelConfig.FastModeMotionDetection = true;

				channelConfig.PerformMotiondetection = true;
				// Enables the Gauss filter. The region size is set to 1, while the test without
				// the filter uses about 12.68.
				channelConfig.ActivateGaussFilter = true;

				double size = 1;
				double lastdetection = 0.038251366120218504;

				channelConfig.Regions.Add(new VideoAnalysisMotionDetectionRegion("FullFrameTest", 0, size, 0.009787182789057887, 0, lastdetection, true));
				var test = new TestableExtensionDeviceAnalyticsPipeline(666, channelConfig);

				InjectAndTestEvent(test);

			}
			catch (Exception e)
			{
				Assert.IsFalse(true, "Exception in unittest MotionDetectionShouldDetectSmallCarTest: " + e.ToString());
			}
		}


		/// <summary>
		/// Drives one pipeline through a fixed frame sequence and asserts that both the big-car
		/// pair and the small-car pair each cause an event.
		/// </summary>
		private void InjectAndTestEvent(TestableExtensionDeviceAnalyticsPipeline pipeline)
		{
			var referenceBuffer = ImageProcessing.ConvertBitmapSourceToYOnlyByteArray(InitialReferenceImageEmptyStreet);
			var emptyBuffer = ImageProcessing.ConvertBitmapSourceToYOnlyByteArray(EmptyStreet);
			var bigCArBuffer = ImageProcessing.ConvertBitmapSourceToYOnlyByteArray(BigCarImage);
			var bigCArBuffer2 = ImageProcessing.ConvertBitmapSourceToYOnlyByteArray(BigCarImage2);
			var smallCArBuffer = ImageProcessing.ConvertBitmapSourceToYOnlyByteArray(SmallCarImage);
			var smallCArBuffer2 = ImageProcessing.ConvertBitmapSourceToYOnlyByteArray(SmallCarImage2);

			// Luminance-only means one byte per pixel, so a 640 by 480 image must give 307200
			// bytes; any other length means the conversion failed.
			Assert.IsTrue(referenceBuffer.Length == InitialReferenceImageEmptyStreet.PixelWidth * InitialReferenceImageEmptyStreet.PixelHeight, "Convert to Y failed");

			// Timestamps start at 1000 and advance by 1000 for each injected frame.
			long time = 1000;

			// The pipeline sees 12 identical empty-street frames before any car appears.
			for (int i = 0; i < 12; i++)
			{
				pipeline.InjectImages(referenceBuffer, InitialReferenceImageEmptyStreet.PixelWidth, InitialReferenceImageEmptyStreet.PixelHeight, time, false, null);
				time += 1000;
			}

			// The two car frames are injected back to back, and the flag is checked only after the
			// second one.
			pipeline.InjectImages(bigCArBuffer, BigCarImage.PixelWidth, BigCarImage.PixelHeight, time, false, null);
			time += 1000;
			pipeline.InjectImages(bigCArBuffer2, BigCarImage2.PixelWidth, BigCarImage2.PixelHeight, time, false, null);

			Assert.IsTrue(pipeline.EventTriggered, "Big Car - Motion Detection was not triggered !!!!");
			time += 1000;

			// Twelve more empty frames separate the big-car phase from the small-car phase.
			for (int i = 0; i < 12; i++)
			{
				pipeline.InjectImages(emptyBuffer, EmptyStreet.PixelWidth, EmptyStreet.PixelHeight, time, false, null);
				time += 1000;
			}

			// Clearing the flag here means the next assertion can only pass if the small-car
			// frames themselves cause an event.
			pipeline.EventTriggered = false;
			// Pauses for one real second. The injected timestamps keep advancing by 1000 per frame
			// regardless of this pause.
			Thread.Sleep(1000);

			pipeline.InjectImages(smallCArBuffer, SmallCarImage.PixelWidth, SmallCarImage.PixelHeight, time, false, null);
			time += 1000;
			pipeline.InjectImages(smallCArBuffer2, SmallCarImage2.PixelWidth, SmallCarImage2.PixelHeight, time, false, null);

			Assert.IsTrue(pipeline.EventTriggered, "Small Car - Motion Detection was not triggered !!!!");
		}
	}
}
