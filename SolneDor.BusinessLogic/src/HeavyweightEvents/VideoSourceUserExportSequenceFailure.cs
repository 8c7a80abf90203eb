/*
 * Marks a failed user export sequence; all its data is inherited.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public sealed class VideoSourceUserExportSequenceFailure : VideoSourceUserExportSequence
  {
    public VideoSourceUserExportSequenceFailure() : base(EventType.VideoSourceUserExportSequenceFailure) { }
  }
}
