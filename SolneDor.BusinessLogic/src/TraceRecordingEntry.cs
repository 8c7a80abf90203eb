
/*
 * Records one traced entity with a start time set on construction and a stop time set later.
 */
namespace SolneDor.BusinessLogic
{
  public class TraceRecordingEntry
  {
    public long StartTime;
    /// <summary>
    /// Stays zero until Stop is called.
    /// </summary>
    public long StopTime;
    public LightweightEntity Entity;

    public TraceRecordingEntry(LightweightEntity entity, long time)
    {
      StartTime = time;
      Entity = entity;
    }

    public void Stop(long time)
    {
      StopTime = time;
    }
  }
}
