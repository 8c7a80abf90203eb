
/*
 * Subclasses ImageHandler, built with default VideoGraphSetupData, so tests can call its inherited
 * tracking-data helpers through public wrappers; ConsumeVideoFrame removes one item from
 * SampleQueue and discards it.
 */
namespace SolneDor.Media
{
   public class TestableImagehandler : ImageHandler
   {
      public TestableImagehandler()
         : base(new VideoGraphSetupData())
      { } 

      public bool TestIsWaitingForTrackingDataNeeded()
      {
         return IsWaitingForTrackingDataNeeded();
      }

      public void TestTrimTrackingDataQueue()
      {
         TrimTrackingDataQueue();
      }

      public long TestCalculateMeanTrackingDataTimestampDistance()
      {
         return CalculateMeanTrackingDataTimestampDistance();
      }

      public void ConsumeVideoFrame()
      {
         SampleQueue.Dequeue();
      }
   }
}
