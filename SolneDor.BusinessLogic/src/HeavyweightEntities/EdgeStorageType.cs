namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public enum EdgeStorageType
  {
    /// <summary>
    /// EdgeStorageType will be ignored 
    /// </summary>
    Undefined = -1,
    Disabled = 0,
    // Sync all gaps
    FillGaps = 1,
    // Sync only specified ranges
    SyncSelectedRange = 2,
    // The names of the edge storage page: off, automatic (all gaps), manual (selected ranges), and both.
    UNDEFINED = Undefined,
    OFF = Disabled,
    AUTOMATIC = FillGaps,
    MANUAL = SyncSelectedRange,
    Both = 3,
  }
}
