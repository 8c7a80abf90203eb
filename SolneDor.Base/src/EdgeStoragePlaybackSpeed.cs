/*
 * Pairs a display name with a numeric playback speed.
 */
using Lanratra.Media.Contract.Enums;

namespace SolneDor.Base
{
  public class EdgeStoragePlaybackSpeed
  {
    public string SpeedName { get; set; }
    public int SpeedValue { get; set; }

    /// <summary>
    /// Returns a new instance carrying the same name and value.
    /// </summary>
    public EdgeStoragePlaybackSpeed Copy()
    {
      return new EdgeStoragePlaybackSpeed()
      {
        SpeedValue = this.SpeedValue,
        SpeedName = this.SpeedName,
      };
    }
  }
}
