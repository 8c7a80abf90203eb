/*
 * Holds four aging settings with defaults and has no behaviour of its own.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
   public class DataAging 
   {
      public long Framerate = 1000;
      public bool StandardEnabled = false;
      public bool AlarmEnabled = false;
      public long Threshold = 14;    
   }
}
