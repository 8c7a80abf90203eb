/*
 * Marks a started user export sequence; all its data is inherited.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public sealed class VideoSourceUserExportSequenceStart : VideoSourceUserExportSequence
  {
    public VideoSourceUserExportSequenceStart() : base(EventType.VideoSourceUserExportSequenceStart) { }
  }
}
