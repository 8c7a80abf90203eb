/*
 * Serializable record of one rule's global count. The parameterless constructor leaves RuleID at
 * -1, RuleName empty and Count at zero.
 */
using System.Diagnostics;

namespace SolneDor.Base
{
   /// <summary>
   /// Represents a global count from tracking
   /// </summary>
   [System.Serializable]
   [DebuggerDisplay("TrackingDataCount {RuleName}:{Count}")]
   public class TrackingDataCount
   {
      public long RuleID = -1L;

      public string RuleName = "";

      public long Count = 0L;

      public TrackingDataCount()
      {

      }

      public TrackingDataCount(long id, string name, long count)
      {
         this.RuleID = id;
         this.RuleName = name;
         this.Count = count;
      }
   }
}
