/*
 * Marks a completed user export sequence; all its data is inherited.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public sealed class VideoSourceUserExportSequenceComplete : VideoSourceUserExportSequence
  {
    public VideoSourceUserExportSequenceComplete() : base(EventType.VideoSourceUserExportSequenceComplete) { }
  }
}
