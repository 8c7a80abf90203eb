using System;
using System.Collections.Generic;
using System.Diagnostics;



namespace SolneDor.Base
{
   /// <summary>
   /// Container for incoming streaming data with a timestamp
   /// </summary>
   [System.Serializable]
   [DebuggerDisplay("TrackingDataContainer TimeStamp:{TimeStamp} Targets:{Targets.Count} AlertTargets:{AlertTargets.Count} Rules:{Rules.Count}")]
   public class TrackingDataContainer
   {
      /// <summary>
      /// Targets
      /// </summary>
      public List<TrackingDataTarget> Targets = new List<TrackingDataTarget>();

      /// <summary>
      /// Rules
      /// </summary>
      public List<VcaRuleBase> Rules = new List<VcaRuleBase>();

      /// <summary>
      /// Alert Targets
      /// </summary>
      public List<TrackingDataTarget> AlertTargets = new List<TrackingDataTarget>();

      /// <summary>
      /// Global Informations
      /// </summary>
      public List<TrackingDataInfo> Infos = new List<TrackingDataInfo>();

      /// <summary>
      /// Global Counts
      /// </summary>
      public List<TrackingDataCount> Counts = new List<TrackingDataCount>();


      /// <summary>
      /// Not capped by LimitSize, not rotated by Rotate180, and not counted in CanBeDisplayed.
      /// </summary>
      public List<TrackingDataMotionDetectionRegion> MotionDetection = new List<TrackingDataMotionDetectionRegion>();


      private long _timeStamp;


      /// <summary>
      /// TimeStamp for display verification
      /// </summary>
      public long TimeStamp
      {
         get
         {
            return this._timeStamp;
         }
         set
         {
            this._timeStamp = value;
         }
      }

      /// <param name="timestamp">See Member TimeStamp</param>
      public TrackingDataContainer(long timestamp)
      {
         this.TimeStamp = timestamp;
      }


      /// <summary>
      /// Parameterless constructor, leaving TimeStamp at 0 and all lists empty.
      /// </summary>
      public TrackingDataContainer()
      {
      }

      /// <summary>
      /// Limits the container size to predefined values.
      /// </summary>
      /// <param name="historyPathLength">Maximum length of the history path that each<see cref="TrackingDataTarget"/> shall have.</param>
      public void LimitSize(int historyPathLength)
      {
         // Each list keeps only its first 16 entries. For example, 20 targets become 16, with
         // entries 16 to 19 dropped, so order decides what survives. MotionDetection is left
         // untouched.
         if (this.Targets.Count > 16)
         {
            this.Targets.RemoveRange(16, this.Targets.Count - 16);
         }
         if (this.Rules.Count > 16)
         {
            this.Rules.RemoveRange(16, this.Rules.Count - 16);
         }
         if (this.AlertTargets.Count > 16)
         {
            this.AlertTargets.RemoveRange(16, this.AlertTargets.Count - 16);
         }
         if (this.Infos.Count > 16)
         {
            this.Infos.RemoveRange(16, this.Infos.Count - 16);
         }
         if (this.Counts.Count > 16)
         {
            this.Counts.RemoveRange(16, this.Counts.Count - 16);
         }

         // History paths are trimmed only for targets that remain after the cap, so dropped
         // targets are not processed.
         foreach (var dataTarget in this.Targets)
         {
            dataTarget.LimitMaxSize(historyPathLength);
         }
         foreach (var dataTarget in this.AlertTargets)
         {
            dataTarget.LimitMaxSize(historyPathLength);
         }
      }


      /// <summary>
      /// Rotate the targets and the rules.
      /// Used when image is rotated by 180°
      /// </summary>
      public void Rotate180()
      {
         // Infos, Counts and MotionDetection are not rotated.
         this.Targets.ForEach((t) => t.Rotate180());
         this.Rules.ForEach((t) => t.Rotate180());
         this.AlertTargets.ForEach((t) => t.Rotate180());
      }
      /// <summary>
      /// returns true, if one list has at least one entry
      /// </summary>
      public bool CanBeDisplayed => this.Targets.Count > 0 || this.AlertTargets.Count > 0 || this.Rules.Count > 0 || this.Infos.Count > 0 || this.Counts.Count > 0;
   }
}
